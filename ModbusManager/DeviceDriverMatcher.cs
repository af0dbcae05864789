using System.Collections.Generic;
using DataController;

namespace ModbusManager
{
    class DeviceDriverMatcher
    {
        //Firmware Version Ranges
        private const int MAXVU_STANDARD_FW_MIN = 6000;
        private const int MAXVU_STANDARD_FW_MAX = 6999;
        private const int MAXVU_EXTRUSION_FW_MIN = 7000;
        private const int MAXVU_EXTRUSION_FW_MAX = 7999;
        private const int MAXVU_RAIL_STANDARD_FW_MIN = 10000;
        private const int MAXVU_RAIL_STANDARD_FW_MAX = 10999;
        private const int MAXVU_RAIL_EXTRUSION_FW_MIN = 11000;
        private const int MAXVU_RAIL_EXTRUSION_FW_MAX = 11999;
        private const int MAXVU_RAIL_LIMITER_FW_MIN = 12000;
        private const int MAXVU_RAIL_LIMITER_FW_MAX = 12999;
        private const int BINDER_FW_MIN = 13000;
        private const int BINDER_FW_MAX = 13499;
        private const int MESA_FW_MIN = 13500;
        private const int MESA_FW_MAX = 13999;

        //Firmware Names
        private const string MV_STANDARD = "MaxVU Standard";
        private const string MV_EXTRUSION = "MaxVU Extrusion";
        private const string MVR_STANDARD = "MaxVU Rail Standard";
        private const string MVR_EXTRUSION = "MaxVU Rail Extrusion";
        private const string MVR_LIMITER = "MaxVU Rail Limiter";
        private const string MV_BINDER = "Binder MaxVU";
        private const string MV_MESA = "Mesa MaxVU";

        /// <summary>
        /// WrongDriver means the driver's firmware name differs from the one derived from the
        /// version. WrongTag means the names agree but the unit type does not suit that firmware.
        /// </summary>
        public enum ECompatibilityError
        {
            NoError,
            WrongDriver,
            WrongTag
        }

        /// <summary>
        /// Raw unit-type register values 0, 1 and 2 are mapped here. Any other value is not a key.
        /// </summary>
        private readonly Dictionary<int, EUnitType> UnitTypeDict = new Dictionary<int, EUnitType>{
            {0, EUnitType.Extrusion},
            {1, EUnitType.Standard},
            {2, EUnitType.Limiter}
        };

        /// <summary>
        /// Extrusion is the first member, so it has the value 0 and is default(EUnitType). UnitType
        /// relies on this when the lookup fails.
        /// </summary>
        public enum EUnitType
        {
            Extrusion,
            Standard,
            Limiter
        }

        /// <summary>
        /// Checks to find any driver to device incompatibilities
        /// </summary>
        /// <returns>Whether or not the driver matches the device</returns>
        public ECompatibilityError DoesDriverMatch(List<UnitInfo> unitInfoList, DataManager dataManager, out string selectedDriver, out string nameOfFirmware, out EUnitType unitType)
        {
            //Extract FirmwareVersion and UnitType from unitInfoList
            var firmwareVersion = FirmwareVersion(unitInfoList);
            // The list must hold at least two entries, because index 0 gives the unit type and
            // index 1 the firmware version. A shorter list throws ArgumentOutOfRangeException.
            selectedDriver = DriverDevice(dataManager.SelectedDriverString);
            nameOfFirmware = FirmwareName(firmwareVersion);
            unitType = UnitType(unitInfoList);

            //Handle Driver/Firmware mismatch
            if (!selectedDriver.Equals(nameOfFirmware))
            {
                return ECompatibilityError.WrongDriver;
            }
            //Handles UnitType/Firmware mismatch (i.e. extrusion device with standard mode driver)
            else if (UnitTypeFirmwareMismatch(unitType, nameOfFirmware))
            {
                return ECompatibilityError.WrongTag;
            }
            return ECompatibilityError.NoError;
       
        }

        /// <summary>
        /// Gets the firmware name associated with the driver selected
        /// </summary>
        /// <returns>Firmware name for the selected driver</returns>
        private string DriverDevice(string driverSelected)
        {
            // Matching is exact and case-sensitive. Several driver strings map to one firmware
            // name. A null or unlisted string falls through to "Unknown Driver".
            switch (driverSelected)
            {
                case ("MaxVU_DeviceDriver"):
                case ("Lanbeno_20_Series"):
                    return MV_STANDARD;
                case ("MaxVU_Plastics_DeviceDriver"):
                    return MV_EXTRUSION;
                case ("MaxVU_Rail_DeviceDriver"):
                case ("1020_DIN_Rail_Process_Controller"):
                    return MVR_STANDARD;
                case ("MaxVU_Rail_Plastics_DeviceDriver"):
                    return MVR_EXTRUSION;
                case ("ZendeVo"):
                case ("1030_DIN_Rail_Over_Temperature_Controller"):
                    return MVR_LIMITER;
                case ("Binder_MaxVU_DeviceDriver"):
                    return MV_BINDER;
                case ("Mesa_MV80_DeviceDriver"):
                case ("Mesa_MV81_DeviceDriver"):
                    return MV_MESA;
            }
            return "Unknown Driver";
        }

        /// <summary>
        /// Methods finds if a the Unit Type given the firmware doesn't line up with the unit type obtained from the hardware
        /// </summary>
        /// <param name="unitType">Unit Type Obtained from device (first register)</param>
        /// <param name="nameOfFirmware">Firmware Type as set by the Firmware ID (second register)</param>
        private bool UnitTypeFirmwareMismatch(EUnitType unitType, string nameOfFirmware)
        {
            // A firmware name that fits none of the three groups never counts as a mismatch. Each
            // known name fits exactly one group, so only one clause can be true.
            return (ExtrusionFirmware(nameOfFirmware) && unitType != EUnitType.Extrusion) ||
                (StandardFirmware(nameOfFirmware) && unitType != EUnitType.Standard) ||
                    (LimiterFirmware(nameOfFirmware) && unitType != EUnitType.Limiter);
        }

        /// <summary>
        /// Determines if the name of firmware needs the unit tag to be standard
        /// </summary>
        /// <returns>Whether the firmware needs the unit tag to be standard</returns>
        private static bool StandardFirmware(string nameOfFirmware)
        {
            // This is a substring test on the name constants, so renaming one changes its group.
            // Binder has no "Standard" in its name and is added here explicitly.
            return nameOfFirmware.Contains("Standard") || nameOfFirmware.Equals(MV_BINDER);
        }

        //Helper bool methods

        /// <summary>
        /// Determines if the name of firmware needs the unit tag to be Extrusion
        /// </summary>
        /// <returns>Whether the firmware needs the unit tag to be extrusion</returns>
        private bool ExtrusionFirmware(string nameOfFirmware)
        {
            return nameOfFirmware.Contains("Extrusion");
        }

        /// <summary>
        /// Determines if the name of firmware needs the unit tag to be limiter
        /// </summary>
        /// <returns>Whether the firmware needs the unit tag to be limiter</returns>
        private bool LimiterFirmware(string nameOfFirmware)
        {
            // Mesa is listed explicitly because its name has no "Limiter" in it. This means Mesa
            // firmware expects a Limiter unit type.
            return nameOfFirmware.Contains("Limiter") || nameOfFirmware.Equals(MV_MESA);
        }

        /// <summary>
        /// Gets the firmware name from the 2nd register of the unit info
        /// </summary>
        /// <returns>Firmware name from ffirmware version</returns>
        private string FirmwareName(int firmwareVersion)
        {
            // The ranges are inclusive and do not overlap, so the order of these checks does not
            // change the result. For example, 7250 gives MaxVU Extrusion, and 13499 is Binder
            // while 13500 is Mesa. Values outside every range, such as 8000–9999 or below 6000,
            // give "Unknown Firmware ID".
            if (MaxVuStdFw(firmwareVersion))
            {
                return MV_STANDARD;
            }
            else if (MaxVuExtFw(firmwareVersion))
            {
                return MV_EXTRUSION;
            }
            else if (MaxVuRailStdFw(firmwareVersion))
            {
                return MVR_STANDARD;
            }
            else if (MaxVuRailExtFw(firmwareVersion))
            {
                return MVR_EXTRUSION;
            }
            else if (MaxVuRailLimFw(firmwareVersion))
            {
                return MVR_LIMITER;
            }
            else if (BinderFw(firmwareVersion))
            {
                return MV_BINDER;
            }
            else if (MesaFw(firmwareVersion))
            {
                return MV_MESA;
            }
            return "Unknown Firmware ID";
        }

        //Helper bool methods

        /// <summary>
        /// Determines if firmware version is after MaxVu standard and before MaxVu extrusion
        /// </summary>
        /// <returns>Whether or not the version is MaxVu Std Fw</returns>
        private bool MaxVuStdFw (int firmwareVersion)
        {
            return firmwareVersion >= MAXVU_STANDARD_FW_MIN && firmwareVersion <= MAXVU_STANDARD_FW_MAX;
        }

        /// <summary>
        /// Determines if firmware version is after MaxVu extrusion and before MaxVu rail standard
        /// </summary>
        /// <returns>Whether or not the version is MaxVu Extrusion Fw</returns>
        private bool MaxVuExtFw (int firmwareVersion)
        {
            return firmwareVersion >= MAXVU_EXTRUSION_FW_MIN && firmwareVersion <= MAXVU_EXTRUSION_FW_MAX;
        }

        /// <summary>
        /// Determines if firmware version is after MaxVu rail standard and before MaxVu rail extrusion
        /// </summary>
        /// <returns>Whether or not the version is MaxVu Rail Standard Fw</returns>
        private bool MaxVuRailStdFw (int firmwareVersion)
        {
            return firmwareVersion >= MAXVU_RAIL_STANDARD_FW_MIN && firmwareVersion <= MAXVU_RAIL_STANDARD_FW_MAX;
        }

        /// <summary>
        /// Determines if firmware version is after MaxVu rail extrusion and before MaxVu rail limiter
        /// </summary>
        /// <returns>Whether or not the version is MaxVu Rail Extrusion Fw</returns>
        private bool MaxVuRailExtFw (int firmwareVersion)
        {
            return firmwareVersion >= MAXVU_RAIL_EXTRUSION_FW_MIN && firmwareVersion <= MAXVU_RAIL_EXTRUSION_FW_MAX;
        }

        /// <summary>
        /// Determines if firmware version is after MaxVu rail limiter and before Binder Fw
        /// </summary>
        /// <returns>Whether or not the version is MaxVu Rail Limiter Fw</returns>
        private bool MaxVuRailLimFw (int firmwareVersion)
        {
            return firmwareVersion >= MAXVU_RAIL_LIMITER_FW_MIN && firmwareVersion <= MAXVU_RAIL_LIMITER_FW_MAX;
        }

        /// <summary>
        /// Determines if firmware version is Binder Fw
        /// </summary>
        /// <returns>Whether or not the version is Binder Fw</returns>
        private bool BinderFw(int firmwareVersion)
        {
            return firmwareVersion >= BINDER_FW_MIN && firmwareVersion <= BINDER_FW_MAX;
        }


        /// <summary>
        /// Determines if firmware version is Mesa Fw
        /// </summary>
        /// <returns>Whether or not the version is Mesa Fw</returns>
        private bool MesaFw(int firmwareVersion)
        {
            return firmwareVersion >= MESA_FW_MIN && firmwareVersion <= MESA_FW_MAX;
        }

        /// <summary>
        /// Gets unit type from unitInfoList (first register)
        /// </summary>
        /// <returns>The unit type based off the first register of the unit info list</returns>
        private EUnitType UnitType(List<UnitInfo> unitInfoList)
        {
            // The register value is cast to int, which drops any fractional part before the
            // lookup.
            var temp = (int)unitInfoList[0].value;
            EUnitType type;
            // When the key is missing, TryGetValue sets type to default(EUnitType), which is
            // Extrusion. An unrecognised register therefore reads as Extrusion rather than
            // failing.
            UnitTypeDict.TryGetValue(temp, out type);
            return type;
        }
        /// <summary>
        /// Gets firmware version from unitInfoList (second register)
        /// </summary>
        /// <returns>The firmware version based off the second register of the unit info list</returns>
        private int FirmwareVersion(List<UnitInfo> unitInfoList)
        {
            // The version is cast to int before the range checks, so a value such as 6999.9
            // becomes 6999 and counts as MaxVU Standard.
            return (int)unitInfoList[1].value;
        }
    }
}
