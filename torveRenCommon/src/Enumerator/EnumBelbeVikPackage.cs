/*
 * Byte-backed code tables for one tracker protocol: event codes, GPS and clock flag codes, the
 * issuer of a message, and login reason codes. Because each enum is backed by byte, every value
 * must fit in 0 to 255. A raw byte can be cast to any of these enums even when no member matches,
 * and the result stays an unnamed number. Every member has an explicit value, so reordering lines
 * changes nothing, but editing a value changes which name a given byte maps to.
 */
namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Event codes that mix hex and decimal literals and are declared out of numeric order. Each
    /// trailing hex comment matches its decimal value; for example, 136 is 0x88. No two members
    /// share a value, so a byte maps to at most one name, and ToString returns that name.
    /// </summary>
    public enum EnumBelbeVikEvent : byte
    {
        //Eventos detectados na BSC
        EVNT_TAG                  = 0x01,
        EVNT_DATA_COUNTER         = 18,
        EVNT_ODOMETER             = 50,
        EVNT_GPS_ANTENNA          = 52,
        EVNT_GPS_ABS_01           = 58,
        EVNT_FLASH_ERROR          = 0x0B,
        EVNT_FW_RXOK              = 0x02,
        EVNT_IP_UPDATE            = 20,
        EVNT_FW_UPDATE            = 59,
        EVNT_WIFI_UPDATE          = 22,
        EVNT_POWER_DEAD           = 0x04,
        EVNT_POWER_ALIVE          = 0x05,
        EVNT_ALTERNATOR_WARNING   = 0x0D,
        EVNT_LOW_BAT_WARNING      = 0x0E,
        EVNT_LOW_BAT_SHUTDOWN     = 0x0F,
        EVNT_SYSTEM_RST           = 0x06,
        EVNT_RESET                = 0x07,
        EVNT_SEQRCV_OK            = 0x08,
        EVNT_SEQRCV_ERR           = 0x09,
        /// <summary>
        /// Macro codes sit apart from the rest at 136, 137, 144 and 145, and 138 to 143 have no
        /// member.
        /// </summary>
        EVNT_MACRO_COD            = 136,    //0x88
        EVNT_MACRO_ALM            = 137,    //0x89
        EVNT_MACRO_RFID           = 144,    //0x90
        EVNT_MACRO_TXT            = 145,    //0x91
        EVNT_DM1_LIST             = 23,     //0x17
        EVNT_DM2_LIST             = 24,     //0x18
        EVNT_ENGINE_ON            = 48,     //0x30
        EVNT_ENGINE_OFF           = 49,     //0x31
        EVNT_HRVST_ABS_01         = 56,     //0x38
        EVNT_HRVST_FT_01          = 57,     //0x39
        EVNT_HRVST_FT_02          = 60,     //0x3C
        EVNT_HRVST_FT_03          = 62,     //0x3E
        EVNT_PLNT_FT_01           = 63,     //0x3F
        EVNT_PLV_FT_01            = 61,     //0x3D
        EVNT_PLV_FT_02            = 64,     //0x40
        EVNT_PLV_FT_04            = 66,     //0x42
        EVNT_KRONE_FT_01          = 68,    //0x44
        EVNT_HERBICAT_FT_01       = 69,    //0x45
        EVNT_CANA_FT_01           = 70,    //0x46
        EVNT_CANA_FT_02           = 71,    //0x47
        EVNT_ULTRASOM_T_02        = 72,    //0x48
        EVNT_KUHN_FT01            = 73,    //0x49
        EVNT_BSC_01               = 74,      //0x4A
        EVNT_BSC_02               = 75,      //0x4B
        EVNT_PLNT_FT_02           = 76,      //0x4C
        EVNT_PLNT_FT_03           = 77,      //0x4D
        EVNT_KRONE_FT02           = 78,      //0x4E
        EVNT_ACCURA_FT01          = 79,      //0x4F
        EVNT_CANA_FT03            = 80,      //0x50
        EVNT_KUHN_FPMPON          = 81,      //0x51
        EVNT_KUHN_FPMPOFF         = 82,      //0x52
        EVNT_KUHN_SP2FLX          = 83,      //0x53
        EVNT_ACCEL_P              = 87,      //0x57
        EVNT_ACCEL_N              = 88,      //0x58
        EVNT_BSC_03               = 89,      //0x59
        EVNT_BSC_04               = 90,      //0x5A
        /// <summary>
        /// The _IN and _OUT partners do not follow a fixed offset. Idle is 92 and 84, speed is 93
        /// and 85, and rpm is 94 and 86, but engine temperature is 95 and 91, so an OUT code cannot
        /// be computed from its IN code.
        /// </summary>
        EVNT_ENGINE_IDLE_IN       = 92,      //0x5C
        EVNT_ENGINE_IDLE_OUT      = 84,      //0x54
        EVNT_SPEED_MAX_IN         = 93,      //0x5D
        EVNT_SPEED_MAX_OUT        = 85,      //0x55
        EVNT_RPM_MAX_IN           = 94,      //0x5E
        EVNT_RPM_MAX_OUT          = 86,      //0x56
        EVNT_ENGINETEMP_MAX_IN    = 95,      //0x5F
        EVNT_ENGINETEMP_MAX_OUT   = 91,      //0x5B
        EVNT_PLV_FT06             = 97,      //0x61
        EVNT_PLV_FT07             = 98,      //0x62
        EVNT_PLV_FT08             = 99,      //0x63
        EVNT_WSC1                 = 100,     //0x64
        EVNT_WSC2                 = 101,     //0x65
        EVNT_ACCURA_FT02          = 102,     //0x66

        //servidor
        VIRTUAL_EVNT_ALMACO_SPC20    = 0xB0,

        // Names the code reads (HasTelemetry, the position status rules) with no device code known
        // here; they take free values after the server range.
        LOW_BATTERY                               = 0xB1,
        /// <summary>
        /// From 0xB1 to 0xD4, each _ENDED member is one above its start member; for example,
        /// LOW_BATTERY is 0xB1 and LOW_BATTERY_ENDED is 0xB2. The alternator connection pair, 0xC3
        /// and 0xC4, follows the same spacing.
        /// </summary>
        LOW_BATTERY_ENDED                         = 0xB2,
        GPS_SIGNAL_JAMMING                        = 0xB3,
        GPS_SIGNAL_JAMMING_ENDED                  = 0xB4,
        GPS_ANTENNA_CUT_OFF                       = 0xB5,
        GPS_ANTENNA_CUT_OFF_ENDED                 = 0xB6,
        LOW_BATTERY_FOR_KEEP_POWER                = 0xB7,
        LOW_BATTERY_FOR_KEEP_POWER_ENDED          = 0xB8,
        GPS_ANTENNA_CUT_OFF_ALERT                 = 0xB9,
        GPS_ANTENNA_CUT_OFF_ALERT_ENDED           = 0xBA,
        GPS_SIGNAL_JAMMING_ALERT                  = 0xBB,
        GPS_SIGNAL_JAMMING_ALERT_ENDED            = 0xBC,
        GPS_SATELLITES_NOT_ACQUIRED               = 0xBD,
        GPS_SATELLITES_NOT_ACQUIRED_ENDED         = 0xBE,
        GPS_SATELLITES_NOT_ACQUIRED_ALERT         = 0xBF,
        GPS_SATELLITES_NOT_ACQUIRED_ALERT_ENDED   = 0xC0,
        LOW_BATTERY_FOR_KEEP_POWER_ALERT          = 0xC1,
        LOW_BATTERY_FOR_KEEP_POWER_ALERT_ENDED    = 0xC2,
        ALTERNATOR_CONNECTION_STATUS_CONNECTED    = 0xC3,
        ALTERNATOR_CONNECTION_STATUS_DISCONNECTED = 0xC4,
        EVAP_CANISTER                             = 0xC5,
        EVAP_CANISTER_ENDED                       = 0xC6,
        O2_SENSOR                                 = 0xC7,
        O2_SENSOR_ENDED                           = 0xC8,
        THERMOSTAT                                = 0xC9,
        THERMOSTAT_ENDED                          = 0xCA,
        ALTERNATOR                                = 0xCB,
        ALTERNATOR_ENDED                          = 0xCC,
        FUEL_LEVEL_SENSOR                         = 0xCD,
        FUEL_LEVEL_SENSOR_ENDED                   = 0xCE,
        INJECTOR_RAIL                             = 0xCF,
        INJECTOR_RAIL_ENDED                       = 0xD0,
        FUEL_PUMP_RELAY                           = 0xD1,
        FUEL_PUMP_RELAY_ENDED                     = 0xD2,
        OIL_PRESSURE                              = 0xD3,
        OIL_PRESSURE_ENDED                        = 0xD4,
        /// <summary>
        /// Trip distance members run from 0xD5 to 0xDA in rising distance. The block ends at 0xDE,
        /// which leaves 0xDF to 0xFF for new members within the byte range.
        /// </summary>
        TRIP_05mi                                 = 0xD5,
        TRIP_10mi                                 = 0xD6,
        TRIP_50mi                                 = 0xD7,
        TRIP_100mi                                = 0xD8,
        TRIP_150mi                                = 0xD9,
        TRIP_200mi                                = 0xDA,
        INTERNAL_TEMPERATURE_LESS_THAN_MINUS_FORTY= 0xDB,
        IOP                                       = 0xDC,
        STRINGER_EVENT_INCREASE                   = 0xDD,
        STRINGER_EVENT_DECREASE                   = 0xDE,
    }

    /// <summary>
    /// GPS flag codes 0x01 to 0x08. Zero is not a member, so a default or unset byte of 0 has no
    /// name. The RELATIVE members are named by byte counts from three down to zero, followed by two
    /// reserved codes.
    /// </summary>
    public enum EnumBelbeVikGpsFlag : byte
    {
        UNAVAILABLE = 0x01,
        ABSOLUTE = 0x02,
        RELATIVE_THREE_BYTES = 0x03,
        RELATIVE_TWO_BYTES = 0x04,
        RELATIVE_ONE_BYTE = 0x05,
        RELATIVE_ZERO_BYTE = 0x06,
        RELATIVE_RESERVED_ONE = 0x07,
        RELATIVE_RESERVED_TWO = 0x08
    }

    /// <summary>
    /// Message origin: 0x01 is TRACER and 0x02 is SERVER, and a zero byte matches neither.
    /// </summary>
    public enum EnumBelbeVikIssuing : byte
    {
        TRACER = 0x01,
        SERVER = 0x02
    }

    /// <summary>
    /// Login reason codes 0x00 to 0x06. FIRST_ATTEMPT is zero, so default(EnumBelbeVikLoginCode)
    /// and an unset byte both read as a first attempt.
    /// </summary>
    public enum EnumBelbeVikLoginCode : byte
    {
        FIRST_ATTEMPT = 0x00,
        NETWORK_COVERAGE_LOST = 0x01,
        CONNECTION_CLOSED_BY_SERVER = 0x02,
        UNACKNOWLEDGED_DATA = 0x03,
        CONNECTION_TIMEOUT = 0x04,
        LOGIN_TIMEOUT = 0x05,
        CONNECTION_REQUESTED = 0x06
    }

    /// <summary>
    /// Clock flag codes 0x01 to 0x04; there is no zero member, so the default has no name.
    /// </summary>
    public enum EnumBelbeVikRtcFlag : byte
    {
        RELATIVE = 0x01,
        ONE_SECOND = 0x02,
        ABSOLUTE_ZERO = 0x03,
        ABSOLUTE_TWELVE = 0x04
    }
}
