/*
 * Builds the section list control from its XML element during load. CreateControl creates the
 * control, registers it with the control manager and fills in its name, location and section
 * references. It then places the control on the form and tells the manager to use it as the
 * section list. The name-based overload always throws, so XML load is the only way to create this
 * control.
 */
using System;
using System.Windows.Forms;
using System.Xml.Linq;
using MiveNix;
using PluginInterface;
using CCUtils;

namespace SectionListPlugin
{
    public class SectionListPlugin : iControlPlugin, ConfiguratorPluginInterface.iConfiguratorPlugin
    {
        readonly string name = "SectionList";
        readonly string version = "0.1";
        readonly string history = "";

        public string GetPluginName() { return name; }
        public string GetPluginVersion() { return version; }
        public string GetPluginHistory() { return history; }


        public void CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, XElement ControlElement, DataController.DataManager DataManagerHandle, PropertyGrid PropertyGridHandle) //Runs the plugin function
        {
            SectionList newSectionList = new SectionList(WindowHandle, DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
            // Registration comes before the name and location are read from XML, so the manager
            // gets the control while those are still unset.
            ControlManagerHandle.RegisterControl(newSectionList);

            newSectionList.Name = XMLHelper.GetElementString(ControlElement, "Name");
            newSectionList.Location = XMLHelper.GetElementLocation(ControlElement);

           

            // Every Section child of every Sections element adds its text as a reference, in
            // document order; with none, the list stays empty.
            foreach (var Section in ControlElement.Elements("Sections").Elements("Section"))
            {
                newSectionList.AddSectionRef(Section.Value);
            }

            WindowHandle.Controls.Add(newSectionList); //add the new control to the form
            ControlManagerHandle.SetSectionListControl(newSectionList); //notify the system which control to use
        }//CreateControl

        //This function isn't needed and will not be called
        public MiveNix.CCBaseControl CreateControl(System.Windows.Forms.Form WindowHandle,MiveNix.ControlManager ControlManagerHandle, string ControlName, DataController.DataManager DataManagerHandle, System.Windows.Forms.PropertyGrid PropertyGridHandle)
        {
            throw new NotImplementedException("This control cannot be created here. Only once during XML load");
        }
    }
}
