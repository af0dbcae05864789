/*
 * A WinForms user control that edits a whole-number value as a set of bit flags, one checkbox per
 * element of the linked enum list. FinaliseControl must run after the enum list is available; it
 * builds the checkboxes and tags each with its bit. updateControl and setCurrentValue tick boxes
 * from a value, getCurrentValue adds the ticked bits back up, and WriteSettingsXML saves the
 * control's settings. The nested ControlSettings class is the object handed to the property grid,
 * so grid edits land on this control's name and labels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using DataController;
using DebugControls;
using System.Collections.Generic;

namespace MiveNix
{
    //
    //
    // CheckBoxControlGroup
    //
    //

    public class CheckBoxControlGroup : CCBaseControl
    {
        protected List<CheckBox> controlList = new List<CheckBox>();
        /// <summary>
        /// Single-bit masks indexed by element position: element n gets bit n, across 16 positions.
        /// </summary>
        int[] bitMasks = new int[] { 0x0001, 0x0002, 0x0004, 0x0008, 0x0010, 0x0020, 0x0040, 0x0080, 0x0100, 0x0200, 0x0400, 0x0800, 0x1000, 0x2000, 0x4000, 0x8000 };
        private decimal originalValue;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label_Text;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.Label label_Tip;

        public CheckBoxControlGroup(DataManager DataManagerHandle, System.Windows.Forms.PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
            : base(DataManagerHandle)
        {
            // 
            // Required for Windows Form Designer support
            // 
            InitializeComponent();
            // Enum support is switched on before InitialiseEditableControl so the base class
            // treats the linked data as an enum list.
            SetEnumSupport();

            List<Control> AddChildList = new List<Control>();
            AddChildList.Add(this);
            AddChildList.Add(label_Text);
            AddChildList.Add(label_Tip);
            AddChildList.Add(panel);

            // The control, its two labels and the panel go to the base as one list, along with a
            // ControlSettings wrapper that the property grid edits instead of this control.
            InitialiseEditableControl(PropertyGridHandle, new ControlSettings(this), AddChildList);
        }

        /// <summary>
        /// Text is routed to the caption label, so setting it and saving it both use the label's
        /// text.
        /// </summary>
        public override string Text
        {
            get { return label_Text.Text; }
            set { label_Text.Text = value; }
        } 

        public override void FinaliseControl()
        {
            // Checkboxes stack down the panel, one font height plus a 6-pixel margin apart. With a
            // font height of 13 and three elements they sit at Y 0, 19 and 38, and the panel
            // becomes 57 + 6 = 63 pixels tall.
            int Ypos = 0;
            int Height = 0;
            int vMargin = 0;
            int count = 0;

            vMargin = 6;
            Height = this.Font.Height;

            foreach (enumElement currElement in LinkedData_EnumList)
            {
                CheckBox newCheckbox = new CheckBox();
                Point newLocation = new Point();
                bitInformation newBitInfo = new bitInformation();
                newBitInfo.bitPosition = count;
                newBitInfo.bitMask = bitMasks[count];
                newCheckbox.Text = currElement.theText;
                newCheckbox.CheckedChanged += new EventHandler(tb_CheckedChanged);
                // The tag carries the bit mask that getCurrentValue and setCurrentValue read back
                // for this box.
                newCheckbox.Tag = newBitInfo;
                newLocation.X = 3;
                newLocation.Y = Ypos;
                newCheckbox.Location = newLocation;
                controlList.Add(newCheckbox);
                this.panel.Controls.Add(newCheckbox);
                Ypos = Ypos + Height + vMargin;
                ++count;
            }
            Ypos = Ypos + vMargin;
            Size PanelSize = new Size();
            PanelSize.Height = Ypos;
            PanelSize.Width = this.panel.Width;
            this.panel.Size = PanelSize;
            // Size is a struct, so changing the width here leaves the panel alone; the control
            // gets the panel's height with its own width.
            PanelSize.Width = Size.Width;
            Size = PanelSize;
        }

        public override void updateControl(decimal value)
        {
            // The incoming value is also kept as originalValue, the value as last loaded.
            setCurrentValue(value);
            originalValue = value;
        }

        public decimal getCurrentValue()
        {
            decimal retVal = 0;
            bitInformation CBinfo;

            // The masks are distinct single bits, so adding them equals OR-ing them: boxes 0 and 3
            // ticked give 1 + 8 = 9.
            foreach (CheckBox currCheckbox in controlList)
            {
                CBinfo = (bitInformation)currCheckbox.Tag;
                if (currCheckbox.Checked)
                {
                    retVal = retVal + CBinfo.bitMask;
                }
            }
            return retVal;
        }

        public void setCurrentValue(decimal checkValue)
        {
            int ibitMask;
            // Convert.ToInt32 rounds a fractional decimal and throws OverflowException outside the
            // Int32 range. For a value of 5, boxes 0 and 2 are ticked and all others are cleared.
            int ichkValue = Convert.ToInt32(checkValue);
            bitInformation CBinfo;

            foreach (CheckBox currCheckbox in controlList)
            {
                CBinfo = (bitInformation)currCheckbox.Tag;
                ibitMask = CBinfo.bitMask;
                if ((ichkValue & ibitMask) == 0)
                {
                    currCheckbox.Checked = false;
                }
                else
                {
                    currCheckbox.Checked = true;
                }
            }
        }

        /// <summary>
        /// Only repaints the control; a tick change is not written anywhere until getCurrentValue
        /// is called.
        /// </summary>
        private void tb_CheckedChanged(object sender, EventArgs e)
        {
            Refresh();
        }
        public override void WriteSettingsXML(XmlWriter xmlWriter)
        {
            // Errors while writing are reported to the dev message window and are not rethrown to
            // the caller.
            try
            {
                xmlWriter.WriteStartElement("CheckBoxControlGroup");
                xmlWriter.WriteElementString("Name", Name);
                xmlWriter.WriteElementString("Text", Text);
                xmlWriter.WriteElementString("Tip", label_Tip.Text);
                xmlWriter.WriteElementString("Comment", Comment);
                // The linked data item is saved by its group and name.
                CCUtils.XMLHelper.WriteLinkedData(xmlWriter, LinkedDataItem.Group, LinkedDataItem.Name);
                xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                DevMessageWindow.AddDevMessage(ex.ToString());
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Its properties pass straight through to the owning control, so the property grid shows
        /// and changes only the name, caption, tip and comment.
        /// </summary>
        private class ControlSettings
        {
            private readonly CheckBoxControlGroup controlHandle;

            public ControlSettings(CheckBoxControlGroup ControlHandle)
            {
                this.controlHandle = ControlHandle;
            }

            public String Name
            {
                get { return controlHandle.Name; }
                set { controlHandle.Name = value; }
            }

            public String Text
            {
                get { return controlHandle.label_Text.Text; }
                set { controlHandle.label_Text.Text = value; }
            }

            public String TipText
            {
                get { return controlHandle.label_Tip.Text; }
                set { controlHandle.label_Tip.Text = value; }
            }

            /// <summary>
            /// The Comment property is edited in the grid with a StringEditor.
            /// </summary>
            [System.ComponentModel.Editor(typeof(StringEditor), typeof(System.Drawing.Design.UITypeEditor))]
            public String Comment
            {
                get { return controlHandle.Comment; }
                set { controlHandle.Comment = value; }
            }

        }


        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel = new System.Windows.Forms.Panel();
            this.label_Text = new System.Windows.Forms.Label();
            this.label_Tip = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel.Location = new System.Drawing.Point(209, 3);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(150, 20);
            this.panel.TabIndex = 1;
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
            // label_Tip
            // 
            this.label_Tip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label_Tip.Location = new System.Drawing.Point(365, 5);
            this.label_Tip.Name = "label2";
            this.label_Tip.Size = new System.Drawing.Size(332, 18);
            this.label_Tip.TabIndex = 2;
            this.label_Tip.Text = "label2";
            // 
            // CheckBoxControlGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label_Tip);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.label_Text);
            this.Name = "CheckBoxControlGroup";
            this.Size = new System.Drawing.Size(700, 28);
            this.ResumeLayout(false);
        }
        #endregion

    } // CheckBoxControlGroup

} // MiveNix
