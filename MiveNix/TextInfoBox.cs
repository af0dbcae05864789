/*
 * Shows the current value of a linked data item as read-only text between a caption label and a
 * tip label, and lets its settings be edited in a PropertyGrid. The constructor builds the child
 * labels, registers the supported data types and passes a nested ControlSettings object to the
 * base class. Each ControlSettings property reads or writes straight through to this control's
 * labels and fields. RefreshControlWithData formats the linked value into the middle label by its
 * type, or marks the row as unlinked; it runs from FinaliseControl and whenever LinkedData is set
 * through the grid. EnableControl recolours the caption and tip, and WriteSettingsXML saves name,
 * texts, comment and data link as one XML element.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using DataController;
using DebugControls;
using CCUtils;

namespace MiveNix
{
    public class TextInfoBox : CCBaseControl
    {
        /// <summary>
        /// Used by the Name setter in ControlSettings to check that a new name is not already taken
        /// by another control.
        /// </summary>
        public ControlManager controlManagerHandle = null;

        /// <summary>
        /// Container that owns the timer; disposing it in Dispose also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label_Text;
        private System.Windows.Forms.Label label_Tip;
        /// <summary>
        /// Restarted on each left mouse release, so a burst of clicks leads to one tick 350 ms
        /// after the last click.
        /// </summary>
        private System.Windows.Forms.Timer timer_DelayedUpdate;
        private System.Windows.Forms.Label label_Info;

        #region Control Settings
        /// <summary>
        /// Object shown in the PropertyGrid in place of the control, so only these properties
        /// appear there; the ones marked Browsable(false) are hidden from the grid.
        /// </summary>
        class ControlSettings : IControlSettings
        {
            TextInfoBox controlHandle = null;

            [Browsable(false)]
            public List<ModbusType> SupportedTypes
            { get; set; }

            [Browsable(false)]
            public DataManager DataManagerHandle
            { get; set; }

            public ControlSettings(TextInfoBox ControlHandle)
            {
                controlHandle = ControlHandle;
                // Copied once at construction, so these values are taken from the control as they
                // were when the settings object was built.
                SupportedTypes = controlHandle.SupportedDataTypes;
                DataManagerHandle = controlHandle.DataManagerHandle;
            }

            [Category("Attributes")]
            [Description("Unique Name for this control")]
            public string Name
            {
                get
                {
                    return controlHandle.Name;
                }
                set
                {
                    // Setting the same name again is ignored, so the uniqueness check does not
                    // reject the control's own current name.
                    if (!value.Equals(controlHandle.Name))
                    {
                        // On a duplicate the name is left unchanged and only a message box is
                        // shown, so the grid shows the old name again.
                        if (controlHandle.controlManagerHandle.DoesControlExist(value))
                        {
                            MessageBox.Show("Control Name not unique. Please use a different name", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            controlHandle.Name = value;
                        }
                    }
                }
            }

            [Category("Attributes"), Description("Text to appear on the Left of the Control")]
            public String Text
            {
                get
                {
                    return controlHandle.label_Text.Text;
                }
                set
                {
                    controlHandle.label_Text.Text = value;
                }
            }

            [Category("Attributes"), Description("Help Text which appears on the Right of the Control")]
            public string TipText
            {
                get
                {
                    return controlHandle.label_Tip.Text;
                }
                set
                {
                    controlHandle.label_Tip.Text = value;
                }
            }

            [Category("Attributes")]
            [Description("Comment which is purely for development purposes")]
            [Editor(typeof(CCBaseControl.StringEditor), typeof(System.Drawing.Design.UITypeEditor))]
            public string Comment
            {
                get
                {
                    return controlHandle.Comment;
                }
                set
                {
                    controlHandle.Comment = value;
                }
            }


            [Category("Linked Data")]
            [Description("Data that the control is linked to")]
            [Editor(typeof(CCBaseControl.DataSelectorForm), typeof(System.Drawing.Design.UITypeEditor))]
            public DataItem LinkedData
            {
                get
                {
                    return controlHandle.LinkedDataItem;
                }
                set
                {
                    controlHandle.LinkedDataItem = value;
                    // Refreshes at once, so the grid edit shows the new item's value, or the
                    // unlinked marking, without waiting for another refresh.
                    controlHandle.RefreshControlWithData();
                }
            }
        }

        #endregion

        public TextInfoBox(DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
            : base(DataManagerHandle)
        {
            // Must run first, because SetControlHandles and the editable-control list below need
            // the labels it creates.
            InitializeComponent();

            this.PropertyGridHandle = PropertyGridHandle; //the PropertyGrid that this control lives in

            this.controlManagerHandle = ControlManagerHandle; //the ControlManager that this control lives in

            SetControlHandles(label_Text, label_Info, label_Tip);
            // These five calls register the data types this control accepts, which ControlSettings
            // later copies into SupportedTypes.
            SetFloatSupport();
            SetSInt16Support();
            SetUInt16Support();
            SetEnumSupport();
            SetStringSupport();
            // The control itself and all three labels are passed to the base class along with the
            // settings object.
            List<Control> OtherEditableControls = new List<Control>();
            OtherEditableControls.Add(this);
            OtherEditableControls.Add(label_Text);
            OtherEditableControls.Add(label_Tip);
            OtherEditableControls.Add(label_Info);
            InitialiseEditableControl(PropertyGridHandle, new ControlSettings(this), OtherEditableControls);

           
        }

        public override void FinaliseControl()
        {
            // Fills the value label once the control is set up, since the constructor never reads
            // the linked data.
            RefreshControlWithData();
        }

        /// <summary>
        /// This function refreshes the data by reading the 
        /// linked data and updating the GUI control to the read in value
        /// </summary>
        public override void RefreshControlWithData()
        {
            if (LinkedDataExists())
            {
                // Enum16 items show the text of the selected enum entry, String items show their
                // string value, and any other type shows its current value converted with
                // ToString.
                switch (LinkedDataItem.Type)
                {
                    case ModbusType.Enum16:
                        label_Info.Text = LinkedDataItem.GetSelectedEnumText();
                        break;

                    case ModbusType.String:
                        label_Info.Text= LinkedDataItem.GetCurrentStringValue();
                        break;
                    default:
                        label_Info.Text = LinkedDataItem.GetCurrentValue().ToString();
                        break;
                }
                
            }
            else
            {
                // Only the caption and tip are marked invalid here; the value label keeps whatever
                // text it had before.
                DevMessageWindow.AddDevMessage(this.Name + " has no valid linked data");
                label_Text.ForeColor = ControlColours.InvalidColour;
                label_Tip.ForeColor = ControlColours.InvalidColour;
                label_Tip.Text = "[NO LINKED DATA]";
            }
        }

        private void SetValueAndRefreshControl()
        {
          
        }

        /// <summary>
        /// Visually enables or disabled this control
        /// </summary>
        public override void EnableControl(bool Enable)
        {
            if (Enable)
            {
                // Statuses other than Valid or Invalid leave the current colours unchanged.
                switch (GetLinkedData_Status())
                {
                    case Status.Valid:
                        label_Text.ForeColor = ControlColours.StandardColour;
                        label_Tip.ForeColor = ControlColours.StandardColour;
                        break;
                    case Status.Invalid:
                        label_Text.ForeColor = ControlColours.InvalidColour;
                        label_Tip.ForeColor = ControlColours.InvalidColour;
                        break;
                    default: break;
                }
            }
            else
            {
                // Disabled rows turn grey whatever the status of the linked data.
                label_Text.ForeColor = System.Drawing.Color.DarkGray;
                label_Tip.ForeColor = System.Drawing.Color.DarkGray;
            }
        }
        private void Control_Leave(object sender, EventArgs e)
        {
            SetValueAndRefreshControl();
        }

        private void Control_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Both Keys.Enter and Keys.Return are checked; either one triggers the update.
            if (e.KeyChar == (char)Keys.Enter || e.KeyChar == (char)Keys.Return)
            {
                SetValueAndRefreshControl();
            }
        }

        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Stop before Start restarts the interval, so each release pushes the tick back by
                // another 350 ms.
                timer_DelayedUpdate.Stop();
                timer_DelayedUpdate.Start();
            }
        }

        private void timer_DelayedUpdate_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per restart instead of repeating every 350
            // ms.
            timer_DelayedUpdate.Stop();
            SetValueAndRefreshControl();
        }

        public override void WriteSettingsXML(System.Xml.XmlWriter xmlWriter)
        {
            try
            {
                // Element layout is TextInfoBox containing Name, Text, Tip and Comment, followed
                // by whatever XMLHelper.WriteLinkedData writes for the item's group and name.
                xmlWriter.WriteStartElement("TextInfoBox");
                xmlWriter.WriteElementString("Name", this.Name);
                xmlWriter.WriteElementString("Text", this.Text);
                xmlWriter.WriteElementString("Tip", this.label_Tip.Text);
                xmlWriter.WriteElementString("Comment", this.Comment);
                XMLHelper.WriteLinkedData(xmlWriter, this.LinkedDataItem.Group, this.LinkedDataItem.Name);
 
            }
            catch (Exception e)
            {
                // Any exception from the writes above is logged to the developer window instead of
                // being passed on to the caller.
                DevMessageWindow.AddDevMessage(e.ToString());
            }
            // Sits after the catch so the element opened above is still closed when a later write
            // inside the try throws.
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is null only if InitializeComponent has not run; disposing it also
            // disposes the timer it owns.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Lays the three labels left to right across a 700 by 28 row: caption at x 3 width 225
        /// ends at 228, the bordered value label at 234 width 200 ends at 434, and the tip at 440
        /// width 257 ends at 697, inside the 700 width.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label_Text = new System.Windows.Forms.Label();
            this.label_Tip = new System.Windows.Forms.Label();
            this.timer_DelayedUpdate = new System.Windows.Forms.Timer(this.components);
            this.label_Info = new System.Windows.Forms.Label();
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
            // label_Info
            // 
            this.label_Info.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_Info.Location = new System.Drawing.Point(234, 3);
            this.label_Info.Name = "label_Info";
            this.label_Info.Size = new System.Drawing.Size(200, 20);
            this.label_Info.TabIndex = 3;
            this.label_Info.Text = "label1";
            this.label_Info.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TextInfoBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.label_Info);
            this.Controls.Add(this.label_Tip);
            this.Controls.Add(this.label_Text);
            this.Name = "TextInfoBox";
            this.Size = new System.Drawing.Size(700, 28);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
