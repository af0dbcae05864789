/*
 * Loads control plugins from the Controls folder beside the executing assembly and uses them to
 * create controls, either from GUI XML elements or from a type name. It also keeps a registry of
 * the controls handed to RegisterControl. That registry is the single list it walks to pass on
 * data-item changes, write each control's settings XML, run the two-pass finalisation and look
 * controls up by name. The constructor links this manager to the data manager and then loads the
 * plugins, so control creation works as soon as construction returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;
using MiveNix;
using Interfaces;
using CCUtils;
using DataController;
using DebugControls;

namespace MiveNix
{
    public class ControlManager : iControlManager
    {
        /// <summary>
        /// Plugin objects returned by the loader; lookups use the XML element tag name or a
        /// caller-supplied type string as the key.
        /// </summary>
        Dictionary<string, object> pluginControlsList;
        Form windowHandle;
        DataController.DataManager dataManagerHandle;
        PropertyGrid propertyGridHandle;
        Dictionary<string, List<CCBaseControl>> FormControlList = new Dictionary<string, List<CCBaseControl>>();

        /// <summary>
        /// Registry filled only through RegisterControl; every broadcast, save, finalise and name
        /// lookup walks it in registration order.
        /// </summary>
        List<CCBaseControl> ControlList = new List<CCBaseControl>();
        /// <summary>
        /// Target of SetInformationText; SetSectionListControl must be called first, or that method
        /// dereferences null.
        /// </summary>
        CCBaseControl SectionList;


        public ControlManager(Form WindowToAddControlsTo, DataController.DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            windowHandle = WindowToAddControlsTo;
            dataManagerHandle = DataManagerHandle;
            propertyGridHandle = PropertyGridHandle;
            // Registers this manager with the data manager before the plugins load.
            dataManagerHandle.SetiControlManager(this);
            GetControlPlugins();
        }

        public void DataItemHasChanged(object ChangedDataItem)
        {
            foreach (CCBaseControl control in ControlList)
            {
                // The argument is cast to DataItem, so anything else throws InvalidCastException
                // before any control is notified.
                control.DataItemHasChanged((DataItem)ChangedDataItem);
            }
        }

        public void SetSectionListControl(CCBaseControl Control)
        {
            SectionList = Control;
        }

        public void SetInformationText(string HelpText)
        {
            SectionList.Text = HelpText;
        }

        public void CreateControlFromXML(XElement Element, Form FormToAddTo)
        {
            // The Name element is checked against the registry first, so a second control with the
            // same name is logged and skipped rather than created.
            if (DoesControlExist(XMLHelper.GetElementString(Element, "Name", true)))
            {
                DevMessageWindow.AddDevMessage(string.Format("Control name '{0}' is duplicated. This is not allowed",
                                                                XMLHelper.GetElementString(Element, "Name", false)));
                return;
            }
            try
            {
                // The plugin is chosen by tag name, e.g. an element <ListBox> looks up key
                // "ListBox"; an unknown tag throws KeyNotFoundException, which is logged below.
                PluginInterface.iControlPlugin control = pluginControlsList[Element.Name.ToString()] as PluginInterface.iControlPlugin;
                control.CreateControl(FormToAddTo, this, Element, dataManagerHandle, propertyGridHandle);
            }
            catch (KeyNotFoundException)
            {
                DevMessageWindow.AddDevMessage(string.Format("DLL Control '{0}' not found", Element.Name.ToString()));
            }
        }

        public CCBaseControl CreateControlWithName(string ControlType, string ControlName)
        {
            try
            {
                PluginInterface.iControlPlugin control = pluginControlsList[ControlType] as PluginInterface.iControlPlugin;
                // Unlike CreateControlFromXML, this always creates the control on the window given
                // to the constructor.
                return control.CreateControl(windowHandle, this, ControlName, dataManagerHandle, propertyGridHandle);
            }
            catch (KeyNotFoundException)
            {
                string message = string.Format("DLL Control Type '{0}' not found", ControlName);
                DevMessageWindow.AddDevMessage(message);
                System.Windows.Forms.MessageBox.Show(message, "Cannot Create Control");
                return null;
            }
        }

        private void GetControlPlugins()
        {
            PluginLoader plugins = new PluginLoader();
            string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Only types matching the iControlPlugin interface name are requested from the
            // Controls subfolder.
            pluginControlsList = plugins.LoadPlugins(path + @"\Controls", typeof(PluginInterface.iControlPlugin).Name);
            if (pluginControlsList.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("No plugins found.");
            }
        }


        public void WriteAllControlsXML(System.Xml.XmlWriter XmlWriter)
        {
            foreach (CCBaseControl control in ControlList)
            {
                control.WriteSettingsXML(XmlWriter);
            }
        }

        public decimal GetControlSelectedAttributeValue(string ControlName, string AttributeName)
        {
            decimal result = 0;
            foreach (CCBaseControl handle in ControlList)
            {
                if (handle.Name == ControlName)
                {
                    break;
                }
            }
            // no data found
            return result;
        }

        public string GetControlSelectedAttributeString(string ControlName, string AttributeName)
        {
            string result = "";
            foreach (CCBaseControl handle in ControlList)
            {
                if (handle.Name == ControlName)
                {
                    break;
                }
            }

            return result;
        }



        public void RegisterControl(CCBaseControl ControlHandle)
        {
            ControlList.Add(ControlHandle);
        }

        public void FinaliseControls()
        {
            // Two passes: every control runs FinaliseControl before any control gets
            // AllControlsFinalised, so the second step can rely on all others being finalised.
            foreach(CCBaseControl control in ControlList)
            {
                control.FinaliseControl();
            }
            foreach (CCBaseControl control in ControlList)
            {
                control.AllControlsFinalised();
            }
        }

        public int getNumberofControls()
        {
            return ControlList.Count;
        }

        public CCBaseControl GetControlHandle(string ControlName)
        {
            foreach(CCBaseControl control in ControlList)
            {
                // Case-sensitive comparison; the first registered control with a matching name is
                // returned, and null when none matches.
                if (string.Compare(control.Name, ControlName) == 0)
                {
                    return control;
                }
            }
            return null;
        }

        public bool DoesControlExist(string ControlName)
        {
            if (GetControlHandle(ControlName) == null)
            {
                return false;
            }
            return true;
        }

    }
}
