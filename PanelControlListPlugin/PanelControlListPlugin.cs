/*
 * Builds PanelControlList controls, either from a saved XML element or fresh by name for a
 * configurator. Both paths construct the control with the same three handles and register it with
 * the control manager before setting any property. The XML path also reads layout and section
 * references and adds the control to the form. The configurator path returns the control instead.
 */
using System;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

using PluginInterface;
using MiveNix;
using DataController;
using ConfiguratorPluginInterface;

using CCUtils;


namespace PanelControlListPlugin
{
    /// <summary>
    /// One class serves both runtime loading and design-time creation.
    /// </summary>
    public class PanelControlListPlugin : iControlPlugin, iConfiguratorPlugin
    {
        //Hold internal Name, Version and History
        private readonly string name = "PanelControlList";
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

        public void CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, XElement ControlElement, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            PanelControlList TempControl = new PanelControlList(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(TempControl);

            TempControl.Name = XMLHelper.GetElementString(ControlElement, "Name", false);
            TempControl.Text = XMLHelper.GetElementString(ControlElement, "Text", false);
            TempControl.Comment = XMLHelper.GetElementString(ControlElement, "Comment", true);
            TempControl.Size = XMLHelper.GetElementSize(ControlElement);
            TempControl.Location = XMLHelper.GetElementLocation(ControlElement);

            // Retrieve list of controls registered with Control List Box
            foreach (XElement CRef in ControlElement.Elements("ControlList").Elements("Control"))
            {
                TempControl.AddSectionRef(CRef.Value);
            }

            // Only this path adds the control to the form; the configurator overload leaves that
            // to its caller.
            WindowHandle.Controls.Add(TempControl);
        }
        #region iConfiguratorPlugin Members

        public CCBaseControl CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, string ControlName, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            PanelControlList TempControl = new PanelControlList(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(TempControl);
            TempControl.Name = ControlName;
            // Only name and placeholder text are set; size, location and section references stay
            // unset.
            TempControl.Text = "Description Here";

            return TempControl;
        }
        #endregion
    }
}
