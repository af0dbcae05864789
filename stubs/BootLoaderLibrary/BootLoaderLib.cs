// STAND-IN: replaces the native STM8 bootloader library (and the bootloader of the unit at the far
// end of the line, a device) that the flash programmer was built against. Only the members that
// ProgrammingHelper, EraseSelect and the flash programmer's forms call are here.
// OpenComm succeeds only for the number of the port a Modbus.ModbusStandIn controller is attached
// to (COM1 gives 1). WriteProgram really reads the S19 file, checks the checksum of every record,
// erases the selected (or all) sectors of an in-memory STM8 128K flash image, writes the data
// there and verifies it, taking about the time the serial transfer would take; GetOperatingStatus
// reports its progress. A bad file gives false.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace West.ZenneTia.BootLoaderLibrary
{
    public struct MemoryMap
    {
        public string name;
        public uint dwStartAddress;
        public uint dwSectorSize;
        public uint dwSectorIndex;
    }

    public static class BootLoaderLib
    {
        // Operation codes as ProgrammingHelper names them.
        private const uint OPERATION_ERASE = 3;
        private const uint OPERATION_DNLOAD = 4;
        private const uint OPERATION_VERIFY = 5;

        private const uint FLASH_START = 0x8000;
        private const uint FLASH_SIZE = 128 * 1024;
        private const uint SECTOR_SIZE = 1024;
        private const int BLOCK_SIZE = 128;

        private static readonly object statusLock = new object();
        private static uint percent, sizeCopied, totalSize, operation;
        private static int baudRate;
        private static bool open;

        /// <summary>The unit's flash, FLASH_START onwards; erased bytes read 0x00 as on the STM8.</summary>
        public static readonly byte[] FlashImage = new byte[FLASH_SIZE];

        /// <summary>The sectors of the STM8 128K flash, the only target known.</summary>
        public static readonly MemoryMap[] MemoryMapList = BuildMemoryMap();
        /// <summary>Set by EraseSelect; true erases every sector before the write.</summary>
        public static bool EraseAllPages = true;
        public static byte[] SelectedSectorList;
        public static uint SelectedSectorCount;
        public static bool IsWriteCommand;

        /// <summary>
        /// Opens the bootloader link on COM{portNo}. Only the STM8 128K target is known, and only a
        /// port with a stand-in unit answers.
        /// </summary>
        public static bool OpenComm(ushort portNo, int baud, int dataBits, int parity, float stopBits, int timeout, string targetDevice, int echo)
        {
            open = targetDevice == "STM8_128K" && Modbus.ModbusStandIn.Find("COM" + portNo) != null;
            if (!open) return false;
            baudRate = baud;
            return true;
        }

        private static MemoryMap[] BuildMemoryMap()
        {
            MemoryMap[] map = new MemoryMap[FLASH_SIZE / SECTOR_SIZE];
            for (uint i = 0; i < map.Length; i++)
            {
                map[i].name = "Sector " + i;
                map[i].dwStartAddress = FLASH_START + i * SECTOR_SIZE;
                map[i].dwSectorSize = SECTOR_SIZE;
                map[i].dwSectorIndex = i;
            }
            return map;
        }

        public static void CloseComm()
        {
            open = false;
        }

        public static void GetOperatingStatus(ref uint perWork, ref uint sizeFileCopy, ref uint totalFileSize, ref uint curOperation)
        {
            lock (statusLock)
            {
                perWork = percent;
                sizeFileCopy = sizeCopied;
                totalFileSize = totalSize;
                curOperation = operation;
            }
        }

        /// <summary>
        /// options[0]: erase before writing; options[3]: verify after writing.
        /// </summary>
        public static bool WriteProgram(string path, bool[] options)
        {
            SetStatus(0, 0, 0, OPERATION_ERASE);
            if (!open) return false;

            List<KeyValuePair<uint, byte[]>> records = ReadS19(path);
            if (records == null) return false;
            uint total = 0;
            foreach (KeyValuePair<uint, byte[]> record in records) total += (uint)record.Value.Length;

            if (options[0])
            {
                if (EraseAllPages)
                    Array.Clear(FlashImage, 0, FlashImage.Length);
                else
                    for (int i = 0; i < SelectedSectorCount; i++)
                        Array.Clear(FlashImage, (int)(SelectedSectorList[i] * SECTOR_SIZE), (int)SECTOR_SIZE);
            }

            // Written in blocks of 128 bytes, each taking its transfer time on the line plus the
            // programming time of a block.
            uint written = 0;
            int sinceWait = 0;
            SetStatus(0, 0, total, OPERATION_DNLOAD);
            foreach (KeyValuePair<uint, byte[]> record in records)
            {
                Array.Copy(record.Value, 0, FlashImage, record.Key - FLASH_START, record.Value.Length);
                written += (uint)record.Value.Length;
                sinceWait += record.Value.Length;
                if (sinceWait >= BLOCK_SIZE || written == total)
                {
                    Thread.Sleep(sinceWait * 10 * 1000 / baudRate + 6);
                    sinceWait = 0;
                }
                SetStatus(written * 100 / total, written, total, OPERATION_DNLOAD);
            }

            if (options[3])
            {
                SetStatus(100, written, total, OPERATION_VERIFY);
                foreach (KeyValuePair<uint, byte[]> record in records)
                    for (int i = 0; i < record.Value.Length; i++)
                        if (FlashImage[record.Key - FLASH_START + i] != record.Value[i]) return false;
            }
            return true;
        }

        private static void SetStatus(uint perWork, uint copied, uint total, uint curOperation)
        {
            lock (statusLock)
            {
                percent = perWork;
                sizeCopied = copied;
                totalSize = total;
                operation = curOperation;
            }
        }

        /// <summary>
        /// The data records (S1, S2, S3) of the file as address and bytes; null when the file is
        /// missing, a line is not an S record, a checksum is wrong or data lies outside the flash.
        /// </summary>
        private static List<KeyValuePair<uint, byte[]>> ReadS19(string path)
        {
            List<KeyValuePair<uint, byte[]>> records = new List<KeyValuePair<uint, byte[]>>();
            try
            {
                foreach (string rawLine in File.ReadAllLines(path))
                {
                    string line = rawLine.Trim();
                    if (line.Length == 0) continue;
                    if (line.Length < 10 || line[0] != 'S' || line.Length % 2 != 0) return null;

                    byte[] bytes = new byte[(line.Length - 2) / 2];
                    for (int i = 0; i < bytes.Length; i++)
                        bytes[i] = Byte.Parse(line.Substring(2 + 2 * i, 2), NumberStyles.AllowHexSpecifier);
                    if (bytes[0] != bytes.Length - 1) return null;
                    byte sum = 0;
                    for (int i = 0; i < bytes.Length - 1; i++) sum += bytes[i];
                    if ((byte)(0xFF - sum) != bytes[bytes.Length - 1]) return null;

                    int addressSize;
                    switch (line[1])
                    {
                        case '1': addressSize = 2; break;
                        case '2': addressSize = 3; break;
                        case '3': addressSize = 4; break;
                        case '0': case '5': case '7': case '8': case '9': continue;
                        default: return null;
                    }
                    uint address = 0;
                    for (int i = 1; i <= addressSize; i++) address = (address << 8) | bytes[i];
                    byte[] data = new byte[bytes.Length - 2 - addressSize];
                    Array.Copy(bytes, 1 + addressSize, data, 0, data.Length);
                    if (address < FLASH_START || address + data.Length > FLASH_START + FLASH_SIZE) return null;
                    records.Add(new KeyValuePair<uint, byte[]>(address, data));
                }
            }
            catch (Exception)
            {
                return null;
            }
            return records.Count > 0 ? records : null;
        }
    }
}
