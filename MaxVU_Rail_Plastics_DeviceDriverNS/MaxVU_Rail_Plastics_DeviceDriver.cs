/*
 * Gives a host application a device plugin whose descriptive strings name it a MaxVU rail
 * extrusion controller, along with its embedded resources. Identity getters return fixed read-only
 * strings and a one-entry brand list. Read methods build fresh objects from resources on each
 * call: XML data definitions and GUI layout become XDocuments, Lua script bytes become a UTF-8
 * string, and bitmaps are found by name. Write methods open indented XmlWriters on fixed file
 * names, and the caller owns each writer.
 */
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using MaxVU_Rail_Plastics_DeviceDriverNS.Properties;
using System.Drawing;
using System.Resources;
using System.Globalization;
using System.Collections;
using DebugControls;

namespace MaxVU_Rail_Plastics_DeviceDriverNS
{
    public class MaxVU_Rail_Plastics_DeviceDriver : DeviceInterface.iDevicePlugin, ConfiguratorPluginInterface.iConfiguratorPlugin
    {
        readonly string name = "MaxVU - Rail Extrusion";
        readonly string version = "0.1";
        readonly string description = "Extrusion MaxVU Rail Controller.";
        readonly string history = "";

        private const string MAXVU_Rail_Plastics = "MaxVU Rail Plastic";
        /// <summary>
        /// getSupportedBrands returns this same array instance, so a caller that edits it changes
        /// the plugin's list.
        /// </summary>
        protected string[] supportedBrands = new string[] { MAXVU_Rail_Plastics };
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


       public string[] getSupportedBrands()
       {
           return supportedBrands;
       }

       
       #endregion

        #region iDevicePlugin Members


       public XDocument getXML_Data_ToRead()
       {
           // Each call parses the resource again, so callers get independent XDocuments.
           string s = Resources.DataDefinitions;
           XmlReader r = XmlReader.Create(new StringReader(s));
           XDocument dataRdr = XDocument.Load(r);

           return dataRdr;
       }

       public XDocument getXML_GUI_ToRead()
       {
           string s = Resources.GuiLayout;
           XmlReader r = XmlReader.Create((new StringReader(s)));
           XDocument guiRDR = XDocument.Load(r);

           return guiRDR;
       }


        public XmlWriter getXML_Data_ToWrite()
        {
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            ws.NewLineChars = "\r\n";
            // The relative name puts the file in the current working directory and replaces any
            // existing file; the caller must close the writer to flush it.
            XmlWriter w = XmlWriter.Create("A_Data_Writer_Test.xml", ws);
            return w;
        }

        public XmlWriter getXML_GUI_ToWrite()
        {
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            ws.NewLineChars = "\r\n";
            ws.CheckCharacters = true;
            XmlWriter t = XmlWriter.Create("A_GUI_Writer_Test.xml", ws);
            return t;
        }

        public string getLUA_ToRead()
        {
            string resourceString = Encoding.UTF8.GetString(Resources.LuaScripts); 
            return resourceString;
        }

        public Bitmap getResourceImage(string ImageName)
        {
            // Passing true twice creates the set if needed and falls back to parent cultures.
            ResourceSet resourceSet = Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
            foreach (DictionaryEntry e in resourceSet)
            {
                // An entry matches only if its key equals ImageName case-sensitively and its value
                // is a Bitmap; an entry with the same name but another type is skipped.
                if ( (string.Compare(e.Key.ToString(),ImageName) == 0) && (string.Compare(e.Value.GetType().ToString(),"System.Drawing.Bitmap") == 0))
                    return (Bitmap)e.Value;
            }
            // When nothing matches, the method logs the name and returns null, so callers must
            // check for null.
            DebugControls.DevMessageWindow.AddDevMessage(string.Format("missing expected resource {0}",ImageName));
            return null;
        }
        #endregion
    }

}
