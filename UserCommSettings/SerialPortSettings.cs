using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace UserCommSettings
{
    /// <summary>
    /// Shows and edits a SerialSettingsData: the unit's port (configuration or RS485), the port
    /// name, address, baud rate, data bits and parity. Every change goes into the data at once, so
    /// a save writes what is shown; the values shown follow the unit's port chosen.
    /// </summary>
    public class SerialPortSettings : UserControl
    {
        private SerialSettingsData _data;
        /// <summary>Set while values are put into the boxes, so showing them changes nothing.</summary>
        private bool showing;
        private Label lblUnitsPort;
        private ComboBox cmbUnitsPort;
        private Label lblPort;
        private ComboBox cmbPort;
        private Label lblAddress;
        private NumericUpDown nudAddress;
        private Label lblBaudrate;
        private ComboBox cmbBaudrate;
        private Label lblDataBits;
        private ComboBox cmbDataBits;
        private Label lblParity;
        private ComboBox cmbParity;

        public SerialPortSettings()
        {
            InitializeComponent();
        }

        #region Public Methods
        public void Initialise(SerialSettingsData data)
        {
            _data = data;
            FillList(cmbUnitsPort, _data.UnitsPortAvailable);
            FillList(cmbBaudrate, _data.BaudrateAvailable);
            FillList(cmbDataBits, _data.DataBitsAvailable);
            FillList(cmbParity, _data.vParityAvailable);
            ShowPortValues();
        }

        public void SaveOldPortValues()
        {
            _data.SaveOldPortValues();
        }

        public void RestoreOldPortValues()
        {
            _data.RestoreOldPortValues();
            ShowPortValues();
        }

        /// <summary>
        /// Takes every value shown into the data.
        /// </summary>
        public void UpdatePortValues()
        {
            _data.UnitsPort = cmbUnitsPort.SelectedIndex;
            _data.comPort = cmbPort.Text;
            _data.ComAddress = (int)nudAddress.Value;
            // A value not in a list is shown as no selection and kept as it is.
            if (cmbBaudrate.SelectedItem != null) _data.Baudrate = Convert.ToInt32(cmbBaudrate.SelectedItem);
            if (cmbDataBits.SelectedItem != null) _data.DataBits = Convert.ToInt32(cmbDataBits.SelectedItem);
            if (cmbParity.SelectedIndex >= 0) _data.VParity = cmbParity.SelectedIndex;
        }

        public bool IsPortRS485()
        {
            return _data.UnitsPort == 1;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The keys of the *Available dictionaries run 0, 1, 2, ..., so a box's index is its key.
        /// </summary>
        private static void FillList(ComboBox box, Dictionary<int, string> available)
        {
            box.Items.Clear();
            for (int key = 0; key < available.Count; key++)
                box.Items.Add(available[key]);
        }

        private void ShowPortValues()
        {
            showing = true;
            cmbUnitsPort.SelectedIndex = _data.UnitsPort;
            cmbPort.Text = _data.comPort;
            nudAddress.Value = Math.Max(nudAddress.Minimum, Math.Min(nudAddress.Maximum, _data.ComAddress));
            cmbBaudrate.SelectedItem = _data.Baudrate.ToString();
            cmbDataBits.SelectedItem = _data.DataBits.ToString();
            cmbParity.SelectedIndex = _data.VParity;
            showing = false;
        }

        private void Value_Changed(object sender, EventArgs e)
        {
            if (showing || _data == null) return;
            if (sender == cmbUnitsPort)
            {
                // The other port's values are shown, not taken over.
                _data.UnitsPort = cmbUnitsPort.SelectedIndex;
                ShowPortValues();
                return;
            }
            UpdatePortValues();
        }

        /// <summary>
        /// Lists the ports that can be opened now; the name typed or chosen before stays.
        /// </summary>
        private void cmbPort_DropDown(object sender, EventArgs e)
        {
            string typed = cmbPort.Text;
            _data.RefreshPorts();
            _data.comPort = typed;
            cmbPort.Items.Clear();
            cmbPort.Items.AddRange(_data.PortsAvailable.ToArray());
        }
        #endregion

        private void InitializeComponent()
        {
            lblUnitsPort = new Label();
            cmbUnitsPort = new ComboBox();
            lblPort = new Label();
            cmbPort = new ComboBox();
            lblAddress = new Label();
            nudAddress = new NumericUpDown();
            lblBaudrate = new Label();
            cmbBaudrate = new ComboBox();
            lblDataBits = new Label();
            cmbDataBits = new ComboBox();
            lblParity = new Label();
            cmbParity = new ComboBox();
            ((System.ComponentModel.ISupportInitialize)nudAddress).BeginInit();
            SuspendLayout();

            Label[] labels = { lblUnitsPort, lblPort, lblAddress, lblBaudrate, lblDataBits, lblParity };
            string[] texts = { "Unit's port", "Port", "Address", "Baud rate", "Data bits", "Parity" };
            Control[] boxes = { cmbUnitsPort, cmbPort, nudAddress, cmbBaudrate, cmbDataBits, cmbParity };
            string[] names = { "cmbUnitsPort", "cmbPort", "nudAddress", "cmbBaudrate", "cmbDataBits", "cmbParity" };
            for (int i = 0; i < labels.Length; i++)
            {
                boxes[i].Name = names[i];
                labels[i].AutoSize = true;
                labels[i].Location = new Point(8, 14 + 32 * i);
                labels[i].Text = texts[i];
                boxes[i].Location = new Point(110, 10 + 32 * i);
                boxes[i].Size = new Size(150, 21);
                boxes[i].TabIndex = i;
                Controls.Add(labels[i]);
                Controls.Add(boxes[i]);
            }
            foreach (ComboBox box in new ComboBox[] { cmbUnitsPort, cmbBaudrate, cmbDataBits, cmbParity })
            {
                box.DropDownStyle = ComboBoxStyle.DropDownList;
                box.SelectedIndexChanged += new EventHandler(Value_Changed);
            }
            // Editable, so a port that is not listed can be typed.
            cmbPort.DropDownStyle = ComboBoxStyle.DropDown;
            cmbPort.TextChanged += new EventHandler(Value_Changed);
            cmbPort.DropDown += new EventHandler(cmbPort_DropDown);
            nudAddress.Minimum = 1;
            nudAddress.Maximum = 247;
            nudAddress.ValueChanged += new EventHandler(Value_Changed);

            Name = "SerialPortSettings";
            Size = new Size(271, 243);
            ((System.ComponentModel.ISupportInitialize)nudAddress).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
