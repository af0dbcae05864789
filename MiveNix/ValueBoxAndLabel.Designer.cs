namespace MiveNix
{
    partial class ValueBoxAndLabel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label_Text = new System.Windows.Forms.Label();
            this.NumericBox_Value = new System.Windows.Forms.NumericUpDown();
            this.label_Tip = new System.Windows.Forms.Label();
            this.timer_DelayedUpdate = new System.Windows.Forms.Timer(this.components);
            this.tbOverlay = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.NumericBox_Value)).BeginInit();
            this.SuspendLayout();
            // 
            // label_Text
            // 
            this.label_Text.Location = new System.Drawing.Point(3, 5);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new System.Drawing.Size(225, 18);
            this.label_Text.TabIndex = 0;
            this.label_Text.Text = "label_Text";
            this.label_Text.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // NumericBox_Value
            // 
            this.NumericBox_Value.BackColor = System.Drawing.SystemColors.Window;
            this.NumericBox_Value.DecimalPlaces = 1;
            this.NumericBox_Value.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.NumericBox_Value.Location = new System.Drawing.Point(234, 3);
            this.NumericBox_Value.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.NumericBox_Value.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.NumericBox_Value.Name = "NumericBox_Value";
            this.NumericBox_Value.Size = new System.Drawing.Size(200, 20);
            this.NumericBox_Value.TabIndex = 1;
            this.NumericBox_Value.ValueChanged += new System.EventHandler(this.NumericBox_Value_ValueChanged);
            this.NumericBox_Value.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NumericBox_Value_KeyPress);
            this.NumericBox_Value.Leave += new System.EventHandler(this.NumericBox_Value_Leave);
            this.NumericBox_Value.MouseUp += new System.Windows.Forms.MouseEventHandler(this.NumericBox_Value_MouseUp);
            // 
            // label_Tip
            // 
            this.label_Tip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label_Tip.Location = new System.Drawing.Point(440, 5);
            this.label_Tip.Name = "label_Tip";
            this.label_Tip.Size = new System.Drawing.Size(257, 18);
            this.label_Tip.TabIndex = 2;
            this.label_Tip.Text = "label_Tip";
            // 
            // timer_DelayedUpdate
            // 
            this.timer_DelayedUpdate.Interval = 350;
            this.timer_DelayedUpdate.Tick += new System.EventHandler(this.timer_DelayedUpdate_Tick);
            // 
            // tbOverlay
            // 
            this.tbOverlay.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbOverlay.Location = new System.Drawing.Point(236, 5);
            this.tbOverlay.Name = "tbOverlay";
            this.tbOverlay.Size = new System.Drawing.Size(180, 13);
            this.tbOverlay.TabIndex = 3;
            this.tbOverlay.Visible = false;
            this.tbOverlay.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbOverlay_KeyPress);
            // 
            // ValueBoxAndLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.tbOverlay);
            this.Controls.Add(this.label_Tip);
            this.Controls.Add(this.NumericBox_Value);
            this.Controls.Add(this.label_Text);
            this.Name = "ValueBoxAndLabel";
            this.Size = new System.Drawing.Size(700, 28);
            ((System.ComponentModel.ISupportInitialize)(this.NumericBox_Value)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label_Text;
        private System.Windows.Forms.NumericUpDown NumericBox_Value;
        private System.Windows.Forms.TextBox tbOverlay;
        private System.Windows.Forms.Label label_Tip;
        private System.Windows.Forms.Timer timer_DelayedUpdate;
    }
}
