/*
 * Builds the main window in a fixed order. The configurator's language and user settings come
 * first, then the control manager and layout loader over one shared DataManager, then the Modbus
 * manager and its read/write helper, and last the menus and the driver list. Menu items that need
 * a driver start disabled and are collected in driverJobs. Choosing a driver loads its language
 * and layout, enables those items and disables further opening. Lua direct writes come back
 * through DirectMBWrite, which opens and closes the connection around each write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

using CCUtils;
using DataController;
using DebugControls;
using DeviceInterface;
using Language;
using ModbusManager;
using UserCommSettings;

namespace MiveNix
{
    /// <summary>
    /// The configurator's main window. It joins the data manager, the control manager and the
    /// layout loader, lists the device drivers found in DeviceDrivers/&lt;name&gt;/, and offers
    /// one menu item per job. With a property grid the controls are edited; with null they run
    /// and a click shows the help text.
    /// </summary>
    public class CCWindow : Form
    {
        /// <summary>
        /// Null makes the controls run instead of being edited; the handle is passed on to both the
        /// control manager and the layout loader.
        /// </summary>
        private readonly PropertyGrid propertyGridHandle;
        /// <summary>
        /// The single DataManager shared by the control manager, layout loader, Modbus manager,
        /// read/write helper and print.
        /// </summary>
        private readonly DataManager dataManager = new DataManager();
        private readonly ControlManager controlManager;
        private readonly XMLLoader xmlLoader;
        private readonly OptionSelector optionSelector = new OptionSelector();
        private readonly Wizard wizard = new Wizard();
        private readonly FormUserSettings userSettings;
        private readonly MBManager mbManager;
        private readonly Modbus_ReadWrite modbusReadWrite;
        private readonly Print print = new Print();
        private readonly ControlSaver controlSaver = new ControlSaver();
        /// <summary>
        /// Null until a driver is opened; the save-layout job that uses it stays disabled until
        /// then.
        /// </summary>
        private iDevicePlugin device;

        private readonly MenuStrip menuStrip = new MenuStrip();
        private ToolStripMenuItem openDriverMenu;
        /// <summary>
        /// Collected by AddMenu while disabled, then enabled together by OpenDriver.
        /// </summary>
        private readonly List<ToolStripItem> driverJobs = new List<ToolStripItem>();
        /// <summary>
        /// Maps each driver's menu item to its plugin, so one click handler can tell which driver
        /// was chosen.
        /// </summary>
        private readonly Dictionary<ToolStripItem, iDevicePlugin> drivers = new Dictionary<ToolStripItem, iDevicePlugin>();
        private readonly ToolStripLabel productImage = new ToolStripLabel();
        /// <summary>
        /// Kept so SaveWindow writes back the same Image name that SetupWindow read; "" when the
        /// layout had none.
        /// </summary>
        private string productImageName = "";

        public CCWindow(PropertyGrid PropertyGridHandle)
        {
            propertyGridHandle = PropertyGridHandle;

            // The settings hold the chosen language, so they are read before any text is shown.
            LanguageLoader.Initialise_Language(LanguageContainer.LanguageTypes.MiveNix, Path.Combine(Application.StartupPath, "Languages"));
            userSettings = new FormUserSettings();
            // Only a selected name that is among the languages found is loaded; otherwise every
            // text falls back to its id.
            if (LanguageContainer.LanguagesAvailable(LanguageContainer.LanguageTypes.MiveNix).ContainsKey(LanguageContainer.CC_Selected_Language))
            {
                LanguageLoader.Load_Language(LanguageContainer.LanguageTypes.MiveNix, LanguageContainer.CC_Selected_Language);
            }

            controlManager = new ControlManager(this, dataManager, propertyGridHandle);
            // The loader is handed the control manager, so the control manager is built first.
            xmlLoader = new XMLLoader(this, controlManager, dataManager, propertyGridHandle);
            xmlLoader.OptionSelector = optionSelector;
            xmlLoader.WizardWindow = wizard;

            mbManager = new MBManager(dataManager);
            // Called again after each settings dialog, so changed comms settings reach the Modbus
            // manager.
            mbManager.updateSerialSettings(userSettings);
            modbusReadWrite = new Modbus_ReadWrite(dataManager, mbManager);
            // Gives the data manager the function it calls for Lua direct writes.
            dataManager.SetDirectMBWriteFunction(DirectMBWrite);

            Text = "MiveNix";
            ClientSize = new System.Drawing.Size(800, 600);
            // BuildMenus must run first, because FindDrivers adds its entries under
            // openDriverMenu.
            BuildMenus();
            FindDrivers();
        }

        #region Menus

        private ToolStripMenuItem AddMenu(ToolStripMenuItem Parent, string TextID, EventHandler Job, bool NeedsDriver)
        {
            // The text is fetched once, when the menu is built, from the language loaded in the
            // constructor.
            ToolStripMenuItem item = new ToolStripMenuItem(LanguageContainer.Get_MiveNix_String(TextID));
            if (Job != null)
            {
                item.Click += Job;
            }
            if (NeedsDriver)
            {
                item.Enabled = false;
                driverJobs.Add(item);
            }
            // A null Parent puts the item on the menu strip as a top-level menu.
            if (Parent == null)
            {
                menuStrip.Items.Add(item);
            }
            else
            {
                Parent.DropDownItems.Add(item);
            }
            return item;
        }

        private void BuildMenus()
        {
            // Headers get a null job; only their submenu items carry click handlers.
            ToolStripMenuItem file = AddMenu(null, "Menu_File", null, false);
            openDriverMenu = AddMenu(file, "Menu_OpenDriver", null, false);
            AddMenu(file, "Menu_SaveLayout", new EventHandler(menuSaveLayout_Click), true);
            AddMenu(file, "Menu_Print", new EventHandler(menuPrint_Click), true);
            AddMenu(file, "Menu_Exit", new EventHandler(menuExit_Click), false);

            ToolStripMenuItem unit = AddMenu(null, "Menu_Unit", null, false);
            AddMenu(unit, "Menu_ReadUnitType", new EventHandler(menuReadUnitType_Click), true);
            AddMenu(unit, "Menu_ReadAll", new EventHandler(menuReadAll_Click), true);
            AddMenu(unit, "Menu_WriteAll", new EventHandler(menuWriteAll_Click), true);

            ToolStripMenuItem tools = AddMenu(null, "Menu_Tools", null, false);
            AddMenu(tools, "Menu_Settings", new EventHandler(menuSettings_Click), false);
            AddMenu(tools, "Menu_CommsSettings", new EventHandler(menuCommsSettings_Click), false);
            AddMenu(tools, "Menu_OptionWindow", new EventHandler(menuOptionWindow_Click), true);
            AddMenu(tools, "Menu_Wizard", new EventHandler(menuWizard_Click), true);
            AddMenu(tools, "Menu_DevMessages", new EventHandler(menuDevMessages_Click), false);

            // Right alignment places the driver image at the far end of the menu bar.
            productImage.Alignment = ToolStripItemAlignment.Right;
            menuStrip.Items.Add(productImage);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
        }

        /// <summary>
        /// One menu entry per device driver plugin found in a folder of DeviceDrivers; the folder
        /// name becomes the driver's Filename.
        /// </summary>
        private void FindDrivers()
        {
            string driverFolder = Path.Combine(Application.StartupPath, "DeviceDrivers");
            // With no DeviceDrivers folder, the open-driver submenu stays empty and the driver
            // jobs can never be enabled.
            if (!Directory.Exists(driverFolder))
            {
                DevMessageWindow.AddDevMessage("No DeviceDrivers folder found in " + Application.StartupPath);
                return;
            }
            PluginLoader pluginLoader = new PluginLoader();
            foreach (string folder in Directory.GetDirectories(driverFolder))
            {
                // One folder may yield several plugins; each becomes its own menu entry, named by
                // GetPluginName, and all share the folder name as Filename.
                foreach (object plugin in pluginLoader.LoadPlugins(folder, typeof(iDevicePlugin).Name).Values)
                {
                    iDevicePlugin driver = (iDevicePlugin)plugin;
                    // OpenDriver builds paths from this name, e.g. a folder DeviceDrivers/PumpA
                    // gives the language folder DeviceDrivers/PumpA/Languages.
                    driver.Filename = Path.GetFileName(folder);
                    ToolStripMenuItem item = new ToolStripMenuItem(driver.GetPluginName());
                    item.Click += new EventHandler(driverItem_Click);
                    drivers.Add(item, driver);
                    openDriverMenu.DropDownItems.Add(item);
                }
            }
        }

        #endregion

        #region Jobs

        private void driverItem_Click(object sender, EventArgs e)
        {
            // The sender is the clicked menu item, which is the key FindDrivers stored.
            OpenDriver(drivers[(ToolStripItem)sender]);
        }

        /// <summary>
        /// Loads the driver's language, data items, Lua rules and screen layout. One driver is
        /// opened per run.
        /// </summary>
        private void OpenDriver(iDevicePlugin Driver)
        {
            device = Driver;
            LanguageLoader.Initialise_Language(LanguageContainer.LanguageTypes.DeviceDriver, Path.Combine(Application.StartupPath, "DeviceDrivers", Driver.Filename, "Languages"));
            // Driver settings are initialised after the driver's languages are listed and before
            // DD_Selected_Language is checked against them.
            userSettings.Init_Driver_Settings();
            if (LanguageContainer.LanguagesAvailable(LanguageContainer.LanguageTypes.DeviceDriver).ContainsKey(LanguageContainer.DD_Selected_Language))
            {
                LanguageLoader.Load_Language(LanguageContainer.LanguageTypes.DeviceDriver, LanguageContainer.DD_Selected_Language);
            }

            xmlLoader.LoadControls(Driver);

            // The whole open-driver submenu is disabled while the driver jobs are enabled.
            openDriverMenu.Enabled = false;
            foreach (ToolStripItem job in driverJobs)
            {
                job.Enabled = true;
            }
        }

        private void menuSaveLayout_Click(object sender, EventArgs e)
        {
            controlSaver.SaveControls(this, device, controlManager);
        }

        private void menuPrint_Click(object sender, EventArgs e)
        {
            print.Print_Document(dataManager);
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void menuReadUnitType_Click(object sender, EventArgs e)
        {
            List<UnitInfo> unitInfo;
            modbusReadWrite.Read_UnitType(out unitInfo);
        }

        private void menuReadAll_Click(object sender, EventArgs e)
        {
            modbusReadWrite.Read_AllParameters();
        }

        private void menuWriteAll_Click(object sender, EventArgs e)
        {
            modbusReadWrite.Write_AllParameters();
        }

        private void menuSettings_Click(object sender, EventArgs e)
        {
            // ShowDialog blocks until the dialog closes, then the Modbus manager is given whatever
            // settings the dialog holds.
            userSettings.ShowDialog();
            mbManager.updateSerialSettings(userSettings);
        }

        private void menuCommsSettings_Click(object sender, EventArgs e)
        {
            userSettings.ShowDialog_CommsOnly();
            mbManager.updateSerialSettings(userSettings);
        }

        private void menuOptionWindow_Click(object sender, EventArgs e)
        {
            // Shows the single instance created with the window and brings it to the front.
            optionSelector.Show();
            optionSelector.BringToFront();
        }

        private void menuWizard_Click(object sender, EventArgs e)
        {
            wizard.Show();
            wizard.BringToFront();
        }

        private void menuDevMessages_Click(object sender, EventArgs e)
        {
            // Each click opens a new window, which then becomes the one receiving live messages.
            new DevMessageWindow().Show();
        }

        /// <summary>
        /// Lua's DM_DirectMBWrite: writes one value to the unit straight away.
        /// </summary>
        private Result.Result DirectMBWrite(DataItem DI, decimal ValueToWrite)
        {
            mbManager.ModbusConnect();
            // The finally block makes the disconnect run even when writeModbus throws; otherwise
            // writeModbus's Result is returned after the disconnect.
            try
            {
                return mbManager.writeModbus(DI, ValueToWrite);
            }
            finally
            {
                mbManager.ModbusDisConnect();
            }
        }

        #endregion

        #region Layout

        /// <summary>
        /// Applies the layout's WindowStyle: title, client size and the driver image shown at the
        /// right of the menu bar.
        /// </summary>
        public void SetupWindow(XElement WindowStyle, iDevicePlugin DeviceToUse)
        {
            XMLHelper.ConfigureForm(this, WindowStyle);
            productImageName = XMLHelper.GetElementString(WindowStyle, "Image", true);
            // Image is optional: "" clears the menu-bar image, and any other name is loaded from
            // the driver's resources.
            productImage.Image = (productImageName == "") ? null : DeviceToUse.getResourceImage(productImageName);
        }

        /// <summary>
        /// Writes the elements SetupWindow reads.
        /// </summary>
        public void SaveWindow(XmlWriter XmlWriter)
        {
            // Text and Size are written under the caller's WindowStyle element; Image is written
            // only when one was set, so a layout without an image stays without one.
            XmlWriter.WriteElementString("Text", Text);
            XMLHelper.WriteElementSize(XmlWriter, ClientSize);
            if (productImageName != "")
            {
                XmlWriter.WriteElementString("Image", productImageName);
            }
        }

        #endregion
    }
}
