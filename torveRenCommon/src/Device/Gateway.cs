/*
 * Turns a tracker position message into a corrected record and, when warranted, an alert log
 * entry. NormalizePosition corrects the message in place: it carries or clears the driver, derives
 * engine, idling and over-speed flags, and caps or replaces speed, RPM, fuel and coolant readings.
 * It can also downgrade speed or RPM events. VerifyAlerts maps the message's transmission reason
 * and readings to an event type on the message, then builds a DeviceEventLog only when that event
 * differs from the previous message's event. Both methods take the message by ref and compare it
 * with an optional previous message. VerifyAlerts reads TransmissionReason, EventDetail and Flag
 * values that NormalizePosition may rewrite, so its result depends on whether normalization ran
 * first.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Device
{
    public class Gateway
    {
        /// <summary>
        /// Checks run in sequence and each match overwrites message.Event, so the last matching
        /// rule wins. The event is never cleared first, so when no rule matches, the message keeps
        /// whatever Event it arrived with. Returns a log entry only for a new event, otherwise
        /// null.
        /// </summary>
        public static DeviceEventLog VerifyAlerts(Domain.Device device, User user, Domain.Driver driver, ref DeviceMessageNew message, DeviceMessageNew lastMessage = null, string fileName = null)
        {
            // An expired licence raises an event only on a driver login. If that login also has no
            // driver name, the later DRIVER_NOT_IDENTIFIED check replaces it.
            if (message.TransmissionReason == TransmissionReason.LOGIN_DRIVER && driver?.HasExpired == true)
            {
                message.Event = EnumEventLogType.DRIVERS_LICENSE_EXPIRED;
            }

            if (message.TransmissionReason == TransmissionReason.JAMMING_ON)
            {
                message.Event = EnumEventLogType.JAMMER;
            }

            if (message.TransmissionReason == TransmissionReason.JAMMING_OFF)
            {
                message.Event = EnumEventLogType.JAMMER_OFF;
            }

            if (message.TransmissionReason == TransmissionReason.DEVICE_POWER_OFF)
            {
                message.Event = EnumEventLogType.SHUTDOWN;
            }

            if (message.TransmissionReason == TransmissionReason.BATTERY_LOW)
            {
                message.Event = EnumEventLogType.LOW_BATTERY;
            }

            // Normal and rain speed-limit reasons both map to SPEED_EXCEED; the rain case is told
            // apart later through isRaining.
            if (message.TransmissionReason == TransmissionReason.MAX_SPEED_EXCEEDED || message.TransmissionReason == TransmissionReason.MAX_SPEED_RAIN_EXCEEDED)
            {
                message.Event = EnumEventLogType.SPEED_EXCEED;
            }

            if (message.TransmissionReason == TransmissionReason.PACKAGE_OPEN)
            {
                message.Event = EnumEventLogType.PACKAGE_OPEN;
            }

            if (message.TransmissionReason == TransmissionReason.MAX_RPM_EXCEEDED)
            {
                message.Event = EnumEventLogType.SPEED_RPM_EXCEED;
            }

            if (message.TransmissionReason == TransmissionReason.EXTERNAL_POWER_FAIL)
            {
                message.Event = EnumEventLogType.BATTERY_DISCONNECTED;
            }

            if (message.TransmissionReason == TransmissionReason.CRITICAL_ACCELERATION)
            {
                message.Event = EnumEventLogType.CRITIC_ACCELERATION_EXCEED;
            }

            if (message.TransmissionReason == TransmissionReason.CRITICAL_BRAKING)
            {
                message.Event = EnumEventLogType.CRITIC_DECELERATION_EXCEED;
            }

            if (message.TransmissionReason == TransmissionReason.CRITICAL_CURVE)
            {
                message.Event = EnumEventLogType.CRITIC_CURVE_EXCEED;
            }

            if (message.TransmissionReason == TransmissionReason.HARSH_ACCELERATION)
            {
                message.Event = EnumEventLogType.ACCELERATION_EXCEED;
            }

            if (message.TransmissionReason == TransmissionReason.HARSH_BRAKING)
            {
                message.Event = EnumEventLogType.DECELERATION_EXCEED;
            }

            if (message.TransmissionReason == TransmissionReason.SHARP_CURVE)
            {
                message.Event = EnumEventLogType.CURVE_EXCEED;
            }

            if (message.TransmissionReason == TransmissionReason.LOW_FUEL_LVL)
            {
                message.Event = EnumEventLogType.LOW_FUEL_LVL;
            }

            if (message.TransmissionReason == TransmissionReason.LOW_ADBLUE_LVL)
            {
                message.Event = EnumEventLogType.LOW_ADBLUE_LVL;
            }

            if (message.TransmissionReason == TransmissionReason.ENGINE_OFF_TOLERANCE_AFTER_STOP)
            {
                message.Event = EnumEventLogType.ENGINE_OFF_TOLERANCE_AFTER_STOP;
            }

            if (message.TransmissionReason == TransmissionReason.PANIC_ON)
            {
                message.Event = EnumEventLogType.PANIC;
            }

            if (message.TransmissionReason == TransmissionReason.KICKDOWN)
            {
                message.Event = EnumEventLogType.KICKDOWN;
            }

            // This runs after the login-expiry check, so a login without a driver name ends as
            // DRIVER_NOT_IDENTIFIED even when the driver record has expired.
            if ((message.TransmissionReason == TransmissionReason.DRIVER_NOT_IDENTIFIED || message.TransmissionReason == TransmissionReason.LOGIN_DRIVER) && message.Driver?.Name == null)
            {
                message.Event = EnumEventLogType.DRIVER_NOT_IDENTIFIED;
            }

            // This check does not depend on the transmission reason. A battery reading of 0 is
            // treated as absent, and any value from 1 to 19 replaces an event chosen above:
            // battery 15 on a HARSH_BRAKING message yields BATTERY_INTERNAL_LOW. Reasons checked
            // below still override it.
            if (message.Info.Battery != 0 && message.Info.Battery < 20)
            {
                message.Event = EnumEventLogType.BATTERY_INTERNAL_LOW;
            }

            if (message.TransmissionReason == TransmissionReason.CIGARETTE)
            {
                message.Event = EnumEventLogType.CIGARETTE;
            }

            if (message.TransmissionReason == TransmissionReason.SOMNOLENCE_LIGHT)
            {
                message.Event = EnumEventLogType.SOMNOLENCE_LIGHT;
            }

            if (message.TransmissionReason == TransmissionReason.SOMNOLENCE_DEEP)
            {
                message.Event = EnumEventLogType.SOMNOLENCE_DEEP;
            }

            if (message.TransmissionReason == TransmissionReason.NOT_LOOKING_FORWARD)
            {
                message.Event = EnumEventLogType.NOT_LOOKING_FORWARD;
            }

            if (message.TransmissionReason == TransmissionReason.FACE_DEVIATION)
            {
                message.Event = EnumEventLogType.FACE_DEVIATION;
            }

            if (message.TransmissionReason == TransmissionReason.CELLPHONE)
            {
                message.Event = EnumEventLogType.CELLPHONE;
            }

            if (message.TransmissionReason == TransmissionReason.FORWARD_COLLISION)
            {
                message.Event = EnumEventLogType.FORWARD_COLLISION;
            }

            if (message.TransmissionReason == TransmissionReason.LANE_DEPARTURE)
            {
                message.Event = EnumEventLogType.LANE_DEPARTURE;
            }

            if (message.TransmissionReason == TransmissionReason.VEHICLE_TOO_CLOSE)
            {
                message.Event = EnumEventLogType.VEHICLE_TOO_CLOSE;
            }

            if (message.TransmissionReason == TransmissionReason.PEDESTRIAN_COLLISION)
            {
                message.Event = EnumEventLogType.PEDESTRIAN_COLLISION;
            }

            if (message.TransmissionReason == TransmissionReason.FREQUENT_LANE_CHANGE)
            {
                message.Event = EnumEventLogType.FREQUENT_LANE_CHANGE;
            }

            // Ignition-on becomes an event only for a user whose notification settings allow
            // IGNITION_ON; without a user or a setting nothing is raised.
            if (user != null)
            {
                if (user.NotificationSetting?.AllowedAlerts?.Contains(EnumEventLogType.IGNITION_ON) == true && message.TransmissionReason == TransmissionReason.IGNITION_ON)
                {
                    message.Event = EnumEventLogType.IGNITION_ON;
                }
            }

            // Identification tracking needs iButton and identification both enabled and a user.
            // Ignition-on starts the timer by stamping the message with its own position time.
            if (device.iButtonEnabled == true && device.IsIdentificationActive == true && user != null)
            {
                if (message.TransmissionReason == TransmissionReason.IGNITION_ON)
                {
                    message.LastDriverIdentificationCheck = message.PositionDateTime;
                }
                else if (message.Driver == null && message.Flag?.Ignition == true)
                {
                    // Raises DRIVER_NOT_AUTHENTICATED once at least 5 minutes have passed since
                    // the check time carried by the previous message, for example a check at 08:00
                    // and a message at 08:05. In this branch the check time is not copied onto the
                    // current message.
                    if (lastMessage != null && lastMessage.LastDriverIdentificationCheck != null && message.PositionDateTime.Subtract(lastMessage.LastDriverIdentificationCheck.Value).TotalMinutes >= 5)
                    {
                        message.Event = EnumEventLogType.DRIVER_NOT_AUTHENTICATED;
                    }
                    else
                    {
                        // When under 5 minutes have passed, or there was no earlier check, the
                        // previous stamp (possibly null) is copied so the timer keeps counting
                        // from the original ignition-on.
                        message.LastDriverIdentificationCheck = lastMessage?.LastDriverIdentificationCheck;
                    }
                }
            }

            float? maximumValue = null;
            int? duration = null;

            // An event counts as new only when it is set and differs from the previous message's
            // event, so a repeated event across consecutive messages produces no second log entry.
            bool criticalEvent = message.Event != null && (lastMessage == null || !(lastMessage.Event == message.Event));
            DateTime? timestampMaximumValue = null;

            if (message.EventDetail != null)
            {
                // For the cases this condition admits, the event duration is integer-divided by
                // 1000 and truncated, so 12500 becomes 12; a null duration stays null.
                if (device.Manufacturer != EnumManufacturer.TELTONIKA.ToInt() || (message.TransmissionReason != TransmissionReason.MAX_SPEED_EXCEEDED || message.TransmissionReason == TransmissionReason.MAX_SPEED_RAIN_EXCEEDED))   //Se não for TELTONIKA ou se não for seja Evento de Velocidade Máxima ou com Chuva
                    duration = message.EventDetail.Duration != null ? (int?)((int)message.EventDetail.Duration.Value / 1000) : null;

                // Speed events from other manufacturers log the reported peak speed instead of the
                // current speed, and short events are suppressed.
                if (message.EventDetail.Type == EnumEventLogType.SPEED_EXCEED && device.Manufacturer != EnumManufacturer.TELTONIKA.ToInt())
                {
                    maximumValue = message.EventDetail.MaximumValue != null ? (float?)message.EventDetail.MaximumValue : null;

                    // A peak no higher than the current telemetry speed is dropped, so the log
                    // falls back to the current speed: a peak of 92 with a speed of 95 drops the
                    // peak. A null telemetry speed keeps the peak.
                    if (maximumValue != null && maximumValue <= message.Telemetry?.Speed)
                        maximumValue = null;

                    // Events shorter than the device's MaxSpeedTolerance, or of zero length, are
                    // discarded. With a tolerance of 10 and a duration of 6, the over-speed flag
                    // and criticalEvent are cleared, so the method returns null.
                    if (duration != null && (duration < device.MaxSpeedTolerance || duration == 0))
                    {
                        message.Flag.OverSpeed = false;
                        duration = null;
                        criticalEvent = false;
                    }
                }
            }

            if (criticalEvent)
            {
                // fileName is a comma-separated list, and each part becomes a FileInfo marked not
                // uploaded, so "a.mp4,b.jpg" gives two entries. A null fileName leaves Files null.
                var files = fileName?.Split(",").Select(name => new DeviceEventLog.FileInfo() { FileName = name, Uploaded = false }).ToList();
                // Uses the same rain test as NormalizePosition: the rain flag or a rain
                // speed-limit reason.
                var isRaining = message.Flag.Raining == true || message.TransmissionReason == TransmissionReason.MAX_SPEED_RAIN_EXCEEDED;

                // Speed prefers the event peak kept above, then the current telemetry speed, then
                // 0. In rain, DeviceMaxSpeed uses MaxSpeedSpecial only if it is positive, so
                // MaxSpeed 80 with MaxSpeedSpecial 0 reports 80.
                return new DeviceEventLog()
                {
                    Type = message.Event.Value,
                    DeviceId = device.ID,
                    DeviceName = device.NameFormatted,
                    PedalAcelerator = message.Telemetry.GasPedalPosition,
                    CreationTime = timestampMaximumValue != null ? (DateTime)timestampMaximumValue : message.PositionDateTime,
                    DeviceGpsId = message.Id,
                    DriverCode = (message.Driver?.Code).OnlyNumbersAnLetters(),
                    DriverId = message.Driver?.Id,
                    DeviceShortId = device.ShortId,
                    DriverName = message.Driver?.Name,
                    IgnitionOn = message.Flag.Ignition == true,
                    Rpm = message?.Telemetry?.Rpm != null ? (int)message?.Telemetry?.Rpm : 0,
                    Speed = maximumValue != null ? (double)maximumValue : message.Telemetry.Speed != null ? (double)message.Telemetry.Speed : 0,
                    FuelLevelOne = message.Telemetry.FuelLevelOne != null ? (int)message.Telemetry.FuelLevelOne : 0,
                    TotalTime = duration,
                    Longitude = message.Telemetry.Longitude,
                    Latitude = message.Telemetry.Latitude,
                    DoSendEmail = true,
                    IsRaining = isRaining,
                    DeviceMaxSpeed = isRaining ? (device.MaxSpeedSpecial > 0 ? device.MaxSpeedSpecial : device.MaxSpeed) : device.MaxSpeed,
                    Location = message.Location,
                    PanicName = message.PanicName,
                    Files = files
                };
            }

            // Reached when there is no new event or a speed event was suppressed above.
            return null;
        }

        /// <summary>
        /// Corrections run in a fixed order because later steps read values that earlier steps set:
        /// engine state feeds idling, ignition and fuel checks, and speed caps feed the over-speed
        /// flags. Mutates the message through the ref parameter and returns the same instance.
        /// </summary>
        public static DeviceMessageNew NormalizePosition(Domain.Device device, ref DeviceMessageNew message, DeviceMessageNew lastMessage = null)   //Tratamentos e validações de dados
        {
            if (device.iButtonEnabled == true && message.Driver == null)    //Se informa que equipamento possui iButton e não possui um condutor reconhecido
            {
                // Keeps the previous driver when it was identified less than 15 minutes earlier
                // and its ignition was on, or was off with no more than 10 seconds between
                // positions. Ignition on with a 14-minute gap keeps the driver; ignition off with
                // a 20-second gap does not.
                if (lastMessage?.Driver != null && (lastMessage?.Flag.Ignition == true || (lastMessage?.Flag.Ignition == false && message.PositionDateTime.Subtract(lastMessage.PositionDateTime).TotalSeconds <= 10)) && message.PositionDateTime.Subtract(lastMessage.PositionDateTime).TotalMinutes < 15)  //Se a última posição possuia um condutor identificado e estava com a ignição ligada ou desligada por no máximo 10 segundos e não ultrapsasse 15 minutos o condutor será mantido
                {
                    message.Driver ??= new DeviceMessageNew.DriverData();
                    // ValidDriver is set false on the carried driver. Because it is the same
                    // object the previous message holds, that message's driver changes too.
                    message.Driver = lastMessage?.Driver;
                    message.Driver.ValidDriver = false;
                }
            }

            if (device.PeriodOfMovement != null)
            {
                // A ref parameter cannot be captured by a lambda, so the message is copied to a
                // local for the FirstOrDefault predicate. The entry for the local day of week may
                // be null when none is configured.
                var temp = message;
                var dayofWeek = device.PeriodOfMovement?.FirstOrDefault(x => x.DayOfWeek == temp.LocalPositionDateTime.DayOfWeek);
                message.Flag.RunningOutsidePeriod = Utils.IsOutsidePeriod(dayofWeek, message.LocalPositionDateTime);
            }

            // Without iButton, a device with exactly one assigned driver attributes every position
            // to that driver by Id. ObjectId.Parse throws if DriverId is not a valid ObjectId
            // string.
            if (device.iButtonEnabled == false && device.Drivers != null && device.Drivers.Count == 1)
            {
                var deviceDriver = device.Drivers.First();

                message.Driver ??= new DeviceMessageNew.DriverData();
                message.Driver.Id = MongoDB.Bson.ObjectId.Parse(deviceDriver.DriverId);
            }

            if (message.Driver != null)
            {
                if (message.Driver.Code != null)
                {
                    // Codes built from zero runs are treated as no driver: "0" matches, and so
                    // does "A000000B" because it contains six zeros. The code is cleared and the
                    // driver marked not valid, while the Id is kept.
                    if (message.Driver.Code.Contains("000000") || message.Driver.Code == "0")
                    {
                        message.Driver.Code = null;
                        message.Driver.ValidDriver = false;
                    }
                }
            }

            // Positive RPM with ignition on proves the engine is running when the reported flag
            // says off. In every other case, including an already true flag, engine state is
            // recomputed from input voltage, speed and ignition, with missing values taken as 0.
            if (message.Flag.Engine == false && message.Telemetry.Rpm > 0 && message.Flag.Ignition == true)  //Se em alguns equipamentos que existem sinais de rpm para identificação do status do motor, mas default é ignição ligada
            {
                message.Flag.Engine = true;
            }
            else
            {
                message.Flag.Engine = BatteryVoltage.IsEngineRunning(message.Info.InputVoltage.GetValueOrDefault(), (double)message.Telemetry.Speed.GetValueOrDefault(), message.Flag.Ignition == true);
            }

            // Nullable comparisons are false when a value is missing, so a null Moving flag gives
            // no idling and a null RPM or speed gives no slow running. RPM 900 at speed 30 gives
            // true.
            message.Flag.Idling = message.Flag.Engine == true && message.Flag.Moving == false;
            message.Flag.SlowRunning = message.Telemetry.Rpm > 860 && message.Telemetry.Speed > 20;

            // An engine judged running with speed over 1 forces ignition on, and the later
            // ignition-off checks see this corrected value.
            if (message.Flag.Engine == true && message.Telemetry.Speed > 1 && message.Flag.Ignition == false)  //Se o sistema identifica que o veículo está andando e o sinal da ignição está desligado é aplicada a correção
            {
                message.Flag.Ignition = true;
            }

            if (message.TransmissionReason == TransmissionReason.MAX_SPEED_EXCEEDED || message.TransmissionReason == TransmissionReason.MAX_SPEED_RAIN_EXCEEDED) //Se o equipamento informa que está recebendo um evento de excesso de velocidade verifica o limite de velocidade
            {
                // The device reported a limit breach, so a lower reported speed is raised to the
                // applicable normal or rain limit: with MaxSpeed 80, a speed of 75 becomes 80. GPS
                // speed follows only if it matched telemetry, which keeps the later GPS
                // comparisons consistent.
                var maxSpeed = message.TransmissionReason == TransmissionReason.MAX_SPEED_RAIN_EXCEEDED ? device.MaxSpeedSpecial : device.MaxSpeed;
                if (maxSpeed > message.Telemetry.Speed)
                {
                    if (message.Telemetry.Speed == message.Gps.Speed)
                        message.Gps.Speed = maxSpeed;

                    message.Telemetry.Speed = maxSpeed;
                }
            }

            // A tolerance reason caps speed at MaxSpeed instead, so 95 becomes 80.
            if (message.TransmissionReason == TransmissionReason.TOLERANCE_SPEED_NORMAL)
            {
                if (message.Telemetry.Speed > device.MaxSpeed)
                {
                    if (message.Telemetry.Speed == message.Gps.Speed)
                        message.Gps.Speed = device.MaxSpeed;

                    message.Telemetry.Speed = device.MaxSpeed;
                }
            }

            bool isRaining = message.Flag.Raining == true || message.TransmissionReason == TransmissionReason.MAX_SPEED_RAIN_EXCEEDED;
            // A limit of 0 disables the check. Dry conditions test MaxSpeed and rain tests
            // MaxSpeedSpecial, so with MaxSpeed 80, MaxSpeedSpecial 60 and speed 70, over-speed is
            // set only in rain. These steps only set the flag and never clear it.
            if (device.MaxSpeed != 0 && message.Telemetry.Speed > device.MaxSpeed && isRaining == false)
                message.Flag.OverSpeed = true;

            if (device.MaxSpeedSpecial != 0 && message.Telemetry.Speed > device.MaxSpeedSpecial)
            {
                if (isRaining == true)
                    message.Flag.OverSpeed = true;
            }

            if (message.EventDetail != null && message.EventDetail.Type == EnumEventLogType.SPEED_EXCEED)
            {
                // Speed events whose peak stays within the applicable limit are downgraded to an
                // ordinary moving position and lose their detail, so VerifyAlerts sees no
                // SPEED_EXCEED. With MaxSpeed 80, a peak of 78 is dropped. A null peak never
                // passes the limit test.
                if ((isRaining == false && device.MaxSpeed >= message.EventDetail.MaximumValue) || (message.EventDetail.Duration == 0))   //Se está em movimento no limite da velocidade ou menor, ou a duração do evento é 0
                {
                    message.Flag.OverSpeed = false;
                    message.TransmissionReason = TransmissionReason.POSITION_TIME_MOVING;
                    message.EventDetail = null;
                }
                else if (isRaining == true && device.MaxSpeedSpecial >= message.EventDetail.MaximumValue)
                {
                    message.Flag.OverSpeed = false;
                    message.TransmissionReason = TransmissionReason.POSITION_TIME_MOVING;
                    message.EventDetail = null;
                }
            }

            // Coolant readings above 200 are discarded.
            if (message.Telemetry.EngineCoolantTemperature > 200)
                message.Telemetry.EngineCoolantTemperature = null;

            // A telemetry speed of exactly 255 is replaced by the GPS speed.
            if (message.Telemetry.Speed == 255)
                message.Telemetry.Speed = message.Gps.Speed;

            if (message.TransmissionReason == TransmissionReason.IGNITION_ON || message.TransmissionReason == TransmissionReason.IGNITION_OFF)  //Se o veículo estava ligado ou desligado, reseta informações que não são lidas após ter sido desligado
            {
                // Only CAN-enabled devices clear these readings on ignition transitions.
                if (device.CanEnabled == true)
                {
                    message.Telemetry.EngineTotalFuelUsed = null;
                    message.Telemetry.FuelLevelOne = null;
                    message.Telemetry.FuelLevelTwo = null;
                    message.Telemetry.EngineCoolantTemperature = null;
                    message.Telemetry.EngineLoad = null;
                    message.Telemetry.Odometer = null;
                }
            }

            // A missing speed fails the under-5 test, so fuel is then kept unless the engine is
            // off.
            if (message.Flag.Engine == false || message.Telemetry.Speed < 5) //Se o motor está desligado ou a velocidade atual for inferior a 5 será desconsiderado o valor de fuel level
            {
                message.Telemetry.FuelLevelOne = null;
                message.Telemetry.FuelLevelTwo = null;
            }

            // RPM above 8000 is dropped. An RPM-limit reason becomes NONE, so VerifyAlerts raises
            // no SPEED_RPM_EXCEED for it.
            if (message.Telemetry.Rpm > 8000)
            {
                message.Telemetry.Rpm = null;

                if (message.TransmissionReason == TransmissionReason.MAX_RPM_EXCEEDED)
                    message.TransmissionReason = TransmissionReason.NONE;
            }

            // Fuel level is kept only strictly between 0 and 120, so 0 or 130 becomes null.
            if (message.Telemetry.FuelLevelOne >= 120 || message.Telemetry.FuelLevelOne <= 0)
            {
                message.Telemetry.FuelLevelOne = null;
            }

            // Speed above 200 with ignition off is zeroed. Ignition may already have been forced
            // on above, in which case the speed stays for the GPS check below.
            if (message.Telemetry.Speed > 200)
            {
                if (message.Flag.Ignition == false)
                {
                    message.Telemetry.Speed = 0;
                    message.Flag.OverSpeed = false;
                }
            }

            if (message.Flag.Engine == false)
            {
                // With the engine judged off, a telemetry speed that disagrees with the GPS speed
                // is zeroed together with RPM; when the two agree, both are left.
                if (message.Telemetry.Speed != message.Gps.Speed)
                {
                    message.Telemetry.Speed = 0;
                    message.Telemetry.Rpm = 0;
                    message.Flag.OverSpeed = false;
                }
            }

            if (message.Gps?.Speed != null)
            {
                // Only a valid GPS fix under 200 corrects telemetry. Telemetry at least 30 above
                // it is replaced, so 110 against 75 becomes 75; a smaller gap, or telemetry below
                // GPS, is left alone.
                if (message.Gps.IsValid == true && message.Gps.Speed < 200)
                {
                    var difference = message.Telemetry.Speed - message.Gps.Speed;

                    if (message.Gps.Speed != null && difference >= 30)
                    {
                        message.Telemetry.Speed = message.Gps.Speed.Value;
                        message.Flag.OverSpeed = false;
                    }
                }
            }

            if (lastMessage != null)    //Se está parado e não possui posição válida assume a mesma da última posição recuperada
            {
                // Coordinates are copied only when ignition is off and the previous fix was valid.
                if (message.Flag.Ignition == false && message.Gps.IsValid == false && lastMessage.Gps.IsValid == true)
                {
                    message.Telemetry.Latitude = lastMessage.Telemetry.Latitude;
                    message.Telemetry.Longitude = lastMessage.Telemetry.Longitude;
                }

                // A jump from a stop to over 100 with ignition off takes the previous speed, which
                // is 0, and clears over-speed.
                if (message.Flag.Ignition == false && lastMessage != null && lastMessage.Telemetry.Speed == 0 && message.Telemetry.Speed > 100)
                {
                    message.Telemetry.Speed = lastMessage.Telemetry.Speed;
                    message.Flag.OverSpeed = false;
                }
            }

            // Returns the same instance that was passed as the ref argument.
            return message;
        }
    }
}
