/*
 * Wraps the dialog's controls in plain properties, so the code driving the worker can set the
 * title, action, item, button texts and states, and the progress bar without reaching the
 * controls. Cancel only calls CancelAsync on the worker passed in. The worker must then check
 * CancellationPending itself and stop. Errors pile up in a read-only box until the dialog is next
 * shown. Then OnVisibleChanged empties it and rewinds the bar, so IsErrorPresent speaks for the
 * current run only.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace MiveNix
{
    /// <summary>
    /// Modal dialog shown while Modbus_ReadWrite's worker reads or writes: the action and item under
    /// way, a progress bar, the errors of this run, Cancel (asks the worker to stop) and Close.
    /// </summary>
    public class ModbusProgressForm : Form
    {
        /// <summary>
        /// Kept only so that Cancel can call CancelAsync on it.
        /// </summary>
        private readonly BackgroundWorker backgroundWorker;
        private readonly Label label_Status = new Label();
        private readonly Label label_Parameter = new Label();
        private readonly ProgressBar progressBar = new ProgressBar();
        private readonly Label label_Errors = new Label();
        private readonly TextBox textBox_Errors = new TextBox();
        private readonly Button button_Cancel = new Button();
        private readonly Button button_Close = new Button();

        public ModbusProgressForm(BackgroundWorker BackgroundWorker)
        {
            backgroundWorker = BackgroundWorker;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // With no title-bar buttons, button_Close is the way out, and the owner can disable it
            // while a run is under way.
            ControlBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(420, 280);
            label_Status.SetBounds(12, 12, 396, 18);
            label_Parameter.SetBounds(12, 34, 396, 18);
            progressBar.SetBounds(12, 58, 396, 20);
            label_Errors.SetBounds(12, 86, 396, 18);
            textBox_Errors.SetBounds(12, 106, 396, 128);
            textBox_Errors.Multiline = true;
            textBox_Errors.ReadOnly = true;
            textBox_Errors.ScrollBars = ScrollBars.Vertical;
            button_Cancel.SetBounds(252, 242, 75, 28);
            button_Close.SetBounds(333, 242, 75, 28);
            button_Cancel.Click += new EventHandler(button_Cancel_Click);
            button_Close.Click += new EventHandler(button_Close_Click);
            Controls.AddRange(new Control[] { label_Status, label_Parameter, progressBar, label_Errors, textBox_Errors, button_Cancel, button_Close });
        }

        public string Form_Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Status_Text
        {
            get { return label_Status.Text; }
            set { label_Status.Text = value; }
        }

        public string Parameter_Text
        {
            get { return label_Parameter.Text; }
            set { label_Parameter.Text = value; }
        }

        public string Error_Text
        {
            get { return label_Errors.Text; }
            set { label_Errors.Text = value; }
        }

        public string CancelButton_Text
        {
            get { return button_Cancel.Text; }
            set { button_Cancel.Text = value; }
        }

        public string CloseButton_Text
        {
            get { return button_Close.Text; }
            set { button_Close.Text = value; }
        }

        public bool CancelButton_Enabled
        {
            get { return button_Cancel.Enabled; }
            set { button_Cancel.Enabled = value; }
        }

        public bool CloseButton_Enabled
        {
            get { return button_Close.Enabled; }
            set { button_Close.Enabled = value; }
        }

        public int Progress_Size
        {
            get { return progressBar.Maximum; }
            // ProgressBar rejects a Value outside Minimum to Maximum with
            // ArgumentOutOfRangeException. With a size of 10, Progress_Value may go from 0 to 10.
            set { progressBar.Maximum = value; }
        }

        public int Progress_Value
        {
            get { return progressBar.Value; }
            set { progressBar.Value = value; }
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            // CancelAsync throws InvalidOperationException unless the worker was created with
            // WorkerSupportsCancellation set. It only raises CancellationPending, so the run ends
            // when the worker next checks it.
            backgroundWorker.CancelAsync();
        }

        private void button_Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        public void ErrorMessage_Add(string Message)
        {
            // Each message gets its own line, and AppendText scrolls the box to the end, so the
            // newest error stays in view.
            textBox_Errors.AppendText(Message + Environment.NewLine);
        }

        public bool IsErrorPresent()
        {
            // Any call to ErrorMessage_Add counts, even with an empty message. An empty message
            // still appends Environment.NewLine, which makes TextLength 2 on Windows.
            return textBox_Errors.TextLength > 0;
        }

        /// <summary>
        /// The dialog is shown again for each run, so each run starts with no errors.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                // Clearing happens only when the dialog becomes visible, not when it hides. The
                // errors of a finished run therefore stay readable until the next show.
                textBox_Errors.Clear();
                // The bar's default Minimum is 0, so this rewind stays in range whatever
                // Progress_Size was set to.
                progressBar.Value = 0;
            }
            base.OnVisibleChanged(e);
        }
    }
}
