/*
 * Keeps two lookups for each language type: the languages found, by name, and the loaded texts, by
 * language name and then text id. A language's texts are stored by calling
 * Create_Language_Container for its name, then Add_to_Container for each id. Lookups use the
 * type's selected name and fall back to returning the id itself.
 */
using System.Collections.Generic;

namespace Language
{
    public static class LanguageManager
    {
        /// <summary>
        /// Where one language is found: its short string (the web help folder), its file and its icon.
        /// </summary>
        public struct Location
        {
            public string LanguageString;
            public string FileLocation;
            public string ImageLocation;
        }
    }

    /// <summary>
    /// Holds the languages found for the configurator's own texts and for the device driver's
    /// texts, and the loaded text of each. A text id that is not loaded comes back as the id.
    /// </summary>
    public static class LanguageContainer
    {
        public enum LanguageTypes { MiveNix, DeviceDriver }

        /// <summary>
        /// Both LanguageTypes values are filled here, so the outer lookup never misses; only the
        /// inner name lookups can.
        /// </summary>
        private static readonly Dictionary<LanguageTypes, Dictionary<string, LanguageManager.Location>> available =
            new Dictionary<LanguageTypes, Dictionary<string, LanguageManager.Location>>
            {
                { LanguageTypes.MiveNix, new Dictionary<string, LanguageManager.Location>() },
                { LanguageTypes.DeviceDriver, new Dictionary<string, LanguageManager.Location>() }
            };

        private static readonly Dictionary<LanguageTypes, Dictionary<string, Dictionary<string, string>>> containers =
            new Dictionary<LanguageTypes, Dictionary<string, Dictionary<string, string>>>
            {
                { LanguageTypes.MiveNix, new Dictionary<string, Dictionary<string, string>>() },
                { LanguageTypes.DeviceDriver, new Dictionary<string, Dictionary<string, string>>() }
            };

        /// <summary>
        /// Selected language names, used as keys into available and containers; a lookup finds
        /// texts only when the name matches the one used when adding.
        /// </summary>
        public static string CC_Selected_Language = "";
        public static string DD_Selected_Language = "";

        public static string DD_Selected_LanguageString
        {
            get
            {
                LanguageManager.Location location;
                // Returns "" when the selected driver language is not among those found; otherwise
                // it returns that Location's LanguageString.
                return available[LanguageTypes.DeviceDriver].TryGetValue(DD_Selected_Language, out location) ? location.LanguageString : "";
            }
        }

        public static void add_to_available_languages(LanguageTypes type, string Name, LanguageManager.Location Location)
        {
            // Assigning through the indexer means adding the same name twice replaces the earlier
            // Location instead of throwing.
            available[type][Name] = Location;
        }

        public static Dictionary<string, LanguageManager.Location> LanguagesAvailable(LanguageTypes type)
        {
            // Callers check a selected name with ContainsKey on this dictionary before loading it.
            return available[type];
        }

        public static void Create_Language_Container(LanguageTypes type, string Name)
        {
            // Replaces any container already under that name, dropping texts loaded into it
            // earlier.
            containers[type][Name] = new Dictionary<string, string>();
        }

        public static void Add_to_Container(LanguageTypes type, string Name, string ID, string Text)
        {
            // The container must exist first: for a Name not passed to Create_Language_Container,
            // the inner indexer throws KeyNotFoundException. A repeated ID keeps the last text.
            containers[type][Name][ID] = Text;
        }

        public static string Get_MiveNix_String(string ID)
        {
            return Get_String(LanguageTypes.MiveNix, CC_Selected_Language, ID);
        }

        public static string Get_Driver_String(string ID)
        {
            return Get_String(LanguageTypes.DeviceDriver, DD_Selected_Language, ID);
        }

        private static string Get_String(LanguageTypes type, string Name, string ID)
        {
            Dictionary<string, string> texts;
            string text;
            // The null check keeps TryGetValue from being called with a null key. With nothing
            // loaded, Get_MiveNix_String("Menu_File") returns "Menu_File", so menus still show
            // their ids.
            if (Name != null && containers[type].TryGetValue(Name, out texts) && texts.TryGetValue(ID, out text))
                return text;
            return ID;
        }
    }
}
