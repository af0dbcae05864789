/*
 * Wraps a serial Modbus master so callers can read and write holding registers as floats, signed
 * or unsigned 16-bit values, or arrays. Connect builds the master from a SerialSettings and a
 * receive timeout, and it stores the retry count that every read loop uses. Reads repeat a request
 * while the library returns null, up to that retry count. Writes make one attempt and turn the
 * library's Errors code into a bool. GetStatus then reports the master's last error. Every method
 * except Connect, Disconnect and the finalizer uses master directly, so Connect must run first.
 */
using System;
using Modbus;
using System.Text;

using Result;


namespace ModbusHelper
{
    /// <summary>
    /// Wraps one ModbusMasterSerial; every read and write method needs a successful Connect first,
    /// because master stays null until then.
    /// </summary>
    public class ModbusAccessor
    {
        #region declaration
        /// <summary>
        /// Stays null until Connect and is replaced on each later Connect.
        /// </summary>
        Modbus.ModbusMasterSerial master;
        Result.Result status = new Result.Result(false);
        /// <summary>
        /// Extra attempts after a first null read, copied from Settings.Retries by Connect.
        /// </summary>
        private int retries;
        private const string exceptionRXMSG = "Problem reading from device";
        private const string exceptionTXMSG = "Problem writing to device";
        #endregion declaration

        #region construction/disposal
        /// <summary>
        /// Closes the port when the object is collected without an explicit Disconnect; the null
        /// check in Disconnect covers an accessor whose Connect never ran.
        /// </summary>
        ~ModbusAccessor()
        {
            Disconnect();
        }
        #endregion

        #region connection,read, write functions

        public bool Connect(string ComPort, SerialSettings Settings,int Timeout)
        {
            // A master still connected from an earlier call releases its port first.
            Disconnect();
            // master is assigned before the connect attempt, so it stays non-null even when
            // Connect returns false.
            master = new ModbusMasterSerial(Settings.ConnectionType, ComPort, Settings.BaudRate, Settings.DataBits, Settings.Parity, Settings.StopBits, Settings.Handshake);
            retries = Settings.Retries;

            master.RxTimeout = Timeout;
            try
            {
                master.Connect();
            }
            catch(Exception ex)
            {
                // The exception is printed and swallowed; callers only see false.
                Console.WriteLine(ex.ToString());
                return false;
            }
            return true;
        }


        public void Disconnect()
        {
            if (master != null)
            {
                if (master.Connected)
                    master.Disconnect();
            }
        }

        /// <summary>
        /// Reads two consecutive holding registers and assembles them into an IEEE single;
        /// returnValue is 0 when all attempts fail.
        /// </summary>
        public bool ReadSingleFloat(byte UnitAddress, ushort StartingAddress, ref float returnValue,bool PMAFloat=true)
        {
            bool returnStatus = true;

            ushort WireAddress;
            // With PMAFloat the register index is doubled and offset by 0x8000, e.g.
            // StartingAddress 10 becomes 20 + 32768 = 32788 (0x8014); from StartingAddress 16384
            // upward the sum exceeds 65535 and Convert.ToUInt16 throws OverflowException.
            if (PMAFloat)
                WireAddress = System.Convert.ToUInt16(StartingAddress*2 + 0x8000);
            else
                WireAddress = StartingAddress;

            ushort[] returnRegisters = master.ReadHoldingRegisters(UnitAddress, WireAddress, 2);
            int tries = 0;
            // The post-increment allows at most retries further requests, so the default Retries
            // of 3 means up to 4 requests in all.
            while (returnRegisters == null && tries++ < retries)
            {
                Console.Write("retry...");
                returnRegisters = master.ReadHoldingRegisters(UnitAddress, WireAddress, 2);
            }
            if (returnRegisters == null)
            {
                returnStatus = false;

                returnValue = 0F;
            }
            else
            {
                // Register 0 carries the high word and each register holds its high byte in the
                // upper 8 bits, e.g. 1.0f arrives as registers {0x3F80, 0x0000} and becomes bytes
                // {0x00, 0x00, 0x80, 0x3F}.
                byte[] returnBytes = new byte[4];

                returnBytes[0] = System.Convert.ToByte(returnRegisters[1] & 0x00FF);
                returnBytes[1] = System.Convert.ToByte(returnRegisters[1] >> 8);
                returnBytes[2] = System.Convert.ToByte(returnRegisters[0] & 0x00FF);
                returnBytes[3] = System.Convert.ToByte(returnRegisters[0] >> 8);
                // BitConverter follows host byte order, so this layout yields the intended value
                // on a little-endian host.
                returnValue = System.BitConverter.ToSingle(returnBytes, 0);
            }

            return returnStatus;
        }

        public bool WriteSingleFloat(byte UnitAddress, ushort StartingAddress, float ValueToWrite,bool PMAFloat = true)
        {
            bool returnStatus = true;

            ushort WireAddress;
            if (PMAFloat)
                WireAddress = System.Convert.ToUInt16(StartingAddress*2 + 0x8000);
            else
                WireAddress = StartingAddress;

            // Mirrors ReadSingleFloat: bytes 2 and 3 form register 0 (high word) and bytes 0 and 1
            // form register 1, so 1.0f is sent as {0x3F80, 0x0000} on a little-endian host.
            byte[] bytesToWrite = System.BitConverter.GetBytes(ValueToWrite);

            ushort[] registersToWrite = new ushort[2];
            registersToWrite[1] = System.Convert.ToUInt16(bytesToWrite[1] <<8);
            registersToWrite[1] = System.Convert.ToUInt16(registersToWrite[1] + bytesToWrite[0]);
            registersToWrite[0] = System.Convert.ToUInt16(bytesToWrite[3] <<8);
            registersToWrite[0] = System.Convert.ToUInt16(registersToWrite[0] + bytesToWrite[2]);

            // Writes are attempted once, with no retry loop.
            Errors returnError = master.WriteMultipleRegisters(UnitAddress, WireAddress, registersToWrite);
            if (returnError != Errors.NONE)
            {
                returnStatus = false;
            }

            return returnStatus;
        }

        public bool ReadSingleShortSigned(byte UnitAddress, ushort StartingAddress,  ref short returnValue)
        {
            bool returnStatus = true;

            ushort[] returnRegisters=master.ReadHoldingRegisters(UnitAddress, StartingAddress,1);
            int tries = 0;
            while (returnRegisters == null && tries++ < retries)
            {
                Console.Write("retry...");
                returnRegisters = master.ReadHoldingRegisters(UnitAddress, StartingAddress, 1);
            }
            if (returnRegisters == null)
            {
                returnStatus = false;

                returnValue = 0;
            }
            else
            {
                // unchecked reinterprets the 16 bits instead of throwing, e.g. 0xFFFF becomes -1.
                returnValue = unchecked((short)returnRegisters[0]);
            }
            return returnStatus;
        }

        /// <summary>
        /// Requests two registers but keeps only the second one, reinterpreted as a signed 16-bit
        /// value.
        /// </summary>
        public bool ReadSingleLongSigned(byte UnitAddress, ushort StartingAddress, ref short returnValue)
        {
            bool returnStatus = true;

            ushort[] returnRegisters = master.ReadHoldingRegisters(UnitAddress, StartingAddress, 2);
            int tries = 0;
            while (returnRegisters == null && tries++ < retries)
            {
                Console.Write("retry...");
                returnRegisters = master.ReadHoldingRegisters(UnitAddress, StartingAddress, 2);
            }
            if (returnRegisters == null)
            {
                returnStatus = false;

                returnValue = 0;
            }
            else
            {
                returnValue = unchecked((short)returnRegisters[1]);
            }
            return returnStatus;
        }

        public bool WriteSingleShortSigned(byte UnitAddress, ushort StartingAddress, short ValueToWrite)
        {
            bool returnStatus = true;

            // The inverse reinterpretation: -1 is sent as 0xFFFF.
            Errors returnError = master.WriteSingleRegister(UnitAddress, StartingAddress, unchecked((ushort)ValueToWrite));
            if (returnError != Errors.NONE)
            {
                returnStatus = false;
            }

            return returnStatus;
        }


        /// <summary>
        /// Delegates to ReadMultipleShortUnsigned with length 1; on failure returnValue keeps
        /// whatever the caller passed in.
        /// </summary>
        public bool ReadSingleShortUnsigned(byte UnitAddress, ushort StartingAddress, ref ushort returnValue)
        {
            ushort[] returnValues = new ushort[1];
            bool returnStatus = ReadMultipleShortUnsigned(UnitAddress,StartingAddress, ref returnValues, 1);

            if (returnStatus)
                returnValue = returnValues[0];
            
            return returnStatus;
        }

        /// <summary>
        /// Reads len consecutive registers and replaces the caller's array with the one the library
        /// returns; once retries run out, returnValue is set to null, so callers must check the
        /// return value before indexing.
        /// </summary>
        public bool ReadMultipleShortUnsigned(byte UnitAddress, ushort StartingAddress, ref ushort[] returnValue, ushort len)
        {
            bool returnStatus = true;

            ushort[] returnRegisters=master.ReadHoldingRegisters(UnitAddress, StartingAddress, len);
            int tries = 0;
            while (returnRegisters == null && tries++ < retries)
            {
                Console.Write("retry...");
                returnRegisters = master.ReadHoldingRegisters(UnitAddress, StartingAddress, len);
            }
            if (returnRegisters == null)
            {
                returnStatus = false;

                returnValue = returnRegisters;
            }
            else
            {
                returnValue = returnRegisters;
            }
            return returnStatus;
        }

        public bool WriteSingleShortUnsigned(byte UnitAddress, ushort StartingAddress, UInt16 ValueToWrite)
        {
            bool returnStatus = true;

            Errors returnError = master.WriteSingleRegister(UnitAddress, StartingAddress, ValueToWrite);
            if (returnError != Errors.NONE)
            {
                returnStatus = false;
            }

            return returnStatus;
        }

        /// <summary>
        /// Writes the whole array in one request starting at StartingAddress, and prints the
        /// library's error name when it fails.
        /// </summary>
        public bool WriteMultipleShortUnsigned(byte UnitAddress, ushort StartingAddress, ushort[] BytesToWrite)
        {
            bool returnStatus = true;

            Errors returnError = master.WriteMultipleRegisters(UnitAddress, StartingAddress, BytesToWrite);
            if (returnError != Errors.NONE)
            {
                Console.WriteLine(returnError.ToString());
                returnStatus = false;
            }

            return returnStatus;
        }

        /// <summary>
        /// Sends a diagnostic query and succeeds only when the first word of the echo equals
        /// ValueToWrite; null replies are retried, but a mismatched echo fails at once.
        /// </summary>
        public bool WriteLoopBack(byte UnitAddress, ushort DiagnosticAddress, ushort ValueToWrite)
        {
            bool returnStatus=false;
            ushort[] response = master.DiagnosticQuery(UnitAddress, DiagnosticAddress, ValueToWrite);
            int tries=0;
            while(response==null && tries++<retries)
            {
                Console.Write("retry...");
                response = master.DiagnosticQuery(UnitAddress, DiagnosticAddress, ValueToWrite);
            }
            if (response != null && response.Length > 0 && response[0]== ValueToWrite)
            {
                returnStatus=true;
            }

            return returnStatus;

        }


        #endregion
        /// <summary>
        /// Reports master.Error, which reflects whichever library call ran last, so it should be
        /// called right after the operation being checked; the error value is also put in
        /// UserObject on failure.
        /// </summary>
        public void GetStatus(ushort StartingAddress, ref Result.Result result)
        {
            result.ExtraDetails = "Modbus";
            result.ErrorMessage = "ModbusAddress : " + StartingAddress.ToString() + " - " + master.Error.ToString();
            if (master.Error == Errors.NONE)
                result.Success = true;
            else
            {
                result.Success = false;
                result.UserObject = master.Error;
            }
                
        }

    }
}
