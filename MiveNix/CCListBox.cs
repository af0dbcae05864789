/*
 * Shows an enumerated linked data value as an owner-drawn list and writes the user's choice back
 * to that data. RefreshControlWithData rebuilds the list from LinkedData_EnumList, selects the
 * entry matching the current value and then applies the enabled state and validity tint. The
 * selection handler is detached during each rebuild, so only user picks call
 * SetLinkedData_Decimal. Each selection change and each focus entry also points the optional help
 * browser at a page built from the selected entry or the data item.
 */
using System;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;

using DebugControls;
using CCUtils;
using DataController;
using Language;
using System.Drawing;

namespace MiveNix
{
    public class CCListBox : CCBaseControl
    {
        public CCListBox()
        {
            InitializeComponent();
        }

        public CCListBox(DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
            : base(DataManagerHandle)
        {
            // InitializeComponent runs before the handles are stored, so the child list exists
            // before SetEnumSupport is called.
            InitializeComponent();
            this.PropertyGridHandle = PropertyGridHandle;
            this.controlManagerHandle = ControlManagerHandle;
            this.dataManagerHandle = DataManagerHandle;

            SetEnumSupport();
        }

        /// <summary>
        /// Allows the help browser to be updated from within the control.
        /// </summary>
        /// <param name="WebBrowser"></param>
        public void SetWebBrowser(CCWebHelp WebBrowser)
        {
            this.WebBrowser = WebBrowser;
        }

        public override void FinaliseControl()
        {
            RefreshControlWithData();
        }

        public override void RefreshControlWithData()
        {
            // Detaching first stops Items.Clear and the programmatic SelectedIndex set below from
            // running the handler, which would write values back to the linked data while the list
            // is being rebuilt.
            listBox.SelectedIndexChanged -= new EventHandler(listBox_SelectedIndexChanged);

            // clear anything inside
            listBox.Items.Clear();

            if (!LinkedDataExists())
            {
                DevMessageWindow.AddDevMessage(Name + " has no valid linked data");
                listBox.ForeColor = ControlColours.InvalidColour;
                listBox.Items.Add("[NO LINKED DATA]");
                // Returning here leaves the handler detached, so selecting the plain notice string
                // never reaches the enumElement cast in the selection handler.
                return;
            }

            // make a list of all the available mappings
            foreach (enumElement element in LinkedData_EnumList)
            {
                listBox.Items.Add(element);
            }

            // The list index is used directly on LinkedData_EnumList because items were added in
            // the same order. For example, with enum values 0, 2 and 5 and a current value of 5,
            // index 2 is selected. If nothing matches, SelectedIndex stays at -1 after the clear.
            int currentValue = (int)LinkedDataItem.GetCurrentValue();
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                if (LinkedData_EnumList[i].theEnum == currentValue)
                {
                    listBox.SelectedIndex = i;
                    break;
                }
            }

            UpdateHelpBrowser();
            // When disabled, EnableControl clears the selection while the handler is still
            // detached, so the cleared selection is not written back.
            EnableControl(GetLinkedData_Enabled());
            // This runs after EnableControl, so when the data is enabled its White or LightCoral
            // tint replaces the Window colour set there.
            refreshSelectionValidity();

            listBox.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
        }

        public override void EnableControl(bool Enable)
        {
            if (Enable)
            {
                listBox.Enabled = true;
                listBox.BackColor = SystemColors.Window;
            }
            else
            {
                listBox.Enabled = false;
                listBox.BackColor = SystemColors.Control;
                // Clearing the selection means a disabled list shows no current choice.
                listBox.SelectedIndex = -1;
            }
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        /// 

        private ListBox listBox;
        private ControlManager controlManagerHandle;
        private DataManager dataManagerHandle;

        /// <summary>
        /// These are the text colours used by listBox_DrawItem for usable and greyed-out entries.
        /// </summary>
        private Color enabledColour = Color.Black;
        private Color disabledColour = Color.DarkGray;

        CCWebHelp WebBrowser;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // listBox
            // 
            this.listBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox.DrawMode = DrawMode.OwnerDrawVariable;
            this.listBox.FormattingEnabled = true;
            this.listBox.Location = new System.Drawing.Point(0, 0);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(354, 325);
            this.listBox.TabIndex = 0;
            this.listBox.DrawItem += new DrawItemEventHandler(listBox_DrawItem);
            this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
            this.listBox.Enter += new System.EventHandler(this.listBox_Enter);

            // 
            // CCListBox
            // 
            this.Controls.Add(this.listBox);
            this.Name = "CCListBox";
            this.Size = new System.Drawing.Size(354, 325);
            this.ResumeLayout(false);
        }

        #endregion
        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            enumElement enumItem = (enumElement)listBox.SelectedItem;
            // The chosen entry's integer enum value is stored as the linked item's new value.
            SetLinkedData_Decimal(enumItem.theEnum);
            UpdateHelpBrowser();
        }

        private void refreshSelectionValidity()
        {
            if (GetLinkedData_Enabled())
            {
                enumElement enumItem = (enumElement)listBox.SelectedItem;
                // An invalid current choice, or a value that matches no entry, tints the whole list
                // background, not just the item.
                listBox.BackColor = (enumItem != null && enumItem.enumValid) ? Color.White : Color.LightCoral;
            }
        }

        private void UpdateHelpBrowser()
        {
            if (WebBrowser != null)
            {
                enumElement enumItem = listBox.SelectedItem as enumElement;
                string helpURL = "";

                // first check for a URL attribute in the enumElement
                if (enumItem != null && enumItem.GetExtraAttributeString("URLHelp", ref helpURL))
                {
                    // In the format string, {0} is the selected language, {1} is the help file and
                    // {2} is the selected driver. A URL on the selected entry takes precedence
                    // over one on the data item.
                    string URL = string.Format(Application.StartupPath + "\\DeviceDrivers\\{2}\\Resources\\WebHelp\\{0}\\{1}", LanguageContainer.DD_Selected_LanguageString, helpURL, dataManagerHandle.SelectedDriverString);
                    WebBrowser.SetWebPage(URL);
                }
                // then check for a URL attribute in the data item
                else if (LinkedDataExists() && LinkedDataItem.GetAttributeString("URLHelp", ref helpURL))
                {
                    string URL = string.Format(Application.StartupPath + "\\DeviceDrivers\\{2}\\Resources\\WebHelp\\{0}\\{1}", LanguageContainer.DD_Selected_LanguageString, helpURL, dataManagerHandle.SelectedDriverString);
                    WebBrowser.SetWebPage(URL);
                }
            }
        }

        /// <summary>
        /// Wizard steps are not part of the main window's saved layout, so nothing is written.
        /// </summary>
        public override void WriteSettingsXML(System.Xml.XmlWriter xmlWriter)
        {
        }

        private void listBox_Enter(object sender, EventArgs e)
        {
            UpdateHelpBrowser();
        }

        private void listBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // The background is painted before this check, so an index of -1 still clears its area
            // before the early return.
            if (e.Index < 0) return;

            // plain text entries such as the missing data notice
            if (!(listBox.Items[e.Index] is enumElement))
            {
                using (SolidBrush textColour = new SolidBrush(listBox.ForeColor))
                {
                    e.Graphics.DrawString(listBox.Items[e.Index].ToString(), Font, textColour, e.Bounds.X, e.Bounds.Y);
                }
                return;
            }

            // Draw the current item text based on the current Font
            // and the custom brush settings.
            enumElement enumItem = ((enumElement)listBox.Items[e.Index]);
            string label = enumItem.theText;
            SolidBrush colour;

            // Entries are greyed when they are invalid or when this control or the inner list is
            // disabled.
            if (!enumItem.enumValid || (!Enabled) || (!listBox.Enabled))
            {
                colour = new SolidBrush(disabledColour);
            }
            else
            {
                colour = new SolidBrush(enabledColour);
            }

            e.Graphics.DrawString(label, Font, colour, e.Bounds.X, e.Bounds.Y);
            // A new brush is created for each item, so it is disposed here after the text is
            // drawn.
            colour.Dispose();

            // If the ListBox has focus, draw a focus rectangle around the selected item.
            e.DrawFocusRectangle();
        }
    }
}
