/*
 * Provides ready-made command strings for an identifier accessory behind the RS232 port, as static
 * read-only properties. FW3 and FW4 expose many of the same property names with different codes
 * for each firmware generation. A caller selects the class that matches the accessory's firmware
 * and reads the same-named property. Most strings follow the pattern "SGBT|code|" with a trailing
 * pipe.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Tracking.Command.Protocols
{
    public class SGBrasProtocol
    {
        /// <summary>
        /// Not SGBT-prefixed and placed outside both firmware classes, so the same text is used
        /// whatever the firmware.
        /// </summary>
        public static string WatchDogTimer
        {
            get { return "WATCHDOG TIMER - RS232"; }
        }

        /// <summary>
        /// In this set, codes are plain integers such as "45", apart from the one variant noted
        /// below.
        /// </summary>
        public class FW3
        {
            public static string DisableRFID
            {
                get { return "SGBT|0|"; }
            }
            public static string AntiTheftON
            {
                get { return "SGBT|45|"; }
            }

            public static string AntiTheftOFF
            {
                get { return "SGBT|44|"; }
            }

            public static string RequestAllIDCards
            {
                get { return "SGBT|7|"; }
            }
            public static string EraseAllIDCards
            {
                get { return "SGBT|8|"; }
            }
            public static string MaxtrackProtocol
            {
                get { return "SGBT|10|"; }
            }
            /// <summary>
            /// Only FW3 has this extra variant. Its code uses the dotted two-decimal form rather
            /// than FW3's plain integers.
            /// </summary>
            public static string MaxtrackProtocolFW361
            {
                get { return "SGBT|11.00|"; }
            }
            public static string OriginalByteOrder
            {
                get { return "SGBT|32|"; }
            }
            public static string ReadsOnlyDriver
            {
                get { return "SGBT|33|"; }
            }
            public static string ReadsOnlyPassenger
            {
                get { return "SGBT|34|"; }
            }
            public static string ReadsDriverAndPassenger
            {
                get { return "SGBT|35|"; }
            }
            public static string DisableBuzzerAfterIgnition
            {
                get { return "SGBT|42|"; }
            }
            /// <summary>
            /// This command has a second field, "00", followed by its own trailing pipe. FW4's
            /// version has the same shape.
            /// </summary>
            public static string DisableTimerToDetectIgnition
            {
                get { return "SGBT|20|00|"; }
            }
            public static string RequestIdentifierFirmwareVersion
            {
                get { return "SGBT|21|"; }
            }
        }
        /// <summary>
        /// In this set, codes take a two-digit group, a dot and a sub-code, such as "11.1". Entries
        /// sharing a group differ only in the part after the dot.
        /// </summary>
        public class FW4
        {
            #region RFID
            public static string DisableRFID
            {
                get { return "SGBT|04.0|"; }
            }
            /// <summary>
            /// EnableRFID, DisableBuzzer and DisableOutput exist only in FW4. Code written against
            /// FW3 has no equivalent property to read.
            /// </summary>
            public static string EnableRFID
            {
                get { return "SGBT|04.1|"; }
            }
            #endregion

            #region BUZZER
            public static string DisableBuzzer
            {
                get { return "SGBT|04.2|"; }
            }
            #endregion

            #region OUTPUT
            public static string DisableOutput
            {
                get { return "SGBT|04.9|"; }
            }
            #endregion

            #region ANTI THEFT
            public static string AntiTheftON
            {
                get { return "SGBT|11.1|"; }
            }

            public static string AntiTheftOFF
            {
                get { return "SGBT|11.0|"; }
            }
            #endregion

            #region ID CARDS
            public static string RequestAllIDCards
            {
                get { return "SGBT|07.3|"; }
            }
            public static string EraseAllIDCards
            {
                get { return "SGBT|07.2|"; }
            }
            #endregion

            #region MAXTRACK PROTOCOL
            public static string MaxtrackProtocol
            {
                get { return "SGBT|14.0|"; }
            }
            #endregion

            #region BYTE ORDER
            public static string OriginalByteOrder
            {
                get { return "SGBT|10.0|"; }
            }
            public static string ReadsOnlyDriver
            {
                get { return "SGBT|09.0|"; }
            }
            public static string ReadsOnlyPassenger
            {
                get { return "SGBT|09.1|"; }
            }
            public static string ReadsDriverAndPassenger
            {
                get { return "SGBT|09.2|"; }
            }
            #endregion

            #region BUZZER
            public static string DisableBuzzerAfterIgnition
            {
                get { return "SGBT|04.4|"; }
            }
            #endregion

            #region IGNITION INPUT
            public static string DisableTimerToDetectIgnition
            {
                get { return "SGBT|15.0|00|"; }
            }
            #endregion

            #region IDENTIFIER FIRMWARE VERSION
            public static string RequestIdentifierFirmwareVersion
            {
                get { return "SGBT|01.0|"; }
            }
            #endregion

        }
    }
}
