/*
 * Exercises the user settings dialog, the flash programmer forms with ProgrammingHelper, and
 * UploadObject's packet upload. UserSettingsTests deletes the settings file and registers two
 * configurator languages before each test, so every FormUserSettings it opens starts as a first
 * start. Its Dispose deletes the file again and resets the static language selection. The flash
 * and upload classes attach a ModbusStandIn to a port in a field initialiser and detach it in
 * Dispose. Their assertions read that object's Writes (register address and values per write) and
 * Registers, and the static BootLoaderLib.FlashImage. DialogWatcher, from the other test file,
 * answers the message boxes and dialogs that the forms raise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using CCUtils;
using Language;
using Modbus;
using ModbusHelper;
using UploadData;
using UserCommSettings;
using West.ZenneTia.BootLoaderLibrary;
using West.ZenneTia.FlashProgrammer;
using Xunit;

namespace Tests
{
    public class UserSettingsTests : IDisposable
    {
        /// <summary>
        /// The file FormUserSettings reads on construction and writes on save; the first test reads
        /// it back with XMLHelper to check what a first start wrote.
        /// </summary>
        private static readonly string SettingsFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName, "Settings.xml");
        /// <summary>
        /// Every form opened through Open, so Dispose can dispose each one even when an assertion
        /// fails partway through a test.
        /// </summary>
        private readonly List<Form> forms = new List<Form>();

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. File.Delete
        /// does nothing when the file is absent. Registering English and Deutsch lets the language
        /// box offer Deutsch later.
        /// </summary>
        public UserSettingsTests()
        {
            File.Delete(SettingsFile);
            foreach (string name in new[] { "English", "Deutsch" })
                LanguageContainer.add_to_available_languages(LanguageContainer.LanguageTypes.MiveNix, name, new LanguageManager.Location());
        }

        public void Dispose()
        {
            // Disposing the forms first keeps them from saving or selecting anything after the
            // settings file is deleted.
            forms.ForEach(f => f.Dispose());
            // Later tests start the configurator, which reads the languages from these settings.
            File.Delete(SettingsFile);
            // Both selections are static on LanguageContainer and some tests change them, so they
            // are put back for whatever runs next.
            LanguageContainer.CC_Selected_Language = LanguageContainer.DD_Selected_Language = "English";
        }

        /// <summary>
        /// Construction alone loads, or on a first start writes, the settings. Tests that edit
        /// combo boxes or press buttons pass true to show the form.
        /// </summary>
        private FormUserSettings Open(bool show = false)
        {
            FormUserSettings settings = new FormUserSettings();
            forms.Add(settings);
            if (show) settings.Show();
            return settings;
        }

        /// <summary>
        /// Collects every control of type T under parent and returns the first whose Name matches
        /// exactly. First throws when nothing matches, which fails the test. It is internal static
        /// so the flash tests can search the EraseSelect dialog with it.
        /// </summary>
        internal static T Find<T>(Control parent, string name) where T : Control
        {
            List<Control> found = new List<Control>();
            GetControlTypes.GetControlListType(parent, typeof(T), ref found);
            return (T)found.First(c => c.Name == name);
        }

        /// <summary>
        /// The getter's result is asserted, so an unknown property fails here instead of returning
        /// the -1 start value.
        /// </summary>
        private static int Int(FormUserSettings settings, string property)
        {
            int value = -1;
            Assert.True(settings.Get_Settings_Int(property, ref value));
            return value;
        }

        /// <summary>
        /// Same as Int, for string properties; the null start value is never returned, because a
        /// false result fails the assertion first.
        /// </summary>
        private static string Text(FormUserSettings settings, string property)
        {
            string value = null;
            Assert.True(settings.Get_Setting_String(property, ref value));
            return value;
        }

        [Fact]
        public void AFirstStartWritesEnglishAndTheDefaultPort()
        {
            FormUserSettings settings = Open();
            // The configurator language is read through the getter. The driver language is checked
            // both as selected and as written to General/DDLanguage in the file, which shows the
            // first start saved the file.
            Assert.Equal("English", Text(settings, "General.CCLanguage"));
            Assert.Equal("English", LanguageContainer.DD_Selected_Language);
            Assert.Equal("English", XMLHelper.LoadXML(SettingsFile).Root.Element("General").Element("DDLanguage").Attribute("value").Value);
            Assert.Equal("COM1", Text(settings, "SerialPort.Port"));
            Assert.Equal(19200, Int(settings, "SerialPort.Baudrate"));

            // The getters are typed per property: an unknown name and a string property asked for
            // as an int both return false.
            string value = "";
            int number = 5;
            Assert.False(settings.Get_Setting_String("Display.Colour", ref value));
            Assert.False(settings.Get_Settings_Int("General.CCLanguage", ref number));
        }

        [Fact]
        public void RS485ValuesAndLanguagesSurviveARestartButConfigurationPortEditsDoNot()
        {
            FormUserSettings settings = Open();
            // This value is set while UnitsPort is still at its opening value. The final assertion
            // expects that port to read 19200 after the restart, so this 4800 is not kept.
            settings.ssData.Baudrate = 4800;
            settings.ssData.UnitsPort = 1;
            settings.ssData.Baudrate = 9600;
            settings.ssData.ComAddress = 7;
            settings.ssData.VParity = 2;
            settings.ssData.comPort = "COM7";
            LanguageContainer.DD_Selected_Language = "Deutsch";
            settings.save_settings();

            // A second form built from the file that save_settings just wrote.
            FormUserSettings restarted = Open();
            Assert.Equal(9600, Int(restarted, "SerialPort.Baudrate"));
            Assert.Equal(7, Int(restarted, "SerialPort.Address"));
            Assert.Equal(2, Int(restarted, "SerialPort.Parity"));
            Assert.Equal("COM7", Text(restarted, "SerialPort.Port"));
            Assert.Equal("Deutsch", Text(restarted, "General.DDLanguage"));
            // Only the driver language was changed, so the configurator language stays English.
            Assert.Equal("English", Text(restarted, "General.CCLanguage"));
            // Switching the port index back shows that the other port's baudrate came back as the
            // 19200 default, not the 4800 set before the save.
            restarted.ssData.UnitsPort = 0;
            Assert.Equal(19200, Int(restarted, "SerialPort.Baudrate"));
        }

        [Fact]
        public void ChoicesInTheDialogAreSavedByOkAndUndoneByCancel()
        {
            FormUserSettings settings = Open(true);
            // Combo box changes reach ssData and LanguageContainer at once, but the stored
            // CCLanguage stays English until the settings are saved.
            Find<ComboBox>(settings, "cmbUnitsPort").SelectedIndex = 1;
            Find<ComboBox>(settings, "cmbBaudrate").SelectedItem = "38400";
            Find<ComboBox>(settings, "cmbCCLanguage").SelectedItem = "Deutsch";
            Assert.Equal(38400, Int(settings, "SerialPort.Baudrate"));
            Assert.Equal("Deutsch", LanguageContainer.CC_Selected_Language);
            Assert.Equal("English", Text(settings, "General.CCLanguage"));

            // Cancel must put back the selected language, the unit port and the baudrate held in
            // ssData.
            settings.CancelButton.PerformClick();
            Assert.Equal("English", LanguageContainer.CC_Selected_Language);
            Assert.Equal(0, settings.ssData.UnitsPort);
            Assert.Equal(19200, Int(settings, "SerialPort.Baudrate"));

            // The same form is shown again and used for the OK path.
            settings.Show();
            Find<ComboBox>(settings, "cmbUnitsPort").SelectedIndex = 1;
            Find<ComboBox>(settings, "cmbBaudrate").SelectedItem = "57600";
            // OK saves and hides the dialog; a newly opened form then reads 57600 from the file.
            settings.AcceptButton.PerformClick();
            Assert.False(settings.Visible);
            Assert.Equal(57600, Int(Open(), "SerialPort.Baudrate"));
        }

        [Fact]
        public void TheBootloaderButtonOpensTheFlashProgrammerWithTheChosenParity()
        {
            FormUserSettings settings = Open(true);
            Find<ComboBox>(settings, "cmbParity").SelectedItem = "Even";
            Find<Button>(settings, "btnBootloader").PerformClick();
            // Single requires exactly one open BasicForm, which is the flash programmer opened by
            // the click; the using block disposes it.
            using (BasicForm flash = Application.OpenForms.OfType<BasicForm>().Single())
            {
                // The parity box is identified as the combo box listing Parity.None, and it must
                // arrive with Parity.Even already selected.
                Assert.Equal(Parity.Even, Configurator.Part<ComboBox>(flash, c => c.Items.Contains(Parity.None)).SelectedItem);
            }
        }
    }

    public class FlashProgrammerTests : IDisposable
    {
        private const string Port = "COM1";
        private static readonly string Sample = Path.Combine("TestData", "FlashUnit", "Sample.s19");
        /// <summary>
        /// Attached as a field initialiser, so the port is in place before the constructor loads
        /// its registers.
        /// </summary>
        private readonly ModbusStandIn unit = ModbusStandIn.Attach(Port);

        public FlashProgrammerTests()
        {
            // Register values the flash tests expect the unit on COM1 to answer with.
            unit.LoadRegisters(Path.Combine("TestData", "FlashUnit", "registers.txt"));
        }

        public void Dispose()
        {
            ModbusStandIn.Detach(Port);
        }

        /// <summary>Chooses the sample on a shown flash programmer form and presses one of its buttons.</summary>
        private static void Press(BasicForm form, string button)
        {
            // The exact-type test excludes controls derived from TextBox, so only the plain file
            // path box matches.
            Configurator.Part<TextBox>(form, t => t.GetType() == typeof(TextBox)).Text = Sample;
            // Buttons are matched by their caption, which is also the text passed in by each test.
            Configurator.Part<Button>(form, b => b.Text == button).PerformClick();
        }

        [Fact]
        public void WriteProgramOnTheFlashProgrammerWritesTheFileIntoTheFlash()
        {
            // FlashImage is static and shared by tests, so its start is cleared; the byte checked
            // below can then only come from this write.
            Array.Clear(BootLoaderLib.FlashImage, 0, 16);
            using (DialogWatcher dialogs = new DialogWatcher())
            using (BasicForm form = new BasicForm())
            {
                form.Show();
                Press(form, "Write Program");
                // WaitForMessage pumps events until the write ends with a message box, and that
                // box must be captioned Information.
                Assert.Equal("Information", dialogs.WaitForMessage());
            }
            // The first data record is at 0x8000, the start of the image.
            Assert.Equal(Convert.ToByte(File.ReadAllLines(Sample)[1].Substring(8, 2), 16), BootLoaderLib.FlashImage[0]);
        }

        [Fact]
        public void EraseSelectedOnTheAdvancedFormErasesOnlyTheTickedSectorsBeforeTheWrite()
        {
            // The sample fills sectors 0 to 7 (0x8000-0x9FFF); sector 9 is ticked, 8 and 10 are not.
            for (int i = 0; i < BootLoaderLib.FlashImage.Length; i++) BootLoaderLib.FlashImage[i] = 0xFF;
            // Opens the AdvancedForm, which is then found as the single open form of that type.
            new AccessFunctions().showAdvanceApplication();
            using (DialogWatcher dialogs = new DialogWatcher())
            using (BasicForm form = Application.OpenForms.OfType<AdvancedForm>().Single())
            {
                // Registered before the press so that the EraseSelect dialog shown during the job
                // is answered at once. Only sector 9 ends up ticked.
                dialogs.AnswerNext<EraseSelect>(select =>
                {
                    // Sector 3 is highlighted but not ticked.
                    foreach (ListViewItem sector in UserSettingsTests.Find<ListView>(select, "lvwMemMap").Items)
                    {
                        // Checked is set for every item, so any ticks left by an earlier run are
                        // cleared as well.
                        sector.Checked = sector.Index == 9;
                        sector.Selected = sector.Index == 3;
                    }
                    UserSettingsTests.Find<Button>(select, "btnOk").PerformClick();
                });
                // Press also fills in the sample path before clicking.
                Press(form, "Erase Selected");
                Assert.Equal("Information", dialogs.WaitForMessage());
            }
            // EraseAllPages is static, so it is set to true to give later tests in the run a known
            // value.
            BootLoaderLib.EraseAllPages = true;

            // In an S1 record, characters 4 to 7 are the 16-bit address and 8 to 9 the first data
            // byte. That byte must land at index 0, the image start.
            Assert.Equal(Convert.ToByte(File.ReadAllLines(Sample)[1].Substring(8, 2), 16), BootLoaderLib.FlashImage[0]);
            // Sectors are 1024 bytes apart in the image, so s * 1024 + 5 is byte 5 of sector s.
            // Unticked sectors 8 and 10 keep the 0xFF fill, while ticked sector 9 (index 9221)
            // must read 0.
            Assert.All(new[] { 8, 10 }, s => Assert.Equal(0xFF, BootLoaderLib.FlashImage[s * 1024 + 5]));
            Assert.Equal(0, BootLoaderLib.FlashImage[9 * 1024 + 5]);
        }

        [Theory]
        [InlineData("S00500001111D8")]   // another unit's id
        [InlineData("S00500002A17B8")]   // the right id with a wrong checksum
        [InlineData("S00500002A17B900")] // too long for a header
        public void AFileWhoseHeaderDoesNotMatchTheUnitIsRefused(string header)
        {
            string file = Path.GetTempFileName();
            // Replaces only the header line of the sample and keeps all its other records.
            File.WriteAllLines(file, new[] { header }.Concat(File.ReadAllLines(Sample).Skip(1)));
            ProgrammingHelper.eFIRMWARE_CONNECT msg = ProgrammingHelper.eFIRMWARE_CONNECT.NONE;
            // Unit address 1 is used. A refused header must stop FirmwareConnect before any
            // register write, which the empty Writes list shows.
            Assert.False(new ProgrammingHelper(Port, 1, new SerialSettings()).FirmwareConnect(file, ref msg));
            Assert.Equal(ProgrammingHelper.eFIRMWARE_CONNECT.COMPATIBILITY_FAILED, msg);
            Assert.Empty(unit.Writes);
        }

        [Fact]
        public void AUnitThatDoesNotAnswerFailsTheLoopback()
        {
            ProgrammingHelper.eFIRMWARE_CONNECT msg = ProgrammingHelper.eFIRMWARE_CONNECT.NONE;
            // Addresses unit 2 on the same port; the test expects no answer from it, so the
            // connect fails at the loopback step with nothing written.
            Assert.False(new ProgrammingHelper(Port, 2, new SerialSettings()).FirmwareConnect(Sample, ref msg));
            Assert.Equal(ProgrammingHelper.eFIRMWARE_CONNECT.FAILED_LOOPBACK, msg);
            Assert.Empty(unit.Writes);
        }
    }

    public class UploadTests : IDisposable
    {
        private const string Port = "COM6";
        /// <summary>
        /// First register of each packet write; every write is expected at this address.
        /// </summary>
        private const ushort Register = 0xF000;
        private readonly ModbusStandIn unit = ModbusStandIn.Attach(Port);

        public void Dispose()
        {
            ModbusStandIn.Detach(Port);
        }

        /// <summary>
        /// The worker is never started, so each ReportProgress call hands its StatusInfo straight
        /// to the handler on this thread. The list therefore holds the reports in the order they
        /// were made. DoUpload receives unit 1 and data id 3.
        /// </summary>
        private static List<StatusInfo> Upload(string port, byte[] data)
        {
            List<StatusInfo> reports = new List<StatusInfo>();
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.ProgressChanged += (s, e) => reports.Add((StatusInfo)e.UserState);
            new UploadObject().DoUpload(port, new SerialSettings(), 1, data, 3, worker, Register);
            return reports;
        }

        [Fact]
        public void AFileIsSentInNumberedPacketsOfAtMost242Bytes()
        {
            // 485 bytes is 242 + 242 + 1, so exactly three packets. The i * 7 pattern makes
            // misordered or dropped bytes visible.
            byte[] data = Enumerable.Range(0, 485).Select(i => (byte)(i * 7)).ToArray();
            List<StatusInfo> reports = Upload(Port, data);
            Assert.EndsWith("Sending Successful", reports.Last(r => r.Msg != null).Msg);

            Assert.Equal(3, unit.Writes.Count);
            List<byte> received = new List<byte>();
            int[] sizes = { 242, 242, 1 };
            for (int n = 0; n < 3; n++)
            {
                ushort[] registers = unit.Writes[n].Value;
                Assert.Equal(Register, unit.Writes[n].Key);
                // The high byte holds the packet count and the low byte the packet number; for
                // example, packet 1 of 3 is 0x0301 = 769.
                Assert.Equal((3 << 8) | n, registers[0]);          // packet count, packet number
                // The high byte holds the data size and the low byte the data id; for example, 242
                // bytes with id 3 is 0xF203.
                Assert.Equal((sizes[n] << 8) | 3, registers[1]);   // data size, data id
                // Four header bytes plus the data, rounded up to whole registers: (4 + 242 + 1) /
                // 2 = 123 registers, and (4 + 1 + 1) / 2 = 3 for the last packet.
                Assert.Equal((4 + sizes[n] + 1) / 2, registers.Length);
                // Each data register is split high byte first. Take drops the pad byte when the
                // size is odd.
                received.AddRange(registers.Skip(2).SelectMany(r => new[] { (byte)(r >> 8), (byte)r }).Take(sizes[n]));
            }
            Assert.Equal(data, received);
            Assert.Equal(0, unit.Writes[2].Value[2] & 0xFF); // the pad byte of the last packet
        }

        [Fact]
        public void TheUploadStopsWhenTheUnitReportsAnError()
        {
            // The unit reports an error in register 0xFFE1, so the upload of 600 bytes, which
            // would need three packets, must stop after the first write.
            unit.Registers[0xFFE1] = 1;
            List<StatusInfo> reports = Upload(Port, new byte[600]);
            Assert.Single(unit.Writes);
            Assert.Equal(StatusInfo.eAction.eMaxVal, reports.Last().EAction);
            Assert.Contains("Cannot Continue", reports.Last().Msg);
        }

        [Fact]
        public void APortWithNoDeviceSendsNothing()
        {
            // Nothing is attached on COM97, so the one and only report must be the port error,
            // with no packet sent.
            List<StatusInfo> reports = Upload("COM97", new byte[10]);
            Assert.StartsWith("Could not open Comm Port", Assert.Single(reports).Msg);
        }
    }
}
