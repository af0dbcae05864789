using System.Linq;
using System.Xml.Linq;
using MiveNix;
using DataController;
using PluginInterface;
using ConfiguratorPluginInterface;
using CCUtils;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

/// <summary>
/// Implementation of a ComboBox and Label. Implements an extended comboox that allows 
/// individual elements of the comboBox to be deactivated. The remaining elements are enabled. 
/// Extensions for automatic dis/enabling upon datamanager state. 
/// </summary>
namespace ComboBoxPlugin
{
    #region Plugin
    /// <summary>
    /// Create a plugin to be able to add Custom Controls' constructs to
    /// Config_MXserver
    /// </summary>
    public class CALVIRIXComboBoxPlugin : iControlPlugin, iConfiguratorPlugin
    {
        // properties to be used by pluginloader to evaluate interfaces implemented in this plugin
        readonly string name = "ComboBox";
        /// <summary>
        /// This value is returned by GetPluginVersion for the plugin loader.
        /// </summary>
        readonly string version = "0.1";
        readonly string history = "";

        #region Handlers for Interface calls
        /// <summary>
        /// Get the PluginName
        /// </summary>
        /// <returns>plugin name</returns>
        public string GetPluginName()
        {
            // The loader identifies this plugin by this name.
            return this.name;
        }

        /// <summary>
        /// Plugin Version
        /// </summary>
        /// <returns></returns>
        public string GetPluginVersion()
        {
            return this.version;
        }

        /// <summary>
        /// Get the history of this file
        /// </summary>
        /// <returns>file version history string</returns>
        public string GetPluginHistory()
        {
            return this.history;
        }
        #endregion

        #region Interface for ConfigurationPluginmanager
        /// <summary>
        /// Create a control of ComboBox type according to the Xelement data read from the config file.
        /// </summary>
        /// <param name="WindowHandle">Form on which controls are placed</param>
        /// <param name="ControlManagerHandle">ControlManagerHandle to register all controls placed on Form.</param>
        /// <param name="ControlElement">Value to initialize the control's variable.</param>
        /// <param name="DataManagerHandle">Element to initialize the control's variable.</param>
        /// <param name="PropertyGridHandle">Property grid handle for configurator</param>
        public void CreateControl( Form WindowHandle                        //handle to Parent Form 
                                 , ControlManager ControlManagerHandle      //handle to ControlManager (added to list of registered controls)
                                 , XElement ControlElement                  //XML element containing Control Config data from config file
                                 , DataManager DataManagerHandle
                                 , PropertyGrid PropertyGridHandle)
        {
            ComboBoxAndLabel ControlHandle = new ComboBoxAndLabel(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);    //create a new control

            // The control is registered before its name and text are assigned, so the registration
            // call sees it unnamed.
            ControlManagerHandle.RegisterControl(ControlHandle);                        //Register control to ControlManager
            // Name and Text are read with the flag set to false. Comment and Tip are read with it
            // set to true.
            ControlHandle.Name = XMLHelper.GetElementString(ControlElement, "Name", false);
            ControlHandle.Text = XMLHelper.GetElementString(ControlElement, "Text", false);
            ControlHandle.Comment = XMLHelper.GetElementString(ControlElement, "Comment", true);
            ControlHandle.Tip = XMLHelper.GetElementString(ControlElement, "Tip", true);

            // if there are any override settings
            if (ControlElement.Elements("OverrideSettings").Any())
            {
                //  Go through all Override settings (if any) and setup control appropriately
                foreach (XElement OverrideElement in ControlElement.Elements("OverrideSettings").Elements())
                {
                    //  there are a few override options, depending on text length, which size to make semiautocalc ones
                    if (OverrideElement.Name.ToString().Equals("TextSize"))
                    {
                        // Width overrides read a "value" attribute, passing false as the last
                        // argument, the same flag used for Name and Text rather than the true used
                        // for Comment and Tip. When an override name repeats, the later element
                        // wins because each one calls the setter again.
                        ControlHandle.SetTextWidth(XMLHelper.GetAttributeInt(OverrideElement, "value", false));
                    }
                    else if (OverrideElement.Name.ToString().Equals("ActionSize"))
                    {
                        ControlHandle.SetActionWidth(XMLHelper.GetAttributeInt(OverrideElement, "value", false));
                    }
                    else if (OverrideElement.Name.ToString().Equals("TipSize"))
                    {
                        ControlHandle.SetTipWidth(XMLHelper.GetAttributeInt(OverrideElement, "value", false));
                    }
                    else if (OverrideElement.Name.ToString().Equals("OverallSize"))
                    {
                        ControlHandle.SetOverallWidth(XMLHelper.GetAttributeInt(OverrideElement, "value", false));
                    }
                    else if (OverrideElement.Name.ToString().Equals("AlwaysReadOnly"))
                    {
                        // AlwaysReadOnly is a flag element with no value attribute; its presence
                        // alone sets the mode.
                        ControlHandle.SetAlwaysReadOnly();
                    }
                }
                // Positions are recalculated only once, after all overrides have been applied. It
                // only happens when an OverrideSettings section exists, so without one the control
                // keeps its default layout.
                ControlHandle.RefreshControlPositions();
            }

            // link the control to its associated data item
            string ItemName = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Data", false);
            string GroupName = XMLHelper.GetAttributeString(ControlElement.Element("AssociatedData"), "Group", false);
            ControlHandle.LinkToData(ItemName, GroupName);

        }

        /// <summary>
        /// Create a control with the requested name
        /// </summary>
        /// <param name="WindowHandle">Form on which controls are placed</param>
        /// <param name="ControlManagerHandle">ControlManagerHandle to register all controls placed on Form.</param>
        /// <param name="ControlName">Type of the control to CreateControl</param>
        /// <param name="DataManagerHandle">Element to initialize the control's variable.</param>
        /// <param name="PropertyGridHandle">Property grid object for configurator</param>
        /// <returns>CCBaseControl created or null if none created</returns>
        public CCBaseControl CreateControl( Form WindowHandle                               //handle to Parent Form 
                                          , ControlManager ControlManagerHandle            //handle to ControlManager (added to list of registered controls)
                                          , string ControlName
                                          , DataManager DataManagerHandle
                                          , PropertyGrid PropertyGridHandle)
        {
            // This runs the same construction and registration as the XML path but applies no
            // overrides, sizes or data link.
            ComboBoxAndLabel ControlHandle = new ComboBoxAndLabel(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);    //create a new control

            ControlManagerHandle.RegisterControl(ControlHandle);                        //Register control
            ControlHandle.Name = ControlName;
            // Designer-created controls get placeholder description text, to be edited afterwards
            // in the property grid.
            ControlHandle.Text = "Description Here";
            return (ControlHandle);
        }
        #endregion

    }
    #endregion

    #region ComboBox Definitions
    /// <summary>
    /// Extended Combobox
    /// </summary>
    class ExtendedComboBox : ComboBox
    {
        //array containing comboBox items.
        struct ExtendedItem
        {
            //members
            public string ItemText;
            public enumElement ElementRef;
            public bool valid;

            //constructor
            public ExtendedItem(string Item_Text, enumElement EnumElement)
            {
                this.ItemText = Item_Text;
                this.ElementRef = EnumElement;
                // New entries start with valid set to true.
                this.valid = true;
            }
        }

        //Private Members
        private Color enabledColour;
        private Color disabledColour;

        #region Public Members
        /// <summary>
        /// This is the text colour used in OnDrawItem for entries drawn as enabled.
        /// </summary>
        public Color ColorEnabledItem
        {
            set
            {
                this.enabledColour = value;
            }
            get
            {
                return this.enabledColour;
            }
        }

        /// <summary>
        /// This is the text colour used in OnDrawItem for invalid entries, or for all entries while
        /// the control is disabled.
        /// </summary>
        public Color ColorDisabledItem
        {
            set
            {
                this.disabledColour = value;
            }
            get
            {
                return this.disabledColour;
            }
        }

        #endregion
        #region Public Methods

        //adds items -> reimplementing the AddItems(Range) is not possible.
        public void AddItem(string ItemText, enumElement EnumElement)
        {
            ExtendedItem item = new ExtendedItem(ItemText, EnumElement);
            // ExtendedItem is a struct, so the list holds a boxed copy. Changing the local item
            // after this line does not change the stored entry.
            this.Items.Add(item);
        }
        public int GetSelectedEnumValue()
        {
            // This needs a current selection holding an ExtendedItem. With nothing selected,
            // SelectedItem is null, and unboxing null to the struct throws.
            return ((int)((ExtendedItem)this.SelectedItem).ElementRef.theEnum);
        }
        #endregion
        #region Private functions

        //Handle the drawing of the items.
        protected override void OnDrawItem(DrawItemEventArgs e)
        {

            //Draw Background default.
            e.DrawBackground();
            //Enable Antialising on graphics part.
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            //Check is there still items.
            if (e.Index < 0) return;
            // Every entry is cast to ExtendedItem, so all items must be added through AddItem; an
            // item added directly to Items would make this cast throw while drawing.
            string Item = ((ExtendedItem)this.Items[e.Index]).ItemText;
            //Prepare the brush.
            System.Drawing.SolidBrush BrushItemFont;

            // An item is greyed when its enum element reports itself invalid or when the whole
            // control is disabled, so a disabled drop-down shows every entry in the disabled
            // colour regardless of each element's own state.
            if (!((ExtendedItem)this.Items[e.Index]).ElementRef.enumValid || this.Enabled == false)
            {
                BrushItemFont = new System.Drawing.SolidBrush(this.disabledColour);
            }
            else
            {
                BrushItemFont = new System.Drawing.SolidBrush(this.enabledColour);
            }

            //Draw the text.
            e.Graphics.DrawString(Item, this.Font, BrushItemFont, e.Bounds.X, e.Bounds.Y);
            BrushItemFont.Dispose();
            //continue doing the default part.
            base.OnDrawItem(e);
        }
        #endregion

    }
    #endregion

}
