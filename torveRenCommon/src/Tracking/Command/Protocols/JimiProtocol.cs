/*
 * Builds text commands for one tracking device and wraps each command in a CommandPacket through
 * the inherited CommandProtocol plumbing. Each supported operation writes a short comma-separated
 * text such as "RELAY,1" and encodes it as UTF-8. It passes the bytes to the inherited SetCommand
 * along with a CommandType, the manufacturer and the device ID as a string, then returns
 * GetCommand(). The product id captured at construction selects the text layout for the speed
 * limit and odometer commands. Camera sensitivity instead branches on a product id passed in by
 * the caller.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace _torveRen.Common.Tracking.Command.Protocols
{
    /// <summary>
    /// One instance is bound to one device; every field is fixed in the constructor and only read
    /// afterwards, so the same instance can produce several packets in sequence.
    /// </summary>
    public class JimiProtocol : CommandProtocol
    {
        #region "Private Fields"

        private readonly string serialNumber;
        /// <summary>
        /// Always EnumManufacturer.JIMI; it is passed unchanged to every SetCommand call.
        /// </summary>
        private readonly _torveRen.Common.Enumerator.EnumManufacturer manufacturer;
        /// <summary>
        /// Only device.ID is read after construction; its string form is the identifier sent with
        /// each packet.
        /// </summary>
        private readonly _torveRen.Common.Domain.Device device;
        /// <summary>
        /// Copied from device.ID_Product. SetMaxSpeed compares it with EnumProductIdJimi.JC400 and
        /// SetOdometer compares it with 1 to pick the command layout.
        /// </summary>
        private int product;
        #endregion

        #region "Constructors e Destructors"

        /// <summary>
        /// The base constructor receives the serial number and CommandRoute.JIMI. The device is
        /// dereferenced in that base call, so a null device throws before any field is set.
        /// </summary>
        public JimiProtocol(Domain.Device device) : base(device.SerialNumber, CommandRoute.JIMI)
        {
            this.serialNumber = device.SerialNumber;
            this.manufacturer = _torveRen.Common.Enumerator.EnumManufacturer.JIMI;
            this.product = device.ID_Product;
            this.device = device;
        }
        #endregion


        #region Public Methods 

        /// <summary>
        /// Sends the fixed text RELAY,1 with a numeric value of 0 and no extra description. Unblock
        /// differs only in the final digit and the CommandType.
        /// </summary>
        public override CommandPacket Block(bool isProgressive = false)
        {
            var command = "RELAY,1";
            var bytes = Encoding.UTF8.GetBytes(command);
            SetCommand(
            bytes,
            null,
            null,
            0,
            _torveRen.Common.Enumerator.CommandType.BLOCK,
            this.manufacturer,
            device.ID.ToString()
            );
            return GetCommand();
        }

        public override CommandPacket Unblock()
        {
            var command = "RELAY,0";
            var bytes = Encoding.UTF8.GetBytes(command);
            SetCommand(
            bytes,
            null,
            null,
            0,
            _torveRen.Common.Enumerator.CommandType.UNBLOCK,
            this.manufacturer,
            device.ID.ToString()
            );
            return GetCommand();
        }

        public override CommandPacket BuzzerOff()
        {
            throw new NotImplementedException();
        }

        public override CommandPacket BuzzerOn()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The device receives RESTORE, while the packet is tagged FACTORY_RESET.
        /// </summary>
        public override CommandPacket FactoryReset()
        {
            var command = "RESTORE";
            var bytes = Encoding.UTF8.GetBytes(command);
            SetCommand(
            bytes,
            null,
            null,
            0,
            _torveRen.Common.Enumerator.CommandType.FACTORY_RESET,
            this.manufacturer,
            device.ID.ToString()
            );
            return GetCommand();
        }

        public override CommandPacket Reboot()
        {
            var command = "REBOOT";
            var bytes = Encoding.UTF8.GetBytes(command);
            SetCommand(
            bytes,
            null,
            null,
            0,
            _torveRen.Common.Enumerator.CommandType.REBOOT,
            this.manufacturer,
            device.ID.ToString()
            );
            return GetCommand();
        }

        public override CommandPacket RequestIccid()
        {
            throw new NotImplementedException();
        }

        public override CommandPacket RequestVersion()
        {
            throw new NotImplementedException();
        }

        public override CommandPacket RequestIMSI()
        {
            throw new NotImplementedException();
        }

        public override CommandPacket Redirect(string firstIp, int firstPort, string APN, string login, string pass)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket RequestPosition()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The text sent is VERSION, but the packet is tagged CommandType.REQUEST_STATUS rather
        /// than a version request.
        /// </summary>
        public override CommandPacket RequestStatus()
        {
            string command = "VERSION";
            var bytes = Encoding.UTF8.GetBytes(command);
            SetCommand(
                bytes,
                null,
                null,
                0,
                _torveRen.Common.Enumerator.CommandType.REQUEST_STATUS,
                this.manufacturer,
                device.ID.ToString()
                );
            return GetCommand();
        }

        public override CommandPacket RequestSetup()
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetHourmeter(long hours)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetCurveFactor(EnumSensibility? accelerometerSensibility = null, EnumFleetType? fleetType = null)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetIgnitionOffReportInterval(int igOffReportInterval, bool enableDeepSleep = false)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetIgnitionOnReportInterval(int igOnReportInterval)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Produces one of two layouts depending on product. The speed is forced into the range 30
        /// to 255, and JC400 units also get a minimum tolerance of 5.
        /// </summary>
        public override CommandPacket SetMaxSpeed(int? maxSpeed, int? tolerance = 0, bool outputMaxSpeedDisable = false)
        {
            // Any null or out-of-range speed falls back to 255. For example, 20 becomes 255, 300
            // becomes 255, and 100 stays 100.
            if (maxSpeed is null or < 30 or > 255)
                maxSpeed = 255;

            // Only JC400 units enforce a tolerance floor, so a tolerance of 2 or null becomes 5.
            // For every other product, the tolerance passes through unchanged and is not used in
            // the command text.
            if (product == EnumProductIdJimi.JC400.ToInt())
                if (tolerance is null or < 5)
                    tolerance = 5;

            // With speed 100 and tolerance 5, a JC400 gets "SPEED,ON,5,100" and any other product
            // gets "SPEED,100".
            var command = product == EnumProductIdJimi.JC400.ToInt() ? $"SPEED,ON,{tolerance},{maxSpeed}" : $"SPEED,{maxSpeed}";
            var bytes = Encoding.UTF8.GetBytes(command);
            var additionalInfo = $"Velocidade máxima: {maxSpeed} Km/h";

            // The tolerance parameter defaults to 0, so a non-JC400 call that omits it still
            // appends "Tolerância: 0 segundos" to the description. Only an explicit null leaves
            // that part out.
            if (tolerance.HasValue)
                additionalInfo += $", Tolerância: {tolerance} segundos";

            // After the clamp above, maxSpeed is never null, so .Value cannot throw here. The
            // packet's numeric value is the final speed, between 30 and 255.
            SetCommand(
                bytes,
                null,
                null,
                Convert.ToUInt32(maxSpeed!.Value),
                CommandType.MAX_SPEED,
                manufacturer,
                device.ID.ToString(),
                null,
                false,
                null,
                additionalInfo
            );
            return GetCommand();
        }


        public override CommandPacket SetMaxSpeedRainy(int? maxSpeed)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetWifi(string ssid, string password, bool WPAAuthentication = true)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetTATConfiguration(bool periodic, int movimentPeriod, int stopPeriod, int timeOfDay)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetMaxSpeedInsideGeozone(int maxSpeed)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetMaxSpeedRainyInsideGeozone(int maxSpeed)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket minSpeedOnNeutral(int minSpeed)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// For odometer 12345, product 1 yields "MILEAGE,12345" and every other product yields
        /// "MILEAGE,ON,12345". The raw odometer is also stored as the packet's numeric value.
        /// </summary>
        public override CommandPacket SetOdometer(uint odometer)
        {
            string command;
            var protocolName = product != 1 ? "ON," : "";

            command = $"MILEAGE,{protocolName}{odometer}";

            var bytes = Encoding.UTF8.GetBytes(command);
            var additionalInfo = $"Odômetro: {odometer}";

            SetCommand(
                bytes,
                null,
                null,
                odometer,
                CommandType.SET_ODOMETER,
                manufacturer,
                device.ID.ToString(),
                null,
                false,
                null,
                additionalInfo
            );

            return GetCommand();
        }

        public override CommandPacket SendDataToRs232(string data, bool isHexadecimal = false, bool doWrapCdata = true)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetSpeedByRoad(int? speed1, int? speed2, int? speed3)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetRpmRanges(int? rpmGreen, int? rpmYellow, int? rpmRed)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetIdentificationOn()
        {
            throw new NotImplementedException();

        }

        public override CommandPacket SetAntiTheftOn(bool isActive)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetIdentificationOff()
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SendMaxIOConfiguration()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The sensitivity enum is converted to its integer, which appears both in the text
        /// "RAPIDACC,n" and as the packet's numeric value. The enum's description is used for the
        /// readable text.
        /// </summary>
        public override CommandPacket SetAccelerometerFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            var sensibility = accelerometerSensibility.ToInt();
            var command = $"RAPIDACC,{sensibility}";
            var bytes = Encoding.UTF8.GetBytes(command);
            var additionalInfo = $"Sensibilidade do acelerômetro: " + accelerometerSensibility.GetDescription();

            SetCommand(
                bytes,
                null,
                null,
                Convert.ToUInt32(sensibility),
                CommandType.SET_ACCELEROMETER_FACTOR,
                manufacturer,
                device.ID.ToString(),
                null,
                false,
                null,
                additionalInfo
            );
            return GetCommand();
        }

        /// <summary>
        /// Only DebounceSpeed is used; it is placed after the fixed parameter id. With
        /// DebounceSpeed 30, the device gets "SetTerminalParam_86_30" and the value field is 30.
        /// </summary>
        public override CommandPacket SetDebounceTolerance(int? DebounceSpeed, int? Debouncestopped)
        {
            var dataBit = "86";
            var command = $"SetTerminalParam_{dataBit}_{DebounceSpeed}";
            var bytes = Encoding.UTF8.GetBytes(command);
            var additionalInfo = $"Tolerância: {DebounceSpeed} segundos";

            // DebounceSpeed must be non-null: .Value throws InvalidOperationException when it is
            // null. A negative value makes Convert.ToUInt32 throw OverflowException.
            SetCommand(
                bytes,
                null,
                null,
                Convert.ToUInt32(DebounceSpeed!.Value),
                CommandType.SET_DEBOUNCE_TOLERANCE,
                manufacturer,
                device.ID.ToString(),
                null,
                false,
                null,
                additionalInfo
            );
            return GetCommand();
        }

        public override CommandPacket SetCanMask(EnumCANMask canMask, int? toleranceSpeed)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetRpmMax(int? rpmMax)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket EmergencyOn()
        {
            throw new NotImplementedException();
        }

        public override CommandPacket EmergencyOff()
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetLibraryinDevice(int id, int fileType)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetGeoFence(int id, int radius, double latitude, double longitude, int speed)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetAntiTheftMode(int iButtonEnable, int checklist, string output, int fleetType, bool isDriverApp, int assistantIbuttonEnabled = 0, int timeout = 0)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetFleetPolicy(int? speedMax, int? speedMaxRain, int? debounceSpeed, int? debounceStopped)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetFleetPolicyCan(int? rpmNeutralMax, int? speedNeutralMin, int? fuelLvlMin, int? adBlueMin,
                                                    int? supplyLimit, int? tolerancePedalKickDown, int? toleranceToTurnOff,
                                                    int? fuelLvlDrop)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket AddDriverID(List<string> IDCards, int count = 0, bool usingDeviceID = false, List<string> driversNames = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Logs an INFO message under Logger.Application.ALIVE and returns GetCommand() without
        /// calling SetCommand first.
        /// </summary>
        public override CommandPacket GetSensors()
        {
            Logger.CaptureMessage($"GetSensors command not implemented for Jimi devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetPeriodOfMoviment(List<Period> periods, bool doBlockAutomatically = false)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket GetDrivers(int index)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket RemoveDriverID(string IDCard, int count = 0)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket RemoveAllDriverIDs()
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SendSensorConfiguration(string numberSensor)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The caller's text is sent as UTF-8 exactly as given, with no prefix, separator or
        /// validation, and a numeric value of 0. A null command makes Encoding.GetBytes throw
        /// ArgumentNullException.
        /// </summary>
        public override CommandPacket SendGenericCommand(string command)
        {
            var bytes = Encoding.UTF8.GetBytes(command);
            SetCommand(
                bytes,
                null,
                null,
                0,
                _torveRen.Common.Enumerator.CommandType.GENERIC_COMMAND,
                this.manufacturer,
                device.ID.ToString()
            );
            return GetCommand();
        }

        /// <summary>
        /// The label, alarm type and IMEI are appended after two fixed leading fields, in that
        /// order. No description is attached to the packet.
        /// </summary>
        public override CommandPacket UploadAlarmFiles(string imei, string alarmLabel, string alarmType)
        {
            // Commas are removed because the command is comma-separated, so "front,left" becomes
            // "frontleft" and cannot shift the later fields. A null alarmLabel throws
            // NullReferenceException here.
            var formattedLabel = alarmLabel.Replace(",", "");

            string command = $"VIDEOUPLOAD,jimi-upload.fleet.example,23010,{formattedLabel},{alarmType},{imei}";
            var bytes = Encoding.UTF8.GetBytes(command);
            string additionalInfo = null;

            SetCommand(
                bytes,
                null,
                null,
                0,
                CommandType.UPLOAD_ALARM,
                manufacturer,
                device.ID.ToString(),
                null,
                false,
                null,
                additionalInfo
            );

            return GetCommand();
        }

        /// <summary>
        /// Turns a file name into an HVIDEO request. The text before the first dot is split into a
        /// name part and a trailing two-digit index.
        /// </summary>
        public override CommandPacket UploadHistoricalVideo(string file)
        {
            // Everything from the first '.' on is dropped, so "abc123_07.mp4" becomes "abc123_07".
            // A name with several dots keeps only its first segment.
            string fileWithoutExtension = file.Split('.')[0];
            // Drops the last three characters, which are a separator plus the two index digits:
            // "abc123_07" gives "abc123". A name shorter than three characters makes Substring
            // throw ArgumentOutOfRangeException.
            string timestamp = fileWithoutExtension.Substring(0, fileWithoutExtension.Length - 3);
            string index = fileWithoutExtension.Substring(fileWithoutExtension.Length - 2);
            // The index is parsed so leading zeros vanish: "07" becomes 7 and the command is
            // "HVIDEO,abc123,7". Non-numeric index characters make int.Parse throw
            // FormatException.
            string command = $"HVIDEO,{timestamp},{int.Parse(index)}";

            var bytes = Encoding.UTF8.GetBytes(command);
            string additionalInfo = null;

            SetCommand(
                bytes,
                null,
                null,
                0,
                CommandType.UPLOAD_HISTORICAL_VIDEO,
                manufacturer,
                device.ID.ToString(),
                null,
                false,
                null,
                additionalInfo
            );

            return GetCommand();
        }

        /// <summary>
        /// Sends the bare text FILELIST with value 0 and no description.
        /// </summary>
        public override CommandPacket RequestFileList()
        {
            string command = "FILELIST";

            var bytes = Encoding.UTF8.GetBytes(command);
            string additionalInfo = null;

            SetCommand(
                bytes,
                null,
                null,
                0,
                CommandType.REQUEST_FILE_LIST,
                manufacturer,
                device.ID.ToString(),
                null,
                false,
                null,
                additionalInfo
            );

            return GetCommand();
        }

        /// <summary>
        /// Returns null instead of a packet when productId is neither JC400AD nor JC450, or when a
        /// JC450 type is not one of the three handled event types. Callers must check for null.
        /// </summary>
        public override CommandPacket SetCameraSensitivity(int productId, double value, int? type = null, double? duration = null, int? speed = null)
        {
            string command;
            string description;
            string additionalInfo;
            // A null type stays null after the cast. In the JC450 branch it falls to the default
            // case and yields null.
            EnumJimiEventSensitivityType? eventSensitivityType = (EnumJimiEventSensitivityType?)type;

            if (productId == EnumProductIdJimi.JC400AD.ToInt())
            {
                // The value is truncated to an int, so value 2.7 with speed 60 gives
                // "DMS_SWITCH,1,2,60". The same truncated number is cast to EnumSensibility to
                // build the description.
                command = $"DMS_SWITCH,1,{(int)value},{speed}";
                description = $"Sensibilidade JC400 AD: {((EnumSensibility)((int)value)).GetDescription()}, {speed} Km/h";
                additionalInfo = $"{(int)value},{speed}";
            }
            else if (productId == EnumProductIdJimi.JC450.ToInt())
            {
                // The three event types share the prefix DMSSEN and the type number. CALL and
                // SMOKING insert -1 before the duration, and SMOKING adds a trailing 0 field.
                switch (eventSensitivityType)
                {
                    case EnumJimiEventSensitivityType.CLOSED_EYES:
                        // With type 1, duration 3 and value 50, this gives "DMSSEN,1,3,50". The
                        // type is printed as its number because the int? parameter is
                        // interpolated, not the enum.
                        command = $"DMSSEN,{type},{duration},{value}";
                        break;
                    case EnumJimiEventSensitivityType.CALL:
                        command = $"DMSSEN,{type},-1,{duration},{value}";
                        break;
                    case EnumJimiEventSensitivityType.SMOKING:
                        command = $"DMSSEN,{type},-1,{duration},{value},0";
                        break;
                    default:
                        return null;
                }
                description = $"Configuração sensibilidade da câmera: {value} de sensibilidade, {eventSensitivityType.GetDescription()}, {duration} segundos";
                additionalInfo = $"{value},{duration}";
            }
            else return null;

            var bytes = Encoding.UTF8.GetBytes(command);

            // The raw "value,duration" or "value,speed" pair goes in the eighth argument, and the
            // human-readable description goes in the last. The fourth argument uses type, or 0
            // when type is null, as happens on the JC400AD path.
            SetCommand(
                bytes,
                null,
                null,
                Convert.ToUInt32(type ?? 0),
                CommandType.SET_CAMERA_SENSITIVITY,
                manufacturer,
                device.ID.ToString(),
                additionalInfo,
                false,
                null,
                description
            );

            return GetCommand();
        }

        /// <summary>
        /// Queries the current setting for one event type with "DMSSEN,type". For example, type 2
        /// gives "DMSSEN,2".
        /// </summary>
        public override CommandPacket RequestCameraSensitivity(int type)
        {
            var command = $"DMSSEN,{type}";
            var bytes = Encoding.UTF8.GetBytes(command);
            var eventSensitivityType = (EnumJimiEventSensitivityType)type;
            var additionalInfo = "Requisição sensibilidade da câmera: " + eventSensitivityType.GetDescription();

            // The type doubles as the packet's numeric value. A negative type passes the enum cast
            // but makes Convert.ToUInt32 throw OverflowException here.
            SetCommand(
                bytes,
                null,
                null,
                Convert.ToUInt32(type),
                CommandType.REQUEST_CAMERA_SENSITIVITY,
                manufacturer,
                device.ID.ToString(),
                null,
                false,
                null,
                additionalInfo
            );

            return GetCommand();
        }

        public override CommandPacket SendVirtualIgnitionCommand(bool enbled, int volts)
        {
            throw new NotImplementedException();
        }

        public override CommandPacket SetCanInformationOff()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
