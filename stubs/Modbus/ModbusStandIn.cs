// STAND-IN for the controller at the far end of the serial line (a device, which is not rebuilt):
// an in-memory Modbus RTU slave with holding registers. It answers the frames ModbusMasterSerial
// builds for functions 3, 6, 16 and 8 (echo), checks their CRC and gives exception replies.
// It is attached to one port name by the setting MODBUS_STANDIN (for example COM1), its starting
// registers read from the file named by MODBUS_STANDIN_REGISTERS ("address=value" lines, decimal
// or 0x hex, '#' starts a comment); tests attach one with Attach.
using System;
using System.Collections.Generic;
using System.IO;

namespace Modbus
{
    public class ModbusStandIn
    {
        private static readonly Dictionary<string, ModbusStandIn> attached = new Dictionary<string, ModbusStandIn>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Unit address the controller answers to.</summary>
        public byte Address = 1;
        public readonly Dictionary<ushort, ushort> Registers = new Dictionary<ushort, ushort>();
        /// <summary>Every register write received, as start address and values.</summary>
        public readonly List<KeyValuePair<ushort, ushort[]>> Writes = new List<KeyValuePair<ushort, ushort[]>>();

        public static ModbusStandIn Attach(string portName)
        {
            lock (attached)
            {
                ModbusStandIn standIn = new ModbusStandIn();
                attached[portName] = standIn;
                return standIn;
            }
        }

        public static void Detach(string portName)
        {
            lock (attached) attached.Remove(portName);
        }

        /// <summary>The controller on this port, or null when the port is a real one.</summary>
        public static ModbusStandIn Find(string portName)
        {
            lock (attached)
            {
                ModbusStandIn standIn;
                if (attached.TryGetValue(portName, out standIn)) return standIn;

                string settingPort = Environment.GetEnvironmentVariable("MODBUS_STANDIN");
                if (string.IsNullOrEmpty(settingPort) || !string.Equals(settingPort, portName, StringComparison.OrdinalIgnoreCase))
                    return null;

                standIn = new ModbusStandIn();
                string registerFile = Environment.GetEnvironmentVariable("MODBUS_STANDIN_REGISTERS");
                if (!string.IsNullOrEmpty(registerFile)) standIn.LoadRegisters(registerFile);
                attached[portName] = standIn;
                return standIn;
            }
        }

        public void LoadRegisters(string path)
        {
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                string[] parts = line.Split('=');
                if (parts.Length != 2) throw new FormatException("Expected address=value: " + rawLine);
                Registers[ParseWord(parts[0])] = ParseWord(parts[1]);
            }
        }

        private static ushort ParseWord(string text)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return Convert.ToUInt16(text.Substring(2), 16);
            return (ushort)Convert.ToInt32(text);
        }

        /// <summary>
        /// Returns the reply frame for one request frame, or null where a real unit stays silent
        /// (bad CRC, another unit's address).
        /// </summary>
        public byte[] Answer(byte[] request)
        {
            if (request.Length < 4 || ModbusMasterSerial.Crc16(request, request.Length - 2) != (request[request.Length - 2] | (request[request.Length - 1] << 8)))
                return null;
            if (request[0] != Address) return null;

            lock (Registers)
            {
                byte function = request[1];
                int length = request.Length - 2;
                switch (function)
                {
                    case 3:
                        {
                            if (length != 6) return Exception(function, 3);
                            ushort start = Word(request, 2), count = Word(request, 4);
                            if (count < 1 || count > 125) return Exception(function, 3);
                            byte[] reply = new byte[3 + 2 * count];
                            reply[0] = Address; reply[1] = 3; reply[2] = (byte)(2 * count);
                            for (int i = 0; i < count; i++)
                            {
                                ushort value;
                                Registers.TryGetValue((ushort)(start + i), out value);
                                reply[3 + 2 * i] = ModbusMasterSerial.Hi(value);
                                reply[4 + 2 * i] = ModbusMasterSerial.Lo(value);
                            }
                            return ModbusMasterSerial.AppendCrc(reply);
                        }
                    case 6:
                        {
                            if (length != 6) return Exception(function, 3);
                            Store(Word(request, 2), new ushort[] { Word(request, 4) });
                            return Echo(request, 6);
                        }
                    case 16:
                        {
                            if (length < 7) return Exception(function, 3);
                            ushort start = Word(request, 2), count = Word(request, 4);
                            if (count < 1 || count > 123 || request[6] != 2 * count || length != 7 + 2 * count)
                                return Exception(function, 3);
                            ushort[] values = new ushort[count];
                            for (int i = 0; i < count; i++) values[i] = Word(request, 7 + 2 * i);
                            Store(start, values);
                            return Echo(request, 6);
                        }
                    case 8:
                        // Sub-function 0 returns the query data.
                        if (length != 6 || Word(request, 2) != 0) return Exception(function, 1);
                        return Echo(request, 6);
                    default:
                        return Exception(function, 1);
                }
            }
        }

        private void Store(ushort start, ushort[] values)
        {
            for (int i = 0; i < values.Length; i++) Registers[(ushort)(start + i)] = values[i];
            Writes.Add(new KeyValuePair<ushort, ushort[]>(start, values));
        }

        private static ushort Word(byte[] frame, int index)
        {
            return (ushort)((frame[index] << 8) | frame[index + 1]);
        }

        private static byte[] Echo(byte[] request, int length)
        {
            byte[] reply = new byte[length];
            Array.Copy(request, reply, length);
            return ModbusMasterSerial.AppendCrc(reply);
        }

        private byte[] Exception(byte function, byte code)
        {
            return ModbusMasterSerial.AppendCrc(new byte[] { Address, (byte)(function | 0x80), code });
        }
    }
}
