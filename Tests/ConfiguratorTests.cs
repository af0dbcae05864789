/*
 * Drives the configurator through its own window, as a user would. Menu items are matched by their
 * language text, controls by name through Controls.Find, and protected members (OpenDriver,
 * OnClick, OnEnter) are reached by reflection. Start shows a fresh CCWindow and records how many
 * developer messages already exist. Messages later skips that many, so each test sees only its
 * own. LayoutDriver wraps a real driver from the DeviceDrivers folder and swaps in an edited
 * layout, and optionally other data and Lua. The tests cover page switching, the bit group,
 * knock-on rules, the time box, wizard lists, invalid marking, and how unknown layout entries are
 * reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using DataController;
using DebugControls;
using DeviceInterface;
using MiveNix;
using Xunit;

namespace Tests
{
    /// <summary>The configurator as Program builds it, on a shown window.</summary>
    internal static class Configurator
    {
        /// <summary>The Rail driver: its menu text and its folder.</summary>
        public const string Rail = "1020 Process Controller";
        public const string RailFolder = "MaxVU_Rail_DeviceDriver";
        /// <summary>
        /// Shared by every window, so it holds the count taken at the most recent Start.
        /// </summary>
        private static int messagesBefore;

        public static CCWindow Start()
        {
            CCWindow window = new CCWindow(null);
            window.Show();
            // Reset before counting, because Messages skips messagesBefore entries. A count left
            // over from an earlier test would otherwise skip messages of this window.
            messagesBefore = 0;
            messagesBefore = Messages(window).Count;
            return window;
        }

        /// <summary>The developer messages raised since Start, as Tools > Developer Messages lists them.</summary>
        public static List<string> Messages(CCWindow window)
        {
            // Each click opens a new message window, and Last picks the newest open one. Closing
            // it afterwards keeps later calls from reading a stale window.
            Menu(window, "Menu_DevMessages").PerformClick();
            DevMessageWindow shown = Application.OpenForms.OfType<DevMessageWindow>().Last();
            // The list holds every message so far. Skipping the entries present at Start leaves
            // only the new ones: with 3 at Start and 5 now, the last 2 are returned.
            List<string> messages = Part<ListBox>(shown).Items.Cast<string>().Skip(messagesBefore).ToList();
            shown.Close();
            return messages;
        }

        public static ToolStripMenuItem Menu(CCWindow window, string textID)
        {
            // The text is looked up per ID, so the match follows whichever language is loaded.
            string text = Language.LanguageContainer.Get_MiveNix_String(textID);
            // Only second-level items, the drop-downs of the top menus, are searched. First throws
            // if none has the text.
            return window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>())
                         .First(i => i.Text == text);
        }

        /// <summary>Opens a driver from the File menu by its name, as the user does.</summary>
        public static CCWindow Open(string driverName)
        {
            CCWindow window = Start();
            // Single throws if no driver, or more than one, carries the name.
            Menu(window, "Menu_OpenDriver").DropDownItems.OfType<ToolStripItem>().Single(i => i.Text == driverName).PerformClick();
            // Lets the window handle the messages queued while the driver opened, before the test
            // reads its controls.
            Application.DoEvents();
            return window;
        }

        /// <summary>The driver of a DeviceDrivers folder, loaded as CCWindow loads it.</summary>
        public static iDevicePlugin Driver(string driverFolder)
        {
            string folder = Path.Combine(Application.StartupPath, "DeviceDrivers", driverFolder);
            // Single requires the folder to hold exactly one iDevicePlugin.
            iDevicePlugin driver = (iDevicePlugin)new PluginLoader().LoadPlugins(folder, typeof(iDevicePlugin).Name).Values.Single();
            // The folder name is set as the driver's Filename, the same value LayoutDriver copies
            // from it.
            driver.Filename = driverFolder;
            return driver;
        }

        /// <summary>
        /// Opens the Rail driver with its screen layout (and, where given, its data and Lua rules)
        /// replaced, through the join the menu uses.
        /// </summary>
        public static CCWindow OpenWithLayout(XDocument layout, XDocument data = null, string lua = null)
        {
            CCWindow window = Start();
            // OpenDriver is non-public, so it is reached by reflection. If its name or signature
            // changes, GetMethod returns null and the call throws.
            typeof(CCWindow).GetMethod("OpenDriver", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(window, new object[] { new LayoutDriver(Driver(RailFolder), layout, data, lua) });
            Application.DoEvents();
            return window;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches the whole subtree, and Single demands that the name is unique there.
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static T Part<T>(Control control, Func<T, bool> match = null) where T : Control
        {
            // Depth-first in the order Descendants yields. With no match given, the first control
            // of type T is returned, and First throws if none qualifies.
            return Descendants(control).OfType<T>().First(c => match == null || match(c));
        }

        public static IEnumerable<Control> Descendants(Control parent)
        {
            // Pre-order: each child comes before its own descendants. For outer holding inner
            // (holding nested) and then a box, the order is inner, nested, box.
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child)) yield return grandChild;
            }
        }

        public static SectionHeader Header(CCWindow window, string text)
        {
            // Headers are told apart only by their text, which must be unique in the window.
            return Descendants(window).OfType<SectionHeader>().Single(h => h.Text == text);
        }

        /// <summary>The header's text turns red while its page holds an invalid item.</summary>
        public static bool ShownInvalid(SectionHeader header)
        {
            // Makes the header repaint at once, before its label's colour is read.
            header.Refresh();
            return Part<Label>(header).ForeColor == ControlColours.InvalidColour;
        }
    }

    /// <summary>A real driver with another screen layout, and where given other data and Lua rules.</summary>
    internal class LayoutDriver : iDevicePlugin
    {
        private readonly iDevicePlugin driver;
        private readonly XDocument layout;
        private readonly XDocument data;
        private readonly string lua;

        public LayoutDriver(iDevicePlugin Driver, XDocument Layout, XDocument Data, string Lua)
        {
            // Filename comes from the wrapped driver, so it names the real driver folder.
            driver = Driver; layout = Layout; data = Data; lua = Lua; Filename = Driver.Filename;
        }
        public string Filename { get; set; }
        public string GetPluginName() { return driver.GetPluginName(); }
        public string GetPluginVersion() { return driver.GetPluginVersion(); }
        public string GetPluginHistory() { return driver.GetPluginHistory(); }
        public string GetPluginDescription() { return driver.GetPluginDescription(); }
        public string[] getSupportedBrands() { return driver.getSupportedBrands(); }
        /// <summary>
        /// A null data document falls back to the wrapped driver's own data.
        /// </summary>
        public XDocument getXML_Data_ToRead() { return data ?? driver.getXML_Data_ToRead(); }
        /// <summary>
        /// The layout is always the replaced one, even when it is null.
        /// </summary>
        public XDocument getXML_GUI_ToRead() { return layout; }
        /// <summary>
        /// Writing is left to the wrapped driver.
        /// </summary>
        public XmlWriter getXML_Data_ToWrite() { return driver.getXML_Data_ToWrite(); }
        public XmlWriter getXML_GUI_ToWrite() { return driver.getXML_GUI_ToWrite(); }
        /// <summary>
        /// A null script falls back to the wrapped driver's own Lua rules.
        /// </summary>
        public string getLUA_ToRead() { return lua ?? driver.getLUA_ToRead(); }
        public System.Drawing.Bitmap getResourceImage(string ResourceName) { return driver.getResourceImage(ResourceName); }
    }

    public class ConfiguratorTests
    {
        private const string Rail = Configurator.Rail;

        [Fact]
        public void OpeningTheDriverBuildsItsSectionsPagesAndControls()
        {
            CCWindow window = Configurator.Open(Rail);
            // The window title comes from the opened driver.
            Assert.Equal("MaxVU Rail Standard", window.Text);
            Control control = Configurator.Find<Control>(window, "pgControl");
            Control unit = Configurator.Find<Control>(window, "pgUnit");
            foreach (string name in new[] { "cbMode", "vbSetpoint", "rgAction", "tbSoakTime", "vbRampRate", "vbProportionalBand", "cbgAlarmOutputs" })
                Assert.Single(control.Controls.Find(name, true));
            foreach (string name in new[] { "lblModelName", "tiVariant", "tiFirmwareBuild", "chkKeypadLock" })
                Assert.Single(unit.Controls.Find(name, true));
            // The first page is shown on opening, and the others stay hidden.
            Assert.True(control.Visible);
            Assert.False(unit.Visible);

            // A click on a header shows its page alone.
            Configurator.Header(window, "Unit").PerformClickOn();
            Assert.True(unit.Visible);
            Assert.False(control.Visible);
            // Part throws if no label reads Standard, so the lookup itself checks the variant
            // text.
            Assert.Equal("Standard", Configurator.Part<Label>(Configurator.Find<Control>(window, "tiVariant"), l => l.Text == "Standard").Text);

            // Each box of the group stands for one bit of the value, in the order of the choices.
            CheckBoxControlGroup alarms = Configurator.Find<CheckBoxControlGroup>(window, "cbgAlarmOutputs");
            // The value 2 is binary 10. Only its second bit is set, so only the second box, Output
            // 2, is checked, and the group reports 2 back.
            alarms.updateControl(2);
            Assert.Equal(new[] { "Output 2" }, Configurator.Descendants(alarms).OfType<CheckBox>().Where(c => c.Checked).Select(c => c.Text));
            Assert.Equal(2m, alarms.getCurrentValue());

            Configurator.Menu(window, "Menu_OptionWindow").PerformClick();
            Configurator.Menu(window, "Menu_Wizard").PerformClick();
            // The option window and the wizard are both built from the layout, so each holds its
            // own controls.
            Assert.Single(Application.OpenForms.OfType<OptionSelector>().Last().Controls.Find("cbOption2", true));
            Assert.Equal("Mode and setpoint", Configurator.Part<TabPage>(Application.OpenForms.OfType<Wizard>().Last()).Text);
            // Every message raised so far must mention RadioGroupControl. Any other message fails
            // the test.
            Assert.DoesNotContain(Configurator.Messages(window), m => !m.Contains("RadioGroupControl"));
            window.Close();
        }

        [Fact]
        public void ChangingTheModeRunsTheKnockOnRuleOfTheSetpoint()
        {
            CCWindow window = Configurator.Open(Rail);
            ComboBox mode = Configurator.Part<ComboBox>(Configurator.Find<Control>(window, "cbMode"));
            CCBaseControl setpoint = Configurator.Find<CCBaseControl>(window, "vbSetpoint");
            NumericUpDown setpointBox = Configurator.Part<NumericUpDown>(setpoint);

            mode.SelectedIndex = 0;
            // The setpoint's DataManagerHandle is the same manager the combo box writes to, so the
            // mode value is read from there.
            Assert.Equal(0m, setpoint.DataManagerHandle.FindDataItem("Control.Mode").GetCurrentValue());
            Assert.False(setpointBox.Enabled);

            // Choosing the third mode runs the rule again. It enables the setpoint and moves its
            // upper limit to 200, which the range label then shows.
            mode.SelectedIndex = 2;
            Assert.True(setpointBox.Enabled);
            Assert.Equal(200m, setpoint.GetLinkedDataLimits_Decimal().Upper);
            Assert.Contains("-199 ... 200", Configurator.Part<Label>(setpoint, l => l.Text.Contains("...")).Text);
            window.Close();
        }

        [Fact]
        public void AClearedTimeBoxStepsFromZero()
        {
            CCWindow window = Configurator.Open(Rail);
            Control soakTime = Configurator.Find<Control>(window, "tbSoakTime");
            TextBox minutes = Configurator.Find<TextBox>(soakTime, "tbBig");
            TextBox seconds = Configurator.Find<TextBox>(soakTime, "tbLittle");
            NumericUpDown spinner = Configurator.Part<NumericUpDown>(soakTime);

            // The spinner steps the seconds until the minutes box is clicked.
            seconds.Text = "";
            // With the seconds box empty, one step up gives 01, because an empty box counts as
            // zero.
            spinner.Value = 1;
            Assert.Equal("01", seconds.Text);
            minutes.PerformClickOn();
            minutes.Text = "";
            // A step down from an empty minutes box gives 00, so the value does not go below zero.
            spinner.Value = -1;
            Assert.Equal("00", minutes.Text);
            window.Close();
        }

        [Fact]
        public void AWizardListWithNoMatchingChoiceOrNoDataSelectsNothing()
        {
            XDocument layout = Configurator.Driver(Configurator.RailFolder).getXML_GUI_ToRead();
            // The new list is added first in the first wizard step. The test relies on it being
            // lists[0], ahead of the layout's own mode list at lists[1].
            layout.Root.Element("WizardWindow").Element("StepList").Element("Step").Element("ControlList").AddFirst(
                new XElement("ListBox", new XElement("Size", new XAttribute("Width", 200), new XAttribute("Height", 40)), new XElement("Location", new XAttribute("X", 10), new XAttribute("Y", 200)),
                             new XElement("AssociatedData", new XAttribute("Group", "Control"), new XAttribute("Data", "NoSuchItem"))));
            CCWindow window = Configurator.OpenWithLayout(layout);
            Configurator.Menu(window, "Menu_Wizard").PerformClick();
            List<ListBox> lists = Configurator.Descendants(Application.OpenForms.OfType<Wizard>().Last()).OfType<ListBox>().ToList();

            // Entering the list with no data looks for no help page.
            typeof(Control).GetMethod("OnEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lists[0], new object[] { EventArgs.Empty });

            // A rule may set a value that none of the choices has: the list shows it as invalid.
            CCListBox modeList = (CCListBox)lists[1].Parent;
            // The value 9 is not among the choices.
            modeList.DataManagerHandle.FindDataItem("Control.Mode").UpdateEnumValue(9);
            modeList.RefreshControlWithData();
            // No entry is selected, and the box turns LightCoral.
            Assert.Equal(-1, lists[1].SelectedIndex);
            Assert.Equal(System.Drawing.Color.LightCoral, lists[1].BackColor);
            window.Close();
        }

        [Fact]
        public void AValueOutsideTheLimitsMarksTheControlAndItsSectionInvalid()
        {
            CCWindow window = Configurator.Open(Rail);
            ComboBox mode = Configurator.Part<ComboBox>(Configurator.Find<Control>(window, "cbMode"));
            CCBaseControl setpoint = Configurator.Find<CCBaseControl>(window, "vbSetpoint");
            SectionHeader header = Configurator.Header(window, "Control");
            Assert.False(Configurator.ShownInvalid(header));

            // A setpoint of 500 is committed first, so that the limits of mode 2 (upper 200) leave
            // it out of range.
            setpoint.SetLinkedDataAndCommit_Decimal(500);
            mode.SelectedIndex = 2;
            Assert.Equal(Status.Invalid, setpoint.GetLinkedData_Status());
            Assert.Equal(ControlColours.InvalidColour, Configurator.Part<Label>(setpoint, l => l.Text == "Setpoint").ForeColor);
            // Only the header of the page holding the invalid item turns red. The Unit header
            // stays normal.
            Assert.True(Configurator.ShownInvalid(header));
            Assert.False(Configurator.ShownInvalid(Configurator.Header(window, "Unit")));

            mode.SelectedIndex = 1;
            // With mode 1 the setpoint counts as valid again, and the header returns to its normal
            // colour.
            Assert.False(Configurator.ShownInvalid(header));
            window.Close();
        }

        [Fact]
        public void AnUnknownControlTypeOrDataItemIsReportedAndTheRestLoads()
        {
            XDocument layout = Configurator.Driver(Configurator.RailFolder).getXML_GUI_ToRead();
            XElement main = layout.Root.Element("MainWindow");
            // An element with no known control type, and a combo box tied to a data item that does
            // not exist.
            main.Add(new XElement("NoSuchControl", new XElement("Name", "ghost")));
            main.Add(new XElement("ComboBox", new XElement("Name", "cbMissing"), new XElement("Text", "Missing"),
                     new XElement("AssociatedData", new XAttribute("Group", "Control"), new XAttribute("Data", "NoSuchItem"))));

            CCWindow window = Configurator.OpenWithLayout(layout);
            List<string> messages = Configurator.Messages(window);
            // Both problems are reported as developer messages, while pages and controls listed
            // elsewhere in the layout still load.
            Assert.Contains(messages, m => m.Contains("'NoSuchControl' not found"));
            Assert.Contains(messages, m => m.Contains("cbMissing") && m.Contains("NoSuchItem"));
            Assert.Single(Configurator.Find<Control>(window, "pgControl").Controls.Find("cbMode", true));
            Assert.Single(Configurator.Find<Control>(window, "pgUnit").Controls.Find("tiFirmwareBuild", true));
            window.Close();
        }
    }

    internal static class ClickExtensions
    {
        /// <summary>Raises the control's Click event, as a mouse click does.</summary>
        public static void PerformClickOn(this Control control)
        {
            // Control.OnClick is protected, so reflection calls it. This raises Click the way a
            // mouse click does, without any input.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }
    }
}
