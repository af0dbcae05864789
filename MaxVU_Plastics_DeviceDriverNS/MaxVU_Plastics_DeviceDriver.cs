/*
 * Exposes an extrusion temperature controller as a plugin that reports a fixed name, version,
 * description and brand, and hands out its embedded data-definition XML, GUI-layout XML, Lua
 * script and images. The read methods parse a fresh XDocument from a resource string on every
 * call. The write methods create XmlWriters over fixed file names, and the caller owns them.
 */
namespace MaxVU_Plastics_DeviceDriverNS
{
    using System;
    using System.Linq;
    using System.Text;
    using DeviceInterface;
    using ConfiguratorPluginInterface;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using System.Globalization;
    using System.Resources;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Imaging;

    using DebugControls;


    public class MaxVU_Plastics_DeviceDriver : iDevicePlugin, iConfiguratorPlugin
    {
        /// <summary>
        /// The only brand that getSupportedBrands reports. It is a different string from the
        /// display name below.
        /// </summary>
        private const string MAXVU_Plastics = "MaxVU Extrusion";

        private readonly string name = "MaxVU - Extrusion";
        private readonly string version = "0.1";
        private readonly string description = "Extrusion MaxVU Temperature Controller device.";
        private readonly string history = "";
        /// <summary>
        /// Not readonly, so getSupportedBrands returns this same array instance, and a subclass
        /// that changes it changes what later calls report.
        /// </summary>
        protected  string[] supportedBrands = new string[] {MAXVU_Plastics};

        public override string ToString()
        {
            return name;
        }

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

        public string[] getSupportedBrands()
        {
            return supportedBrands;
        }

        public XDocument getXML_Data_ToRead()
        {
            string xmlFile = MaxVU_Plastics_DeviceDriverNS.Properties.Resources.DataDefinitions;

            // Each call parses the resource again, so a caller can edit the returned document
            // without affecting other callers.
            XmlReader reader = XmlReader.Create(new StringReader(xmlFile));


            XDocument doc = XDocument.Load(reader);

            return doc;
        }

        public XDocument getXML_GUI_ToRead()
        {

            string xmlFile = MaxVU_Plastics_DeviceDriverNS.Properties.Resources.GuiLayout;
            XmlReader reader = XmlReader.Create(new StringReader(xmlFile));


            XDocument doc = XDocument.Load(reader);

            return doc;
        }

        public XmlWriter getXML_Data_ToWrite()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineChars = "\r\n";

            // The relative path resolves against the current working directory, and an existing
            // file there is overwritten. The caller must close the writer to flush its output.
            XmlWriter writer = XmlWriter.Create("MaxVU_Plastics_Writer.xml",settings);

            return writer;
        }
        public XmlWriter getXML_GUI_ToWrite()
        {
            XmlWriterSettings si = new XmlWriterSettings();
            si.Indent = true;
            // With character checking on, writing a character that is invalid in XML throws
            // instead of producing a bad file.
            si.CheckCharacters = true;
            si.NewLineChars = "\r\n";
            XmlWriter wi = XmlWriter.Create("MaxVU_Plastics_GUI_Writer.xml", si);

            return wi;
        }

        public string getLUA_ToRead()
        {
            // The script resource is stored as bytes and decoded as UTF-8 text.
            string luaFile =Encoding.UTF8.GetString(MaxVU_Plastics_DeviceDriverNS.Properties.Resources.LuaScripts);

            return luaFile;
        }

        /// <summary>
        /// gets a bitmap image from available resources.  Null if none found with requested name.
        /// </summary>
        public Bitmap getResourceImage(string ImageName)
        {
            // Because tryParents is true, a lookup that misses in the current UI culture falls
            // back to its parent cultures, so images kept only in the default resources are still
            // found.
            ResourceSet MaxVUResources = MaxVU_Plastics_DeviceDriverNS.Properties.Resources.ResourceManager.GetResourceSet(
                CultureInfo.CurrentUICulture,
                                 createIfNotExists: true,
                                 tryParents: true);      

            foreach (DictionaryEntry resourceImage in MaxVUResources)
            {
                // The match is case-sensitive, and a Bitmap subclass fails the type-name test. The
                // first entry that matches is returned.
                if ((string.Compare(resourceImage.Key.ToString(), ImageName) == 0) &&
                    (string.Compare(resourceImage.Value.GetType().ToString(), "System.Drawing.Bitmap") == 0)
                )
                {
                    return ((Bitmap)(resourceImage.Value));
                }                
            }
            // A missing image is logged and null is returned, so callers must handle null.
            DevMessageWindow.AddDevMessage(String.Format("missing expected resource {0}",ImageName));
            return null;
        }
    }

}
