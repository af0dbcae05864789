using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Language;

namespace UserCommSettings
{
    /// <summary>
    /// The General group: the language of the configurator's own texts (CCLanguage) and of the
    /// device driver's texts (DDLanguage). Choosing in a box selects that language in the
    /// LanguageContainer at once; the stored values change when the settings are saved.
    /// </summary>
    public class GeneralSettings : UserControl, IUserSettings
    {
        private const string DEFAULT_LANGUAGE = "English";
        private string ccLanguage = DEFAULT_LANGUAGE;
        private string ddLanguage = DEFAULT_LANGUAGE;
        /// <summary>Set while the lists are filled, so filling them selects nothing.</summary>
        private bool refreshing;
        private Label lblCCLanguage;
        private ComboBox cmbCCLanguage;
        private Label lblDDLanguage;
        private ComboBox cmbDDLanguage;

        public GeneralSettings()
        {
            InitializeComponent();
        }

        #region Public Methods
        /// <summary>
        /// Reads both languages from the group's element (null when the group is missing) and
        /// selects them; a missing language becomes English and returns true, as it must be saved.
        /// </summary>
        public Boolean Initialise(XElement elements)
        {
            bool SaveRequired = false;
            ccLanguage = ReadLanguage(elements, "CCLanguage", ref SaveRequired);
            ddLanguage = ReadLanguage(elements, "DDLanguage", ref SaveRequired);
            SetLanguages(ccLanguage, ddLanguage);
            return SaveRequired;
        }

        /// <summary>
        /// Selects both languages, as Cancel does to put back those the dialog opened with.
        /// </summary>
        public void SetLanguages(String CCLanguage, String DDLanguage)
        {
            LanguageContainer.CC_Selected_Language = CCLanguage;
            LanguageContainer.DD_Selected_Language = DDLanguage;
            RefreshLanguageLists();
        }
        #endregion

        #region Private Methods
        private static string ReadLanguage(XElement elements, string name, ref bool SaveRequired)
        {
            XElement element = (elements == null) ? null : elements.Element(name);
            string value = CCUtils.XMLHelper.GetAttributeString(element, "value", true);
            if (value != "")
            {
                return value;
            }
            SaveRequired = true;
            return DEFAULT_LANGUAGE;
        }

        /// <summary>
        /// Lists the languages found so far; the driver's are known only once a driver is opened.
        /// </summary>
        private void RefreshLanguageLists()
        {
            refreshing = true;
            FillList(cmbCCLanguage, LanguageContainer.LanguageTypes.MiveNix, LanguageContainer.CC_Selected_Language);
            FillList(cmbDDLanguage, LanguageContainer.LanguageTypes.DeviceDriver, LanguageContainer.DD_Selected_Language);
            refreshing = false;
        }

        private static void FillList(ComboBox box, LanguageContainer.LanguageTypes type, string selected)
        {
            box.Items.Clear();
            foreach (string name in LanguageContainer.LanguagesAvailable(type).Keys)
            {
                box.Items.Add(name);
            }
            box.SelectedItem = selected;
        }

        private void cmbCCLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!refreshing && cmbCCLanguage.SelectedItem != null)
            {
                LanguageContainer.CC_Selected_Language = (string)cmbCCLanguage.SelectedItem;
            }
        }

        private void cmbDDLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!refreshing && cmbDDLanguage.SelectedItem != null)
            {
                LanguageContainer.DD_Selected_Language = (string)cmbDDLanguage.SelectedItem;
            }
        }

        private void GeneralSettings_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                RefreshLanguageLists();
            }
        }
        #endregion

        #region Public interface Overrides
        public override String ToString()
        {
            return ("General");
        }

        public Boolean init_Driver_Settings(XElement elements)
        {
            // A driver has been opened, so its languages can now be listed.
            RefreshLanguageLists();
            return false;
        }

        public Boolean Get_Setting_String(String Property, ref String value)
        {
            Boolean ret_value = true;
            // The stored values, which differ from the selection until the settings are saved.
            if (Property == "CCLanguage")
            {
                value = ccLanguage;
            }
            else if (Property == "DDLanguage")
            {
                value = ddLanguage;
            }
            else
            {
                ret_value = false;
                value = null;
            }
            return ret_value;
        }

        public Boolean Get_Settings_Int(String Property, ref Int32 value)
        {
            value = 0;
            return false;
        }

        public Boolean Get_Setting_Decimal(String Property, ref Decimal value)
        {
            value = 0;
            return false;
        }

        /// <summary>
        /// Stores and writes the languages now selected.
        /// </summary>
        public void Save_Settings(XmlWriter xmlWriter)
        {
            ccLanguage = LanguageContainer.CC_Selected_Language;
            ddLanguage = LanguageContainer.DD_Selected_Language;
            xmlWriter.WriteStartElement("General");
            CCUtils.XMLHelper.WriteElementAndAttributes(xmlWriter, "CCLanguage", "value", ccLanguage);
            CCUtils.XMLHelper.WriteElementAndAttributes(xmlWriter, "DDLanguage", "value", ddLanguage);
            xmlWriter.WriteEndElement();
        }
        #endregion

        private void InitializeComponent()
        {
            lblCCLanguage = new Label();
            cmbCCLanguage = new ComboBox();
            lblDDLanguage = new Label();
            cmbDDLanguage = new ComboBox();
            SuspendLayout();

            lblCCLanguage.AutoSize = true;
            lblCCLanguage.Location = new Point(8, 12);
            lblCCLanguage.Name = "lblCCLanguage";
            lblCCLanguage.Text = "Configurator language";
            cmbCCLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbCCLanguage.Location = new Point(8, 30);
            cmbCCLanguage.Name = "cmbCCLanguage";
            cmbCCLanguage.Size = new Size(250, 21);
            cmbCCLanguage.TabIndex = 0;
            cmbCCLanguage.SelectedIndexChanged += new EventHandler(cmbCCLanguage_SelectedIndexChanged);

            lblDDLanguage.AutoSize = true;
            lblDDLanguage.Location = new Point(8, 65);
            lblDDLanguage.Name = "lblDDLanguage";
            lblDDLanguage.Text = "Device driver language";
            cmbDDLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDDLanguage.Location = new Point(8, 83);
            cmbDDLanguage.Name = "cmbDDLanguage";
            cmbDDLanguage.Size = new Size(250, 21);
            cmbDDLanguage.TabIndex = 1;
            cmbDDLanguage.SelectedIndexChanged += new EventHandler(cmbDDLanguage_SelectedIndexChanged);

            Controls.Add(lblCCLanguage);
            Controls.Add(cmbCCLanguage);
            Controls.Add(lblDDLanguage);
            Controls.Add(cmbDDLanguage);
            Name = "GeneralSettings";
            Size = new Size(271, 211);
            VisibleChanged += new EventHandler(GeneralSettings_VisibleChanged);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
