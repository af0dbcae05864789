/*
 * Wraps one Modbus serial connection to a single unit and turns data items into 16-bit register
 * reads and writes. updateSerialSettings copies the port, slave address, baud rate, data bits and
 * parity from user settings into fields, and ModbusConnect opens the accessor with those fields.
 * Call updateSerialSettings before connecting; otherwise the initial COM1 and address 1 apply.
 * readModbus and writeModbus first check the item's access mode and type, then make one register
 * call at the item's address. Their Result's failure details come from the accessor's status for
 * that address.
 */
using System;
using DataController;
using ModbusHelper;
using UserCommSettings;
using System.IO.Ports;


namespace ModbusManager
{
    public class MBManager
    {

        private DataController.DataManager _dataManager;
        private ModbusHelper.SerialSettings serialSettings;
        private ModbusHelper.ModbusAccessor modbusAccessor;
        /// <summary>
        /// Slave address of the unit. It is narrowed with a byte cast on every bus call, so in the
        /// default unchecked context 257 becomes 1.
        /// </summary>
        private int comAddress = 1;
        /// <summary>
        /// Port name handed to the accessor on connect, replaced by the SerialPort.Port setting.
        /// </summary>
        private string comPort = "COM1";

        public MBManager(DataController.DataManager dataManager)
        {
            _dataManager = dataManager;
            serialSettings = new SerialSettings();
            modbusAccessor = new ModbusAccessor();
        }

        /// <summary>
        /// Each setting is written through ref straight into the matching field, so every key
        /// overwrites the current value in place.
        /// </summary>
        public void updateSerialSettings(FormUserSettings usersettings)
        {         
            int Parity = 0;

            usersettings.Get_Settings_Int("SerialPort.Address", ref comAddress);
            usersettings.Get_Settings_Int("SerialPort.Baudrate", ref serialSettings.BaudRate);
            usersettings.Get_Settings_Int("SerialPort.Databits", ref serialSettings.DataBits);
            usersettings.Get_Settings_Int("SerialPort.Parity", ref Parity);
            usersettings.Get_Setting_String("SerialPort.Port", ref comPort);

            // Settings store parity as 0, 1 or 2 for none, even and odd. Any other number leaves
            // the earlier parity in place.
            switch (Parity)
            {
                case 0:
                    serialSettings.Parity = System.IO.Ports.Parity.None;
                    break;
                case 1:
                    serialSettings.Parity = System.IO.Ports.Parity.Even;
                    break;
                case 2:
                    serialSettings.Parity = System.IO.Ports.Parity.Odd;
                    break;
            }
        }

        public void ModbusConnect()
        {
            // Uses the port and serial settings as last set by updateSerialSettings, or the
            // initial values if it was never called.
            this.modbusAccessor.Connect(comPort, serialSettings, 1000);
        }

        public void ModbusDisConnect()
        {
            this.modbusAccessor.Disconnect();
        }

        /// <summary>
        /// DIValue is zeroed first, so a failed read always hands back 0. Unsigned types widen from
        /// ushort and signed types from short, so a raw 0xFFFF reads as 65535 for Enum16 or
        /// UInt16 but as -1 for SInt16.
        /// </summary>
        public Result.Result readModbus(DataItem DI, ref decimal DIValue)
        {
            bool success = false;
            Result.Result r = new Result.Result(true);
            DIValue = 0;


            // Only ReadOnly and ReadWrite items reach the bus. Any other access mode gets a failed
            // Result tagged "Database" without any I/O.
            if (DI.Access == ModbusAccess.ReadOnly ||
                DI.Access == ModbusAccess.ReadWrite)
            {

                switch (DI.Type)
                {
                    // Enum16 and UInt16 use the same unsigned read and the same widening, so they
                    // yield identical values here.
                    case ModbusType.Enum16:

                        ushort DIValue_Unsigned = 0;
                        success = this.modbusAccessor.ReadSingleShortUnsigned((byte)comAddress, DI.Address, ref DIValue_Unsigned);

                        if (success)
                        {
                            DIValue = DIValue_Unsigned;
                        }
                        else
                        {
                            // The Result is filled from the accessor's status for this address,
                            // which lets callers tell a timeout from other bus errors.
                            this.modbusAccessor.GetStatus(DI.Address, ref r);
                        }
                        break;


                    case ModbusType.SInt16:

                        short DIValue_Signed = 0;
                        success = this.modbusAccessor.ReadSingleShortSigned((byte)comAddress, DI.Address, ref DIValue_Signed);

                        if (success)
                        {
                            DIValue = DIValue_Signed;
                        }
                        else
                        {
                            this.modbusAccessor.GetStatus(DI.Address, ref r);
                        }
                        break;


                    case ModbusType.UInt16:

                        ushort DIValue_UInt16 = 0;
                        success = this.modbusAccessor.ReadSingleShortUnsigned((byte)comAddress, DI.Address, ref DIValue_UInt16);

                        if (success)
                        {
                            DIValue = DIValue_UInt16;
                        }
                        else
                        {
                            this.modbusAccessor.GetStatus(DI.Address, ref r);
                        }
                        break;


                    // Types outside the three register kinds fail here without touching the bus.
                    default:
                        r.ExtraDetails = "Database";
                        r.ErrorMessage = "ModbusAddress : " + DI.Address + " - Datatype of parameter is not defined!";
                        r.Success = false;
                        break;
                }

            }
            else
            {
                r.ExtraDetails = "Database";
                r.ErrorMessage = "ModbusAddress : " + DI.Address + " - Access to parameter is writable only!";
                r.Success = false;
            }

            return r;
        }

        /// <summary>
        /// Writes the item's current value as prepared for download. The two-argument overload
        /// applies the access and type checks.
        /// </summary>
        public Result.Result writeModbus(DataItem DI)
        {
            return writeModbus(DI, DI.GetCurrentValue_ForDownload(true));
        }

        public Result.Result writeModbus(DataItem DI, decimal ValueToWrite)
        {
            bool success = false;
            Result.Result r = new Result.Result(true);

            // Mirrors the read check: WriteOnly and ReadWrite items may be written, and anything
            // else fails without bus I/O.
            if (DI.Access == ModbusAccess.WriteOnly ||
                DI.Access == ModbusAccess.ReadWrite)
            {
                // Convert.ToInt32 throws OverflowException for values outside the Int32 range,
                // before any bus access.
                ushort DIAddress = DI.Address;
                // The value keeps its low 16 bits, so -1 is sent as 0xFFFF and 40000 as 40000.
                // Fractions are rounded by Convert.
                ushort DIValue = unchecked((ushort)Convert.ToInt32(ValueToWrite));


                // All three register kinds use the same unsigned write, because the 16-bit pattern
                // from the cast already carries signed values.
                switch (DI.Type)
                {
                    case ModbusType.Enum16:
                    case ModbusType.SInt16:
                    case ModbusType.UInt16:
                        success = this.modbusAccessor.WriteSingleShortUnsigned((byte)comAddress, DIAddress, DIValue);
                        if (!success)
                        {
                            this.modbusAccessor.GetStatus(DIAddress, ref r);
                        }
                        break;
                    // Types outside the three register kinds fail here without touching the bus.
                    default:
                        r.ExtraDetails = "Database";
                        r.ErrorMessage = "ModbusAddress : " + DI.Address + " - Datatype of parameter is not defined!";
                        r.Success = false;
                        break;
                }

            }
            else
            {
                r.ExtraDetails = "Database";
                r.ErrorMessage = "ModbusAddress : " + DI.Address + " - Access to parameter is readable only!";
                r.Success = false;
            }

            return r;
        }

        /// <summary>
        /// Sends two fixed register writes to the unit at comAddress, in this order. The accessor's
        /// results are not passed back to the caller.
        /// </summary>
        public void DevMode_EraseDB()
        {
            this.modbusAccessor.WriteSingleShortUnsigned((byte)comAddress, 0xFDE8, 0xCAFE);
            this.modbusAccessor.WriteSingleShortUnsigned((byte)comAddress, 0xFF15, 0x0001);
        }
    }
}
