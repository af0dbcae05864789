/*
 * Models one configurable value that has limits or a list of enum options, a validation status and
 * its own Lua scripting. Each DataItem owns a separate Lua state. The constructor exposes the
 * manager's functions and several of the item's setters to scripts, and the first Register call
 * loads the script text. Knock-on entries record which other items, by name string, should trigger
 * a script. FinaliseData links this item into those items' KnockedOnTo lists and runs every entry
 * once. Setting a value validates it, triggers dependents' knock-ons and notifies the manager,
 * while optional download and upload functions transform values on the way out and in.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NLua;
using NLua.Exceptions;
using Result;
using System.Windows.Forms;
using DebugControls;
using System.Text.RegularExpressions;
namespace DataController
{
    /// <summary>
    /// Holds a selectable display string with its associated enum value
    /// populated by selector property of datagrid in dataitem properties editor
    /// </summary>
    public class enumElement
    {
        // Stores the actual enum value
        public decimal theEnum { get; set; }
        // Stores the text description
        public string theText { get; set; }
        // Stores if this enum is a valid and selectable option and drives highlighting
        public bool enumValid;
        //Stores any extra attributes in string format
        public string extraAttributes;
        //Stores any extra attributes split into value and key
        public Dictionary<string,string> attributeStringList = new Dictionary<string,string>();
        //Stores the any extra attributes that are a value 
        public Dictionary<string, decimal> attributeValueList = new Dictionary<string,decimal>();

        // Overrides the ToString operation to stating that the actual text is in fact the element is the toString
        public override string ToString()
        {
            // List controls with no display member show ToString, so selectors bound to enumList
            // show the description text.
            return theText;
        }

        /// <summary>
        /// Returns the extra attribute string if present
        /// </summary>
        /// <param name="AttributeName"></param>
        /// <param name="FoundString"></param>
        /// <returns></returns>
        public bool GetExtraAttributeString(String AttributeName, ref string FoundString)
        {
            // When the key is missing the ref argument is left as the caller set it, so the
            // caller's initial value acts as a default. Keys are case-sensitive.
            if (attributeStringList.ContainsKey(AttributeName))
            {
                FoundString = attributeStringList[AttributeName];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the extra attribute value if present
        /// </summary>
        /// <param name="AttributeName"></param>
        /// <param name="FoundValue"></param>
        /// <returns></returns>
        public bool GetExtraAttributeValue(String AttributeName, ref decimal FoundValue)
        {
            // Same contract as the string lookup: false leaves FoundValue unchanged.
            if (attributeValueList.ContainsKey(AttributeName))
            {
                FoundValue = attributeValueList[AttributeName];
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Name, Group and the manager handle are fixed by the constructor, while Access and Type start
    /// as None until set from outside.
    /// </summary>
    public class DataItem
    {
        // Sets the current data status of this piece of data.
        private Status DataStatus;
        /// <summary>
        /// Set by SetIncrement to show the increment came from a script rather than the 0.1
        /// default.
        /// </summary>
        public bool customInc;
        /// <summary>
        /// When true, GetDataStatus reports Invalid whatever the last validation found; scripts
        /// toggle it with setForcedInvalid and setForcedValid.
        /// </summary>
        private bool forceInvalid;
        /// <summary>
        /// The script text is loaded into lua only once, by whichever registration call comes first.
        /// </summary>
        private bool luaLoaded = false;
        /// <summary>
        /// Stays false until LuaKnockOnFunction("All") runs; until then, knock-ons triggered by
        /// another item's change do nothing.
        /// </summary>
        private bool controlsFinalised = false;

        // All the attributes specific to a DataItem, we need to pass the name, group and reference to the actual 
        // manager all whilst we are creating it.
        public string Name { get; set; }
        public string Group { get; set; }
        public ModbusAccess Access { get; set; }
        public ModbusType Type { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public DispFormat DispFormat { get; set; }
        /// <summary>
        /// Read-only view of the forced-invalid flag.
        /// </summary>
        public bool ForcedInvalid { get {  return forceInvalid; } }
        /// <summary>
        /// Defaults to true. isDataValid counts a disabled item as valid, and
        /// AnyEnabledDataItemsInvalid skips it.
        /// </summary>
        private bool enabled = true;
        /// <summary>
        /// Matched by DataGroup.FindModbus.
        /// </summary>
        public ushort Address { get; set; }

        // A lot of data items do not have limits / or enums attached to them
        public bool Downloadable = true;
        /// <summary>
        /// Both flags are written together by SetDownloadable.
        /// </summary>
        public bool Uploadable = true;

        // Limits class
        public Limits DataLimits = new Limits();
        // Stores the enums related to this data in a dynamic in memory structure
        public BindingList<enumElement> enumList = new BindingList<enumElement>();
        /// <summary>
        /// Defaults to one decimal place; scripts change it through SetDecimalPlaces.
        /// </summary>
        private decimal decimalPlaces = 1;
        // Variables used for navigating the data in the viewer
        private decimal CurrentValue;
        /// <summary>
        /// Kept apart from CurrentValue; the string setter neither validates nor touches the
        /// numeric value.
        /// </summary>
        private string CurrentStringValue;
        /// <summary>
        /// Snapshot written by CommitCurrentValue and restored by RevertCurrentValue.
        /// </summary>
        private decimal previousValue;
        /// <summary>
        /// Default step of 0.1 unless a script calls SetIncrement.
        /// </summary>
        public decimal increment = 0.1m;
        // List of data items that us soem how influence our limits and our ability to change.
        private List<LuaKnockedon> KnockonList = new List<LuaKnockedon>();

        //Stores any extra attributes in string format
        public string extraAttributes;
        //Stores any extra attributes split into value and key
        public Dictionary<string, string> attributeStringList = new Dictionary<string, string>();
        //Stores the any extra attributes that are a value 
        public Dictionary<string, decimal> attributeValueList = new Dictionary<string, decimal>();
        
        // Handle of the manager which to notify when our value has changed.
        private DataManager dataManagerHandle;


        //List of events to be fed through Lua
        private LuaEvent DownLoadEvent = new LuaEvent();
        /// <summary>
        /// Filled by RegisterLuaUploadFunction; while LuaFunc is null, uploaded values pass through
        /// unchanged.
        /// </summary>
        private LuaEvent UpLoadEvent = new LuaEvent();

        //Lua used for downloads and knockedon events (may need a lua to downoload and lua to knockedon if this causes problems)
        private Lua lua = new Lua();

        /// <summary>
        /// Items whose knock-on entries name this item. Those items add themselves here during
        /// their RegisterWithDataItemKnockedOnBy, and the list is walked on every value change.
        /// </summary>
        public List<DataItem> KnockedOnTo = new List<DataItem>();
        
        //Constructor for data item class
        public DataItem(string Name, string Group, DataManager DataManagerHandle)
        {
            // Name and Group must be set before the Lua registrations below, because
            // GetDataItemName and the knock-on identifiers depend on them.
            this.Name = Name;
            this.Group = Group;
            this.Access = ModbusAccess.None;
            this.Type = ModbusType.None;

            this.dataManagerHandle = DataManagerHandle;

            // initialise Lua

            dataManagerHandle.RegisterDataManagerFunctionWithLua(lua);
            // GetMethod looks a method up by name alone, so each method registered here must keep
            // a single overload. Registering before any script is loaded lets top-level script
            // code call these globals.
            lua.RegisterFunction("SetEnabled", this, GetType().GetMethod("SetEnabled"));
            lua.RegisterFunction("SetLimits", this, GetType().GetMethod("SetLimits"));
            lua.RegisterFunction("SetEnumValid", this, GetType().GetMethod("SetEnumValid"));
            lua.RegisterFunction("SetStringValue", this, GetType().GetMethod("SetStringValue"));
            lua.RegisterFunction("SetDecimalValue", this, GetType().GetMethod("SetDecimalValue"));
            lua.RegisterFunction("SetDecimalPlaces", this, GetType().GetMethod("SetDecimalPlaces"));
            lua.RegisterFunction("SetIncrement", this, GetType().GetMethod("SetIncrement"));
            lua.RegisterFunction("SetDownloadable", this, GetType().GetMethod("SetDownloadable"));
            lua.RegisterFunction("ChangeEnumString", this, GetType().GetMethod("ChangeEnumString"));
            lua.RegisterFunction("UpdateEnumValue", this, GetType().GetMethod("UpdateEnumValue"));
            lua.RegisterFunction("SetEnabledIndicator", this, GetType().GetMethod("SetEnabledIndicator"));
            lua.RegisterFunction("setForcedInvalid", this, GetType().GetMethod("setForcedInvalid"));
            lua.RegisterFunction("setForcedValid", this, GetType().GetMethod("setForcedValid"));
            // Lets a script shared between items ask which item it is running in.
            lua.RegisterFunction("GetDataItemName", this, GetType().GetMethod("GetDataItemName"));
        }

        public override string ToString()
        {
            return Name;
        }
        //Perform knock on functions for enable function
        public void FinaliseData()
        {
            // Linking first means later value changes reach this item. The "All" pass then runs
            // every knock-on and sets controlsFinalised, and validation last checks the value
            // against whatever limits and enums the scripts left.
            RegisterWithDataItemKnockedOnBy();

            
            LuaKnockOnFunction("All"); 
            ValidateCurrentValue();
        }

        private void RegisterWithDataItemKnockedOnBy()
        {
            foreach (LuaKnockedon Attribute in KnockonList)
            {
                // "Fixed" entries are tied to no item, so they run only on an "All" pass.
                if (Attribute.Knockedonby != "Fixed")
                {
                    // SetCurrentValue triggers dependents with Group + "." + Name, so an entry
                    // fires on later changes only when its text equals that form exactly.
                    DataItem dItem = dataManagerHandle.FindDataItem(Attribute.Knockedonby);
                    if (dItem != null)
                    {
                        dItem.KnockedOnTo.Add(this);
                    }
                    else
                    {
                        // An unknown name is reported, not thrown; the entry stays in KnockonList
                        // and still runs on "All" passes.
                        DebugControls.DevMessageWindow.AddDevMessage("DataItem '" + Attribute.Knockedonby + "' not found when registering '" + Name + "' knock on functions");
                    }
                }
            }
        }



        public decimal DecimalPlaces
        {
            get { return decimalPlaces; }
            set { decimalPlaces = value; }
        }

        public void SetDecimalPlaces(int DP)
        {
            // Takes an int so scripts can pass a whole number; it is widened to decimal.
            DecimalPlaces = DP;
        }

        public void SetEnabled(bool Enabled)
        {
            enabled = Enabled;
            
        }
        /// <summary>
        /// Changes the enabled flag only when this item's name is one of the three listed; for any
        /// other item the call has no effect.
        /// </summary>
        public void SetEnabledIndicator(bool Enabled)
        {
            if(Name.Equals("Output1IndicatorInvert"))
            {
                enabled = Enabled;
            }
            if (Name.Equals("Output2IndicatorInvert"))
            {
                enabled = Enabled;
            }
            if (Name.Equals("Output3IndicatorInvert"))
            {
                enabled = Enabled;
            }
        }
        public string GetDataItemName()
        {
            return Name;
        }
        public void setForcedInvalid()
        {
            forceInvalid = true;
        }
        /// <summary>
        /// Bitwise exclusive or of the two ints, for example xor(6, 3) gives 5 because 110 ^ 011 =
        /// 101.
        /// </summary>
        public int xor(int value1, int value2)
        {
            return value1 ^ value2;
        }
        public void setForcedValid()
        {
            forceInvalid = false;
        }
        public void SetStringValue(string Value)
        {
            // The Status returned by the string setter is discarded here.
            SetCurrentValue(Value);

        }

        /// <summary>
        /// Renames only the first element with this value; when none matches, a dev message is
        /// logged and nothing changes.
        /// </summary>
        public void ChangeEnumString(decimal EnumValue, string NewString)
        {
            foreach (enumElement EnumToCheck in enumList)
            {
                if (EnumToCheck.theEnum == EnumValue)
                {
                    EnumToCheck.theText = NewString;
                    return;
                }
            }
            DevMessageWindow.AddDevMessage("Could not find enum requested for string change: " + Name);
        }

        public void SetDecimalValue(decimal Value)
        {
            // Commits as well, so a later RevertCurrentValue returns to this value.
            SetCurrentValueAndCommit(Value);
        }
        /// <summary>
        /// Special and SpecialEnabled are left alone and the pair is not ordered or checked. The
        /// current value is not revalidated here; LuaKnockOnFunction validates right after the
        /// script returns.
        /// </summary>
        public void SetLimits(decimal LowerLimit, decimal UpperLimit)
        {
            DataLimits.Lower = LowerLimit;
            DataLimits.Upper = UpperLimit;
        }
        public void SetIncrement(decimal inc)
        {
            this.increment = inc;
            this.customInc = true;
        }
        /// <summary>
        /// A script passing one argument leaves the item uploadable.
        /// </summary>
        public void SetDownloadable(bool Downloadable, bool Uploadable = true)
        {
            this.Downloadable = Downloadable;
            this.Uploadable = Uploadable;

        }
        //Return/retrieve functions
        public bool GetEnabled()
        {
            return enabled;
        }
        public decimal GetCurrentValue()
        {
            return CurrentValue;
        }

        public string GetCurrentStringValue()
        {
            return CurrentStringValue;
        }

        /// <summary>
        /// With a download function registered, the function is called with its stored arguments
        /// plus DirectWrite at the end. For example, stored args {"a","b"} become a call with
        /// ("a","b",true). Without a function, CurrentValue is returned as is.
        /// </summary>
        public decimal GetCurrentValue_ForDownload( bool DirectWrite = true)
        {
            decimal ReturnValue = CurrentValue;
            if (DownLoadEvent.LuaFunc != null)
            {
                object[] NewLuaArgs = DownLoadEvent.luaArgs;
                // Array.Resize allocates a new array, so the stored argument list keeps its length
                // across calls.
                Array.Resize(ref NewLuaArgs, NewLuaArgs.Length + 1);
                NewLuaArgs[NewLuaArgs.Length - 1] = DirectWrite;
                object[] ReturnObject = DownLoadEvent.LuaFunc.Call(NewLuaArgs);
                // A script returning no values or several is ignored and CurrentValue is used. A
                // single value is converted through its text, and Convert.ToDecimal on a string
                // uses the current culture.
                if (ReturnObject.Length == 1)
                {
                    ReturnValue = System.Convert.ToDecimal(ReturnObject[0].ToString());
                }

            }
            return ReturnValue;
        }


        public Status GetDataStatus()
        {
            // The forced flag takes priority; otherwise both inner branches give the status stored
            // by the last ValidateCurrentValue.
            if (forceInvalid)
            {
                return Status.Invalid;
            }
            else
            {
                if (DataStatus == Status.Invalid)
                {
                    return Status.Invalid;
                }
                else
                {
                    return DataStatus;
                }
            }
        }

        /// <summary>
        /// Copies field by field, so the item never holds a reference to the caller's Limits
        /// object.
        /// </summary>
        public void SetValueLimits(Limits Limits )
        {
            DataLimits.Lower = Limits.Lower;
            DataLimits.Upper = Limits.Upper;
            DataLimits.Special = Limits.Special;
            DataLimits.SpecialEnabled = Limits.SpecialEnabled;
        }

        public Limits GetValueLimits()
        {
            // Returns a copy; editing it does not change this item's limits.
            Limits CurrentLimits = new Limits();
            CurrentLimits.Lower = DataLimits.Lower;
            CurrentLimits.Upper = DataLimits.Upper;
            CurrentLimits.Special = DataLimits.Special;
            CurrentLimits.SpecialEnabled = DataLimits.SpecialEnabled;
            return CurrentLimits;
        }
        public void UpdateEnumValue(int value)
        {
            // Writes the value directly, with no validation, knock-ons, manager notification or
            // commit.
            CurrentValue = value;
        }
        public Status SetCurrentValueAndCommit(decimal ValueToSet, bool StopControlUpdate = false)
        {
            Status returnStatus = SetCurrentValue(ValueToSet, StopControlUpdate );
            CommitCurrentValue();
            return returnStatus;
        }
        // returns the validity of the data status and sets the current value
        // This performs all the knock on functions including checking KnockedOnBy etc.
        public Status SetCurrentValue(decimal ValueToSet, bool StopControlUpdate = false)
        {
            
            // An unchanged value returns the stored status at once, without revalidating,
            // knock-ons or notification. For example, setting 5 when the value is already 5 does
            // nothing, even if the limits changed since.
            if (CurrentValue == ValueToSet)        //  check for change
            {
                return DataStatus;
            }

            CurrentValue = ValueToSet;

            // Validation runs before dependents are triggered, so their scripts see the new value
            // and this item's fresh status.
            Status returnStatus = ValidateCurrentValue();

            foreach (DataItem dataItem in KnockedOnTo)
            {
                // Dependents run only their entries whose name equals this "Group.Name" string.
                dataItem.LuaKnockOnFunction(Group + "." + Name);
            }

            // StopControlUpdate suppresses only the manager notification; validation and knock-ons
            // still run.
            if (!StopControlUpdate)
            {
                dataManagerHandle.DataItemChanged(this);
            }
            return returnStatus;

        }

        public void CommitCurrentValue()
        {
            // Later calls to SetCurrentValue do not move this snapshot until the next commit.
            previousValue = CurrentValue;
            
        }

        public void RevertCurrentValue()
        {
            // Goes through SetCurrentValue, so validation, knock-ons and notification run, but the
            // restored value is not committed again.
            SetCurrentValue(previousValue);
            
        }

        public Status SetCurrentValue(String ValueToSet, bool StopControlUpdate = false)
        {
            // Like the decimal setter, an unchanged string returns early with the stored status.
            if (CurrentStringValue == ValueToSet)        //  check for change
            {
                return DataStatus;
            }

            CurrentStringValue = ValueToSet;

            foreach (DataItem dataItem in KnockedOnTo)
            {
                dataItem.LuaKnockOnFunction(Group + "." + Name);
            }
            
            if (!StopControlUpdate)
            {
                dataManagerHandle.DataItemChanged(this);
            }

            // Reports Valid without running any validation on the string.
            return Status.Valid;
        }

        public Status SetCurrentValue_FromUpload(decimal ValueToSet, bool StopControlUpdate = false)
        {
            // Slot 1 of the stored arguments is overwritten with the incoming value as text, and
            // the other slots keep their registered text. For example, LuaValue "x,0" and an
            // incoming 12.5 give a call with ("x","12.5"). LuaValue therefore needs at least two
            // comma-separated entries.
            if (UpLoadEvent.LuaFunc != null)
            {
                UpLoadEvent.luaArgs[1] = ValueToSet.ToString();
                object[] ReturnObject = UpLoadEvent.LuaFunc.Call(UpLoadEvent.luaArgs);
                if (ReturnObject.Length == 1)
                {
                    // Only a single return value replaces the incoming one; the text is converted
                    // with the current culture.
                    ValueToSet = System.Convert.ToDecimal(ReturnObject[0].ToString());
                }
            }
            // Uploaded values are committed, so they become the revert point.
            return SetCurrentValueAndCommit( ValueToSet, StopControlUpdate );
        }

        public Status ValidateCurrentValue()
        {
            // Depending on the type, we varify whether the current value is within limits OR whether their is a special enabled and is the special
            // Checks our Enum to see whether this value is valid ( we still need to set Data to valid etc so thats NOT just an enum bool lookup).
            if (this.Type != ModbusType.Enum16)
            {
                // Range bounds are inclusive, and the special value is accepted only when enabled.
                // With the defaults Lower 0, Upper 100 and Special 200 enabled: 100 is valid, 150
                // is invalid and 200 is valid.
                if (((this.CurrentValue >= this.DataLimits.Lower) && (this.CurrentValue <= this.DataLimits.Upper)) || ((this.DataLimits.SpecialEnabled) && (this.CurrentValue == this.DataLimits.Special)))
                {
                    DataStatus = Status.Valid;
                }
                else
                {
                    DataStatus = Status.Invalid;

                }
            }
            else
            {
                
                enumElement Enum;
                // The decimal is truncated to int before lookup, so 2.7 looks up option 2. A value
                // outside the int range throws OverflowException.
                if ((Enum = GetEnumByValue((int)this.CurrentValue)) == null)
                {
                    // Option1 and Option2 hit this branch only at zero.
                    if ((Name.Equals("Option1") || Name.Equals("Option2")) && CurrentValue == 0)
                    {
                        MessageBox.Show(String.Format("{0} cannot be set to nothing, please set {0} to something." + Environment.NewLine + "The application will now exit.", Name));
                    }
                    else if (Name.Equals("Variant"))
                    {
                        System.Windows.Forms.MessageBox.Show(String.Format("Incorrect device attached." + Environment.NewLine + "Application will now exit"));
                    }
                    else
                    {
                        MessageBox.Show(String.Format("Invalid enum selected for {0}." + Environment.NewLine + "Application will now exit.", Name));
                    }
                    // Application.Exit returns to this caller, so execution continues. The method
                    // returns Invalid without updating the stored DataStatus.
                    Application.Exit();
                    return Status.Invalid;
                }

                // A known option can still be invalid when a script has cleared its enumValid flag
                // through SetEnumValid.
                if (Enum.enumValid == false)
                {
                    DataStatus = Status.Invalid;
                }
                else
                {
                    DataStatus = Status.Valid;
                }
             
            }


            return DataStatus;
        }

        // enums can be identified either by index or by their actual value.  In this instance
        // the index generally refers to the selector index for which this user object is attached
        public enumElement GetEnumByValue( int EnumValue)
        {
            // Linear scan that returns the first element whose decimal value equals the int.
            foreach (enumElement TheEnumElement in enumList)
            {
                if (TheEnumElement.theEnum == EnumValue)
                {
                    return TheEnumElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the position in enumList, used as a selector index, or -1 when no option has the
        /// value.
        /// </summary>
        public int GetEnumIndexByValue(int EnumValue)
        {
            for (int IterationCount = 0; IterationCount < enumList.Count(); IterationCount++)
            {
                if (enumList[IterationCount].theEnum == EnumValue)
                {
                    return IterationCount;
                }
            }
            return -1;
        }

        // returns whether the current data is within the limits (ok) so the tabs can report this back to the parent.
        public bool isDataValid()
        {
            // Reads the stored DataStatus directly, so the forced-invalid flag is not consulted
            // here.
            bool result = false;
            if (enabled)
            {
                if (this.DataStatus == Status.Valid)
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }


        // view and edit DataItem permissions
        public bool IsReadable()
        {
            // WriteOnly and None items are not readable.
            if (Access == ModbusAccess.ReadOnly || Access == ModbusAccess.ReadWrite)
            {
                return true;
            }
            return false;
        }

        public bool IsWritable()
        {
            // ReadOnly and None items are not writable.
            if (Access == ModbusAccess.WriteOnly || Access == ModbusAccess.ReadWrite)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Changes only the first matching option and does nothing when none matches. The current
        /// value is not revalidated here.
        /// </summary>
        public void SetEnumValid(int EnumValue, bool Valid)
        {
            int IterCount = 0;
            for (IterCount = 0; IterCount < enumList.Count(); IterCount++)
            {
                if (enumList[IterCount].theEnum == EnumValue)
                {
                    enumList[IterCount].enumValid = Valid;
                    return;
                }
            }
        }

        public Result.Result UpdateEnum(enumElement EnumElement, decimal TheEnum, string TheText, string ExtraAttributes)
        {
            // Rewrites an existing element in place and marks it valid. If the attributes fail to
            // parse, the element keeps its old fields.
            return RegisterEnum(EnumElement,  TheEnum, TheText, true, ExtraAttributes);
        }

        public Result.Result RegisterEnum(decimal TheEnum, string TheText, string ExtraAttributes = null)
        {
           

            // Duplicate values are rejected before any attribute parsing, and nothing is added.
            Result.Result ErrorResult = new Result.Result(false);
            
            foreach (enumElement ExistingEnum in enumList)
            {
                if (ExistingEnum.theEnum == TheEnum)
                {
                    ErrorResult.ErrorMessage = String.Format("Duplicate Enum Value [{0}] found in [{1}]", ExistingEnum.theEnum, Name);
                    ErrorResult.Success = false;
                    DevMessageWindow.AddDevMessage(ErrorResult.ErrorMessage);
                    return ErrorResult;
                }
            }

            enumElement newEnu = new enumElement();
            // The element is added to enumList only when its attributes parse, and the caller gets
            // it back in UserObject.
            ErrorResult = UpdateEnum(newEnu, TheEnum, TheText, ExtraAttributes);
            if (ErrorResult.Success == true)
            {
                enumList.Add(newEnu);
                ErrorResult.UserObject = newEnu;
            }

            return ErrorResult;
        }

        private bool enumExists(decimal ValueToCheck)
        {
            // Exact decimal comparison against each option's value.
            foreach (enumElement Enum in enumList)
            {
                if (Enum.theEnum == ValueToCheck)
                {
                    return true;
                }
            }
            return false;
        }
  
        // Splits the string passed in as extra attributes based on a comma, then by each this again by an equals into a key and a value
        // Values are converted to decimal before being added to the extra attributes category
        // If they fail to convert they are added to the extra attributes category as a string
        public Result.Result SplitExtraAttributes(string ExtraAttributes, ref Dictionary<string,decimal> ExtraAttValues, ref Dictionary<string,string> ExtraAttStrings)
        {
            // Expects "key=value" pairs separated by commas. Numbers parsed with the invariant
            // culture go to the value dictionary and anything else goes to the string dictionary.
            // For example, "Min=1.5, Tag=@12, Eq=x=y" gives Min → 1.5, Tag → "12" as text and Eq →
            // "x=y".
            Result.Result ReturnResult = new Result.Result(false);
            if (ExtraAttributes != null && ExtraAttributes != "")
            {
                char[] charsToTrim = { ' ', '\r', '\n', '\t' };
                // Only the ends of the whole string are trimmed; the key of each pair is trimmed
                // below.
                ExtraAttributes = ExtraAttributes.Trim(charsToTrim);
                String[] Attributes = ExtraAttributes.Split(',');
                foreach (String att in Attributes)
                {
                  
                    // Splitting on the first '=' only lets a value contain '='.
                    String[] Parts = att.Split(new char[] { '=' }, 2);
                    Parts[0] = Parts[0].Trim();
                    try
                    {
                        // A part with no '=' has one element, so Parts[1] throws and the outer
                        // catch reports the missing value. A trailing comma produces an empty part
                        // that fails the same way.
                        decimal theValue = Decimal.Parse(Parts[1], CultureInfo.InvariantCulture);
                        try
                        {
                           ExtraAttValues.Add(Parts[0], theValue);
                        }
                        catch (Exception e)
                        {
                            ReturnResult.Success = false;
                            ReturnResult.ErrorMessage =string.Format("Cannot add ExtraAttribute {0} as it already exists in this enum element",Parts[0]);
                            ReturnResult.ExtraDetails = e.Message;
                            return ReturnResult;
                        }
                
                    }
                    catch(System.Exception)
                    {
                        if(Parts.Count() == 1)
                        {
                            ReturnResult.Success = false;
                            ReturnResult.ErrorMessage = string.Format("Cannot add ExtraAttribute {0}, missing value (must be in the format '[Key]=[Value]')", Parts[0]);
                            return ReturnResult;
                        }
                        else 
                        {
                            // A leading '@' keeps number-like text as a string: "@12" fails the
                            // decimal parse and is stored as "12".
                            if (Parts[1].IndexOf("@") == 0)
                            {
                                Parts[1] = Parts[1].Substring(1);
                            }
                        }
                          try
                          {
                              // A key that appears once as a number and once as text ends up in
                              // both dictionaries; a repeated string key fails.
                              ExtraAttStrings.Add(Parts[0], Parts[1]);
                          }
                          catch (Exception eee)
                          {
                              ReturnResult.Success = false;
                              ReturnResult.ErrorMessage = string.Format("Cannot add ExtraAttribute {0} as it already exists in this enum element" ,Parts[0]);

                              ReturnResult.ExtraDetails = eee.Message;
                              return ReturnResult;
                          }

                    }


                }
                ReturnResult.Success = true;
                return ReturnResult;
            }
            // Null or empty input succeeds and leaves both dictionaries empty.
            ReturnResult.Success = true;
            return ReturnResult;

        }
        public Result.Result RegisterEnum(enumElement TheElement, decimal TheEnum, string TheText, bool EnumValid, string ExtraAttributes = null)
        {
            // Parsing into fresh dictionaries leaves the element untouched on failure; on success
            // the element's attributes are replaced, not merged.
            Dictionary<string, decimal> att1 = new Dictionary<string, decimal>();
            Dictionary<string, string> att2 = new Dictionary<string, string>();

            Result.Result result = SplitExtraAttributes(ExtraAttributes, ref att1, ref att2);

            if (result.Success == true)
            {
                TheElement.theEnum = TheEnum;
                TheElement.theText = TheText;
                TheElement.enumValid = EnumValid;
                TheElement.extraAttributes = ExtraAttributes;
                TheElement.attributeValueList = att1;
                TheElement.attributeStringList = att2;
            }
            else
            {
                // Failures are logged to the dev window and passed back to the caller.
                DevMessageWindow.AddDevMessage(result.ErrorMessage + ": " + result.ExtraDetails);
            }
            return result;
            
        }

        /// <summary>
        //Returns the extra attribute string of the currently selected enum if present
        /// </summary>
        /// <param name="AttributeName"></param>
        /// <param name="FoundString"></param>
        /// <returns></returns>
        public bool GetSelectedEnumAttributeString(string AttributeName, ref string FoundString)
        {
            // The selected option is the first one whose value equals CurrentValue exactly. The
            // result is false when no option matches or the option lacks the attribute.
            foreach (enumElement currentEnum in enumList)
            {
                if (currentEnum.theEnum == CurrentValue)
                {
                    return currentEnum.GetExtraAttributeString(AttributeName, ref FoundString);
                }
            }
            return false;
        }
        public bool GetAttributeString(string AttributeName, ref string FoundString)
        {
            // Reads the item's own attribute dictionaries rather than those of the selected enum
            // option.
            if (attributeStringList.ContainsKey(AttributeName))
            {
                FoundString = attributeStringList[AttributeName];
                return true;
            }
            return false;
        }

        /// <summary>
        //Returns the extra attribute value of the currently selected enum if present
        /// </summary>
        /// <param name="AttributeName"></param>
        /// <param name="FoundValue"></param>
        /// <returns></returns>
        public bool GetSelectedEnumAttributeValue(string AttributeName, ref decimal FoundValue)
        {
            foreach (enumElement currentEnum in enumList)
            {
                if (currentEnum.theEnum == CurrentValue)
                {
                    return currentEnum.GetExtraAttributeValue(AttributeName, ref FoundValue);
                }
            }
            return false;
        }

        public bool GetAttributeValue(string AttributeName, ref decimal FoundValue)
        {
            // Same contract as GetAttributeString for numeric attributes.
            if (attributeValueList.ContainsKey(AttributeName))
            {
                FoundValue = attributeValueList[AttributeName];
                return true;
            }
            return false;
        }



        public string GetSelectedEnumText()
        {
            foreach (enumElement currentEnum in enumList)
            {
                if (currentEnum.theEnum == CurrentValue)
                {
                    return currentEnum.theText;
                }
            }
            DevMessageWindow.AddDevMessage(String.Format("DB009.3: Text not found for selected enum value: {0}",Name));
            // Callers receive the literal text "NOT FOUND" when CurrentValue matches no option.
            return "NOT FOUND";
        }

        public void RegisterLuaFunction(string KnockedOnBy, string LuaFunctionName, string CompleteLuaString)
        {
            // The script text is loaded only if no earlier registration loaded it.
            ensureLuaLoaded(CompleteLuaString);
            // One comma list can name several triggers, and each trimmed name gets its own entry
            // sharing the same function. For example, "Setup.Mode, Fixed" gives entries
            // "Setup.Mode" and "Fixed".
            string[] items = KnockedOnBy.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = items[i].Trim();
            }
            foreach (string KnockedOnByString in items)
            {
                LuaKnockedon luaK = new LuaKnockedon();
                luaK.Knockedonby = KnockedOnByString;
                luaK.LuaFunc = lua.GetFunction(LuaFunctionName);
                if (luaK.LuaFunc != null)
                {
                    KnockonList.Add(luaK);
                }
                else
                {
                    // Each trigger name whose function lookup fails is reported separately and
                    // skipped.
                    string msg = string.Format("Lua Function not found '{0}' as referenced by '{1}'", LuaFunctionName, Name);
                    DevMessageWindow.AddDevMessage(msg);
                }
            }

        }

        public void RegisterLuaDownloadFunction(string LuaFunctionName, string LuaValue, string CompleteLuaString)
        {
            // A later registration replaces the earlier download function and its arguments.
            LuaEvent NewLua = luaToEvent(LuaFunctionName, LuaValue, CompleteLuaString);
            DownLoadEvent.LuaFunc = NewLua.LuaFunc;
            DownLoadEvent.luaArgs = NewLua.luaArgs;

        }

        public void RegisterLuaUploadFunction(string LuaFunctionName, string LuaValue, string CompleteLuaString)
        {
            // A later registration replaces the earlier upload function and its arguments.
            LuaEvent NewLua = luaToEvent(LuaFunctionName, LuaValue, CompleteLuaString);
            UpLoadEvent.LuaFunc = NewLua.LuaFunc;
            UpLoadEvent.luaArgs = NewLua.luaArgs;


        }

        public void LuaKnockOnFunction(string GroupNameDotDataName = "All")
        {
            // The first "All" call permanently allows triggered knock-ons from then on.
            if (GroupNameDotDataName == "All")
            {
                controlsFinalised = true;
            }
            if (controlsFinalised)
            {
                foreach (LuaKnockedon KnockonInfo in KnockonList)
                {
                    if (KnockonInfo.Knockedonby == GroupNameDotDataName || GroupNameDotDataName == "All")
                    {
                        System.Console.WriteLine("LuaKnockOnFunction called for " + this.Name + " knocked on by " + GroupNameDotDataName);

                        // Knock-on functions get no arguments; they work through the registered
                        // globals such as SetLimits. Validation follows so the stored status
                        // reflects whatever the script changed.
                        KnockonInfo.LuaFunc.Call();
                        ValidateCurrentValue();

                        // The manager is notified only after it reports finalisation complete, so
                        // the initial "All" passes do not raise change notifications.
                        if (dataManagerHandle.FinalisationComplete)
                        {
                            dataManagerHandle.DataItemChanged(this);
                        }
                    }
                }
            }
        }

        private LuaEvent luaToEvent(string LuaFunctionName, string LuaValue, string CompleteLuaString)
        {
            ensureLuaLoaded(CompleteLuaString);
            // Values are split on commas and stored as untrimmed strings, so "a, b" gives "a" and
            // " b".
            string[] items = LuaValue.Split(',');
            List<object> LuaArgs = new List<object>();
            foreach (string TempItem in items)
            {
                LuaArgs.Add(TempItem);
            }
            
            object[] newArgs = LuaArgs.ToArray();
                        
            LuaEvent NewLuaEvent = new LuaEvent() { LuaFunc = lua.GetFunction(LuaFunctionName), luaArgs = newArgs };

            return NewLuaEvent;
        }

        private void ensureLuaLoaded(string CompleteLuaString)
        {
            // The first caller's script text is loaded; CompleteLuaString from any later call is
            // ignored.
            if(luaLoaded == false)
            {
                try
                {
                    lua.DoString(CompleteLuaString);
                }
                catch (LuaException ex)
                {
                    // The load error is rethrown with added guidance. luaLoaded stays false, so
                    // the next registration tries to load again.
                    throw(new LuaException("If error is because of \"unexpected symbol near'Ã¯'\" this could mean the file has hidden characters. Use an editor that does not use BOM format. " + Environment.NewLine + ex));
                }
                luaLoaded = true;
            }
        }
        private bool isMBWritable()
        {
            // Same test as IsWritable.
            if (Access == ModbusAccess.ReadWrite || Access == ModbusAccess.WriteOnly)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// A new Limits accepts 0 to 100 inclusive, with the special value 200 off until SpecialEnabled
    /// is set.
    /// </summary>
    public class Limits
    {

        // No its not the MILLIONS of Limits out there, its "Lower and Upper!!!!"
        // But lets call them this anyway just in case we have to do something bizarre in the future.
       public decimal Upper = 100;
       /// <summary>
       /// Defaults to 0.
       /// </summary>
       public decimal Lower;
       public decimal Special = 200;
       /// <summary>
       /// Special is only accepted by ValidateCurrentValue while this is true.
       /// </summary>
       public bool SpecialEnabled = false;
    }
}
