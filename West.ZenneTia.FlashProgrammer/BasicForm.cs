/*
 * Takes COM settings and an S19 file and writes the file to the unit. StartWrite builds a
 * ProgrammingHelper from the values shown and starts bgwWrite. The worker connects through the
 * firmware and then the bootloader, writes the file, exits the bootloader and reports status
 * strings. The download status starts tmrStatus, which polls the helper every 100 ms for the
 * progress bar. Completion stops the timer, re-enables the controls and shows the outcome. Write
 * Program sets EraseAllPages before StartWrite, while a subclass sets up the sectors itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using ModbusHelper;
using West.ZenneTia.BootLoaderLibrary;
using West.ZenneTia.FlashProgrammer.Properties;

namespace West.ZenneTia.FlashProgrammer
{
    /// <summary>
    /// The program's start: COM settings, an S19 file and Write Program, which takes the unit from
    /// its firmware into the bootloader and writes the file on a background worker while a timer
    /// feeds the progress bar from the bootloader's status.
    /// </summary>
    public class BasicForm : Form
    {
        /// <summary>
        /// Made anew by each StartWrite and then shared by the worker, the timer and the completion
        /// handler.
        /// </summary>
        private ProgrammingHelper _helper;
        /// <summary>
        /// Data bits have no box on the form: 8 unless the settings constructor gives another
        /// value.
        /// </summary>
        private int _dataBits = 8;
        private System.ComponentModel.IContainer components;
        private BackgroundWorker bgwWrite;
        private Timer tmrStatus;
        private GroupBox grpCom;
        private Label lblPort;
        private ComboBox cmbPort;
        private Label lblAddress;
        private NumericUpDown nudAddress;
        private Label lblBaud;
        private ComboBox cmbBaud;
        private Label lblParity;
        private ComboBox cmbParity;
        private Label lblFile;
        private TextBox txtFile;
        private Button btnBrowse;
        protected Button btnWrite;
        private ProgressBar prgWrite;
        private Label lblStatus;

        public BasicForm()
        {
            InitializeComponent();
            // The port box stays editable, so the default name shows even when no such port is
            // listed.
            cmbPort.Items.AddRange(SerialPort.GetPortNames());
            cmbPort.Text = Resources.DefComPortCOM1;
            // Baud items are ints, so the default from the resources is converted to int; a string
            // would match no item and select nothing.
            foreach (BaudRates baud in Enum.GetValues(typeof(BaudRates)))
                cmbBaud.Items.Add((int)baud);
            cmbBaud.SelectedItem = Convert.ToInt32(Resources.DefComBaud19200);
            // Parity items are enum values, so the default is parsed from its name to match one of
            // them.
            cmbParity.Items.AddRange(new object[] { Parity.None, Parity.Even, Parity.Odd });
            cmbParity.SelectedItem = (Parity)Enum.Parse(typeof(Parity), Resources.DefComParityNone);
        }

        [CLSCompliant(false)]
        public BasicForm(string comPort, int address, SerialSettings serialSettings) : this()
        {
            cmbPort.Text = comPort;
            nudAddress.Value = address;
            cmbBaud.SelectedItem = serialSettings.BaudRate;
            cmbParity.SelectedItem = serialSettings.Parity;
            _dataBits = serialSettings.DataBits;
        }

        /// <summary>
        /// Connects and writes the chosen file with the sectors to erase as BootLoaderLib holds them.
        /// </summary>
        protected void StartWrite()
        {
            // Checked before the helper is built, so a missing file changes no state and leaves
            // the controls enabled.
            if (!File.Exists(txtFile.Text))
            {
                MessageBox.Show(this, Resources.SelectS19FileError, Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            SerialSettings settings = new SerialSettings();
            settings.BaudRate = (int)cmbBaud.SelectedItem;
            settings.Parity = (Parity)cmbParity.SelectedItem;
            settings.DataBits = _dataBits;
            _helper = new ProgrammingHelper(cmbPort.Text, (int)nudAddress.Value, settings);

            // Reset here because the timer only starts once the download phase is reported.
            prgWrite.Value = 0;
            SetBusy(true);
            bgwWrite.RunWorkerAsync(txtFile.Text);
        }

        private void SetBusy(bool busy)
        {
            // Disabling the group disables every COM box in it. Buttons are found by type among
            // the form's own controls, so a button a subclass adds, such as Erase Selected, is
            // disabled too.
            grpCom.Enabled = !busy;
            txtFile.Enabled = !busy;
            foreach (Control control in Controls)
                if (control is Button) control.Enabled = !busy;
        }

        private void btnWrite_Click(object sender, EventArgs e)
        {
            // Write Program erases the whole flash before writing.
            BootLoaderLib.EraseAllPages = true;
            StartWrite();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = Resources.SelectS19TypeFile;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    txtFile.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Result: null when the file was written, otherwise the message to show.
        /// </summary>
        private void bgwWrite_DoWork(object sender, DoWorkEventArgs e)
        {
            string filename = (string)e.Argument;
            ProgrammingHelper.eFIRMWARE_CONNECT msg = ProgrammingHelper.eFIRMWARE_CONNECT.NONE;

            bgwWrite.ReportProgress(0, Resources.StatusBarDevConnecting);
            // The firmware connection comes first. Its reason code picks the message: a
            // compatibility failure asks for another S19 file, and anything else reports a failed
            // connection.
            if (!_helper.FirmwareConnect(filename, ref msg))
            {
                e.Result = (msg == ProgrammingHelper.eFIRMWARE_CONNECT.COMPATIBILITY_FAILED) ? Resources.SelectS19FileError : Resources.ConnectionFailedError;
                return;
            }
            // The retrying connect runs only when the plain bootloader connect fails.
            if (!_helper.BootloaderConnect() && !_helper.BootloaderConnect_Retries())
            {
                e.Result = Resources.OpenCOMFailedError;
                return;
            }

            bgwWrite.ReportProgress(0, Resources.OperationDownload);
            bool written = _helper.startWriteProgram(filename);
            // The bootloader is exited whether the write succeeded or not.
            _helper.Bootloader_Exit();
            e.Result = written ? null : Resources.ConnextNextOnFailed;
        }

        private void bgwWrite_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            lblStatus.Text = (string)e.UserState;
            // The strings are compared by value, so only the download status starts the timer;
            // connecting only changes the label.
            if ((string)e.UserState == Resources.OperationDownload) tmrStatus.Start();
        }

        private void tmrStatus_Tick(object sender, EventArgs e)
        {
            _helper.UpdateStatusInformation();
            // Capped at 100 because the bar's Maximum is 100 and a larger Value would throw.
            prgWrite.Value = (int)Math.Min(_helper.getProgress(), 100);
        }

        private void bgwWrite_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            tmrStatus.Stop();
            SetBusy(false);

            // An exception from DoWork arrives in e.Error, and reading e.Result then would throw,
            // so Error is checked first.
            string error = (e.Error != null) ? Resources.OpenCOMFailedError : (string)e.Result;
            if (error == null)
            {
                // One last poll, so the bar shows the final progress that the stopped timer may
                // have missed.
                tmrStatus_Tick(this, EventArgs.Empty);
                lblStatus.Text = Resources.StatusBarDevDisconnected;
                MessageBox.Show(this, Resources.ConnectNextDevice, Resources.MessageInformation, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                lblStatus.Text = Resources.OperationAborted;
                MessageBox.Show(this, error, Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            bgwWrite = new BackgroundWorker();
            tmrStatus = new Timer(components);
            grpCom = new GroupBox();
            lblPort = new Label();
            cmbPort = new ComboBox();
            lblAddress = new Label();
            nudAddress = new NumericUpDown();
            lblBaud = new Label();
            cmbBaud = new ComboBox();
            lblParity = new Label();
            cmbParity = new ComboBox();
            lblFile = new Label();
            txtFile = new TextBox();
            btnBrowse = new Button();
            btnWrite = new Button();
            prgWrite = new ProgressBar();
            lblStatus = new Label();
            grpCom.SuspendLayout();
            ((ISupportInitialize)nudAddress).BeginInit();
            SuspendLayout();

            bgwWrite.WorkerReportsProgress = true;
            bgwWrite.DoWork += new DoWorkEventHandler(bgwWrite_DoWork);
            bgwWrite.ProgressChanged += new ProgressChangedEventHandler(bgwWrite_ProgressChanged);
            bgwWrite.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwWrite_RunWorkerCompleted);

            tmrStatus.Interval = 100;
            tmrStatus.Tick += new EventHandler(tmrStatus_Tick);

            lblPort.AutoSize = true;
            lblPort.Location = new Point(10, 25);
            lblPort.Text = "Port";
            cmbPort.Location = new Point(70, 21);
            cmbPort.Size = new Size(110, 21);
            cmbPort.TabIndex = 0;
            lblAddress.AutoSize = true;
            lblAddress.Location = new Point(200, 25);
            lblAddress.Text = "Address";
            nudAddress.Location = new Point(270, 21);
            nudAddress.Size = new Size(110, 20);
            nudAddress.Minimum = 1;
            nudAddress.Maximum = 247;
            nudAddress.Value = 1;
            nudAddress.TabIndex = 1;
            lblBaud.AutoSize = true;
            lblBaud.Location = new Point(10, 55);
            lblBaud.Text = "Baud";
            cmbBaud.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbBaud.Location = new Point(70, 51);
            cmbBaud.Size = new Size(110, 21);
            cmbBaud.TabIndex = 2;
            lblParity.AutoSize = true;
            lblParity.Location = new Point(200, 55);
            lblParity.Text = "Parity";
            cmbParity.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbParity.Location = new Point(270, 51);
            cmbParity.Size = new Size(110, 21);
            cmbParity.TabIndex = 3;

            grpCom.Controls.Add(lblPort);
            grpCom.Controls.Add(cmbPort);
            grpCom.Controls.Add(lblAddress);
            grpCom.Controls.Add(nudAddress);
            grpCom.Controls.Add(lblBaud);
            grpCom.Controls.Add(cmbBaud);
            grpCom.Controls.Add(lblParity);
            grpCom.Controls.Add(cmbParity);
            grpCom.Location = new Point(12, 12);
            grpCom.Size = new Size(396, 85);
            grpCom.Text = Resources.TabPageCOMConfigure;

            lblFile.AutoSize = true;
            lblFile.Location = new Point(12, 110);
            lblFile.Text = Resources.WriteFileName;
            txtFile.Location = new Point(12, 128);
            txtFile.Size = new Size(340, 20);
            txtFile.TabIndex = 4;
            btnBrowse.Location = new Point(358, 126);
            btnBrowse.Size = new Size(50, 24);
            btnBrowse.TabIndex = 5;
            btnBrowse.Text = "...";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += new EventHandler(btnBrowse_Click);

            btnWrite.Location = new Point(12, 165);
            btnWrite.Size = new Size(120, 25);
            btnWrite.TabIndex = 6;
            btnWrite.Text = Resources.WriteButtonName;
            btnWrite.UseVisualStyleBackColor = true;
            btnWrite.Click += new EventHandler(btnWrite_Click);

            prgWrite.Location = new Point(12, 205);
            prgWrite.Size = new Size(396, 23);
            prgWrite.Maximum = 100;
            lblStatus.Location = new Point(12, 235);
            lblStatus.Size = new Size(396, 20);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(420, 265);
            Controls.Add(grpCom);
            Controls.Add(lblFile);
            Controls.Add(txtFile);
            Controls.Add(btnBrowse);
            Controls.Add(btnWrite);
            Controls.Add(prgWrite);
            Controls.Add(lblStatus);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Icon = Resources.WCSFlash;
            Name = "BasicForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = Resources.UploadFirmwareLabel;
            grpCom.ResumeLayout(false);
            grpCom.PerformLayout();
            ((ISupportInitialize)nudAddress).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
