/*
 * Builds ValueBoxAndLabel controls in two ways. From a layout element it reads the texts, optional
 * width overrides and a data link; from a bare name it makes a placeholder control and returns it.
 * Both paths register the new control with the ControlManager before setting anything on it. The
 * layout path applies every width override and repositions the parts before linking the data.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using MiveNix;
using DataController;
using PluginInterface;
using ConfiguratorPluginInterface;
using CCUtils;

namespace ValueBoxPlugin
{
    /// <summary>
    /// Creates ValueBoxAndLabel controls, from a layout's "ValueBox" element or by name for the
    /// configurator.
    /// </summary>
    public class ValueBoxPlugin : iControlPlugin, iConfiguratorPlugin
    {
        private readonly string name = "ValueBox";

        private readonly string version = "0.1";

        private readonly string history = "";

        /// <summary>
        /// The name, version and history are fixed strings, returned unchanged.
        /// </summary>
        public string GetPluginName()
        {
            return name;
        }

        public string GetPluginVersion()
        {
            return version;
        }

        public string GetPluginHistory()
        {
            return history;
        }

        public void CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, XElement ControlElement, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            // Comment and Tip are read with an extra true argument that Name and Text are not
            // given; nothing is returned from this overload.
            ValueBoxAndLabel TempControl = new ValueBoxAndLabel(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(TempControl);

            TempControl.Name = XMLHelper.GetElementString(ControlElement, "Name");
            TempControl.Text = XMLHelper.GetElementString(ControlElement, "Text");
            TempControl.Comment = XMLHelper.GetElementString(ControlElement, "Comment", true);
            TempControl.Tip = XMLHelper.GetElementString(ControlElement, "Tip", true);

            if (ControlElement.Elements("OverrideSettings").Any())
            {
                // Children of every OverrideSettings element are visited in document order and
                // matched by element name. Each of the four known names sets one width from its
                // value attribute, and any other name is skipped. Positions are refreshed once
                // after all widths, and only when an OverrideSettings element exists.
                foreach (XElement overrideSetting in ControlElement.Elements("OverrideSettings").Elements())
                {
                    if (overrideSetting.Name.ToString().Equals("TextSize"))
                    {
                        TempControl.SetTextWidth(XMLHelper.GetAttributeInt(overrideSetting, "value"));
                    }
                    else if (overrideSetting.Name.ToString().Equals("ActionSize"))
                    {
                        TempControl.SetActionWidth(XMLHelper.GetAttributeInt(overrideSetting, "value"));
                    }
                    else if (overrideSetting.Name.ToString().Equals("TipSize"))
                    {
                        TempControl.SetTipWidth(XMLHelper.GetAttributeInt(overrideSetting, "value"));
                    }
                    else if (overrideSetting.Name.ToString().Equals("OverallSize"))
                    {
                        TempControl.SetOverallWidth(XMLHelper.GetAttributeInt(overrideSetting, "value"));
                    }
                }
                TempControl.RefreshControlPositions();
            }

            // The data link is made last, after texts and sizes, and SetupSpecialText runs only
            // when LinkToData returns true.
            string Data = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Data");
            string Group = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Group");
            // SpecialText is read from the linked item, so it follows the link.
            if (TempControl.LinkToData(Data, Group))
                TempControl.SetupSpecialText();
        }

        /// <summary>
        /// Used when the configurator adds a control by name: no XML is read, so there are no width
        /// overrides, tip or data link, only the name and a placeholder text.
        /// </summary>
        public CCBaseControl CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, string ControlName, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            ValueBoxAndLabel TempControl = new ValueBoxAndLabel(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(TempControl);
            TempControl.Name = ControlName;
            TempControl.Text = "Description Here";
            return TempControl;
        }
    }
}
