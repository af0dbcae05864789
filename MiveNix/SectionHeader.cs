/*
 * Draws the header strip for a section: a small coloured square at the left and a text label on a
 * coloured background. Activate, Deactivate and SetSectionInvalid only set flags and call Refresh.
 * OnPaint then reads those flags to choose the background, the bold or regular font and the text
 * colour. When a property grid is given, the constructor registers a ControlSettings object with
 * the base class so the section's name and the label text can be edited there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DataController;

namespace MiveNix
{
    public partial class SectionHeader : CCBaseControl
    {
        bool invalidControls;
        /// <summary>
        /// This grey matches the BackColor set in the designer, so an unselected header looks the
        /// same before and after its first paint.
        /// </summary>
        Color HeaderBackColour_Unselected = Color.FromArgb(160, 160, 160);
        Color HeaderTextColour_Unselected = Color.White;
        Color HeaderBackColour_Selected = Color.White;
        Color HeaderTextColour_Selected = Color.Black;
        Color HeaderTextColour_Invalid = Color.Red;

        bool isSelectedControl;

        public Section ParentSection;
        public ControlManager controlManagerHandle;

        /// <summary>
        /// Editing is set up only when a property grid is given. The list holds the header itself
        /// and both child controls that sit on top of it.
        /// </summary>
        public SectionHeader(DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle, Section ParentSection):base(DataManagerHandle)
        {
            InitializeComponent();
            this.controlManagerHandle = ControlManagerHandle;
            this.ParentSection = ParentSection;           

            if (PropertyGridHandle != null)
            {
                List<Control> RightClickList = new List<Control>();
                RightClickList.Add(this);
                RightClickList.Add(this.label_Text);
                RightClickList.Add(this.pictureBox_Icon);
                base.InitialiseEditableControl(PropertyGridHandle, new ControlSettings(this), RightClickList);
            }

        }

        /// <summary>
        /// Text is redirected to the label, so reading or setting Text on the header shows up as
        /// the label's caption.
        /// </summary>
        public override string Text
        {
            get
            { return this.label_Text.Text; }
            set
            { this.label_Text.Text = value; }
        }

        /// <summary>
        /// This colours the 20x20 square at the left, not the strip's background.
        /// </summary>
        public Color HeaderColour
        {
            get
            { return this.pictureBox_Icon.BackColor; }
            set
            { this.pictureBox_Icon.BackColor = value; }

        }

        public void Deactivate()
        {
            isSelectedControl = false;
            Refresh();
        }

        public void Activate()
        {
            isSelectedControl = true;
            Refresh();
        }

        /// <summary>
        /// The invalid flag overrides only the text colour. The background still follows selection:
        /// a selected, invalid header paints white with bold red text, and an unselected, invalid
        /// one paints grey with regular red text.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (isSelectedControl == true)
            {
                this.BackColor = HeaderBackColour_Selected;
                // A new font is made only when the style changes, not on every paint.
                if (label_Text.Font.Style != FontStyle.Bold)
                {
                    label_Text.Font = new Font(label_Text.Font, FontStyle.Bold);
                }

                if (invalidControls == true)
                {
                    label_Text.ForeColor = HeaderTextColour_Invalid;
                }
                else
                {
                    label_Text.ForeColor = HeaderTextColour_Selected;
                }
            }
            else
            {
                this.BackColor = HeaderBackColour_Unselected;
                if (label_Text.Font.Style != FontStyle.Regular)
                {
                    label_Text.Font = new Font(label_Text.Font, FontStyle.Regular);
                }
                if (invalidControls == true)
                {
                    label_Text.ForeColor = HeaderTextColour_Invalid;
                }
                else
                {
                    label_Text.ForeColor = HeaderTextColour_Unselected;
                }
            }
        }

        /// <summary>
        /// Empty: a header has nothing to finalise.
        /// </summary>
        public override void FinaliseControl()
        {

        }

        /// <summary>
        /// Only the flag changes here; the red text appears in OnPaint on the refresh that follows.
        /// </summary>
        public void SetSectionInvalid(bool Invalid)
        {
            invalidControls = Invalid;
            Refresh();
        }

        /// <summary>
        /// The object shown in the property grid. The two Browsable(false) properties are copied
        /// from the header once, at construction, and are hidden from the grid.
        /// </summary>
        class ControlSettings
        {
            private SectionHeader controlHandle;

            [Browsable(false)]
            public List<ModbusType> SupportedTypes
            { get; set; }

            [Browsable(false)]
            public DataManager DataManagerHandle
            { get; set; }
           
            public ControlSettings(SectionHeader ControlHandle)
            {
                this.controlHandle = ControlHandle;
                this.SupportedTypes = controlHandle.SupportedDataTypes; /* These Lines Read in the control handles default values */
                this.DataManagerHandle = controlHandle.DataManagerHandle;
            }

            [CategoryAttribute("Attributes"), DescriptionAttribute("Unique Name for this control")]            
            public String Name
            {
                get
                { return controlHandle.ParentSection.Name; }
                set
                {
                    // Setting the current name again does nothing. A name that the ControlManager
                    // already knows shows a warning and keeps the old name. The name is stored on
                    // the parent section, not on the header.
                    if (value.Equals(controlHandle.ParentSection.Name) == false)
                    {
                        if (controlHandle.controlManagerHandle.DoesControlExist(value) == true)
                        {

                            System.Windows.Forms.MessageBox.Show("Control Name not unique. Please use a different name", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                        {
                            controlHandle.ParentSection.Name = value;
                        }
                    }
                }
            }

            [CategoryAttribute("Attributes"), DescriptionAttribute("Text to appear on the Left of the Control")]
            public String Text
            {
                // Edits the label directly, the same text that the header's own Text property
                // reads and writes.
                get
                { return controlHandle.label_Text.Text; }
                set
                { controlHandle.label_Text.Text = value; }
            }


        }
    }
}
