using System;

using System.Collections.Generic;
using System.Linq;
using ModbusHelper;
using System.ComponentModel;

namespace UploadData
{
    public class UploadObject
    {
        private static readonly int MAX_DATA_SIZE = 255;
        private static readonly int MB_HEADER_SIZE = 7;   //!<  broadcastaddress + funccode + startaddr + quantregs + bytecnt 
        private static readonly int PACKET_HEADER = 4;     //!<  totalpackete + packetno + datasize + dataid
        private static readonly int CRC_SIZE = 2;          //!<  modbus crc16
        /// <summary>
        /// 255 - 7 - 4 - 2 = 242 bytes of file data per packet; header plus data is then even, and
        /// only a short last packet can need a pad byte.
        /// </summary>
        private static readonly int AVAILABLE_DATA_SIZE = MAX_DATA_SIZE-MB_HEADER_SIZE-PACKET_HEADER-CRC_SIZE;    //  use extra byte to pad odd number of bytes

        private const int IDX_PACKET_NUMBER = 1;
        private const int IDX_PACKET_SIZE = 2;

        private const ushort LANG_STATUS_ADDRESS = 0xFFE1;	/* indicates current transfer status of hyperion to module; 0 = no error,
                                                                   non zero = error */

        private const int NO_OF_RETRIES = 2;                // number of tries for packet

        public UploadObject()
        {
        }

        // ComPort = connection string (eg "COM4")
        // ComSettings = baud, data bits etc
        // unit address = modbus unit address of module (0)
        // data = actual data to send
        // DataId = 0 for languages
        public void DoUpload(string ComPort, SerialSettings ComSettings, byte unitAddress, byte[] Data, int DataID, BackgroundWorker bgw, ushort ModbusAddress)
        {
            ModbusAccessor mb = new ModbusAccessor();
            byte[] aData;
            int dataIndex = 0;

            // 250 is passed as the third argument of Connect; on failure nothing has been sent and
            // the method returns early.
            if (!mb.Connect(ComPort, ComSettings, 250))  // open COM port
            {
                bgw.ReportProgress(0, new StatusInfo(string.Format("Could not open Comm Port. Please check the correct port has been selected and that it is not in use by another application." ,Environment.NewLine), StatusInfo.eAction.eNone));
                return;
            }

            bgw.ReportProgress(0, new StatusInfo(string.Format("Com Port successfully opened{0}", Environment.NewLine), StatusInfo.eAction.eNone));

            int dataLength = Data.Length;
            // Ceiling rounds a partial last chunk up to a whole packet, e.g. 600 bytes at 242 per
            // packet gives 3. The count is cast to a byte, so it wraps past 255 packets.
            int totalPackets = (int)Math.Ceiling((decimal)dataLength / AVAILABLE_DATA_SIZE);

            List<byte> packetHeader = new List<byte>();
            packetHeader.Add((byte)totalPackets);               // packet count
            packetHeader.Add((byte)0);                          // packet number (first in sequence)
            packetHeader.Add((byte)AVAILABLE_DATA_SIZE);        // packet size
            packetHeader.Add((byte)DataID);                  // dataID
                
            bgw.ReportProgress(0, new StatusInfo(string.Format(("Sending Language File:"), Environment.NewLine), StatusInfo.eAction.eNone));               // start data transfer

            while (dataLength > 0)   // keep sending packets until all uploaded
            {
                List<ushort> writeData = new List<ushort>();
                int sizeToWrite = (dataLength > AVAILABLE_DATA_SIZE) ? AVAILABLE_DATA_SIZE : dataLength;

                aData = Data.Skip(dataIndex).Take(sizeToWrite).ToArray();

                dataIndex +=sizeToWrite;

                aData = Combine(packetHeader.ToArray(), aData);
                // Registers are 16 bits, so an odd byte count gets one zero byte appended; e.g. 4
                // header + 100 data = 104 stays, 4 + 101 = 105 becomes 106.
                if (aData.Length % 2 == 1)
                    aData = Combine(aData, (new byte[1] ));  // pad to add length to odd number of bytes so we get complete pairs of bytes to make 16 bit registers

                // Overwrites the size slot set once from AVAILABLE_DATA_SIZE, so a short last
                // packet reports its real byte count, not the pad.
                aData[IDX_PACKET_SIZE] = (byte)sizeToWrite;

                Console.WriteLine("Serial Sending: " + BitConverter.ToString(aData));

                // Each register takes the first byte of a pair as its high byte (big-endian),
                // matching Modbus register order.
                for (int i = 0; i < aData.Length; i += 2)    // assemble 16 bit registers array from byte array
                    writeData.Add(BitConverter.ToUInt16(new byte[2] { aData[i + 1], aData[i] }, 0));

                int count          = 0;
                bool isCommSuccess = false;
                bool writeFailed;
                do  // number of retries for packet
                {
                    writeFailed = ! mb.WriteMultipleShortUnsigned(unitAddress, ModbusAddress, writeData.ToArray());  // write packet
                    ushort status = 0;
                    // The status read result is not checked; status keeps 0 if the read leaves it
                    // untouched.
                    mb.ReadSingleShortUnsigned(unitAddress, LANG_STATUS_ADDRESS, ref status);               // read module status

                    // Only a successful write with zero module status counts; a nonzero status
                    // goes straight to the abort branch without any retry.
                    if (!writeFailed && status == 0) // modbus write is successful and HMG status is no error - success
                    {
                        isCommSuccess = true;
                        bgw.ReportProgress(0, new StatusInfo(string.Format("."), StatusInfo.eAction.eNone));
                    }
                    else if (writeFailed && status == 0 && count < NO_OF_RETRIES) // modbus write fail but HMG status is no error
                    {
                        bgw.ReportProgress(0, new StatusInfo(string.Format("{0} Error - Attempt {1}. Retrying.", Environment.NewLine, count + 1), StatusInfo.eAction.eNone));
                    }
                    else // retry parameter
                    {
                        bgw.ReportProgress(0, new StatusInfo(string.Format("{0} Error - Cannot Continue. Please check Comm Port settings are correct", Environment.NewLine), StatusInfo.eAction.eMaxVal));
                        mb.Disconnect();
                        return;
                    }
                    bgw.ReportProgress(0, new StatusInfo(null, StatusInfo.eAction.eRefresh));
                } while (count++ < NO_OF_RETRIES && !isCommSuccess);

                // After the loop count exceeds NO_OF_RETRIES only when every attempt ran out
                // without success.
                if (count > NO_OF_RETRIES && !isCommSuccess)
                {
                    bgw.ReportProgress(0, new StatusInfo(string.Format("{0} Error - Cannot Continue.", Environment.NewLine), StatusInfo.eAction.eMaxVal));
                    mb.Disconnect();
                    return;
                }

                // Progress value 1 marks one packet done, not a percentage.
                bgw.ReportProgress(1, new StatusInfo(null, StatusInfo.eAction.eNone));                 // increase progress bar
                // The packet number is a byte and wraps past 255, the same as the packet count.
                packetHeader[IDX_PACKET_NUMBER]++;                                                     // next packet
                
                bgw.ReportProgress(0, new StatusInfo(null, StatusInfo.eAction.eInvalidate));
                dataLength -= sizeToWrite;
            }

            bgw.ReportProgress(0, new StatusInfo(string.Format("{0}Sending Successful", Environment.NewLine), StatusInfo.eAction.eNone));                // prompt user with success msg
            mb.Disconnect();
        }

        private  byte[] Combine(byte[] a, byte[] b)
        {
            byte[] c = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, c, 0, a.Length);
            Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
            return c;
        }
    }
}
