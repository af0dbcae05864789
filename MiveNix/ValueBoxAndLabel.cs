/*
 * A composite WinForms control that shows a caption label, a numeric box for editing a linked data
 * item's value, and a tip label showing that item's limits. RefreshControlWithData pushes the
 * linked item's decimal places, increment, value, limits and status colours into the child
 * controls. User edits flow back through SetValueAndRefreshControl, which runs on Enter, on
 * leaving the box, or 350 ms after the last left-click that changed the value. Values listed in
 * specialText show their text in an overlay textbox placed over the numeric box. ControlSettings
 * exposes the editable attributes to a property grid, and WriteSettingsXML saves them.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using DataController;

namespace MiveNix
{
    /// <summary>
    /// Numeric box based GUI element for setting a value, related to a label
    /// </summary>
    public partial class ValueBoxAndLabel : CCBaseControl
    {
        /// <summary>
        /// Used by ControlSettings.Name for the uniqueness check; only the three-argument
        /// constructor sets it, so it stays null on an instance built with the parameterless
        /// constructor.
        /// </summary>
        public ControlManager controlManagerHandle;

        /// <summary>
        /// Records the decimal places applied by SetDecimalPlace, which is 0 for any request
        /// outside 1 to 3.
        /// </summary>
        private int decimalPlace;

        /// <summary>
        /// Object shown in the property grid; every property reads or writes straight through to
        /// the owning control, so grid edits take effect immediately.
        /// </summary>
        private class ControlSettings : IControlSettings
        {
            ValueBoxAndLabel controlHandle;

            public ControlSettings(ValueBoxAndLabel ControlHandle)
            {
                controlHandle = ControlHandle;

                // Both values are taken once, when the settings object is built.
                SupportedTypes = controlHandle.SupportedDataTypes;
                DataManagerHandle = controlHandle.DataManagerHandle;
            }

            [Browsable(false)]
            public List<ModbusType> SupportedTypes { get; set; }

            [Browsable(false)]
            public DataManager DataManagerHandle { get; set; }

            [Description("Unique Name for this control")]
            [Category("Attributes")]
            public String Name
            {
                set
                {
                    // Re-entering the current name returns here, so the existence check below is
                    // never run against the control's own name.
                    if (value.Equals(controlHandle.Name))
                        return;

                    // On a clash the user is warned and the old name is kept.
                    if (controlHandle.controlManagerHandle.DoesControlExist(value))
                    {
                        MessageBox.Show("Control Name not unique. Please use a different name",
                            "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        return;
                    }

                    controlHandle.Name = value;
                }

                get
                {
                    return controlHandle.Name;
                }
            }

            [Description("Text to appear on the Left of the Control")]
            [Category("Attributes")]
            public String Text
            {
                set
                {
                    controlHandle.label_Text.Text = value;
                }

                get
                {
                    return controlHandle.label_Text.Text;
                }
            }

            [Description("Help Text which appears on the Right of the Control")]
            [Category("Attributes")]
            public String TipText
            {
                set
                {
                    controlHandle.label_Tip.Text = value;
                }

                get
                {
                    return controlHandle.label_Tip.Text;
                }
            }

            [Editor(typeof(CCBaseControl.StringEditor), typeof(System.Drawing.Design.UITypeEditor))]
            [Description("Comment which is purely for development purposes")]
            [Category("Attributes")]
            public String Comment
            {
                set
                {
                    controlHandle.Comment = value;
                }

                get
                {
                    return controlHandle.Comment;
                }
            }
            [Category("Linked Data")]
            [Description("Data that the control is linked to")]
            [Editor(typeof(CCBaseControl.DataSelectorForm), typeof(System.Drawing.Design.UITypeEditor))]
            public DataItem LinkedData
            {
                set
                {
                    // Refreshing right after the assignment makes the decimal places, limits text
                    // and colours follow the newly linked item.
                    controlHandle.LinkedDataItem = value;
                    controlHandle.RefreshControlWithData();
                }

                get
                {
                    return controlHandle.LinkedDataItem;
                }
            }
        }

        public ValueBoxAndLabel()
        {
            InitializeComponent();
        }

        public ValueBoxAndLabel(
            DataManager DataManagerHandle,
            PropertyGrid PropertyGridHandle,
            ControlManager ControlManagerHandle) 
            : base(DataManagerHandle)
        {
            InitializeComponent();

            // Let us do own Auto sizing
            tbOverlay.AutoSize = false;
            // AutoSize is turned off so that this height holds; the overlay sits at (236, 5), over
            // the text area of the numeric box.
            tbOverlay.Height = 17;

            this.PropertyGridHandle = PropertyGridHandle;
            controlManagerHandle = ControlManagerHandle;

            // Register the handles to the user controls for generic update functions
            SetControlHandles(label_Text, NumericBox_Value, label_Tip);

            // Configure support for ModbusTypes
            SetFloatSupport();
            SetSInt16Support();
            SetUInt16Support();

            // The control and its three visible children are registered with the property grid
            // link; the overlay is not.
            List<Control> supportControls = new List<Control>();
            supportControls.Add(this);
            supportControls.Add(label_Text);
            supportControls.Add(label_Tip);
            supportControls.Add(NumericBox_Value);

            // Link to the Property Grid
            InitialiseEditableControl(PropertyGridHandle, new ControlSettings(this), supportControls);
        }
        /// <summary>
        /// Maps exact numeric values to replacement text. Because keys are decimals, 0 and 0.0
        /// count as the same key; for example "0=OFF;-1=AUTO" gives two entries.
        /// </summary>
        private Dictionary<decimal, String> specialText = new Dictionary<decimal, String>();

        // Define the Text
        public override String Text
        {
            set
            {
                label_Text.Text = value;
            }

            get
            {
                return label_Text.Text;
            }
        }

        /// <summary>
        /// Final internal setup, called when NET format settings have been loaded into the control
        /// </summary>
        public override void FinaliseControl()
        {
            // The value has to be loaded before the special-value check, because that check
            // compares against the numeric box's current value.
            RefreshControlWithData();
            CheckForSpecialValues();
        }

        /// <summary>
        /// Parses the "SpecialText" attribute as ';'-separated "value=text" pairs. It stops at the
        /// first bad pair and keeps the pairs added before it. A trailing ';' gives an empty entry
        /// that is reported as an invalid format.
        /// </summary>
        public void SetupSpecialText()
        {
            if (LinkedDataItem.attributeStringList.ContainsKey("SpecialText"))
            {
                String[] specialTextList = LinkedDataItem.attributeStringList["SpecialText"].Split(';');

                foreach (String text in specialTextList)
                {
                    String[] specialTextPair = text.Split('=');
                    if (specialTextPair.Length != 2)
                    {
                        DebugControls.DevMessageWindow.AddDevMessage(
                            String.Format("Invalid format for SpecialText:- {0}; {1}", 
                            text, this.LinkedDataItem.Name));

                        return;
                    }
                    else
                    {
                        decimal key = 0;
                        try
                        {
                            // The invariant culture makes "0.5=Half" parse the same on every
                            // locale. A duplicate key makes Add throw, and that is reported
                            // through the same numeric-key message.
                            key = decimal.Parse(specialTextPair[0], System.Globalization.CultureInfo.InvariantCulture);
                            specialText.Add(key, specialTextPair[1]);
                        }
                        catch (Exception)
                        {
                            DebugControls.DevMessageWindow.AddDevMessage(
                                String.Format("Expected numeric Key value for SpecialText:- {0}; {1}", 
                                text, this.LinkedDataItem.Name));

                            return;
                        }
                    }
                }
            }
        }

        // When a DAC map has changed, update the Control elements to reflect the changes
        public override void RefreshControlWithData()
        {
            // Without linked data, only the labels are marked; the numeric box keeps whatever
            // value it had.
            if (!LinkedDataExists())
            {
                DebugControls.DevMessageWindow.AddDevMessage(Name + " has no valid linked data");

                label_Text.ForeColor = ControlColours.InvalidColour;
                label_Tip.ForeColor = ControlColours.InvalidColour;
                label_Tip.Text = "[NO LINKED DATA]";

                return;
            }

            // Integer Modbus types always show 0 decimals, whatever the item's DecimalPlaces says.
            if (LinkedDataItem.Type == ModbusType.SInt16 ||
                LinkedDataItem.Type == ModbusType.UInt16)
                SetDecimalPlace(0);
            else
                SetDecimalPlace((int)LinkedDataItem.DecimalPlaces);

            // This must come after SetDecimalPlace, which overwrites the increment with its
            // default step.
            if (LinkedDataItem.customInc)
                SetIncrement(LinkedDataItem.increment);

            // Assigning Value raises ValueChanged, which refreshes the overlay. NumericUpDown
            // throws if the value lies outside its Minimum and Maximum, which the designer sets to
            // ±100000.
            NumericBox_Value.Value = GetLinkedData_Decimal();

            Limits limits = GetLinkedDataLimits_Decimal();

            // For example, limits 0 and 100 with special value 0 give "0 ... 100  (0= OFF)".
            if (limits.SpecialEnabled)
                label_Tip.Text = limits.Lower + " ... " + limits.Upper + "  (" + limits.Special + "= OFF)";
            else
                label_Tip.Text = limits.Lower + " ... " + limits.Upper;

            // A forced-invalid item returns here, leaving the enabled state and lastNumValue as
            // they were.
            if (IsInvalidForced())
            {
                label_Text.ForeColor = ControlColours.InvalidColour;
                label_Tip.ForeColor = ControlColours.InvalidColour;

                return;
            }


            EnableControl(GetLinkedData_Enabled());
            // Syncing lastNumValue here keeps the next mouse-up from counting as a user change.
            lastNumValue = NumericBox_Value.Value;
            CheckForSpecialValues();
        }

        // Special color coding for enabled mode
        public override void EnableControl(bool Enable)
        {
            if (Enable == true)
            {
                // A status other than Invalid or Valid leaves the colours and ValidStatus
                // unchanged.
                switch (GetLinkedData_Status())
                {
                    case Status.Invalid:
                        label_Text.ForeColor = ControlColours.InvalidColour;
                        label_Tip.ForeColor = ControlColours.InvalidColour;

                        ValidStatus = false;
                        break;

                    case Status.Valid:
                        label_Text.ForeColor = ControlColours.StandardColour;
                        label_Tip.ForeColor = ControlColours.StandardColour;

                        ValidStatus = true;
                        break;
                }

                NumericBox_Value.Enabled = true;
            }
            else
            {
                NumericBox_Value.Enabled = false;
                label_Text.ForeColor = Color.DarkGray;
                label_Tip.ForeColor = Color.DarkGray;
            }
        }

        // Set the displayed decimal place
        private void SetDecimalPlace(int DecimalPlace)
        {
            decimalPlace = DecimalPlace;
            // Only 1, 2 or 3 decimals are supported, each with a step of one unit in the last
            // digit; for example, 2 gives 0.01. Anything else falls back to whole numbers with
            // step 1.
            switch (DecimalPlace)
            {
                case 1:
                    NumericBox_Value.DecimalPlaces = 1;
                    SetIncrement(0.1M);
                    break;

                case 2:
                    NumericBox_Value.DecimalPlaces = 2;
                    SetIncrement(0.01M);
                    break;

                case 3:
                    NumericBox_Value.DecimalPlaces = 3;
                    SetIncrement(0.001M);
                    break;

                default:
                    decimalPlace = 0;
                    NumericBox_Value.DecimalPlaces = 0;
                    SetIncrement(1.0M);
                    break;
            }
        }
        private void SetIncrement(decimal Increment)
        {
            NumericBox_Value.Increment = Increment;
        }
        private void SetValueAndRefreshControl()
        {
            // An empty box is refilled from Value before rounding, so the box shows the number
            // that gets committed.
            if (NumericBox_Value.Text.Equals(""))
                NumericBox_Value.Text = NumericBox_Value.Value.ToString();

            // Snaps the value to a whole number of increments. decimal.Round rounds halves to
            // even: with step 0.1, 1.27 gives 12.7, which becomes 13 and then 1.3, while 0.25
            // gives 2.5, which becomes 2 and then 0.2.
            NumericBox_Value.Value = decimal.Round(NumericBox_Value.Value / NumericBox_Value.Increment) * NumericBox_Value.Increment;

            SetLinkedDataAndCommit_Decimal(NumericBox_Value.Value);
        }
        private void CheckForSpecialValues()
        {
            // Only an exact value match shows the overlay.
            if (specialText.ContainsKey(NumericBox_Value.Value))
            {
                tbOverlay.Text = specialText[NumericBox_Value.Value];
                tbOverlay.Visible = true;
            }
            else
            {
                tbOverlay.Visible = false;
            }
        }

        // Control changed either by Stepper UpDown or key presses
        private void NumericBox_Value_Leave(object sender, EventArgs e)
        {
            // Leaving the box commits the typed value, so no Enter is needed.
            CheckForSpecialValues();
            SetValueAndRefreshControl();
        }
        private void NumericBox_Value_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter commits immediately.
            if (e.KeyChar.Equals('\r'))
            {
                CheckForSpecialValues();
                SetValueAndRefreshControl();
            }

            // After Enter, the overlay is hidden if the committed value is not special. For any
            // other key, it is hidden unless the key's character code plus the current value is a
            // key; for '1' that code is 49.
            if (tbOverlay.Visible && e.KeyChar.Equals('\r') && !specialText.ContainsKey(NumericBox_Value.Value))
                tbOverlay.Visible = false;
            else if (tbOverlay.Visible && !e.KeyChar.Equals('\r') && !specialText.ContainsKey((decimal)e.KeyChar + NumericBox_Value.Value))
                tbOverlay.Visible = false;
        }

        private decimal lastNumValue;
        private void NumericBox_Value_MouseUp(object sender, MouseEventArgs e)
        {
            CheckForSpecialValues();

            // Only left clicks that changed the value restart the timer. Stop followed by Start
            // restarts the 350 ms interval, so a burst of spinner clicks commits once, after the
            // last click.
            if (e.Button == MouseButtons.Left && lastNumValue != NumericBox_Value.Value)
            {
                timer_DelayedUpdate.Stop();
                timer_DelayedUpdate.Start();
                lastNumValue = NumericBox_Value.Value;
            }
        }
        private void timer_DelayedUpdate_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each restart of the timer lead to exactly one commit.
            timer_DelayedUpdate.Stop();
            SetValueAndRefreshControl();
        }

        /// <summary>
        /// While the overlay is shown, a digit key replaces the value with that single digit and
        /// puts the caret after the first character. Backspace hides the overlay and moves the
        /// caret to the end of the text.
        /// </summary>
        private void tbOverlay_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && Char.IsDigit(e.KeyChar))
            {
                NumericBox_Value.Value = Convert.ToDecimal(Char.GetNumericValue(e.KeyChar));
                tbOverlay.Visible = false;
                NumericBox_Value.Select(1, 0);
            }

            if (e.KeyChar.Equals('\b'))
            {
                tbOverlay.Visible = false;
                NumericBox_Value.Select(100, 0);
            }

            // Every key is marked handled, so typing never changes the overlay's own text.
            e.Handled = true;
        }

        private void NumericBox_Value_ValueChanged(object sender, EventArgs e)
        {
            // This also runs when the value is set in code, as in RefreshControlWithData, so the
            // overlay always follows the current value.
            CheckForSpecialValues();
        }

        /// <summary>
        /// Writes a ValueBox element with the name, texts, comment and linked data reference.
        /// Exceptions are only logged, and the end element is written outside the try, so the
        /// element is still closed when a step inside fails partway.
        /// </summary>
        public override void WriteSettingsXML(System.Xml.XmlWriter xmlWriter)
        {
            // Store the information required to recreate in a new instance
            try
            {
                xmlWriter.WriteStartElement("ValueBox");
                xmlWriter.WriteElementString("Name", Name);

                xmlWriter.WriteElementString("Text", Text);
                xmlWriter.WriteElementString("Tip", label_Tip.Text);
                xmlWriter.WriteElementString("Comment", Comment);

                // With no linked item this throws; the error is logged and the element is still
                // closed.
                CCUtils.XMLHelper.WriteLinkedData(xmlWriter, LinkedDataItem.Group, LinkedDataItem.Name);
            }
            catch (Exception e)
            {
                DebugControls.DevMessageWindow.AddDevMessage(e.ToString());
            }

            xmlWriter.WriteEndElement();
        }
    }
}
