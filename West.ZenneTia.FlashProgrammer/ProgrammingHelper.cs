/*
 * Drives flash programming of a device over a serial port in two stages. First, Modbus exchanges
 * through ModbusAccessor test the link, match the device ID against the S19 file's header and send
 * the writes after which FirmwareConnect reports IN_BOOTLOADER. Then BootLoaderLib opens its own
 * link and writes the file. FirmwareConnect chains loopbackTest, CheckCompatibility and
 * ConnectToFirmware, and each of these opens and closes its own Modbus connection.
 * BootloaderConnect must run before BootloaderConnect_Retries, because it stores the port number
 * the retries reuse. After startWriteProgram, callers refresh with UpdateStatusInformation before
 * reading getProgress.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Globalization;

using ModbusHelper;
using West.ZenneTia.BootLoaderLibrary;

namespace West.ZenneTia.FlashProgrammer
{
    public class ProgrammingHelper
    {
        #region S19 File Stream Constants

        /// <summary>
        /// Shared by every instance: six flags passed to BootLoaderLib.WriteProgram, filled by
        /// startWriteProgram and reused unchanged by the private WriteProgram.
        /// </summary>
        private static readonly bool[] _arrWrtOptions = new bool[6];

        private const uint OPERATION_RETURN = 1;
        private const uint OPERATION_ERASE = 3;
        private const uint OPERATION_DNLOAD = 4;
        private const uint OPERATION_VERIFY = 5;
        private const uint OPERATION_ABORT = 6;

        private const uint _BootloaderRetry = 4;
        private const uint _BootLoaderTimeout = 500;
        /// <summary>
        /// A header line is "S0050000" followed by four ID hex digits and two checksum hex digits,
        /// which is 14 characters.
        /// </summary>
        private const int S19WEST_HEADER_SIZE = 14;
        /// <summary>
        /// Static, so it holds the last file given to startWriteProgram on any instance.
        /// </summary>
        private static string _strS19FilePath;

        #endregion

        #region Enums
        enum eOPERATION_MODE
        {
            WRITE_PROGRAM,
            ERASE_ALL,
            ERASE_SELECTED
        }
        public enum eFIRMWARE_CONNECT
        { 
            NONE,
            FAILED_LOOPBACK,
            FAILED_TO_CORRUPT_CRC,
            COMPATIBILITY_FAILED,
            IN_BOOTLOADER
        }
        #endregion

        #region Private Members
        private SerialSettings _serialSettings = new SerialSettings();
        /// <summary>
        /// Set only by BootloaderConnect; it stays 0 until then, and BootloaderConnect_Retries
        /// opens with whatever it holds.
        /// </summary>
        private ushort _intPortNo;
        /// <summary>
        /// These four fields are filled only by UpdateStatusInformation through
        /// BootLoaderLib.GetOperatingStatus.
        /// </summary>
        private uint _intPerWork;
        private uint _intSizeFileCopy;
        private uint _intTotalFileSize;
        private uint _intCurOperation;        
        string _comPort;
        int _address;
        #endregion

        #region Constructor

        public ProgrammingHelper()
        {
            _comPort = "COM1";
            _address = 1;
            _serialSettings.BaudRate = 19200;
            _serialSettings.DataBits = 8;
            _serialSettings.Parity = Parity.None;
        }

        [CLSCompliant(false)]
       public ProgrammingHelper(string comPort, int address, SerialSettings serialSettings)
        {
            _comPort = comPort;
            _address = address;

            // Each field is copied into this helper's own settings object, so the caller's object
            // is never held.
            _serialSettings.BaudRate = serialSettings.BaudRate;
            _serialSettings.DataBits = serialSettings.DataBits;
            _serialSettings.Parity = serialSettings.Parity;
            _serialSettings.StopBits = serialSettings.StopBits;
            _serialSettings.Handshake = serialSettings.Handshake;
            _serialSettings.ConnectionType = serialSettings.ConnectionType;
        }
        
        #endregion

        #region Public Member Methods

        /// <summary>
        /// Addresses unit 1 whatever _address is, and returns only the second write's result;
        /// exceptions from the accessor reach the caller after the port is released.
        /// </summary>
        public bool identifyConnectionMethod()
        {
            ModbusAccessor objModbus = new ModbusAccessor();
            bool bRetVal;
            objModbus.Connect(_comPort, _serialSettings, 250);
            try
            {
                objModbus.WriteSingleShortUnsigned(1, 65000, 0xCAFE);
                bRetVal = objModbus.WriteSingleShortSigned(1, 65500, 0x0000);
            }
            finally
            {
                objModbus.Disconnect();
            }
            return bRetVal;
        }

        public bool BootloaderConnect()
        {
            // Strips the prefix, so "COM3" gives 3; a non-numeric remainder makes Convert throw,
            // and nothing here catches it.
            _intPortNo = Convert.ToUInt16(_comPort.Replace("COM", ""));
            // The bootloader link uses its own fixed 115200-baud parameters, not _serialSettings;
            // on failure the comm is closed before returning false.
            bool _isConnSuccessful = BootLoaderLib.OpenComm(_intPortNo, 115200, 8, 2,
                1f, 10000,
                "STM8_128K",
                0);
            if (false == _isConnSuccessful)
            {
                BootLoaderLib.CloseComm();
            }

            return _isConnSuccessful;
        }

        public bool FirmwareConnect(string filename, ref eFIRMWARE_CONNECT msg)
        {
           
            bool _isConnSuccessful = false;
            eFIRMWARE_CONNECT err_msg = eFIRMWARE_CONNECT.NONE;
            // Each stage runs only if the one before succeeded, so msg names the first failing
            // stage, or IN_BOOTLOADER when all three pass.
            if (loopbackTest() == true)
            {
                if (CheckCompatibility(filename) == true)
                {
                    if (ConnectToFirmware() == true)
                    {
                        err_msg = eFIRMWARE_CONNECT.IN_BOOTLOADER;
                        _isConnSuccessful = true;
                    }
                    else
                    {
                        err_msg = eFIRMWARE_CONNECT.FAILED_TO_CORRUPT_CRC;
                    }
                }
                else
                {
                    err_msg = eFIRMWARE_CONNECT.COMPATIBILITY_FAILED;
                }
            }
            else
            {
                err_msg = eFIRMWARE_CONNECT.FAILED_LOOPBACK;
            }
            msg = err_msg;
            return _isConnSuccessful;
        }


        public bool BootloaderConnect_Retries()
        {
            bool _isConnSuccessful = false;
            // Makes up to four attempts with a 100 ms pause before each, so a full failure costs
            // at least 400 ms plus the OpenComm calls.
            for (int i = 0; i < _BootloaderRetry; i++)
            {
                Thread.Sleep(100);
                _isConnSuccessful = BootLoaderLib.OpenComm(_intPortNo, 115200, 8, 2,
                1f, 10000,
                "STM8_128K",
                0);
                if (_isConnSuccessful == true)
                {
                    break;
                }
            }
            return _isConnSuccessful;
        }

        public void Bootloader_Exit()
        {
            BootLoaderLib.CloseComm();
        }

        public bool loopbackTest()
        {
            ModbusAccessor objModbus = null;

            bool bReturnStatus = false;

            try
            {
                objModbus = new ModbusAccessor();

                if (objModbus != null)
                {
                    // Any failure returns false, whether Connect or WriteLoopBack fails or either
                    // throws.
                    if (objModbus.Connect(_comPort, _serialSettings, 1000))
                    {
                        if (objModbus.WriteLoopBack((byte)_address, 0, 0))
                        {
                            bReturnStatus = true;
                        }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                if (objModbus != null)
                {
                    objModbus.Disconnect();
                }
            }

            return bReturnStatus;
        }

        public bool CheckCompatibility(string filename)
        {
            ModbusAccessor objModbus = null;
            bool _isCompatible = false;

            try
            {
                // The whole file is read but only the first line is checked; an empty file throws
                // on lines[0], which the catch turns into false.
                string[] lines = File.ReadAllLines(filename);
                string strLine = lines[0];
                // The line must start with the S-record S0 prefix of count 05 and address 0000 and
                // be exactly 14 characters, leaving six hex digits from index 8.
                if(strLine.IndexOf("S0050000", 0)==0 && strLine.Length == S19WEST_HEADER_SIZE)
                {
                    int i;
                    byte byChkSum;
                    byte[] arrIDAndChkSum = new byte[3];
                    string strData = strLine.Substring(8, 6);
                    
                    for (i = 0; i <= 2; i++)
                    {
                        arrIDAndChkSum[i] = Byte.Parse(strData.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier);
                    }
                    
                    // Worked example: for an ID of 0x1234, 0x12 + 0x34 + 0x05 = 0x4B and 0xFF −
                    // 0x4B = 0xB4, so the line "S00500001234B4" passes.
                    byChkSum = (byte)(arrIDAndChkSum[0] + arrIDAndChkSum[1] + 0x05);    //Byte count +0x05
                    byChkSum = (byte)(0xFF - byChkSum);                   // Calculate Checksum
                    if (byChkSum == arrIDAndChkSum[2])                          // Check only if user data is relevant and not a dummy value.
                    {
                        // The first byte is the high byte, so 0x12 and 0x34 give 0x1234.
                        ushort ushtIDCore = (ushort)((arrIDAndChkSum[0] << 8) + arrIDAndChkSum[1]);
                       
                        objModbus = new ModbusAccessor();

                        if (objModbus != null)
                        {
                            if (objModbus.Connect(_comPort, _serialSettings, 1000) == true)
                            {
                                ushort firstDevId = 0, secondDevId = 0;
                                if (objModbus.ReadSingleShortUnsigned((byte)_address, 0xFF2F, ref firstDevId) == true)
                                {
                                    // Register 0xFF2F is read twice, 500 ms apart; the device
                                    // counts as compatible only if both reads agree and match the
                                    // file's ID.
                                    System.Threading.Thread.Sleep(500);
                                    if (objModbus.ReadSingleShortUnsigned((byte)_address, 0xFF2F, ref secondDevId) == true)
                                    {
                                        if ((firstDevId == secondDevId) && (ushtIDCore == firstDevId))
                                        {
                                            _isCompatible = true;
                                        }
                                    }
                                }
                            }
                        }
                    }    
                }
                
            }
            catch (Exception) { }
            finally
            {
                // The accessor exists only once the header checksum passed, so the 2 s of delay
                // around Disconnect happens only in that case.
                if (objModbus != null)
                {
                    Thread.Sleep(1000);
                    objModbus.Disconnect();
                    Thread.Sleep(1000);
                }
            }

            return _isCompatible;
        }

        #endregion

        #region Private Methods

        private bool ConnectToFirmware()
        {
            bool _isConnSuccessful = false;
            ModbusAccessor objModbus = null;

            try
            {
                objModbus = new ModbusAccessor();

                if (objModbus == null)
                {
                    return false;
                }
                
                if (objModbus != null)
                {
                    if (objModbus.Connect(_comPort, _serialSettings, 1000) == true)
                    {                        
                        // Writes 0xCAFE to register 65000 and then 0x0000 to register 65500 at the
                        // configured address; the second write is sent only if the first succeeds.
                        if (objModbus.WriteSingleShortUnsigned((byte)_address, 65000, 0xCAFE) == true)
                        {
                            if (objModbus.WriteSingleShortUnsigned((byte)_address, 65500, 0x0000) == true)
                            {
                                // With the two 1 s sleeps around Disconnect, a successful call
                                // spends about 3 s sleeping.
                                System.Threading.Thread.Sleep(1000); //Mandatory 
                                _isConnSuccessful = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                _isConnSuccessful = false;
            }
            finally
            {
                if (objModbus != null)
                {
                    Thread.Sleep(1000);
                    objModbus.Disconnect();
                    Thread.Sleep(1000);
                }
            }

            return _isConnSuccessful;
        }

        #endregion

        #region Public Methods

        public bool startWriteProgram(string filename)
        {
            // Sets the library's write flag, sets options 0 and 3 and clears the rest, stores the
            // path in the shared static, and returns WriteProgram's result directly.
            BootLoaderLib.IsWriteCommand = true;
            _arrWrtOptions[0] = true;
            _arrWrtOptions[1] = false;
            _arrWrtOptions[2] = false;
            _arrWrtOptions[3] = true;
            _arrWrtOptions[4] = false;
            _arrWrtOptions[5] = false;

            _strS19FilePath = filename;
            return BootLoaderLib.WriteProgram(_strS19FilePath, _arrWrtOptions);
        }

        public void UpdateStatusInformation()
        {
            // Refreshes progress, copied size, total size and current operation from the
            // bootloader library in one call.
            BootLoaderLib.GetOperatingStatus(ref _intPerWork, ref _intSizeFileCopy, ref _intTotalFileSize, ref _intCurOperation);
        }

        [CLSCompliant(false)]
        public uint getProgress()
        {
            // Returns the value from the last UpdateStatusInformation, or 0 if it has never run.
            return (this._intPerWork);
        }
        #endregion

        #region Private Member Methods
        private void WriteProgram()
        {
            // Reuses the static path and options from the last startWriteProgram on any instance,
            // and discards the result.
            BootLoaderLib.WriteProgram(_strS19FilePath, _arrWrtOptions);
        }
        #endregion
    }
}
