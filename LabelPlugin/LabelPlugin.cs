/*
 * Builds label controls for a host form in one of two ways: from an XML description or from a bare
 * name. Both CreateControl overloads construct a LabelControl with the data manager, property grid
 * and control manager, then register it before setting any properties. The XML path then applies
 * the name and text, any appearance overrides, a layout refresh and finally a data link.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ConfiguratorPluginInterface;
using PluginInterface;
using CCUtils;
using System.Windows.Forms;
using DataController;
using MiveNix;

namespace LabelPlugin
{
    /// <summary>
    /// Name, version and history are fixed strings that the getter methods return unchanged.
    /// </summary>
    public class LabelPlugin : iControlPlugin, iConfiguratorPlugin
    {
        private readonly string name = "LabelControl";

        public string GetPluginName()
        {
            return name;
        }

        private readonly string version = "0.1";

        public string GetPluginVersion()
        {
            return this.version;
        }

        private readonly string history = "";

        public string GetPluginHistory()
        {
            return this.history;
        }

        /// <summary>
        /// Reads Name, Text and Comment from child elements, applies optional appearance overrides,
        /// then links to data. Nothing is returned; the control reaches the host only through
        /// RegisterControl.
        /// </summary>
        public void CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, XElement ControlElement, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            LabelControl RetLabelControlForm = new LabelControl(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(RetLabelControlForm);

            RetLabelControlForm.Name = XMLHelper.GetElementString(ControlElement, "Name", false);
            RetLabelControlForm.Text = XMLHelper.GetElementString(ControlElement, "Text", false);
            RetLabelControlForm.Comment = XMLHelper.GetElementString(ControlElement, "Comment", true);

            //If we have other settings
            if (ControlElement.Elements("OverrideSettings").Any())
            {
                //Loop through them all
                foreach (XElement osElement in ControlElement.Elements("OverrideSettings").Elements())
                {
                    // Child element names are matched exactly and case-sensitively. Unknown
                    // children are skipped. Because setters run in document order, a repeated
                    // element overrides the earlier one.
                    if (osElement.Name.ToString().Equals("BackGround"))
                    {
                        RetLabelControlForm.SetBackGroundColour(XMLHelper.GetColourElement(osElement));
                    }
                    else if (osElement.Name.ToString().Equals("OverallSize"))
                    {
                        RetLabelControlForm.SetOverallWidth(XMLHelper.GetAttributeInt(osElement, "value", false));
                    }
                    else if (osElement.Name.ToString().Equals("Font"))
                    {
                        int nSize = XMLHelper.GetAttributeInt(osElement, "Size", true);
                        // A -1 from the helper means no usable Size, so the font falls back to 8.
                        // For example, <Font Style="Bold"/> gives SetFont(8, Bold).
                        if (nSize == -1) { nSize = 8; }

                        System.Drawing.FontStyle thisFontStyle = System.Drawing.FontStyle.Regular;
                        // Only a single style name is recognised. A missing attribute, unmatched
                        // text or a combined value such as "Bold, Italic" leaves the style at
                        // Regular.
                        if (XMLHelper.DoesAttributeExist(osElement, "Style"))
                        {
                            string thisStyleTxt = XMLHelper.GetAttributeString(osElement, "Style", false);
                            if (thisStyleTxt.Equals("Regular"))
                            {
                                thisFontStyle = System.Drawing.FontStyle.Regular;
                            }
                            else if (thisStyleTxt.Equals("Bold"))
                            {
                                thisFontStyle = System.Drawing.FontStyle.Bold;
                            }
                            else if (thisStyleTxt.Equals("Italic"))
                            {
                                thisFontStyle = System.Drawing.FontStyle.Italic;
                            }
                            else if (thisStyleTxt.Equals("Underline"))
                            {
                                thisFontStyle = System.Drawing.FontStyle.Underline;
                            }
                            else if (thisStyleTxt.Equals("Strikeout"))
                            {
                                thisFontStyle = System.Drawing.FontStyle.Strikeout;
                            }
                        }

                        RetLabelControlForm.SetFont(nSize, thisFontStyle);
                    }
                }

                // Runs only when an OverrideSettings element exists, and only after every override
                // has been applied, so the layout reflects the final sizes and font.
                RetLabelControlForm.RefreshControlPositions();
            }

            //link to the associated datum
            string AssociatedDataName = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Data", false);
            string DataGroupName = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Group", false);
            RetLabelControlForm.LinkToData(AssociatedDataName, DataGroupName);
        }

        /// <summary>
        /// Creates a registered label with the given name and placeholder text, with no overrides
        /// and no data link, and returns it to the caller.
        /// </summary>
        public CCBaseControl CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, string ControlName, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            LabelControl RetLabelControlForm = new LabelControl(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(RetLabelControlForm);

            RetLabelControlForm.Name = ControlName;
            RetLabelControlForm.Text = "Description Here";
            return RetLabelControlForm;
        }
    }

   
}
