using System;
using System.Windows.Forms;
namespace MiveNix
{
    partial class LabelControl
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
            this.timer_DelayedUpdate = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label_Text
            // 
            this.label_Text.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_Text.Location = new System.Drawing.Point(0, 0);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new System.Drawing.Size(540, 28);
            this.label_Text.TabIndex = 0;
            this.label_Text.Text = "sdfgdfg sdfg sdfg sdfg sdfgs dgsdfg sdfg sdg sdfgs dfgsdfgsdfgs dfg sdfgsd gsd sd" +
                "g sdfgsd g";
            this.label_Text.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timer_DelayedUpdate
            // 
            this.timer_DelayedUpdate.Interval = 350;
            this.timer_DelayedUpdate.Tick += new System.EventHandler(this.timer_DelayedUpdate_Tick);
            // 
            // LabelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.label_Text);
            this.Name = "LabelControl";
            this.Size = new System.Drawing.Size(540, 28);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Label label_Text;
        private System.Windows.Forms.Timer timer_DelayedUpdate;
    }
}
