/*
 * Holds a named collection of DataItem objects and runs group-wide operations over it. Lookups by
 * name or Modbus address scan the list in insertion order and return the first match. Finalisation
 * and knock-on calls are passed to each item in turn. The two invalid checks stop at the first
 * invalid item they find and print its name to the console.
 */
using System;
using System.Collections.Generic;
using NLua;

namespace DataController
{
    public class DataGroup
    {
        /// <summary>
        /// Group name given at construction.
        /// </summary>
        public string Name;
        // Stores a reference to the datamanager that created it
         private DataManager dataManagerHandle;
        // Stores a reference to all the DataItems created
        public List<DataItem> DataCollection = new List<DataItem>();
        
        //single constructor for the DataGroup, takes its name and the manager that owns it
        public DataGroup(string DataGroupName, DataManager DataManagerHandle)
        {
            this.Name = DataGroupName;
            this.dataManagerHandle = DataManagerHandle;
        }

        /// <summary>
        /// Checks for existence, ignoring if present.
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public bool AddDataItem(DataItem Data)
        {
            // Names are unique within the group, compared case-sensitively by FindDataItem; a
            // second item with the same name is refused with false and is not added.
            if (FindDataItem(Data.Name) != null)
            {
                return false;
            }
            DataCollection.Add(Data);
            return true;
        }



        public void FinaliseDataItems()
        {
            // Each item links itself to the items that knock on to it and then runs all its
            // knock-on functions. Every item should therefore already be in the manager before
            // this runs.
            foreach (DataItem dItem in DataCollection)
            {
                dItem.FinaliseData();
            }
        }


        public DataItem FindDataItem(string DataIdentifierName)
        {
            foreach (DataItem dItem in DataCollection)
            {
                // Equals is called on the argument, so a null name throws instead of returning
                // null.
                if (DataIdentifierName.Equals(dItem.Name))
                {
                    return dItem;
                }
            }
            return null;
        }


        public DataItem FindModbus(ushort ModbusAddress)
        {
            
            foreach (DataItem dItem in DataCollection)
            {
                // Items never given an address keep the ushort default of 0, so a search for
                // address 0 can return one of them.
                if (ModbusAddress == dItem.Address)
                {
                    return dItem;
                }
            }
            return null;
        }

        public void LuaKnockOnFunction(string DataItemName = "All")
        {
            foreach (DataItem dItem in DataCollection)
            {
                // Each item filters by this name itself; the default "All" runs every knock-on
                // function of every item.
                dItem.LuaKnockOnFunction(DataItemName);
            }
        }

        public bool AnyDataItemsInvalid()
        {
            foreach (DataItem dItem in DataCollection)
            {
                // Returns on the first invalid item, so only that one name is printed.
                if( dItem.GetDataStatus() == Status.Invalid )
                {
                    Console.WriteLine("Invalid DataItem: " + dItem.Name);
                    return true;
                }
            }
            return false;
        }

        public bool AnyEnabledDataItemsInvalid()
        {
            foreach (DataItem dItem in DataCollection)
            {
                // Disabled items are skipped even when their status is invalid.
                if (dItem.GetEnabled() && dItem.GetDataStatus() == Status.Invalid)
                {
                    Console.WriteLine("Invalid DataItem: " + dItem.Name);
                    return true;
                }
            }
            return false;
        }
    }
}
