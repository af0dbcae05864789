/*
 * Holds serial line, framing and retry settings for ModbusAccessor.Connect, defaulting to 19200
 * baud, 8 data bits, one stop bit and three retries.
 */
using System.IO.Ports;
using Modbus;

namespace ModbusHelper
{
    public class SerialSettings
    {
        public Modbus.ModbusSerialType ConnectionType;
        public int BaudRate=19200;
        public Parity Parity;
        public int DataBits = 8;
        public StopBits StopBits = StopBits.One;
        public Handshake Handshake;
        public int Retries = 3;
    }
}
