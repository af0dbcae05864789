/*
 * Contract for a settings group: lookups by property name that report success, writing the group
 * as XML, and reloading after a driver change.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace UserCommSettings
{
    public interface IUserSettings
    {

        Boolean Get_Setting_String(String Property, ref String value);
        Boolean Get_Settings_Int(String Property, ref Int32 value);
        Boolean Get_Setting_Decimal(String Property, ref Decimal value);
        void Save_Settings(XmlWriter xmlWriter);
        Boolean init_Driver_Settings(XElement elements);
    }
}
