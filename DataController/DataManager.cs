using System;
using System.Collections.Generic;
using System.Linq;
using Result;
using Interfaces;
using System.Windows.Forms;
using NLua;
using Language;
using DebugControls;

namespace DataController
{
    /// <summary>
    /// Holds the device's data items in named groups. Items are found by "Group.Name" or by
    /// register address, and the DM_ methods are the helpers exposed to Lua scripts.
    /// </summary>
    public class DataManager
    {
        private int GroupIndex;
        private int DataItemIndex;
        /// <summary>
        /// Reset to null on every GetNextDataItem call and then copied into the caller's ref
        /// argument.
        /// </summary>
        private DataItem NextDI;        

        public bool FinalisationComplete;

        public delegate Result.Result DirectMBWriteFunc(DataItem DI, decimal ValueToWrite);
        public DirectMBWriteFunc DirectMBWrite;

        //------------------------------------
        //
        //Interface Handle
        //
        private iControlManager icontrolManagerHandle;

        /// Function: SetiControlManager
        /// Params: 
        /// desc: Sets up the databases handle back into the main parts of the control software
        /// 
        public void SetiControlManager(iControlManager iControlManager)
        {
            icontrolManagerHandle = iControlManager;
        }

        //------------------------------------
        //
        //Databse Handlers
        //
        public List<DataGroup> DataGroupList = new List<DataGroup>();

        //Setup Information
        public string SelectedDriverString = "";
        public string DriverType = "";

        /// Function: SetDirectMBWriteFunction
        /// Params: DirectMBWriteFunction
        /// desc: Sets the function used to write a value straight to a modbus address
        /// 
        public void SetDirectMBWriteFunction(DirectMBWriteFunc DirectMBWriteFunction)
        {
            DirectMBWrite = DirectMBWriteFunction;
        }

        /// Function: AddDataItem
        /// Params: DataGroupName, Data
        /// desc: Adds a new data item to the database under a given named group.
        /// 
        public bool AddDataItem(string DataGroupName, DataItem Data)
        {
            bool Success = false;            
           
            
            // Any exception thrown while adding is treated as a duplicate name and turned into a
            // false return with a dev message.
            try
            {
                //Does the group exist yet?  
                if (FindGroup(DataGroupName) == null) DataGroupList.Add(new DataGroup(DataGroupName, this));

                // Looked up again so the group created on the line above is used. Group names are
                // matched exactly and case-sensitively.
                FindGroup(DataGroupName).AddDataItem(Data);

                Success = true;
            }
            catch (System.Exception)
            {
                //This exception has been thrown because this data item already exists somewhere in the database.

                DevMessageWindow.AddDevMessage(String.Format("DB010: Data Name '{0}' already exists in '{1}'", Data.Name, DataGroupName)); 
                return Success; //Quit here with a failed status, because it's best to load unique data into the database.                
            }

            return Success;
        }


        /// Function: DataItemChanged
        /// Params: ChangedDataItem
        /// desc: So a data item within the database has been changed, so display a listing of tell the user...
        /// 
        public void DataItemChanged(DataItem ChangedDataItem)
        {
            icontrolManagerHandle.DataItemHasChanged(ChangedDataItem);
        }


        /// Function: FinaliseDataItems
        /// Params: 
        /// desc: Writes default values into the data packets when the drop downs are filled in
        ///       Sets up all events (rebuilding of list of dependancies and their meanings)
        /// 
        public void FinaliseDataItems()
        {
            foreach (DataGroup Item in DataGroupList) Item.FinaliseDataItems();
        }


        /// Function: FindGroup
        /// Params: NameToCheck
        /// desc: Returns the datagroup, if that group is available to be found
        /// 
        public DataGroup FindGroup(string NameToCheck)
        {
            // A null NameToCheck throws NullReferenceException when the list is not empty, because
            // Equals is called on it.
            foreach (DataGroup Grp in DataGroupList) if (NameToCheck.Equals(Grp.Name)) return Grp;
            return null;
        }

        /// Function: ShowHelpText
        /// Params: Helptext
        /// desc: Sets the text dispaly information to viewable space in the Control software GUI -> This comes from data within the SSDD.
        ///       Not really related to the actual datamanager operation.
        public void ShowHelpText(string Helptext) { icontrolManagerHandle.SetInformationText(Helptext); }


        //-----------------------------
        //Find Functions for All Data Points Share

        //-------------------------------------------------------------------------------
        // FIND MODBUS ADDRESS
        //-------------------------------------------------------------------------------
        /// Function: FindModbus
        /// Params: ModbusAddress
        /// desc: Returns the data item endcoded at the given memory map entry
        //
        //        this finds the first relevant entry, in more complicated files (where modbus points are "Overlaid"),
        //        it will return an invalid dataitem to the caller, (f.e., 2 entries both at Modbus Address XXX, they cannot read tied to the same location, 
        //        so one of the entries will always return null
        // 
        //        The calling function MUST check for this
        //-----------------------------

        public DataItem FindModbus(ushort ModbusAddress)
        {
            // Groups are searched in insertion order and the first match wins. When two items
            // share an address, the later one is never returned from here.
            foreach (DataGroup Grp in DataGroupList) 
            { 
                DataItem DI = Grp.FindModbus(ModbusAddress);
                if (DI != null) return DI;
            }

            return null;
        }

        /// <summary>
        /// Despite its name, this searches by item name only and returns the first group's match in
        /// list order.
        /// </summary>
        public DataItem RetrieveDuplicateModbus(string DataItemName)
        {
            foreach (DataGroup Grp in DataGroupList)
            {
                DataItem DI = Grp.FindDataItem(DataItemName);
                if (DI != null) return DI;
            }

            return null;        
        }




        //-----------------------------
        //Find Data Items By Name

        /// Function: FindDataItem
        /// Params: DataGroupName, DataIdentifierName
        /// desc: Returns the data item endcoded under a given unique data name (identifier name), and with the given group.
        /// 
        public DataItem FindDataItem(string DataGroupName, string DataIdentifierName)
        {
            
            // A group's own lookup may throw KeyNotFoundException. That is mapped to null so every
            // miss looks the same to callers.
            try { 
                DataGroup Grp = FindGroup(DataGroupName); 
                if (Grp == null) return null; 
                    return Grp.FindDataItem(DataIdentifierName); 
            }
            catch (System.Collections.Generic.KeyNotFoundException) { return null; }
        }

        /// Function: FindDataItem
        /// Params: GroupNameDotDataName
        /// desc: Returns the data item endcoded under a given unique data name (identifier name), i.e., GroupName.DataName
        /// 
        public DataItem FindDataItem(string GroupNameDotDataName)
        {
            string GroupName = "";
            string DataName = "";

            // The loop body returns on its first pass, so the group list only decides whether any
            // lookup happens at all. An empty list always gives null.
            if (SplitGroupDotName(GroupNameDotDataName, ref GroupName, ref DataName))
            {
                foreach (DataGroup Grp in DataGroupList)
                {
                    return FindDataItem(GroupName, DataName);
                }
            } return null;        
        }


        /// Function: WriteCurrentValue
        /// Params: ModbusAddress, CurrentValue
        /// desc: Writes the given variable to the internal memoery map location
        /// 
        public bool WriteCurrentValue(ushort ModbusAddress, decimal CurrentValue)
        {
            bool Success = false;

            // Only the first item found at this address is written. A second item overlaid on the
            // same address keeps its old value.
            DataItem DI = FindModbus(ModbusAddress);
            
            if (DI != null)
            {
                // The false argument is passed as-is to the item's commit. WriteCurrentValue
                // returns true whenever an item was found.
                DI.SetCurrentValueAndCommit(CurrentValue, false);
                Success = true;
            }

            return Success;
        }


        /// Function: LuaKnockOnFunction
        /// Params: 
        /// desc: Tell everything below within the datagroup listings
        /// 
        public void LuaKnockOnFunction(string GroupNameDotDataName = "All")
        {
            foreach (DataGroup Item in DataGroupList)
            {
                Item.LuaKnockOnFunction(GroupNameDotDataName);
            }
        }

        /// Function: AnyDataItemsInvalid
        /// Params: 
        /// desc: Returns true if any of the data items are invalid
        /// 
        public bool AnyDataItemsInvalid()
        {
            foreach (DataGroup Item in DataGroupList)
            {
                if (Item.AnyDataItemsInvalid()) return true;
            }

            return false;
        }

        public string GetGroupsWithInvalidItems()
        {
            string ReturnString = "";
            foreach (DataGroup Item in DataGroupList)
            {
                // Each invalid group adds a newline then ">Name". For example, groups A and C
                // invalid gives "\n>A\n>C", so the result starts with a newline, and it is "" when
                // none are invalid.
                if (Item.AnyDataItemsInvalid()) ReturnString += Environment.NewLine + ">" + Item.Name;
            }

            return ReturnString;
        }

        public bool AnyEnabledDataItemsInvalid()
        {
            foreach (DataGroup Item in DataGroupList)
            {
                if (Item.AnyEnabledDataItemsInvalid()) return true;
            }

            return false;
        }

        /* 
         * =============================
         * LUA Functions
         * =============================
         */

        /// Function: DM_GetCurrentValue
        /// Params: 
        /// desc: Returns the current value of the variable being searched for. It will return -99999 if it cannot be found
        /// 
        public decimal DM_GetCurrentValue(string GroupNameDotDataName)
        {
            string GroupName = "";
            string DataName = "";

            // -99999 is the "not found" marker for Lua callers, returned both for a malformed name
            // and for a missing item.
            if (!SplitGroupDotName(GroupNameDotDataName, ref GroupName, ref DataName)) 
                return -99999m;

            DataItem DI = FindDataItem(GroupName, DataName);

            if (DI != null)
                return DI.GetCurrentValue();

            return -99999m;
        }

        /// Function: DM_GetSelectedAttributeValue
        /// Params: 
        /// desc: Retrieves the attribute from within the given variable.  All variables can have attributes.  See the SSDD for more info.
        ///       This function is used by LUA code.
        public decimal DM_GetSelectedAttributeValue(string GroupNameDotDataName, string AttributeName)
        {
            // The sentinel stays in place if the item is missing or the attribute lookup leaves
            // the ref value untouched.
            decimal AttributeValue = -99999m;

            string GroupName = "";
            string DataName = "";

            if (!SplitGroupDotName(GroupNameDotDataName, ref GroupName, ref DataName)) return AttributeValue;

            DataItem DI = FindDataItem(GroupName, DataName);

            if (DI != null)
                DI.GetSelectedEnumAttributeValue(AttributeName, ref AttributeValue);

            // Anything below -99990 is taken as the sentinel and the requested name is logged to
            // the console. A real attribute value that low would be logged too.
            if (AttributeValue < -99990m)
            {
                Console.WriteLine(GroupNameDotDataName);
            }

  

            return AttributeValue;        
        }

        public string DM_GetSelectedAttributeString(string GroupNameDotDataName, string AttributeName)
        {
            // Returned as-is when the name cannot be split, the item is missing, or the attribute
            // lookup does not overwrite it.
            string AttributeValue = "VALUE MISSING";

            string GroupName = "";
            string DataName = "";

            if (!SplitGroupDotName(GroupNameDotDataName, ref GroupName, ref DataName)) return AttributeValue;

            DataItem DI = FindDataItem(GroupName, DataName);

            if (DI != null)
                DI.GetSelectedEnumAttributeString(AttributeName, ref AttributeValue);

            return AttributeValue;    
        }

        public int DM_Bit_AND(int A, int B)
        {
            return (A & B);
        }
        public int DM_Bit_OR(int A, int B)
        {
            return (A | B);
        }
        /// <summary>
        /// Uses C# int semantics: the shift count is masked to its low 5 bits, so a Shift of 33
        /// acts as 1.
        /// </summary>
        public int DM_Bit_LShift(int Value, int Shift)
        {
            return Value << Shift;
        }
        /// <summary>
        /// This is an arithmetic shift, so negative values keep their sign. For example, -8
        /// &gt;&gt; 1 gives -4.
        /// </summary>
        public int DM_Bit_RShift(int Value, int Shift)
        {
            return Value >> Shift;
        }

        public void DM_MessageBox(string log)
        {
            // Modal, so the calling Lua script blocks until the user dismisses the box.
            System.Windows.Forms.MessageBox.Show(log, "Lua Message");
        }

        public void DM_DevMessage(string log)
        {
            DevMessageWindow.AddDevMessage("Lua Message: " + log);
        }
        public string DM_GetLanguageString(string LanguageID)
        {
            
            return LanguageContainer.Get_Driver_String( LanguageID );
           
        }

        /// Function: DM_DirectMBWrite
        /// Params: GroupNameDotDataName, ValueToSet
        /// desc: Just like it says on the tin
        public void DM_DirectMBWrite(string GroupNameDotDataName,
                                     decimal ValueToSet)
        {
            string GroupName = "";
            string DataName = "";

            if (!SplitGroupDotName(GroupNameDotDataName, ref GroupName, ref DataName)) 
            {
                DM_MessageBox("Could not split the parameter '" + GroupNameDotDataName + "' within the function DM_DirectMBWrite");
                return;
            }

            DataItem DI = FindDataItem(GroupName, DataName);
            
            if (DI == null)
            {
                DM_MessageBox("Could not find the required DataItem defined as: " + GroupNameDotDataName);
                return;
            }
            // DirectMBWrite must have been set through SetDirectMBWriteFunction first, or this
            // call throws. The returned Result is dropped.
            DirectMBWrite(DI, ValueToSet);
        }


        /// Function: SplitGroupDotName
        /// Params: srcGroupDotName, dstGroupName, dstDataName
        /// desc: Pass in  a GroupName.DataName and have GroupName/DataName split up into two variables
        /// Returns: false if nothing can be split, true if something has been split
        private bool SplitGroupDotName(string srcGroupDotName, ref string dstGroupName, ref string dstDataName)
        {
            // The name needs exactly one dot. "A.B" splits, but "A", "A.B.C" and "A..B" are
            // rejected, while ".B" and "A." split with an empty part.
            string[] SeparateString = srcGroupDotName.Split(new Char[] { '.' });
            if (SeparateString.Count() != 2) { return false; }

            dstGroupName = SeparateString[0];
            dstDataName = SeparateString[1];
            return true;
        }

        //--------------------------
        // Get DataItems One at a Time
        // 
        /// Function: ClearIndexes
        /// Params: 
        /// desc: Clear/Zero Indexes to make sure we get the data out in the right order.
        /// 
        public void ClearIndexes()
        {
            // Must be called before the first GetNextDataItem of an iteration, because the indexes
            // persist between calls.
            GroupIndex = 0;
            DataItemIndex = 0;
        }

        //-------------------
        //GetNextDataItem
        //
        //Fetches the next dataitem within the listing
        //
        /// Function: GetNextDataItem
        /// Params: 
        /// desc: Used with a While(true) to get all data items from the DMan
        /// 
        public bool GetNextDataItem(ref DataItem DI)
        {
            bool moreGroupsThenDataItems = true;

            //Start with a NULL, if there's nothing left to return, then we return NULL...
            NextDI = null;

            //If no groups left, set success to false
            if (GroupIndex >= DataGroupList.Count) { moreGroupsThenDataItems = false; }

            //If we are at the end of a group, move onto the next (+ if no groups left, set success to false);
            //empty groups are passed over
            else
            {
                while (moreGroupsThenDataItems && DataItemIndex >= DataGroupList[GroupIndex].DataCollection.Count)
                {
                    DataItemIndex = 0;
                    GroupIndex++;
                    // After the end is reached, each further call returns false. Call
                    // ClearIndexes before iterating again.
                    if (GroupIndex >= DataGroupList.Count) { moreGroupsThenDataItems = false; }
                }
            }

            //We found a group with some new data left in it
            if (moreGroupsThenDataItems) { 
                // For example, with groups of 2 and 1 items, calls return (G0,0), (G0,1), (G1,0),
                // then false with DI null.
                NextDI = DataGroupList[GroupIndex].DataCollection[DataItemIndex];
                DataItemIndex++;
            }

            DI = NextDI;
            return moreGroupsThenDataItems;        
        }

        /// Function: GetDataItemCount
        /// Params: 
        /// desc: Return how many data items exist throughout the DMan
        /// 
        public int GetDataItemCount()
        {
            int DICount = 0;

            foreach (DataGroup Grp in DataGroupList) DICount+= Grp.DataCollection.Count;

            return DICount;        
        }


        /// <summary>
        /// Every DM_ function is exposed to Lua under its own C# name. GetMethod looks up by name,
        /// so renaming a method here without matching it breaks registration.
        /// </summary>
        public void RegisterDataManagerFunctionWithLua(Lua LuaToRegisterWith) { 
            
            LuaToRegisterWith.RegisterFunction("DM_GetCurrentValue", this, GetType().GetMethod("DM_GetCurrentValue"));
            LuaToRegisterWith.RegisterFunction("DM_GetSelectedAttributeValue", this, GetType().GetMethod("DM_GetSelectedAttributeValue"));
            LuaToRegisterWith.RegisterFunction("DM_GetSelectedAttributeString", this, GetType().GetMethod("DM_GetSelectedAttributeString"));
            LuaToRegisterWith.RegisterFunction("DM_Bit_AND", this, GetType().GetMethod("DM_Bit_AND"));
            LuaToRegisterWith.RegisterFunction("DM_Bit_OR", this, GetType().GetMethod("DM_Bit_OR"));
            LuaToRegisterWith.RegisterFunction("DM_Bit_LShift", this, GetType().GetMethod("DM_Bit_LShift"));
            LuaToRegisterWith.RegisterFunction("DM_Bit_RShift", this, GetType().GetMethod("DM_Bit_RShift"));
            LuaToRegisterWith.RegisterFunction("DM_MessageBox", this, GetType().GetMethod("DM_MessageBox"));
            LuaToRegisterWith.RegisterFunction("DM_DevMessage", this, GetType().GetMethod("DM_DevMessage"));
            LuaToRegisterWith.RegisterFunction("DM_GetLanguageString", this, GetType().GetMethod("DM_GetLanguageString"));
            LuaToRegisterWith.RegisterFunction("DM_DirectMBWrite", this, GetType().GetMethod("DM_DirectMBWrite"));
            

        
        }        



    } // end of Data Manager
}
