/*
 * Builds TextInfoBox controls for a host form, either by restoring one from a saved XML element or
 * by creating a fresh one under a given name. Both paths construct the control with the data
 * manager, property grid and control manager, and register it with the control manager before
 * setting any properties.
 */
using System.Xml.Linq;
using System.Windows.Forms;
using PluginInterface;
using ConfiguratorPluginInterface;
using DataController;
using MiveNix;
using CCUtils;

namespace TextInfoBoxPlugin
{
    public class TextInfoBoxPlugin : iControlPlugin, iConfiguratorPlugin
    {
        private readonly string name = "TextInfoBox";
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

        public CCBaseControl CreateControlCopy(CCBaseControl CtrlToCopy)
        {
            return null;
        }

        public void CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, XElement ControlElement, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            TextInfoBox NewControl = new TextInfoBox(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(NewControl);

            // Name and Text pass false as the helper's third argument, while Comment and Tip pass
            // true.
            NewControl.Name = XMLHelper.GetElementString(ControlElement, "Name", false);
            NewControl.Text = XMLHelper.GetElementString(ControlElement, "Text", false);           
            NewControl.Comment = XMLHelper.GetElementString(ControlElement, "Comment", true);
            NewControl.Tip = XMLHelper.GetElementString(ControlElement, "Tip", true);

            // Data and Group are both read as attributes of the AssociatedData child. If that
            // child is absent, Element returns null, and the helper receives that null.
            string data = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Data", false);
            string group = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Group", false);
            NewControl.LinkToData(data, group);
            
        }

        /// <summary>
        /// Unlike the XML overload, this returns the new control and sets placeholder text. It does
        /// not call LinkToData.
        /// </summary>
        public CCBaseControl CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, string ControlName, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            TextInfoBox NewControl = new TextInfoBox(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(NewControl);

            NewControl.Name = ControlName;
            NewControl.Text = "Description Here";

            return NewControl;
        }
    }
}
