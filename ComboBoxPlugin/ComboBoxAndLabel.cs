/*
 * A WinForms user control that pairs a caption label, an owner-drawn drop-down list and a tip
 * label, and binds them to one linked data item through the base control. The constructor builds
 * the child controls, hands them to the base class, and registers a ControlSettings object whose
 * properties the property grid edits. RefreshControlWithData fills the drop-down from the linked
 * item's enum list and selects the entry matching the item's current value. It detaches the change
 * handler while it works so the refresh does not write back. A user's selection goes the other way
 * and commits the chosen enum value to the linked data. WriteSettingsXML saves the name, texts,
 * comment and link as one ComboBox element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using MiveNix;
using DataController;
using System.Xml;

namespace ComboBoxPlugin
{
    public class ComboBoxAndLabel : MiveNix.CCBaseControl
    {
        private const int CTRL_X_SPACER = 5;
        /// <summary>
        /// Used by ControlSettings.Name to check that a new name is not already taken by another
        /// control.
        /// </summary>
        public MiveNix.ControlManager controlManagerHandle;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label_Text;
        private ExtendedComboBox cb_Value;
        private System.Windows.Forms.Label label_Tip;

        public ComboBoxAndLabel(DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle) : base(DataManagerHandle)
        {
            // Must run first, because the label and combo fields stay null until it creates them,
            // and the calls below pass them on.
            InitializeComponent();
            this.PropertyGridHandle = PropertyGridHandle;
            this.controlManagerHandle = ControlManagerHandle;
            // Set control handles for the base class to manage
            SetControlHandles(label_Text, cb_Value, label_Tip);

            SetEnumSupport();

            //Initialise
            List<Control> ControlsList_All = new List<Control>();

            // The control itself and all three children are handed to the base class together.
            ControlsList_All.Add(this);
            ControlsList_All.Add(label_Text);
            ControlsList_All.Add(label_Tip);
            ControlsList_All.Add(cb_Value);

            //Initialse base class, passing control settings
            InitialiseEditableControl(PropertyGridHandle, new ControlSettings(this), ControlsList_All);
        }

        /// <summary>
        /// The object the property grid edits; each visible property reads and writes straight
        /// through to the owning control, so edits take effect at once.
        /// </summary>
        private class ControlSettings : MiveNix.IControlSettings
        {
            ComboBoxAndLabel controlHandle;

            [Browsable(false)]
            public List<ModbusType> SupportedTypes { get; set; }

            [Browsable(false)]
            public DataManager DataManagerHandle { get; set; }

            public ControlSettings(ComboBoxAndLabel ControlHandle)
            {
                this.controlHandle = ControlHandle;
                // Both hidden properties are copied once here and are not refreshed if the
                // control's values change later.
                this.SupportedTypes = controlHandle.SupportedDataTypes;
                this.DataManagerHandle = controlHandle.DataManagerHandle;
            }

            [Description("Unique Name for this control")]
            [Category("Attributes")]
            public string Name
            {
                get
                {
                    return controlHandle.Name;
                }
                set
                {
                    // Re-entering the current name skips the uniqueness check, so the control is
                    // never rejected for clashing with itself.
                    if (value.Equals(controlHandle.Name) == false)
                    {
                        //Ensure that the name is unique
                        if (controlHandle.controlManagerHandle.DoesControlExist(value) == true)
                        {
                            // On a duplicate the user is warned and the old name is kept
                            // unchanged.
                            MessageBox.Show("Control Name not unique. Please use a different name", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        controlHandle.Name = value;
                    }
                }
            }

            [Description("Text to appear on the Left of the Control")]
            [Category("Attributes")]
            public string Text
            {
                get
                {
                    return (controlHandle.label_Text.Text);
                }
                set
                {
                    controlHandle.label_Text.Text = value;
                }
            }

            [Description("Help Text which appears on the Right of the Control")]
            [Category("Attributes")]
            public string TipText
            {
                get
                {
                    return (controlHandle.label_Tip.Text);
                }
                set
                {
                    controlHandle.label_Tip.Text = value;
                }
            }

            //Note that 'Value' and 'DataUnitsTxt' are not included
            //as they are governed by Modbus, What's more, 'DataUnitsTxt'
            //is derived from 'Value' which in turn is driven by the underlying
            //Modbus Data

            [Editor(typeof(CCBaseControl.StringEditor), typeof(UITypeEditor))]
            [Description("Comment which is purely for development purposes")]
            [Category("Attributes")]
            public string Comment
            {
                get
                {
                    return (controlHandle.Comment);
                }
                set
                {
                    controlHandle.Comment = value;
                }
            }

            [Category("Linked Data")]
            [Description("Data that the control is linked to")]
            [Editor(typeof(CCBaseControl.DataSelectorForm), typeof(UITypeEditor))]
            public DataItem LinkedData
            {
                get
                {
                    return (controlHandle.LinkedDataItem);
                }
                set
                {
                    // Refreshing right after relinking reloads the drop-down with the new item's
                    // enum list and value.
                    controlHandle.LinkedDataItem = value;
                    controlHandle.RefreshControlWithData();
                }
            }
        }



        /// <summary>
        /// Disabling greys both labels whatever the data status; enabling recolours them only for
        /// Valid or Invalid status.
        /// </summary>
        public override void EnableControl(bool Enable)
        {
            if (Enable == true)
            {
                // Only Valid and Invalid change the label colours; any other status leaves them as
                // they were.
                switch (GetLinkedData_Status())
                {
                    case global::DataController.Status.Valid:
                        label_Text.ForeColor = ControlColours.StandardColour;
                        label_Tip.ForeColor = ControlColours.StandardColour;
                        break;

                    case global::DataController.Status.Invalid:
                        label_Text.ForeColor = ControlColours.InvalidColour;
                        label_Tip.ForeColor = ControlColours.InvalidColour;
                        break;
                }

                this.cb_Value.Enabled = true;
                this.cb_Value.BackColor = SystemColors.ControlLightLight;
            }
            else
            {
                label_Text.ForeColor = Color.DarkGray;
                label_Tip.ForeColor = Color.DarkGray;
                this.cb_Value.Enabled = false;
                this.cb_Value.BackColor = SystemColors.Control;
            }
        }


        void SetValueAndRefreshControl()
        {
             // Hands the selected element's enum value to the base class, which writes it to the
             // linked data.
             SetLinkedDataAndCommit_Decimal(cb_Value.GetSelectedEnumValue());
        }

        private void cb_Value_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetValueAndRefreshControl();
        }


        /// <summary>
        /// Finalising is just a full refresh from the linked data.
        /// </summary>
        public override void FinaliseControl()
        {
            RefreshControlWithData();
        }

        

        /** ************************************************************
           * Name   : RefreshControlWithData()
           * Purpose: Update the controls with the data
           * *************************************************************/
        public override void RefreshControlWithData()
        {
            //Remove the event listners, otherwise when updating the ListItems.Value, the SelectedIndexChanged will re-transmit back to the controller!!
            cb_Value.SelectedIndexChanged -= new EventHandler(cb_Value_SelectedIndexChanged);

            //Remove all items
            cb_Value.Items.Clear();

            // Without linked data the list stays empty, the labels turn the invalid colour and the
            // tip text is replaced. This path returns before the handler is reattached at the end
            // of the method.
            if (LinkedDataExists() == false)
            {
                DebugControls.DevMessageWindow.AddDevMessage(Name + " has no valid linked data");

                label_Text.ForeColor = ControlColours.InvalidColour;
                label_Tip.ForeColor = ControlColours.InvalidColour;
                label_Tip.Text = "[NO LINKED DATA]";
                return;
            }

            //Add all new items
            foreach (enumElement Element in LinkedData_EnumList)
            {
                // Each enum element is stored as the item's payload beside its display text, in
                // enum-list order.
                cb_Value.AddItem(Element.theText, Element);
            }

            // After Clear the index is -1, so this assignment runs whenever the lookup gives a
            // real position. For example, a lookup result of 1 selects the second item added
            // above.
            if (cb_Value.SelectedIndex != LinkedDataItem.GetEnumIndexByValue(GetLinkedData_UInt16()))
            {
                cb_Value.SelectedIndex = LinkedDataItem.GetEnumIndexByValue(GetLinkedData_UInt16());
            }

            //Set the read-only status, unless always read-only
            if (HasAlwaysReadOnly == false)
            {
                // Controls flagged always read-only keep their current enabled state instead of
                // following the data.
                EnableControl(GetLinkedData_Enabled());
            }

            //Reinstate the event listners
            cb_Value.SelectedIndexChanged += new EventHandler(cb_Value_SelectedIndexChanged);
        }

        /// <summary>
        /// ///////////////////////XML Config Control/////////////////////////
        /// </summary>
        public override void WriteSettingsXML(XmlWriter xmlWriter)
        {
            // Only the element's contents are inside the try. A failure is logged, and
            // WriteEndElement below still closes the ComboBox element.
            try
            {
                xmlWriter.WriteStartElement("ComboBox");
                xmlWriter.WriteElementString("Name", Name);
                // Writes the user control's own Text, not label_Text, which is what
                // ControlSettings.Text edits.
                xmlWriter.WriteElementString("Text", this.Text);
                xmlWriter.WriteElementString("Tip", label_Tip.Text);
                // Only the link's group and name are stored, not the data value itself.
                xmlWriter.WriteElementString("Comment", Comment);

                //Write Linked Data
                CCUtils.XMLHelper.WriteLinkedData(xmlWriter, LinkedDataItem.Group, LinkedDataItem.Name);
            }

            catch (Exception ec)
            {
                DebugControls.DevMessageWindow.AddDevMessage(ec.ToString());
            }

            xmlWriter.WriteEndElement();
        }


        protected override void Dispose(bool disposing)
        {
            // components is only non-null if something creates it; InitializeComponent below does
            // not.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays the parts out in one 700-pixel row: the caption spans x 3 to 228, the combo 234 to
        /// 434, and the tip 440 to 697, with 6-pixel gaps. DropDownList limits the user to listed
        /// items, and OwnerDrawFixed lets ExtendedComboBox paint enabled and disabled items in
        /// their own colours.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Text = new System.Windows.Forms.Label();
            this.label_Tip = new System.Windows.Forms.Label();
            this.cb_Value = new ExtendedComboBox();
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
            this.label_Tip.TabIndex = 2;
            this.label_Tip.Text = "label2";
            // 
            // cb_Value
            // 
            this.cb_Value.ColorDisabledItem = System.Drawing.Color.DarkGray;
            this.cb_Value.ColorEnabledItem = System.Drawing.Color.Black;
            this.cb_Value.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cb_Value.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Value.FormattingEnabled = true;
            this.cb_Value.Location = new System.Drawing.Point(234, 3);
            this.cb_Value.Name = "cb_Value";
            this.cb_Value.Size = new System.Drawing.Size(200, 21);
            this.cb_Value.TabIndex = 1;
            this.cb_Value.SelectedIndexChanged += new System.EventHandler(this.cb_Value_SelectedIndexChanged);
            // 
            // ComboBoxAndLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label_Text);
            this.Controls.Add(this.cb_Value);
            this.Controls.Add(this.label_Tip);
            this.Name = "ComboBoxAndLabel";
            this.Size = new System.Drawing.Size(700, 28);
            this.ResumeLayout(false);

        }
    }
}
