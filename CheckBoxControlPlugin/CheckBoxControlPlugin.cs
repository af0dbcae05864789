/*
 * Builds a check box control for a form, either from an XML description or from just a name, and
 * registers it with the control manager. Both CreateControl overloads give the new control the
 * same data manager, property grid and control manager, register it, and then set its properties.
 * The name, version and history getters return fixed field values.
 */
using System.Windows.Forms;
using System.Xml.Linq;
using ConfiguratorPluginInterface;
using CCUtils;

namespace CheckBoxControlPlugin
{
    public class CheckBoxControlPlugin : PluginInterface.iControlPlugin, ConfiguratorPluginInterface.iConfiguratorPlugin
    {
        private readonly string name = "CheckBoxControl";
        private readonly string version = "0.1";
        private readonly string history = "";

        public string GetPluginName()
        {
            return name;
        }
        /// <summary>
        /// Return the version number in a string
        /// </summary>
        public string GetPluginVersion()
        {
            return version;
        }
        public string GetPluginHistory()
        {
            return history;
        }
        /// <summary>
        /// create the control based on the provided xml
        /// </summary>
        public void CreateControl(Form WindowHandle, MiveNix.ControlManager ControlManagerHandle, XElement ControlElement, DataController.DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            MiveNix.CheckBoxControl ControlHandle = new MiveNix.CheckBoxControl(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            // Registration comes before any property is set, so the manager receives the control
            // while its Name is still unset.
            ControlManagerHandle.RegisterControl(ControlHandle);


            ControlHandle.Name = XMLHelper.GetElementString(ControlElement, "Name");
            ControlHandle.Text = XMLHelper.GetElementString(ControlElement, "Text");
            ControlHandle.Location = XMLHelper.GetElementLocation(ControlElement);
            ControlHandle.Comment = XMLHelper.GetElementString(ControlElement, "Comment", true);  // optional property to display as tooltip in UI
            // Tip is read with the same optional flag as Comment, unlike Name and Text.
            ControlHandle.Tip = XMLHelper.GetElementString(ControlElement, "Tip", true);
        }

        /// <summary>
        /// create the control with the name given
        /// </summary>
        public MiveNix.CCBaseControl CreateControl(Form WindowHandle, MiveNix.ControlManager ControlManagerHandle, string ControlName, DataController.DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            MiveNix.CheckBoxControl ControlHandle = new MiveNix.CheckBoxControl(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            ControlManagerHandle.RegisterControl(ControlHandle);

            ControlHandle.Name = ControlName;
            // A fixed default caption is used here, since no XML supplies Text on this path.
            ControlHandle.Text = "Description Here";
            // Unlike the XML overload, this one returns the control, so the caller gets a handle
            // to it.
            return ControlHandle;
        }
    }
}
