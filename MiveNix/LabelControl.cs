/*
 * Shows one text label that, once linked to a data item, displays that item's string value in a
 * colour chosen from its enabled state and status. A nested ControlSettings object is passed to
 * InitialiseEditableControl so a property grid can edit the control's name, text, comment and
 * linked data. Setting LinkedData triggers RefreshControlWithData straight away. Refreshing reads
 * the linked string, then EnableControl picks the colour. WriteSettingsXML saves the layout as one
 * element, and the delayed-update timer restarts on each left mouse release and fires once after
 * 350 ms.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using DataController;

namespace MiveNix
{
    public partial class LabelControl : CCBaseControl
    {
        #region Private classes and functions

        /// <summary>
        /// Property-grid view of a LabelControl, where Name, Text, Comment and LinkedData each read
        /// and write through the held control, so an edit shows on the control at once.
        /// SupportedTypes and DataManagerHandle are assigned once, in the constructor.
        /// </summary>
        private class ControlSettings : IControlSettings
        {
            private LabelControl controlHandle;

            public ControlSettings(LabelControl ControlHandle)
            {
                controlHandle = ControlHandle;
                SupportedTypes = controlHandle.SupportedDataTypes;
                DataManagerHandle = controlHandle.DataManagerHandle;
            }

            /// <summary>
            /// Browsable(false) keeps this out of the property grid.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            public List<ModbusType> SupportedTypes { get; set; }

            [System.ComponentModel.Browsable(false)]
            public DataManager DataManagerHandle { get; set; }

            [System.ComponentModel.Category("Attributes")]
            [System.ComponentModel.Description("Unique Name for this control")]
            public string Name
            {
                set
                {
                    // Re-entering the current name returns early, so the uniqueness check never
                    // rejects a control for clashing with itself. A name that is already taken
                    // shows a warning and leaves the old name in place.
                    if(value.Equals(controlHandle.Name)) return;
                    if (controlHandle.controlManagerHandle.DoesControlExist(value))
                    {
                        MessageBox.Show("Control Name not unique. Please use a different name", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    controlHandle.Name = value;
                }
                get
                {
                    return controlHandle.Name;
                }
            }

            [System.ComponentModel.Description("Text to appear on the Left of the Control")]
            [System.ComponentModel.Category("Attributes")]
            public string Text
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

            [System.ComponentModel.Description("Comment which is purely for development purposes")]
            [System.ComponentModel.Editor(typeof(StringEditor), typeof(System.Drawing.Design.UITypeEditor))]
            [System.ComponentModel.Category("Attributes")]
            public string Comment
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

            [System.ComponentModel.Category("Linked Data")]
            [System.ComponentModel.Description("Data that the control is linked to")]
            [System.ComponentModel.Editor(typeof(DataSelectorForm), typeof(System.Drawing.Design.UITypeEditor))]
            public DataItem LinkedData
            {
                set
                {
                    // The item is stored first so that the refresh reads the new link and updates
                    // the label's text and colour immediately.
                    controlHandle.LinkedDataItem = value;
                    controlHandle.RefreshControlWithData();
                }
                get
                {
                    return controlHandle.LinkedDataItem;
                }
            }
        }

        #endregion

        /// <summary>
        /// Used by ControlSettings.Name to check that a new name is unique.
        /// </summary>
        public ControlManager controlManagerHandle;

        public LabelControl(DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
            : base(DataManagerHandle)
        {
            InitializeComponent();
            
            //Pass the hadles
            this.PropertyGridHandle = PropertyGridHandle;
            this.controlManagerHandle = ControlManagerHandle;

            SetStringSupport();

            //Set up editable properties
            List<Control> listOfChildControls = new List<Control>();
            // Both the control and its label are passed, because the label is docked to fill the
            // control and covers its whole surface.
            listOfChildControls.Add(this);
            listOfChildControls.Add(label_Text);
            InitialiseEditableControl(PropertyGridHandle, new ControlSettings(this), listOfChildControls);
        }

        #region IControl interface

        /// <summary>
        /// Reads and writes the label directly, so this is the value WriteSettingsXML saves. When
        /// valid linked data exists, RefreshControlWithData replaces it with the linked string.
        /// </summary>
        public override string Text
        {
            get
            {
                return label_Text.Text;
            }
            set
            {
                label_Text.Text = value;
            }
        }

        /// <summary>
        /// Refreshing here replaces the designer's placeholder text with the linked value, or marks
        /// the label invalid if no link exists.
        /// </summary>
        public override void FinaliseControl()
        {
            RefreshControlWithData();
        }
        
        #endregion

        #region Refreshing control

        /// <summary>
        /// Without valid linked data the label keeps its current text and only turns to the invalid
        /// colour. Otherwise the text becomes the linked string, and EnableControl picks the colour
        /// from the enabled flag and the status.
        /// </summary>
        public override void RefreshControlWithData()
        {
            if (!LinkedDataExists())
            {
                DebugControls.DevMessageWindow.AddDevMessage(Name + " has no valid linked data");
                label_Text.ForeColor = ControlColours.InvalidColour;
                return;
            }
            label_Text.Text = GetLinkedData_String();
            EnableControl(GetLinkedData_Enabled());
        }

        /// <summary>
        /// Keeps the current font family and changes only the size and style. The size is in
        /// points, so the defaults give an 8-point regular font.
        /// </summary>
        public void SetFont(int TheSize = 8, System.Drawing.FontStyle Style = System.Drawing.FontStyle.Regular)
        {
            System.Drawing.Font NewFont = new System.Drawing.Font(label_Text.Font.FontFamily, TheSize, Style);
            label_Text.Font = NewFont;
        }

        private void SetValueAndRefreshControl()
        {
        }

        public override void EnableControl(bool Enable)
        {
            if (Enable)
            {
                DataController.Status State = GetLinkedData_Status();
                // Only Valid and Invalid set a colour; any other status leaves the previous colour
                // in place.
                switch (State)
                {
                    case DataController.Status.Valid:
                        label_Text.ForeColor = ControlColours.StandardColour;
                        break;
                    case DataController.Status.Invalid:
                        label_Text.ForeColor = ControlColours.InvalidColour;
                        break;
                }
            }
            else
            {
                // Disabled data always shows in dark grey, whatever its status.
                label_Text.ForeColor = System.Drawing.Color.DarkGray;
            }
        }

        #endregion

        #region Events related to user updates

        private void Control_Leave(object sender, EventArgs e)
        {
            SetValueAndRefreshControl();
        }

        private void Control_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Keys.Enter and Keys.Return both equal 13, so either test matches a carriage return.
            if (e.KeyChar == (char)Keys.Enter || e.KeyChar == (char)Keys.Return)
            {
                SetValueAndRefreshControl();
            }
        }

        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            //A delay is needed as when we arrive here the control doesnt have the value until the mouse button is raised
            if (e.Button == MouseButtons.Left)
            {
                // Stopping before starting resets the 350 ms interval. For example, clicks
                // released at 0 ms and 200 ms produce a single update at 550 ms.
                timer_DelayedUpdate.Stop();
                timer_DelayedUpdate.Start();
            }
        }

        private void timer_DelayedUpdate_Tick(object sender, EventArgs e)
        {
            // Stopped first so each restart gives exactly one tick instead of one every 350 ms.
            timer_DelayedUpdate.Stop();
            SetValueAndRefreshControl();
        }
        #endregion

        #region XML Layout - Read / Write of Layout

        public override void WriteSettingsXML(XmlWriter xmlWriter)
        {
            // Any exception while writing is sent to the dev message window, including one raised
            // while reading LinkedDataItem. The layout write then carries on.
            try
            {
                // The layout holds one LabelControl element with Name, Text and Comment, followed by the
                // linked data group and name.
                xmlWriter.WriteStartElement("LabelControl");

                xmlWriter.WriteElementString("Name", Name);
                xmlWriter.WriteElementString("Text", Text);
                xmlWriter.WriteElementString("Comment", Comment);

                //Now to write the linked data
                CCUtils.XMLHelper.WriteLinkedData(xmlWriter, LinkedDataItem.Group, LinkedDataItem.Name);
            }
            catch (Exception ex)
            {
                DebugControls.DevMessageWindow.AddDevMessage(ex.ToString());
            }
            // Sits outside the try so the element is closed even when writing its contents fails
            // part-way.
            xmlWriter.WriteEndElement();
        }

        #endregion
    }
}
