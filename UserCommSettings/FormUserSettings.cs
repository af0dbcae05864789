using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace UserCommSettings
{
    public partial class FormUserSettings : Form
    {
        #region Private Fields
        //Root of the XML Document that is created to store the users comms settings
        private XDocument xData;
        //Folder and file name of the XML file holding the settings
        private string cSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + Application.ProductName;
        /// <summary>
        /// File name keeps its leading backslash so it can be appended straight to cSettingsPath.
        /// </summary>
        private string cSettingsFile = "\\Settings.xml";

        /// <summary>
        /// Keyed by group name ("General", "SerialPort"), the part before the dot in a property
        /// path; insertion order sets the order groups are written to the XML.
        /// </summary>
        private Dictionary<string, Object> Settings = new Dictionary<string, object>();
        public SerialSettingsData ssData = new SerialSettingsData();

        /// <summary>
        /// Languages as they stood when the form loaded, so Cancel can put them back.
        /// </summary>
        private String ccLanguageGlobal = "";
        private String ddLanguageGlobal = "";
        #endregion

        #region Constructors
        /// <summary>
        /// The file must exist before LoadXML, so a missing file is first written from the freshly
        /// created controls' defaults.
        /// </summary>
        public FormUserSettings()
        {
            bool SaveRequired = false;

            InitializeComponent();

            // Check if the settings file exists
            if (!File.Exists(cSettingsPath + cSettingsFile))
            {
                //Create the connections
                Directory.CreateDirectory(cSettingsPath);
                save_settings();
            }

            //Create an XML object to hold the setting information, from the XML file
            xData = CCUtils.XMLHelper.LoadXML(cSettingsPath + cSettingsFile);
            //Create groups of settings to interact with controls and save the settings value for comparison
            //General Settings
            Settings.Add("General", generalSettings1);
            // The group's ToString() doubles as its XML element name; a null element means the
            // group is absent from the file.
            XElement element = xData.Root.Element(generalSettings1.ToString());
            SaveRequired |= generalSettings1.Initialise(element);

            //Serial Port Settings
            element = xData.Root.Element(ssData.ToString());
            // Initialise_SerialSettingsData always returns true, so the file is rewritten on every
            // construction.
            SaveRequired |= ssData.Initialise_SerialSettingsData(element);
            // The control is handed ssData only after it has been filled from the XML.
            serialPortSettings1.Initialise(ssData);
            Settings.Add("SerialPort", ssData);


            //If any of the settings in the XML did not exist, ensure they are created now
            if (SaveRequired)
            {
                save_settings();

            }
            // Snapshot taken after loading so a later Cancel restores the saved values, not the
            // hard-coded defaults.
            serialPortSettings1.SaveOldPortValues();
        }
        #endregion

        #region Public Methods
        //Show the form without the general tab
        public DialogResult ShowDialog_CommsOnly()
        {
            // The tab is only removed from the TabControl, not disposed; FormClosing puts it back
            // for the next full ShowDialog.
            tabSettings.TabPages.Remove(tabGeneral);
            tabSettings.Refresh();
            return ShowDialog();
        }

        //Initialise any driver specific settings when we choose them from the menu
        public void Init_Driver_Settings()
        {

            // Each group reports true when its XML lacked a value it needed, and one save then
            // covers all groups.
            bool SaveRequired = false;
            foreach (KeyValuePair<string, Object> _setting in Settings)
            {
                XElement element = xData.Root.Element(((IUserSettings)_setting.Value).ToString());
                //Retrieve the value from the settings group
                SaveRequired |= ((IUserSettings)_setting.Value).init_Driver_Settings(element);
            }

            //if any of the values were not in the XML, ensure it is updated & saved
            if (SaveRequired)
            {
                save_settings();
            }
        }

        /// <summary>
        /// Property is "Group.Name", e.g. "General.CCLanguage" goes to the "General" group with
        /// "CCLanguage". A path with no dot throws on split[1]; an unknown group returns false and
        /// leaves value untouched.
        /// </summary>
        public Boolean Get_Setting_String(String Property, ref String value)
        {
            Boolean ret_value = false;
            //Retrieve the setting group
            String[] split = Property.Split('.');
            if (Settings.ContainsKey(split[0]))
            {
                //Retrieve the value from the settings group
                ret_value = ((IUserSettings)Settings[split[0]]).Get_Setting_String(split[1], ref value);
            }

            return ret_value;
        }

        /// <summary>
        /// Same "Group.Name" routing as Get_Setting_String, returning an integer.
        /// </summary>
        public Boolean Get_Settings_Int(String Property, ref Int32 value)
        {
            Boolean ret_value = false;
            //Retrieve the setting group
            String[] split = Property.Split('.');
            if (Settings.ContainsKey(split[0]))
            {
                //Retrieve the value from the settings group
                ret_value = ((IUserSettings)Settings[split[0]]).Get_Settings_Int(split[1], ref value);
            }

            return ret_value;
        }

        /// <summary>
        /// Same "Group.Name" routing as Get_Setting_String, returning a decimal.
        /// </summary>
        public Boolean Get_Setting_Decimal(String Property, ref Decimal value)
        {
            Boolean ret_value = false;
            //Retrieve the setting group
            String[] split = Property.Split('.');
            if (Settings.ContainsKey(split[0]))
            {
                //Retrieve the value from the settings group
                ret_value = ((IUserSettings)Settings[split[0]]).Get_Setting_Decimal(split[1], ref value);
            }

            return ret_value;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Overwrites the whole file. Each group writes its own element under the single "Settings"
        /// root, and Close ends the open root element.
        /// </summary>
        public void save_settings()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = true;
            settings.NewLineChars = "\r\n";
            XmlWriter xmlWriter = XmlWriter.Create(cSettingsPath + cSettingsFile, settings);

            xmlWriter.WriteStartElement("Settings");

            foreach (KeyValuePair<string, Object> _setting in Settings)
            {
                ((IUserSettings)_setting.Value).Save_Settings(xmlWriter);
            }

            xmlWriter.Close();
        }

        #endregion

        #region Local GUI Events
        private void button1_Click(object sender, EventArgs e)
        {
            // If any of the language settings have changed prompt to restart app
            String oldccLanguageGlobal = "";
            String oldddLanguageGlobal = "";
            // Read the stored languages before save_settings so they can be compared with the
            // selection now in the language container.
            Get_Setting_String("General.CCLanguage", ref oldccLanguageGlobal);
            Get_Setting_String("General.DDLanguage", ref oldddLanguageGlobal);

            save_settings();
            if ((!Language.LanguageContainer.CC_Selected_Language.Equals(oldccLanguageGlobal)) ||
                (!Language.LanguageContainer.DD_Selected_Language.Equals(oldddLanguageGlobal)))
            {
                MessageBox.Show(Language.LanguageContainer.Get_MiveNix_String("Restart_Msg"));
                // Restart relaunches the process so every form is rebuilt in the new language;
                // Hide below only runs when no restart is needed.
                Application.Restart();
            }
            
            // Hidden rather than closed so the same instance and its settings can be shown again.
            this.Hide();
        }


        private void button2_Click(object sender, EventArgs e)
        {
            // Undo port edits made since the last SaveOldPortValues.
            serialPortSettings1.RestoreOldPortValues();

            // If any of the preferences were changed replace them and presumably the language has also changed hence wipe the visuals.
            generalSettings1.SetLanguages(ccLanguageGlobal, ddLanguageGlobal);

            this.Hide();
        }

        private void FormUserSettings_Load(object sender, EventArgs e)
        {
            // Both checks stop the designer from running language lookups and settings reads when
            // it hosts the form.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            // Component Level editing within Visual Studio - Do Not execute!!!
            if (this.DesignMode)
                return;

            button1.Text = Language.LanguageContainer.Get_MiveNix_String("General_OK");
            button2.Text = Language.LanguageContainer.Get_MiveNix_String("General_Cancel");
            tabGeneral.Text = Language.LanguageContainer.Get_MiveNix_String("6");
            tabSerialPort.Text = Language.LanguageContainer.Get_MiveNix_String("7");
            btnBootloader.Text = Language.LanguageContainer.Get_MiveNix_String("71");

            // Record the current value of the language ComboBox
            Get_Setting_String("General.CCLanguage", ref ccLanguageGlobal);
            Get_Setting_String("General.DDLanguage", ref ddLanguageGlobal);
        }

        private void btnBootloader_Click(object sender, EventArgs e)
        {
            //Create a settings object that is compatible with modbus helper, to be supplied to flash loader
            ModbusHelper.SerialSettings SettingsDriver =  new ModbusHelper.SerialSettings();

            //Save the old port values from when the settings window was opened, before we change ports
            serialPortSettings1.SaveOldPortValues();

            save_settings();

            //Save the settings then load the bootloader software via the flash programmer using flash program API
            //Set the port specific settings in user settings to the particulars of the port being used at build time or in menu settings
            serialPortSettings1.UpdatePortValues();
            //If the port is RS485 stop here, as you cannot flash upgrade via RS485
            if (serialPortSettings1.IsPortRS485())
            {
                MessageBox.Show(Language.LanguageContainer.Get_MiveNix_String("FW_RS486_Update_Msg"));
                return;
            }

            // Baud rate and data bits are passed as plain numbers; the stored parity index 0/1/2
            // (None/Even/Odd) is mapped to the Parity enum, whose order is None/Odd/Even.
            SettingsDriver.BaudRate = ssData.Baudrate;
            SettingsDriver.DataBits = ssData.DataBits;
            SettingsDriver.Parity = (ssData.VParity == 1) ? Parity.Even : (ssData.VParity == 2) ? Parity.Odd : Parity.None;

            West.ZenneTia.FlashProgrammer.AccessFunctions apiFlash = new West.ZenneTia.FlashProgrammer.AccessFunctions();
            apiFlash.showBasicApplication(ssData.comPort, ssData.ComAddress, SettingsDriver);
        }

        #endregion

        private void FormUserSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Restores the General tab removed by ShowDialog_CommsOnly, at its original first
            // position.
            if (!(tabSettings.TabPages.Contains(tabGeneral)))
            {
                tabSettings.TabPages.Insert(0, tabGeneral);
            }
        }


    }
}
