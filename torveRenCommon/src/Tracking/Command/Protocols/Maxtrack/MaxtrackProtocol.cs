/*
 * Builds XML command payloads for Maxtrack tracking devices and queues them through the
 * CommandProtocol base class for delivery over UDP. Each supported command method fills one
 * CommandWrapperData holding a single CommandData. That CommandData carries a retry count, a
 * numeric type, a prefixed command id, a UTC expiry string, the device product id, the numeric
 * serial, and a list of Id/Value parameters. The private SetCommand serialises that object to XML,
 * can turn escaped characters back into real ones, encodes the text as UTF-8 and passes the bytes
 * to the base SetCommand with a numeric value and a readable description. Every public method ends
 * by returning GetCommand(false). Methods that have no Maxtrack payload skip SetCommand, and most
 * of them log an INFO message first.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace _torveRen.Common.Tracking.Command.Protocols.Maxtrack
{
    /// <summary>
    /// Each instance is tied to one device: the builders read ID_Product, SerialNumber and ID from
    /// the stored device on every call, and every queued packet is tagged with the fixed MAXTRACK
    /// manufacturer.
    /// </summary>
    public class MaxtrackProtocol : CommandProtocol
    {
        private readonly string serialNumber;
        /// <summary>
        /// Always MAXTRACK, set in the constructor; the private SetCommand forwards it to the base
        /// SetCommand so each queued packet carries the manufacturer.
        /// </summary>
        private readonly EnumManufacturer manufacturer;
        /// <summary>
        /// Kept whole, not copied into fields, so each command reads the product id, serial and ID
        /// from this object at the moment the command is built.
        /// </summary>
        private readonly Domain.Device device;
        /// <summary>
        /// Layout of every CommandTimeout string: four-digit year, month and day, then 24-hour
        /// time, always computed from the current UTC time plus a per-command offset.
        /// </summary>
        private const string commandTimeoutFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// device.SerialNumber is read for the base constructor call before the body runs, so a
        /// null device throws there. The route given to the base is always UDP.
        /// </summary>
        public MaxtrackProtocol(Domain.Device device) : base(device.SerialNumber, CommandRoute.UDP)
        {
            serialNumber = device.SerialNumber;
            manufacturer = EnumManufacturer.MAXTRACK;
            this.device = device;
        }

        public override CommandPacket Block(bool isProgressive)
        {
            // The command id is a readable prefix plus the result of Generator.UniqueNumber with
            // the given argument. Each command kind uses its own prefix, so the id shows what kind
            // of command was sent.
            string commandId = $"DOBLOCK{Generator.UniqueNumber(6)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        // Block allows 5 attempts and expires 12 hours after the current UTC time;
                        // if it is 08:00:00 now, the time part reads 20:00:00. The Serial line
                        // below uses int.Parse, so a serial that is not a whole number in int
                        // range throws before anything is queued.
                        Attempts = 5,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddHours(12).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new()
                        {
                            Parameters =isProgressive ? 
                            [    new ParameterData() { Id = "SET_OUTPUT_MACRO", Value = "1" }]
                            :
                            [
                                new ParameterData() { Id = "SET_OUTPUT", Value = "1" }, 
                                new ParameterData() { Id = "SET OUTPUT 1", Value = "1" } 
                            ]
                            
                        }
                    }
                }
            };
            // The value 1 is stored with BLOCK; Unblock stores 0 for the opposite state. No
            // characters are mapped back because no CDATA is involved.
            SetCommand(commandId, data, false, 1, CommandType.BLOCK);

            return GetCommand(false);
        }

        /// <summary>
        /// Unlike Block, there is no progressive variant here. The payload always sends SET_OUTPUT
        /// as a flag with SET OUTPUT 1 set to 0, the mirror of Block's non-progressive pair.
        /// </summary>
        public override CommandPacket Unblock()
        {
            string commandId = $"UNBLOCK{Generator.UniqueNumber(6)}";

            CommandWrapperData data = new()
                {
                    Commands = new CommandData[]
                    {
                        new()
                        {
                            // Unblock gets twice Block's attempts (10) and twice its expiry window
                            // (24 hours), both counted from the current UTC time.
                            Attempts = 10,
                            Type = 51,
                            CommandId = commandId,
                            CommandTimeout = DateTimeUtil.UtcNow.AddHours(24).ToString(commandTimeoutFormat),
                            Protocol = device.ID_Product,
                            Serial = int.Parse(device.SerialNumber),
                            Parameters = new()
                            {
                                Parameters = new ParameterData[]
                                {
                                    new ParameterData() { Id = "SET_OUTPUT", Value = "1" },
                                    new ParameterData() { Id = "SET OUTPUT 1", Value = "0" }
                                }
                            }
                        }
                    }
                };
            // Queues the XML under the UNBLOCK type with value 0, then returns GetCommand(false)
            // like every other builder.
            SetCommand(commandId, data, false, 0, CommandType.UNBLOCK);

            return GetCommand(false);
        }

        /// <summary>
        /// Drives output 2 instead of output 1: the SET_OUTPUT flag is 1 and SET OUTPUT 2 is 0.
        /// </summary>
        public override CommandPacket BuzzerOff()
        {
            string commandId = $"UNBUZZER{Generator.UniqueNumber(6)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        // This expiry is counted with AddDays(24), so it is 24 days ahead, not the
                        // 24 hours used by Unblock.
                        Attempts = 10,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(24).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new()
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData() { Id = "SET_OUTPUT", Value = "1" },
                                new ParameterData() { Id = "SET OUTPUT 2", Value = "0" }
                            }
                        }
                    }
                }
            };
            SetCommand(commandId, data, false, 0, CommandType.BUZZER_OFF);
            return GetCommand(false);
        }

        /// <summary>
        /// Mirror of BuzzerOff: SET OUTPUT 2 is 1 and the stored value is 1. It allows 5 attempts
        /// and an expiry 12 days ahead, counted with AddDays.
        /// </summary>
        public override CommandPacket BuzzerOn()
        {
            string commandId = $"DOBUZZER{Generator.UniqueNumber(6)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        Attempts = 5,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(12).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new()
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData() { Id = "SET_OUTPUT", Value = "1" },
                                new ParameterData() { Id = "SET OUTPUT 2", Value = "1" }
                            }
                        }
                    }
                }
            };
            SetCommand(commandId, data, false, 1, CommandType.BUZZER_ON);
            return GetCommand(false);
        }

        /// <summary>
        /// Sends the single SET_RESET_TO_DEFAULT flag. Its id asks Generator.UniqueNumber for 7
        /// digits where most other builders ask for 8.
        /// </summary>
        public override CommandPacket FactoryReset()
        {
            string commandId = $"RESETDFLT{Generator.UniqueNumber(7)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        Attempts = 10,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new()
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData() { Id = "SET_RESET_TO_DEFAULT", Value = "1" }
                            }
                        }
                    }
                }
            };
            SetCommand(commandId, data, false, 0, CommandType.FACTORY_RESET);
            return GetCommand(false);
        }

        /// <summary>
        /// Uses type 53 rather than the 51 used by most builders, with a single DELAY parameter set
        /// to "10".
        /// </summary>
        public override CommandPacket Reboot()
        {
            string commandId = $"RESET{Generator.UniqueNumber(8)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        Attempts = 10,
                        Type = 53,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new ParameterWrapperData
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData() { Id = "DELAY", Value = "10" }
                            }
                        }
                    }
                }
            };
            SetCommand(commandId, data, false, 0, CommandType.REBOOT);
            return GetCommand(false);
        }

        /// <summary>
        /// Requisita pacote contendo ICCID do dispositivo
        /// </summary>
        public override CommandPacket RequestIccid()
        {
            // Type 62 with an empty ParameterWrapperData whose Parameters array stays null.
            // SetCommand's null check in its parameter loop accepts this.
            string commandId = $"ICCID{Generator.UniqueNumber(8)}";

            CommandWrapperData data = new()
            {
                Commands =
                [
                    new()
                    {
                        Attempts = 10,
                        Type = 62,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new ParameterWrapperData()
                    }
                ]
            };
            SetCommand(commandId, data, false, 0, CommandType.REQUEST_ICCID);
            return GetCommand(false);
        }

        /// <summary>
        /// Builds no payload and logs nothing. The result is whatever GetCommand(false) returns
        /// without a new SetCommand call.
        /// </summary>
        public override CommandPacket SetGeoFence(int id, int radius, double latitude, double longitude, int speed)
        {
            return GetCommand(false);
        }

        /// <summary>
        /// Type 50 with a single CONFIGURATION parameter of "10". The expiry is 7 days ahead, the
        /// default used by most builders in this class.
        /// </summary>
        public override CommandPacket RequestSetup()
        {
            string commandId = $"CONFIG{Generator.UniqueNumber(8)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new CommandData
                    {
                        Attempts = 10,
                        Type = 50,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new ParameterWrapperData
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData() { Id = "CONFIGURATION", Value = "10" }
                            }
                        }
                    }
                }
            };

            SetCommand(commandId, data, false, 0, CommandType.REQUEST_SETUP);

            return GetCommand(false);
        }

        public override CommandPacket RequestVersion()
        {
            // Only logs at INFO level under the ALIVE application and queues nothing; the caller
            // gets GetCommand(false) as in the other stubs.
            Logger.CaptureMessage("REQUEST_Version command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetLibraryinDevice(int id, int fileType)
        {
            Logger.CaptureMessage("Set_Driver_Library command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket RequestIMSI()
        {
            Logger.CaptureMessage("REQUEST_IMSI command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        /// <summary>
        /// The only builder that uses type 49, with the single parameter MXT_REQUEST_POS set to
        /// "1".
        /// </summary>
        public override CommandPacket RequestPosition()
        {
            string commandId = $"LASTPOS{Generator.UniqueNumber(8)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new CommandData
                    {
                        Attempts = 10,
                        Type = 49,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new ParameterWrapperData
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData() { Id = "MXT_REQUEST_POS", Value = "1" }
                            }
                        }
                    }
                }
            };

            SetCommand(commandId, data, false, 0, CommandType.REQUEST_POSITION);

            return GetCommand(false);
        }

        /// <summary>
        /// firstIp and firstPort fill both the primary and the secondary slots. APN, login and pass
        /// are not put in the payload and appear only in the description.
        /// </summary>
        public override CommandPacket Redirect(string firstIp, int firstPort, string APN, string login, string pass)
        {
            string commandId = $"REDIRECT{Generator.UniqueNumber(8)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        // Port numbers are sent as decimal strings; for example, port 5000 becomes
                        // "5000" in both PRIMARY PORT and SECONDARY PORT.
                        Attempts = 10,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new()
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData { Id = "SET_IP_PORT", Value = "1" },
                                new ParameterData { Id = "PRIMARY IP", Value = firstIp },
                                new ParameterData { Id = "PRIMARY PORT", Value = firstPort.ToString() },
                                new ParameterData { Id = "SECONDARY IP", Value = firstIp },
                                new ParameterData { Id = "SECONDARY PORT", Value = firstPort.ToString() },
                            }
                        }
                    }
                }
            };
            // The description holds all five arguments verbatim, including login and pass, and
            // travels with the command through the base SetCommand.
            string description = $"Primeiro IP: {firstIp}, Primeira porta: {firstPort}, APN: {APN}, Login: {login}, Senha: {pass}";
            SetCommand(commandId, data, false, 0, CommandType.REDIRECT, false, null, description);
            return GetCommand(false);
        }

        public override CommandPacket RequestStatus()
        {
            Logger.CaptureMessage("REQUEST_STATUS command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SendMaxIOConfiguration()
        {
            Logger.CaptureMessage("SendMaxIOConfiguration command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket GetSensors()
        {
            Logger.CaptureMessage("GetSensors command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        /// <summary>
        /// seconds is sent in full as a decimal string in the HOURMETER parameter.
        /// </summary>
        public override CommandPacket SetHourmeter(long seconds)
        {
            string commandId = $"HRMETER{Generator.UniqueNumber(8)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        Attempts = 10,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new()
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData { Id = "SET_HOURMETER", Value = "1" },
                                new ParameterData { Id = "HOURMETER", Value = seconds.ToString() }
                            }
                        }
                    }
                }
            };

            string description = $"Horímetro = {seconds} segundos";

            // The (int) cast keeps only the low 32 bits of a long. For example, 5,000,000,000
            // seconds becomes 705,032,704 in the stored value, while the payload still carries
            // 5000000000.
            SetCommand(commandId, data, false, (int)seconds, CommandType.SET_HOURMETER, false, null, description);

            return GetCommand(false);
        }

        /// <summary>
        /// enableDeepSleep chooses the keep-working timer: true sends "0", and false (the default)
        /// sends "240".
        /// </summary>
        public override CommandPacket SetIgnitionOffReportInterval(int igOffReportInterval, bool enableDeepSleep = false)
        {
            string commandId = $"TIMEOFF{Generator.UniqueNumber(8)}";
            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        // The three parameters are a set flag, the interval itself in seconds as a
                        // string, and the keep-working timer chosen above.
                        Attempts = 10,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new()
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData { Id = "SET_REPORT_TIME_IGNITION_OFF", Value = "1" },
                                new ParameterData { Id = "REPORT TIME IGNITION OFF", Value = igOffReportInterval.ToString() },
                                new ParameterData { Id = "SET_KEEP_WORKING_TIMER", Value = enableDeepSleep ? "0" : "240" },
                            }
                        }
                    }
                }
            };
            string description = $"Intervalo: {igOffReportInterval} segundos, Deep sleep = {(enableDeepSleep ? "Habilitado" : "Desabilitado")}";
            // The interval itself is the stored numeric value, and the description shows the deep
            // sleep state as text.
            SetCommand(commandId, data, false, igOffReportInterval, CommandType.IG_OFF_REPORT_INTERVAL, false, null, description);
            return GetCommand(false);
        }

        /// <summary>
        /// Same shape as the ignition-off setter but with the moving-report pair only; there is no
        /// keep-working timer here.
        /// </summary>
        public override CommandPacket SetIgnitionOnReportInterval(int igOnReportInterval)
        {
            string commandId = $"TIMEMOV{Generator.UniqueNumber(8)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        Attempts = 10,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new()
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData { Id = "SET_REPORT_TIME_MOVING", Value = "1" },
                                new ParameterData { Id = "REPORT TIME MOVING", Value = igOnReportInterval.ToString() }
                            }
                        }
                    }
                }
            };

            string description = $"Intervalo: {igOnReportInterval} segundos";

            SetCommand(commandId, data, false, igOnReportInterval, CommandType.IG_ON_REPORT_INTERVAL, false, null, description);

            return GetCommand(false);
        }

        public override CommandPacket SetSpeedByRoad(int? speed1, int? speed2, int? speed3)
        {
            return GetCommand(false);
        }

        public override CommandPacket SetMaxSpeed(int? maxSpeed, int? tolerance = default, bool outputMaxSpeedDisable = false)
        {
            // A null speed is sent as 0. For example, SetMaxSpeed(null) sends MAX SPEED LIMIT "0"
            // and stores 0. tolerance and outputMaxSpeedDisable do not reach the payload.
            maxSpeed ??= 0;

            string commandId = $"MXSPEED{Generator.UniqueNumber(8)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        Attempts = 10,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new ParameterWrapperData
                        {
                            Parameters = new ParameterData[]
                            {
                              new ParameterData { Id = "SET_MAX_SPEED_LIMIT", Value = "1" },
                              new ParameterData { Id = "MAX SPEED LIMIT", Value = maxSpeed.ToString() },
                            }
                        }
                    }
                }
            };

            string description = $"Velocidade máxima = {maxSpeed}Km/h";

            // maxSpeed.Value cannot throw here because the null case was replaced by 0 at the top.
            SetCommand(commandId, data, false, maxSpeed.Value, CommandType.MAX_SPEED, false, null, description);

            return GetCommand(false);
        }

        public override CommandPacket SetMaxSpeedRainy(int? maxSpeed)
        {
            // A null speed becomes 0, as in SetMaxSpeed. The parameter ids differ from
            // SetMaxSpeed's: SET_RAIN_MAXSPEED and MAX_SPEED with underscores.
            maxSpeed ??= 0;

            string commandId = $"RAINSPD{Generator.UniqueNumber(8)}";
            var data = new CommandWrapperData
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        Attempts = 10,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new ParameterWrapperData
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData { Id = "SET_RAIN_MAXSPEED", Value = "1" },
                                new ParameterData { Id = "MAX_SPEED", Value = maxSpeed.ToString() }
                            }
                        }
                    }
                }
            };
            string description = $"Velocidade máxima na chuva = {maxSpeed}Km/h";
            SetCommand(commandId, data, false, maxSpeed.Value, CommandType.MAX_SPEED_RAINY, false, null, description);
            return GetCommand(false);
        }

        public override CommandPacket SetMaxSpeedInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedInsideGeozone command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetMaxSpeedRainyInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedRainyInsideGeozone command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket minSpeedOnNeutral(int minSpeed)
        {
            Logger.CaptureMessage("MinSpeedOnNeutral command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetWifi(string ssid, string password, bool WPAAuthentication = true)
        {
            Logger.CaptureMessage("SetWifi command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        /// <summary>
        /// Allows 25 attempts, the most of any builder here, and expires 3 days ahead. The odometer
        /// is sent as its full unsigned decimal string.
        /// </summary>
        public override CommandPacket SetOdometer(uint odometer)
        {
            string commandId = $"ODOMETER{Generator.UniqueNumber(8)}";

            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        Attempts = 25,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(3).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new ParameterWrapperData
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData { Id = "SET_ODOMETER", Value = "1" },
                                new ParameterData { Id = "ODOMETER", Value = odometer.ToString() }
                            }
                        }
                    }
                }
            };
            string description = $"Odômetro = {odometer}";

            // The unchecked int cast round-trips through the base's uint parameter. For example,
            // 3,000,000,000 becomes -1,294,967,296 as int and 3,000,000,000 again as uint, so
            // large odometers survive.
            SetCommand(commandId, data, false, (int)odometer, CommandType.SET_ODOMETER, false, null, description);

            return GetCommand(false);
        }

        public override CommandPacket SendDataToRs232(string text, bool isHexadecimal = false, bool doWrapCdata = true)
        {
            // The limit counts characters of the raw text before any wrapping: 600 passes and 601
            // throws. CDATA wrapping can then add 12 characters, giving up to 612. A null text
            // throws on Length.
            if (text.Length > 600)
            {
                throw new Exception("Cannot send data greater than 600 bytes: " + text);
            }

            // The non-short-circuit & still gives a plain AND of the two flags. Only ASCII text
            // with doWrapCdata true is wrapped; hexadecimal text is never wrapped.
            text = !isHexadecimal & doWrapCdata ? "<![CDATA[" + text + "]]>" : text;

            string commandId = $"RS232{Generator.UniqueNumber(8)}";
            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        // Type 63. The second parameter's id is DATA_HEX or DATA_ASCII, chosen by
                        // isHexadecimal, and it carries the possibly wrapped text.
                        Attempts = 10,
                        Type = 63,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(3).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new ParameterWrapperData()
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData { Id = "SEND_DATA_TO_RS232", Value = "1" },
                                new ParameterData { Id = (isHexadecimal ? "DATA_HEX" : "DATA_ASCII"), Value = text }
                            }
                        }
                    }
                }
            };
            string description = $"Enviado para RS232 - Dados = {data}";
            // The mapping flag repeats the wrap condition. Serialisation escapes the "<" of the
            // CDATA markers into "&lt;", so mapping is what turns them back into a real CDATA
            // section in the sent XML.
            SetCommand(commandId, data, !isHexadecimal & doWrapCdata, 0, CommandType.SEND_TO_RS232, false, null, description);
            return GetCommand(false);
        }

        public override CommandPacket SetAntiTheftOn(bool isActive)
        {
            Logger.CaptureMessage("SetAntiTheftOn command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetIdentificationOn()
        {
            Logger.CaptureMessage("SetIdentificationOn command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetIdentificationOff()
        {
            Logger.CaptureMessage("SetIdentificationOff command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetAccelerometerFactor(EnumSensibility? AccelerometerSensibility, EnumFleetType? fleetType)
        {
            Logger.CaptureMessage("SetAccelerometerFactor command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetCanMask(EnumCANMask canMask, int? toleranceSpeed)
        {
            return GetCommand(false);
        }

        public override CommandPacket SetRpmMax(int? rpmMax)
        {
            return GetCommand(false);
        }

        public override CommandPacket SetDebounceTolerance(int? DebounceSpeed, int? Debouncestopped)
        {
            // Both nulls become 0 before use, so the later arithmetic and casts never see null.
            DebounceSpeed ??= 0;
            Debouncestopped ??= 0;
            // Only the upper bound is enforced. For example, 300 becomes 255, while negative
            // values pass through unchanged.
            if (DebounceSpeed > 255)
            {
                DebounceSpeed = 255;
            }
            string commandId = $"SPEEDTOL{Generator.UniqueNumber(8)}";
            CommandWrapperData data = new()
            {
                Commands = new CommandData[]
                {
                    new()
                    {
                        // Only MAX SPEED DEB TIMER and LONG TIMER NO MOVING come from the
                        // arguments. Every other debounce timer in the list is a fixed value sent
                        // on each call.
                        Attempts = 10,
                        Type = 51,
                        CommandId = commandId,
                        CommandTimeout = DateTimeUtil.UtcNow.AddDays(7).ToString(commandTimeoutFormat),
                        Protocol = device.ID_Product,
                        Serial = int.Parse(device.SerialNumber),
                        Parameters = new ParameterWrapperData
                        {
                            Parameters = new ParameterData[]
                            {
                                new ParameterData { Id = "SET_DEBOUNCE_TIMER", Value = "1" },
                                new ParameterData { Id = "IGNITION DEB TIMER", Value = "2" },
                                new ParameterData { Id = "JAMMING DEB TIMER", Value = "30" },
                                new ParameterData { Id = "INPUT 1 DEB TIMER", Value = "2" },
                                new ParameterData { Id = "INPUT 2 DEB TIMER", Value = "2" },
                                new ParameterData { Id = "INPUT 3 DEB TIMER", Value = "2" },
                                new ParameterData { Id = "INPUT 4 DEB TIMER", Value = "2" },
                                new ParameterData { Id = "MAX SPEED DEB TIMER", Value = DebounceSpeed.ToString()},
                                new ParameterData { Id = "WAYPOINT DEB TIMER", Value = "10" },
                                new ParameterData { Id = "EXTERNAL POWER DEB TIMER", Value = "2" },
                                new ParameterData { Id = "SET_LONG_TIMER_NO_MOVING", Value = "1" },
                                new ParameterData { Id = "LONG TIMER NO MOVING", Value = Debouncestopped.ToString()}
                            }
                        }
                    }
                }
            };

            // Packs both settings into one number as stopped×100 + speed. For example, speed 20
            // and stopped 1 give 120. Because of the null replacement above, the null branch is
            // never taken.
            int? tolerance = Debouncestopped is null ? null : (Debouncestopped * 100) + DebounceSpeed;
            // The stopped value 1 adds the "disabled" text and 0 adds the "enabled" text; any
            // other value adds nothing.
            string descriptionToleranceStopped = Debouncestopped == 1 ? ", Tolerância desabilitada" : (Debouncestopped == 0 ? ", Tolerância habilitada" : string.Empty);
            string description = $"Tolerância velocidade máxima = {DebounceSpeed}{descriptionToleranceStopped}";
            // The cast is safe because tolerance always has a value at this point. A negative
            // packed value wraps when the base converts it to uint.
            SetCommand(commandId, data, false, (int)tolerance, CommandType.SET_DEBOUNCE_TOLERANCE, false, null, description);
            return GetCommand(false);
        }

        public override CommandPacket EmergencyOn()
        {
            // Logs only, at INFO level under ALIVE, and returns GetCommand(false) without queuing
            // a payload.
            Logger.CaptureMessage("EmergencyOn command not implemented for MXT devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket EmergencyOff()
        {
            Logger.CaptureMessage("MaintenanceModeOn command not implemented for MXT devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetFleetPolicy(int? speedMax, int? speedMaxRain, int? debounceSpeed, int? debounceStopped)
        {
            // The two fleet policy overloads log the same message and queue nothing.
            Logger.CaptureMessage("SetFleetPolicy command not implemented for MXT devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetFleetPolicyCan(int? rpmNeutralMax, int? speedNeutralMin, int? fuelLvlMin, int? adBlueMin, int? supplyLimit, int? tolerancePedalKickDown, int? toleranceToTurnOff, int? fuelLvlDrop)
        {
            Logger.CaptureMessage("SetFleetPolicy command not implemented for MXT devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetAntiTheftMode(int iButtonEnable, int checklist, string output, int fleetType, bool isDriverApp, int assistantIbuttonEnabled = 0, int timeout = 0)
        {
            Logger.CaptureMessage("SetAntiTheftMode command not implemented for MXT devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        /// <summary>
        /// None of the driver-list operations here, AddDriverID, RemoveDriverID, RemoveAllDriverIDs
        /// and SetPeriodOfMoviment, queue a payload. Each one only logs and returns.
        /// </summary>
        public override CommandPacket AddDriverID(List<string> IDCards, int count = 0, bool usingDeviceID = false, List<string> driversNames = null)
        {
            Logger.CaptureMessage("AddDriverID command not implemented for MXT devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetPeriodOfMoviment(List<Period> periods, bool doBlockAutomatically = false)
        {
            Logger.CaptureMessage("SetPeriodOfMoviment command not implemented for MXT devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket RemoveDriverID(string IDCard, int count = 0)
        {
            Logger.CaptureMessage("RemoveDriverID command not implemented for MXT devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket RemoveAllDriverIDs()
        {
            Logger.CaptureMessage("RemoveAllDriverIDs command not implemented for MXT devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        /// <summary>
        /// Returns without logging or building anything, like SetGeoFence.
        /// </summary>
        public override CommandPacket GetDrivers(int index)
        {
            return GetCommand(false);
        }

        /// <summary>
        /// Serialises data to XML, optionally turns escaped entities back into characters, and
        /// queues the result as UTF-8 bytes. Every caller in this class except SendDataToRs232 with
        /// CDATA-wrapped text passes false for doMapReservedChars, and all pass 0 for the sender
        /// fields, so bySMS stays false.
        /// </summary>
        private void SetCommand(string commandId, CommandWrapperData data, bool doMapReservedChars, int value, CommandType type, bool bySMS = false, string providerName = null, string description = null)
        {
            // These pairs reverse XML escaping, for example "&lt;" back to "<". They are applied
            // only when doMapReservedChars is true.
            var mapCharacters = new Dictionary<string, string>()
            {
                { "&gt;", ">" },
                { "&lt;", "<" },
                { "&amp;", "&" },
                { "&#37;", "%" }
            };
            // An empty prefix mapped to an empty namespace stops XmlSerializer from adding the xsi
            // and xsd namespace declarations to the root element.
            var xmlNameSpace = new XmlSerializerNamespaces();
            xmlNameSpace.Add(string.Empty, string.Empty);

            // Output is indented and keeps its XML declaration. The writer encodes in ISO-8859-1,
            // so the declaration names that encoding even though the text is later re-encoded as
            // UTF-8. Entitize keeps line breaks in values from being normalised when the XML is
            // read back.
            XmlWriterSettings settingsXml = new()
            {
                Indent = true,
                OmitXmlDeclaration = false,
                Encoding = Encoding.GetEncoding("ISO-8859-1"),
                NewLineHandling = NewLineHandling.Entitize,
                NamespaceHandling = NamespaceHandling.OmitDuplicates,
            };

            // Collects "Id -> Value" pairs joined with " | ". For example, Reboot produces "DELAY
            // -> 10". The Parameters null check lets RequestIccid's empty wrapper through, but a
            // null Parameters wrapper would throw here.
            StringBuilder sbDescription = new();

            foreach (CommandData commandData in data.Commands)
            {
                sbDescription.Append(commandData.Parameters.Parameters != null && commandData.Parameters.Parameters.Length > 0 ? string.Join(" | ", Array.ConvertAll(commandData.Parameters.Parameters, x => x.Id + " -> " + x.Value)) : string.Empty);
            }
            // The serializer is built from the runtime type of data, which is CommandWrapperData
            // for every caller in this class.
            var serializer = new XmlSerializer(data.GetType());
            string xml;
            // The writer fills the MemoryStream. The stream is then rewound and decoded with the
            // same ISO-8859-1 encoding the writer used, so the text read back matches what was
            // written.
            using (MemoryStream m = new())
            {
                using (XmlWriter writer = XmlWriter.Create(m, settingsXml))
                {
                    serializer.Serialize(writer, data, xmlNameSpace);
                    m.Position = 0;
                    xml = new StreamReader(m, settingsXml.Encoding).ReadToEnd();
                }
            }

            // Only SendDataToRs232 with CDATA-wrapped ASCII text sets this flag. Without it, the
            // CDATA markers would reach the device as escaped text.
            if (doMapReservedChars)
            {
                // Replacements run in dictionary order, so "&amp;" is replaced after "&gt;" and
                // "&lt;". For example, "&amp;lt;" becomes "&lt;" and not "<".
                xml = mapCharacters.Aggregate(xml, (current, pair) => current.Replace(pair.Key, pair.Value));
            }

            // The XML text is encoded as UTF-8 for sending. Characters outside ASCII therefore
            // take two or more bytes, even though the writer produced them as ISO-8859-1.
            var dataToSend = Encoding.UTF8.GetBytes(xml);

            // Passes the device ID as a string and the manufacturer field. The int value becomes
            // uint without a check, so -1 would arrive as 4,294,967,295.
            base.SetCommand(dataToSend, null, commandId, (uint)value, type, manufacturer, device.ID.ToString(), null, bySMS, providerName, description);
        }

        /// <summary>
        /// No log message and no payload; the sensor number argument does not reach any command.
        /// </summary>
        public override CommandPacket SendSensorConfiguration(string numberSensor)
        {
            return GetCommand(false);
        }

        public override CommandPacket SetRpmRanges(int? rpmGreen, int? rpmYellow, int? rpmRed)
        {
            // Logs the unsupported RPM ranges call and queues nothing.
            Logger.CaptureMessage("SetRpmRanges command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SendGenericCommand(string command)
        {
            Logger.CaptureMessage("SendGenericCommand command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        /// <summary>
        /// The video and file operations from here on only log at INFO level under ALIVE and queue
        /// nothing.
        /// </summary>
        public override CommandPacket UploadAlarmFiles(string imei, string alarmLabel, string alarmType)
        {
            Logger.CaptureMessage("UploadAlarmFiles command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket UploadHistoricalVideo(string file)
        {
            Logger.CaptureMessage("UploadHistoricalVideo command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket RequestFileList()
        {
            Logger.CaptureMessage("RequestFileList command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        /// <summary>
        /// Camera sensitivity settings are not built for this protocol; the call only logs.
        /// </summary>
        public override CommandPacket SetCameraSensitivity(int productId, double value, int? type = null, double? duration = null, int? speed = null)
        {
            Logger.CaptureMessage("SetCameraSensitivity command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket RequestCameraSensitivity(int type)
        {
            Logger.CaptureMessage("RequestCameraSensitivity command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        /// <summary>
        /// The log text here names Maxtrack devices rather than MXT14x; behaviour is the same
        /// log-only stub.
        /// </summary>
        public override CommandPacket SendVirtualIgnitionCommand(bool enabled, int volts)
        {
            Logger.CaptureMessage("SendVirtualIgnitionCommand command not implemented for Maxtrack devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        /// <summary>
        /// Like the stubs that follow, this only logs at INFO level under ALIVE and returns
        /// GetCommand(false).
        /// </summary>
        public override CommandPacket SetCanInformationOff()
        {
            Logger.CaptureMessage("SetCanInformationOff command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand(false);
        }

        public override CommandPacket SetCurveFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            Logger.CaptureMessage("SetCurveFactor command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// The last stub: its periodic and timing arguments are not sent; the call logs and returns
        /// GetCommand(false).
        /// </summary>
        public override CommandPacket SetTATConfiguration(bool periodic, int movimentPeriod, int stopPeriod, int timeOfDay)
        {
            Logger.CaptureMessage("SetTATConfiguration command not implemented for MXT14x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }
    }
}
