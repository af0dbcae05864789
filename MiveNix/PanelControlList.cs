/*
 * Hosts a vertical list of child controls inside a captioned group box. Names are first registered
 * with AddSectionRef, which keeps each name only once. FinaliseControl then looks each name up
 * through the control manager, adds the controls it finds in registration order, and stacks them
 * from top to bottom. As they are added, controls without a custom background get alternating
 * stripe colours. WriteSettingsXML saves the caption, the size and location, and the registered
 * names, but not the child controls themselves.
 */
namespace MiveNix
{
    using DebugControls;
    using DataController;
    using CCUtils;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Xml;
    using System.ComponentModel;
    using System.Drawing;

    public class PanelControlList : CCBaseControl
    {
        #region PRIVate Fields
        private GroupBox groupBox1;
        /// <summary>
        /// Left edge and first top offset for the stacked children, in group box coordinates.
        /// </summary>
        private int control_StartX = 10;
        private int control_StartY = 20;

        /// <summary>
        /// The two stripe colours; altColour picks which one comes next, starting with firstColour.
        /// </summary>
        private Color firstColour = Color.FromArgb(185, 209, 234);
        private Color secondColour = Color.FromArgb(215, 228, 242);

        /// <summary>
        /// Extra vertical gap between stacked children; nothing in this class assigns it, so it
        /// holds its default of 0.
        /// </summary>
        private int control_Spacing;
        private bool altColour = false;
        /// <summary>
        /// Names registered by AddSectionRef, kept in order; this order decides both the stacking
        /// order and the order in the saved XML.
        /// </summary>
        private List<string> ControlNames = new List<string>();
        public ControlManager controlManagerHandle;
        #endregion

        public PanelControlList(DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
            : base(DataManagerHandle)
        {
            InitializeComponent();

            this.PropertyGridHandle = PropertyGridHandle;
            this.controlManagerHandle = ControlManagerHandle;
        }

        /// <summary>
        /// Reads and writes the group box caption instead of the user control's own text, so the
        /// value saved as Text is the visible caption.
        /// </summary>
        public override string Text
        {
            get { return groupBox1.Text; }
            set
            {
                groupBox1.Text = value;
            }
        }

        public override void FinaliseControl()
        {
            CCBaseControl ChildControl;
            foreach (var item in ControlNames)
            {
                // This only finds controls that already exist in the control manager; a name that
                // resolves to null is reported to the dev message window.
                ChildControl = controlManagerHandle.GetControlHandle(item);

                if (ChildControl == null)
                {
                    DevMessageWindow.AddDevMessage(string.Format("Control '{0}' not found while adding to SectionList", item));
                    // A missing name is skipped; the names listed after it are still added.
                    continue;
                }
                AddControl(ChildControl);
            }

            if (groupBox1.Controls.Count > 0)
                RefreshControlLocations();
        }

        /// <summary>
        /// Exposes the panel's supported types and data manager, taken from the panel when
        /// constructed; Browsable(false) hides both from a property grid.
        /// </summary>
        private class ControlSettings : IControlSettings
        {
            private PanelControlList controlHandle;

            [Browsable(false)]
            public List<ModbusType> SupportedTypes { get; set; }

            [Browsable(false)]
            public DataManager DataManagerHandle { get; set; }

            public ControlSettings(PanelControlList ControlHandle)
            {
                this.controlHandle = ControlHandle;

                SupportedTypes = controlHandle.SupportedDataTypes;
                DataManagerHandle = controlHandle.DataManagerHandle;
            }
        }
        
        public void AddControl(CCBaseControl ControlToAdd)
        {
            // A control with its own background keeps it and does not advance the stripe, so
            // plain, custom, plain gets the first colour, no change, then the second colour.
            if (!ControlToAdd.HasCustomBackground)
            {
                var useColour = altColour ? secondColour : firstColour;
                altColour = !altColour;
                ControlToAdd.BackColor = useColour;
            }

            // The control is appended to the group box's Controls collection, and
            // RefreshControlLocations follows that order.
            groupBox1.Controls.Add(ControlToAdd);
        }


        /// <summary>
        /// Each child's top is the previous child's top plus its height plus control_Spacing; for
        /// example, a first child at Y 20 with height 50 puts the second at Y 70 when the spacing
        /// is 0. Controls[0] is read directly, so at least one child must be present.
        /// </summary>
        public void RefreshControlLocations()
        {
            var NewLocationY = 0;

            groupBox1.Controls[0].Location = new System.Drawing.Point(control_StartX, control_StartY);
            
            for (int i = 1; i < groupBox1.Controls.Count; i++)
            {
                NewLocationY = groupBox1.Controls[i - 1].Location.Y;
                NewLocationY += groupBox1.Controls[i - 1].Size.Height;
                NewLocationY += control_Spacing;

                groupBox1.Controls[i].Location = new System.Drawing.Point(control_StartX, NewLocationY);
            }

        }

        /// <summary>
        /// For a name already registered, this returns false and changes nothing, so a name is
        /// never stored or saved twice. Names are only resolved later, by FinaliseControl.
        /// </summary>
        public bool AddSectionRef(string SectionName)
        {
            if (ControlNames.Contains(SectionName))
                return false;
            else
                ControlNames.Add(SectionName);

            return true;
        }

        public override void RefreshControlWithData()
        {
        }

        private void SetValueAndRefreshControl()
        {
        }
        /// <summary>
        /// Writes a PanelControlList element holding Name, Text, Comment, size, location and a
        /// ControlList with one Control element per registered name. An exception while writing is
        /// reported to the dev message window instead of being passed to the caller.
        /// </summary>
        public override void WriteSettingsXML(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement("PanelControlList");
                xmlWriter.WriteElementString("Name", Name);
                xmlWriter.WriteElementString("Text", Text);
                xmlWriter.WriteElementString("Comment", Comment);
                XMLHelper.WriteElementSize(xmlWriter, Size);
                XMLHelper.WriteElementLocation(xmlWriter, Location);
                xmlWriter.WriteStartElement("ControlList");
                foreach (string name in ControlNames)
                {
                    xmlWriter.WriteElementString("Control", name);
                }
                xmlWriter.WriteEndElement();
            }
            catch (Exception e)
            {
                DevMessageWindow.AddDevMessage(e.ToString());
            }
            xmlWriter.WriteEndElement();
        }

        #region Component Designer generated code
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

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(308, 282);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "groupBox1";
            // 
            // PanelControlList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.groupBox1);
            this.Name = "PanelControlList";
            this.Size = new System.Drawing.Size(308, 282);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
