namespace MiveNix
{
    partial class CheckBoxControl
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
            this.label_Text = new System.Windows.Forms.Label();
            this.tickBox = new System.Windows.Forms.CheckBox();
            this.label_Tip = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_Text
            // 
            this.label_Text.Location = new System.Drawing.Point(3, 5);
            this.label_Text.Name = "label1";
            this.label_Text.Size = new System.Drawing.Size(200, 18);
            this.label_Text.TabIndex = 0;
            this.label_Text.Text = "label1";
            this.label_Text.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tickBox
            // 
            this.tickBox.AutoSize = true;
            this.tickBox.Location = new System.Drawing.Point(208, 5);
            this.tickBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.tickBox.Name = "CALVIRIXGenericTickBox";
            this.tickBox.Size = new System.Drawing.Size(15, 14);
            this.tickBox.TabIndex = 1;
            this.tickBox.UseVisualStyleBackColor = true;
            this.tickBox.CheckedChanged += new System.EventHandler(this.tickBox_CheckedChanged);
            // 
            // label_Tip
            // 
            this.label_Tip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label_Tip.Location = new System.Drawing.Point(365, 5);
            this.label_Tip.Name = "label2";
            this.label_Tip.Size = new System.Drawing.Size(332, 18);
            this.label_Tip.TabIndex = 2;
            this.label_Tip.Text = "label2";
            // 
            // CheckBoxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label_Tip);
            this.Controls.Add(this.tickBox);
            this.Controls.Add(this.label_Text);
            this.Name = "CheckBoxControl";
            this.Size = new System.Drawing.Size(700, 28);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label_Text;
        private System.Windows.Forms.CheckBox tickBox;
        private System.Windows.Forms.Label label_Tip;
    }
}
