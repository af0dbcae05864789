/*
 * Describes one device model to a host framework by handing out assets embedded in the assembly's
 * resources. It reports a fixed name, version and the one part number it supports. It parses the
 * data-definition and GUI-layout XML into documents, decodes the Lua script bytes as UTF-8, and
 * finds bitmaps by key. The two writer methods instead open new XML files on disk for the caller
 * to fill.
 */
using System.Drawing;
using DebugControls;
using System.Text;
using System.Globalization;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Xml.Linq;


namespace DIN_Rail_Over_Temperature_ControllerNS
{
    public class DIN_Rail_Over_Temperature_Controller   : DeviceInterface.iDevicePlugin, ConfiguratorPluginInterface.iConfiguratorPlugin
    {

        public override string ToString()
        {
             return name;
        }

        private readonly string name = "1030 Over Temperature Controller";
        private readonly string version = "1.1";
        private readonly string description = "";
        private readonly string history = "";

        #region Standard interface required by the frame work.

        public string GetPluginName()
        {
            return name;
        }

        public string Filename { get; set; }

        public string GetPluginVersion()
        {
            return version;
        }

        public string GetPluginDescription()
        {
            return description;
        }

        public string GetPluginHistory()
        {
            return history;
        }
        #endregion

        #region Supported device search

        //string of MaxVUs that this dashboard supports (part number).
        protected string[] supportedBrands = new string[]{ MAXVU_Rail_Limiter };

        /// <summary>
        /// Returns the field's array itself, so a caller that changes an element changes what later
        /// calls return.
        /// </summary>
        public string[] getSupportedBrands()
        {
            return supportedBrands;
        }
        
        #endregion

        #region XML data retrieve functions

        private const string MAXVU_Rail_Limiter = "1030_DIN_Rail_Over_Temperature_Controller" ;

        /// <summary>
        /// Each call parses the resource again, so callers get an independent document; malformed
        /// XML makes Load throw an XmlException.
        /// </summary>
        public XDocument getXML_Data_ToRead()
        {
            string resourcestring = Properties.Resources.DataDefinitions;

            XmlReader reader = XmlReader.Create(new StringReader(resourcestring));
            XDocument doc = XDocument.Load(reader);
            return doc;
        }

        public XDocument getXML_GUI_ToRead()
        {
            string resourcestring = Properties.Resources.GuiLayout;

            XmlReader reader = XmlReader.Create(new StringReader(resourcestring));
            XDocument doc = XDocument.Load(reader);
            return doc;
        }

        /// <summary>
        /// Creates or overwrites this fixed file name relative to the process's current directory
        /// on every call. The caller owns the writer and must close or dispose it to flush output
        /// and release the file.
        /// </summary>
        public XmlWriter getXML_Data_ToWrite()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineChars = "\r\n";
            
            XmlWriter xmlwriter = XmlWriter.Create("A_Data_Writer_Test.xml", settings);// This object writes to the XML file.
            
            return xmlwriter;
        }

        /// <summary>
        /// Matches the data writer except for the file name; setting CheckCharacters to true
        /// repeats its default.
        /// </summary>
        public XmlWriter getXML_GUI_ToWrite()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CheckCharacters = true;
            settings.NewLineChars = "\r\n";
            
            XmlWriter xmlwriter = XmlWriter.Create("A_GUI_Writer_Test.xml", settings);// This object writes to the XML file.
            
            return xmlwriter;
        }

        #endregion


        #region LUA strings ref

        public string getLUA_ToRead()
        {
            // Encoding.UTF8.GetString does not strip a leading byte order mark, so one stored in
            // the resource stays in the returned code.
            string luaCode = System.Text.Encoding.UTF8.GetString(Properties.Resources.LuaScripts);
           
            return luaCode;
        }

        #endregion


        #region Storage configurations

        public System.Drawing.Bitmap getResourceImage(string ImageName)
        {
            // Enumerates the resource set resolved for the current UI culture, falling back to a
            // parent culture's set when needed.
            System.Resources.ResourceSet resourceSet = Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);
            foreach (System.Collections.DictionaryEntry entry in resourceSet)
            {
                // Keys must match exactly, including case.
                if (string.Compare(entry.Key.ToString(), ImageName) == 0)
                {
                    // A resource with the right key but not a bitmap is skipped.
                    if (string.Compare(entry.Value.GetType().ToString(), "System.Drawing.Bitmap") == 0)
                    {
                        return (System.Drawing.Bitmap)entry.Value;
                    }
                }
            }
            // Logs the miss and returns null, so callers must check the result.
            DebugControls.DevMessageWindow.AddDevMessage(string.Format("missing expected resource {0}", ImageName));
            return null;
        }
        #endregion

    }

}
