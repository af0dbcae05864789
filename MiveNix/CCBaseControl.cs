using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design;
using System.Xml;
using System.ComponentModel;


using DataController;

namespace MiveNix
{
    /// <summary>
    /// Base for configuration controls bound to one DataItem. Derived classes register the data
    /// types they accept with the Set*Support methods before calling LinkToData, which refuses to
    /// link while that list is empty.
    /// </summary>
    public class CCBaseControl : UserControl
    {
        /// <summary>
        /// This struct must be supported by all Rebui Guieditor controls to successfully transfer the current controls status to the modbus Interface
        /// </summary>
        public struct communicationData
        {
            /// <summary>
            /// Status of the control if the data has been able to be transfered to the modbus memeber banks
            /// </summary>
            public Status controlStatus;

            /// <summary>
            /// Value to be transfered in decimal. Values will range from uint16.Min to [u]int32.Max.
            /// So they might need to be resized or cast before presentation. Be carefull if converting to
            /// signed values from unsigned as -ve values will wrap. (NOTE: Preset -ve values into memory banks)
            /// </summary>
            public decimal controlValue;

            /// <summary>
            /// Flag to indicate if the value changed is writable externally via modbus or not.
            /// If false then the system will know that it cannot write to the memory bank
            /// this is only for monitoring purposes.
            /// </summary>
            public bool controlisWritable;

            /// <summary>
            /// Indicates the method of un-network modus access to the value
            /// </summary>
            public ModbusAccess controlAccess;

            /// <summary>
            /// Variable required for all control transfers to the modbus network.
            /// Indicates the type of value we wish to transfer in the uint16 Memory Banks.
            /// </summary>
            public ModbusType controlType;

            /// <summary>
            /// Address of the control to transfer to. AddressRange from 1-65,535 as modbus addressing is 1 based
            /// </summary>
            public ushort controlAddress;
        }

        /// <summary>
        /// Represents a control on a specific modbus address, access type and value type
        /// </summary>
        public class ModbusDefinition
        {
            private ushort modbusAddress;
            public ushort Address { get { return modbusAddress; } }
            private ModbusAccess modbusAccess;
            public ModbusAccess Access { get { return modbusAccess; } }
            private ModbusType modbusType;
            public ModbusType Type { get { return modbusType; } }

            /// <summary>
            /// The address, access and type are fixed here; the class exposes only getters, so they
            /// cannot change afterwards.
            /// </summary>
            public ModbusDefinition(ushort ModbusAddress, ModbusAccess ModbusAccess, ModbusType ModbusDataType)
            {
                modbusAddress = ModbusAddress;
                modbusAccess = ModbusAccess;
                modbusType = ModbusDataType;
            }
        }

        /// <summary>
        /// Extends the propertygird edit button for the controls datatype
        /// </summary>
        public class StringEditor : System.Drawing.Design.UITypeEditor
        {
            /// <summary>
            /// Modal makes the property grid show a button that opens the dialog in EditValue.
            /// </summary>
            public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return System.Drawing.Design.UITypeEditorEditStyle.Modal;
            }
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // A null value is passed on as null, because calling ToString on null would throw.
                using (StringEditorForm EditForm = new StringEditorForm((value == null) ? null : value.ToString()))
                {
                    EditForm.ShowDialog();

                    // The edited value is read from the form's text box after the modal dialog
                    // returns.
                    return (value = EditForm.textBox1.Text);
                }
            }
        }

        /// <summary>
        /// Extends the propertygird edit button for the controls datasselector
        /// </summary>
        public class DataSelectorForm : System.Drawing.Design.UITypeEditor
        {
            public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return System.Drawing.Design.UITypeEditorEditStyle.Modal;
            }
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // context.Instance is the object shown in the property grid. It must implement
                // IControlSettings to supply the data manager and the supported types.
                IControlSettings BaseSettingsInterface = context.Instance as IControlSettings;

                if (BaseSettingsInterface == null)
                {
                    MessageBox.Show("A Controls editable settings class MUST inherit from IControlSettings interface.", "Interface not inherited from", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Returning the incoming value leaves the property unchanged.
                    return value;
                }

                using (CCUtils.DataSelector DataSelectorForm = new CCUtils.DataSelector())
                {
                    // The value must be a DataItem or null; any other type throws InvalidCastException
                    // here.
                    DataItem OldValue = (DataItem)value;

                    DataSelectorForm.SetDataManagerAndDataItem(BaseSettingsInterface.DataManagerHandle, OldValue, BaseSettingsInterface.SupportedTypes);
                    DataSelectorForm.ShowDialog();

                    // Only OK replaces the item; cancelling or closing the dialog keeps the previous
                    // one.
                    if(DataSelectorForm.DialogResult == DialogResult.OK)
                        return DataSelectorForm.GetSelectedItem();
                }

                return value;
            }
        }

        /// <summary>
        /// Called so the section header can redraw when this control's validity changes.
        /// </summary>
        public delegate void RefreshSection();

        /// <summary>
        /// Static, so it is shared by every instance: at most one control is selected at a time,
        /// and the paint handler compares against it.
        /// </summary>
        private static Control selectedControl = null;

        /// <summary>
        /// Gap in pixels left of, and between, the text, action and tip parts.
        /// </summary>
        private const int CTRL_X_SPACER = 5;

        private List<ModbusType> supportedDataTypes = new List<ModbusType>();

        private Control controlToDrawHighlightOn;
        public PropertyGrid PropertyGridHandle;
        private DataManager dataManagerHandle;
        private object controlSettings;
        private DataItem linkedData;
        /// <summary>
        /// Starts false, so the first ValidStatus of true counts as a change.
        /// </summary>
        private bool previousStatus;
        private RefreshSection sectionHeaderRefresh;
        private Control textControl;
        private Control actionControl;
        private Control tipControl;
        private string propertysComment;
        public bool HasCustomBackground;
        public bool HasAlwaysReadOnly;

        public string Comment { get { return propertysComment; } set { propertysComment = value; } }

        /// <summary>
        /// With no tip control and no text control set, Tip and Text both read and write the same
        /// base.Text.
        /// </summary>
        public virtual string Tip
        {
            set
            {
                if (tipControl != null)
                    tipControl.Text = value;
                else
                    base.Text = value;
            }
            get
            {
                if (tipControl != null)
                    return tipControl.Text;
                else
                    return base.Text;
            }
        }

        public override string Text
        {
            set
            {
                if (textControl != null)
                    textControl.Text = value;
                else
                    base.Text = value;
            }
            get
            {
                if (textControl != null)
                    return textControl.Text;
                else
                    return base.Text;
            }
        }

        public DataManager DataManagerHandle { get { return dataManagerHandle; } }
        public List<ModbusType> SupportedDataTypes { get { return supportedDataTypes; } }
        public DataItem LinkedDataItem { get { return linkedData; } set { linkedData = value; } }

        /// <summary>
        /// Null when no data item is linked.
        /// </summary>
        public BindingList<enumElement> LinkedData_EnumList
        {
            get
            {
                if (linkedData == null)
                    return null;
                else
                    return linkedData.enumList;
            }
        }

        #region Constructors

        public CCBaseControl(DataManager DataManagerHandle)
        {
            InitializeComponent();
            dataManagerHandle = DataManagerHandle;
        }

        /// <summary>
        /// DesignMode is not yet set while a constructor runs, so the LicenseManager check is what
        /// detects the designer. At runtime this constructor always throws.
        /// </summary>
        public CCBaseControl()
        {
            InitializeComponent();

            if (DesignMode == true)
                return;

            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            throw new NotSupportedException("Do not call at runtime - Implemented for designer only");
        }

        #endregion

        #region Property setters

        /// <summary>
        /// Allows another class to set this controls section Refresh event handler
        /// </summary>
        /// <param name="func"></param>
        public void SetSectionHeaderRefreshFunction(RefreshSection func)
        {
            sectionHeaderRefresh = func;
        }


        /// <summary>
        /// This controls if the section the control is in, in the PC-BUI is to change colour
        /// If there is a change between true and false for this control,
        /// but there is no RefreshSection delegate set and the finalistaion has been completed
        /// then an exception will be thrown, 
        /// This allows for uncaught null delegates to be thrown as an exception in debug mode
        /// </summary>
        public bool ValidStatus
        {
            set
            {
                // Only a change of value acts; setting the same value again does nothing.
                if (previousStatus != value)
                {
                    if (sectionHeaderRefresh != null)
                        sectionHeaderRefresh();
                    else if (dataManagerHandle.FinalisationComplete == true)
                        throw new MissingMethodException("Delegate sectionHeaderRefresh not set Or Control does not have a section");

                    previousStatus = value;
                }
            }
        }

        /// <summary>
        /// These Set*Support methods can be called repeatedly without adding duplicates to the
        /// list.
        /// </summary>
        protected void SetEnumSupport()
        {
            if (!supportedDataTypes.Contains(ModbusType.Enum16))
                supportedDataTypes.Add(ModbusType.Enum16);
        }

        protected void SetFloatSupport()
        {
            if (!supportedDataTypes.Contains(ModbusType.Float))
                supportedDataTypes.Add(ModbusType.Float);
        }

        protected void SetSInt16Support()
        {
            if (!supportedDataTypes.Contains(ModbusType.SInt16))
                supportedDataTypes.Add(ModbusType.SInt16);
        }

        protected void SetUInt16Support()
        {
            if (!supportedDataTypes.Contains(ModbusType.UInt16))
                supportedDataTypes.Add(ModbusType.UInt16);
        }

        protected void SetStringSupport()
        {
            if (!supportedDataTypes.Contains(ModbusType.String))
                supportedDataTypes.Add(ModbusType.String);
        }

        #endregion

        #region Data Interface functions

        /// <summary>
        /// Links the control to a data group and reports if it cannot get a match.
        /// </summary>
        /// <param name="AssociatedData"></param>
        /// <param name="AssociatedGroup"></param>
        /// <returns>A boolean for if the link succeeds. False = fail</returns>
        public bool LinkToData(string AssociatedData, string AssociatedGroup)
        {
            // The link fails here only when both names are null; if just one is null, the lookup
            // below still runs.
            if (AssociatedData == null && AssociatedGroup == null)
            {
                DebugControls.DevMessageWindow.AddDevMessage("Control '" + Name + "' is missing AssociatedData");
                return false;
            }

            if (supportedDataTypes.Count == 0)
            {
                DebugControls.DevMessageWindow.AddDevMessage(String.Format("ControlType '{0}' has no supported data types. Must have at least one. Use Set[Int16]Support functions", this.ToString()));
                return false;
            }

            // The group is passed first, then the data name.
            DataItem LinkedData = dataManagerHandle.FindDataItem(AssociatedGroup, AssociatedData);

            if (LinkedData == null)
            {
                // The arguments are ordered so the message reads group:data, using {2} then {1}.
                DebugControls.DevMessageWindow.AddDevMessage(String.Format("Control '{0}' references data item '{2}:{1}' which is not present in the system",
                           Name, AssociatedData, AssociatedGroup));
                return false;
            }

            if (!supportedDataTypes.Contains(LinkedData.Type))
            {
                DebugControls.DevMessageWindow.AddDevMessage(String.Format("Control '{0}' does not support the data type '{3}' of the referenced data item '{2}:{1}'",
                           Name, AssociatedData, AssociatedGroup, LinkedData.Type.ToString()));
                return false;
            }


            // Assigned only after every check passes. A failed link leaves any earlier link in
            // place.
            linkedData = LinkedData;
            return true;
        }

        public bool LinkedDataExists()
        {
            if (linkedData == null)
                return false;

            return true;
        }

        /// <summary>
        /// Requires a linked item; call LinkedDataExists first.
        /// </summary>
        public bool GetLinkedData_Enabled()
        {
            return linkedData.GetEnabled();
        }

        public Status GetLinkedData_Status()
        {
            return linkedData.GetDataStatus();
        }

        /// <summary>
        /// Same as GetLinkedData_Decimal with value cast to ushort.
        /// 
        /// WARING: value is unprotected and may wrap when cast from Decimal to UInt16.
        /// </summary>
        /// <returns></returns>
        public ushort GetLinkedData_UInt16()
        {
            // The decimal to ushort cast drops the fraction (12.7 becomes 12). Values outside 0 to
            // 65535 throw OverflowException.
            return (ushort)GetLinkedData_Decimal();
        }

        /// <summary>
        /// Get the current value of the linked data as decimal.
        /// </summary>
        /// <returns></returns>
        public decimal GetLinkedData_Decimal()
        {
            // Returns 0 when unlinked, which cannot be told apart from a real zero.
            if (linkedData == null)
                return 0;

            return linkedData.GetCurrentValue();
        }

        /// <summary>
        /// Returns a limits object which represents the limits of the linked data item in its base type.
        /// </summary>
        /// <returns></returns>
        public Limits GetLinkedDataLimits_Decimal()
        {
            return linkedData == null ? null : linkedData.GetValueLimits();
        }

        /// <summary>
        /// Get the current value of the linked data item as string.
        /// </summary>
        /// <returns></returns>
        public string GetLinkedData_String()
        {
            // Returns this placeholder text rather than null when no item is linked.
            if (linkedData == null)
                return "NO LINKED DATA";

            return linkedData.GetCurrentStringValue();
        }

        public Status SetLinkedData_UInt16(ushort ValueToSet)
        {
            // The ushort widens to decimal without loss, and the value is committed.
            return SetLinkedDataAndCommit_Decimal(ValueToSet);
        }

        public Status SetLinkedDataAndCommit_Decimal(decimal ValueToSet)
        {
            if (linkedData == null)
                return Status.Invalid;

            Status status = linkedData.SetCurrentValueAndCommit(ValueToSet, false);

            // This needs to be call to issure the value is set if a different kind of refresh is set
            if(sectionHeaderRefresh != null)
                sectionHeaderRefresh();

            return status;
        }

        /// <summary>
        /// Sets the value without committing it and without refreshing the section header.
        /// </summary>
        public Status SetLinkedData_Decimal(Decimal ValueToSet)
        {
            if (linkedData == null)
                return Status.Invalid;

            return linkedData.SetCurrentValue(ValueToSet, false);
        }

        /// <summary>
        /// Requires a linked item.
        /// </summary>
        public bool IsInvalidForced()
        {
            return linkedData.ForcedInvalid;
        }

        #endregion

        #region Specialisable fuctions

        /// <summary>
        /// Brings the exposed properties of this control to the edit window by clicking the control.
        ///
        /// **WARNING** Property Grid Handle must be shared gobally so that only one property can be edited at a time***
        /// Also the control is provided for drawing onto so that the control can reflect the "selected" state.
        /// </summary>
        ///<param name="PropertyGridHandle">A handle to the global propertygrid.</param>
        ///<param name="SettingsClass">This must be the same class as the one being initialised in the propertygrid.</param>
        ///<param name="SelectableControls">The controls that select this control when clicked. The selection is drawn on this control.</param>
        protected void InitialiseEditableControl(PropertyGrid PropertyGridHandle, object SettingsClass, List<Control> SelectableControls)
        {
            // With a property grid, a click selects this control for editing. Without one, gaining
            // focus runs the same handler, which then only shows the help text.
            if (PropertyGridHandle != null)
            {
                controlSettings = SettingsClass;
                this.PropertyGridHandle = PropertyGridHandle;
                // The highlight is always drawn on this control. Its Paint handler is attached
                // only if this control is itself in SelectableControls.
                controlToDrawHighlightOn = this;

                foreach (Control control in SelectableControls)
                {
                    control.Click += new EventHandler(CCBaseControl_Click);

                    if (controlToDrawHighlightOn == control)
                        control.Paint += CCBaseControl_PaintSelection;
                }
            }
            else
            {
                foreach (Control control in SelectableControls)
                    control.GotFocus += CCBaseControl_Click;
            }
        }

    /// <summary>
    /// This should be called prior to the control being set as editable.
    /// 
    /// This is so that if an controls property holds any values from a previous control it will correct itself to avoid
    /// Memory mismatch.
    /// </summary>
    public bool ConfigurationRefresh { get { return true; } }

        /// <summary>
        /// Clears the selection that will edited in the property grid
        /// </summary>
        public static void ClearSelection()
        {
            // Does not repaint; a dashed border already drawn stays until the form next refreshes.
            selectedControl = null;
        }

        /// <summary>
        /// Let's the control know it's handles
        /// </summary>
        /// <param name="TextControl"></param>
        /// <param name="ActionControl"></param>
        /// <param name="TipControl"></param>
        public void SetControlHandles(Control TextControl, Control ActionControl, Control TipControl)
        {
            textControl = TextControl;
            actionControl = ActionControl;
            tipControl = TipControl;
        }

        /// <summary>
        /// Set the width of the text area
        /// </summary>
        /// <param name="Width"></param>
        public virtual void SetTextWidth(int Width)
        {
            textControl.Width = Width;
        }

        /// <summary>
        /// Set the width of the actions area
        /// </summary>
        /// <param name="Width"></param>
        public virtual void SetActionWidth(int Width)
        {
            actionControl.Width = Width;

        }

        /// <summary>
        /// Set the width of the hint area
        /// </summary>
        /// <param name="Width"></param>
        public virtual void SetTipWidth(int Width)
        {
            tipControl.Width = Width;

        }

        /// <summary>
        /// Set the width of the control
        /// </summary>
        /// <param name="Width"></param>
        public virtual void SetOverallWidth(int Width)
        {
            this.Width = Width;
        }

        /// <summary>
        /// Set the general colour of the control
        /// </summary>
        /// <param name="ColourToUse"></param>
        public virtual void SetBackGroundColour(Color ColourToUse)
        {
            this.BackColor = ColourToUse;
            HasCustomBackground = true;
        }

        public virtual void SetAlwaysReadOnly()
        {
            actionControl.Enabled = false;
            HasAlwaysReadOnly = true;
        }

        /// <summary>
        /// Refresh the positions of the primary Control sections
        /// </summary>
        public virtual void RefreshControlPositions()
        {
            // Lays the parts out left to right. For example, a text width of 100 puts the action
            // at 5+100+5=110, and an action width of 80 puts the tip at 110+80+5=195. Placing the
            // action reads textControl, and placing the tip reads actionControl.
            if (textControl != null)
                textControl.Left = CTRL_X_SPACER;
            if (actionControl != null)
                actionControl.Left = textControl.Left + textControl.Width + CTRL_X_SPACER;
            if (tipControl != null)
                tipControl.Left = actionControl.Left + actionControl.Width + CTRL_X_SPACER;
        }

        /// <summary>
        /// This write the required XML in the OnSave function to write the config of the inheritted object out to the GUIConfig.XML
        /// </summary>
        /// <param name="xmlWriter"></param>
        public virtual void WriteSettingsXML(XmlWriter xmlWriter)
        {
            // Derived controls must override this; the base version always throws.
            throw new NotImplementedException("Function to be overridden");
        }

        /// <summary>
        /// This finalises the control to take on the control Configuration_Load has read from the GUIConfig
        /// </summary>
        public virtual void FinaliseControl()
        {
            // The base version only logs a message.
            DebugControls.DevMessageWindow.AddDevMessage("finaliseControl function not overridden for control: " + this.GetType().ToString());
        }

        /// <summary>
        /// This function is called when all controls are finalised. 
        /// This is to be used for linked controls which need all other controls to be already instantiated.
        /// </summary>
        public virtual void AllControlsFinalised()
        {
        }

        /// <summary>
        /// This function setups up the individual controls during the system refresh.
        /// </summary>
        public virtual void RefreshControlWithData()
        {
            DebugControls.DevMessageWindow.AddDevMessage("RefreshControlWithData function not overridden for control: " + this.GetType().ToString());
        }

        /// <summary>
        /// This function sets the enable or disable state of the underlying controls
        /// </summary>
        /// <param name="Enable"></param>
        public virtual void EnableControl(bool Enable)
        {
            DebugControls.DevMessageWindow.AddDevMessage("EnableControl function not overridden for control: " + this.GetType().ToString());
        }

        /// <summary>
        /// This function is passed the dataitem if synchronised is true in the config file
        /// corresponding to the linkeddata for this class.
        /// </summary>
        /// <param name="ChangedDataItem"></param>
        public virtual void DataItemHasChanged(DataItem ChangedDataItem)
        {
            // Compares by reference, so only a change to this control's own item triggers a
            // refresh.
            if(ChangedDataItem == linkedData)
                RefreshControlWithData();
        }

        /// <summary>
        /// Virtual function to update the control without refreshing underlying linked data
        /// </summary>
        /// <param name="value"></param>
        public virtual void updateControl(decimal value)
        {
            return;
        }

        #endregion

        public virtual int GetDecimalPosition()
        {
            return 0;
        }

        #region Local Control Stuff

        /// <summary>
        /// Selection drawer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CCBaseControl_PaintSelection(object sender, PaintEventArgs e)
        {
            // Draws only when a grid is in use and this control holds the static selection.
            if (PropertyGridHandle != null && selectedControl == this)
            {
                int borderSize = 2;
                float[] dashPattern = { 1, 1 };

                Color borderColour = Color.Black;
                Size controlSize = this.Size;
                Rectangle selectedRectangle = new Rectangle();
                // Shrinks the rectangle by the border size and offsets it by half, so the 2-pixel
                // stroke stays within the control. For example, a 200x30 control gets a 198x28
                // rectangle at (1,1).
                selectedRectangle.Size = new Size(controlSize.Width - borderSize, this.Size.Height - borderSize);
                selectedRectangle.Location = new Point(borderSize / 2, borderSize / 2);

                using (Pen drawPen = new Pen(borderColour, borderSize))
                {
                    drawPen.DashPattern = dashPattern;
                    e.Graphics.DrawRectangle(drawPen, selectedRectangle);
                }
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CCBaseControl
            // 
            this.Name = "CCBaseControl";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Control selector. Passes the handle to the property grid set out in initialiseEditablecontrol.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CCBaseControl_Click(object sender, EventArgs e)
        {
            if (PropertyGridHandle != null)
            {
                // Shows the settings object registered in InitialiseEditableControl.
                PropertyGridHandle.SelectedObject = controlSettings;
                selectedControl = controlToDrawHighlightOn;
                // Refreshes the whole form, so the previously selected control loses its border
                // and this one gains it.
                FindForm().Refresh();

            }
            // Runs with or without a grid. The help text is sent as "Text,Description"; a control
            // with no linked item, such as a CheckBoxControl, sends its text alone.
            dataManagerHandle.ShowHelpText(Text + "," + ((linkedData == null) ? "" : linkedData.Description));
        }

        #endregion
    }
}
