/*
 * Builds a device's data model and user interface from the XML supplied by a device plugin.
 * LoadControls first reads the data definition document and turns each DataItem element into an
 * item in the data manager. It then reads the GUI document and builds the main window, the option
 * window and the wizard steps. Finally it finalises the data items, then the controls, then sets
 * the finalisation flag. The public OptionSelector and WizardWindow fields must be set by the
 * caller beforehand: OptionSelector is checked at the start, and WizardWindow only when a
 * WizardWindow element is present.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MiveNix;
using DebugControls;
using CCUtils;
using DataController;
using Interfaces;
using System.Xml.Linq;
using Language;

namespace MiveNix
{
    class XMLLoader
    {
        CCWindow windowHandle;
        ControlManager controlManagerHandle;
        DataController.DataManager dataManagerHandle;
        DeviceInterface.iDevicePlugin deviceToUse;
        PropertyGrid propertyGridHandle;
        /// <summary>
        /// Used in LoadControls only to warn when the Controls folder yields no plugins; actual
        /// control creation goes through the control manager's own plugin set.
        /// </summary>
        PluginLoader pluginLoader = new PluginLoader();
        
        public OptionSelector OptionSelector;
        public Wizard WizardWindow;

        /// <summary>
        /// Only stores the handles; nothing is loaded until LoadControls is called.
        /// </summary>
        public XMLLoader(CCWindow WindowHandle, ControlManager ControlManagerHandle, DataController.DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
        {
            windowHandle = WindowHandle;
            controlManagerHandle = ControlManagerHandle;
            dataManagerHandle = DataManagerHandle;
            propertyGridHandle = PropertyGridHandle;
        }


        public void LoadControls(DeviceInterface.iDevicePlugin DeviceToLoad)
        {
            // The check is made up front, so a missing option window stops the load before any
            // device file is read.
            if (OptionSelector == null)
            {
                DevMessageWindow.AddDevMessage("OptionSelector not allowed to be null before LoadControls function is called");
                return;
            }

            string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // 1) Load plugins for the controls
            Dictionary<string, object> plugins = pluginLoader.LoadPlugins(path + @"\Controls", typeof(PluginInterface.iControlPlugin).Name);
            
            // Kept in a field because Load_MainWindow later passes the device to the window setup.
            deviceToUse = DeviceToLoad;

            // Set before the GUI is built because wizard help-page paths include this driver
            // string.
            dataManagerHandle.SelectedDriverString = deviceToUse.Filename;

            if (plugins.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("No plugins found.");
            }

            // 2) load data into memory

            XDocument DataDefinitionDoc;
            XDocument DataDisplayDoc;
            // All three reads share one try block, so any failure logs its message and returns
            // before a single data item is added.
            try
            {
                DataDefinitionDoc = deviceToUse.getXML_Data_ToRead();
                DataDisplayDoc = deviceToUse.getXML_GUI_ToRead();
                XMLHelper.SetLuaContent(deviceToUse.getLUA_ToRead());
            }
            catch (Exception e)
            {
                DevMessageWindow.AddDevMessage("Load Failed: " + e.Message);
                return;
            }

            // The data document must have root Data; any other root ends the load with a message.
            if (DataDefinitionDoc.Root.Name != "Data")
            {
                DevMessageWindow.AddDevMessage(string.Format("Invalid root item found in DataDefinition XML file. Expected 'Data' but found '{0}'.", DataDefinitionDoc.Root.Name));
                return;
            }

            // find the DriverInformation element
            foreach (XElement element in DataDefinitionDoc.Root.Elements("DriverInformation").Elements())
            {
                // Each SupportedUnitType under DriverInformation overwrites DriverType, so the
                // last one wins.
                if (element.Name.ToString().Equals("SupportedUnitType"))
                    dataManagerHandle.DriverType = XMLHelper.GetAttributeString(element, "type", false);
            }
            if (dataManagerHandle.DriverType.Equals(""))
            {
                DevMessageWindow.AddDevMessage("No 'DriverInformation' found in DataDefinitions.XML");
            }

            // find the data item definitions and build them
            foreach (XElement element in DataDefinitionDoc.Root.Elements("DataItem"))
            {
                // Items are created and added in document order; the first item AddDataItem
                // refuses aborts the whole load. Items already added stay, and no GUI is built or
                // finalised.
                DataItem Item = CreateDataItem(element);
                bool success = dataManagerHandle.AddDataItem(Item.Group, Item);
                if (!success)
                {
                    DevMessageWindow.AddDevMessage("Load Aborted");
                    return;
                }
            }


            // find the Main Form
            foreach (XElement element in DataDisplayDoc.Root.Elements())
            {
                // Top-level GUI elements are dispatched by name in document order; any other name
                // is ignored.
                if (element.Name.ToString().Equals("MainWindow"))
                {
                    Load_MainWindow(element);
                }
                else if (element.Name.ToString().Equals("OptionWindow"))
                {
                    Load_OptionSelectWindow(element);
                }
                else if (element.Name.ToString().Equals("WizardWindow"))
                {
                    Load_WizardWindow(element);
                }
            }

            // Data items are finalised before controls, and the flag is set only after both steps.
            dataManagerHandle.FinaliseDataItems();
            controlManagerHandle.FinaliseControls();
            dataManagerHandle.FinalisationComplete = true;

        }

        private void Load_WizardWindow(XElement WizardElement)
        {
            // Unlike the OptionSelector guard, this throws, and LoadControls does not catch it, so
            // it reaches LoadControls' caller.
            if (WizardWindow == null)
            {
                throw new MemberAccessException("Wizard Window not set");
            }
            // Existing tabs are cleared so a second load does not add duplicate steps.
            WizardWindow.ClearTabs();

            // this will be a list of <Step>
            foreach (XElement e in WizardElement.Elements("StepList").Elements("Step"))
            {
                // create a tabpage that will hold this step
                TabPage tabPage = WizardWindow.AddTab(XMLHelper.GetElementString(e, "Name", false));

                // ListBox and NumericUD controls are collected here because the help browser may
                // appear later in the same step; they are wired to it only after the loop.
                List<Control> controlsToUpdateRangeInfo = new List<Control>();
                CCWebHelp helpBrowser = null;

                // Restarts at 0 for each step and advances only for ListBox and NumericUD, e.g.
                // ListBox, LabelMultiLine, NumericUD get tab indices 0 and 1.
                int tabIndex = 0;

                // this will be a list of individual controls (listbox, tabpage, etc)
                foreach (XElement controlElement in e.Elements("ControlList").Elements())
                {
                    if (controlElement.Name.ToString().Equals("LabelMultiLine"))
                    {
                        // transform the element to a real control
                        LabelMultiLine lbl = new LabelMultiLine();
                        lbl.Size = XMLHelper.GetElementSize(controlElement);
                        lbl.Location = XMLHelper.GetElementLocation(controlElement);
                        lbl.Text = XMLHelper.GetElementString(controlElement, "Text", false);
                        if (XMLHelper.DoesElementExist(controlElement, "Name"))
                        {
                            lbl.Name = XMLHelper.GetElementString(controlElement, "Name", false);
                        }

                        // add this control to the tabpage
                        tabPage.Controls.Add(lbl);
                    }
                    else if (controlElement.Name.ToString().Equals("ListBox"))
                    {
                        CCListBox listbox = new CCListBox(dataManagerHandle, propertyGridHandle, controlManagerHandle);
                        listbox.Size = XMLHelper.GetElementSize(controlElement);
                        listbox.Location = XMLHelper.GetElementLocation(controlElement);
                        listbox.TabIndex = tabIndex++;
                        // AssociatedData supplies the data item name and group that the list box
                        // is linked to.
                        string mDataName = XMLHelper.GetAttributeString(controlElement.Element("AssociatedData"), "Data", false);
                        string mDataGroup = XMLHelper.GetAttributeString(controlElement.Element("AssociatedData"), "Group", false);
                        listbox.LinkToData(mDataName, mDataGroup);
                        tabPage.Controls.Add(listbox);
                        // Only data-bound controls are registered with the control manager, so
                        // only they receive data changes and finalisation; labels, browsers and
                        // splitters are not.
                        controlManagerHandle.RegisterControl(listbox);

                        controlsToUpdateRangeInfo.Add(listbox);
                    }
                    else if (controlElement.Name.ToString().Equals("NumericUD"))
                    {
                        CCNumericUD numericUD = new CCNumericUD(dataManagerHandle, propertyGridHandle, controlManagerHandle);
                        numericUD.Size = XMLHelper.GetElementSize(controlElement);
                        numericUD.Location = XMLHelper.GetElementLocation(controlElement);
                        numericUD.TabIndex = tabIndex++;

                        if (XMLHelper.DoesElementExist(controlElement, "RangeInfoControl"))
                        {
                            // The range-info control name is optional and is only set when that
                            // element exists.
                            numericUD.RangeInfoControlName = XMLHelper.GetElementString(controlElement, "RangeInfoControl", false);
                        }

                        string mDataName = XMLHelper.GetAttributeString(controlElement.Element("AssociatedData"), "Data", false);
                        string mDataGroup = XMLHelper.GetAttributeString(controlElement.Element("AssociatedData"), "Group", false);
                        numericUD.LinkToData(mDataName, mDataGroup);
                        tabPage.Controls.Add(numericUD);
                        controlManagerHandle.RegisterControl(numericUD);

                        controlsToUpdateRangeInfo.Add(numericUD);
                    }
                    else if (controlElement.Name.ToString().Equals("WebBrowser"))
                    {
                        CCWebHelp webBrowser = new CCWebHelp();
                        webBrowser.Size = XMLHelper.GetElementSize(controlElement);
                        webBrowser.Location = XMLHelper.GetElementLocation(controlElement);
                        if (XMLHelper.DoesElementExist(controlElement, "URL"))
                        {
                            // Format arguments are out of order: {2} is the driver, {0} the
                            // language, {1} the file. For example, driver D, language en and file
                            // help.htm give
                            // StartupPath\DeviceDrivers\D\Resources\WebHelp\en\help.htm.
                            string file = System.Windows.Forms.Application.StartupPath + 
                                            string.Format(@"\DeviceDrivers\{2}\Resources\WebHelp\{0}\{1}",
                                                                    Language.LanguageContainer.DD_Selected_LanguageString,
                                                                    XMLHelper.GetAttributeString(controlElement.Element("URL"), "file", false),
                                                                    dataManagerHandle.SelectedDriverString);

                            webBrowser.SetWebPage(file);
                        }
                        tabPage.Controls.Add(webBrowser);
                        // If a step holds several WebBrowser elements, the last one becomes the
                        // help browser for that step.
                        helpBrowser = webBrowser;
                    }
                    else if (controlElement.Name.ToString().Equals("VerticalSplitter"))
                    {
                        Label label = new Label();
                        label.Size = XMLHelper.GetElementSize(controlElement);
                        // The XML size is applied first, then the width is forced to 2 so the
                        // height comes from XML; the horizontal splitter below does the reverse.
                        label.Width = 2;
                        label.Location = XMLHelper.GetElementLocation(controlElement);
                        label.AutoSize = false;
                        label.BorderStyle = BorderStyle.Fixed3D;
                        tabPage.Controls.Add(label);
                    }
                    else if (controlElement.Name.ToString().Equals("HorizontalSplitter"))
                    {
                        Label label = new Label();
                        label.Size = XMLHelper.GetElementSize(controlElement);
                        label.Height = 2;
                        label.Location = XMLHelper.GetElementLocation(controlElement);
                        label.AutoSize = false;
                        label.BorderStyle = BorderStyle.Fixed3D;
                        tabPage.Controls.Add(label);
                    }
                }

                // now that the helpbrowser is known, update the necessary controls
                if (helpBrowser != null)
                {
                    foreach (Control control in controlsToUpdateRangeInfo)
                    {
                        // Matching is done on the exact full type name, so a subclass of either
                        // control falls through to the message branch.
                        if (control.GetType().ToString().Equals("MiveNix.CCNumericUD"))
                        {
                            ((CCNumericUD)control).SetWebBrowser(helpBrowser);
                        }
                        else if (control.GetType().ToString().Equals("MiveNix.CCListBox"))
                        {
                            ((CCListBox)control).SetWebBrowser(helpBrowser);
                        }
                        else
                        {
                            DevMessageWindow.AddDevMessage("Unexpected control type in Load_WizardWindow() while adding webBrowser reference.");
                        }
                    }
                }
            }
        }

        private void Load_OptionSelectWindow(XElement OptionSelectElement)
        {
            // Throws instead of logging; reaching this point needs an OptionWindow element, since
            // LoadControls has already checked this field.
            if (OptionSelector == null)
            {
                throw new MemberAccessException("OptionSelector Window not set");
            }
            
         // loop through the first level elements and configure each
            foreach(XElement e in OptionSelectElement.Elements())
            {
                try
                {
                    // WindowStyle configures the option form itself; every other child becomes a
                    // control created by a plugin on that form.
                    if(e.Name.ToString().Equals("WindowStyle"))
                    {
                        XMLHelper.ConfigureForm(OptionSelector, e);
                    }
                    else
                    {
                        controlManagerHandle.CreateControlFromXML(e, OptionSelector);
                    }
                }
                catch (KeyNotFoundException)
                {
                    DevMessageWindow.AddDevMessage(string.Format("DLL Control \"{0}\" not found", e.Name.ToString()));
                }
                
            } 

        }

        private void Load_MainWindow(XElement MainFormElement)
        {
            // loop through the first level elements and configure each
            foreach (XElement e in MainFormElement.Elements())
            {
                try
                {
                    // WindowStyle sets up the main window together with the device; every other
                    // child becomes a plugin control on the main window.
                    if (e.Name.ToString().Equals("WindowStyle"))
                    {
                        windowHandle.SetupWindow(e, deviceToUse);
                    }
                    else
                    {
                        controlManagerHandle.CreateControlFromXML(e, windowHandle);
                    }
                }
                catch (KeyNotFoundException)
                {
                    DevMessageWindow.AddDevMessage(string.Format("DLL Control \"{0}\" not found", e.Name.ToString()));
                }

            } 


        }

        private DataItem CreateDataItem(XElement element)
        {
            // Name and Group come from child elements and identify the item within the data
            // manager.
            DataItem dataItem = new DataItem(XMLHelper.GetElementString(element, "Name", false), XMLHelper.GetElementString(element, "Group", false), dataManagerHandle);
            // The static item name is set for the XMLHelper calls made while this element is
            // processed and cleared again just before returning.
            XMLHelper.ItemName = dataItem.Name;
            // check for duplicate names
            DataItem checkDI;
            // A name already used in the same group is only logged; the item is still built and
            // returned.
            if (dataManagerHandle.FindGroup(dataItem.Group) != null)
            {
                checkDI = dataManagerHandle.FindGroup(dataItem.Group).FindDataItem(dataItem.Name);
                if (checkDI != null)
                {
                    DevMessageWindow.AddDevMessage(string.Format("Duplicate Name [{0}] found in [{1}]", dataItem.Name, dataItem.Group));                    
                }
            }

            dataItem.Description = XMLHelper.GetElementString(element, "Description", true);
            // These calls run before the Type tests below, which read dataItem.Type.
            XMLHelper.GetDispFormat(element, dataItem);
            XMLHelper.GetModbusDefinition(element, dataItem);

            if (dataItem.Type == ModbusType.Float)
            {
                // Float items take their decimal places from the DP attribute on DefaultValue.
                dataItem.DecimalPlaces = XMLHelper.GetAttributeInt(element.Element("DefaultValue"), "DP", false);
            }

            // Enum16 items get one registered entry per Enum (Value, Text and optional
            // ExtraAttributes) instead of limits; String items get neither, and every other type
            // gets limits.
            if (dataItem.Type == ModbusType.Enum16)
            {
                foreach (XElement subElement in element.Elements("EnumList").Elements("Enum"))
                {
                    dataItem.RegisterEnum(Convert.ToDecimal(XMLHelper.GetAttributeInt(subElement, "Value", false)),
                                                XMLHelper.GetAttributeString(subElement, "Text", false),
                                                XMLHelper.GetAttributeString(subElement, "ExtraAttributes", true));
                }
            }
            else if (dataItem.Type != ModbusType.String)
            {
                dataItem.SetValueLimits(XMLHelper.GetLimits(element));
            }


            //grab the extra attributes, if any
            if (XMLHelper.DoesElementExist(element, "ExtraAttributes"))
            {
                // The raw ExtraAttributes text is stored, then split into the item's value and
                // string lists.
                dataItem.extraAttributes = XMLHelper.GetElementString(element, "ExtraAttributes", false);
                dataItem.SplitExtraAttributes(dataItem.extraAttributes, ref dataItem.attributeValueList, ref dataItem.attributeStringList);
            }

            if (dataItem.Type != ModbusType.String)
            {

                // Non-string items read DefaultValue as a decimal and commit it; string items set
                // the raw text through SetCurrentValue.
                dataItem.SetCurrentValueAndCommit(XMLHelper.GetElementDecimal(element, "DefaultValue"), false);
            }
            else
            {
                dataItem.SetCurrentValue(XMLHelper.GetElementString(element, "DefaultValue", false), false);
            }

            // if this item is downloadable make sure there is no existing modbus location
            // at this address
            if (dataItem.Downloadable)
            {
                // The search covers only items already added, since this item has not yet been
                // added; a clash is logged but the item is still returned.
                DataItem checkModbus;
                checkModbus = dataManagerHandle.FindModbus(dataItem.Address);
                if (checkModbus != null)
                {
                    DevMessageWindow.AddDevMessage(string.Format("Duplicate Modbus Address [{0}] found in: [{1}]:[{2}] and [{3}]:[{4}]", dataItem.Address, dataItem.Group, dataItem.Name, checkModbus.Group, checkModbus.Name));
                    
                }
            }

            // add any lua functions
            XMLHelper.ProcessLuaList(element, dataItem);

            // reset static values
            XMLHelper.ItemName = "";
            return dataItem;
        }
    }
}
