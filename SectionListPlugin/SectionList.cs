/*
 * Builds a column of clickable section headers from page controls named through AddSectionRef,
 * shows one page at a time, and puts the help label below the headers. Names are only looked up
 * once AllControlsFinalised runs, so they must be added before that. Each click on a header, or on
 * one of its direct child controls, goes through header_Click to SelectSection. WriteSettingsXML
 * saves the name, location and the section names as they were added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DataController;
using DebugControls;
using MiveNix;

namespace SectionListPlugin
{
    /// <summary>
    /// Column of section headers, one per page (a control of the same layout, such as a
    /// PanelControlList), showing one page at a time; the help text of the control last clicked
    /// is shown under the headers.
    /// </summary>
    public class SectionList : CCBaseControl
    {
        private readonly ControlManager controlManagerHandle;
        private readonly PropertyGrid propertyGridHandle;
        /// <summary>
        /// Keeps every name as it was added, including ones that are never found; sections holds
        /// only the found pages, in the same order.
        /// </summary>
        private readonly List<string> sectionRefs = new List<string>();
        private readonly List<Section> sections = new List<Section>();
        private readonly Label label_Help = new Label();

        public SectionList(Form WindowHandle, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
            : base(DataManagerHandle)
        {
            controlManagerHandle = ControlManagerHandle;
            propertyGridHandle = PropertyGridHandle;
            Size = new Size(180, 400);
            // These bounds are temporary: AllControlsFinalised moves the label below the last
            // header.
            label_Help.SetBounds(0, 0, 180, 200);
            label_Help.ForeColor = SystemColors.ControlDarkDark;
            Controls.Add(label_Help);
        }

        /// <summary>The help text shown under the headers.</summary>
        public override string Text
        {
            get { return label_Help.Text; }
            set { label_Help.Text = value; }
        }

        public void AddSectionRef(string SectionName)
        {
            sectionRefs.Add(SectionName);
        }

        public override void FinaliseControl()
        {
        }

        public override void RefreshControlWithData()
        {
        }

        /// <summary>
        /// The pages are finalised by now, so each Section reaches every control on its page.
        /// </summary>
        public override void AllControlsFinalised()
        {
            // Headers are stacked with a 2-pixel gap. For example, three headers 20 high sit at 0,
            // 22 and 44, y ends at 66, the label goes to 76, and the control's height becomes 276.
            int y = 0;
            foreach (string name in sectionRefs)
            {
                CCBaseControl page = controlManagerHandle.GetControlHandle(name);
                if (page == null)
                {
                    DevMessageWindow.AddDevMessage(string.Format("Section '{0}' not found for SectionList '{1}'", name, Name));
                    // A missing page is reported and skipped, so it gets no header, but its name
                    // is still written out in the settings XML.
                    continue;
                }
                Section section = new Section(page, DataManagerHandle, propertyGridHandle, controlManagerHandle);
                section.Header.SetBounds(0, y, Width, section.Header.Height);
                y += section.Header.Height + 2;
                section.Header.Click += new EventHandler(header_Click);
                // Only direct children of the header are wired up, so a click on a control nested
                // deeper does not switch pages.
                foreach (Control part in section.Header.Controls)
                {
                    part.Click += new EventHandler(header_Click);
                }
                Controls.Add(section.Header);
                sections.Add(section);
            }
            label_Help.SetBounds(0, y + 10, Width, 200);
            Height = label_Help.Bottom;
            // With no pages found, nothing is selected and only the help label is shown.
            if (sections.Count > 0)
            {
                SelectSection(sections[0]);
            }
        }

        /// <summary>
        /// A click on a header, or on a part of it, shows that header's page.
        /// </summary>
        private void header_Click(object sender, EventArgs e)
        {
            Control clicked = (Control)sender;
            foreach (Section section in sections)
            {
                // Contains also matches controls nested inside the header, not just its direct
                // children.
                if (section.Header == clicked || section.Header.Contains(clicked))
                {
                    SelectSection(section);
                }
            }
        }

        private void SelectSection(Section Selected)
        {
            foreach (Section section in sections)
            {
                // Every other page is hidden, so only one page is visible at a time.
                section.Page.Visible = (section == Selected);
                if (section == Selected)
                {
                    section.Header.Activate();
                }
                else
                {
                    section.Header.Deactivate();
                }
            }
        }

        public override void WriteSettingsXML(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("SectionList");
            xmlWriter.WriteElementString("Name", Name);
            CCUtils.XMLHelper.WriteElementLocation(xmlWriter, Location);
            xmlWriter.WriteStartElement("Sections");
            // Writes all added names, in order, whether or not they were found.
            foreach (string name in sectionRefs)
            {
                xmlWriter.WriteElementString("Section", name);
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }
    }
}
