/*
 * Builds ASCII text commands for X3TECH tracking devices on top of CommandProtocol, which is
 * constructed with the device's serial number and the UDP route. Each command that has a payload
 * formats a string ending in '#' and draws a random eight-digit hex token. It then passes the
 * bytes, the token, a numeric value, a CommandType, the manufacturer and the device ID string to
 * the inherited SetCommand, and returns GetCommand(false). Overrides without a payload never call
 * SetCommand; they return GetCommand(false) directly, some after logging an INFO message to the
 * ALIVE application. The only state shared across methods is the manufacturer and the device set
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;

namespace _torveRen.Common.Tracking.Command.Protocols
{
    public class x3Protocol : CommandProtocol
    {
        private readonly string serialNumber;
        /// <summary>
        /// Fixed to X3TECH in the constructor and passed as the manufacturer argument of every
        /// SetCommand call in this class.
        /// </summary>
        private readonly EnumManufacturer manufacturer;
        /// <summary>
        /// Read by every payload builder for its ID, which is converted with ToString and passed as
        /// the device identifier to SetCommand.
        /// </summary>
        private readonly Domain.Device device;
        private readonly int product;

        /// <summary>
        /// The base constructor runs before this body and reads device.SerialNumber, so a null
        /// device throws here before any field is assigned.
        /// </summary>
        public x3Protocol(Domain.Device device) : base(device.SerialNumber, CommandRoute.UDP)
        {
            this.serialNumber = device.SerialNumber;
            this.device = device;
            this.product = device.ID_Product;
            this.manufacturer = EnumManufacturer.X3TECH;
        }

        /// <summary>
        /// Builds no payload and calls no SetCommand, so the result is whatever GetCommand(false)
        /// yields; every override below that holds only this return statement behaves the same way.
        /// </summary>
        public override CommandPacket Block(bool isProgressive = false)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket Unblock()
        {
            return this.GetCommand(false);
        }

        public override CommandPacket BuzzerOff()
        {
            return this.GetCommand(false);
        }

        public override CommandPacket BuzzerOn()
        {
            return this.GetCommand(false);
        }

        public override CommandPacket FactoryReset()
        {
            // The payload is the bare keyword with its '#' terminator and no parameters.
            string request = "FACTORY#";
            // Random is seeded from a fresh Guid's hash so that instances created in quick
            // succession do not share a seed. Next() returns a value from 0 up to int.MaxValue -
            // 1, so the X8 format always gives exactly eight uppercase hex digits, e.g. 255
            // becomes "000000FF".
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            // The second argument is null and the numeric value is 0 because this command carries
            // no parameter; the random token goes in the third position.
            this.SetCommand(byteCommand, null, result, 0, CommandType.FACTORY_RESET, this.manufacturer, device.ID.ToString());

            return this.GetCommand(false);
        }

        /// <summary>
        /// Follows the same steps as FactoryReset, differing only in the RESET# payload and the
        /// REBOOT command type.
        /// </summary>
        public override CommandPacket Reboot()
        {
            string request = "RESET#";
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            this.SetCommand(byteCommand, null, result, 0, CommandType.REBOOT, this.manufacturer, device.ID.ToString());

            return this.GetCommand(false);
        }

        /// <summary>
        /// Follows the same steps with the ICCID# payload, tagged REQUEST_ICCID.
        /// </summary>
        public override CommandPacket RequestIccid()
        {
            string request = "ICCID#";
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            this.SetCommand(byteCommand, null, result, 0, CommandType.REQUEST_ICCID, this.manufacturer, device.ID.ToString());

            return this.GetCommand(false);
        }

        public override CommandPacket SetGeoFence(int id, int radius, double latitude, double longitude, int speed)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket RequestVersion()
        {
            string request = "VERSION#";
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            this.SetCommand(byteCommand, null, result, 0, CommandType.REQUEST_VERSION, this.manufacturer, device.ID.ToString());

            return this.GetCommand(false);
        }

        public override CommandPacket RequestIMSI()
        {
            return this.GetCommand(false);
        }

        /// <summary>
        /// Only APN, login and pass go into the bytes sent; firstIp and firstPort appear only in
        /// the description text.
        /// </summary>
        public override CommandPacket Redirect(string firstIp, int firstPort, string APN, string login, string pass)
        {
            // For example, APN "apn.example", login "user" and pass "pw" give
            // "APN,apn.example,user,pw#"; a null login or pass formats as an empty field, e.g.
            // "APN,apn.example,,#".
            string request = string.Format("APN,{0},{1},{2}#", APN, login, pass);
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            // ASCII encoding replaces every character outside the 7-bit range with '?', so
            // accented characters in the APN or credentials arrive as '?'.
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            string message = $"Primeiro IP: {firstIp}, Primeira porta: {firstPort}, APN: {APN}, Login: {login}, Senha: {pass}";
            // The numeric value stays 0; the human-readable parameters travel only through the
            // named description argument.
            this.SetCommand(byteCommand, null, result, 0, CommandType.REDIRECT, this.manufacturer, device.ID.ToString(), description: message);

            return this.GetCommand(false);
        }

        public override CommandPacket RequestPosition()
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetCanMask(EnumCANMask canMask, int? toleranceSpeed)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetRpmMax(int? rpmMax)
        {
            return this.GetCommand(false);
        }

        /// <summary>
        /// Follows the same steps with the STATUS# payload, tagged REQUEST_STATUS.
        /// </summary>
        public override CommandPacket RequestStatus()
        {
            string request = "STATUS#";
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            this.SetCommand(byteCommand, null, result, 0, CommandType.REQUEST_STATUS, this.manufacturer, device.ID.ToString());

            return this.GetCommand(false);
        }

        public override CommandPacket RequestSetup()
        {
            // Sends the same VERSION# bytes as RequestVersion; only the REQUEST_SETUP command type
            // passed below sets the two requests apart.
            string request = "VERSION#";
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            this.SetCommand(byteCommand, null, result, 0, CommandType.REQUEST_SETUP, this.manufacturer, device.ID.ToString());

            return this.GetCommand(false);
        }

        public override CommandPacket SetHourmeter(long hours)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetIgnitionOffReportInterval(int igOffReportInterval, bool enableDeepSleep = false)
        {
            // The interval is written as a plain integer, e.g. 300 gives "STATIC,300#"; the
            // description labels the value in seconds.
            string request = string.Format("STATIC,{0}#", igOffReportInterval);
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            string message = $"Intervalo: {igOffReportInterval} segundos";
            this.SetCommand(byteCommand, null, result, 0, CommandType.IG_OFF_REPORT_INTERVAL, this.manufacturer, device.ID.ToString(), description: message);

            return this.GetCommand(false);
        }

        public override CommandPacket SetIgnitionOnReportInterval(int igOnReportInterval)
        {
            // Same pattern as the ignition-off interval but with the TIMER keyword, e.g. 60 gives
            // "TIMER,60#".
            string request = string.Format("TIMER,{0}#", igOnReportInterval);
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            string message = $"Intervalo: {igOnReportInterval} segundos";
            this.SetCommand(byteCommand, null, result, 0, CommandType.IG_ON_REPORT_INTERVAL, this.manufacturer, device.ID.ToString(), description: message);

            return this.GetCommand(false);
        }

        public override CommandPacket SetMaxSpeed(int? maxSpeed, int? tolerance = null, bool outputMaxSpeedDisable = false)
        {
            // A null limit becomes 0 before formatting, producing "SPEEDING,0,3#"; tolerance and
            // outputMaxSpeedDisable do not enter the payload.
            maxSpeed ??= 0;
            // The trailing 3 is a fixed field; only the speed varies, e.g. 80 gives
            // "SPEEDING,80,3#".
            string request = string.Format("SPEEDING,{0},3#", maxSpeed);
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            string message = $"Velocidade máxima: {maxSpeed}";
            // Unlike the request commands, the limit itself is passed as the numeric value (80 in
            // the example above) after the null case has been replaced by 0.
            this.SetCommand(byteCommand, null, result, (uint)maxSpeed, CommandType.MAX_SPEED, this.manufacturer, device.ID.ToString(), description: message);

            return this.GetCommand(false);
        }

        public override CommandPacket SetMaxSpeedRainy(int? maxSpeed)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetFleetPolicyCan(int? rpmNeutralMax, int? speedNeutralMin, int? fuelLvlMin, int? adBlueMin, int? supplyLimit, int? tolerancePedalKickDown, int? toleranceToTurnOff, int? fuelLvlDrop)
        {
            Logger.CaptureMessage("SetFleetPolicy command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }
        public override CommandPacket SetMaxSpeedInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedInsideGeozone command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket SetMaxSpeedRainyInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedRainyInsideGeozone command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket minSpeedOnNeutral(int minSpeed)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetSpeedByRoad(int? speed1, int? speed2, int? speed3)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetWifi(string ssid, string password, bool WPAAuthentication = true)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetOdometer(uint odometer)
        {
            // The odometer is written unchanged into the payload, e.g. 150 gives "MILSET,150#".
            string request = string.Format("MILSET,{0}#", odometer);
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            string message = $"Comando de odômetro = {odometer}";
            // The numeric value is the odometer times 1000, so the 150 example passes 150000 while
            // the payload still carries 150.
            this.SetCommand(byteCommand, null, result, odometer * 1000, CommandType.SET_ODOMETER, this.manufacturer, device.ID.ToString(), description: message);

            return this.GetCommand(false);
        }

        public override CommandPacket SendDataToRs232(string data, bool isHexadecimal = false, bool doWrapCdata = true)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SendMaxIOConfiguration()
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetIdentificationOn()
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetIdentificationOff()
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetAccelerometerFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            // Null arguments fall back to MEDIUM sensitivity and LIGHT fleet; only the sensitivity
            // influences the values chosen below.
            accelerometerSensibility ??= EnumSensibility.MEDIUM;
            fleetType ??= EnumFleetType.LIGHT;
            double threshold, maxVariation;
            // Each sensitivity level maps to a fixed pair: HIGH gives 20/30, MEDIUM gives 30/50
            // and MINIMUM gives 40/60. Higher sensitivity therefore uses the lower numbers.
            if (accelerometerSensibility == EnumSensibility.HIGH)
            {
                threshold = 20;
                maxVariation = 30;
            }
            else if (accelerometerSensibility == EnumSensibility.MEDIUM)
            {
                threshold = 30;
                maxVariation = 50;
            }
            else if (accelerometerSensibility == EnumSensibility.MINIMUM)
            {
                threshold = 40;
                maxVariation = 60;
            }
            else
            {
                // Any other EnumSensibility value falls through to 0/0, giving
                // "SPEEDCHECK,ON,0,4,0,0#".
                threshold = 0;
                maxVariation = 0;
            }

            // Both doubles hold whole numbers, so they format without a decimal separator; the
            // default MEDIUM case yields "SPEEDCHECK,ON,0,4,30,50#".
            string request = string.Format("SPEEDCHECK,ON,0,4,{0},{1}#", threshold, maxVariation);
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            string message = $"Configuração da aceleração = {accelerometerSensibility} ";
            // Only the threshold is passed as the numeric value, cast to uint, e.g. 30 for MEDIUM;
            // maxVariation reaches the device only inside the payload text.
            this.SetCommand(byteCommand, null, result, (uint)threshold, CommandType.SET_ACCELEROMETER_FACTOR, this.manufacturer, device.ID.ToString(), description: message);

            return this.GetCommand(false);
        }

        public override CommandPacket SetCurveFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            // The same null defaults apply as in SetAccelerometerFactor, and here too only the
            // sensitivity selects the value.
            accelerometerSensibility ??= EnumSensibility.MEDIUM;
            fleetType ??= EnumFleetType.LIGHT;
            double threshold;
            // There is a single threshold per level: HIGH gives 40, MEDIUM gives 60, MINIMUM gives
            // 70 and any other value gives 0.
            if (accelerometerSensibility == EnumSensibility.HIGH)
                threshold = 40;
            else if (accelerometerSensibility == EnumSensibility.MEDIUM)
                threshold = 60;
            else if (accelerometerSensibility == EnumSensibility.MINIMUM)
                threshold = 70;
            else
                threshold = 0;

            // The threshold is the fourth field between the fixed 30 and 3, e.g. MEDIUM gives
            // "SWERVE,ON,0,30,60,3#".
            string request = string.Format("SWERVE,ON,0,30,{0},3#", threshold);
            int random = new Random(Guid.NewGuid().GetHashCode()).Next();
            string result = $"{random:X8}";
            var byteCommand = System.Text.Encoding.ASCII.GetBytes(request);

            string message = $"Configuração de curva brusca = {accelerometerSensibility} ";
            // The command type is SET_ACCELEROMETER_FACTOR, the same one SetAccelerometerFactor
            // passes, so the payload and the description are what tell the two apart.
            this.SetCommand(byteCommand, null, result, (uint)threshold, CommandType.SET_ACCELEROMETER_FACTOR, this.manufacturer, device.ID.ToString(), description: message);

            return this.GetCommand(false);
        }
        public override CommandPacket SetDebounceTolerance(int? DebounceSpeed, int? Debouncestopped)
        {
            // Like the other logging overrides, it writes a fixed INFO message to the ALIVE
            // application, leaves the parameters unread and returns GetCommand(false) without
            // calling SetCommand.
            Logger.CaptureMessage("SetDebounceTolerance command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }
        public override CommandPacket EmergencyOn()
        {
            Logger.CaptureMessage("EmergencyModeOn command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket SetFleetPolicy(int? speedMax, int? speedMaxRain, int? debounceSpeed, int? debounceStopped)
        {
            // The same message text is logged by SetFleetPolicyCan, so log entries alone do not
            // show which of the two overrides was called.
            Logger.CaptureMessage("SetFleetPolicy command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }
        public override CommandPacket EmergencyOff()
        {
            Logger.CaptureMessage("EmergencyModeOff command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket SetLibraryinDevice(int id, int fileType)
        {
            Logger.CaptureMessage("DriverLibrary command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket SetAntiTheftMode(int iButtonEnable, int checklist, string output, int fleetType, bool isDriverApp, int assistantIbuttonEnabled = 0, int timeout = 0)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket GetDrivers(int index)
        {
            return this.GetCommand(false);
        }
        public override CommandPacket GetSensors()
        {
            return this.GetCommand(false);
        }
        /// <summary>
        /// The periods list is not read, so a null or empty list leads to the same log entry and
        /// return value.
        /// </summary>
        public override CommandPacket SetPeriodOfMoviment(List<Period> periods, bool doBlockAutomatically = false)
        {
            Logger.CaptureMessage("SetPeriodOfMoviment command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }
        public override CommandPacket AddDriverID(List<string> IDCards, int count = 0, bool usingDeviceID = false, List<string> driversNames = null)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket RemoveDriverID(string IDCard, int count = 0)
        {
            // Only one INFO line is logged per call, whatever IDCard or count is given.
            Logger.CaptureMessage("RemoveDriverID command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket SetAntiTheftOn(bool isActive)
        {
            Logger.CaptureMessage("SetAntiTheftOn command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket SetRpmRanges(int? rpmGreen, int? rpmYellow, int? rpmRed)
        {
            Logger.CaptureMessage("SetRpmRanges command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }
        public override CommandPacket RemoveAllDriverIDs()
        {
            Logger.CaptureMessage("RemoveAllDriverIDs command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket SendSensorConfiguration(string numberSensor)
        {
            return this.GetCommand(false);
        }
        public override CommandPacket SendGenericCommand(string command)
        {
            // The command string is never encoded or sent; the caller only gets the logged message
            // and the GetCommand(false) result.
            Logger.CaptureMessage("SendGenericCommand command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }
        public override CommandPacket UploadAlarmFiles(string imei, string alarmLabel, string alarmType)
        {
            Logger.CaptureMessage("UploadAlarmFiles command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }
        public override CommandPacket UploadHistoricalVideo(string file)
        {
            Logger.CaptureMessage("UploadHistoricalVideo command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket RequestFileList()
        {
            Logger.CaptureMessage("RequestFileList command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        /// <summary>
        /// None of the camera sensitivity arguments, including productId, are read before the log
        /// call.
        /// </summary>
        public override CommandPacket SetCameraSensitivity(int productId, double value, int? type = null, double? duration = null, int? speed = null)
        {
            Logger.CaptureMessage("SetCameraSensitivity command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket RequestCameraSensitivity(int type)
        {
            Logger.CaptureMessage("RequestCameraSensitivity command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket SendVirtualIgnitionCommand(bool enabled, int volts)
        {
            return this.GetCommand(false);
        }

        public override CommandPacket SetCanInformationOff()
        {
            Logger.CaptureMessage("SetCanInformationOff command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);
            return this.GetCommand(false);
        }

        public override CommandPacket SetTATConfiguration(bool periodic, int movimentPeriod, int stopPeriod, int timeOfDay)
        {
            // As in the other logging overrides, the message names the command and the device
            // family, and the boolean and period arguments are ignored.
            Logger.CaptureMessage("SetTATConfiguration command not implemented for x3 devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return this.GetCommand(false);
        }
    }
}
