/*
 * Drives the configurator's menu jobs in tests and answers the dialogs those jobs open.
 * DialogWatcher polls the open forms on a Windows Forms timer. That timer ticks only while the UI
 * thread pumps messages, which happens during modal dialogs, WaitForMessage and Run. On each tick
 * it closes finished progress dialogs and message boxes, keeping their texts, and hands one chosen
 * dialog to a callback. UnitJobTests opens the rail layout through Configurator and runs menu jobs
 * through the watcher. It then checks the data items and the register values held by a
 * ModbusStandIn on COM1, which the constructor loads and Dispose detaches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DataController;
using DeviceInterface;
using MiveNix;
using Modbus;
using UserCommSettings;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Answers the configurator's modal dialogs while a job runs: closes the progress dialog once
    /// its worker is done (keeping its error text) and message boxes (keeping their captions).
    /// </summary>
    internal class DialogWatcher : IDisposable
    {
        /// <summary>
        /// The text box contents of each closed progress dialog, in closing order; tests read the
        /// last entry for the job just run.
        /// </summary>
        public readonly List<string> ProgressErrors = new List<string>();
        /// <summary>
        /// The captions of every closed message box, accumulated across jobs until the watcher is
        /// disposed.
        /// </summary>
        public readonly List<string> MessageCaptions = new List<string>();
        /// <summary>
        /// The one pending answer and the form type it waits for; a new AnswerNext replaces it.
        /// </summary>
        private Type answerType;
        private Action<Form> answer;
        /// <summary>
        /// A Windows Forms timer, so Answer runs on the UI thread between messages and can close
        /// forms directly.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };

        public DialogWatcher()
        {
            timer.Tick += (s, e) => Answer();
            timer.Start();
        }

        private void Answer()
        {
            // The open forms are copied to a list first, because closing a form changes
            // Application.OpenForms while it is being walked.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
            {
                ModbusProgressForm progress = form as ModbusProgressForm;
                // A progress dialog is closed only once its worker has stopped and its close
                // button is enabled, so the text it records is final.
                if (progress != null && !Worker(progress).IsBusy && progress.CloseButton_Enabled)
                {
                    ProgressErrors.Add(Configurator.Part<TextBox>(progress).Text);
                    progress.Close();
                }
                else if (form.GetType().Name.Contains("MessageBox"))
                {
                    MessageCaptions.Add(form.Text);
                    form.Close();
                }
                else if (answer != null && answerType.IsInstanceOfType(form))
                {
                    // The answer is cleared before the call, so it serves one dialog only even if
                    // the timer ticks again while the callback runs.
                    Action<Form> answerNow = answer;
                    answer = null;
                    answerNow(form);
                }
            }
        }

        /// <summary>Answers the next dialog of type T once it shows.</summary>
        public void AnswerNext<T>(Action<T> answerDialog) where T : Form
        {
            // The cast in the lambda holds because Answer checks the form against answerType
            // before calling it.
            answerType = typeof(T);
            answer = form => answerDialog((T)form);
        }

        /// <summary>Lets the program run until a message box has been answered.</summary>
        public string WaitForMessage()
        {
            // Waits at most 20 seconds. Single then fails the test if no box appeared or if more
            // than one did.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (MessageCaptions.Count == 0 && DateTime.Now < end)
            {
                // DoEvents lets the timer tick and the job's events run on this thread.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return MessageCaptions.Single();
        }

        private static BackgroundWorker Worker(ModbusProgressForm progress)
        {
            // Reads the dialog's private backgroundWorker field by reflection. If that field is
            // renamed, GetField returns null and this call throws.
            return (BackgroundWorker)typeof(ModbusProgressForm).GetField("backgroundWorker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(progress);
        }

        /// <summary>Runs a menu job to its end, with the worker's last events handled.</summary>
        public void Run(CCWindow window, string menuID)
        {
            // Returns when the menu's click handler returns; in the meantime the timer has to
            // close whatever dialogs the job shows.
            Configurator.Menu(window, menuID).PerformClick();
            for (int i = 0; i < 5; i++) Application.DoEvents();
        }

        public void Dispose()
        {
            // Stopped before disposal, so no tick runs after the test has detached its ports.
            timer.Stop();
            timer.Dispose();
        }
    }

    public class UnitJobTests : IDisposable
    {
        private const string Rail = Configurator.Rail;
        /// <summary>
        /// Not readonly, because tests detach the unit and attach a new one.
        /// </summary>
        private ModbusStandIn unit = ModbusStandIn.Attach("COM1");
        private readonly DialogWatcher dialogs = new DialogWatcher();

        public UnitJobTests()
        {
            // Register values for the rail driver, from a file named after its folder.
            unit.LoadRegisters(Path.Combine("TestData", "Registers", Configurator.RailFolder + ".registers"));
        }

        public void Dispose()
        {
            dialogs.Dispose();
            ModbusStandIn.Detach("COM1");
        }

        private static DataItem Item(CCWindow window, string name)
        {
            // Data items are reached through the DataManagerHandle of the cbMode control.
            return Configurator.Find<CCBaseControl>(window, "cbMode").DataManagerHandle.FindDataItem(name);
        }

        [Fact]
        public void EachReadStartsAFreshListAndEachJobRunsOnce()
        {
            unit.Registers[23] = 40000;   // a soak time above the signed 16-bit range
            CCWindow window = Configurator.Open(Rail);
            dialogs.Run(window, "Menu_ReadAll");
            Assert.Equal(150m, Item(window, "Control.Setpoint").GetCurrentValue());
            Assert.Equal(10012m, Item(window, "UnitInfo.FirmwareBuild").GetCurrentValue());

            // An edit, then a read on a port with no device: the error shows and the edit stays.
            Configurator.Find<CCBaseControl>(window, "vbSetpoint").SetLinkedDataAndCommit_Decimal(77);
            // With nothing attached on COM1, the second read fails. Its error names the register
            // address and NotConnected, and the edited value of 77 must survive the failed read.
            ModbusStandIn.Detach("COM1");
            dialogs.Run(window, "Menu_ReadAll");
            Assert.Contains("ModbusAddress : 21 - NotConnected", dialogs.ProgressErrors.Last());
            Assert.Equal(77m, Item(window, "Control.Setpoint").GetCurrentValue());

            // The third job writes each writable register once.
            unit = ModbusStandIn.Attach("COM1");
            dialogs.Run(window, "Menu_WriteAll");
            // 40000 read earlier must go back unchanged, despite exceeding 32767.
            Assert.Equal(770, unit.Registers[21]);     // the download rule sends tenths
            Assert.Equal(40000, unit.Registers[23]);
            // Sorted write addresses must be exactly 20 to 25, so a register written twice or
            // skipped fails the test.
            Assert.Equal(new ushort[] { 20, 21, 22, 23, 24, 25 }, unit.Writes.Select(w => w.Key).OrderBy(a => a));
            window.Close();
        }

        [Fact]
        public void AnItemNoRegisterKindReadsOrAFailingRuleIsListedInTheDialog()
        {
            iDevicePlugin driver = Configurator.Driver(Configurator.RailFolder);
            XDocument data = driver.getXML_Data_ToRead();
            // The driver's data is edited in memory to make ProportionalBand ReadWrite before the
            // window is built; the read job must then list error 101 for it.
            data.Root.Elements("DataItem").Single(d => d.Element("Name").Value == "ProportionalBand").Element("Modbus").SetAttributeValue("Access", "ReadWrite");
            // The added Setpoint_ToUnit returns text, so the write job's conversion fails and the
            // dialog lists the number format error.
            string lua = driver.getLUA_ToRead() + "\nfunction Setpoint_ToUnit() return 'no scale' end\n";
            CCWindow window = Configurator.OpenWithLayout(driver.getXML_GUI_ToRead(), data, lua);

            dialogs.Run(window, "Menu_ReadAll");
            Assert.Contains("101 - Datatype of parameter is not defined", dialogs.ProgressErrors.Last());
            dialogs.Run(window, "Menu_WriteAll");
            Assert.Contains("Input string was not in a correct format", dialogs.ProgressErrors.Last());
            window.Close();
        }

        [Fact]
        public void ReadUnitTypeAcceptsTheMatchingUnitAndRejectsOthers()
        {
            // A unit matching the rail layout raises no message.
            CCWindow window = Configurator.Open(Rail);
            dialogs.Run(window, "Menu_ReadUnitType");
            Assert.Equal(10012m, Item(window, "UnitInfo.FirmwareBuild").GetCurrentValue());
            Assert.Empty(dialogs.MessageCaptions);

            // Rail standard firmware in a unit whose variant says extrusion.
            unit.Registers[1] = 0;
            dialogs.Run(window, "Menu_ReadUnitType");
            Assert.Equal(new[] { "Unit Type Mismatch" }, dialogs.MessageCaptions);

            // Rail extrusion firmware: another family. The application then restarts; here the
            // relaunched runner only prints Mono's version.
            unit.Registers[10] = 11003;
            // Set only for the duration of the job that triggers the restart; the finally block
            // clears it so later processes started by the run do not inherit it.
            Environment.SetEnvironmentVariable("MONO_ENV_OPTIONS", "--version");
            try
            {
                dialogs.Run(window, "Menu_ReadUnitType");
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_ENV_OPTIONS", null);
            }
            // Captions accumulate across both failing runs, so both must be present, in order, and
            // there must be nothing else.
            Assert.Equal(new[] { "Unit Type Mismatch", "Wrong Driver" }, dialogs.MessageCaptions);
        }

        [Fact]
        public void TheCommsSettingsChooseThePortTheUnitIsReadFrom()
        {
            // Moves the unit from COM1 to COM5, so a read succeeds only if the saved settings
            // choose COM5.
            ModbusStandIn.Detach("COM1");
            unit = ModbusStandIn.Attach("COM5");
            unit.LoadRegisters(Path.Combine("TestData", "Registers", Configurator.RailFolder + ".registers"));
            // OK in the dialog saves the port into this file; it is deleted in the finally block
            // so later tests start from defaults.
            string settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName, "Settings.xml");
            try
            {
                CCWindow window = Configurator.Open(Rail);
                dialogs.AnswerNext<FormUserSettings>(settings =>
                {
                    // The dialog opened from the window must have no General tab.
                    Assert.False(Configurator.Descendants(settings).OfType<TabControl>().Single().TabPages.Cast<TabPage>().Any(t => t.Text == "General"));
                    Configurator.Find<ComboBox>(settings, "cmbPort").Text = "COM5";
                    Configurator.Part<Button>(settings, b => b.Text == "OK").PerformClick();
                });
                // Settings first, then the read, which must reach the unit on COM5.
                dialogs.Run(window, "Menu_CommsSettings");
                dialogs.Run(window, "Menu_ReadAll");
                Assert.Equal(10012m, Item(window, "UnitInfo.FirmwareBuild").GetCurrentValue());
                window.Close();
            }
            finally
            {
                ModbusStandIn.Detach("COM5");
                File.Delete(settingsFile);
            }
        }

        [Fact]
        public void LuaDirectWritesGoToTheUnitThroughTheModbusManager()
        {
            CCWindow window = Configurator.Open(Rail);
            // A direct write goes to the register straight away, with no menu job or dialog
            // involved.
            Configurator.Find<CCBaseControl>(window, "cbMode").DataManagerHandle.DM_DirectMBWrite("Control.Action", 1);
            Assert.Equal(1, unit.Registers[22]);
            window.Close();
        }

        [Fact]
        public void TheSavedLayoutLoadsBackWithTheSameControls()
        {
            CCWindow window = Configurator.Open(Rail);
            // Name and type of every named control except section headers, which are counted
            // separately after the reload.
            Dictionary<string, Type> saved = Configurator.Descendants(window).OfType<CCBaseControl>()
                .Where(c => c.Name != "" && !(c is SectionHeader)).ToDictionary(c => c.Name, c => c.GetType());
            // A changed tip checks that tips are written to the layout and read back.
            Configurator.Find<CCBaseControl>(window, "chkKeypadLock").Tip = "Locks the front keys";
            dialogs.Run(window, "Menu_SaveLayout");
            window.Close();

            // Loads the file the save job wrote in the working directory.
            CCWindow reloaded = Configurator.OpenWithLayout(XDocument.Load("A_GUI_Writer_Test.xml"));
            Assert.Equal("MaxVU Rail Standard", reloaded.Text);
            foreach (KeyValuePair<string, Type> control in saved)
                Assert.Equal(control.Value, Configurator.Find<CCBaseControl>(reloaded, control.Key).GetType());
            Assert.Equal(2, Configurator.Descendants(reloaded).OfType<SectionHeader>().Count());
            Assert.Equal(2, Configurator.Descendants(Configurator.Find<Control>(reloaded, "rgAction")).OfType<RadioButton>().Count());
            Assert.Equal("Locks the front keys", Configurator.Find<CCBaseControl>(reloaded, "chkKeypadLock").Tip);
            // Only messages about RadioGroupControl are accepted while the layout loads.
            Assert.Empty(Configurator.Messages(reloaded).Where(m => !m.Contains("RadioGroupControl")));
            reloaded.Close();
        }

        [Fact]
        public void ThePrintedListHoldsEachGroupAndEachItemsAddressAndValue()
        {
            CCWindow window = Configurator.Open(Rail);
            DataManager data = Configurator.Find<CCBaseControl>(window, "cbMode").DataManagerHandle;
            // Print is not public, so it is created and called through reflection.
            Type print = typeof(CCWindow).Assembly.GetType("MiveNix.Print");
            string text = (string)print.GetMethod("getParameterList", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Activator.CreateInstance(print, true), new object[] { data });
            string[] lines = text.Split('\n');

            foreach (DataGroup group in data.DataGroupList)
                Assert.Contains(group.Name, lines);

            // A group left empty after another is passed over.
            data.DataGroupList.Insert(1, new DataGroup("Spare", data));
            Assert.Equal(text, (string)print.GetMethod("getParameterList", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Activator.CreateInstance(print, true), new object[] { data }));
            Assert.Contains(lines, l => l.StartsWith("0021") && l.Contains(" 100 ") && l.EndsWith("Setpoint"));
            Assert.Contains(lines, l => l.StartsWith("0020") && l.Contains("1 (Heat)") && l.EndsWith("Mode"));
            // Lines longer than four characters that start with a digit are item lines, and there
            // must be exactly one per data item.
            Assert.Equal(data.GetDataItemCount(), lines.Count(l => l.Length > 4 && char.IsDigit(l[0])));

            // With two copies, the page after the first copy prints the list again.
            object job = Activator.CreateInstance(print, true);
            StreamReader reader = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)));
            Dictionary<string, object> state = new Dictionary<string, object> { { "streamToPrint", reader }, { "streamToPrintCopy", reader }, { "numberofcopies", (short)2 }, { "printFont", new Font("Courier New", 10) } };
            foreach (KeyValuePair<string, object> field in state)
                print.GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(job, field.Value);
            foreach (bool morePages in new[] { true, false })
            {
                using (Bitmap page = new Bitmap(400, 2000))
                using (Graphics graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(Color.White);
                    PrintPageEventArgs args = new PrintPageEventArgs(graphics, new Rectangle(10, 10, 380, 1980), new Rectangle(0, 0, 400, 2000), null);
                    // Each call prints one page. The first must ask for another page, for the
                    // second copy; the second must not.
                    print.GetMethod("pd_PrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(job, new object[] { null, args });
                    Assert.Equal(morePages, args.HasMorePages);
                    // Text must appear as a dark pixel somewhere in the top 30 rows of the margin
                    // area.
                    Assert.Contains(Enumerable.Range(10, 380), x => Enumerable.Range(10, 30).Any(y => page.GetPixel(x, y).R < 128));
                }
            }
            window.Close();
        }
    }
}
