/*
 * Enums for a data item's display format, Modbus register type, access mode and validity, plus two
 * structs pairing a Lua function with either its argument array or a Knockedonby string.
 */
using System;
using Language;
using DebugControls;
using NLua;


namespace DataController
{
    public enum DispFormat { None, Time_HHMM, Time_MMSS }
    public enum ModbusType { None, Enum16, UInt16, SInt16, Float, String }
    public enum ModbusAccess { None, ReadOnly, ReadWrite, WriteOnly }
    public enum Status { Valid, Invalid }


    public struct LuaEvent
    {
        public LuaFunction LuaFunc;
        public object[] luaArgs;

    }    
    public struct LuaKnockedon
    {
        public string Knockedonby;
        public LuaFunction LuaFunc;
    }
}
