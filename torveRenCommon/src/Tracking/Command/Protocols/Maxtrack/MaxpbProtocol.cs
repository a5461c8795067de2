/*
 * Builds command packets for one tracker, sent over the API route. Each supported command picks a
 * topic string such as "cmd/max_pb/set_output" and builds a UTF-8 JSON body. The body holds an
 * auth block filled from DenoxSettings and the device serial, and both are staged through the base
 * class SetCommand before GetCommand(false) is returned. The product value, read from the serial
 * in the constructor, and the device's live flags decide output indexes and which stored file id a
 * send_maxpb_file request carries. Some file-selecting methods return null when no id matches.
 * Unsupported commands only log a message and return GetCommand(false).
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;
using _torveRen.Setup.Configuration.Sections;
using MongoDB.Bson;
using System;
using System.Linq;
using System.Text;

namespace _torveRen.Common.Tracking.Command.Protocols.Maxtrack
{
    /// <summary>
    /// Each instance is bound to one device. Methods read that device's flags at call time, so a
    /// flag changed on the shared Device object between two calls changes the command the second
    /// call builds.
    /// </summary>
    public class MaxpbProtocol : CommandProtocol
    {
        /// <summary>
        /// Copied once from device.SerialNumber in the constructor. Because the field is a string
        /// assigned only there, a later change to device.SerialNumber does not reach the "serial"
        /// field written into every JSON body.
        /// </summary>
        readonly string serialNumber;
        /// <summary>
        /// Fixed to MAXTRACK in the constructor and passed unchanged to every SetCommand call in
        /// this class.
        /// </summary>
        readonly EnumManufacturer manufacturer;
        /// <summary>
        /// Shared with the caller. SetIdentificationOff, SetIdentificationOn,
        /// SendMaxIOConfiguration, SetAccelerometerFactor, SetDebounceTolerance and
        /// SetCanInformationOff write an empty string into its DriverId_Product when it is null, so
        /// calling them changes the caller's object.
        /// </summary>
        readonly Domain.Device device;
        /// <summary>
        /// Assigned only in the constructor, where it is always CommandRoute.API. Every "route ==
        /// CommandRoute.API" test in this class is therefore true. Any code placed outside those
        /// tests runs regardless.
        /// </summary>
        readonly CommandRoute route;
        /// <summary>
        /// Resolved from the serial number once at construction. It chooses the accessory and
        /// output mapping for the output commands and which id table the identification and
        /// debounce methods use.
        /// </summary>
        readonly EnumProductIdMaxtrack product;
        /// <summary>
        /// Written as the "index" field of the set_output body built by SetOutput. Block and
        /// Unblock always use output 1. The buzzer commands use output 2, except when product is
        /// MXT130 without Maxio.
        /// </summary>
        const int OUTPUT_1 = 1;
        const int OUTPUT_2 = 2;
        /// <summary>
        /// Written as the "value" field of set_output. HIGH is 1 and LOW is 2. Block can also send
        /// 5, which is neither of these.
        /// </summary>
        const int HIGH = 1;
        const int LOW = 2;

        /// <summary>
        /// The base constructor receives the same serial and route that are stored here. The
        /// derived fields must be set before any command method runs, because every method reads
        /// them.
        /// </summary>
        public MaxpbProtocol(Domain.Device device)
            : base(device.SerialNumber, CommandRoute.API)
        {
            this.device = device;
            this.serialNumber = device.SerialNumber;
            this.route = CommandRoute.API;
            // The product depends only on the serial string, so two devices with the same serial
            // always resolve to the same product value here.
            this.product = MaxtrackUtilities.GetMaxtrackProduct(serialNumber);
            this.manufacturer = EnumManufacturer.MAXTRACK;
        }

        /// <summary>
        /// isProgressive is not read. The state comes only from the device's BlockerNotProgressive
        /// and IsElectronicBlocker flags.
        /// </summary>
        public override CommandPacket Block(bool isProgressive = false)
        {
            if (route == CommandRoute.API)
            {
                // The output is an accessory only when product is MXT130 and the device reports
                // Maxio. Any other product, or MXT130 without Maxio, sends isAccessory false.
                bool isAccessory = this.product == EnumProductIdMaxtrack.MXT130;

                if (!device.HasMaxio)
                    isAccessory = false;

                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_output");
                // Worked cases: when BlockerNotProgressive is true and IsElectronicBlocker is
                // true, state is LOW (2). When BlockerNotProgressive is true and
                // IsElectronicBlocker is false, state is HIGH (1). When BlockerNotProgressive is
                // false, state is 5, whatever the electronic flag says.
                int state = device.BlockerNotProgressive ? device.IsElectronicBlocker ? LOW : HIGH : 5;
                // Output 1 carries the blocker in both Block and Unblock, so the two commands
                // differ only in the value written.
                var setOutput = SetOutput(isAccessory, OUTPUT_1, state);

                // The state goes both into the JSON "value" field and, cast to uint, into
                // SetCommand's numeric argument. The cast is exact for 1, 2 and 5.
                base.SetCommand(setOutput, setCommand, null, (uint)state, CommandType.BLOCK, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Mirrors Block with the levels swapped and no progressive case. An electronic blocker
        /// unblocks with HIGH (1) after blocking with LOW (2). Any other blocker unblocks with LOW
        /// (2) after blocking with HIGH (1).
        /// </summary>
        public override CommandPacket Unblock()
        {
            if (route == CommandRoute.API)
            {
                // Same accessory rule as Block. It must stay identical, or Unblock would address a
                // different output than the one Block set.
                bool isAccessory = this.product == EnumProductIdMaxtrack.MXT130;

                if (!device.HasMaxio)
                    isAccessory = false;

                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_output");
                // Unblock ignores BlockerNotProgressive. A device blocked with state 5 is released
                // with HIGH or LOW, chosen only from IsElectronicBlocker.
                int state = device.IsElectronicBlocker ? HIGH : LOW;
                var setOutput = SetOutput(isAccessory, OUTPUT_1, state);

                base.SetCommand(setOutput, setCommand, null, (uint)state, CommandType.UNBLOCK, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Writes LOW to the buzzer output. Output and accessory are chosen exactly as in BuzzerOn,
        /// so that both commands address the same line.
        /// </summary>
        public override CommandPacket BuzzerOff()
        {
            if (route == CommandRoute.API)
            {
                int output;
                bool accessory;

                // Mapping: MXT130 with Maxio uses output 2 as an accessory, MXT130 without Maxio
                // uses output 1 as a non-accessory, and every other product uses output 2 as a
                // non-accessory. Both locals are assigned on every path, which the compiler
                // requires before they are read.
                if (this.product == EnumProductIdMaxtrack.MXT130)
                {
                    if (device.HasMaxio)
                    {
                        output = OUTPUT_2;
                        accessory = true;
                    }
                    else
                    {
                        output = OUTPUT_1;
                        accessory = false;
                    }
                }
                else
                {
                    output = OUTPUT_2;
                    accessory = false;
                }

                byte[] setOutputCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_output");
                // LOW (2) goes into the body's "value" and is also passed as SetCommand's numeric
                // argument.
                var setOutputBuzzerOffparams = SetOutput(accessory, output, LOW);

                base.SetCommand(setOutputBuzzerOffparams, setOutputCommand, null, LOW, CommandType.BUZZER_OFF, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Same output and accessory selection as BuzzerOff, with HIGH (1) instead of LOW. A change
        /// to one mapping must be copied to the other.
        /// </summary>
        public override CommandPacket BuzzerOn()
        {
            if (route == CommandRoute.API)
            {
                int output;
                bool accessory;

                if (this.product == EnumProductIdMaxtrack.MXT130)
                {
                    if (device.HasMaxio)
                    {
                        output = OUTPUT_2;
                        accessory = true;
                    }
                    else
                    {
                        output = OUTPUT_1;
                        accessory = false;
                    }
                }
                else
                {
                    output = OUTPUT_2;
                    accessory = false;
                }

                byte[] setOutputCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_output");
                var setOutputBuzzerOnParams = SetOutput(accessory, output, HIGH);

                // HIGH is passed directly as the numeric argument. The int constant 1 converts
                // implicitly to uint.
                base.SetCommand(setOutputBuzzerOnParams, setOutputCommand, null, HIGH, CommandType.BUZZER_ON, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Sends only the auth block and the serial. Unlike the output commands, it carries no
        /// value or index, and the numeric argument is 0.
        /// </summary>
        public override CommandPacket FactoryReset()
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/reset_setup_factory_default");
                // In this interpolated string, doubled braces produce literal JSON braces, and
                // single braces mark substitutions. The same auth block (applicationId,
                // applicationToken, zero ids, empty firmwareVersion) is repeated in almost every
                // method and in SetOutput, so a change to its shape must be made in each copy.
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\"}}");

                base.SetCommand(setParameters, setCommand, null, 0, CommandType.FACTORY_RESET, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Uses the set_power_state topic with a fixed "value" of 4 in the body and 0 as the
        /// numeric argument.
        /// </summary>
        public override CommandPacket Reboot()
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_power_state");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"value\": 4}}");

                base.SetCommand(setParameters, setCommand, null, 0, CommandType.REBOOT, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Generic file push. The caller supplies both the file id and the file type, which go
        /// straight into "fileId" and "fileType" with "retries" fixed at 3. The file-selecting
        /// methods below build the same body with their own fixed fileType.
        /// </summary>
        public override CommandPacket SetLibraryinDevice(int id, int fileType)
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/send_maxpb_file");
                byte[] params_ = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"fileType\":{fileType},\"fileId\":{id},\"retries\":3}}");
                // A readable summary of the id and file type, passed as the last SetCommand
                // argument.
                var action = $"Id = {id}, Tipo de arquivo = {fileType}";

                // id is cast to uint for the numeric argument. In the default unchecked context, a
                // negative id wraps, for example -1 becomes 4294967295.
                base.SetCommand(params_, setCommand, null, (uint)id, CommandType.SEND_LIBRARY, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Builds exactly the same topic, body and CommandType as RequestStatus.
        /// </summary>
        public override CommandPacket RequestIccid()
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/request_status");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\"}}");

                base.SetCommand(setParameters, setCommand, null, 0, CommandType.REQUEST_STATUS, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Sends the request_setup topic with the standard auth-and-serial body and no extra
        /// fields.
        /// </summary>
        public override CommandPacket RequestVersion()
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/request_setup");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\"}}");

                base.SetCommand(setParameters, setCommand, null, 0, CommandType.REBOOT, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Auth block plus serial only, with numeric argument 0.
        /// </summary>
        public override CommandPacket RequestPosition()
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/request_position");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\"}}");

                base.SetCommand(setParameters, setCommand, null, 0, CommandType.REQUEST_POSITION, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Same body as RequestIccid. The two methods produce identical staged commands.
        /// </summary>
        public override CommandPacket RequestStatus()
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/request_status");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\"}}");

                base.SetCommand(setParameters, setCommand, null, 0, CommandType.REQUEST_STATUS, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Auth block plus serial only, using the request_setup topic string written here.
        /// </summary>
        public override CommandPacket RequestSetup()
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("/cmd/max_pb/request_setup");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\"}}");

                base.SetCommand(setParameters, setCommand, null, 0, CommandType.REQUEST_SETUP, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// The caller gives hours, and the device body carries seconds. For example, hours = 2
        /// gives 2 × 3600 = 7200, which goes into "value" and the numeric argument, while the
        /// action text still shows 2.
        /// </summary>
        public override CommandPacket SetHourmeter(long hours)
        {
            // The product is computed in long, so the multiplication itself does not overflow for
            // realistic hours. The later (uint) cast wraps any result above 4294967295 or below 0.
            long seconds = hours * 3600;

            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_hourmeter");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"value\": {seconds}}}");
                var action = $"Horímetro = {hours} horas";

                base.SetCommand(setParameters, setCommand, null, (uint)seconds, CommandType.SET_HOURMETER, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// igOffReportInterval goes unchanged into "interval". The action text labels it as
        /// seconds. enableDeepSleep does not affect the body.
        /// </summary>
        public override CommandPacket SetIgnitionOffReportInterval(int igOffReportInterval, bool enableDeepSleep = false)
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_stopped_report_interval");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"interval\": {igOffReportInterval}}}");
                var action = $"Intervalo: {igOffReportInterval} segundos";

                // The interval doubles as the numeric argument. A negative value wraps when cast
                // to uint.
                base.SetCommand(setParameters, setCommand, null, (uint)igOffReportInterval, CommandType.IG_OFF_REPORT_INTERVAL, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Same shape as SetIgnitionOffReportInterval, but it uses the moving-report topic and the
        /// IG_ON_REPORT_INTERVAL type.
        /// </summary>
        public override CommandPacket SetIgnitionOnReportInterval(int igOnReportInterval)
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_moving_report_interval");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"interval\": {igOnReportInterval}}}");
                var action = $"Intervalo: {igOnReportInterval} segundos";

                base.SetCommand(setParameters, setCommand, null, (uint)igOnReportInterval, CommandType.IG_ON_REPORT_INTERVAL, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// A null maxSpeed returns GetCommand(false) before any SetCommand call, so nothing new is
        /// staged. Only maxSpeed reaches the body.
        /// </summary>
        public override CommandPacket SetMaxSpeed(int? maxSpeed, int? tolerance = default(int?), bool outputMaxSpeedDisable = false)
        {
            if (!maxSpeed.HasValue)
                return GetCommand(false);

            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_max_speed");
                // maxSpeed is a non-null int? here, so interpolation prints the plain number, for
                // example 80 gives "value": 80.
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"value\": {maxSpeed}}}");
                var action = $"Velocidade máxima = {maxSpeed}Km/h";

                base.SetCommand(setParameters, setCommand, null, (uint)maxSpeed.Value, CommandType.MAX_SPEED, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Same null guard and body shape as SetMaxSpeed, using the rainy-speed topic and the
        /// MAX_SPEED_RAINY type.
        /// </summary>
        public override CommandPacket SetMaxSpeedRainy(int? maxSpeed)
        {
            if (!maxSpeed.HasValue)
                return GetCommand(false);

            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_max_rainy_speed");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"value\": {maxSpeed}}}");
                var action = $"Velocidade máxima na chuva = {maxSpeed}Km/h";

                base.SetCommand(setParameters, setCommand, null, (uint)maxSpeed.Value, CommandType.MAX_SPEED_RAINY, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Unsupported here. It logs at INFO level under the ALIVE application and returns
        /// GetCommand(false) without staging anything.
        /// </summary>
        public override CommandPacket GetSensors()
        {
            Logger.CaptureMessage("GetSensors command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Sends minSpeed as "value" with the MIN_SPEED_ON_NEUTRAL type. There is no null guard,
        /// because the parameter is a plain int.
        /// </summary>
        public override CommandPacket minSpeedOnNeutral(int minSpeed)
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("set_min_speed_on_neutral");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"value\": {minSpeed}}}");
                var action = $"Velocidade mínima neutro = {minSpeed}Km/h";

                base.SetCommand(setParameters, setCommand, null, (uint)minSpeed, CommandType.MIN_SPEED_ON_NEUTRAL, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// odometer is already uint, so it goes into both the body and the numeric argument without
        /// a cast.
        /// </summary>
        public override CommandPacket SetOdometer(uint odometer)
        {
            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/set_odometer");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"value\": {odometer}}}");
                var action = $"Odômetro = {odometer}";

                base.SetCommand(setParameters, setCommand, null, odometer, CommandType.SET_ODOMETER, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// The raw text is Base64-encoded before it goes into "data". The encoded form uses only
        /// letters, digits, '+', '/' and '=', so it cannot hold a quote or backslash that would end
        /// the JSON string. The unencoded text goes into the action string.
        /// </summary>
        public override CommandPacket SendDataToRs232(string data, bool isHexadecimal = false, bool doWrapCdata = true)
        {
            if (route == CommandRoute.API)
            {
                string dataToEncode = Utilities.Convert.EncodeAsciiToBase64(data);

                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/send_open_data");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"data\":\"{dataToEncode}\",\"serial\":\"{serialNumber}\"}}");
                var action = "Enviado para RS232 - Dados = " + data;

                // The numeric argument is always 0 for this command, whatever the data length.
                base.SetCommand(setParameters, setCommand, null, (uint)0, CommandType.SEND_TO_RS232, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Chooses between erasing a file and sending a stored file of fileType 14. The choice
        /// depends on the blocker and buzzer flags, the product and MaxSpeedTolerance. It returns
        /// null when no file id applies.
        /// </summary>
        public override CommandPacket SetIdentificationOff()
        {
            int id = 0;
            // Normalises a null DriverId_Product to an empty string on the shared device. This
            // method does not read DriverId_Product afterwards, but the change stays visible to
            // later callers.
            device.DriverId_Product ??= "";

            // Blocker enabled and buzzer disabled: it stages an erase_maxpb_file request with
            // "value" 14 and returns at once, skipping the product tables and the route check.
            if (!device.BlockerCommandDisabled && device.BuzzerCommandDisabled)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/erase_maxpb_file");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"value\":14,\"retries\":3}}");

                base.SetCommand(setParameters, setCommand, null, 0, CommandType.IDENTIFICATION_OFF, manufacturer, device.ID.ToString(), null, false, null, null);

                return GetCommand(false);
            }

            // Only MXT130, MXT160, MXT162 and MXT132 have tables. Any other product keeps id 0 and
            // ends in a null return.
            if (product == EnumProductIdMaxtrack.MXT130 || product == EnumProductIdMaxtrack.MXT160 || product == EnumProductIdMaxtrack.MXT162)
            {
                // Both blocker and buzzer disabled select the first table. Every other flag
                // combination that reaches here selects the second table.
                if (device.BuzzerCommandDisabled && device.BlockerCommandDisabled)
                {
                    // Keyed by MaxSpeedTolerance, with entries only for 0, 5, 10, 15, 20 and 30.
                    // For example, a tolerance of 10 gives 247448. Any other tolerance, such as
                    // 25, maps to 0 and leads to the null return below.
                    id = device.MaxSpeedTolerance switch
                    {
                        0 => 247457,
                        5 => 247447,
                        10 => 247448,
                        15 => 247451,
                        20 => 247452,
                        30 => 247454,
                        _ => 0,
                    };
                }
                else
                {
                    // Same tolerance keys as the table above, with a different set of file ids.
                    id = device.MaxSpeedTolerance switch
                    {
                        0 => 247420,
                        5 => 247421,
                        10 => 247422,
                        15 => 247423,
                        20 => 247424,
                        30 => 247425,
                        _ => 0,
                    };
                }
            }
            else if (product == EnumProductIdMaxtrack.MXT132)
            {
                // MXT132 uses one table, whatever the blocker and buzzer flags. For example, a
                // tolerance of 10 gives 247372.
                id = device.MaxSpeedTolerance switch
                {
                    0 => 247370,
                    5 => 247371,
                    10 => 247372,
                    15 => 247373,
                    20 => 247374,
                    30 => 247375,
                    _ => 0,
                };
            }

            // Callers must handle null here. This differs from the unsupported commands, which
            // return GetCommand(false).
            if (id == 0)
            {
                return null;
            }

            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/send_maxpb_file");
                // Same send_maxpb_file body as SetLibraryinDevice, with fileType fixed at 14.
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"fileType\":14,\"fileId\":{id},\"retries\":3}}");

                // The chosen file id, cast to uint, is the numeric argument. The ids in the tables
                // are positive, so the cast does not change them.
                base.SetCommand(setParameters, setCommand, null, (uint)id, CommandType.IDENTIFICATION_OFF, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Picks a fileType 14 file id, then sends it, or returns null when none applies. Unlike
        /// SetIdentificationOff, it never erases a file.
        /// </summary>
        public override CommandPacket SetIdentificationOn()
        {
            int id = 0;
            // Normalises a null DriverId_Product so the inequality tests below compare against a
            // real string.
            device.DriverId_Product ??= "";

            // Blocker enabled and buzzer disabled always gives file 96700, before the product is
            // checked. This applies to every product, including those with no table below.
            if (!device.BlockerCommandDisabled && device.BuzzerCommandDisabled)
            {
                id = 96700;
            }
            else if (product == EnumProductIdMaxtrack.MXT130 || product == EnumProductIdMaxtrack.MXT160 || product == EnumProductIdMaxtrack.MXT162)
            {
                // Requires a non-empty DriverId_Product that is neither of the two excluded
                // values. Otherwise id stays 0 and the method returns null. MXT132 and other
                // products also get no id on this path.
                if (device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                {
                    // A null OutputAntiTheft counts as not containing "Bloqueio", so such a device
                    // takes the else table. An electronic blocker also takes the else table, even
                    // when the text matches.
                    if ((device.OutputAntiTheft?.Contains("Bloqueio") ?? false) && !device.IsElectronicBlocker)
                    {
                        // Keyed by MaxSpeedTolerance, with entries for 0, 5, 10, 15, 20 and 30.
                        // For example, 5 gives 247436. Unlisted tolerances give 0, then null.
                        id = device.MaxSpeedTolerance switch
                        {
                            0 => 247426,
                            5 => 247436,
                            10 => 247427,
                            15 => 247430,
                            20 => 247432,
                            30 => 247434,
                            _ => 0,
                        };
                    }
                    else
                    {
                        // Same keys, with the second set of ids. For example, a tolerance of 20
                        // gives 247442.
                        id = device.MaxSpeedTolerance switch
                        {
                            0 => 247438,
                            5 => 247439,
                            10 => 247440,
                            15 => 247441,
                            20 => 247442,
                            30 => 247443,
                            _ => 0,
                        };
                    }
                }
            }
            // No id was found for this product, driver product or tolerance, so nothing is staged
            // and null is returned.
            if (id == 0)
            {
                return null;
            }

            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/send_maxpb_file");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"fileType\":14,\"fileId\":{id},\"retries\":3}}");

                base.SetCommand(setParameters, setCommand, null, (uint)id, CommandType.IDENTIFICATION_ON, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Sends a fileType 33 configuration file, only for MXT130 or MXT162 devices that report
        /// Maxio. Every other case returns null.
        /// </summary>
        public override CommandPacket SendMaxIOConfiguration()
        {
            int arquivoId = 0;
            device.DriverId_Product ??= "";

            if (product == EnumProductIdMaxtrack.MXT130 || product == EnumProductIdMaxtrack.MXT162)
            {
                if (device.HasMaxio)
                {
                    // A non-empty DriverId_Product outside the two excluded values picks 38218. An
                    // empty or excluded value picks 35727.
                    if (device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                    {
                        arquivoId = 38218;
                    }
                    else
                    {
                        arquivoId = 35727;
                    }
                }
            }

            // Products other than MXT130 and MXT162, and devices without Maxio, end here with
            // null.
            if (arquivoId == 0)
            {
                return null;
            }

            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/send_maxpb_file");
                // fileType is 33 here, unlike the 14 used by the identification methods and the 4
                // used by SetAccelerometerFactor.
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"fileType\":33,\"fileId\":{arquivoId},\"retries\":3}}");

                base.SetCommand(setParameters, setCommand, null, (uint)arquivoId, CommandType.SEND_MAXIO_CONFIG, manufacturer, device.ID.ToString(), null, false, null, null);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Selects a fileType 4 file id from a large decision tree, then sends it. The tree
        /// branches on vehicle type, provider name, Maxio, the anti-theft and identification flags,
        /// the owning user and a combined fleet-and-sensitivity value. It returns null when no
        /// branch yields an id.
        /// </summary>
        public override CommandPacket SetAccelerometerFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            // Null arguments default to MEDIUM sensitivity and LIGHT fleet. These defaults feed
            // fleetValue and the action text.
            accelerometerSensibility ??= EnumSensibility.MEDIUM;
            fleetType ??= EnumFleetType.LIGHT;

            int arquivoId = 0;
            // HEAVY adds 3, and any other fleet type adds 0, to the sensitivity's ToInt value. For
            // example, a HEAVY fleet whose sensitivity converts to 2 gives 5, which picks the "5
            // =>" entry of whichever table applies. Only results 1 to 6 are mapped, so anything
            // else gives 0 and a null return.
            int fleetValue = (fleetType == EnumFleetType.HEAVY ? 3 : 0) + accelerometerSensibility.ToInt();
            device.DriverId_Product ??= "";

            // Vehicle type CARRETA ignores fleetValue, Maxio and all flags. It gets one of two
            // fixed ids by provider, or 0, leading to null, for any other provider.
            if (device.Type == EnumFipeType.CARRETA)
            {
                // ProviderName must be non-null here, because ToLower is called on it. Substring
                // tests run in order, so a name matching several substrings takes the first
                // matching branch.
                if (device.ProviderName.ToLower().Contains("eseye"))
                {
                    arquivoId = 186617;
                }
                else if (device.ProviderName.ToLower().Contains("connect"))
                {
                    arquivoId = 186618;
                }
            }
            else
            {
                // For non-CARRETA vehicles, three provider substrings are checked in turn. A
                // provider matching none of them leaves arquivoId at 0.
                if (device.ProviderName.ToLower().Contains("eseye"))
                {
                    // With Maxio, only the anti-theft test splits the tables. Identification
                    // active makes no difference on this side.
                    if (device.HasMaxio)
                    {
                        // Anti-theft counts only when DriverId_Product is non-empty and not one of
                        // the two excluded values. Otherwise the else table is used, even if
                        // IsAntiTheft is true.
                        if (device.IsAntiTheft && device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                        {
                            // Two fixed user ObjectIds get their own file tables in this
                            // provider's branches. Any other user falls to the else table.
                            // ObjectId.Parse runs on each evaluation and is compared by value.
                            if (device.ID_User == ObjectId.Parse("5e4d29d265a5f90790e3e7e4") || device.ID_User == ObjectId.Parse("5d4023c2dcefa80d0880e88a"))
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 148299,
                                    2 => 148300,
                                    3 => 148301,
                                    4 => 148303,
                                    5 => 148304,
                                    6 => 148306,
                                    _ => 0,
                                };
                            }
                            else
                            {
                                // General-user table for anti-theft with Maxio. For example,
                                // fleetValue 3 gives 96920.
                                arquivoId = fleetValue switch
                                {
                                    1 => 96928,
                                    2 => 96922,
                                    3 => 96920,
                                    4 => 97018,
                                    5 => 96936,
                                    6 => 96932,
                                    _ => 0,
                                };
                            }
                        }
                        else
                        {
                            // Maxio without qualifying anti-theft, split again by the two fixed
                            // users.
                            if (device.ID_User == ObjectId.Parse("5e4d29d265a5f90790e3e7e4") || device.ID_User == ObjectId.Parse("5d4023c2dcefa80d0880e88a"))
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 148307,
                                    2 => 148308,
                                    3 => 148310,
                                    4 => 148311,
                                    5 => 148312,
                                    6 => 148313,
                                    _ => 0,
                                };
                            }
                            else
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 97043,
                                    2 => 97039,
                                    3 => 97036,
                                    4 => 97055,
                                    5 => 97051,
                                    6 => 97047,
                                    _ => 0,
                                };
                            }
                        }
                    }
                    else
                    {
                        // Without Maxio, three cases are tried in order: qualifying anti-theft,
                        // then qualifying active identification, then neither. Each is split by
                        // the two fixed users.
                        if (device.IsAntiTheft && device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                        {
                            if (device.ID_User == ObjectId.Parse("5e4d29d265a5f90790e3e7e4") || device.ID_User == ObjectId.Parse("5d4023c2dcefa80d0880e88a"))
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 148314,
                                    2 => 148316,
                                    3 => 148317,
                                    4 => 148318,
                                    5 => 148320,
                                    6 => 148321,
                                    _ => 0,
                                };
                            }
                            else
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 96929,
                                    2 => 96923,
                                    3 => 96925,
                                    4 => 97019,
                                    5 => 96937,
                                    6 => 96933,
                                    _ => 0,
                                };
                            }
                        }
                        else if (device.IsIdentificationActive && device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                        {
                            if (device.ID_User == ObjectId.Parse("5e4d29d265a5f90790e3e7e4") || device.ID_User == ObjectId.Parse("5d4023c2dcefa80d0880e88a"))
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 148322,
                                    2 => 148323,
                                    3 => 148324,
                                    4 => 148325,
                                    5 => 148326,
                                    6 => 148327,
                                    _ => 0,
                                };
                            }
                            else
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 97044,
                                    2 => 97040,
                                    3 => 97034,
                                    4 => 97056,
                                    5 => 97052,
                                    6 => 97048,
                                    _ => 0,
                                };
                            }
                        }
                        else
                        {
                            // Neither anti-theft nor identification qualifies, so the last pair of
                            // tables applies.
                            if (device.ID_User == ObjectId.Parse("5e4d29d265a5f90790e3e7e4") || device.ID_User == ObjectId.Parse("5d4023c2dcefa80d0880e88a"))
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 148329,
                                    2 => 148329,
                                    3 => 148330,
                                    4 => 148331,
                                    5 => 148332,
                                    6 => 148333,
                                    _ => 0,
                                };
                            }
                            else
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 97025,
                                    2 => 97022,
                                    3 => 97021,
                                    4 => 97031,
                                    5 => 97029,
                                    6 => 97027,
                                    _ => 0,
                                };
                            }
                        }
                    }
                }
                else if (device.ProviderName.ToLower().Contains("connect"))
                {
                    // Same structure as the first provider branch: Maxio splits on anti-theft
                    // only, and no Maxio splits three ways. Each leaf has its own id tables for
                    // the two fixed users and for everyone else.
                    if (device.HasMaxio)
                    {
                        if (device.IsAntiTheft && device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                        {
                            if (device.ID_User == ObjectId.Parse("5e4d29d265a5f90790e3e7e4") || device.ID_User == ObjectId.Parse("5d4023c2dcefa80d0880e88a"))
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 148334,
                                    2 => 148335,
                                    3 => 148336,
                                    4 => 148337,
                                    5 => 148338,
                                    6 => 148339,
                                    _ => 0,
                                };
                            }
                            else
                            {
                                // General-user anti-theft table with Maxio for this provider. For
                                // example, fleetValue 6 gives 96930.
                                arquivoId = fleetValue switch
                                {
                                    1 => 96927,
                                    2 => 96926,
                                    3 => 96918,
                                    4 => 97016,
                                    5 => 96934,
                                    6 => 96930,
                                    _ => 0,
                                };
                            }
                        }
                        else
                        {
                            if (device.ID_User == ObjectId.Parse("5e4d29d265a5f90790e3e7e4") || device.ID_User == ObjectId.Parse("5d4023c2dcefa80d0880e88a"))
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 148340,
                                    2 => 148341,
                                    3 => 148342,
                                    4 => 148343,
                                    5 => 148344,
                                    6 => 148345,
                                    _ => 0,
                                };
                            }
                            else
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 97041,
                                    2 => 97037,
                                    3 => 97035,
                                    4 => 97053,
                                    5 => 97049,
                                    6 => 97045,
                                    _ => 0,
                                };
                            }
                        }
                    }
                    else
                    {
                        // Without Maxio, the same ordered anti-theft, identification and fallback
                        // tests as the first provider's no-Maxio branch.
                        if (device.IsAntiTheft && device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                        {
                            if (device.ID_User == ObjectId.Parse("5e4d29d265a5f90790e3e7e4") || device.ID_User == ObjectId.Parse("5d4023c2dcefa80d0880e88a"))
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 148352,
                                    2 => 148351,
                                    3 => 148350,
                                    4 => 148349,
                                    5 => 148348,
                                    6 => 148346,
                                    _ => 0,
                                };
                            }
                            else
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 96924,
                                    2 => 96921,
                                    3 => 96919,
                                    4 => 97017,
                                    5 => 96935,
                                    6 => 96931,
                                    _ => 0,
                                };
                            }
                        }
                        else if (device.IsIdentificationActive && device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                        {
                            if (device.ID_User == ObjectId.Parse("5e4d29d265a5f90790e3e7e4") || device.ID_User == ObjectId.Parse("5d4023c2dcefa80d0880e88a"))
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 148353,
                                    2 => 148354,
                                    3 => 148355,
                                    4 => 148363,
                                    5 => 148364,
                                    6 => 148365,
                                    _ => 0,
                                };
                            }
                            else
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 97042,
                                    2 => 97038,
                                    3 => 97033,
                                    4 => 97054,
                                    5 => 97050,
                                    6 => 97046,
                                    _ => 0,
                                };
                            }
                        }
                        else
                        {
                            if (device.ID_User == ObjectId.Parse("5e4d29d265a5f90790e3e7e4") || device.ID_User == ObjectId.Parse("5d4023c2dcefa80d0880e88a"))
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 148361,
                                    2 => 148360,
                                    3 => 148359,
                                    4 => 148358,
                                    5 => 148357,
                                    6 => 148356,
                                    _ => 0,
                                };
                            }
                            else
                            {
                                arquivoId = fleetValue switch
                                {
                                    1 => 97023,
                                    2 => 97024,
                                    3 => 97020,
                                    4 => 97030,
                                    5 => 97028,
                                    6 => 97026,
                                    _ => 0,
                                };
                            }
                        }
                    }
                }
                else if (device.ProviderName.ToLower().Contains("claro"))
                {
                    // With Maxio there are two tables, chosen by the qualifying anti-theft test.
                    // For example, anti-theft with fleetValue 2 gives 102185.
                    if (device.HasMaxio)
                    {
                        if (device.IsAntiTheft && device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                        {
                            arquivoId = fleetValue switch
                            {
                                1 => 102179,
                                2 => 102185,
                                3 => 102187,
                                4 => 102189,
                                5 => 102191,
                                6 => 102193,
                                _ => 0,
                            };
                        }
                        else
                        {
                            arquivoId = fleetValue switch
                            {
                                1 => 102195,
                                2 => 102197,
                                3 => 102200,
                                4 => 102201,
                                5 => 102204,
                                6 => 102209,
                                _ => 0,
                            };
                        }
                    }
                    else
                    {
                        // Without Maxio, the same ordered anti-theft, identification and fallback
                        // tests apply, each with one table.
                        if (device.IsAntiTheft && device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                        {
                            arquivoId = fleetValue switch
                            {
                                1 => 102178,
                                2 => 102186,
                                3 => 102188,
                                4 => 102190,
                                5 => 102192,
                                6 => 102194,
                                _ => 0,
                            };
                        }
                        else if (device.IsIdentificationActive && device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                        {
                            arquivoId = fleetValue switch
                            {
                                1 => 102196,
                                2 => 102198,
                                3 => 102199,
                                4 => 102202,
                                5 => 102203,
                                6 => 102210,
                                _ => 0,
                            };
                        }
                        else
                        {
                            arquivoId = fleetValue switch
                            {
                                1 => 102211,
                                2 => 102212,
                                3 => 102214,
                                4 => 102215,
                                5 => 102216,
                                6 => 102218,
                                _ => 0,
                            };
                        }
                    }
                }
            }

            // No vehicle type, provider, flag or fleetValue combination matched, so nothing is
            // staged and null is returned.
            if (arquivoId == 0)
            {
                return null;
            }

            if (route == CommandRoute.API && arquivoId != 0)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/send_maxpb_file");
                // fileType is fixed at 4 for accelerometer files.
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"fileType\":4,\"fileId\":{arquivoId},\"retries\":3}}");
                // The action text uses the defaulted enum values, so null inputs appear as the
                // MEDIUM and LIGHT descriptions.
                var action = "Sensibilidade = " + accelerometerSensibility.GetDescription() + ", Tipo de frota = " + fleetType.GetDescription();

                base.SetCommand(setParameters, setCommand, null, (uint)arquivoId, CommandType.SET_ACCELEROMETER_FACTOR, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Uses debounceSpeed as the table key for the same fileType 14 file ids that the
        /// identification methods choose from. It either erases the file, sends one, or returns
        /// null. Debouncestopped does not take part.
        /// </summary>
        public override CommandPacket SetDebounceTolerance(int? debounceSpeed, int? Debouncestopped)
        {
            // A null debounceSpeed becomes 0, so it picks each table's "0 =>" entry rather than
            // returning null.
            debounceSpeed ??= 0;
            int id = 0;
            device.DriverId_Product ??= "";

            // Blocker enabled and buzzer disabled: active identification sends file 96700.
            // Otherwise it stages an erase_maxpb_file request with "value" 14 and returns at once.
            if (!device.BlockerCommandDisabled && device.BuzzerCommandDisabled)
            {
                if (device.IsIdentificationActive)
                {
                    id = 96700;
                }
                else
                {
                    byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/erase_maxpb_file");
                    byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"value\":14,\"retries\":3}}");
                    string action = $"Tolerância de velocidade máxima = {debounceSpeed}Km/h";

                    // The erase is staged under SET_DEBOUNCE_TOLERANCE, while the file send at the
                    // end uses SET_EMBEDDED_ACTION.
                    base.SetCommand(setParameters, setCommand, null, 0, CommandType.SET_DEBOUNCE_TOLERANCE, manufacturer, device.ID.ToString(), null, false, null, action);

                    return GetCommand(false);
                }
            }
            else
            {
                // The order of tests differs from the identification methods. Qualifying active
                // identification is tested first, then both commands disabled, then the rest.
                if (product == EnumProductIdMaxtrack.MXT130 || product == EnumProductIdMaxtrack.MXT160 || product == EnumProductIdMaxtrack.MXT162)
                {
                    if (device.IsIdentificationActive && device.DriverId_Product != "Effortech_MXT" && device.DriverId_Product != "GS601" && !string.IsNullOrEmpty(device.DriverId_Product))
                    {
                        // A null OutputAntiTheft counts as not containing "Bloqueio". An
                        // electronic blocker takes the second table.
                        if ((device.OutputAntiTheft?.Contains("Bloqueio") ?? false) && !device.IsElectronicBlocker)
                        {
                            // Same ids as SetIdentificationOn's first table, but keyed by
                            // debounceSpeed. For example, 15 gives 247430. Unlisted speeds give 0,
                            // then null.
                            id = debounceSpeed switch
                            {
                                0 => 247426,
                                5 => 247436,
                                10 => 247427,
                                15 => 247430,
                                20 => 247432,
                                30 => 247434,
                                _ => 0,
                            };
                        }
                        else
                        {
                            id = debounceSpeed switch
                            {
                                0 => 247438,
                                5 => 247439,
                                10 => 247440,
                                15 => 247441,
                                20 => 247442,
                                30 => 247443,
                                _ => 0,
                            };
                        }
                    }
                    else if (device.BuzzerCommandDisabled && device.BlockerCommandDisabled)
                    {
                        // Both blocker and buzzer disabled, without qualifying identification. For
                        // example, 30 gives 247454.
                        id = debounceSpeed switch
                        {
                            0 => 247457,
                            5 => 247447,
                            10 => 247448,
                            15 => 247451,
                            20 => 247452,
                            30 => 247454,
                            _ => 0,
                        };
                    }
                    else
                    {
                        id = debounceSpeed switch
                        {
                            0 => 247420,
                            5 => 247421,
                            10 => 247422,
                            15 => 247423,
                            20 => 247424,
                            30 => 247425,
                            _ => 0,
                        };
                    }
                }
                else if (product == EnumProductIdMaxtrack.MXT132)
                {
                    // MXT132 uses one table, whatever the flags. For example, a speed of 0 gives
                    // 247370.
                    id = debounceSpeed switch
                    {
                        0 => 247370,
                        5 => 247371,
                        10 => 247372,
                        15 => 247373,
                        20 => 247374,
                        30 => 247375,
                        _ => 0,
                    };
                }
            }

            // Reached when the product has no table or debounceSpeed is not 0, 5, 10, 15, 20 or
            // 30. Callers must handle null.
            if (id == 0)
            {
                return null;
            }

            if (route == CommandRoute.API)
            {
                byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/send_maxpb_file");
                byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"serial\":\"{serialNumber}\",\"fileType\":14,\"fileId\":{id},\"retries\":3}}");
                // debounceSpeed is non-null here, so the action shows its number, for example 10
                // gives "10Km/h".
                string action = $"Tolerância de velocidade máxima = {debounceSpeed}Km/h";

                base.SetCommand(setParameters, setCommand, null, (uint)id, CommandType.SET_EMBEDDED_ACTION, manufacturer, device.ID.ToString(), null, false, null, action);
            }

            return GetCommand(false);
        }

        /// <summary>
        /// Builds the set_output body used by Block, Unblock, BuzzerOn and BuzzerOff. It writes
        /// "index" from output, "value" from state and a JSON literal true or false for
        /// isAccessory, with cycles and both timers fixed at 0. The serial comes from the field,
        /// not from a parameter.
        /// </summary>
        private byte[] SetOutput(bool accessory, int output, int state)
        {
            Encoding enc = Encoding.UTF8;
            // The accessory flag is written as a bare true or false, not as a quoted string, so
            // the body stays valid JSON with a boolean there.
            return enc.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"customerId\":0,\"firmwareVersion\":\"\",\"partnerId\":0,\"userId\":0}},\"cycles\":0,\"index\":{output},\"isAccessory\":{(accessory ? "true" : "false")},\"serial\":\"{serialNumber}\",\"timerOff\":0,\"timerOn\":0,\"value\":{state}}}");
        }

        /// <summary>
        /// Unlike the API commands, this stages a plain ASCII text command with a null topic and a
        /// generated parameter string instead. It has no route check. For example, numberSensor "3"
        /// gives "setparam 1202:3;14052:3".
        /// </summary>
        public override CommandPacket SendSensorConfiguration(string numberSensor)
        {
            var command = "setparam 1202:" + numberSensor + ";14052:" + numberSensor;
            // The string combines the serial and the current UTC millisecond (0 to 999) and is
            // then lower-cased. For example, serial "ABC" at millisecond 42 gives "new value
            // 1202_abc_42". Two calls in the same millisecond for one serial produce equal
            // strings.
            string param = string.Format("New value 1202_{0}_{1}", serialNumber, DateTimeUtil.UtcNow.Millisecond)?.ToLower();
            byte[] data = Encoding.ASCII.GetBytes(command);
            string action = "Configuração de sensor - Número = " + numberSensor;

            // The numeric argument is always 1 for this command.
            base.SetCommand(data, null, param, 1, CommandType.SEND_SENSOR, manufacturer, device.ID.ToString(), null, false, null, action);

            return GetCommand(false);
        }

        /// <summary>
        /// Stages an erase_maxpb_file request with "value" 8, whatever the device flags are and
        /// without a route check. DriverId_Product is normalised but not read.
        /// </summary>
        public override CommandPacket SetCanInformationOff()
        {
            device.DriverId_Product ??= "";

            byte[] setCommand = Encoding.UTF8.GetBytes("cmd/max_pb/erase_maxpb_file");
            // This auth block holds only applicationId, applicationToken and userId, without the
            // customer, firmware and partner fields that the other bodies include.
            byte[] setParameters = Encoding.UTF8.GetBytes($"{{ \"auth\":{{ \"applicationId\": \"{DenoxSettings.AppId}\",\"applicationToken\":\"{DenoxSettings.AppToken}\",\"userId\":0}},\"serial\":\"{serialNumber}\",\"value\":8,\"retries\":3}}");

            base.SetCommand(setParameters, setCommand, null, 0, CommandType.SET_CAN_OFF, manufacturer, device.ID.ToString(), null, false, null, null);

            return GetCommand(false);
        }
    

        /// <summary>
        /// From here on, each override is unsupported for this device. Each one logs a fixed INFO
        /// message under the ALIVE application and returns GetCommand(false), ignoring its
        /// arguments and staging nothing.
        /// </summary>
        public override CommandPacket AddDriverID(List<string> IDCards, int count = 0, bool usingDeviceID = false, List<string> driversNames = null)
        {
            Logger.CaptureMessage("AddDriverID command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only. No emergency output is driven.
        /// </summary>
        public override CommandPacket EmergencyOn()
        {
            Logger.CaptureMessage("EmergencyOn command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only, like EmergencyOn.
        /// </summary>
        public override CommandPacket EmergencyOff()
        {
            Logger.CaptureMessage("EmergencyOff command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only. The index argument is ignored.
        /// </summary>
        public override CommandPacket GetDrivers(int index)
        {
            Logger.CaptureMessage("GetDrivers command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only. None of the address, APN or login values are sent.
        /// </summary>
        public override CommandPacket Redirect(string firstIp, int firstPort, string APN, string login, string pass)
        {
            Logger.CaptureMessage("Redirect command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only, like AddDriverID.
        /// </summary>
        public override CommandPacket RemoveDriverID(string IDCard, int count = 0)
        {
            Logger.CaptureMessage("RemoveDriverID command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket RemoveAllDriverIDs()
        {
            Logger.CaptureMessage("RemoveAllDriverIDs command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket RequestIMSI()
        {
            Logger.CaptureMessage("RequestIMSI command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket RequestFileList()
        {
            Logger.CaptureMessage("RequestFileList command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket RequestCameraSensitivity(int type)
        {
            Logger.CaptureMessage("RequestCameraSensitivity command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only. The command text is not forwarded, unlike SendDataToRs232, which does send
        /// caller data.
        /// </summary>
        public override CommandPacket SendGenericCommand(string command)
        {
            Logger.CaptureMessage("SendGenericCommand command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SendVirtualIgnitionCommand(bool enabled, int volts)
        {
            Logger.CaptureMessage("SendVirtualIgnitionCommand command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only. No anti-theft configuration is sent from this class.
        /// </summary>
        public override CommandPacket SetAntiTheftMode(int iButtonEnable, int checklist, string output, int fleetType, bool isDriverApp, int assistantIbuttonEnabled = 0, int timeout = 0)
        {
            Logger.CaptureMessage("SetAntiTheftMode command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetAntiTheftOn(bool isActive)
        {
            Logger.CaptureMessage("SetAntiTheftOn command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetCameraSensitivity(int productId, double value, int? type = null, double? duration = null, int? speed = null)
        {
            Logger.CaptureMessage("SetCameraSensitivity command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetCanMask(EnumCANMask canMask, int? toleranceSpeed)
        {
            Logger.CaptureMessage("SetCanMask command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only. Accelerometer settings go through SetAccelerometerFactor instead.
        /// </summary>
        public override CommandPacket SetCurveFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
        {
            Logger.CaptureMessage("SetCurveFactor command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only. Speed limits are sent one at a time by SetMaxSpeed and SetMaxSpeedRainy.
        /// </summary>
        public override CommandPacket SetFleetPolicy(int? speedMax, int? speedMaxRain, int? debounceSpeed, int? debounceStopped)
        {
            Logger.CaptureMessage("SetFleetPolicy command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetFleetPolicyCan(int? rpmNeutralMax, int? speedNeutralMin, int? fuelLvlMin, int? adBlueMin, int? supplyLimit, int? tolerancePedalKickDown, int? toleranceToTurnOff, int? fuelLvlDrop)
        {
            Logger.CaptureMessage("SetFleetPolicyCan command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetGeoFence(int id, int radius, double latitude, double longitude, int speed)
        {
            Logger.CaptureMessage("SetGeoFence command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetMaxSpeedInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedInsideGeozone command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetMaxSpeedRainyInsideGeozone(int maxSpeed)
        {
            Logger.CaptureMessage("SetMaxSpeedRainyInsideGeozone command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only. The periods list is not read.
        /// </summary>
        public override CommandPacket SetPeriodOfMoviment(List<Period> periods, bool doBlockAutomatically = false)
        {
            Logger.CaptureMessage("SetPeriodOfMoviment command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetRpmMax(int? rpmMax)
        {
            Logger.CaptureMessage("SetRpmMax command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetRpmRanges(int? rpmGreen, int? rpmYellow, int? rpmRed)
        {
            Logger.CaptureMessage("SetRpmRanges command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetSpeedByRoad(int? unpavedRoad, int? urbanRoad, int? fastRoad)
        {
            Logger.CaptureMessage("SetSpeedByRoad command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket SetTATConfiguration(bool periodic, int movimentPeriod, int stopPeriod, int timeOfDay)
        {
            Logger.CaptureMessage("SetTATConfiguration command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only. The credentials are not sent.
        /// </summary>
        public override CommandPacket SetWifi(string ssid, string password, bool WPAAuthentication = true)
        {
            Logger.CaptureMessage("SetWifi command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket UploadAlarmFiles(string imei, string alarmLabel, string alarmType)
        {
            Logger.CaptureMessage("UploadAlarmFiles command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }

        /// <summary>
        /// Logs only.
        /// </summary>
        public override CommandPacket UploadHistoricalVideo(string file)
        {
            Logger.CaptureMessage("UploadHistoricalVideo command not implemented for MXT13x devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

            return GetCommand(false);
        }
    }
}
