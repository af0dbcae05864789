/*
 * Runs once per row: the driver's menu name, its folder, its first page and the firmware build in
 * its register file. Each run attaches the ModbusStandIn on COM1 loaded with that folder's
 * registers, opens the driver from the menu and checks the page and its linked controls. It then
 * reads the unit type and compares the firmware build, with dialogs watched throughout.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MiveNix;
using Modbus;
using Xunit;

namespace Tests
{
    public class DriverTests
    {
        [Theory]
        [InlineData("MaxVU - Rail Extrusion", "MaxVU_Rail_Plastics_DeviceDriver", "pgZone", 11003)]
        [InlineData("MaxVU - Extrusion", "MaxVU_Plastics_DeviceDriver", "pgMeltZone", 7005)]
        [InlineData("PrireLin - Rail Limiter", "ZendeVo", "pgLimit", 12004)]
        [InlineData("1030 Over Temperature Controller", "1030_DIN_Rail_Over_Temperature_Controller", "pgLimit", 12010)]
        public void EachDriverOpensItsPageAndAcceptsAUnitOfItsFamily(string driver, string folder, string page, int firmware)
        {
            ModbusStandIn unit = ModbusStandIn.Attach("COM1");
            // The register file is named after the driver folder.
            unit.LoadRegisters(Path.Combine("TestData", "Registers", folder + ".registers"));
            try
            {
                using (DialogWatcher dialogs = new DialogWatcher())
                {
                    CCWindow window = Configurator.Open(driver);
                    Control pageControl = Configurator.Find<Control>(window, page);
                    Assert.True(pageControl.Visible);
                    // Exactly five controls on the page are tied to a data item.
                    Assert.Equal(5, Configurator.Descendants(pageControl).OfType<CCBaseControl>().Count(c => c.LinkedDataExists()));
                    Assert.Single(Configurator.Descendants(window).OfType<SectionHeader>());
                    Assert.Empty(Configurator.Messages(window));

                    // The unit type is read from the menu, with the DialogWatcher collecting the
                    // dialogs raised.
                    dialogs.Run(window, "Menu_ReadUnitType");
                    CCBaseControl firmwareBuild = Configurator.Find<CCBaseControl>(window, "tiFirmwareBuild");
                    Assert.Equal(firmware, firmwareBuild.GetLinkedData_Decimal());
                    Assert.Empty(dialogs.MessageCaptions);
                    // Progress errors may be listed, but each must be empty.
                    Assert.All(dialogs.ProgressErrors, e => Assert.Equal("", e));
                    window.Close();
                }
            }
            finally
            {
                // Detaching in finally frees COM1 for the next row even when an assertion fails.
                ModbusStandIn.Detach("COM1");
            }
        }
    }
}
