/*
 * Builds text command frames for one tracker and hands them to the CommandProtocol base, which the
 * constructor sets to the UDP route. Each implemented command UTF-8 encodes a semicolon-separated
 * string. That string is either CMD;serial;group;code with optional arguments, or
 * PRG;serial;group;key#value. The command also builds a lower-cased id ending in the serial and
 * the current UTC millisecond, and passes both, with a CommandType, the manufacturer and the
 * device id, to SetCommand before returning GetCommand(). Commands with no frame here skip
 * SetCommand, mostly after logging an INFO message. Serial, manufacturer and device are fixed at
 * construction and shared by every method.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Tracking.Command.Protocols
{
    public class Suntech4315Protocol : CommandProtocol
    {
        /// <summary>
        /// Copied from the device once; every frame embeds it exactly as given, while every command
        /// id carries it lower-cased.
        /// </summary>
        private readonly string serialNumber;
        /// <summary>
        /// Always SUNTECH here; passed unchanged to SetCommand with each frame.
        /// </summary>
        private readonly EnumManufacturer manufacturer;
        /// <summary>
        /// Kept so each SetCommand call can pass device.ID converted to a string.
        /// </summary>
        private readonly Domain.Device device;
        public int product;
        public string header;

        /// <summary>
        /// The base constructor receives the serial and CommandRoute.UDP. A null device throws a
        /// NullReferenceException while that argument is evaluated, before any field is set. header
        /// is always ST4315 and product is copied from device.ID_Product.
        /// </summary>
        public Suntech4315Protocol(Domain.Device device) : base(device.SerialNumber, CommandRoute.UDP)
        {
            this.serialNumber = device.SerialNumber;
            this.manufacturer = EnumManufacturer.SUNTECH;
            this.device = device;
            this.product = device.ID_Product;
            this.header = "ST4315";
        }

        public override CommandPacket Block(bool isProgressive = false)
        {
            // For serial AB12 the frame is CMD;AB12;04;01, encoded as UTF-8 bytes with no
            // terminator added here.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};04;01");
            // The interpolated literal just inserts 04;01, so serial AB12 at UTC millisecond 7
            // gives enable04;01_ab12_7. Millisecond is only the 0 to 999 part of the clock and is
            // not padded, so calls for the same serial can repeat an id.
            string commandID = $"enable{"04;01"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            // The fourth SetCommand argument is 1 here; request-type commands below pass 0, and
            // setting commands pass their numeric value.
            SetCommand(data, null, commandID, 1, CommandType.BUZZER_ON, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket Unblock()
        {
            // Same layout as Block with the last field 02, giving CMD;AB12;04;02 and id
            // enable04;02_ab12_<millisecond>.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};04;02");
            string commandID = $"enable{"04;02"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            SetCommand(data, null, commandID, 1, CommandType.BUZZER_OFF, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket BuzzerOn()
        {
            // Builds the same CMD;serial;04;01 frame and enable-prefixed id pattern as Block.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};04;01");
            string commandID = $"enable{"04;01"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            SetCommand(data, null, commandID, 1, CommandType.BUZZER_ON, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket BuzzerOff()
        {
            // Builds the CMD;serial;04;02 frame with the enable-prefixed id, as Unblock does.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};04;02");
            string commandID = $"enable{"04;02"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            SetCommand(data, null, commandID, 1, CommandType.BUZZER_OFF, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket FactoryReset()
        {
            // Ids for these commands drop the enable prefix: serial AB12 at millisecond 40 gives
            // 03;02_ab12_40.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};03;02");
            string commandID = $"{"03;02"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            // These CMD-only commands carry no value, so 0 is passed as the fourth SetCommand
            // argument.
            SetCommand(data, null, commandID, 0, CommandType.FACTORY_RESET, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket Reboot()
        {
            // Same shape as FactoryReset with code 03;03; the id becomes
            // 03;03_<serial>_<millisecond>.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};03;03");
            string commandID = $"{"03;03"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            SetCommand(data, null, commandID, 0, CommandType.REBOOT, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket RequestIccid()
        {
            // Request frames carry no arguments: serial AB12 gives CMD;AB12;01;03.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};01;03");
            string commandID = $"{"01;03"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            SetCommand(data, null, commandID, 0, CommandType.REQUEST_ICCID, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket SetLibraryinDevice(int id, int fileType)
        {
            // SetCommand is not called and no frame is built; the message is logged at INFO under
            // Logger.Application.ALIVE before GetCommand() is returned.
            Logger.CaptureMessage("SetDriverLibrary command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket RequestVersion()
        {
            // The frame carries an extra ;01 after 03;04, giving CMD;AB12;03;04;01, while the id
            // keeps only 03;04.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};03;04;01");
            string commandID = $"{"03;04"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            SetCommand(data, null, commandID, 0, CommandType.REQUEST_VERSION, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket RequestIMSI()
        {
            // Same request layout with code 01;02, giving CMD;AB12;01;02.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};01;02");
            string commandID = $"{"01;02"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            SetCommand(data, null, commandID, 0, CommandType.REQUEST_IMSI, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket RequestPosition()
        {
            // Logs at INFO and returns GetCommand() without calling SetCommand.
            Logger.CaptureMessage("RequestPosition command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket RequestStatus()
        {
            // Frame for serial AB12 is CMD;AB12;03;05.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};03;05");
            string commandID = $"{"03;05"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            SetCommand(data, null, commandID, 0, CommandType.REQUEST_STATUS, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket SetIgnitionOffReportInterval(int igOffReportInterval, bool enableDeepSleep = false)
        {
            // PRG frames set a key written as key#value: an interval of 60 gives
            // PRG;AB12;16;70#60. The number is written as a plain decimal with no range check.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"PRG;{this.serialNumber};16;70#{igOffReportInterval}");
            string commandID = $"{"16;70"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            // The description labels the value in seconds; it is passed to SetCommand by name.
            var description = $"Intervalo: {igOffReportInterval} segundos";
            // The (uint) cast is unchecked by default, so a negative interval such as -1 reaches
            // SetCommand as 4294967295 while the frame still shows -1.
            SetCommand(data, null, commandID, (uint)igOffReportInterval, CommandType.IG_OFF_REPORT_INTERVAL, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SetIgnitionOnReportInterval(int igOnReportInterval)
        {
            // Same layout as the ignition-off interval with key 73: 30 gives PRG;AB12;16;73#30.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"PRG;{this.serialNumber};16;73#{igOnReportInterval}");
            string commandID = $"{"16;73"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            var description = $"Intervalo: {igOnReportInterval} segundos";
            SetCommand(data, null, commandID, (uint)igOnReportInterval, CommandType.IG_ON_REPORT_INTERVAL, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SetMaxSpeed(int? maxSpeed, int? tolerance = null, bool outputMaxSpeedDisable = false)
        {
            // A null speed becomes 0 before formatting, so the frame is CMD;AB12;04;26;3;0 and
            // SetCommand receives 0; a speed of 80 gives CMD;AB12;04;26;3;80.
            maxSpeed ??= 0;
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};04;26;3;{maxSpeed}");
            string commandID = $"{"04;26"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            var description = $"Velocidade máxima: {maxSpeed} Km/h";
            // maxSpeed is non-null after the ??= above, so .Value cannot throw here.
            SetCommand(data, null, commandID, (uint)maxSpeed.Value, CommandType.MAX_SPEED, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SetMaxSpeedRainy(int? maxSpeed)
        {
            // Logs at INFO and returns GetCommand() without building a frame.
            Logger.CaptureMessage("SetMaxSpeedRainy command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetMaxSpeedInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedInsideGeozone command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetMaxSpeedRainyInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedRainyInsideGeozone command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        /// <summary>
        /// Neither logs nor builds a frame; it only returns GetCommand().
        /// </summary>
        public override CommandPacket GetDrivers(int index)
        {
            return GetCommand();
        }

        public override CommandPacket minSpeedOnNeutral(int minSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedRainy command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket RequestSetup()
        {
            // The frame is CMD;AB12;05;29 with no arguments, and 0 is passed as the value.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};05;29");
            string commandID = $"{"07;19"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            SetCommand(data, null, commandID, 0, CommandType.REQUEST_SETUP, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket Redirect(string firstIp, int firstPort, string APN, string login, string pass)
        {
            // Sets two keys in one PRG frame, host under 05 and port under 06: host h and port
            // 5000 give PRG;AB12;10;05#h;06#5000.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"PRG;{this.serialNumber};10;05#{firstIp};06#{firstPort}");
            string commandID = $"setodometer={"05"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            var description = $"Redirecionado para IP e porta {firstIp}:{firstPort}";
            SetCommand(data, null, commandID, 0, CommandType.REDIRECT, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SetOdometer(uint odometer)
        {
            // The odometer sits after 05;03, and the frame then ends with the 05;29 pair that
            // RequestSetup sends alone: 12345 gives CMD;AB12;05;03;12345;05;29.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};05;03;{odometer};05;29");
            string commandID = $"setodometer={"05;03"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            var description = $"Odômetro: {odometer}";
            // The uint odometer is passed to SetCommand unchanged, so no cast is needed here.
            SetCommand(data, null, commandID, odometer, CommandType.SET_ODOMETER, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SetDebounceTolerance(int? DebounceSpeed, int? DebounceStopped)
        {
            // Logs at INFO and returns without calling SetCommand.
            Logger.CaptureMessage("SendSpeedExceedDebounce command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetRpmRanges(int? rpmGreen, int? rpmYellow, int? rpmRed)
        {
            Logger.CaptureMessage("SetRpmRanges command not implemented for ST devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetHourmeter(long minutes)
        {
            // The minutes value follows "05;05" in the frame, as a plain decimal.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};05;05;{minutes}");
            string commandID = $"sethmeter={"05;05"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            var description = $"Horímetro: {minutes} minutos";
            // A (uint) cast on a long keeps only the low 32 bits when unchecked, so 4294967296
            // minutes reaches SetCommand as 0 while the frame shows the full number.
            SetCommand(data, null, commandID, (uint)minutes, CommandType.SET_HOURMETER, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SendMaxIOConfiguration()
        {
            // Logs at INFO and returns GetCommand() with no frame built.
            Logger.CaptureMessage("SendMaxIOConfiguration command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SendDataToRs232(string data, bool isHexadecimal = false, bool doWrapCdata = true)
        {
            // Logs at INFO under ALIVE and returns without building a frame.
            Logger.CaptureMessage("SendDataToRs232 command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetAntiTheftOn(bool isActive)
        {
            Logger.CaptureMessage("SetAntiTheftOn command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetIdentificationOn()
        {
            Logger.CaptureMessage("SetIdentificationOn command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetIdentificationOff()
        {
            Logger.CaptureMessage("SetIdentificationOff command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket GetSensors()
        {
            Logger.CaptureMessage("GetSensors command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetAccelerometerFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            double minAcceleration;
            double minBraking;
            double minCornering;

            // Nulls default to MEDIUM sensitivity and LIGHT fleet, so the switch and the
            // description below both see these defaults.
            accelerometerSensibility ??= EnumSensibility.MEDIUM;
            fleetType ??= EnumFleetType.LIGHT;

            minAcceleration = 0;
            minBraking = 0;
            minCornering = 0;

            if (accelerometerSensibility.HasValue)
            {
                // Thresholds per sensitivity, in acceleration, braking and cornering order: HIGH
                // 8, 8, 10; MEDIUM 14, 14, 20; MINIMUM 20, 20, 30.
                switch (accelerometerSensibility.Value)
                {
                    case EnumSensibility.HIGH:
                        minAcceleration = 8;
                        minBraking = 8;
                        minCornering = 10;
                        break;

                    case EnumSensibility.MEDIUM:
                        minAcceleration = 14;
                        minBraking = 14;
                        minCornering = 20;
                        break;

                    case EnumSensibility.MINIMUM:
                        minAcceleration = 20;
                        minBraking = 20;
                        minCornering = 30;
                        break;

                    // Any other enum value leaves all three thresholds at 0.
                    default:
                        minAcceleration = 0;
                        minBraking = 0;
                        minCornering = 0;
                        break;
                }
            }
            else
            {
                minAcceleration = 0;
                minBraking = 0;
                minCornering = 0;
            }

            // A zero acceleration threshold means no listed sensitivity matched, so the method
            // returns before SetCommand and sends no frame.
            if (minAcceleration == 0)
            {
                return GetCommand();
            }
            // Heavy fleets divide each threshold by 1.5 and truncate. MEDIUM 14, 14, 20 becomes 9,
            // 9, 13; HIGH 8, 8, 10 becomes 5, 5, 6; and MINIMUM 20, 20, 30 becomes 13, 13, 20.
            if (fleetType == EnumFleetType.HEAVY)
            {
                minAcceleration =    (int)(minAcceleration / 1.5);
                minBraking =         (int)(minBraking / 1.5);
                minCornering =       (int)(minCornering / 1.5);
            }


                    // All three keys go in one PRG frame: MEDIUM on a light fleet gives
                    // PRG;AB12;19;12#14;13#14;14#20. The doubles are formatted with the current
                    // culture, and Replace turns any comma in the whole string into a dot.
                    var data = System.Text.Encoding.UTF8.GetBytes($"PRG;{this.serialNumber};19;12#{minAcceleration};13#{minBraking};14#{minCornering}".Replace(",", "."));
            // The id is 19;00_<serial>_<millisecond>, built with string.Format and lower-cased
            // like the interpolated ids.
            var startTime = string.Format("{0}_{1}_{2}",
                 "19;00",
                 this.serialNumber,
                 DateTimeUtil.UtcNow.Millisecond
             ).ToLower();

            var descriptionCommand = $"Sensibilidade do acelerômetro: {accelerometerSensibility.GetDescription()}, Tipo de frota: {fleetType.GetDescription()}";
            SetCommand(data, null, startTime, 1, CommandType.SEND_SERIAL_CONFIGURATION, manufacturer, device.ID.ToString(), description: descriptionCommand);
            return GetCommand();
        }

        public override CommandPacket EmergencyOn()
        {
            // The frame is CMD;AB12;02;04;1; EmergencyOff differs only in its last field, 0.
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};02;04;1");
            string commandID = $"{"04;1"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            SetCommand(data, null, commandID, 1, CommandType.EMERGENCY_ON, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket EmergencyOff()
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes($"CMD;{this.serialNumber};02;04;0");
            string commandID = $"{"04;0"}_{this.serialNumber}_{DateTimeUtil.UtcNow.Millisecond}".ToLower();
            // This is registered as EMERGENCY_OFF, matching the frame ending in ";0".
            SetCommand(data, null, commandID, 1, CommandType.EMERGENCY_OFF, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket SetGeoFence(int id, int radius, double latitude, double longitude, int speed)
        {
            // Neither logs nor builds a frame; SetAntiTheftMode, SetSpeedByRoad, SetCanMask and
            // SetRpmMax behave the same way.
            return GetCommand();
        }

        public override CommandPacket SetAntiTheftMode(int iButtonEnable, int checklist, string output, int fleetType, bool isDriverApp, int assistantIbuttonEnabled = 0, int timeout = 0)
        {
            return GetCommand();
        }

        public override CommandPacket SetFleetPolicyCan(int? rpmNeutralMax, int? speedNeutralMin, int? fuelLvlMin, int? adBlueMin, int? supplyLimit, int? tolerancePedalKickDown, int? toleranceToTurnOff, int? fuelLvlDrop)
        {
            // Logs at INFO and returns GetCommand() without a frame.
            Logger.CaptureMessage("SetFleetPolicy command not implemented for suntech devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket AddDriverID(List<string> IDCards, int count = 0, bool usingDeviceID = false, List<string> driversNames = null)
        {
            // Logs at INFO and returns without building a frame or reading the card list.
            Logger.CaptureMessage("AddDriverID command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetPeriodOfMoviment(List<Period> periods, bool doBlockAutomatically = false)
        {
            Logger.CaptureMessage("SetPeriodOfMoviment command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket RemoveDriverID(string IDCard, int count = 0)
        {
            Logger.CaptureMessage("RemoveDriverID command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetFleetPolicy(int? speedMax, int? speedMaxRain, int? debounceSpeed, int? debounceStopped)
        {
            // Logs at INFO under ALIVE and returns GetCommand() without calling SetCommand.
            Logger.CaptureMessage("SetFleetPolicy command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetSpeedByRoad(int? speed1, int? speed2, int? speed3)
        {
            return GetCommand();
        }

        public override CommandPacket RemoveAllDriverIDs()
        {
            // Logs at INFO and returns with no frame built.
            Logger.CaptureMessage("RemoveAllDriverIDs command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetCanMask(EnumCANMask canMask, int? toleranceSpeed)
        {
            return GetCommand();
        }

        public override CommandPacket SetRpmMax(int? rpmMax)
        {
            return GetCommand();
        }

        public override CommandPacket SendSensorConfiguration(string numberSensor)
        {
            // Logs at INFO and returns GetCommand() without calling SetCommand.
            Logger.CaptureMessage("SendSensorConfiguration command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SendGenericCommand(string command)
        {
            // Logs at INFO and returns without building a frame.
            Logger.CaptureMessage("SendGenericCommand command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket UploadAlarmFiles(string imei, string alarmLabel, string alarmType)
        {
            // Logs at INFO under ALIVE and returns GetCommand().
            Logger.CaptureMessage("UploadAlarmFiles command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket UploadHistoricalVideo(string file)
        {
            Logger.CaptureMessage("UploadHistoricalVideo command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket RequestFileList()
        {
            Logger.CaptureMessage("RequestFileList command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetCameraSensitivity(int productId, double value, int? type = null, double? duration = null, int? speed = null)
        {
            // Logs at INFO and returns without calling SetCommand.
            Logger.CaptureMessage("SetCameraSensitivity command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket RequestCameraSensitivity(int type)
        {
            Logger.CaptureMessage("RequestCameraSensitivity command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SendVirtualIgnitionCommand(bool enabled, int volts)
        {
            // Logs at INFO and returns GetCommand() with no frame built.
            Logger.CaptureMessage("SendVirtualIgnitionCommand command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetCanInformationOff()
        {
            // Logs at INFO under ALIVE and returns without a frame.
            Logger.CaptureMessage("SetCanInformationOff command not implemented for SUNTECH devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return GetCommand();
        }

        public override CommandPacket SetCurveFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            // Logs at INFO and returns without building a frame.
            Logger.CaptureMessage("SetCurveFactor command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand();
        }

        public override CommandPacket SetTATConfiguration(bool periodic, int movimentPeriod, int stopPeriod, int timeOfDay)
        {
            // Logs at INFO and returns GetCommand() without calling SetCommand.
            Logger.CaptureMessage("SetTATConfiguration command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand();
        }

        public override CommandPacket SetWifi(string ssid, string password, bool WPAAuthentication = true)
        {
            // Logs at INFO and returns without building a frame.
            Logger.CaptureMessage("SetWifi command not implemented for ST4315 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand();
        }
    }
}
