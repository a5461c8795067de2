/*
 * Builds text commands for one Teltonika tracker, such as `setparam`, `getparam`, `setdigout`,
 * `odoset` and plain query words. Each builder turns its text into ASCII bytes and passes them to
 * the inherited `SetCommand` with a lowercased label, a numeric value, a `CommandType`, the
 * manufacturer, the device ID and sometimes a description, then returns `GetCommand()`. Which
 * variant is built depends on state read from the shared `Device`: the anti-theft output, the
 * FMx_1xx flag, the product ID compared with FMB_920, and the driver parts cut from `ID_String`.
 * Unsupported operations return `GetCommand()` without calling `SetCommand`, and many of them log
 * a message first. `SetIdentificationOn` writes a default into `device.OutputAntiTheft`, and
 * `Block` and `Unblock` read that field later.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace _torveRen.Common.Tracking.Command.Protocols
{
    /// <summary>
    /// Command builder bound to a single device instance; the device's fields are read on every
    /// call rather than copied at construction, except the serial number and product.
    /// </summary>
    public class TeltonikaProtocol : CommandProtocol
    {
        /// <summary>
        /// Serial number captured at construction; it goes into every command label after the
        /// prefix and before the millisecond suffix.
        /// </summary>
        private readonly string serialNumber;
        /// <summary>
        /// Always TELTONIKA; passed to every `SetCommand` call so the packet records its
        /// manufacturer.
        /// </summary>
        private readonly EnumManufacturer manufacturer;
        /// <summary>
        /// Shared reference to the device, read by most builders on every call;
        /// `SetIdentificationOn` also assigns to its `OutputAntiTheft`, so that change is seen by
        /// later calls and by any other holder of the same object.
        /// </summary>
        private readonly Domain.Device device;
        /// <summary>
        /// Product ID compared with `EnumProductIdTeltonika.FMB_920` to choose the output number in
        /// `SetIdentificationOn` and `SetAntiTheftMode`.
        /// </summary>
        private readonly int product;

        /// <summary>
        /// Hands the serial number and the UDP route to the base class, so every packet built here
        /// is bound to that route. A null `device` fails here when its `SerialNumber` is read.
        /// </summary>
        public TeltonikaProtocol(Domain.Device device) : base(device.SerialNumber, CommandRoute.UDP)
        {
            serialNumber = device.SerialNumber;
            this.device = device;
            product = device.ID_Product;

            manufacturer = EnumManufacturer.TELTONIKA;
        }

        /// <summary>
        /// Builds the block command. Its default form is a `setparam` list that ends with two
        /// driver entries taken from `ID_String`. It switches to a digital-output command when the
        /// siren conditions hold, and it sends value 1 where `Unblock` sends 0.
        /// </summary>
        public override CommandPacket Block(bool isProgressive = false)
        {
            var commandText = string.Format($"setparam 1115:0;1110:7;11700:1;11701:1;11702:1;113:1;11029:0;11703:1;60068:5;134:2;1113:30;1100:30");

            // Chars 16–19 and 20–23 of `ID_String` become the two driver parts, so `ID_String`
            // must be at least 24 characters long or `Substring` throws. This runs even when the
            // siren branch later replaces the text. For example, "00a7" maps to "0007", which
            // parses to 7 and formats as "0007".
            var driverId1 = ConvertHexToDec(device.ID_String.Substring(16, 4)).ToString("X2").PadLeft(4, '0');
            var driverId2 = ConvertHexToDec(device.ID_String.Substring(20, 4)).ToString("X2").PadLeft(4, '0');
            // Each part is prefixed with '-', which gives for example
            // ";1600:-0007-0012;1601:-0007-0012", with the same pair written to both keys.
            commandText += $";1600:-{driverId1}-{driverId2};1601:-{driverId1}-{driverId2}";

            // The label is the prefix, the serial and the current UTC millisecond (0–999), all
            // lowercased. Two commands built within the same millisecond value get the same label.
            var commandLabel = string.Format("New value 1115_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            // The siren variant needs all three conditions: blocking not disabled, identification
            // active, and an output exactly equal to "Sirene". A value that only contains "Sirene"
            // does not match here.
            if (!device.BlockerCommandDisabled && device.IsIdentificationActive && device.OutputAntiTheft == "Sirene")
            {
                commandText = "setdigout 1??";
                commandLabel = string.Format("DOUT_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();
            }

            // ASCII encoding turns any non-ASCII character, for example in caller-supplied
            // strings, into '?'.
            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 1, CommandType.BLOCK, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        /// <summary>
        /// Sends a single `setparam` for the unblock state, or "setdigout 0??" under the same siren
        /// test as `Block`. It passes value 0 and type `UNBLOCK`.
        /// </summary>
        public override CommandPacket Unblock()
        {
            var commandText = "setparam 11700:0";

            var commandLabel = string.Format("New value 11700_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            // Same three-part condition as in `Block`, so the two commands always take the same
            // branch for an unchanged device.
            if (!device.BlockerCommandDisabled && device.IsIdentificationActive && device.OutputAntiTheft == "Sirene")
            {
                commandText = "setdigout 0??";
                commandLabel = string.Format("DOUT_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();
            }

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 0, CommandType.UNBLOCK, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        /// <summary>
        /// FMx_1xx devices get a three-position output mask with the value in the second slot.
        /// Other models get a single digit. `BuzzerOn` mirrors this with 1 and value 1.
        /// </summary>
        public override CommandPacket BuzzerOff()
        {
            var commandText = "setdigout 0";

            if (device.IsTeltonika_FMx_1xx)
            {
                commandText = "setdigout ?0?";
            }

            var commandLabel = string.Format("DOUT_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 0, CommandType.BUZZER_OFF, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket BuzzerOn()
        {
            var commandText = "setdigout 1";

            if (device.IsTeltonika_FMx_1xx)
            {
                commandText = "setdigout ?1?";
            }

            var commandLabel = string.Format("DOUT_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 1, CommandType.BUZZER_ON, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        /// <summary>
        /// The format string never references index 0 (the text length), so the label comes out as
        /// "defaultcfg_&lt;serial&gt;_&lt;ms&gt;". `Reboot` and `RequestStatus` use the same
        /// pattern.
        /// </summary>
        public override CommandPacket FactoryReset()
        {
            var commandText = "defaultcfg";

            var commandLabel = string.Format("defaultcfg_{1}_{2}", commandText.Length, serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 0, CommandType.FACTORY_RESET, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket Reboot()
        {
            var commandText = "cpureset";

            var commandLabel = string.Format("cpureset_{1}_{2}", commandText.Length, serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 0, CommandType.REBOOT, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket RequestIccid()
        {
            // The reply label prefix becomes "ccid_" after lowercasing.
            var commandText = "getimeiccid";

            var commandLabel = string.Format("CCID_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 0, CommandType.REQUEST_ICCID, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        /// <summary>
        /// Writes one geofence slot through a block of 20 parameter keys. The block starts at 20100
        /// plus 20 times `id`, and nine of its keys are set.
        /// </summary>
        public override CommandPacket SetGeoFence(int id, int radius, double latitude, double longitude, int speed)
        {
            // For example, `id` 2 gives 20140. The keys written are 20140:1, 20141:3, 20142:1,
            // 20144:0, 20145:radius, 20146:longitude, 20147:latitude, 20150:1 and 20151:speed.
            // Longitude comes before latitude.
            var idHex = 20100 + (id * 20);
            var commandText = string.Format("setparam {0}:1;{1}:3;{2}:1;{3}:0;{4}:{5};{6}:{7};{8}:{9};{10}:1;{11}:{12}",
                                             idHex, idHex + 1, idHex + 2, idHex + 4, idHex + 5,
                                             radius, idHex + 6, longitude.ToString().Replace(',', '.'), idHex + 7,
                                             latitude.ToString().Replace(',', '.'), idHex + 10, idHex + 11, speed);

            // The label uses the first key of the slot, for example "new value
            // 20140_<serial>_<ms>".
            var commandLabel = string.Format("New value {0}_{1}_{2}", idHex, serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();
            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = $"Configurar GeoFence - Id = {id}, Raio = {radius}, Latitude = {latitude}, Longitude = {longitude}";
            SetCommand(commandByte, null, commandLabel, 0, CommandType.SEND_LIBRARY, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket RequestVersion()
        {
            var commandText = "getver";

            var commandLabel = string.Format("Ver_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 0, CommandType.REQUEST_VERSION, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        public override CommandPacket RequestIMSI()
        {
            var commandText = "getimsi";

            var commandLabel = string.Format("IMSI_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 0, CommandType.REQUEST_IMSI, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        /// <summary>
        /// Puts APN, login, password, IP and port into keys 2001–2005 and sets 2006 to 1. The
        /// values are inserted as given, with no escaping of ';' or ':'.
        /// </summary>
        public override CommandPacket Redirect(string firstIp, int firstPort, string APN, string login, string pass)
        {
            var commandText = string.Format("setparam 2001:{0};2002:{1};2003:{2};2004:{3};2005:{4};2006:1", APN, login, pass, firstIp, firstPort);
            var commandLabel = string.Format("New value 2001_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();
            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = $"Primeiro IP: {firstIp}, Primeira porta: {firstPort}, APN: {APN}, Login: {login}, Senha: {pass}";
            SetCommand(commandByte, null, commandLabel, 0, CommandType.REDIRECT, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        /// <summary>
        /// Fixed parameter text with nothing taken from the device. Only the label carries the
        /// serial number.
        /// </summary>
        public override CommandPacket RequestPosition()
        {
            var commandText = "setparam 1002:1;50000:1;2004:gtw-teltonika.tracking.example";

            var commandLabel = string.Format("New Value 1002_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            SetCommand(commandByte, null, commandLabel, 0, CommandType.REQUEST_POSITION, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        /// <summary>
        /// No command is prepared here. The caller gets whatever `GetCommand()` returns without a
        /// preceding `SetCommand`, and nothing is logged. `SetRpmMax`, `SetMaxSpeedRainy`,
        /// `minSpeedOnNeutral`, `SetSpeedByRoad`, `SendDataToRs232` and `SendMaxIOConfiguration`
        /// behave the same way.
        /// </summary>
        public override CommandPacket SetCanMask(EnumCANMask canMask, int? toleranceSpeed)
        {
            return GetCommand();
        }

        public override CommandPacket SetRpmMax(int? rpmMax)
        {
            return GetCommand();
        }

        public override CommandPacket RequestStatus()
        {
            var commandText = "getstatus";

            // Index 0 is unused, so the label is "data link <serial>_<ms>".
            var commandLabel = string.Format("Data Link {1}_{2}", commandText.Length, serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 0, CommandType.REQUEST_STATUS, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        /// <summary>
        /// Sends the same "getver" text and "ver_" label as `RequestVersion`, but tags the packet
        /// `REQUEST_SETUP`, so only the type tells the two apart.
        /// </summary>
        public override CommandPacket RequestSetup()
        {
            var commandText = "getver";

            var commandLabel = string.Format("Ver_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 0, CommandType.REQUEST_SETUP, manufacturer, device.ID.ToString());
            return GetCommand();
        }

        /// <summary>
        /// Converts hours to seconds before sending. For example, 1500 hours gives 5400000, which
        /// goes into key 13501 and is also the packet value.
        /// </summary>
        public override CommandPacket SetHourmeter(long hours)
        {
            var hoursInSeconds = hours * 3600;
            var commandText = string.Format($"setparam 52100:1;13500:1;113:1;13501:{hoursInSeconds}");
            var commandLabel = string.Format("New value 52100_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();
            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = $"Horímetro: {hours} horas";
            // The long is narrowed to uint for the value. Negative or very large hour counts do
            // not survive this cast unchanged.
            SetCommand(commandByte, null, commandLabel, (uint)hoursInSeconds, CommandType.SET_HOURMETER, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        /// <summary>
        /// One interval, in seconds per the description, is written to keys 10000, 10100 and 10200.
        /// ";102:0" is added only when deep sleep is requested.
        /// </summary>
        public override CommandPacket SetIgnitionOffReportInterval(int igOffReportInterval, bool enableDeepSleep = false)
        {
            var commandText = string.Format($"setparam 10000:{igOffReportInterval};10100:{igOffReportInterval};10200:{igOffReportInterval}");

            if (enableDeepSleep)
                commandText += ";102:0";

            var commandLabel = string.Format("New value 10000_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = $"Intervalo: {igOffReportInterval} segundos";
            SetCommand(commandByte, null, commandLabel, 0, CommandType.IG_OFF_REPORT_INTERVAL, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SetIgnitionOnReportInterval(int igOnReportInterval)
        {
            // The same interval is written to six keys: 10050, 10055, 10150, 10155, 10250 and
            // 10255.
            var commandText = string.Format($"setparam 10050:{igOnReportInterval};10055:{igOnReportInterval};10150:{igOnReportInterval};10155:{igOnReportInterval};10250:{igOnReportInterval};10255:{igOnReportInterval}");

            var commandLabel = string.Format("New value 10050_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = $"Intervalo: {igOnReportInterval} segundos";
            SetCommand(commandByte, null, commandLabel, 0, CommandType.IG_ON_REPORT_INTERVAL, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SetTATConfiguration(bool periodic, int movimentPeriod, int stopPeriod, int timeOfDay)
        {
            // Key 184 gets 2 when `periodic` is true and 1 otherwise. `timeOfDay` is left-padded
            // to four digits, for example 830 to "0830", and written to the seven keys 2510
            // through 2570.
            var commandText = string.Format($"setparam 184:{(periodic ? 2 : 1)};185:{stopPeriod};186:{movimentPeriod};2510:{timeOfDay.ToString().PadLeft(4, '0')};2520:{timeOfDay.ToString().PadLeft(4, '0')};2530:{timeOfDay.ToString().PadLeft(4, '0')};2540:{timeOfDay.ToString().PadLeft(4, '0')};2550:{timeOfDay.ToString().PadLeft(4, '0')};2560:{timeOfDay.ToString().PadLeft(4, '0')};2570:{timeOfDay.ToString().PadLeft(4, '0')}");

            var commandLabel = string.Format("New value 184_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = $"Configuração TAT: posicionamento por movimento: {periodic},  {movimentPeriod} segundos movendo, {stopPeriod} segundos parado, hora do dia : {timeOfDay}";
            SetCommand(commandByte, null, commandLabel, 0, CommandType.IG_ON_REPORT_INTERVAL, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        /// <summary>
        /// A null speed becomes 0. A speed of 0 or below turns key 11100 off, and a positive speed
        /// turns it on.
        /// </summary>
        public override CommandPacket SetMaxSpeed(int? maxSpeed, int? tolerance = null, bool outputMaxSpeedDisable = false)
        {
            maxSpeed ??= 0;

            // Key 11103 gets 2 on FMx_1xx models and 1 on others. When `outputMaxSpeedDisable` is
            // true, the text is rebuilt with 0 instead.
            var commandText = string.Format($"setparam 11104:{maxSpeed};11100:{(maxSpeed > 0 ? 1 : 0)};11103:{(device.IsTeltonika_FMx_1xx ? 2 : 1)};11101:1000;11102:1000");
            if (outputMaxSpeedDisable)
                commandText = string.Format($"setparam 11104:{maxSpeed};11100:{(maxSpeed > 0 ? 1 : 0)};11103:0;11101:1000;11102:1000");

            var commandLabel = string.Format("New value 11104_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = $"Velocidade máxima: {maxSpeed}";
            // `maxSpeed` is non-null after the `??=` above, so `.Value` cannot throw. `tolerance`
            // is not used.
            SetCommand(commandByte, null, commandLabel, (uint)maxSpeed.Value, CommandType.MAX_SPEED, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SetMaxSpeedRainy(int? maxSpeed)
        {
            return GetCommand();
        }

        public override CommandPacket SetFleetPolicyCan(int? rpmNeutralMax, int? speedNeutralMin, int? fuelLvlMin, int? adBlueMin, int? supplyLimit, int? tolerancePedalKickDown, int? toleranceToTurnOff, int? fuelLvlDrop)
        {
            // Logs and returns without calling `SetCommand`. The same applies to every method
            // below that only calls `Logger.CaptureMessage`.
            Logger.CaptureMessage("SetFleetPolicy command not implemented for Teltonika devices");
            return GetCommand();
        }

        public override CommandPacket SetMaxSpeedInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedInsideGeozone command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket SetMaxSpeedRainyInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedRainyInsideGeozone command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket minSpeedOnNeutral(int minSpeed)
        {
            return GetCommand();
        }

        public override CommandPacket SetSpeedByRoad(int? speed1, int? speed2, int? speed3)
        {
            return GetCommand();
        }

        public override CommandPacket SetOdometer(uint odometer)
        {
            // The device text carries the odometer as given, while the packet value is that number
            // times 1000. For example, 1234 sends "odoset:1234" with value 1234000. The
            // multiplication is done in uint arithmetic.
            var commandText = string.Format("odoset:{0}", odometer);
            var commandLabel = string.Format("Saved Odometer_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();
            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = $"Comando de odômetro = {odometer}";
            SetCommand(commandByte, null, commandLabel, odometer * 1000, CommandType.SET_ODOMETER, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SendDataToRs232(string data, bool isHexadecimal = false, bool doWrapCdata = true)
        {
            return GetCommand();
        }

        public override CommandPacket SendMaxIOConfiguration()
        {
            return GetCommand();
        }

        /// <summary>
        /// Turns identification on and picks the output written to key 11702.
        /// </summary>
        public override CommandPacket SetIdentificationOn()
        {
            // A null output is defaulted to "Sirene" on the shared device. This makes the
            // exact-match siren test in `Block` and `Unblock` true from then on, unless the field
            // is changed again.
            device.OutputAntiTheft ??= "Sirene";

            // Output 2 or 3 (chosen by `DriverIdOnOutput2`) is used only when the output contains
            // "Sirene" and the product is not FMB_920. Otherwise 1 is used.
            var commandText = string.Format("setparam 11700:1;11702:{0}", device.OutputAntiTheft.Contains("Sirene") && product != EnumProductIdTeltonika.FMB_920.ToInt() ? (device.DriverIdOnOutput2 ? 2 : 3) : 1);

            var commandLabel = string.Format("New value 11700_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 1, CommandType.IDENTIFICATION_ON, manufacturer, device.ID.ToString());

            return GetCommand();
        }

        public override CommandPacket SetIdentificationOff()
        {
            // Clears both the identification flag and the output key in one `setparam`.
            var commandText = string.Format($"setparam 11700:0;11702:0");

            var commandLabel = string.Format("New value 11700_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);

            SetCommand(commandByte, null, commandLabel, 0, CommandType.IDENTIFICATION_OFF, manufacturer, device.ID.ToString());

            return GetCommand();
        }

        /// <summary>
        /// Maps a sensitivity level to three thresholds (acceleration, braking, lateral) and
        /// divides them for heavy fleets. Null inputs default to MEDIUM and LIGHT.
        /// </summary>
        public override CommandPacket SetAccelerometerFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            accelerometerSensibility ??= EnumSensibility.MEDIUM;
            fleetType ??= EnumFleetType.LIGHT;

            double acceleration, braking, lateral;

            if (accelerometerSensibility.HasValue)
            {
                switch (accelerometerSensibility.Value)
                {
                    case EnumSensibility.HIGH:
                        acceleration = 1.7;
                        braking = 2.2;
                        lateral = 2.5;
                        break;
                    case EnumSensibility.MEDIUM:
                        acceleration = 4;
                        braking = 5;
                        lateral = 5;
                        break;
                    case EnumSensibility.MINIMUM:
                        acceleration = 5.6;
                        braking = 6;
                        lateral = 6;
                        break;
                    // A sensitivity outside HIGH, MEDIUM and MINIMUM leaves all three thresholds
                    // at 0, which leads to the early return below.
                    default:
                        acceleration = 0;
                        braking = 0;
                        lateral = 0;
                        break;
                }
            }
            else
            {
                acceleration = 0;
                braking = 0;
                lateral = 0;
            }

            // Zero acceleration means no command is built, and the caller gets `GetCommand()`
            // without a new `SetCommand`.
            if (acceleration == 0)
            {
                return GetCommand();
            }

            // Heavy fleets divide every threshold by 1.5. For example, HIGH gives 1.7/1.5 = 1.13,
            // 2.2/1.5 = 1.47 and 2.5/1.5 = 1.67 after rounding to two places.
            if (fleetType == EnumFleetType.HEAVY)
            {
                acceleration /= 1.5;
                braking /= 1.5;
                lateral /= 1.5;
            }

            // Each threshold is rounded to two decimals and formatted with the current culture,
            // and a comma separator becomes a dot. MEDIUM on a light fleet yields
            // "11004:4;11005:5;11006:5".
            var commandText = string.Format($"setparam 11000:1;11004:{Math.Round(acceleration, 2).ToString().Replace(',', '.')};11005:{Math.Round(braking, 2).ToString().Replace(',', '.')};11006:{Math.Round(lateral, 2).ToString().Replace(',', '.')};11019:1;11008:1;11011:1;11015:1");

            var commandLabel = string.Format("New value 11000_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            string description = $"Sensibilidade = {accelerometerSensibility.GetDescription()}, Tipo de frota = {fleetType.GetDescription()}";
            // Passes the optional arguments by position, ending with the description, and leaves
            // the value at 0.
            SetCommand(commandByte, null, commandLabel, 0, CommandType.SET_ACCELEROMETER_FACTOR, manufacturer, device.ID.ToString(), null, false, null, description);

            return GetCommand();
        }

        public override CommandPacket SetDebounceTolerance(int? DebounceSpeed, int? Debouncestopped)
        {
            Logger.CaptureMessage("SetDebounceTolerance command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket EmergencyOn()
        {
            Logger.CaptureMessage("EmergencyModeOn command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket SetFleetPolicy(int? speedMax, int? speedMaxRain, int? debounceSpeed, int? debounceStopped)
        {
            Logger.CaptureMessage("SetFleetPolicy command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket EmergencyOff()
        {
            Logger.CaptureMessage("EmergencyModeOff command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket SetLibraryinDevice(int id, int fileType)
        {
            Logger.CaptureMessage("DriverLibrary command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        /// <summary>
        /// Builds one large `setparam` for identification and driver checks. It then adds either
        /// the two driver parts from `ID_String` (driver app) or a fixed list of keys (no driver
        /// app).
        /// </summary>
        public override CommandPacket SetAntiTheftMode(int iButtonEnable, int checklist, string output, int fleetType, bool isDriverApp, int assistantIbuttonEnabled = 0, int timeout = 0)
        {
            // Key 11703 gets 2 for the driver app and `checklist` otherwise, and key 134 gets 2 or
            // 0. `timeout` is written to 60068 and 11804, after an earlier 60068:5. A null
            // `output` throws at `Contains`.
            var commandText = string.Format($"setparam 1115:0;1110:7;1112:1;11700:{iButtonEnable};11701:1;113:1;11702:{(output.Contains("Sirene") && product != EnumProductIdTeltonika.FMB_920.ToInt() ? (device.DriverIdOnOutput2 ? 2 : 3) : 1)};11029:0;11703:{(isDriverApp ? 2 : checklist)};60068:5;134:{(isDriverApp ? 2 : 0)};141:0;1100:30;144:5;136:0;141:0;270:1;51680:1;60068:{timeout};11804:{timeout}");

            // Both parts are computed before the branch. An `ID_String` shorter than 24 characters
            // therefore throws even when `isDriverApp` is false and the parts are unused.
            var driverId1 = ConvertHexToDec(device.ID_String.Substring(16, 4)).ToString("X2").PadLeft(4, '0');
            var driverId2 = ConvertHexToDec(device.ID_String.Substring(20, 4)).ToString("X2").PadLeft(4, '0');
            if (isDriverApp)
            {
                commandText += $";1600:-{driverId1}-{driverId2};1601:-{driverId1}-{driverId2}";
            }
            else
            {
                // Without the driver app, this suffix adds a second 11804 entry set to 0, placed
                // after the earlier 11804 entry carrying `timeout`.
                commandText += $";11800:1;11801:1;11803:0;11804:0;11805:1;50390:1";
            }

            var commandLabel = string.Format("New value 1115_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = $"Identificação = {(iButtonEnable == 1 ? "Habilitada" : "Desabilitada")}, Restrição de motorista = {(checklist == 1 ? "Habilitada" : "Desabilitada")}, {output}";
            SetCommand(commandByte, null, commandLabel, 0, CommandType.SET_DRIVERID_MODE, manufacturer, device.ID.ToString(), description: description);

            return GetCommand();
        }

        /// <summary>
        /// Maps lowercase 'a'–'f' to '0'–'5' and then parses the string as a decimal number. For
        /// example, "1c3f" becomes "1235", which gives 1235. Any other non-digit, including
        /// uppercase 'A'–'F', makes `int.Parse` throw a `FormatException`.
        /// </summary>
        int ConvertHexToDec(string hex)
        {
            hex = hex.Replace('a', '0');
            hex = hex.Replace('b', '1');
            hex = hex.Replace('c', '2');
            hex = hex.Replace('d', '3');
            hex = hex.Replace('e', '4');
            hex = hex.Replace('f', '5');

            return int.Parse(hex);
        }

        /// <summary>
        /// Reads one page of driver keys. Index 1 gives keys 1620–1639, index 2 gives keys
        /// 1640–1649, and any other index (including 0) gives keys 1600–1619. The label is the same
        /// for every page.
        /// </summary>
        public override CommandPacket GetDrivers(int index)
        {
            var commandText = string.Format($"getparam 1600;1601;1602;1603;1604;1605;1606;1607;1608;1609;1610;1611;1612;1613;1614;1615;1616;1617;1618;1619");

            var commandLabel = string.Format("Param ID:16_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            if (index == 1)
                commandText = string.Format("getparam 1620;1621;1622;1623;1624;1625;1626;1627;1628;1629;1630;1631;1632;1633;1634;1635;1636;1637;1638;1639");
            else if (index == 2)
                commandText = string.Format("getparam 1640;1641;1642;1643;1644;1645;1646;1647;1648;1649");

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = $"Comando de retorno de motoristas - Índice = {index}";
            SetCommand(commandByte, null, commandLabel, 0, CommandType.GET_DRIVERS, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket GetSensors()
        {
            // Queries the two keys that `SendSensorConfiguration` partly writes (1202), plus 1252.
            var commandText = string.Format($"getparam 1202;1252");

            var commandLabel = string.Format("Param ID:12_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = "Comando de retorno de sensores";
            SetCommand(commandByte, null, commandLabel, 0, CommandType.SEND_SENSOR, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SetPeriodOfMoviment(List<Period> periods, bool doBlockAutomatically = false)
        {
            Logger.CaptureMessage("SetPeriodOfMoviment command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        /// <summary>
        /// Writes driver IDs to keys numbered "30" plus a three-digit index, starting at `count`
        /// and taking at most 40 entries per call.
        /// </summary>
        public override CommandPacket AddDriverID(List<string> IDCards, int count = 0, bool usingDeviceID = false, List<string> driversNames = null)
        {
            var totalLength = 3;
            var paddingLeft = '0';
            var limit = 0;

            // The label uses the starting index, for example count 40 gives "new value
            // 30040_<serial>_<ms>". Indexes of 1000 or more are not truncated, so 1000 becomes
            // "301000".
            var commandLabel = string.Format("New Value 30{0}_{1}_{2}", count.ToString().PadLeft(totalLength, paddingLeft), serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandText = string.Empty;

            // With 100 cards and `count` 40, keys 30040 to 30079 are written and `count` ends at
            // 80. More entries need another call with a larger `count`. If `count` is already at
            // or past the end, the text stays empty and an empty byte array is sent.
            while (count < IDCards.Count && limit < 40)
            {
                var iCount = count.ToString();

                if (string.IsNullOrEmpty(commandText))
                    commandText += string.Format("setparam 30{0}:{1};", iCount.PadLeft(totalLength, paddingLeft), IDCards[count]);
                else
                    commandText += string.Format("30{0}:{1};", iCount.PadLeft(totalLength, paddingLeft), IDCards[count]);

                count++;
                limit++;
            }

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            // `count` here is the index after the last entry written, not the number added in this
            // call. With a start of 40 it reads 80, not 40.
            var description = $"Adicionar dentificação de motorista - Quantidade = {count} -";
            if (driversNames != null)
                description += string.Join(",", driversNames.ToArray());
            SetCommand(commandByte, null, commandLabel, 0, CommandType.ADD_DRIVERID, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket RemoveDriverID(string IDCard, int count = 0)
        {
            Logger.CaptureMessage("RemoveDriverID command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket SetAntiTheftOn(bool isActive)
        {
            Logger.CaptureMessage("SetAntiTheftOn command not implemented for Teltonika devices");
            return GetCommand();
        }

        public override CommandPacket SetRpmRanges(int? rpmGreen, int? rpmYellow, int? rpmRed)
        {
            Logger.CaptureMessage("SetRpmRanges command not implemented for Teltonika devices");
            return GetCommand();
        }

        public override CommandPacket RemoveAllDriverIDs()
        {
            Logger.CaptureMessage("RemoveAllDriverIDs command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket SendSensorConfiguration(string numberSensor)
        {
            // The same sensor value goes to keys 1202 and 14052. A null `numberSensor` becomes an
            // empty value, because string concatenation treats null as empty.
            var commandText = "setparam 1202:" + numberSensor + ";14052:" + numberSensor;

            var commandLabel = string.Format("New value 1202_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var description = "Configuração de sensor - Número = " + numberSensor;
            SetCommand(commandByte, null, commandLabel, 1, CommandType.SEND_SENSOR, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SendGenericCommand(string command)
        {
            Logger.CaptureMessage("SendGenericCommand command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket UploadAlarmFiles(string imei, string alarmLabel, string alarmType)
        {
            Logger.CaptureMessage("UploadAlarmFiles command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket UploadHistoricalVideo(string file)
        {
            Logger.CaptureMessage("UploadHistoricalVideo command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket RequestFileList()
        {
            Logger.CaptureMessage("RequestFileList command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket SetCameraSensitivity(int productId, double value, int? type = null, double? duration = null, int? speed = null)
        {
            Logger.CaptureMessage("SetCameraSensitivity command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket RequestCameraSensitivity(int type)
        {
            Logger.CaptureMessage("RequestCameraSensitivity command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket SendVirtualIgnitionCommand(bool enabled, int volts)
        {
            // Enabled gives 4 for key 101, disabled gives 1. The packet value is 1 or 0 to match.
            var commandText = $"setparam 101:{(enabled ? 4 : 1)}";

            // Systems of 12 volts or less get 13200 for key 105. Anything above 12, such as 24,
            // gets 25000.
            if (volts <= 12)
                commandText += ";105:13200";
            else
                commandText += ";105:25000";

            var commandLabel = string.Format("New value_101_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            var commandByte = Encoding.ASCII.GetBytes(commandText);
            var value = enabled ? 1 : 0;
            var description = $"Ignição virtual = {(enabled ? "Habilitada" : "Desabilitada")}";
            SetCommand(commandByte, null, commandLabel, (uint)value, CommandType.SET_VIRTUAL_IGNITION, manufacturer, device.ID.ToString(), description: description);
            return GetCommand();
        }

        public override CommandPacket SetCanInformationOff()
        {
            Logger.CaptureMessage("SetCanInformationOff command not implemented for TELTONIKA devices");
            return GetCommand();
        }

        public override CommandPacket SetCurveFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            // Logs only. `SetWifi` below does the same, so neither prepares a new command.
            Logger.CaptureMessage("SetCurveFactor command not implemented for TELTONIKA devices");

            return GetCommand();
        }

        public override CommandPacket SetWifi(string ssid, string password, bool WPAAuthentication = true)
        {
            Logger.CaptureMessage("SetWifi command not implemented for TELTONIKA devices");

            return GetCommand();
        }
    }
}
