using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using CCUtils;
using DataController;
using DebugControls;

namespace MiveNix
{
    /// <summary>
    /// This is the Class for the Time Box Control.  It handles the displaying of time in minutes and / or seconds as set by SetTimeFormat and the SetFormatStrings methods
    /// The control displays Big and small time values, where individual set up can say what actual time this represents.
    /// </summary>
    public partial class TimeBoxControl : CCBaseControl
    {
        /// <summary>
        /// Pre-built time format.
        /// </summary>
        public const string HoursAndMinutes = @"hh:mm";

        /// <summary>
        /// Pre-built time format.
        /// </summary>
        public const string MinutesAndSeconds = @"mm:ss";

        public ControlManager controlManagerHandle;

        private Dictionary<decimal, string> specialText = new Dictionary<decimal, string>();

        private TimeFormat timeFormat;

        private string[] FormatString;

        private bool nonNumberEntered = false;

        private TextBox CurrentlySelected;

        private int keyRightcount = 0;

        private int keyLeftcount = 0;

        /// <summary>
        /// Create an instance of the control
        /// </summary>
        /// <param name="DataManagerHandle">Reference to the data manager </param>
        /// <param name="PropertyGridHandle">Reference to the Property Grid Handle, used by the designer</param>
        /// <param name="ControlManagerHandle">Reference to the control manager, used to check control names</param>
        public TimeBoxControl(DataController.DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
            : base(DataManagerHandle)
        {
            InitializeComponent();

            // A single-line TextBox ignores Height while AutoSize is true, so AutoSize must be
            // turned off first for the overlay to cover the boxes and the colon.
            tbOverlay.AutoSize = false;
            tbOverlay.Height = 17;

            controlManagerHandle = ControlManagerHandle;

            SetControlHandles(label_Text, panel1, label_Tip);

            SetUInt16Support();

            List<Control> ControlList = new List<Control>();
            ControlList.Add(this);
            ControlList.Add(label_Text);
            ControlList.Add(label_Tip);
            ControlList.Add(tbBig);
            ControlList.Add(tbLittle);
            ControlList.Add(panel1);
            ControlList.Add(numericUpDown1);
            ControlList.Add(tbOverlay);

            InitialiseEditableControl(PropertyGridHandle, new ControlSettings(this), ControlList);
        }

        /// <summary>
        /// Text to appear on the Left of the Numeric text box
        /// </summary>
        public override string Text
        {
            get { return label_Text.Text; }
            set { label_Text.Text = value; }
        }

        /// <summary>
        /// Go through the attribute list, to look for a special text attribute. This is 
        /// of format values "0=Bob";"32767=Jim";"32768=Mary";
        /// </summary>
        public void SetupSpecialText()
        {
            // LinkedDataItem must be set before this is called, because its attribute list is read
            // directly.
            if (LinkedDataItem.attributeStringList.ContainsKey("SpecialText"))
            {
                // A trailing ';' leaves an empty last entry. It fails the two-part check below,
                // logs a message and ends the loop, so only entries before it are stored.
                string[] SpecialTextList = LinkedDataItem.attributeStringList["SpecialText"].Split(';');

                foreach (string s_Value in SpecialTextList)
                {
                    string[] DataArray = s_Value.Split('=');

                    if (DataArray.Length != 2)
                    {
                        DevMessageWindow.AddDevMessage(string.Format("Invalid format for SpecialText:- {0}; {1}", s_Value, LinkedDataItem.Name));
                        return;
                    }

                    decimal Number = 0; ;
                    try
                    {
                        // The invariant culture means a fractional key must use '.' whatever the
                        // machine's locale is.
                        Number = Decimal.Parse(DataArray[0], System.Globalization.CultureInfo.InvariantCulture);

                        // Add throws on a key that is already present. The catch turns that into
                        // the "Expected numeric" message and stops parsing. Calling this method
                        // again without clearing specialText therefore stops at the first entry.
                        specialText.Add(Number, DataArray[1]);
                    }

                    catch (Exception ex)
                    {
                        DevMessageWindow.AddDevMessage(string.Format("Expected numeric Key value for SpecialText:- {0}; {1}", s_Value, LinkedDataItem.Name));
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Call to set the time format as a pre-built format. Alternatively can supply a custom time format using SetFormatStrings
        /// </summary>
        /// <param name="Format"></param>
        public void SetTimeFormat(string Format)
        {
            // Only the exact string "hh:mm" selects hours and minutes. Every other string,
            // including "mm:ss", selects minutes and seconds.
            if (Format == TimeBoxControl.HoursAndMinutes)
                timeFormat = TimeFormat.HoursMinutes;
            else
                timeFormat = TimeFormat.MinutesSeconds;

            // UpdateFormatStrings reads FormatString[0] to [2], so SetFormatStrings must first
            // have stored a three-part string.
            UpdateFormatStrings();
        }

        /// <summary>
        /// Call to set the time format to a user defined format
        /// </summary>
        /// <param name="StringFormat"></param>
        public void SetFormatStrings(string StringFormat)
        {
            // The split array is stored before the count check, so a string with the wrong number
            // of parts is kept and only logged. "hh:mm:ss" gives a tip of "hh : mm" or "mm : ss",
            // depending on the format.
            FormatString = StringFormat.Split(':');

            if (FormatString.Count() != 3)
            {
                DevMessageWindow.AddDevMessage("The requested time format is not supported: " + base.Name);
                return;
            }
        }

        /// <summary>
        /// Refresh the control and check for special values
        /// </summary>
        public override void FinaliseControl()
        {
            // When there is no linked data, RefreshControlWithData returns early. This second
            // check then still runs against whatever the boxes currently hold.
            RefreshControlWithData();
            CheckForSpecialValues();
        }

        /// <summary>
        /// Update the control
        /// </summary>
        public override void RefreshControlWithData()
        {
            if (!LinkedDataExists())
            {
                DevMessageWindow.AddDevMessage(Name + " has no valid linked data");
                label_Text.ForeColor = ControlColours.InvalidColour;
                label_Tip.ForeColor = ControlColours.InvalidColour;
                label_Tip.Text = "[NO LINKED DATA]";
                return;
            }

            stTime v_stTime = new stTime();

            // The linked value is a count of seconds. For example 605 shows as "10" and "05". D2
            // pads to at least two digits, so 125 minutes shows as "125".
            stTime.ConvertSecondsToTime(GetLinkedData_Decimal(), ref v_stTime);

            // Each Text assignment fires TextChanged and runs the special-value check. After this
            // line the little box still holds its old value, so the check below is the one that
            // sees both new parts.
            tbBig.Text = v_stTime.BigUnits.ToString("D2");
            tbLittle.Text = v_stTime.LittleUnits.ToString("D2");

            // Enable the box if required
            EnableControl(LinkedDataItem.GetEnabled());

            // Check for special values
            CheckForSpecialValues();
        }

        /// <summary>
        /// When the user updates a value, set the linked data and refresh the control
        /// </summary>
        private void SetValueAndRefreshControl()
        {
            SetLinkedDataAndCommit_Decimal(GetTimeAsInt());
        }

        private int GetTimeAsInt()
        {
            short v_Big;
            short v_Little;

            try
            {
                v_Big = Convert.ToInt16(tbBig.Text);
            }
            catch
            {
                v_Big = 0;
            }
            try
            {
                v_Little = Convert.ToInt16(tbLittle.Text);
            }
            catch
            {
                v_Little = 0;
            }

            // Text that Convert.ToInt16 cannot read (empty, non-numeric, or outside -32768 to
            // 32767) counts as 0 for that part. For example "12" and "30" give 750.
            return stTime.ConverttoSeconds(new stTime(v_Big, v_Little));
        }

        private void CheckForSpecialValues()
        {
            int i_CurrentValue = GetTimeAsInt();

            // The int total is widened to decimal for the lookup, so each SpecialText key must
            // equal the seconds total exactly. With "0=Off", the overlay shows whenever both boxes
            // read zero.
            if (specialText.ContainsKey(i_CurrentValue))
            {
                tbOverlay.Text = specialText[i_CurrentValue];
                tbOverlay.Visible = true;
                return;
            }
            else
                tbOverlay.Visible = false;
        }

        /// <summary>
        /// Set up the correct control format
        /// </summary>
        private void UpdateFormatStrings()
        {
            // HoursMinutesSeconds is never chosen by SetTimeFormat and falls through to the
            // message branch.
            if (timeFormat == TimeFormat.HoursMinutes)
                label_Tip.Text = FormatString[0] + " : " + FormatString[1];
            else if (timeFormat == TimeFormat.MinutesSeconds)
                label_Tip.Text = FormatString[1] + " : " + FormatString[2];
            else
            {
                DevMessageWindow.AddDevMessage("The requested time format is not supported: " + base.Name);
                return;
            }
        }

        private enum TimeFormat
        {
            HoursMinutesSeconds,
            HoursMinutes,
            MinutesSeconds
        }

        public override void EnableControl(bool Enable)
        {
            if (Enable == true)
            {
                // A status other than Valid or Invalid leaves the label colours as they were.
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
                }

                panel1.Enabled = true;
                panel1.BackColor = Color.White;

                tbBig.Enabled = true;
                tbLittle.Enabled = true;

                lbColon.Enabled = true;
                lbColon.BackColor = Color.White;

                numericUpDown1.Enabled = true;

                return;
            }

            label_Text.ForeColor = Color.DarkGray;
            label_Tip.ForeColor = Color.DarkGray;

            panel1.Enabled = false;
            panel1.BackColor = SystemColors.Control;

            tbBig.Enabled = false;
            tbLittle.Enabled = false;

            lbColon.Enabled = false;
            lbColon.BackColor = SystemColors.Control;

            numericUpDown1.Enabled = false;
        }

        private void tbBig_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyDown fires before KeyPress for the same key, so resetting the flag here makes
            // textBox_KeyPress judge only the current key.
            nonNumberEntered = false;

            // A cleared box steps from zero.
            if (tbBig.Text.Length == 0 && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
            {
                tbBig.Text = "00";
            }

            // increment value manually with key
            if (e.KeyCode == Keys.Up)
            {
                // "09" becomes "10". The 999 cap matches the box's MaxLength of 3.
                tbBig.Text = (Convert.ToInt16(tbBig.Text) + 1).ToString("D2");

                if (Convert.ToInt16(tbBig.Text) >= 999)
                    tbBig.Text = "999";
            }
            // decrement value manually with key
            if (e.KeyCode == Keys.Down)
            {
                // Stepping down from "00" gives "-01", which is then reset to "00".
                tbBig.Text = (Convert.ToInt16(tbBig.Text) - 1).ToString("D2");

                if (Convert.ToInt16(tbBig.Text) < 0)
                    tbBig.Text = "00";
            }
            // Go to tbLittle textbox, if you press the Right key AND tbBig is fully highlighted
            if (e.KeyCode == Keys.Right)
            {
                // This moves to the little box only when the caret or selection ends at character
                // 2, the end of a two-digit value.
                if ((tbBig.SelectionStart + tbBig.SelectionLength) == 2)
                    tbLittle.Focus();

                Console.WriteLine("Right arrow key pressed - tbBig_KeyDown()");
            }

            checkForNonNumber(e);

            CheckForSpecialValues();
        }

        private void checkForNonNumber(KeyEventArgs e)
        {
            // Allow numbers BUT NOT SHIFT + NUMBERS
            if ((e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9) && ((e.KeyCode < Keys.NumPad0) || e.KeyCode > Keys.NumPad9))
                if (e.KeyCode != Keys.Back)
                    nonNumberEntered = true;

            // The exact comparison catches Shift on its own. Shift together with Ctrl or Alt does
            // not match.
            if (ModifierKeys == Keys.Shift)
                nonNumberEntered = true;
        }

        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // If non-numeric character, then kill event handling (no text typed into tbBig)
            if (nonNumberEntered == true)
                e.Handled = true;

            // So that if you Delete the highlighted text and then press RETURN, the full highlighted number will be cleared.
            if (tbOverlay.Visible == true && e.KeyChar == (char)Keys.Return && specialText.ContainsKey(GetTimeAsInt()) == false)
            {
                tbOverlay.Visible = false;
                return;
            }
                // Want to make sure Special Special Text remains clearly visible if you enterthe missing numebr. Like 32768 to get to 327689
            else if (tbOverlay.Visible == true && e.KeyChar != (char)Keys.Return && specialText.ContainsKey((decimal)e.KeyChar + GetTimeAsInt()) == false)
                tbOverlay.Visible = false;
        }

        private void tbLittle_KeyDown(object sender, KeyEventArgs e)
        {
            nonNumberEntered = false;

            // A cleared box steps from zero.
            if (tbLittle.Text.Length == 0 && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
            {
                tbLittle.Text = "00";
            }

            // increment value manually with key
            if (e.KeyCode == Keys.Up)
            {
                // Stepping up from "59" gives 60, which carries one into the big box and resets
                // this box to "00". For example 02:59 becomes 03:00.
                tbLittle.Text = (Convert.ToInt16(tbLittle.Text) + 1).ToString("D2");

                // Cannot go past "59" in seconds
                if (Convert.ToInt16(tbLittle.Text) > 59)
                {
                    tbBig.Text = (Convert.ToInt16(tbBig.Text) + 1).ToString("D2");

                    // cannot go past 999 minutes USING THE UP KEY
                    if (Convert.ToInt16(tbBig.Text) > 999)
                    {
                        tbBig.Text = "999";
                        tbLittle.Text = "59";
                    }
                    else
                        tbLittle.Text = "00";
                }
            }

            // decrement value manually with key
            if (e.KeyCode == Keys.Down)
            {
                tbLittle.Text = (Convert.ToInt16(tbLittle.Text) - 1).ToString("D2");

                // Stepping down from "00" borrows one from the big box and sets this box to "59".
                // For example 03:00 becomes 02:59. At 00:00 the big box stays "00", so the result
                // is 00:59.
                if (Convert.ToInt16(tbLittle.Text) < 0)
                {
                    tbBig.Text = (Convert.ToInt16(tbBig.Text) - 1).ToString("D2");
                    if (Convert.ToInt16(tbBig.Text) < 0)
                        tbBig.Text = "00";
                    tbLittle.Text = "59";
                }
            }

            // Swtich focus to tbBig if users presses LEFT key
            if (e.KeyCode == Keys.Left && ((tbLittle.SelectionStart + tbLittle.SelectionLength) == 0))
            {
                tbBig.Focus();
            }

            checkForNonNumber(e);
        }

        private void tbBig_Click(object sender, EventArgs e)
        {
            // This records which box the spinner arrows step. Before any box is clicked it is
            // null, and the spinner then steps the little box.
            CurrentlySelected = tbBig;

            tbBig.SelectAll();
        }

        private void tbLittle_Click(object sender, EventArgs e)
        {
            CurrentlySelected = tbLittle;

            tbLittle.SelectAll();
        }

        private void tbBig_LostFocus(object sender, EventArgs e)
        {
            // Pads a single digit, so "7" becomes "07".
            if (tbBig.Text.Length == 0)
                tbBig.Text = "00";
            else if (tbBig.Text.Length < 2)
                tbBig.Text = "0" + tbBig.Text;

            // Max seconds cannot be more than '99'
            if (Convert.ToInt16(tbLittle.Text) >= 99)
                tbLittle.Text = "99";

            // The value is committed each time a box loses focus.
            SetValueAndRefreshControl();
            CheckForSpecialValues();
        }

        private void tbLittle_LostFocus(object sender, EventArgs e)
        {
            if (tbLittle.Text.Length == 0)
                tbLittle.Text = "00";
            else if (tbLittle.Text.Length < 2)
                tbLittle.Text = "0" + tbLittle.Text;

            // Seconds cannot be more than '59'
            if (Convert.ToInt16(tbLittle.Text) >= 59)
                tbLittle.Text = "59";

            SetValueAndRefreshControl();
            CheckForSpecialValues();
        }

        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            // On mouse click only
            if (numericUpDown1.Value > 0)
            {
                numericUpDown1.Value = 0;
                KeyEventArgs ke = new KeyEventArgs(Keys.Up);
                if (CurrentlySelected == tbBig)
                    tbBig_KeyDown(sender, ke);
                else
                    tbLittle_KeyDown(sender, ke);
            }


            else if (numericUpDown1.Value < 0)
            {
                numericUpDown1.Value = 0;
                KeyEventArgs ke = new KeyEventArgs(Keys.Down);
                if (CurrentlySelected == tbBig)
                    tbBig_KeyDown(sender, ke);
                else
                    tbLittle_KeyDown(sender, ke);
            }
        }

        // Applies to up / down arrows within textboxes
        private void numericUpDown1_MouseUp(object sender, MouseEventArgs e)
        {
            CheckForSpecialValues();
            // Restarting the timer on every release delays the commit until 350 ms after the last
            // click. Several clicks in a row therefore commit only once.
            timer_DelayedUpdate.Stop();
            timer_DelayedUpdate.Start();
        }

        private void timer_DelayedUpdate_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so each restart produces exactly one commit.
            timer_DelayedUpdate.Stop();
            SetValueAndRefreshControl();
        }

        private void panel1_MouseClick(object sender, MouseEventArgs e)
        {
            tbLittle.Focus();
            // TextBox.Select clamps a start beyond the text length to the end, so this places the
            // caret after the last digit.
            tbLittle.Select(2, 0);
            CurrentlySelected = tbLittle;
        }

        private void lbColon_MouseClick(object sender, MouseEventArgs e)
        {
            tbBig.Focus();
            tbBig.Select(3, 0);
            CurrentlySelected = tbBig;
        }

        private void tbOverlay_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A digit typed over the overlay replaces the big box with just that digit, for
            // example '7' gives "7", and leaves the little box unchanged.
            if (!char.IsControl(e.KeyChar) && char.IsDigit(e.KeyChar) == true)
            {
                tbBig.Text = Convert.ToDecimal(char.GetNumericValue(e.KeyChar)).ToString();
                tbOverlay.Visible = false;
                tbBig.Select(1, 0);
            }

            // If BackSpace is pressed, make row '0' selected
            if (e.KeyChar == (char)Keys.Back)
            {
                tbOverlay.Visible = false;
                // The oversized start is clamped to the text length, which puts the caret at the
                // end of the big box.
                tbBig.Select(100, 0);
            }


            // Stop the character from being entered into the control.
            e.Handled = true;
        }

        private void tbValue_TextChanged(object sender, EventArgs e)
        {
            CheckForSpecialValues();
        }

        /// <summary>
        /// PreviewKeyDown fires for every key, including arrows and Tab, before KeyPress. Any key
        /// therefore moves the value off the special total and hides the overlay.
        /// </summary>
        private void tbOverlay_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            tbBig.Text = "01";
            tbOverlay.Visible = false;
            tbBig.Select(1, 0);
        }

        /// <summary>
        /// stTime structure used store time in the appropriate format. 
        /// it also contains functions for good comparison and converting time to an int or returning
        /// time based on int value
        /// </summary>
        private class stTime
        {
            /// <summary>
            /// This is a reference type. ConvertSecondsToTime fills the instance it is given, and
            /// every comparison operator compares seconds totals, so 1:70 equals 2:10.
            /// </summary>
            public int BigUnits;
            public int LittleUnits;

            /// <summary>
            /// Create default structure
            /// </summary>
            public stTime()
            {
                BigUnits = 0;
                LittleUnits = 0;
            }

            /// <summary>
            /// Create a structure with values pre-loaded
            /// </summary>
            /// <param name="Big"></param>
            /// <param name="Small"></param>
            public stTime(int Big, int Small)
            {
                BigUnits = Big;
                LittleUnits = Small;
            }

            /// <summary>
            /// Greater than comparison operator
            /// </summary>
            /// <param name="value">First object</param>
            /// <param name="other">Object to compare</param>
            /// <returns>True or False</returns>
            public static bool operator >(stTime value, stTime other)
            {
                decimal Value1 = TimeBoxControl.stTime.ConverttoSeconds(value);
                decimal Value2 = TimeBoxControl.stTime.ConverttoSeconds(other);

                return Value1 > Value2;
            }

            /// <summary>
            /// Less than comparison operator
            /// </summary>
            /// <param name="value">First object</param>
            /// <param name="other">Object to compare</param>
            /// <returns>True or False</returns>
            public static bool operator <(stTime value, stTime other)
            {
                decimal Value1 = TimeBoxControl.stTime.ConverttoSeconds(value);
                decimal Value2 = TimeBoxControl.stTime.ConverttoSeconds(other);

                return Value1 < Value2;
            }

            /// <summary>
            /// Equality operator
            /// </summary>
            /// <param name="value">First object</param>
            /// <param name="other">Object to compare</param>
            /// <returns>True or False</returns>
            public static bool operator ==(stTime value, stTime other)
            {
                decimal Value1 = TimeBoxControl.stTime.ConverttoSeconds(value);
                decimal Value2 = TimeBoxControl.stTime.ConverttoSeconds(other);

                return Value1 == Value2;
            }

            /// <summary>
            /// Again equality override
            /// </summary>
            /// <param name="other">Comparision object</param>
            /// <returns>True or False</returns>
            public override bool Equals(object other)
            {
                TimeBoxControl.stTime stCompare = other as TimeBoxControl.stTime;
                decimal Value1 = TimeBoxControl.stTime.ConverttoSeconds(this);
                decimal Value2 = TimeBoxControl.stTime.ConverttoSeconds(stCompare);

                return Value1 == Value2;
            }

            /// <summary>
            /// Hash code built from the big and little units
            /// </summary>
            /// <returns>Hash code</returns>
            public override int GetHashCode()
            {
                return BigUnits * LittleUnits;
            }

            /// <summary>
            /// Not equal comparison operator
            /// </summary>
            /// <param name="value">First object</param>
            /// <param name="other">Object to compare</param>
            /// <returns>True or False</returns>
            public static bool operator !=(stTime value, stTime other)
            {
                decimal Value1 = TimeBoxControl.stTime.ConverttoSeconds(value);
                decimal Value2 = TimeBoxControl.stTime.ConverttoSeconds(other);

                return Value1 != Value2;
            }

            /// <summary>
            /// Less than or equal to comparison operator
            /// </summary>
            /// <param name="value">First object</param>
            /// <param name="other">Object to compare</param>
            /// <returns>True or False</returns>
            public static bool operator <=(stTime value, stTime other)
            {
                decimal Value1 = TimeBoxControl.stTime.ConverttoSeconds(value);
                decimal Value2 = TimeBoxControl.stTime.ConverttoSeconds(other);

                return Value1 <= Value2;
            }

            /// <summary>
            /// Greater than or equal to comparison operator
            /// </summary>
            /// <param name="value">First object</param>
            /// <param name="other">Object to compare</param>
            /// <returns>True or False</returns>
            public static bool operator >=(stTime value, stTime other)
            {
                decimal Value1 = TimeBoxControl.stTime.ConverttoSeconds(value);
                decimal Value2 = TimeBoxControl.stTime.ConverttoSeconds(other);

                return Value1 >= Value2;
            }

            /// <summary>
            /// Convert time representation to an Integer
            /// </summary>
            /// <param name="Value">Value to convert</param>
            /// <returns>Int representation of time</returns>
            static public int ConverttoSeconds(stTime Value)
            {
                // Little units are not limited to 0-59 here, so 2 and 75 give the same total as 3
                // and 15: 195 seconds.
                return Value.BigUnits * 60 + Value.LittleUnits;
            }

            /// <summary>
            /// Convert int to time reprseentation
            /// </summary>
            /// <param name="Value">Value to convert</param>
            /// <param name="time">Int representation of time (passed by ref)</param>
            static public void ConvertSecondsToTime(decimal Value, ref stTime time)
            {
                int remainder;
                int quotient;

                // Convert.ToInt32 rounds a decimal to the nearest whole number, with halves going
                // to the even neighbour (2.5 becomes 2). A value of 125 gives remainder 5 and
                // quotient 2, so the boxes show "02" and "05". C# % keeps the sign of the
                // dividend, so -65 gives remainder -5 and quotient -1.
                remainder = Convert.ToInt32(Value) % 60;
                quotient = ((Convert.ToInt32(Value) - remainder) / 60);

                time.LittleUnits = remainder;
                time.BigUnits = quotient;
            }
        }

        /// <summary>
        /// Local class used for processing data required for the Properties editor.
        /// </summary>
        private class ControlSettings : IControlSettings
        {
            private TimeBoxControl controlHandle;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="ControlHandle"></param>
            public ControlSettings(TimeBoxControl ControlHandle)
            {
                controlHandle = ControlHandle;

                SupportedTypes = controlHandle.SupportedDataTypes;
                DataManagerHandle = controlHandle.DataManagerHandle;
            }

            /// <summary>
            /// Sets the list of supported Modbus data types for this control
            /// </summary>
            [Browsable(false)]
            public List<ModbusType> SupportedTypes { get; set; }

            /// <summary>
            /// Links the Data Manager to this control. Required for Data Selection.
            /// </summary>
            [Browsable(false)]
            public DataManager DataManagerHandle { get; set; }

            /// <summary>
            /// Unique Name for this control
            /// </summary>
            [Description("Unique Name for this control"),
            Category("Attributes")]
            public string Name
            {
                get
                {
                    return controlHandle.Name;
                }

                set
                {
                    // An unchanged name skips the uniqueness check. A null value would throw here.
                    if (value.Equals(controlHandle.Name))
                        return;

                    if (controlHandle.controlManagerHandle.DoesControlExist(value))
                    {
                        MessageBox.Show("Control Name not unique. Please use a different name", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    controlHandle.Name = value;
                }
            }

            /// <summary>
            /// Text to appear on the Left of the Control
            /// </summary>
            [Description("Text to appear on the Left of the Control"),
             Category("Attributes")]
            public string Text
            {
                get { return controlHandle.label_Text.Text; }
                set { controlHandle.label_Text.Text = value; }
            }

            /// <summary>
            /// Help Text which appears on the Right of the Control
            /// </summary>
            [Description("Help Text which appears on the Right of the Control"),
             Category("Attributes")]
            public string TipText
            {
                get { return controlHandle.label_Tip.Text; }
                set { controlHandle.label_Tip.Text = value; }
            }

            /// <summary>
            /// Comment which is purely for development purposes
            /// </summary>
            [Description("Comment which is purely for development purposes"),
            Category("Attributes"),
            Editor(typeof(StringEditor), typeof(System.Drawing.Design.UITypeEditor))]
            public string Comment
            {
                get { return controlHandle.Comment; }
                set { controlHandle.Comment = value; }
            }

            /// <summary>
            /// Data that the control is linked to
            /// </summary>
            [Category("Linked Data"),
            Description("Data that the control is linked to"),
            Editor(typeof(DataSelectorForm), typeof(System.Drawing.Design.UITypeEditor))]
            public DataItem LinkedData
            {
                get { return controlHandle.LinkedDataItem; }
                set
                {
                    controlHandle.LinkedDataItem = value;
                    // The control is refreshed so a newly linked item shows its value straight
                    // away.
                    controlHandle.RefreshControlWithData();
                }
            }
        }


        /// <summary>
        /// Write the control information to XML
        /// </summary>
        /// <param name="xmlWriter">XML object</param>
        public override void WriteSettingsXML(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement("TimeBoxControl");
                xmlWriter.WriteElementString("Name", Name);
                xmlWriter.WriteElementString("Text", Text);
                xmlWriter.WriteElementString("Tip", label_Tip.Text);
                xmlWriter.WriteElementString("Comment", Comment);
                XMLHelper.WriteLinkedData(xmlWriter, LinkedDataItem.Group, LinkedDataItem.Name);
            }
            catch (Exception e)
            {
                DevMessageWindow.AddDevMessage(e.ToString());
            }

            // The end element is written outside the try, so the element is closed even when an
            // earlier write fails, for example when LinkedDataItem is null. The XML then holds
            // only the elements written before the failure.
            xmlWriter.WriteEndElement();
        }
    }
}
