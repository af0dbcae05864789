/*
 * Supplies a time box control plugin that reports its fixed name, version and history strings and
 * builds TimeBoxControl instances in two ways. Both CreateControl overloads construct the control
 * with the data manager, property grid and control manager, then register it with the control
 * manager before setting any of its properties. The XML overload reads name, text, comment and
 * tip, applies any width overrides and refreshes the layout. It then links the control to the data
 * named in AssociatedData and sets up its special text. The name-based overload returns a
 * registered control that carries only its name and placeholder text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using MiveNix;
using DataController;
using PluginInterface;
using ConfiguratorPluginInterface;
using CCUtils;

namespace TimeBoxControlPlugin
{
    /// <summary>
    /// Serves both as a runtime control plugin and as a configurator plugin, so either host can ask
    /// it for controls.
    /// </summary>
    public class TimeBoxControlPlugin : iControlPlugin, iConfiguratorPlugin
    {
        private readonly string name = "TimeBoxControl";

        private readonly string version = "0.1";

        private readonly string history = "";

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

        /// <summary>
        /// Builds a control from its saved XML element, registering it with the control manager
        /// before any of its properties are set.
        /// </summary>
        public void CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, XElement ControlElement, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            //Create the control object but give it all the control information needed to create the control
            TimeBoxControl TempControl = new TimeBoxControl(DataManagerHandle, PropertyGridHandle,ControlManagerHandle);

            //register the object
            ControlManagerHandle.RegisterControl(TempControl);
            
                     // set up the control
            // Set the control name
            TempControl.Name = XMLHelper.GetElementString(ControlElement, "Name");

            //Set Display Text
            TempControl.Text = XMLHelper.GetElementString(ControlElement, "Text");

            // Set the control comment
            TempControl.Comment = XMLHelper.GetElementString(ControlElement, "Comment", true);

            // Add the control tip
            TempControl.Tip = XMLHelper.GetElementString(ControlElement, "Tip", true);

            // OverrideSettings allows for resizing telementary controls in the control
            if (ControlElement.Elements("OverrideSettings").Any())
            {
                // Each child of OverrideSettings is matched by its exact, case-sensitive element
                // name, and unrecognized names are skipped; for example, <TextSize value="120"/>
                // passes 120 to SetTextWidth.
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

                // Positions are recalculated once, after all overrides are applied, and only when
                // an OverrideSettings element exists.
                TempControl.RefreshControlPositions();
            }

            // link to the data
            {
                // Both the data name and the group are read from the same AssociatedData child
                // element.
                string Data = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Data");
                string Group = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Group");

                TempControl.LinkToData(Data,Group);
                // Special text is set up only after the control has been linked to its data.
                TempControl.SetupSpecialText();
            }
        }


        /// <summary>
        /// Used by the configurator: the control is registered and returned with no data link,
        /// comment, tip or size overrides.
        /// </summary>
        public CCBaseControl CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, string ControlName, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            //Create the control object but give it all the control information needed to create the control
            TimeBoxControl TempControl = new TimeBoxControl(DataManagerHandle, PropertyGridHandle,ControlManagerHandle);

            //register the object
            ControlManagerHandle.RegisterControl(TempControl);

            //Set Control Name
            TempControl.Name = ControlName;
            // Placeholder text until the user edits it.
            TempControl.Text = "Description Here";
            
            return TempControl;
        }
    }
}
