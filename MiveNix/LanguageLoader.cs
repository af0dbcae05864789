/*
 * The purpose of this class is to scan a directory and add all the language
 * files it finds within it to the language container singleton. It saves the
 * need for having to hardcode the file xml visibility. It also allows the 
 * system to load all available languages at run time and then set any screen
 * to the relevant language.
 * 
 * Both  DEVICEDRIVERS and MVRLanguages languages are load/added using 
 * the method below
 * 
 * http://stackoverflow.com/questions/17666870/linq-to-xml-get-all-descendants-of-only-one-element-in-file
 */
using System.Collections.Generic;

using System.IO;
using System.Xml.Linq;

using CCUtils;
using DebugControls;
using Language;

namespace MiveNix
{
    class LanguageLoader
    {
        /// <summary>
        /// Sets up a language container depending upon what has been passed in
        /// by the TYPE.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="Path"></param>
        public static void Initialise_Language(LanguageContainer.LanguageTypes type, string Path)
        {
            // Only the top folder is searched; a missing folder throws from GetFiles.
            string[] files = Directory.GetFiles(Path, "*.xml");
            foreach (string filePath in files)
            {
                /*
                 * Load the XML file into a XDocument object.
                 */
                XDocument doc = XMLHelper.LoadXML(filePath);

                string DisplayName = XMLHelper.GetAttributeString(doc.Root, "Name",false);
                string LanguageString = XMLHelper.GetAttributeString(doc.Root, "LanguageString", false);
                string IconName = XMLHelper.GetAttributeString(doc.Root, "Icon", false);

                // A file without a Name attribute is reported and skipped, since the name is the
                // key the language is registered under.
                if (DisplayName != "")
                {
                    LanguageManager.Location currentLanguage;
                    currentLanguage.LanguageString = LanguageString;
                    currentLanguage.FileLocation = filePath;
                    // The icon path is built even when the Icon attribute is empty, giving just
                    // the folder path with a trailing separator.
                    currentLanguage.ImageLocation = Path + "\\" + IconName;
                    /*
                     * When adding a language we essentially need to know the following things
                     * 1 - which type of language i.e is it a device driver file
                     * or is it a MVR_Language
                     * 2 - The Name e.g English ()
                     * This allows us to use LanguageString to store a language value - e.g "ENGLISH"
                     * 3 - the Path to where the file is located
                     */
                    LanguageContainer.add_to_available_languages(type, DisplayName, currentLanguage);
                }
                else
                {
                    DevMessageWindow.AddDevMessage(string.Format("Language - Missing Language Name, file: {0}", filePath));
                }
            }
        }

        public static void Load_Language(LanguageContainer.LanguageTypes type, string Name)
        {
            Dictionary<string, LanguageManager.Location> currentLanguages = LanguageContainer.LanguagesAvailable(type);
            // Name must be a key already registered by Initialise_Language for the same type,
            // otherwise the dictionary lookup throws.
            XDocument doc = XMLHelper.LoadXML(currentLanguages[Name].FileLocation);
            string ContainerName = XMLHelper.GetAttributeString(doc.Root, "Name", false);

            // The container is named from the file's own Name attribute, which matches the lookup
            // key because registration used that same attribute.
            LanguageContainer.Create_Language_Container(type, ContainerName);

            //http://stackoverflow.com/questions/17666870/linq-to-xml-get-all-descendants-of-only-one-element-in-file
            IEnumerable<XElement> items = doc.Root.Elements("DictionaryList").Elements("Dictionary");

            foreach (XElement item in items)
            {
                string text = XMLHelper.GetAttributeString(item, "text", false);
                string ID = XMLHelper.GetAttributeString(item, "ID", false);

                // Entries without ID or text attributes are still added, with an empty string in
                // their place.
                LanguageContainer.Add_to_Container(type, ContainerName, ID, text);
            }
        }
    }
}
