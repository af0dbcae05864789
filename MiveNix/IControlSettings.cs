/*
 * Lets the property grid's data selector read a settings object's allowed types and data manager.
 */
using System.Collections.Generic;
using DataController;

namespace MiveNix
{
    public interface IControlSettings
    {
        List<ModbusType> SupportedTypes { set; get; }
        DataManager DataManagerHandle { get; set; }
    }
}
