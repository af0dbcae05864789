/*
 * A WinForms user control that shows a caption label, a bordered panel of radio buttons built from
 * an int-to-string dictionary, and a grey tip label, and can write its setup to XML. The
 * constructor builds the child controls and passes them, with a ControlSettings wrapper and the
 * PropertyGrid, to the base class's InitialiseEditableControl. SetEnumList has to fill the panel
 * before updateControl can check any button. updateControl only changes the checks when exactly
 * two buttons exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Drawing.Design;
using CCUtils;
using MiveNix;

namespace MiveNix
{
    public class RadioGroupControl : CCBaseControl
    {
        /// <summary>
        /// Buttons are placed at x=3, each one 25 pixels below the previous one.
        /// </summary>
        const int rbHeight = 19;
        const int rbWidth = 142;
        const int rbXLoc = 3;
        const int rbYLoc = 0;
        const int rbYDiff = 25;

        /// <summary>
        /// Panel height grows by 25 per button after the first, so three buttons give 27 + 25*2 =
        /// 77.
        /// </summary>
        const int pHeight = 27;
        const int pWidth = 142;
        const int pYDiff = 25;

        /// <summary>
        /// Buttons are stored in the dictionary's enumeration order, and both updateControl and
        /// WriteSettingsXML walk this list.
        /// </summary>
        protected List<RadioButton> controlList = new List<RadioButton>();
        /// <summary>
        /// Holds the last value given to updateControl, whether or not any check changed.
        /// </summary>
        private decimal originalValue;

        private IContainer components;
        private Label label_Text;
        private Panel panel;
        private Label label_Tip;

        public RadioGroupControl(DataController.DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
            : base(DataManagerHandle) {

            InitializeComponent();

            // The control itself and its three children are handed to the base class as one list.
            List<Control> initList = new List<Control>();
            initList.Add(this);
            initList.Add(label_Text);
            initList.Add(label_Tip);
            initList.Add(panel);
            
            InitialiseEditableControl(PropertyGridHandle, new ControlSettings(this), initList);

        }

        public override void Refresh()
        {
  
        }

        /// <summary>
        /// The button whose Tag (its dictionary key) matches the value is checked and the other is
        /// cleared, so a value of 1 checks the key-1 button. Values other than 0 or 1, or a button
        /// count other than two, leave every check as it was.
        /// </summary>
        public override void updateControl(decimal value)
        {
            if (controlList.Count == 2)
            {
                foreach (RadioButton rb in controlList)
                {
                    if (value == 0)
                    {
                        if ((int)rb.Tag == 0)
                        {
                            rb.Checked = true;
                        }
                        else if ((int)rb.Tag == 1)
                        {
                            rb.Checked = false;
                        }
                    }
                    else if (value == 1)
                    {
                        if ((int)rb.Tag == 0)
                        {
                            rb.Checked = false;
                        }
                        else if ((int)rb.Tag == 1)
                        {
                            rb.Checked = true;
                        }
                    }
                    
                }
            }
            
            originalValue = value;
        }

        /// <summary>
        /// Text is routed to the caption label rather than the control's own text.
        /// </summary>
        public override string Text
        {
            get { return this.label_Text.Text; }
            set { this.label_Text.Text = value; }
        }

        /// <summary>
        /// DefaultValue is matched against the button's position, not its key: with keys {5, 7} and
        /// DefaultValue 1, the button for key 7 starts checked.
        /// </summary>
        public void SetEnumList(Dictionary<int, string> EnumList, int DefaultValue)
        {
            int index = 0;
            foreach (KeyValuePair<int, string> kvp in EnumList)
            {
                RadioButton rb = new RadioButton();
                rb.Text = kvp.Value;
                // The key is stored boxed as an int, which updateControl casts back with (int).
                rb.Tag = kvp.Key;
                rb.AutoSize = false;
                // Every check change calls Refresh, which is overridden here with an empty body.
                rb.CheckedChanged += new EventHandler(rb_CheckedChanged);
                Point lHandle = new Point();
                lHandle.X = rbXLoc;
                lHandle.Y = (rbYDiff * index);
                rb.Location = lHandle;
                if (index == DefaultValue)
                {
                    rb.Checked = true;
                }

                controlList.Add(rb);

                panel.Controls.Add(rb);
                
                index++;
            }
            Size sp = new Size();
            sp.Height = pHeight + (pYDiff*(index-1));
            sp.Width = pWidth;
            panel.Size = sp;
            // The control is made 4 pixels taller than the panel.
            this.Height = sp.Height + 4;
        }



        public void RefreshMe()
        {
            Console.WriteLine("RadioGroup function called via the RefreshManager :" + this.Name);
        }

        void rb_CheckedChanged(object sender, EventArgs e)
        {
            Refresh();
        }


        public override void WriteSettingsXML(XmlWriter xmlWriter)
        {

            // Any exception while writing is sent to the developer message window instead of being
            // rethrown.
            try
            {
                //Top Level data blocks

                xmlWriter.WriteStartElement("RadioGroupControl");
                xmlWriter.WriteElementString("Name", this.Name);
                xmlWriter.WriteElementString("Text", this.Text);
                xmlWriter.WriteElementString("Tip", this.label_Tip.Text);
                xmlWriter.WriteElementString("Comment", this.Comment);
                XMLHelper.WriteElementLocation(xmlWriter, Location);
                xmlWriter.WriteStartElement("EnumList");
                foreach (RadioButton rb in controlList)
                {
                    xmlWriter.WriteStartElement("Enum");
                    // Each Enum element keeps the key as "value" and the button label as "Text".
                    xmlWriter.WriteAttributeString("value", rb.Tag.ToString());
                    xmlWriter.WriteAttributeString("Text", rb.Text);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();

            }
            catch (Exception e)
            {
                DebugControls.DevMessageWindow.AddDevMessage(e.ToString());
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
            this.label_Text = new Label();
            this.panel = new Panel();
            this.label_Tip = new Label();
            this.SuspendLayout();
            // 
            // label_Text
            // 
            this.label_Text.Location = new Point(3, 5);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new Size(200, 18);
            this.label_Text.TabIndex = 1;
            this.label_Text.Text = "label1";
            this.label_Text.TextAlign = ContentAlignment.TopRight;
            // 
            // panel
            // 
            this.panel.BorderStyle = BorderStyle.FixedSingle;
            this.panel.Location = new Point(209, 3);
            this.panel.Name = "panel";
            this.panel.Size = new Size(150, 20);
            this.panel.TabIndex = 2;
            // 
            // label_Tip
            // 
            this.label_Tip.ForeColor = SystemColors.ControlDarkDark;
            this.label_Tip.Location = new Point(365, 5);
            this.label_Tip.Name = "label_Tip";
            this.label_Tip.Size = new Size(332, 18);
            this.label_Tip.TabIndex = 3;
            this.label_Tip.Text = "label2";
            // 
            // RadioGroupControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label_Tip);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.label_Text);
            this.Name = "RadioGroupControl";
            this.Size = new Size(700, 28);
            this.ResumeLayout(false);
        }



        /// <summary>
        /// Settings object whose properties read and write straight through to the owning control
        /// and its labels, with Comment using the base class's StringEditor.
        /// </summary>
        private class ControlSettings
        {
            private RadioGroupControl controlHandle;

            public ControlSettings(RadioGroupControl ControlHandle)
            {
                controlHandle = ControlHandle;
            }

            public string Name
            {
                get { return controlHandle.Name; }
                set { controlHandle.Name = value; }
            }
            public string Text
            {
                get { return controlHandle.label_Text.Text; }
                set { controlHandle.label_Text.Text = value; }
            }
            public string TipText
            {
                get { return controlHandle.label_Tip.Text; }
                set { controlHandle.label_Tip.Text = value; }
            }

            [Editor(typeof(CCBaseControl.StringEditor), typeof(System.Drawing.Design.UITypeEditor))]
            public string Comment
            {
                get { return controlHandle.Comment; }
                set { controlHandle.Comment = value; }
            }
        }

  

    }
}
