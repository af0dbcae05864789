/*
 * Supplies CheckBoxControlGroup controls to a host through two creation paths: one builds the
 * control from an XML description, the other from just a name with placeholder text. Both
 * construct the control with the data manager, property grid and control manager, and register it
 * with the control manager before setting its properties. The name, version and history getters
 * return fixed strings.
 */
using System;
using System.Windows.Forms;
using System.Xml.Linq;
using MiveNix;
using DataController;
using CCUtils;


namespace CheckBoxControlGroupPlugin
{
    public class CheckBoxControlGroupPlugin : PluginInterface.iControlPlugin, ConfiguratorPluginInterface.iConfiguratorPlugin
    {
        private readonly string name = "CheckBoxControlGroup";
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
        /// Reads Name, Text and Comment from child elements of the given XML element, then takes
        /// the Data and Group attributes of its AssociatedData child and passes both to LinkToData.
        /// </summary>
        public void CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, XElement ControlElement, DataController.DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            CheckBoxControlGroup ControlHandle = new CheckBoxControlGroup(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(ControlHandle);
            ControlHandle.Name = XMLHelper.GetElementString(ControlElement, "Name", false);
            ControlHandle.Text = XMLHelper.GetElementString(ControlElement, "Text", false);
            ControlHandle.Comment = XMLHelper.GetElementString(ControlElement, "Comment", true);
            String dataName = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Data", false);
            String dataGroup = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Group", false);
            ControlHandle.LinkToData(dataName, dataGroup);
        }   
 
        /// <summary>
        /// Returns the new control so the caller can place or edit it; no data link is made here.
        /// </summary>
        public MiveNix.CCBaseControl CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, String ControlName, DataController.DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            CheckBoxControlGroup ControlHandle = new CheckBoxControlGroup(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(ControlHandle);
            ControlHandle.Name = ControlName;
            ControlHandle.Text = "Description Here";
            return ControlHandle;
        }
        
    }
}
