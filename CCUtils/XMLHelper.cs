/*
 * Reads values from LINQ to XML elements and writes the same forms back with an XmlWriter. Each
 * reader that can miss its value falls back to "", -1, 0, an empty point or size, or the enum's
 * default. A missing required value is also reported to DevMessageWindow, naming ItemName, which
 * the caller sets before reading each item. Numbers are parsed and written with the invariant
 * culture, so a file saved under one locale reads back under another. ProcessLuaList hands on
 * whatever script text SetLuaContent last stored.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using DataController;
using DebugControls;

namespace CCUtils
{
    /// <summary>
    /// Reads and writes the elements of the data definitions, screen layouts, language files and
    /// settings. A bool last argument marks the value optional: a missing optional value gives ""
    /// (or -1), a missing required one also gives a dev message naming ItemName.
    ///
    /// Forms used:
    ///   &lt;Location X="10" Y="20"/&gt;  &lt;Size Width="300" Height="200"/&gt;  &lt;BackGround R="1" G="2" B="3"/&gt;
    ///   &lt;AssociatedData Group="Grp" Data="Item"/&gt;
    ///   &lt;Modbus Address="16" Access="ReadWrite" Type="SInt16"/&gt;  &lt;DispFormat&gt;Time_MMSS&lt;/DispFormat&gt;
    ///   &lt;Limits Lower="0" Upper="100" Special="-1"/&gt; (Special optional)
    ///   &lt;LuaList&gt;&lt;KnockOn Function="f" KnockedOnBy="Grp.A,Grp.B"/&gt;&lt;Download Function="g" Value="a,b"/&gt;
    ///            &lt;Upload Function="h" Value="a,b"/&gt;&lt;/LuaList&gt;
    ///   &lt;WindowStyle&gt;&lt;Text&gt;Title&lt;/Text&gt;&lt;Size .../&gt;&lt;/WindowStyle&gt;
    /// </summary>
    public static class XMLHelper
    {
        /// <summary>Name of the item being read, used in messages.</summary>
        public static string ItemName = "";

        /// <summary>
        /// Script text passed to every Lua registration; "" until SetLuaContent is called.
        /// </summary>
        private static string luaContent = "";

        public static void SetLuaContent(string LuaContent)
        {
            luaContent = LuaContent;
        }

        public static XDocument LoadXML(string FileName)
        {
            return XDocument.Load(FileName);
        }

        private static void ReportMissing(XElement Element, string Name)
        {
            // The message names the missing piece, its parent element (or "?" when the parent
            // itself is null) and ItemName, e.g. "XML: 'Size' missing in <WindowStyle> of
            // 'Pump1'".
            DevMessageWindow.AddDevMessage(string.Format("XML: '{0}' missing in <{1}> of '{2}'",
                Name, (Element == null) ? "?" : Element.Name.ToString(), ItemName));
        }

        public static bool DoesElementExist(this XElement Element, string ElementName)
        {
            // Both checks accept a null element, so the getters below can be called on an element
            // that was itself missing.
            return Element != null && Element.Element(ElementName) != null;
        }

        public static bool DoesAttributeExist(this XElement Element, string AttributeName)
        {
            return Element != null && Element.Attribute(AttributeName) != null;
        }

        public static string GetElementString(this XElement Element, string ElementName, bool Optional = false)
        {
            if (DoesElementExist(Element, ElementName)) return Element.Element(ElementName).Value;
            // Both optional and required misses return "", so callers never get null; only
            // required ones are reported.
            if (!Optional) ReportMissing(Element, ElementName);
            return "";
        }

        public static string GetAttributeString(this XElement Element, string AttributeName, bool Optional = false)
        {
            if (DoesAttributeExist(Element, AttributeName)) return Element.Attribute(AttributeName).Value;
            if (!Optional) ReportMissing(Element, AttributeName);
            return "";
        }

        public static int GetAttributeInt(this XElement Element, string AttributeName, bool Optional = false)
        {
            // For example, Address="16" gives 16. A missing attribute gives -1, reported unless
            // optional. Text such as "0x10" or "1.5" fails the integer parse, is reported and also
            // gives -1. An attribute written as -1 gives -1 as well.
            string text = GetAttributeString(Element, AttributeName, Optional);
            // "" stands for missing, which GetAttributeString has already reported if required, so
            // no second parse message is raised.
            if (text == "") return -1;
            int value;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return value;
            DevMessageWindow.AddDevMessage(string.Format("XML: '{0}' of '{1}' is not a whole number: {2}", AttributeName, ItemName, text));
            return -1;
        }

        public static decimal GetElementDecimal(this XElement Element, string ElementName)
        {
            return ToDecimal(GetElementString(Element, ElementName), ElementName);
        }

        private static decimal ToDecimal(string Text, string Name)
        {
            decimal value;
            // NumberStyles.Number with the invariant culture accepts a sign, a '.' decimal point
            // and ',' thousand separators, so "1,000.5" gives 1000.5. Any text that fails gives 0.
            if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.InvariantCulture, out value)) return value;
            // Empty text was already reported as missing by the caller, so only text that is
            // present but unreadable gets a message here.
            if (Text != "") DevMessageWindow.AddDevMessage(string.Format("XML: '{0}' of '{1}' is not a number: {2}", Name, ItemName, Text));
            return 0;
        }

        public static Point GetElementLocation(this XElement Element)
        {
            // A null parent is handled like a missing Location: it is reported and the point is
            // empty.
            XElement location = (Element == null) ? null : Element.Element("Location");
            if (location == null)
            {
                ReportMissing(Element, "Location");
                return Point.Empty;
            }
            // Point.Empty on a missing Location is (0,0). A missing X or Y inside a present
            // Location gives -1 for that coordinate only.
            return new Point(GetAttributeInt(location, "X"), GetAttributeInt(location, "Y"));
        }

        public static Size GetElementSize(this XElement Element)
        {
            XElement size = (Element == null) ? null : Element.Element("Size");
            if (size == null)
            {
                ReportMissing(Element, "Size");
                return Size.Empty;
            }
            // As with Location, a missing Size gives Size.Empty, and a missing Width or Height
            // gives -1 for that dimension.
            return new Size(GetAttributeInt(size, "Width"), GetAttributeInt(size, "Height"));
        }

        public static Color GetColourElement(this XElement Element)
        {
            // No alpha attribute is read; the three-argument Color.FromArgb makes the colour fully
            // opaque.
            return Color.FromArgb(GetAttributeInt(Element, "R"), GetAttributeInt(Element, "G"), GetAttributeInt(Element, "B"));
        }

        /// <summary>Sets the form's title and size from a WindowStyle element.</summary>
        public static void ConfigureForm(Form FormToConfigure, XElement WindowStyle)
        {
            FormToConfigure.Text = GetElementString(WindowStyle, "Text");
            // A missing Size is reported by GetElementSize and leaves an empty client size.
            FormToConfigure.ClientSize = GetElementSize(WindowStyle);
        }

        public static void GetDispFormat(this XElement Element, DataItem Item)
        {
            string format = GetElementString(Element, "DispFormat", true);
            // An absent DispFormat is allowed and means DispFormat.None. A present but unknown
            // name is reported and, through ParseEnum, gives the enum's default value.
            Item.DispFormat = (format == "") ? DispFormat.None : ParseEnum<DispFormat>(format, "DispFormat");
        }

        public static void GetModbusDefinition(this XElement Element, DataItem Item)
        {
            XElement modbus = Element.Element("Modbus");
            if (modbus == null)
            {
                ReportMissing(Element, "Modbus");
                // When Modbus is missing, the item's Address, Access and Type keep the values they
                // already had.
                return;
            }
            Item.Address = (ushort)GetAttributeInt(modbus, "Address");
            Item.Access = ParseEnum<ModbusAccess>(GetAttributeString(modbus, "Access"), "Access");
            Item.Type = ParseEnum<ModbusType>(GetAttributeString(modbus, "Type"), "Type");
        }

        private static T ParseEnum<T>(string Text, string Name) where T : struct
        {
            T value;
            // Enum.TryParse here is case-sensitive and also accepts a number string such as "3".
            // On failure, value holds default(T), which the caller receives after the message.
            if (!Enum.TryParse(Text, out value))
                DevMessageWindow.AddDevMessage(string.Format("XML: '{0}' of '{1}' is not a known {2}: {3}", Name, ItemName, typeof(T).Name, Text));
            return value;
        }

        public static Limits GetLimits(this XElement Element)
        {
            Limits limits = new Limits();
            XElement limitElement = Element.Element("Limits");
            if (limitElement == null)
            {
                ReportMissing(Element, "Limits");
                return limits;
            }
            // Lower and Upper are required: a missing one is reported by GetAttributeString and
            // becomes 0 through ToDecimal.
            limits.Lower = ToDecimal(GetAttributeString(limitElement, "Lower"), "Lower");
            limits.Upper = ToDecimal(GetAttributeString(limitElement, "Upper"), "Upper");
            // Special is optional. Only when the attribute exists is it read and SpecialEnabled
            // set; otherwise both keep the values new Limits() gave them.
            if (DoesAttributeExist(limitElement, "Special"))
            {
                limits.Special = ToDecimal(GetAttributeString(limitElement, "Special"), "Special");
                limits.SpecialEnabled = true;
            }
            return limits;
        }

        /// <summary>Registers the item's knock-on, download and upload Lua functions.</summary>
        public static void ProcessLuaList(this XElement Element, DataItem Item)
        {
            // Walks the children of every LuaList child in document order. An item without LuaList
            // registers nothing.
            foreach (XElement lua in Element.Elements("LuaList").Elements())
            {
                // Function is read before the entry's kind is checked, so an unknown entry that
                // also lacks Function gives two messages.
                string function = GetAttributeString(lua, "Function");
                switch (lua.Name.ToString())
                {
                    case "KnockOn":
                        // KnockedOnBy is a comma-separated list of Group.Item names, passed on as
                        // one string.
                        Item.RegisterLuaFunction(GetAttributeString(lua, "KnockedOnBy"), function, luaContent);
                        break;
                    case "Download":
                        Item.RegisterLuaDownloadFunction(function, GetAttributeString(lua, "Value"), luaContent);
                        break;
                    case "Upload":
                        Item.RegisterLuaUploadFunction(function, GetAttributeString(lua, "Value"), luaContent);
                        break;
                    default:
                        DevMessageWindow.AddDevMessage(string.Format("XML: unknown Lua entry <{0}> in '{1}'", lua.Name, ItemName));
                        break;
                }
            }
        }

        public static void WriteLinkedData(XmlWriter Writer, string Group, string Data)
        {
            Writer.WriteStartElement("AssociatedData");
            Writer.WriteAttributeString("Group", Group);
            Writer.WriteAttributeString("Data", Data);
            Writer.WriteEndElement();
        }

        public static void WriteElementLocation(XmlWriter Writer, Point Location)
        {
            Writer.WriteStartElement("Location");
            // Writing with the invariant culture matches the invariant parse in GetAttributeInt,
            // so saved coordinates read back unchanged.
            Writer.WriteAttributeString("X", Location.X.ToString(CultureInfo.InvariantCulture));
            Writer.WriteAttributeString("Y", Location.Y.ToString(CultureInfo.InvariantCulture));
            Writer.WriteEndElement();
        }

        public static void WriteElementSize(XmlWriter Writer, Size Size)
        {
            Writer.WriteStartElement("Size");
            Writer.WriteAttributeString("Width", Size.Width.ToString(CultureInfo.InvariantCulture));
            Writer.WriteAttributeString("Height", Size.Height.ToString(CultureInfo.InvariantCulture));
            Writer.WriteEndElement();
        }

        public static void WriteElementAndAttributes(XmlWriter Writer, string ElementName, string AttributeName, string Value)
        {
            // Writes one empty element with a single attribute, e.g. ("Tag", "Attr", "v") gives
            // <Tag Attr="v"/>.
            Writer.WriteStartElement(ElementName);
            Writer.WriteAttributeString(AttributeName, Value);
            Writer.WriteEndElement();
        }
    }
}
