/*
 * Base for the manufacturer-specific encoders. Each abstract method builds one device command. A
 * subclass is expected to call SetCommand to load the bytes and metadata, then GetCommand to stamp
 * the tag, timestamps, serial number and route and return the packet. Every call works on the same
 * single CommandPacket held by the instance. So a packet returned earlier changes when a later
 * command is built through the same protocol object.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Common.Text;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Tracking.Command
{
    public abstract class CommandProtocol
    {
        private readonly string serialNumber;
        private readonly CommandRoute route;
        /// <summary>
        /// This is the only packet the instance ever returns. SetCommand and GetCommand write into
        /// it, and GetCommand hands out the same reference each time, so a caller that needs two
        /// independent packets needs two protocol objects.
        /// </summary>
        private readonly CommandPacket commandPacket = new CommandPacket();

        /// <summary>
        /// The serial number and route are fixed for the lifetime of the object and are copied onto
        /// the packet by every GetCommand.
        /// </summary>
        protected CommandProtocol(string serialNumber, CommandRoute route)
        {
            this.serialNumber = serialNumber;
            this.route = route;
        }

        public abstract CommandPacket Block(bool isProgressive = false);

        public abstract CommandPacket Unblock();
        public abstract CommandPacket BuzzerOn();
        public abstract CommandPacket BuzzerOff();
        public abstract CommandPacket FactoryReset();
        public abstract CommandPacket Reboot();
        public abstract CommandPacket RequestIccid();
        public abstract CommandPacket SetLibraryinDevice(int id, int fileType);
        public abstract CommandPacket SetAntiTheftMode(int iButtonEnable, int checklist, string output, int fleetType, bool isDriverApp, int assistantIbuttonEnabled = 0, int timeout = 0);
        public abstract CommandPacket RequestSetup();
        public abstract CommandPacket RequestPosition();
        public abstract CommandPacket GetDrivers(int index);
        public abstract CommandPacket Redirect(string firstIp, int firstPort, string APN, string login, string pass);
        public abstract CommandPacket RequestIMSI();
        public abstract CommandPacket RequestVersion();
        public abstract CommandPacket RequestStatus();
        public abstract CommandPacket SetIgnitionOffReportInterval(int igOffReportInterval, bool enableDeepSleep = false);
        public abstract CommandPacket SetIgnitionOnReportInterval(int igOnReportInterval);
        public abstract CommandPacket SetMaxSpeed(int? maxSpeed, int? tolerance = null, bool outputMaxSpeedDisable = false);
        public abstract CommandPacket SetTATConfiguration(bool periodic, int movimentPeriod, int stopPeriod, int timeOfDay);
        public abstract CommandPacket SetMaxSpeedRainy(int? maxSpeed);
        public abstract CommandPacket SetWifi(string ssid, string password, bool WPAAuthentication = true);
        public abstract CommandPacket SetMaxSpeedInsideGeozone(int maxSpeed);
        public abstract CommandPacket SetMaxSpeedRainyInsideGeozone(int maxSpeed);
        public abstract CommandPacket minSpeedOnNeutral(int minSpeed);
        public abstract CommandPacket SetOdometer(uint odometer);
        public abstract CommandPacket SendDataToRs232(string text, bool isHexadecimal = false, bool doWrapCdata = true);
        public abstract CommandPacket SetFleetPolicy(int? speedMax, int? speedMaxRain, int? debounceSpeed, int? debounceStopped);
        public abstract CommandPacket SetFleetPolicyCan(int? rpmNeutralMax, int? speedNeutralMin, int? fuelLvlMin, int? adBlueMin, int? supplyLimit, int? tolerancePedalKickDown, int? toleranceToTurnOff, int? fuelLvlDrop);
        public abstract CommandPacket SetSpeedByRoad(int? unpavedRoad, int? urbanRoad, int? fastRoad);
        public abstract CommandPacket SendMaxIOConfiguration();
        public abstract CommandPacket SetIdentificationOn();
        public abstract CommandPacket SetAntiTheftOn(bool isActive);
        public abstract CommandPacket SetIdentificationOff();
        public abstract CommandPacket SetHourmeter(long seconds);
        public abstract CommandPacket SetAccelerometerFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType);
        public abstract CommandPacket SetCurveFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType);
        public abstract CommandPacket SetDebounceTolerance(int? debounceSpeed, int? debounceStopped);
        public abstract CommandPacket SetCanMask(EnumCANMask canMask, int? toleranceSpeed);
        public abstract CommandPacket SetRpmRanges(int? rpmGreen, int? rpmYellow, int? rpmRed);
        public abstract CommandPacket SetRpmMax(int? rpmMax);
        public abstract CommandPacket EmergencyOn();
        public abstract CommandPacket EmergencyOff();
        public abstract CommandPacket SetGeoFence(int id, int radius, double latitude, double longitude, int speed);
        public abstract CommandPacket AddDriverID(List<string> IDCards, int count = 0, bool usingDeviceID = false, List<string> driversNames = null);
        public abstract CommandPacket SetPeriodOfMoviment(List<Period> periods, bool doBlockAutomatically = false);
        public abstract CommandPacket GetSensors();
        public abstract CommandPacket RemoveDriverID(string IDCard, int count = 0);
        public abstract CommandPacket RemoveAllDriverIDs();
        public abstract CommandPacket SendSensorConfiguration(string numberSensor);
        public abstract CommandPacket SendGenericCommand(string command);
        public abstract CommandPacket UploadAlarmFiles(string imei, string alarmLabel, string alarmType);
        public abstract CommandPacket UploadHistoricalVideo(string file);
        public abstract CommandPacket RequestFileList();
        public abstract CommandPacket SetCameraSensitivity(int productId, double value, int? type = null, double? duration = null, int? speed = null);
        public abstract CommandPacket RequestCameraSensitivity(int type);
        public abstract CommandPacket SendVirtualIgnitionCommand(bool enabled, int volts);
        public abstract CommandPacket SetCanInformationOff();

        /// <summary>
        /// Overwrites only the payload and descriptive fields. Tag, timestamps, serial number and
        /// route are left for GetCommand. UserId, Source, Status and Retries are not touched here,
        /// so values set on an earlier use of the shared packet survive. The uint Value is widened
        /// into the packet's long field.
        /// </summary>
        protected virtual void SetCommand(byte[] content, byte[] header, string ticket, uint Value, CommandType type, EnumManufacturer manufacturer, string deviceId, string parameter = null, bool bySMS = false, string providerName = null, string description = null)
        {
            commandPacket.Content = content;
            commandPacket.Header = header;
            commandPacket.Ticket = ticket;
            commandPacket.Value = Value;
            commandPacket.Type = type;
            commandPacket.Manufacturer = manufacturer;
            commandPacket.DeviceId = deviceId;
            commandPacket.Parameter = parameter;
            commandPacket.Provider = providerName;
            commandPacket.BySMS = bySMS;
            commandPacket.Description = description;
        }

        /// <summary>
        /// When isEmpaty is true and no content has been set, returns null so the caller can tell
        /// that nothing was built. When isEmpaty is false, a packet with null Content is still
        /// stamped and returned.
        /// </summary>
        protected CommandPacket GetCommand(bool isEmpaty = false)
        {
            if (commandPacket.Content == null && isEmpaty)
            {
                return null;
            }

            // A new tag is drawn on every call, so calling GetCommand twice on the same packet
            // changes its tag.
            commandPacket.Tag = Generator.UniqueNumber();
            // Creation and last-update times come from two separate reads of the clock, so they
            // can differ by the time between the two calls.
            commandPacket.CreationDateTime = DateTimeUtil.UtcNow;
            commandPacket.LastUpdateDateTime = DateTimeUtil.UtcNow;
            commandPacket.SerialNumber = serialNumber;
            commandPacket.Route = route;

            return commandPacket;
        }
    }
}
