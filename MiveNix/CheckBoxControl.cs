/*
 * A checkbox row made of a caption label, a tick box and a grey tip label, laid out by the
 * designer partial. The constructor registers these with the base class and passes a
 * ControlSettings wrapper to the base editing setup, so a PropertyGrid edits the wrapper's
 * properties rather than the raw WinForms ones. updateControl turns a decimal into the tick state
 * and keeps the decimal, and WriteSettingsXML saves the row's name, texts, comment and location.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using DebugControls;

namespace MiveNix
{
    public partial class CheckBoxControl : CCBaseControl
    {
        /// <summary>
        /// Only updateControl sets this, so neither SetValue nor the user ticking the box changes
        /// it.
        /// </summary>
        decimal originalValue;

        // Constructor
        public CheckBoxControl(DataController.DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
            : base(DataManagerHandle)
        {
            // Initialise a control object to allow properties to be editable with a PropertyGrid

            InitializeComponent();
            // Must run after InitializeComponent, because the three fields are null until the
            // designer code creates them.
            SetControlHandles(label_Text, tickBox, label_Tip);

            // Define which labels and boxes are editable
            List<Control> controlList = new List<Control>();

            // The control itself is listed alongside its children.
            controlList.Add(this);
            controlList.Add(label_Text);
            controlList.Add(label_Tip);
            controlList.Add(tickBox);

            base.InitialiseEditableControl(PropertyGridHandle, new ControlSettings(this), controlList);
        }

        public override void FinaliseControl()
        {

        }

        /// <summary>
        /// Any nonzero value checks the box, including negatives and fractions; for example 0.5
        /// leaves the box checked and originalValue at 0.5.
        /// </summary>
        public override void updateControl(decimal value)
        {
            // Called by a dataManager to update the state of the tick box

            if (value == 0)
            {
                tickBox.Checked = false;
            }
            else
            {
                tickBox.Checked = true;
            }
            
            originalValue = value;
        }

        /// <summary>
        /// Text reads and writes the caption label instead of the UserControl's own text, so the
        /// "Text" element in WriteSettingsXML holds the caption.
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
        /// Uses the same zero/nonzero mapping as updateControl but leaves originalValue untouched.
        /// </summary>
        public void SetValue(decimal Value)
        {
            if (Value == 0)
            {
                tickBox.Checked = false;
            }
            else
            {
                tickBox.Checked = true;
            }
        }

        /// <summary>
        /// Setting Checked in code also raises this event, so updateControl and SetValue cause a
        /// repaint too.
        /// </summary>
        private void tickBox_CheckedChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Any exception while writing is passed to the developer message window instead of
        /// reaching the caller.
        /// </summary>
        public override void WriteSettingsXML(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement("CheckBoxControl");

                xmlWriter.WriteElementString("Name", this.Name);
                xmlWriter.WriteElementString("Text", Text);
                xmlWriter.WriteElementString("Tip", label_Tip.Text);
                xmlWriter.WriteElementString("Comment", this.Comment);
                CCUtils.XMLHelper.WriteElementLocation(xmlWriter, Location);

                // finish
                xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                DevMessageWindow.AddDevMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Only these four properties appear in the grid, and each one reads and writes the live
        /// control directly, so an edit shows at once.
        /// </summary>
        private class ControlSettings
        {
            // This class defines which control elements are editable using the class initialised in the constructor
            // Here we adopt the same naming convention as used by C# for using labels, tips, etc for different controls

            private CheckBoxControl controlHandle;

            public ControlSettings(CheckBoxControl ControlHandle)
            {
                controlHandle = ControlHandle;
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
            /// The grid edits this value through the StringEditor type instead of its default
            /// inline text box.
            /// </summary>
            [
                Editor(typeof(StringEditor), typeof(System.Drawing.Design.UITypeEditor))
            ]
            public String Comment
            {
                get { return controlHandle.Comment; }
                set { controlHandle.Comment = value; }
            }

        } // closing tag for ControlSettings class
    }
}
