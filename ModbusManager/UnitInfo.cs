/*
 * Pairs a data item with a decimal value read for it; the one-argument constructor leaves the
 * value at zero.
 */
using DataController;

namespace ModbusManager
{
    public class UnitInfo
    {
        public DataItem DI;
        public decimal value;

        public UnitInfo(DataItem DataItem)
        {
            this.DI = DataItem;  
        }

        public UnitInfo(DataItem DataItem, decimal Value)
        {
            this.DI = DataItem;
            this.value = Value;
        }
    }
}
