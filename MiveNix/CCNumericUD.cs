using System;
using System.Drawing;
using System.Windows.Forms;

using DebugControls;
using DataController;
using Language;

namespace MiveNix
{
    /// <summary>
    /// Wizard control for a numeric item: an up-down box held within the item's limits, with its
    /// range shown in the control named RangeInfoControlName and help in the wizard's browser.
    /// </summary>
    public class CCNumericUD : CCBaseControl
    {
        public string RangeInfoControlName = "";

        private NumericUpDown numericUpDown = new NumericUpDown();
        private DataManager dataManagerHandle;
        private CCWebHelp WebBrowser;

        public CCNumericUD(DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
            : base(DataManagerHandle)
        {
            this.PropertyGridHandle = PropertyGridHandle;
            this.dataManagerHandle = DataManagerHandle;
            numericUpDown.Dock = DockStyle.Fill;
            numericUpDown.Enter += new EventHandler(numericUpDown_Enter);
            Controls.Add(numericUpDown);

            SetFloatSupport();
            SetSInt16Support();
            SetUInt16Support();
        }

        public void SetWebBrowser(CCWebHelp WebBrowser)
        {
            this.WebBrowser = WebBrowser;
        }

        public override void FinaliseControl()
        {
            RefreshControlWithData();
        }

        public override void RefreshControlWithData()
        {
            // Detached while the box is set up, so loading the value does not write it back.
            numericUpDown.ValueChanged -= new EventHandler(numericUpDown_ValueChanged);

            if (!LinkedDataExists())
            {
                DevMessageWindow.AddDevMessage(Name + " has no valid linked data");
                numericUpDown.ForeColor = ControlColours.InvalidColour;
                return;
            }

            Limits limits = GetLinkedDataLimits_Decimal();
            decimal value = GetLinkedData_Decimal();
            numericUpDown.DecimalPlaces = (LinkedDataItem.Type == ModbusType.Float) ? (int)LinkedDataItem.DecimalPlaces : 0;
            numericUpDown.Increment = LinkedDataItem.customInc ? LinkedDataItem.increment : (decimal)Math.Pow(10, -numericUpDown.DecimalPlaces);
            // A value outside the limits is still shown as it is, in the invalid colour.
            numericUpDown.Minimum = Math.Min(limits.Lower, value);
            numericUpDown.Maximum = Math.Max(limits.Upper, value);
            numericUpDown.Value = value;

            Control rangeInfo = (Parent == null || RangeInfoControlName == "") ? null : Parent.Controls[RangeInfoControlName];
            if (rangeInfo != null)
            {
                rangeInfo.Text = limits.Lower + " ... " + limits.Upper;
            }

            EnableControl(GetLinkedData_Enabled());
            numericUpDown.ValueChanged += new EventHandler(numericUpDown_ValueChanged);
        }

        public override void EnableControl(bool Enable)
        {
            numericUpDown.Enabled = Enable;
            numericUpDown.ForeColor = (GetLinkedData_Status() == Status.Valid) ? ControlColours.StandardColour : ControlColours.InvalidColour;
        }

        /// <summary>
        /// Wizard steps are not part of the main window's saved layout, so nothing is written.
        /// </summary>
        public override void WriteSettingsXML(System.Xml.XmlWriter xmlWriter)
        {
        }

        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            SetLinkedData_Decimal(numericUpDown.Value);
            numericUpDown.ForeColor = (GetLinkedData_Status() == Status.Valid) ? ControlColours.StandardColour : ControlColours.InvalidColour;
        }

        /// <summary>
        /// Shows the page named by the item's URLHelp attribute, as CCListBox does.
        /// </summary>
        private void numericUpDown_Enter(object sender, EventArgs e)
        {
            string helpURL = "";
            if (WebBrowser != null && LinkedDataExists() && LinkedDataItem.GetAttributeString("URLHelp", ref helpURL))
            {
                WebBrowser.SetWebPage(string.Format(Application.StartupPath + "\\DeviceDrivers\\{2}\\Resources\\WebHelp\\{0}\\{1}", LanguageContainer.DD_Selected_LanguageString, helpURL, dataManagerHandle.SelectedDriverString));
            }
        }
    }
}
