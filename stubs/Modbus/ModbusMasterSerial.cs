// STAND-IN: replaces the outside Modbus master library that ModbusHelper and ModbusManager were
// built against (it is not served by any package registry). Only the members they call are here.
// It speaks real Modbus RTU: frames carry a CRC-16 that is built and checked, exception replies and
// timeouts become Error. The line is a System.IO.Ports.SerialPort, unless a ModbusStandIn
// controller is attached to the port name (see ModbusStandIn.cs).
using System;
using System.IO.Ports;

namespace Modbus
{
    public enum ModbusSerialType { RTU }

    public enum Errors
    {
        NONE = 0,
        Timeout,
        CRC,
        WrongResponse,
        NotConnected,
        IllegalFunction,
        IllegalDataAddress,
        IllegalDataValue,
        SlaveDeviceFailure
    }

    public class ModbusMasterSerial
    {
        private readonly string portName;
        private readonly SerialPort port;
        private ModbusStandIn standIn;

        /// <summary>Milliseconds to wait for a reply.</summary>
        public int RxTimeout { get; set; }
        public Errors Error { get; private set; }
        public bool Connected { get; private set; }

        public ModbusMasterSerial(ModbusSerialType type, string port, int baudrate, int dataBits, Parity parity, StopBits stopBits, Handshake handshake)
        {
            portName = port;
            this.port = new SerialPort(port, baudrate, parity, dataBits, stopBits) { Handshake = handshake };
            RxTimeout = 1000;
        }

        /// <summary>Opens the line; throws when the port cannot be opened.</summary>
        public void Connect()
        {
            standIn = ModbusStandIn.Find(portName);
            if (standIn == null)
            {
                port.ReadTimeout = RxTimeout;
                port.Open();
            }
            Connected = true;
            Error = Errors.NONE;
        }

        public void Disconnect()
        {
            if (port.IsOpen) port.Close();
            standIn = null;
            Connected = false;
        }

        /// <summary>Function 3. Returns null on any failure, with Error saying why.</summary>
        public ushort[] ReadHoldingRegisters(byte unit, ushort start, ushort count)
        {
            byte[] reply = Transact(unit, 3, new byte[] { Hi(start), Lo(start), Hi(count), Lo(count) }, 3 + 2 * count);
            if (reply == null) return null;
            if (reply[2] != 2 * count)
            {
                Error = Errors.WrongResponse;
                return null;
            }
            ushort[] registers = new ushort[count];
            for (int i = 0; i < count; i++)
                registers[i] = (ushort)((reply[3 + 2 * i] << 8) | reply[4 + 2 * i]);
            return registers;
        }

        /// <summary>Function 6.</summary>
        public Errors WriteSingleRegister(byte unit, ushort address, ushort value)
        {
            Transact(unit, 6, new byte[] { Hi(address), Lo(address), Hi(value), Lo(value) }, 6);
            return Error;
        }

        /// <summary>Function 16.</summary>
        public Errors WriteMultipleRegisters(byte unit, ushort start, ushort[] values)
        {
            byte[] data = new byte[5 + 2 * values.Length];
            data[0] = Hi(start); data[1] = Lo(start);
            data[2] = Hi((ushort)values.Length); data[3] = Lo((ushort)values.Length);
            data[4] = (byte)(2 * values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                data[5 + 2 * i] = Hi(values[i]);
                data[6 + 2 * i] = Lo(values[i]);
            }
            Transact(unit, 16, data, 6);
            return Error;
        }

        /// <summary>Function 8: returns the data word the unit echoes, or null.</summary>
        public ushort[] DiagnosticQuery(byte unit, ushort subFunction, ushort data)
        {
            byte[] reply = Transact(unit, 8, new byte[] { Hi(subFunction), Lo(subFunction), Hi(data), Lo(data) }, 6);
            if (reply == null) return null;
            return new ushort[] { (ushort)((reply[4] << 8) | reply[5]) };
        }

        /// <summary>
        /// Sends one request frame and returns the checked reply (CRC included), or null.
        /// replyLength is the length of a normal reply without its CRC.
        /// </summary>
        private byte[] Transact(byte unit, byte function, byte[] data, int replyLength)
        {
            if (!Connected)
            {
                Error = Errors.NotConnected;
                return null;
            }
            byte[] frame = new byte[data.Length + 2];
            frame[0] = unit;
            frame[1] = function;
            Array.Copy(data, 0, frame, 2, data.Length);
            frame = AppendCrc(frame);

            byte[] reply = (standIn != null) ? standIn.Answer(frame) : SendOnPort(frame, replyLength + 2);
            if (reply == null)
            {
                Error = Errors.Timeout;
                return null;
            }
            if (reply.Length < 5 || Crc16(reply, reply.Length - 2) != (reply[reply.Length - 2] | (reply[reply.Length - 1] << 8)))
            {
                Error = Errors.CRC;
                return null;
            }
            if (reply[0] != unit || (reply[1] & 0x7F) != function)
            {
                Error = Errors.WrongResponse;
                return null;
            }
            if ((reply[1] & 0x80) != 0)
            {
                switch (reply[2])
                {
                    case 1: Error = Errors.IllegalFunction; break;
                    case 2: Error = Errors.IllegalDataAddress; break;
                    case 3: Error = Errors.IllegalDataValue; break;
                    default: Error = Errors.SlaveDeviceFailure; break;
                }
                return null;
            }
            if (reply.Length != replyLength + 2)
            {
                Error = Errors.WrongResponse;
                return null;
            }
            Error = Errors.NONE;
            return reply;
        }

        private byte[] SendOnPort(byte[] frame, int replyLength)
        {
            try
            {
                port.DiscardInBuffer();
                port.Write(frame, 0, frame.Length);
                byte[] reply = new byte[replyLength];
                int received = 0;
                while (received < replyLength)
                {
                    received += port.Read(reply, received, replyLength - received);
                    // An exception reply is five bytes long.
                    if (received >= 5 && (reply[1] & 0x80) != 0) replyLength = 5;
                }
                Array.Resize(ref reply, replyLength);
                return reply;
            }
            catch (TimeoutException)
            {
                return null;
            }
        }

        internal static byte[] AppendCrc(byte[] frame)
        {
            ushort crc = Crc16(frame, frame.Length);
            byte[] result = new byte[frame.Length + 2];
            Array.Copy(frame, result, frame.Length);
            result[frame.Length] = (byte)(crc & 0xFF);
            result[frame.Length + 1] = (byte)(crc >> 8);
            return result;
        }

        /// <summary>Modbus CRC-16: polynomial 0xA001 (reflected 0x8005), start 0xFFFF, low byte sent first.</summary>
        internal static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        internal static byte Hi(ushort value) { return (byte)(value >> 8); }
        internal static byte Lo(ushort value) { return (byte)(value & 0xFF); }
    }
}
