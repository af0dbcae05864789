namespace MiveNix
{
    partial class TimeBoxControl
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
            this.label_Tip = new System.Windows.Forms.Label();
            this.tbBig = new System.Windows.Forms.TextBox();
            this.tbLittle = new System.Windows.Forms.TextBox();
            this.lbColon = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tbOverlay = new System.Windows.Forms.TextBox();
            this.timer_DelayedUpdate = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_Text
            // 
            this.label_Text.Location = new System.Drawing.Point(3, 5);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new System.Drawing.Size(225, 18);
            this.label_Text.TabIndex = 0;
            this.label_Text.Text = "label1";
            this.label_Text.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label_Tip
            // 
            this.label_Tip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label_Tip.Location = new System.Drawing.Point(440, 5);
            this.label_Tip.Name = "label_Tip";
            this.label_Tip.Size = new System.Drawing.Size(257, 18);
            this.label_Tip.TabIndex = 4;
            this.label_Tip.Text = "hh : mm";
            // 
            // tbBig
            // 
            this.tbBig.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbBig.Location = new System.Drawing.Point(1, 2);
            this.tbBig.MaxLength = 3;
            this.tbBig.Name = "tbBig";
            this.tbBig.Size = new System.Drawing.Size(20, 13);
            this.tbBig.TabIndex = 11;
            this.tbBig.Text = "000";
            this.tbBig.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tbBig.Click += new System.EventHandler(this.tbBig_Click);
            this.tbBig.TextChanged += new System.EventHandler(this.tbValue_TextChanged);
            this.tbBig.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbBig_KeyDown);
            this.tbBig.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            this.tbBig.LostFocus += new System.EventHandler(this.tbBig_LostFocus);
            // 
            // tbLittle
            // 
            this.tbLittle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbLittle.Location = new System.Drawing.Point(28, 2);
            this.tbLittle.MaxLength = 2;
            this.tbLittle.Name = "tbLittle";
            this.tbLittle.Size = new System.Drawing.Size(23, 13);
            this.tbLittle.TabIndex = 12;
            this.tbLittle.Text = "00";
            this.tbLittle.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tbLittle.Click += new System.EventHandler(this.tbLittle_Click);
            this.tbLittle.TextChanged += new System.EventHandler(this.tbValue_TextChanged);
            this.tbLittle.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbLittle_KeyDown);
            this.tbLittle.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            this.tbLittle.LostFocus += new System.EventHandler(this.tbLittle_LostFocus);
            // 
            // lbColon
            // 
            this.lbColon.AutoSize = true;
            this.lbColon.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lbColon.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbColon.Location = new System.Drawing.Point(21, 1);
            this.lbColon.Name = "lbColon";
            this.lbColon.Size = new System.Drawing.Size(11, 13);
            this.lbColon.TabIndex = 14;
            this.lbColon.Text = ":";
            this.lbColon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lbColon_MouseClick);
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.numericUpDown1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.numericUpDown1.Cursor = System.Windows.Forms.Cursors.Default;
            this.numericUpDown1.Location = new System.Drawing.Point(183, 1);
            this.numericUpDown1.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(15, 16);
            this.numericUpDown1.TabIndex = 0;
            this.numericUpDown1.TabStop = false;
            this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
            this.numericUpDown1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.numericUpDown1_MouseUp);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.tbOverlay);
            this.panel1.Controls.Add(this.lbColon);
            this.panel1.Controls.Add(this.numericUpDown1);
            this.panel1.Controls.Add(this.tbLittle);
            this.panel1.Controls.Add(this.tbBig);
            this.panel1.Location = new System.Drawing.Point(234, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(200, 20);
            this.panel1.TabIndex = 15;
            this.panel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseClick);
            // 
            // tbOverlay
            // 
            this.tbOverlay.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbOverlay.Location = new System.Drawing.Point(1, 1);
            this.tbOverlay.Name = "tbOverlay";
            this.tbOverlay.Size = new System.Drawing.Size(180, 13);
            this.tbOverlay.TabIndex = 15;
            this.tbOverlay.Visible = false;
            this.tbOverlay.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbOverlay_KeyPress);
            this.tbOverlay.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.tbOverlay_PreviewKeyDown);
            // 
            // timer_DelayedUpdate
            // 
            this.timer_DelayedUpdate.Interval = 350;
            this.timer_DelayedUpdate.Tick += new System.EventHandler(this.timer_DelayedUpdate_Tick);
            // 
            // TimeBoxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label_Tip);
            this.Controls.Add(this.label_Text);
            this.Name = "TimeBoxControl";
            this.Size = new System.Drawing.Size(700, 28);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label_Text;
        private System.Windows.Forms.Label label_Tip;
        private System.Windows.Forms.TextBox tbBig;
        private System.Windows.Forms.TextBox tbLittle;
        private System.Windows.Forms.Label lbColon;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer_DelayedUpdate;
        private System.Windows.Forms.TextBox tbOverlay;
    }
}
