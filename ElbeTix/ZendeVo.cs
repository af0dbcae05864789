/*
 * Presents one rail limiter to a host as both a device plugin and a configurator plugin, answering
 * with a fixed name, version, description and single supported brand. The data definitions and GUI
 * layout are parsed from embedded resource strings into a new XDocument on every call, and the Lua
 * script is decoded from embedded bytes. The two write methods each open an indented XmlWriter on
 * a fixed file name, leaving the writing and disposal to the caller. Images are found by scanning
 * the resource set for the current UI culture.
 */
using System.Xml.Linq;
using System.Text;
using System.Xml;

using DeviceInterface;
using ConfiguratorPluginInterface;
using System.Resources;
using System.Globalization;
using System.Collections;

using System.Drawing;



using ElbeTix.Properties;

using DebugControls;

namespace ElbeTix
{
    public class ZendeVo : iDevicePlugin, iConfiguratorPlugin
    {
        private readonly string name = "PrireLin - Rail Limiter";
        private readonly string version = "0.1";
        private readonly string description = "Limiter PrireLin Rail Controller.";
        private readonly string history = "";
        /// <summary>
        /// Uses the constant declared just below; a const is fixed at compile time, so the order of
        /// these declarations does not matter.
        /// </summary>
        protected string[] supportedBrands = { PRIRELIN_Rail_Limiter };
        private const string PRIRELIN_Rail_Limiter = "PrireLin Rail Limiter";


        public override string ToString() { return name; }

        #region iConfiguratorPlugin Members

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

        /// <summary>
        /// Hands back the same array instance, so a caller that changes its elements changes this
        /// plugin's list.
        /// </summary>
        public string[] getSupportedBrands()
        {
            return supportedBrands;
        }


        public XDocument getXML_Data_ToRead()
        {
            string xmldata = Resources.DataDefinitions;

            // The string is read through an XmlReader, so each call parses the resource again and
            // returns its own document.
            XmlReader reader = XmlReader.Create(new System.IO.StringReader(xmldata));
            XDocument doc2 = XDocument.Load(reader);

            return doc2;



        }

        public XDocument getXML_GUI_ToRead()
        {
            string xmldata = Resources.GuiLayout;
            XmlReader reader = XmlReader.Create(new System.IO.StringReader(xmldata));
            XDocument doc2 = XDocument.Load(reader);
            return doc2;
        }

        public XmlWriter getXML_Data_ToWrite()
        {

            //Setting up the writer - need this data as we will customise further down.  

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineChars = "\r\n";
            // Given a relative path, the file is created or overwritten in the current working
            // directory, and the output is only flushed when the caller closes the writer.
            XmlWriter writer = XmlWriter.Create("A_Data_Writer_Test.xml", settings);
            return writer;

        }

        public XmlWriter getXML_GUI_ToWrite()
        {
            //Setting up the writer - need this data as we will customise further down.  
            
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CheckCharacters = true;
            settings.NewLineChars = "\r\n";
            XmlWriter writer = XmlWriter.Create("A_GUI_Writer_Test.xml", settings);
            return writer;
        }
        public string getLUA_ToRead()
        {
            // The embedded bytes are decoded as UTF-8.
            string LUACode = Encoding.UTF8.GetString(Resources.LuaScripts);

            return LUACode;

        }



        #endregion


        #region Image Gathering Method
        public Bitmap getResourceImage(string ImageName)
        {
            // Both flags true let the resource set be loaded on demand and fall back to parent
            // cultures when the current UI culture has no set of its own.
            foreach (DictionaryEntry de in Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true))
            {
                // The match needs the key and the value's full type name to be equal;
                // string.Compare here is case-sensitive and culture-aware.
                if (string.Compare(de.Key.ToString(), ImageName) == 0
                     && string.Compare(de.Value.GetType().ToString(), "System.Drawing.Bitmap") == 0)
                {
                    return (Bitmap)de.Value;
                }
            }

            // When nothing matches, a developer message is logged and null is returned, so callers
            // must check for null.
            DevMessageWindow.AddDevMessage(string.Format("missing expected resource {0}", ImageName));
            return null;

        }
        #endregion

    }
}
