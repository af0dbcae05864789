/*
 * Holds serial communication settings for two unit ports, a configuration port and an RS485 port.
 * Address, baud rate, data bits and parity are kept in two-slot arrays, and UnitsPort picks the
 * slot; the COM port name is shared by both. Initialise_SerialSettingsData fills the display lists
 * and reads slot 1 and the port from an XML element, and Save_Settings writes those same fields
 * back. The Get_ methods answer lookups by property name, SaveOldPortValues and
 * RestoreOldPortValues snapshot and roll back the active slot, and RefreshPorts finds which COM
 * ports can be opened.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.IO.Ports;
using CCUtils;

namespace UserCommSettings
{
    public class SerialSettingsData : IUserSettings
    {
        #region Public Fields
        /// <summary>
        /// Filled by RefreshPorts with only the port names that could be opened and closed, and
        /// cleared on each call.
        /// </summary>
        public List<String> PortsAvailable = new List<string>();
        /// <summary>
        /// Display lists keyed by selection index; for example, key 4 shows "19200", while the
        /// baudrate array holds the rate itself rather than the index.
        /// </summary>
        public Dictionary<int, String> BaudrateAvailable = new Dictionary<int, string>();
        public Dictionary<int, string> DataBitsAvailable = new Dictionary<int, string>();
        public Dictionary<int, string> vParityAvailable = new Dictionary<int, string>();
        public Dictionary<int, string> UnitsPortAvailable = new Dictionary<int, string>();


        /// <summary>
        /// Slot 0 belongs to the configuration port and slot 1 to the RS485 port. Only slot 1 is
        /// read from and written to the XML, so slot 0 keeps these defaults.
        /// </summary>
        public int[] comAddress = { 1, 1 };
        public string comPort = "COM1";

        /// <summary>
        /// Zero in both slots, which is the None entry in vParityAvailable.
        /// </summary>
        public int[] vParity = new int[2];

        //Public Refence for Baud, we have to map to enum when passing elsewhere
        public int[] baudrate = { 19200, 19200 };

        public int[] dataBits = { 8, 8 };

        /// <summary>
        /// Picks the slot used by every indexed property and Get_ method; any value other than 0 or
        /// 1 makes them throw IndexOutOfRangeException. The value loaded from the XML is stored
        /// without a range check.
        /// </summary>
        public int UnitsPort = 0;

        #endregion
        #region Private Fields

        /// <summary>
        /// Port name read from the XML, which RefreshPorts keeps if that port still opens.
        /// </summary>
        private string lastPort = "";
        /// <summary>
        /// Snapshot filled by SaveOldPortValues; these defaults match the field defaults above.
        /// </summary>
        private int oldUnitsPort = 0;
        private string oldCommPort = "COM1";
        private int oldCommAddress = 1;
        private int oldBaudRate = 19200;
        private int oldDataBits = 8;
        private int oldParity = 0;

        #endregion

        #region Public Properties
        /// <summary>
        /// Reads and writes the slot picked by UnitsPort, so with UnitsPort 1 it returns
        /// comAddress[1]; the other three properties follow the same pattern.
        /// </summary>
        public int ComAddress
        {
            get
            {
                return comAddress[UnitsPort];
            }
            set
            {
                comAddress[UnitsPort] = value;
            }
        }

        public int VParity
        {
            get
            {
                return vParity[UnitsPort];
            }
            set
            {
                vParity[UnitsPort] = value;
            }
        }

        public int Baudrate
        {
            get
            {
                return baudrate[UnitsPort];
            }
            set
            {
                baudrate[UnitsPort] = value;
            }
        }

        public int DataBits
        {
            get
            {
                return dataBits[UnitsPort];
            }
            set
            {
                dataBits[UnitsPort] = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies only the active slot and the shared port name, so the other slot is not captured.
        /// </summary>
        public void SaveOldPortValues()
        {
            //Save the current port values so we can restore them
            oldUnitsPort = UnitsPort;
            oldCommPort = comPort;
            oldCommAddress = ComAddress;
            oldBaudRate = Baudrate;
            oldParity = VParity;
            oldDataBits = DataBits;
        }
        public void RestoreOldPortValues()
        {
            //restore the old settings as we have cancelled out
            UnitsPort = oldUnitsPort;
            comPort = oldCommPort;
            // UnitsPort is restored first so these setters write into the slot that was active at
            // the snapshot. For example, with a snapshot on slot 1 and the user switched to slot
            // 0, cancelling puts slot 1 back and leaves the edits in slot 0.
            ComAddress = oldCommAddress;
            Baudrate = oldBaudRate;
            VParity = oldParity;
            DataBits = oldDataBits;
        }

            /// <summary>
            /// Call once per instance: a second call makes Dictionary.Add throw ArgumentException
            /// on the duplicate keys. The labels added here stay in English until UpdateStrings
            /// replaces the parity and unit port entries.
            /// </summary>
            public Boolean Initialise_SerialSettingsData(XElement elements)
        {
          //Initialise the comms settings, if none existed
            UnitsPortAvailable.Add(0, "Configuration Port");
            UnitsPortAvailable.Add(1, "RS485 Port");

            // Baudrate varia selection box items
            BaudrateAvailable.Add(0,"1200");
            BaudrateAvailable.Add(1,"2400");
            BaudrateAvailable.Add(2,"4800");
            BaudrateAvailable.Add(3,"9600");
            BaudrateAvailable.Add(4,"19200");
            BaudrateAvailable.Add(5,"38400");
            BaudrateAvailable.Add(6,"57600");
            BaudrateAvailable.Add(7,"115200");

            // Data bits selection box
            DataBitsAvailable.Add(0,"5");
            DataBitsAvailable.Add(1,"6");
            DataBitsAvailable.Add(2,"7");
            DataBitsAvailable.Add(3,"8");

            // Parity selections box items
            vParityAvailable.Add(0, "None");
            vParityAvailable.Add(1, "Even");
            vParityAvailable.Add(2, "Odd");

            //Source any settings that actually existed
            if (elements != null)
            {
                // Values read here go only to slot 1. Address is read as a string and converted
                // with Convert.ToInt32, unlike the other fields.
                comAddress[1] = Convert.ToInt32(
                    CCUtils.XMLHelper.GetAttributeString(elements.Element("Address"), "value", false));
                baudrate[1] = CCUtils.XMLHelper.GetAttributeInt(elements.Element("Baudrate"), "value", false);
                vParity[1] = CCUtils.XMLHelper.GetAttributeInt(elements.Element("Parity"), "value", false);
                dataBits[1] = CCUtils.XMLHelper.GetAttributeInt(elements.Element("Databits"), "value", false);
                // UnitsPort and comPort are not per slot, so these two apply whichever slot
                // becomes active.
                UnitsPort = CCUtils.XMLHelper.GetAttributeInt(elements.Element("UnitsPort"), "value", false);
                comPort = CCUtils.XMLHelper.GetAttributeString(elements.Element("Port"), "value", false);
            }
            // With no element, lastPort is empty, so RefreshPorts does not keep it and picks a
            // fallback port instead.
            if (elements != null) lastPort = CCUtils.XMLHelper.GetAttributeString(elements.Element("Port"), "value", false);
            else lastPort = "";
            return true;
        }

        /// <summary>
        /// Opens and closes each name from SerialPort.GetPortNames; a port that throws, such as one
        /// held by another program, is left out. Returns false only when lastPort still opens, and
        /// true whenever comPort had to be replaced.
        /// </summary>
        public Boolean RefreshPorts()
        {
            //Create objects used in determining what ports are available
            string[] possibleports = SerialPort.GetPortNames();
            PortsAvailable.Clear();
            foreach (String s in possibleports)
            {
                SerialPort sp = new SerialPort(s);
                try
                {
                    sp.Open();
                    sp.Close();
                    PortsAvailable.Add(s);
                }
                catch (Exception)
                {
                }
            }
            //Keep the last saved port if it is still available
            if (PortsAvailable.Contains(lastPort))
            {
                comPort = lastPort;
                return false;
            }
            else if (PortsAvailable.Count == 0)
            {
                // Placeholder kept in comPort when no port opened; Save_Settings writes it as the
                // Port value.
                comPort = "None Available";
            }
            else
            {
                // Falls back to the first port that opened, in GetPortNames order.
                comPort = PortsAvailable[0];
            }


            //The last saved port is not available, so a different port was chosen and the settings should be saved
            //(this is typically done during initialisation)
            return true;
        }

        /// <summary>
        /// Swaps the English parity and unit port labels for the current language; the dictionary
        /// indexer adds any key that is missing. The baud rate and data bit lists are plain numbers
        /// and stay as they are.
        /// </summary>
        public void UpdateStrings()
        {
            vParityAvailable[0] = Language.LanguageContainer.Get_MiveNix_String("52");
            vParityAvailable[1] = Language.LanguageContainer.Get_MiveNix_String("53");
            vParityAvailable[2] = Language.LanguageContainer.Get_MiveNix_String("54");

            UnitsPortAvailable[0] = Language.LanguageContainer.Get_MiveNix_String("69");
            UnitsPortAvailable[1] = Language.LanguageContainer.Get_MiveNix_String("70");

        }

        #endregion

        #region Public interface Overrides
        /// <summary>
        /// Names the XML element. FormUserSettings looks the element up by this string and
        /// Save_Settings writes the same name, so the two must match.
        /// </summary>
        public override String ToString()
        {
            return ("SerialPort");
        }
        /// <summary>
        /// Returning false means this group never asks the form to save after a driver change.
        /// </summary>
        public Boolean init_Driver_Settings(XElement elements)
        {
            //For the Serial port settings, there are no updates required from Driver Select.
            return false;
        }
        /// <summary>
        /// Port gives the shared comPort name, and the other properties come from the slot picked
        /// by UnitsPort. An unknown property returns false and sets value to null.
        /// </summary>
        public Boolean Get_Setting_String(String Property, ref String value)
        {
            Boolean ret_value = true;
            if (Property == "Address") value = comAddress[UnitsPort].ToString();
            else if (Property == "Port") value = comPort;
            else if (Property == "Baudrate") value = baudrate[UnitsPort].ToString();
            else if (Property == "Parity") value = vParity[UnitsPort].ToString();
            else if (Property == "Databits") value = dataBits[UnitsPort].ToString();
            else { ret_value = false; value = null; }
            return ret_value;
        }

        /// <summary>
        /// Port has no integer form, so it returns false with value 0, the same as an unknown
        /// property.
        /// </summary>
        public Boolean Get_Settings_Int(String Property, ref Int32 value)
        {
            Boolean ret_value = true;
            if (Property == "Address") value = comAddress[UnitsPort];
            else if (Property == "Port") { value = 0; ret_value = false; }
            else if (Property == "Baudrate") value = baudrate[UnitsPort];
            else if (Property == "Parity") value = vParity[UnitsPort];
            else if (Property == "Databits") value = dataBits[UnitsPort];
            else { ret_value = false; value = 0; }
            return ret_value;
        }

        /// <summary>
        /// Same lookup as Get_Settings_Int, with the integer widened to Decimal.
        /// </summary>
        public Boolean Get_Setting_Decimal(String Property, ref Decimal value)
        {
            Boolean ret_value = true;
            if (Property == "Address") value = comAddress[UnitsPort];
            else if (Property == "Port") { value = 0; ret_value = false; }
            else if (Property == "Baudrate") value = baudrate[UnitsPort];
            else if (Property == "Parity") value = vParity[UnitsPort];
            else if (Property == "Databits") value = dataBits[UnitsPort];
            else { ret_value = false; value = 0; }
            return ret_value;
        }

        /// <summary>
        /// Writes slot 1 whatever UnitsPort is, plus UnitsPort and the shared port, matching the
        /// elements Initialise_SerialSettingsData reads. The enclosing Settings element is opened
        /// by the caller.
        /// </summary>
        public void Save_Settings(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("SerialPort");
            CCUtils.XMLHelper.WriteElementAndAttributes(xmlWriter, "Address", "value", comAddress[1].ToString());
            CCUtils.XMLHelper.WriteElementAndAttributes(xmlWriter, "Port", "value", comPort);  
            CCUtils.XMLHelper.WriteElementAndAttributes(xmlWriter, "Baudrate", "value", baudrate[1].ToString());
            CCUtils.XMLHelper.WriteElementAndAttributes(xmlWriter, "Parity", "value", vParity[1].ToString());
            CCUtils.XMLHelper.WriteElementAndAttributes(xmlWriter, "Databits", "value", dataBits[1].ToString());
            CCUtils.XMLHelper.WriteElementAndAttributes(xmlWriter, "UnitsPort", "value", UnitsPort.ToString());
            xmlWriter.WriteEndElement();
        }
        #endregion
    }
}
