/*
 * Serves as the host's plugin for the 1020 DIN rail process controller, handing over its identity
 * strings and the XML, Lua and image content embedded in the assembly resources. The XML getters
 * parse a fresh document on each call, and the writer getters create files in the working
 * directory. Image lookup searches the current UI culture's resource set and returns null, after
 * logging, when nothing matches.
 */
using DebugControls;
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using ConfiguratorPluginInterface;
using DeviceInterface;
using MaxVU_Rail_DeviceDriverNS.Properties;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Resources;
using System.Text;

namespace MaxVU_Rail_DeviceDriverNS
{
    /// <summary>
    /// One object serves both the device and the configurator interfaces, so both see the same
    /// name, version and resources.
    /// </summary>
    public class DIN_Rail_Process_Controller : iDevicePlugin, iConfiguratorPlugin

    {
        #region Iplugin
        private const string MAXVU_Rail_Standard = "1020_DIN_Rail_Process_Controller";
        private readonly string name = "1020 Process Controller";
        private readonly string version = "1.1";
        private readonly string description = "";
        private readonly string history = "";
        /// <summary>
        /// getSupportedBrands returns this array itself, so a caller that edits it changes the list
        /// for every later caller.
        /// </summary>
        protected string[] supportedBrands = new string[] { MAXVU_Rail_Standard};

        public override string ToString()
        {
            return name;
        }


        public string GetPluginName()
        {
            return name;
        }
        public string Filename
        {
            set;
            get;
        }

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
            // Each call parses the embedded definitions again, so callers get independent
            // documents they can modify.
            string xmlDataDefinitions = Properties.Resources.DataDefinitions;
            XmlReader reader = XmlReader.Create(new StringReader(xmlDataDefinitions));
            XDocument xNewdocument = XDocument.Load(reader);
            return (xNewdocument);
        }




        public XDocument getXML_GUI_ToRead()
        {
            string xmlGUIDefinitions = Properties.Resources.GuiLayout;
            XmlReader reader = XmlReader.Create(new StringReader(xmlGUIDefinitions));

            XDocument xNewdocument = XDocument.Load(reader);
            return (xNewdocument);
        }


        public XmlWriter getXML_Data_ToWrite()
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            writerSettings.NewLineChars = "\r\n";

            // The relative path resolves against the current working directory, and an existing
            // file there is overwritten. The caller must dispose the writer to flush it.
            XmlWriter writer = XmlWriter.Create("A_Data_Writer_Test.xml", writerSettings);

            return (writer);
        }

        public XmlWriter getXML_GUI_ToWrite()
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            writerSettings.CheckCharacters = true;
            writerSettings.NewLineChars = "\r\n";
            XmlWriter writer = XmlWriter.Create("A_GUI_Writer_Test.xml", writerSettings);

            return (writer);

        }

        public string getLUA_ToRead()
        {
            byte[] res = MaxVU_Rail_DeviceDriverNS.Properties.Resources.LuaScripts;

            // Encoding.UTF8.GetString keeps a leading byte-order mark as a character if the
            // resource has one.
            string luaScriptFromResource = Encoding.UTF8.GetString(res);
            return luaScriptFromResource;
        }

        public Bitmap getResourceImage(string ImageName)
        {
            //Locate the resource from the resource string
            ResourceSet resourceSet = MaxVU_Rail_DeviceDriverNS.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);

            //Find the resource of type image with same name
            foreach (DictionaryEntry entry in resourceSet)
            {
                // String.Compare without options is case-sensitive, so "Logo" does not match a
                // resource named "logo".
                if (String.Compare(entry.Key.ToString(), ImageName) == 0)
                {
                    // A key that matches but holds a non-bitmap value is skipped, and the search
                    // goes on.
                    if (String.Compare(entry.Value.GetType().ToString(), "System.Drawing.Bitmap") == 0)
                    {
                        return (Bitmap)(entry.Value);
                    }
                }
            }
            // When nothing matches, the failure is logged and null is returned, which callers must
            // check for.
            DevMessageWindow.AddDevMessage(String.Format("missing expected resource {0}", ImageName));
            return (null);

        }
        #endregion
    }
}
