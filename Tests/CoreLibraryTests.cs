/*
 * Tests the data, Modbus and control-search code below the configurator. Load opens a configurator
 * with an empty GuiLayout and the KnockOn test data and Lua rules. It then takes the window's
 * private dataManager field and closes the window, leaving only items and rules to check. xUnit
 * creates a new ModbusAccessorTests instance for each test and disposes it afterwards, so each
 * test attaches the ModbusStandIn on the port and detaches it when done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using CCUtils;
using DataController;
using MiveNix;
using Modbus;
using ModbusHelper;
using Xunit;

namespace Tests
{
    public class DataControllerTests
    {
        /// <summary>The items of KnockOn.xml with the rules of KnockOn.lua, loaded by the configurator.</summary>
        internal static DataManager Load()
        {
            // The empty layout builds no controls, so only the data items and their rules are
            // loaded.
            CCWindow window = Configurator.OpenWithLayout(new XDocument(new XElement("GuiLayout")),
                XDocument.Load(Path.Combine("TestData", "KnockOn.xml")), File.ReadAllText(Path.Combine("TestData", "KnockOn.lua")));
            // The manager is private to the window, so reflection reads it. It stays usable after
            // the window closes.
            DataManager manager = (DataManager)typeof(CCWindow).GetField("dataManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
            window.Close();
            return manager;
        }

        [Fact]
        public void SettingAnItemRunsTheKnockOnRuleOfItsDependant()
        {
            DataManager manager = Load();
            DataItem mode = manager.FindDataItem("Control.Mode");
            DataItem setpoint = manager.FindDataItem("Control.Setpoint");
            Assert.True(setpoint.GetEnabled());

            // Mode 2 lowers the setpoint's upper limit to 50. The loaded setpoint of 80 is then
            // over the limit and invalid.
            mode.SetCurrentValue(2, true);
            Assert.Equal(50m, setpoint.GetValueLimits().Upper);
            Assert.Equal(Status.Invalid, setpoint.ValidateCurrentValue());

            // Mode 0 disables the setpoint and restores the upper limit of 100.
            mode.SetCurrentValue(0, true);
            Assert.False(setpoint.GetEnabled());
            Assert.Equal(100m, setpoint.GetValueLimits().Upper);
        }

        [Fact]
        public void ItemsAreFoundByGroupDotNameAndByAddress()
        {
            DataManager manager = Load();
            Assert.Equal("Setpoint", manager.FindDataItem("Control.Setpoint").Name);
            // A name is found only as exactly Group.Name, so a third part, like a wrong group,
            // finds nothing.
            Assert.Null(manager.FindDataItem("Control.Setpoint.Extra"));
            Assert.Null(manager.FindDataItem("Other.Setpoint"));
            Assert.Equal("Mode", manager.FindModbus(10).Name);
            Assert.Null(manager.FindModbus(99));
            Assert.Equal(80m, manager.DM_GetCurrentValue("Control.Setpoint"));
            // A name with no dot returns -99999 instead of throwing.
            Assert.Equal(-99999m, manager.DM_GetCurrentValue("NoDot"));
        }

        [Fact]
        public void LimitsSpecialValueEnumValidityAndExtraAttributesDecideTheStatus()
        {
            DataManager manager = Load();
            DataItem setpoint = manager.FindDataItem("Control.Setpoint");
            DataItem mode = manager.FindDataItem("Control.Mode");

            // The limits are 0 to 100, with -1 allowed as a special value. So -1 is valid, -2 is
            // invalid, and 100 is valid because the upper limit is inclusive.
            setpoint.SetValueLimits(new Limits { Lower = 0, Upper = 100, Special = -1, SpecialEnabled = true });
            Assert.Equal(Status.Valid, setpoint.SetCurrentValue(-1, true));
            Assert.Equal(Status.Invalid, setpoint.SetCurrentValue(-2, true));
            Assert.Equal(Status.Valid, setpoint.SetCurrentValue(100, true));
            // Forcing an item invalid overrides the valid value it holds.
            setpoint.setForcedInvalid();
            Assert.Equal(Status.Invalid, setpoint.GetDataStatus());

            // Choice 2 stays in the list, but selecting it is invalid.
            mode.SetEnumValid(2, false);
            Assert.Equal(Status.Invalid, mode.SetCurrentValue(2, true));
            Assert.False(mode.isDataValid());

            // Extra attributes are comma-separated Key=Value pairs. The Label value is written
            // with a leading @ and read back without it.
            Assert.True(mode.RegisterEnum(3, "Auto", "Gain=2.5, Label=@Auto mode").Success);
            Assert.False(mode.RegisterEnum(3, "Again").Success);
            // A repeated key fails, and so does an attribute with no equals sign.
            Assert.False(mode.RegisterEnum(4, "Broken", "NoValue").Success);
            mode.SetCurrentValue(3, true);
            Assert.Equal(2.5m, manager.DM_GetSelectedAttributeValue("Control.Mode", "Gain"));
            Assert.Equal("Auto mode", manager.DM_GetSelectedAttributeString("Control.Mode", "Label"));
            // Failed registrations add nothing. The count of 4 is three loaded choices plus Auto.
            Assert.Equal(4, mode.enumList.Count);
        }
    }

    public class ModbusAccessorTests : IDisposable
    {
        private const string Port = "COM41";
        /// <summary>
        /// Created with each test instance and detached again in Dispose.
        /// </summary>
        private readonly ModbusStandIn unit = ModbusStandIn.Attach(Port);

        public void Dispose()
        {
            ModbusStandIn.Detach(Port);
        }

        [Fact]
        public void ShortsAndFloatsWrittenReadBackUnchanged()
        {
            ModbusAccessor accessor = new ModbusAccessor();
            Assert.True(accessor.Connect(Port, new SerialSettings(), 500));

            // 54321 does not fit a signed short but fits an unsigned one, so it must come back
            // unchanged as ushort.
            Assert.True(accessor.WriteSingleShortUnsigned(1, 100, 54321));
            ushort unsignedValue = 0;
            Assert.True(accessor.ReadSingleShortUnsigned(1, 100, ref unsignedValue));
            Assert.Equal(54321, unsignedValue);

            Assert.True(accessor.WriteSingleShortSigned(1, 101, -1234));
            short signedValue = 0;
            Assert.True(accessor.ReadSingleShortSigned(1, 101, ref signedValue));
            Assert.Equal(-1234, signedValue);
            // The signed value is stored as its two's complement: 65536 - 1234 = 64302.
            Assert.Equal(unchecked((ushort)-1234), unit.Registers[101]);

            Assert.True(accessor.WriteSingleFloat(1, 5, 21.75f));
            float floatValue = 0;
            Assert.True(accessor.ReadSingleFloat(1, 5, ref floatValue));
            // 21.75 is exact in binary floating point, so the test can compare for equality.
            Assert.Equal(21.75f, floatValue);
            Assert.True(unit.Registers.ContainsKey(0x800A));

            Assert.True(accessor.WriteLoopBack(1, 0, 0x1234));
            accessor.Disconnect();
        }

        [Fact]
        public void AnotherUnitAddressTimesOutAndReportsTheError()
        {
            ModbusAccessor accessor = new ModbusAccessor();
            Assert.True(accessor.Connect(Port, new SerialSettings(), 500));
            ushort value = 7;
            // A failed read leaves the ref value as it was, so it stays 7.
            Assert.False(accessor.ReadSingleShortUnsigned(2, 100, ref value));
            Assert.Equal(7, value);
            // The result starts out successful, so a false afterwards shows that GetStatus wrote
            // the error.
            Result.Result result = new Result.Result(true);
            accessor.GetStatus(100, ref result);
            Assert.False(result.Success);
            Assert.Equal(Errors.Timeout, (Errors)result.UserObject);
        }
    }

    public class ControlTypeTests
    {
        [Fact]
        public void NestedControlsOfTheExactTypeAreCollected()
        {
            Panel outer = new Panel();
            Panel inner = new Panel();
            TextBox nested = new TextBox();
            inner.Controls.Add(nested);
            outer.Controls.Add(inner);
            outer.Controls.Add(new TextBox());
            outer.Controls.Add(new MaskedTextBox());

            List<Control> found = new List<Control>();
            // Finds two boxes: nested inside inner, and the direct child of outer. The
            // MaskedTextBox is left out.
            GetControlTypes.GetControlListType(outer, typeof(TextBox), ref found);
            Assert.Equal(2, found.Count);
            Assert.Contains(nested, found);
            Assert.DoesNotContain(found, c => c is MaskedTextBox);
        }
    }
}
