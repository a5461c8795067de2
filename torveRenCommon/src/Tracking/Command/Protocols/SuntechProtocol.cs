/*
 * Builds text command packets for one family of GPS trackers and passes them to the
 * CommandProtocol base through SetCommand, then returns the base's packet through GetCommand. The
 * constructor stores the device, its serial number and its product id, and derives a model header
 * string from that product id. Every builder reads these fields when it is called, to pick the
 * payload prefix, an output number, or whether to build anything at all. Each implemented command
 * is a semicolon-separated string encoded as bytes and paired with a lowercase key made of a tag,
 * the serial and the current UTC millisecond. Unsupported commands log a message, or do nothing,
 * and return GetCommand() without calling SetCommand.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Tracking.Command.Protocols
{
    /// <summary>
    /// Each instance is bound to one device, and every command is routed over UDP through the base
    /// constructor.
    /// </summary>
    public class SuntechProtocol : CommandProtocol
    {
        /// <summary>
        /// Copied from device.SerialNumber. Every payload and every key embeds it as the second
        /// field, after the command name.
        /// </summary>
        private readonly string serialNumber;
        /// <summary>
        /// Always SUNTECH for this class. It is passed to every SetCommand call so the base packet
        /// records the manufacturer.
        /// </summary>
        private readonly EnumManufacturer manufacturer;
        /// <summary>
        /// Kept for per-call reads: BuzzerCommandDisabled, DeviceConfig, MaxSpeed and ID are looked
        /// up each time a command is built, not cached.
        /// </summary>
        private readonly _torveRen.Common.Domain.Device device;
        /// <summary>
        /// Product id that drives all model branching. It is compared against EnumProductIdSuntech
        /// values with ToInt(), and GetHeader switches on its raw number. It is public, so
        /// reassigning it changes later branches but not header.
        /// </summary>
        public int product;
        /// <summary>
        /// Payload prefix such as "ST300" or "ST419". It is computed once in the constructor, but
        /// it is public. Assigning it later changes both the prefixes and the header-based guards
        /// in Block, Reboot, EmergencyOn and the other guarded builders.
        /// </summary>
        public string header;

        /// <summary>
        /// Fallback ignition-on interval used by SetIgnitionOffReportInterval when the device has
        /// no DeviceConfig value.
        /// </summary>
        private const int DEFAULT_IG_ON_REPORT_INTERVAL = 60;
        /// <summary>
        /// Fallback ignition-off interval used by SetIgnitionOnReportInterval when the device has
        /// no DeviceConfig value.
        /// </summary>
        private const int DEFAULT_IG_OFF_REPORT_INTERVAL = 3600;

        public SuntechProtocol(_torveRen.Common.Domain.Device device)
            : base(device.SerialNumber, CommandRoute.UDP)
        {
            // The base receives device.SerialNumber too, so this field and the base always start
            // from the same serial.
            this.serialNumber = device.SerialNumber;
            this.manufacturer = EnumManufacturer.SUNTECH;
            this.device = device;
            this.product = device.ID_Product;
            // Must come after product is assigned, because GetHeader switches on this.product. Run
            // earlier, product would still be 0 and every device would get the default "ST300"
            // header.
            this.header = this.GetHeader();
        }

        private const int OUTPUT_1 = 1;
        private const int OUTPUT_2 = 2;

        /// <summary>
        /// Builds an "Enable" command on one output. The value is picked in three steps: start at
        /// 1, switch to 2 when the buzzer command is disabled, then force 1 for ST310_U, ST350 and
        /// ST390. For example, BuzzerCommandDisabled true on an ST350 still ends at output 1.
        /// </summary>
        public override CommandPacket Block(bool isProgressive = false)
        {
            int output = OUTPUT_1;

            // With the buzzer command disabled, output 2 is used here, which is the reverse of
            // BuzzerOn's choice.
            if (this.device.BuzzerCommandDisabled) output = OUTPUT_2;

            // This override runs last, so these three products always use output 1, whatever the
            // buzzer flag says.
            if (this.product == EnumProductIdSuntech.ST310_U.ToInt()
                || product == EnumProductIdSuntech.ST350.ToInt()
                || product == EnumProductIdSuntech.ST390.ToInt())
            {
                output = OUTPUT_1;
            }

            // The header is "ST419" only when GetHeader mapped product 41. For it, only a log
            // message is written and the base packet is returned unchanged.
            if (this.header == "ST419")
            {
                Logger.CaptureMessage("command not implemented for ST41x devices");
                return this.GetCommand();
            }

            // Example: header "ST300", serial "123", output 1 gives "ST300CMD;123;02;Enable1".
            // BuzzerOn produces the same text; only the CommandType differs.
            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;Enable" + output);
            // The suffix is the millisecond component of UtcNow (0–999), not a full timestamp.
            // With output 2 and serial "ABC" the key reads like "enable2_abc_417".
            string key = string.Format("enable{0}_{1}_{2}", output, this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            // The output number is also passed as the command's numeric value, so the stored
            // packet records which output was switched.
            this.SetCommand(
                payload,
                null,
                key,
                (uint)output,
                CommandType.BLOCK,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        /// <summary>
        /// Mirror of Block that sends "Disable" with the same three-step output choice and the same
        /// ST419 guard, so Block and Unblock on one device always target the same output.
        /// </summary>
        public override CommandPacket Unblock()
        {
            int output = OUTPUT_1;

            if (this.device.BuzzerCommandDisabled) output = OUTPUT_2;

            if (this.product == EnumProductIdSuntech.ST310_U.ToInt()
                || product == EnumProductIdSuntech.ST350.ToInt()
                || product == EnumProductIdSuntech.ST390.ToInt())
            {
                output = OUTPUT_1;
            }

            if (this.header == "ST419")
            {
                Logger.CaptureMessage("command not implemented for ST41x devices");
                return this.GetCommand();
            }

            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;Disable" + output);
            string key = string.Format("disable{0}_{1}_{2}", output, this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            this.SetCommand(
                payload,
                null,
                key,
                (uint)output,
                CommandType.UNBLOCK,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        /// <summary>
        /// Builds the buzzer "Enable" command with the output choice of Block reversed: start at 2,
        /// or 1 when the buzzer command is disabled. ST310_U, ST350 and ST390 are still forced to
        /// 1, so on those products BuzzerOn and Block send identical payload text.
        /// </summary>
        public override CommandPacket BuzzerOn()
        {
            int output = OUTPUT_2;

            if (this.device.BuzzerCommandDisabled) output = OUTPUT_1;

            if (this.product == EnumProductIdSuntech.ST310_U.ToInt()
                || product == EnumProductIdSuntech.ST350.ToInt()
                || product == EnumProductIdSuntech.ST390.ToInt())
            {
                output = OUTPUT_1;
            }

            if (this.header == "ST419")
            {
                Logger.CaptureMessage("command not implemented for ST41x devices");
                return this.GetCommand();
            }

            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;Enable" + output);
            string key = string.Format("enable{0}_{1}_{2}", output, this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();
            // Set only for ST340_U. It is handed to SetCommand as the extra flag after the null
            // argument, and every other product sends false.
            bool doTermialSiren = false;

            if (this.product == EnumProductIdSuntech.ST340_U.ToInt())
            {
                doTermialSiren = true;
            }

            this.SetCommand(
                payload,
                null,
                key,
                (uint)output,
                CommandType.BUZZER_ON,
                manufacturer,
                this.device.ID.ToString(),
                null,
                doTermialSiren
            );

            return this.GetCommand();
        }

        /// <summary>
        /// Counterpart of BuzzerOn. It uses the same output choice, ST419 guard and ST340_U flag,
        /// but sends "Disable" with CommandType BUZZER_OFF.
        /// </summary>
        public override CommandPacket BuzzerOff()
        {
            int output = OUTPUT_2;

            if (this.device.BuzzerCommandDisabled) output = OUTPUT_1;

            if (this.product == EnumProductIdSuntech.ST310_U.ToInt()
                || product == EnumProductIdSuntech.ST350.ToInt()
                || product == EnumProductIdSuntech.ST390.ToInt())
            {
                output = OUTPUT_1;
            }

            if (this.header == "ST419")
            {
                Logger.CaptureMessage("command not implemented for ST41x devices");
                return this.GetCommand();
            }

            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;Disable" + output);
            string key = string.Format("disable{0}_{1}_{2}", output, this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();
            bool doTermialSiren = false;

            if (this.product == EnumProductIdSuntech.ST340_U.ToInt())
            {
                doTermialSiren = true;
            }


            this.SetCommand(
                payload,
                null,
                key,
                (uint)output,
                CommandType.BUZZER_OFF,
                manufacturer,
                this.device.ID.ToString(),
                null,
                doTermialSiren
            );

            return this.GetCommand();
        }

        /// <summary>
        /// There is no model guard, so every header, ST419 included, gets a "Reset" command. The
        /// numeric value is 0.
        /// </summary>
        public override CommandPacket FactoryReset()
        {
            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;Reset");
            string key = string.Format("{0}_{1}_{2}", "reset", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            this.SetCommand(
                payload,
                null,
                key,
                0,
                CommandType.FACTORY_RESET,
                manufacturer,
                this.device.ID.ToString()
            );


            return this.GetCommand();
        }

        /// <summary>
        /// Only the "ST300" header proceeds. Products that GetHeader maps to ST390, ST410 or ST419
        /// get only a log entry and no new command.
        /// </summary>
        public override CommandPacket Reboot()
        {
            if (this.header != "ST300")
            {
                Logger.CaptureMessage("command not implemented for ST41x devices");
                return this.GetCommand();
            }


            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;Reboot");
            string key = string.Format("{0}_{1}_{2}", "reboot", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            this.SetCommand(
                payload,
                null,
                key,
                0,
                CommandType.REBOOT,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        /// <summary>
        /// This and RequestVersion and RequestIMSI share one shape: the header prefix, "CMD", the
        /// serial, "02", a fixed verb, a key from the verb's lowercase tag, and the value 0.
        /// </summary>
        public override CommandPacket RequestIccid()
        {
            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;ReqICCID");
            string key = string.Format("{0}_{1}_{2}", "ReqICCID", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            this.SetCommand(
                payload,
                null,
                key,
                0,
                CommandType.REQUEST_ICCID,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        public override CommandPacket SetLibraryinDevice(int id, int fileType)
        {
            Logger.CaptureMessage("SetDriverLibrary command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket RequestVersion()
        {

            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;ReqVer");
            string key = string.Format("{0}_{1}_{2}", "reqver", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            this.SetCommand(
                payload,
                null,
                key,
                0,
                CommandType.REQUEST_VERSION,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        public override CommandPacket RequestIMSI()
        {
            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;ReqIMSI");
            string key = string.Format("{0}_{1}_{2}", "reqimsi", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            this.SetCommand(
                payload,
                null,
                key,
                0,
                CommandType.REQUEST_IMSI,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        /// <summary>
        /// Uses the "NPT" message type instead of "CMD", with a fixed list of numeric parameters
        /// appended after the serial. The only variable parts are the header and the serial.
        /// </summary>
        public override CommandPacket RequestPosition()
        {
            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "NPT;" + this.serialNumber + ";02;30;0;0;0;0;500;300;5;10;70;5;10;70;1");
            string key = string.Format("{0}_{1}_{2}", "NPT", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            this.SetCommand(
                payload,
                null,
                key,
                0,
                CommandType.REQUEST_POSITION,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        /// <summary>
        /// Sends "PresetA" by default. For ST390 and ST419 products the payload and key are
        /// replaced with "ReqLoraNtw", so those models are queried differently under the same
        /// REQUEST_STATUS type.
        /// </summary>
        public override CommandPacket RequestStatus()
        {
            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;PresetA");
            string key = string.Format("{0}_{1}_{2}", "preseta", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            if (this.product == EnumProductIdSuntech.ST390.ToInt() || this.product == EnumProductIdSuntech.ST419.ToInt())
            {
                payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;ReqLoraNtw");
                // This key has no underscore between the tag and the serial, so after ToLower it
                // reads like "reqlorantwabc_417".
                key = string.Format("ReqLoraNtw{0}_{1}",
                    this.serialNumber,
                    DateTimeUtil.UtcNow.Millisecond).ToLower();
            }


            this.SetCommand(
                payload,
                null,
                key,
                0,
                CommandType.REQUEST_STATUS,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        /// <summary>
        /// Only the ignition-off value comes from the caller. The ignition-on value is read from
        /// the device config, falling back to 60. enableDeepSleep is not read here.
        /// </summary>
        public override CommandPacket SetIgnitionOffReportInterval(int igOffReportInterval, bool enableDeepSleep = false)
        {
            var igOnReportInterval = this.device?.DeviceConfig?.IgOnReportInterval ?? DEFAULT_IG_ON_REPORT_INTERVAL;
            // The prefix is the literal "ST300", not this.header. Example: off 3600, no config,
            // serial "123" gives "ST300RPT;123;02;3600;60;60;3;0;0;0;0;0", with the ignition-on
            // value filling two fields.
            byte[] payload = System.Text.Encoding.UTF8.GetBytes($"ST300RPT;{this.serialNumber};02;{igOffReportInterval};{igOnReportInterval};{igOnReportInterval};3;0;0;0;0;0");

            // Branches test the product id, not the header. The ST410 "TIM" variant carries only
            // the ignition-on interval, in two positions, and has no ignition-off field.
            if (this.product == EnumProductIdSuntech.ST410.ToInt())
            {
                payload = System.Text.Encoding.UTF8.GetBytes($"ST410TIM;{this.serialNumber};02;10;300;{igOnReportInterval};10;10;{igOnReportInterval};300;5;0;;;;;;;");
            }

            // Checked after the ST410 branch, so an ST419 product always ends with this RPT
            // payload.
            if (this.product == EnumProductIdSuntech.ST419.ToInt())
            {
                payload = System.Text.Encoding.UTF8.GetBytes($"ST419RPT;{this.serialNumber};02;{igOffReportInterval};{igOnReportInterval};15;15;1;10;10;10;180,5,0");
            }

            // The key starts with the interval itself, for example "3600_123_417".
            string key = string.Format("{0}_{1}_{2}", igOffReportInterval, this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            string description = $"Intervalo: {igOffReportInterval} segundos";

            // The interval is cast to uint for the numeric value. The description is
            // human-readable text stored with the packet.
            this.SetCommand(
                payload,
                null,
                key,
                (uint)igOffReportInterval,
                CommandType.IG_OFF_REPORT_INTERVAL,
                manufacturer,
                this.device.ID.ToString(),
                null,
                false,
                null,
                description
            );

            return this.GetCommand();
        }

        /// <summary>
        /// Mirror of SetIgnitionOffReportInterval. The caller gives the ignition-on value, and the
        /// ignition-off value comes from DeviceConfig or defaults to 3600.
        /// </summary>
        public override CommandPacket SetIgnitionOnReportInterval(int igOnReportInterval)
        {
            var igOffReportInterval = this.device?.DeviceConfig?.IgOffReportInterval ?? DEFAULT_IG_OFF_REPORT_INTERVAL;
            byte[] payload = System.Text.Encoding.UTF8.GetBytes($"ST300RPT;{this.serialNumber};02;{igOffReportInterval};{igOnReportInterval};{igOnReportInterval};3;0;0;0;0;0");

            if (this.product == EnumProductIdSuntech.ST410.ToInt())
            {
                payload = System.Text.Encoding.UTF8.GetBytes($"ST410TIM;{this.serialNumber};02;10;300;{igOnReportInterval};10;10;{igOnReportInterval};300;5;0;;;;;;;");
            }

            if (this.product == EnumProductIdSuntech.ST419.ToInt())
            {
                // The ST419 field list here is longer than the one SetIgnitionOffReportInterval
                // builds, so the two setters send differently shaped ST419 payloads.
                payload = System.Text.Encoding.UTF8.GetBytes($"ST419RPT;{this.serialNumber};02;{igOffReportInterval};{igOnReportInterval};15;15;5;1;10;10;10;180;0;;;;;");
            }

            // The key is built from igOffReportInterval, the config or default value, not the
            // caller's argument. With no config every key starts with "3600_".
            string key = string.Format("{0}_{1}_{2}", igOffReportInterval, this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            string description = $"Intervalo: {igOnReportInterval} segundos";

            this.SetCommand(
                payload,
                null,
                key,
                (uint)igOnReportInterval,
                CommandType.IG_ON_REPORT_INTERVAL,
                manufacturer,
                this.device.ID.ToString(),
                null,
                false,
                null,
                description
            );

            return this.GetCommand();
        }

        /// <summary>
        /// A null maxSpeed returns right away, and nothing is set. tolerance and
        /// outputMaxSpeedDisable are not read.
        /// </summary>
        public override CommandPacket SetMaxSpeed(int? maxSpeed, int? tolerance = null, bool outputMaxSpeedDisable = false)
        {
            if (!maxSpeed.HasValue) return this.GetCommand();

            // The prefix is the literal "ST300SVC" whatever the header. maxSpeed is interpolated
            // into the fifth field, so 80 gives "ST300SVC;123;02;1;80;2;0;...".
            byte[] payload = System.Text.Encoding.UTF8.GetBytes($"ST300SVC;{this.serialNumber};02;1;{maxSpeed};2;0;0;0;1;0;1;0;0;0;0");
            // The key tag is the constant "1", the same tag RequestSetup uses by default, so only
            // the millisecond suffix tells the two apart.
            string key = string.Format("{0}_{1}_{2}", "1", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            string description = $"Velocidade máxima: {maxSpeed} Km/h";

            this.SetCommand(
                payload,
                null,
                key,
                (uint)maxSpeed.Value,
                CommandType.MAX_SPEED,
                manufacturer,
                this.device.ID.ToString(),
                null,
                false,
                null,
                description
            );

            return this.GetCommand();
        }

        /// <summary>
        /// This and the stubs below that log a message send nothing. They return the base's current
        /// packet.
        /// </summary>
        public override CommandPacket SetMaxSpeedRainy(int? maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedRainy command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SetMaxSpeedInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedInsideGeozone command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket GetSensors()
        {
            Logger.CaptureMessage("GetSensors command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SetMaxSpeedRainyInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedRainyInsideGeozone command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        /// <summary>
        /// Returns without logging, as SetGeoFence, SetAntiTheftMode, SetSpeedByRoad, SetCanMask
        /// and SetRpmMax do.
        /// </summary>
        public override CommandPacket GetDrivers(int index)
        {
            return this.GetCommand();
        }

        /// <summary>
        /// This stub logs the SetMaxSpeedRainy text, so its log entries cannot be told apart from
        /// SetMaxSpeedRainy's.
        /// </summary>
        public override CommandPacket minSpeedOnNeutral(int minSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedRainy command not implemented for SUNTECH devices");

            return this.GetCommand();
        }


        /// <summary>
        /// By default this resends the SetMaxSpeed SVC payload using the device's stored MaxSpeed.
        /// ST390 and ST419 products instead get a "ReqDevEui" query under the same REQUEST_SETUP
        /// type.
        /// </summary>
        public override CommandPacket RequestSetup()
        {
            byte[] payload = System.Text.Encoding.UTF8.GetBytes($"ST300SVC;{serialNumber};02;1;{device.MaxSpeed};2;0;0;0;1;0;1;0;0;0;0");
            string key = string.Format("{0}_{1}_{2}", "1", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            if (this.product == EnumProductIdSuntech.ST390.ToInt() || this.product == EnumProductIdSuntech.ST419.ToInt())
            {
                payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;ReqDevEui");
                key = string.Format("ReqDevEui_{0}_{1}", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();
            }

            this.SetCommand(
                payload,
                null,
                key,
                0,
                CommandType.REQUEST_SETUP,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        /// <summary>
        /// Builds a network ("NTW") payload whose text carries the APN, login, password, IP and
        /// port. The port is also stored as the numeric value.
        /// </summary>
        public override CommandPacket Redirect(string firstIp, int firstPort, string APN, string login, string pass)
        {
            byte[] payload = System.Text.Encoding.UTF8.GetBytes($"{this.header}NTW;{this.serialNumber};02;1;{APN};{login};{pass},{firstIp},{firstPort};;;;");
            string key = string.Format("{0}_{1}_{2}", "U", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            // The description repeats every argument, the password included, as stored text.
            string description = $"Primeiro IP: {firstIp}, Primeira porta: {firstPort}, APN: {APN}, Login: {login}, Senha: {pass}";

            this.SetCommand(
                payload,
                null,
                key,
                (uint)firstPort,
                CommandType.REDIRECT,
                manufacturer,
                this.device.ID.ToString(),
                null,
                false,
                null,
                description
            );


            return this.GetCommand();
        }

        /// <summary>
        /// The odometer value is already a uint, so it goes into SetCommand without a cast.
        /// Example: 15000 gives "...;02;SetOdometer=15000" and key "setodometer=15000_123_417".
        /// </summary>
        public override CommandPacket SetOdometer(uint odometer)
        {

            byte[] payload = System.Text.Encoding.UTF8.GetBytes($"{this.header}CMD;{this.serialNumber};02;SetOdometer={odometer}");
            string key = string.Format("setodometer={0}_{1}_{2}", odometer, this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            string description = $"Odômetro: {odometer}";

            this.SetCommand(
                payload,
                null,
                key,
                odometer,
                CommandType.SET_ODOMETER,
                manufacturer,
                this.device.ID.ToString(),
                null,
                false,
                null,
                description
            );

            return this.GetCommand();
        }

        public override CommandPacket SetAntiTheftOn(bool isActive)
        {
            Logger.CaptureMessage("SetAntiTheftOn command not implemented for ST devices");

            return this.GetCommand();
        }

        public override CommandPacket SetRpmRanges(int? rpmGreen, int? rpmYellow, int? rpmRed)
        {
            Logger.CaptureMessage("SetRpmRanges command not implemented for ST devices");

            return this.GetCommand();
        }

        public override CommandPacket SetDebounceTolerance(int? DebounceSpeed, int? DebounceStopped)
        {
            Logger.CaptureMessage("SendSpeedExceedDebounce command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        /// <summary>
        /// The prefix is the literal "ST300CMD". minutes is a long cast to uint for the numeric
        /// value, which keeps only the low 32 bits in an unchecked context.
        /// </summary>
        public override CommandPacket SetHourmeter(long minutes)
        {
            byte[] payload = System.Text.Encoding.UTF8.GetBytes($"ST300CMD;{this.serialNumber};02;SetHMeter={minutes}");
            // After ToLower the key reads like "sethmeter=120_123_417".
            string key = string.Format("SetHmeter={0}_{1}_{2}", minutes, this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            string description = $"Horímetro: {minutes} minutos";

            this.SetCommand(
                payload,
                null,
                key,
                (uint)minutes,
                CommandType.SET_ODOMETER,
                manufacturer,
                this.device.ID.ToString(),
                null,
                false,
                null,
                description
            );

            return this.GetCommand();
        }

        public override CommandPacket SendMaxIOConfiguration()
        {
            Logger.CaptureMessage("SendMaxIOConfiguration command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        /// <summary>
        /// Only the "ST300" header proceeds. The payload frames data with its length and a one-byte
        /// checksum in hex.
        /// </summary>
        public override CommandPacket SendDataToRs232(String data, bool isHexadecimal = false, bool doWrapCdata = true)
        {
            if (this.header != "ST300")
            {
                Logger.CaptureMessage("command not implemented for ST41x devices");
                return this.GetCommand();
            }


            // The checksum is computed over Utils.ToBytes(data), and the data itself goes into the
            // payload as text. Null data fails at the latest at data.Length, before SetCommand is
            // reached.
            byte cks = Utils.Checksum(Utils.ToBytes(data));
            // The length field is data.Length, a count of characters, placed before the data and
            // its hex checksum. For "AB" the fields read "...;02;2;AB;<hex>".
            byte[] payload = System.Text.Encoding.UTF8.GetBytes($"ST300DEX;{this.serialNumber};02;{data.Length};{data};{Utils.ByteToHex(cks)}");
            // The key starts with the data length, so two sends of equal length differ only in the
            // millisecond suffix.
            string key = string.Format("{0}_{1}_{2}", data.Length, this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            string description = "Envio de dados para RS232: " + data;

            this.SetCommand(
                payload,
                null,
                key,
                0,
                CommandType.SEND_TO_RS232,
                manufacturer,
                this.device.ID.ToString(),
                null,
                false,
                null,
                description
            );

            return this.GetCommand();
        }

        public override CommandPacket SetIdentificationOn()
        {
            Logger.CaptureMessage("SetIdentificationOn command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SetIdentificationOff()
        {
            Logger.CaptureMessage("SetIdentificationOff command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SetAccelerometerFactor(EnumSensibility? AccelerometerSensibility, EnumFleetType? fleetType)
        {
            Logger.CaptureMessage("SendAccelerometerFactorProfile command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        /// <summary>
        /// This guard is the reverse of Reboot's: every header except "ST300" proceeds. Products
        /// that GetHeader leaves at the default get no StartEmg command.
        /// </summary>
        public override CommandPacket EmergencyOn()
        {
            if (this.header == "ST300")
            {
                Logger.CaptureMessage("command not implemented for ST41x devices");
                return this.GetCommand();
            }

            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;StartEmg");
            string key = string.Format("{0}_{1}_{2}", "StartEmg", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            // The numeric value 1 marks the start, and EmergencyOff stores 0.
            this.SetCommand(
                payload,
                null,
                key,
                1,
                CommandType.EMERGENCY_ON,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        /// <summary>
        /// Same guard as EmergencyOn, so both emergency commands are available on exactly the same
        /// headers.
        /// </summary>
        public override CommandPacket EmergencyOff()
        {
            if (this.header == "ST300")
            {
                Logger.CaptureMessage("command not implemented for ST41x devices");
                return this.GetCommand();
            }

            byte[] payload = System.Text.Encoding.UTF8.GetBytes(this.header + "CMD;" + this.serialNumber + ";02;StopEmg");
            string key = string.Format("{0}_{1}_{2}", "StopEmg", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            this.SetCommand(
                payload,
                null,
                key,
                0,
                CommandType.EMERGENCY_OFF,
                manufacturer,
                this.device.ID.ToString()
            );

            return this.GetCommand();
        }

        public override CommandPacket SetGeoFence(int id, int radius, double latitude, double longitude, int speed)
        {
            return this.GetCommand();
        }

        public override CommandPacket SetAntiTheftMode(
            int iButtonEnable,
            int checklist,
            string output,
            int fleetType,
            bool isDriverApp,
            int assistantIbuttonEnabled = 0,
            int timeout = 0
        )
        {
            return this.GetCommand();
        }

        public override CommandPacket SetFleetPolicyCan(
            int? rpmNeutralMax,
            int? speedNeutralMin,
            int? fuelLvlMin,
            int? adBlueMin,
            int? supplyLimit,
            int? tolerancePedalKickDown,
            int? toleranceToTurnOff,
            int? fuelLvlDrop
        )
        {
            Logger.CaptureMessage("SetFleetPolicy command not implemented for suntech devices");

            return this.GetCommand();
        }

        public override CommandPacket AddDriverID(List<string> IDCards, int count = 0, bool usingDeviceID = false, List<string> driversNames = null)
        {
            Logger.CaptureMessage("AddDriverID command not implemented for SUNTECH devices");
            return this.GetCommand();
        }

        public override CommandPacket SetPeriodOfMoviment(List<Period> periods, bool doBlockAutomatically = false)
        {
            Logger.CaptureMessage("SetPeriodOfMoviment command not implemented for SUNTECH devices");
            return this.GetCommand();
        }

        public override CommandPacket RemoveDriverID(string IDCard, int count = 0)
        {
            Logger.CaptureMessage("RemoveDriverID command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SetFleetPolicy(
            int? speedMax,
            int? speedMaxRain,
            int? debounceSpeed,
            int? debounceStopped
        )
        {
            Logger.CaptureMessage("SetFleetPolicy command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SetSpeedByRoad(int? speed1, int? speed2, int? speed3)
        {

            return this.GetCommand();
        }

        public override CommandPacket RemoveAllDriverIDs()
        {
            Logger.CaptureMessage("RemoveAllDriverIDs command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SetCanMask(
            EnumCANMask canMask,
            int? toleranceSpeed
        )
        {
            return this.GetCommand();
        }

        public override CommandPacket SetRpmMax(int? rpmMax)
        {
            return this.GetCommand();
        }

        /// <summary>
        /// Maps the raw product id to a payload prefix, and any id not listed keeps "ST300". For
        /// example, 431 gives "ST410" and 7 gives "ST300". The constructor calls it once, and the
        /// result is read from the header field afterwards.
        /// </summary>
        public string GetHeader()
        {
            var header = "ST300";
            switch (this.product)
            {
                case 18:
                    header = "ST390";
                    break;

                case 431:
                    header = "ST410";
                    break;

                case 41:
                    header = "ST419";
                    break;
            }

            return header;
        }

        /// <summary>
        /// Builds a "setparam" string with no header, serial or "02" field, encoded as ASCII rather
        /// than UTF-8. numberSensor is written into both parameters: "5" gives "setparam
        /// 1202:5;14052:5".
        /// </summary>
        public override CommandPacket SendSensorConfiguration(string numberSensor)
        {
            var payload = "setparam 1202:" + numberSensor + ";14052:" + numberSensor;
            // The tag contains spaces, so the lowercased key reads like "new value 1202_123_417".
            string key = string.Format("New value 1202_{0}_{1}", this.serialNumber, DateTimeUtil.UtcNow.Millisecond).ToLower();

            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(payload);

            string description = "Comando de configuração de sensor - Número = " + numberSensor;

            this.SetCommand(
                bytes,
                null,
                key,
                1,
                CommandType.SEND_SENSOR,
                manufacturer,
                this.device.ID.ToString(),
                null,
                false,
                null,
                description
            );

            return this.GetCommand();
        }

        public override CommandPacket SendGenericCommand(string command)
        {
            Logger.CaptureMessage("SendGenericCommand command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket UploadAlarmFiles(string imei, string alarmLabel, string alarmType)
        {
            Logger.CaptureMessage("UploadAlarmFiles command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket UploadHistoricalVideo(string file)
        {
            Logger.CaptureMessage("UploadHistoricalVideo command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket RequestFileList()
        {
            Logger.CaptureMessage("RequestFileList command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SetCameraSensitivity(int productId, double value, int? type = null, double? duration = null, int? speed = null)
        {
            Logger.CaptureMessage("SetCameraSensitivity command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket RequestCameraSensitivity(int type)
        {
            Logger.CaptureMessage("RequestCameraSensitivity command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SendVirtualIgnitionCommand(bool enabled, int volts)
        {
            Logger.CaptureMessage("SendVirtualIgnitionCommand command not implemented for Suntech devices");

            return this.GetCommand();
        }

        /// <summary>
        /// Calls GetCommand without the this. prefix, which is the same base call the other stubs
        /// make.
        /// </summary>
        public override CommandPacket SetCanInformationOff()
        {
            Logger.CaptureMessage("SetCanInformationOff command not implemented for SUNTECH devices");

            return GetCommand();
        }

        public override CommandPacket SetCurveFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            Logger.CaptureMessage("SetCurveFactor command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SetTATConfiguration(bool periodic, int movimentPeriod, int stopPeriod, int timeOfDay)
        {
            Logger.CaptureMessage("SetTATConfiguration command not implemented for SUNTECH devices");

            return this.GetCommand();
        }

        public override CommandPacket SetWifi(string ssid, string password, bool WPAAuthentication = true)
        {
            Logger.CaptureMessage("SetWifi command not implemented for SUNTECH devices");

            return this.GetCommand();
        }
    }
}
