/*
 * Converts one decoded tracker message into a stored position record for a given device.
 * TranslateToGps is the single public entry point: it copies scalar fields directly and hands each
 * nested block to a private builder. The builders are GetDeviceComm, GetDeviceLinearInput,
 * GetDeviceEvent, GetDeviceInput and GetDeviceOutput, and GetDeviceComm in turn calls
 * GetJourneyEvent. Every method is static, keeps no state and builds fresh objects from the same
 * message and device on each call. The nested Tracking* classes are plain property holders that
 * none of the methods here construct or read.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using MongoDB.Bson;

namespace _torveRen.Common.Device;

/// <summary>
/// Holds the extension method that turns a DeviceMessageNew into a DeviceGps, plus its private
/// helpers and some nested data classes.
/// </summary>
public static class DeviceGpsTranslator
{
    /// <summary>
    /// Maps one decoded tracker message onto a stored position for the given device. Gps,
    /// Telemetry, Network, Flag and Info are read without null checks and must be present. Driver
    /// is read with ?. only, so it may be null. The manufacturer
    /// id is always MAXPB, whatever the device.
    /// </summary>
    public static DeviceGps TranslateToGps(this DeviceMessageNew message, Domain.Device device)
    {
        // Speed falls back from telemetry to GPS to 0, but IsMoving looks only at telemetry speed,
        // so a message with no telemetry speed and Gps.Speed 40 gets Speed 40 and IsMoving false.
        // Odometer values are divided by 1000 and rounded to two places, so 123456 becomes 123.46.
        // Hourmeter is multiplied by 60 and then truncated by the int cast, so 2.51 becomes 150.
        // Lamp is 1 only when Headlights is true, and null gives 0, whereas Rain keeps null as
        // null. With no driver, DriverId is ObjectId.Empty and TrueDriver is false. EventDetail
        // Duration and MaximumValue are both read as milliseconds.
        var gps = new DeviceGps
        {
            ID = message.Id,
            IsReconstruction = message.TransmissionReason == TransmissionReason.ROUTE_RECONSTRUCTION,
            CreationTime = message.PositionDateTime,
            ID_Device = device.ID,
            Latitude = message.Gps.Latitude,
            Longitude = message.Gps.Longitude,
            Altitude = message.Gps.Altitude,
            Speed = message.Telemetry.Speed ?? message.Gps.Speed ?? 0,
            NorthAngle = message.Gps.Heading.ToString(),
            ID_Manufacturer = EnumManufacturer.MAXPB.ToInt(),
            IsMoving = (message.Telemetry.Speed ?? 0) > 0,
            Hdop = message.Gps.Hdop,
            DoNeedCheckEvent = false,
            TrueDriver = message.Driver?.ValidDriver ?? false,
            Location = new LocationNew { Submitted = true },
            MemoryIndex = message.SequenceNumber,
            CellMcc = message.Network.Gsm?.CellMcc,
            CellMnc = message.Network.Gsm?.CellMnc,
            CellId = message.Network.Gsm?.CellId,
            Ibutton = message.Driver?.Code,
            DeviceComm = GetDeviceComm(message, device),
            DeviceLinearInput = GetDeviceLinearInput(message, device),
            DeviceEvent = GetDeviceEvent(message, device),
            SatNum = message.Gps.Satellites,
            DeviceInput = GetDeviceInput(message, device),
            EngineRunning = message.Flag.Engine,
            SlowRunning = message.Flag.SlowRunning,
            Idling = message.Flag.Idling,
            DeviceOutput = GetDeviceOutput(message, device),
            DriverName = message.Driver?.Name,
            DeviceEventDetail = message.EventDetail == null ? null : new()
            {
                Type = message.EventDetail.Type.ToInt(),
                Duration = message.EventDetail.Duration == null ? null : TimeSpan.FromMilliseconds((double)message.EventDetail.Duration),
                TimeToMax = message.EventDetail.MaximumValue == null ? null : TimeSpan.FromMilliseconds(message.EventDetail.MaximumValue.Value)
            },
            DriverId = message.Driver?.Id ?? ObjectId.Empty,
            IsLoraMessage = message.Network.Lora != null,
            DeviceCanBus = new DeviceCanBus()
            {
                Speed = message.Telemetry.Speed,
                Rpm = message.Telemetry.Rpm,
                Odometer = message.Telemetry.Odometer == null ? null : Math.Round((double)message.Telemetry.Odometer / 1000, 2),
                FuelLevel = message.Telemetry.FuelLevelOne,
                FuelLevel2 = message.Telemetry.FuelLevelTwo,
                FuelConsumption = message.Telemetry.EngineTotalFuelUsed,
                InstantFuel = message.Telemetry.EngineFuelRate == null ? null : (double?)message.Telemetry.EngineFuelRate,
                AirAdmissionTemperature = message.Telemetry.IntakeAirTemperature == null ? null : (int?)message.Telemetry.IntakeAirTemperature,
                OilTemperature = message.Telemetry.EngineOilTemperature,
                Torque = message.Telemetry.EngineLoad,
                EngineTemperature = message.Telemetry.EngineCoolantTemperature,
                AceleratorPedalPositionAverage = message.Telemetry.GasPedalPosition,
                AmbientTemperature = message.Telemetry.AmbientAirTemperature,
                EngineOn = message.Flag.Engine,
                Moving = message.Flag.Moving,
                Brake = message.Flag.BrakePedal,
                MotorBrake = message.Flag.EngineBrake,
                ParkingBreak = message.Flag.ParkingBrake,
                WindShieldWipers = message.Flag.Raining,
                DoorClosed = message.Flag.DoorClosed,
                DoorLocked = message.Flag.DoorLocked,
                SeatBealt = message.Flag.Seatbelt,
                Headlights = message.Flag.Headlights,
                AccelerationExceed = message.TransmissionReason == TransmissionReason.HARSH_ACCELERATION,
                DecelerationExceed = message.TransmissionReason == TransmissionReason.HARSH_BRAKING,
                CurveExceed = message.TransmissionReason == TransmissionReason.SHARP_CURVE,
                AdBlueLvl = message.Telemetry.AdBlueLevel,
                OilPressure = message.Telemetry.EngineOilPressure == null ? null : (int?)message.Telemetry.EngineOilPressure,
                Lamp = message.Flag.Headlights == true ? 1 : 0,
                YawCompassBearing = message.Telemetry.YawCompassBearing,
                Pitch = message.Telemetry.Pitch,
                Hourmeter = message.Telemetry.EngineHourmeter == null ? null : (int?)(message.Telemetry.EngineHourmeter * 60),
                Rain = message.Flag.Raining == null ? null : (message.Flag.Raining == true ? 1 : 0),
                AirConditioner = message.Flag.AirConditioner
            }
        };

        // The CAN bus block has already been built, but it is dropped for ignition-on and
        // ignition-off messages, so those records carry no CAN data at all.
        if (message.TransmissionReason == TransmissionReason.IGNITION_ON || message.TransmissionReason == TransmissionReason.IGNITION_OFF)
            gps.DeviceCanBus = null;

        return gps;
    }

    /// <summary>
    /// Builds the communication block, whose JourneyType comes from GetJourneyEvent.
    /// IsBatteryDisconnected counts a voltage of exactly 0 as disconnected, and IsIdling is always
    /// false whatever the Flag.Idling value is.
    /// </summary>
    private static DeviceComm GetDeviceComm(DeviceMessageNew deviceMessage, Domain.Device device)
    {
        var comm = new DeviceComm()
        {
            TransmissionReason = (short)deviceMessage.TransmissionReason,
            IButton = deviceMessage.Driver?.Code,
            IsBatteryDisconnected = deviceMessage.Info.InputVoltage <= 0,
            IsIdling = false,
            JourneyType = GetJourneyEvent(deviceMessage, device)
        };

        return comm;
    }

    /// <summary>
    /// Turns the journey-related start/end transmission reasons into driver journey types, one for
    /// one. Any other reason yields null, which leaves JourneyType unset on the comm block.
    /// </summary>
    private static EnumDriverJourneyType? GetJourneyEvent(DeviceMessageNew deviceMessage, Domain.Device device)
    {
        switch (deviceMessage.TransmissionReason)
        {
            case TransmissionReason.JOURNEY_START:
                return EnumDriverJourneyType.START_TRIP;
            case TransmissionReason.JOURNEY_END:
                return EnumDriverJourneyType.END_TRIP;
            case TransmissionReason.MEAL_START:
                return EnumDriverJourneyType.START_MEAL;
            case TransmissionReason.MEAL_END:
                return EnumDriverJourneyType.END_MEAL;
            case TransmissionReason.WAIT_START:
                return EnumDriverJourneyType.START_WAIT;
            case TransmissionReason.WAIT_END:
                return EnumDriverJourneyType.END_WAIT;
            case TransmissionReason.MANEUVER_START:
                // The device reports a maneuver, and it is stored under the SHUNT journey type.
                return EnumDriverJourneyType.START_SHUNT;
            case TransmissionReason.MANEUVER_END:
                return EnumDriverJourneyType.END_SHUNT;
            case TransmissionReason.REST_START:
                return EnumDriverJourneyType.START_REST;
            case TransmissionReason.REST_END:
                return EnumDriverJourneyType.END_REST;
            // Every non-journey reason ends up here, including ignition, speed and jamming events.
            default:
                return null;
        }
    }

    /// <summary>
    /// Temperature1 and Temperature2 are filled only when the device reports at least one or two
    /// sensors and the message carries a sensor list. A reading stays null when the list has too
    /// few entries. Temperature3 and Temperature4 are always null.
    /// Voltage and sensor temperatures pass through a string round-trip under the current culture
    /// before parsing.
    /// </summary>
    private static DeviceLinearInput GetDeviceLinearInput(DeviceMessageNew deviceMessage, Domain.Device device)
    {
        // The sensor count configured on the device, not what the message carries, decides whether
        // Temperature1 and Temperature2 are read at all.
        int qntTemperatureSensor = device.NumberOfTemperatureSensors;
        // This odometer comes from Gps.Odometer, while the CAN bus odometer comes from
        // Telemetry.Odometer; both are scaled from the raw value by 1/1000. Speed is truncated and
        // null becomes 0, so 59.9 gives 59. Temperature also falls back to 0 when null.
        // DoHaveTemperature depends only on the message's sensor list, so it can be true while
        // Temperature1 stays null when the device is configured with zero sensors.
        DeviceLinearInput linearInput = new()
        {
            Odometer = deviceMessage.Gps.Odometer == null ? null : Math.Round((double)deviceMessage.Gps.Odometer / 1000, 2),
            ChargingBattery = false,
            Speed = (int)deviceMessage.Gps.Speed.GetValueOrDefault(),
            Rpm = deviceMessage.Telemetry.Rpm,
            PowerSupply = double.Parse(deviceMessage.Info.InputVoltage.ToString()),
            Temperature = (long)deviceMessage.Info.Temperature.GetValueOrDefault(),
            Temperature1 = qntTemperatureSensor > 0 && deviceMessage.Sensors != null && deviceMessage.Sensors.Count > 0 ? double.Parse(deviceMessage.Sensors[0].Temperature.ToString()) : null,
            Temperature2 = qntTemperatureSensor > 1 && deviceMessage.Sensors != null && deviceMessage.Sensors.Count > 1 ? double.Parse(deviceMessage.Sensors[1].Temperature.ToString()) : null,
            Temperature3 = null,
            Temperature4 = null,
            DoHaveTemperature = deviceMessage.Sensors != null && deviceMessage.Sensors.Count > 0,
            BackBattery = deviceMessage.Info.Battery == null ? null : (int)deviceMessage.Info.Battery

        };

        return linearInput;
    }

    private static DeviceEvent GetDeviceEvent(DeviceMessageNew deviceMessage, Domain.Device device)
    {
        // The single Online flag is credited to LoRa when a LoRa block is present and to GPRS
        // otherwise, so at most one of gprs and lora is true. For example, Lora present with
        // Online true gives gprs false and lora true.
        var gprs = deviceMessage.Network.Lora != null ? false : deviceMessage.Network.Online;
        var lora = deviceMessage.Network.Lora != null ? deviceMessage.Network.Online : false;

        // Each boolean is true only when TransmissionReason matches the listed values, so one
        // message raises at most one reason-driven flag group. Harsh and critical variants share
        // the same flag. A MAX_RPM_EXCEEDED at telemetry speed 0 sets both RpmStoppedExceed and
        // RpmMovingExceed, and a null speed leaves RpmStoppedExceed false. Movement is ON only
        // when ignition is explicitly false and moving is explicitly true, so nulls count as OFF.
        // Jammer is an ON/OFF integer, while JammerOff is a separate boolean set only by
        // JAMMING_OFF. Network and Gps are null-checked here, but Flag and Telemetry are
        // dereferenced directly.
        var evento = new DeviceEvent()
        {
            Jammer = deviceMessage.TransmissionReason == TransmissionReason.JAMMING_ON ? EnumEventType.ON.ToInt() : EnumEventType.OFF.ToInt(),
            JammerOff = deviceMessage.TransmissionReason == TransmissionReason.JAMMING_OFF,
            IsGsmCellPresent = deviceMessage.Network?.Gsm?.CellId == null ? false : true,
            IsGprsConnectionValid = gprs,
            IsLoRaConnectionValid = lora,
            IsGpsSignalValid = deviceMessage.Gps?.IsValid ?? false,
            Movement = (deviceMessage.Flag.Ignition == false && deviceMessage.Flag.Moving == true) ? EnumEventType.ON.ToInt() : EnumEventType.OFF.ToInt(),
            SpeedExceed = deviceMessage.TransmissionReason == TransmissionReason.MAX_SPEED_EXCEEDED || deviceMessage.TransmissionReason == TransmissionReason.MAX_SPEED_RAIN_EXCEEDED,
            NormalSpeedReturn = false,
            RpmStoppedExceed = deviceMessage.TransmissionReason == TransmissionReason.MAX_RPM_EXCEEDED && deviceMessage.Telemetry.Speed == 0,
            RpmMovingExceed = deviceMessage.TransmissionReason == TransmissionReason.MAX_RPM_EXCEEDED,
            SpeedRpmExceed = deviceMessage.TransmissionReason == TransmissionReason.SPEED_ON_NEUTRAL_EXCESS,
            AccelerationExceed = deviceMessage.TransmissionReason == TransmissionReason.HARSH_ACCELERATION || deviceMessage.TransmissionReason == TransmissionReason.CRITICAL_ACCELERATION,
            DecelerationExceed = deviceMessage.TransmissionReason == TransmissionReason.HARSH_BRAKING || deviceMessage.TransmissionReason == TransmissionReason.CRITICAL_BRAKING,
            CurveExceed = deviceMessage.TransmissionReason == TransmissionReason.SHARP_CURVE || deviceMessage.TransmissionReason == TransmissionReason.CRITICAL_CURVE,
            Edn3 = EnumEventType.OFF.ToInt(),
            Edn4 = EnumEventType.OFF.ToInt(),
            Ignition = deviceMessage.Flag?.Ignition == true ? EnumEventType.ON.ToInt() : EnumEventType.OFF.ToInt(),
            LowFuelLevel = deviceMessage.TransmissionReason == TransmissionReason.LOW_FUEL_LVL,
            LowAdBLueLevel = deviceMessage.TransmissionReason == TransmissionReason.LOW_ADBLUE_LVL,
            FuelSupply = deviceMessage.TransmissionReason == TransmissionReason.SUPPLY,
            EngineOffAfterStop = deviceMessage.TransmissionReason == TransmissionReason.ENGINE_OFF_TOLERANCE_AFTER_STOP,
            NeutralPoint = deviceMessage.TransmissionReason == TransmissionReason.NEUTRAL_POINT_EXCEED,
            KickDown = deviceMessage.TransmissionReason == TransmissionReason.KICKDOWN,
            OverSpeed = deviceMessage.Flag.OverSpeed ?? false,
        };

        return evento;
    }

    /// <summary>
    /// Edn3 and Edn4 are fixed at OFF. Ignition uses the same rule as in GetDeviceEvent, so a null
    /// or false flag gives OFF. IsRaining passes the nullable flag through unchanged, keeping null
    /// distinct from false.
    /// </summary>
    private static DeviceInput GetDeviceInput(DeviceMessageNew deviceMessage, Domain.Device device)
    {
        var input = new DeviceInput()
        {
            Edn3 = EnumEventType.OFF.ToInt(),
            Edn4 = EnumEventType.OFF.ToInt(),
            Ignition = deviceMessage.Flag?.Ignition == true ? EnumEventType.ON.ToInt() : EnumEventType.OFF.ToInt(),
            IsRaining = deviceMessage.Flag?.Raining
        };

        return input;
    }

    /// <summary>
    /// Each output is ON only when its flag is true; false and null both give OFF. Flag is
    /// dereferenced without a null check, as it is in TranslateToGps.
    /// </summary>
    private static DeviceOutput GetDeviceOutput(DeviceMessageNew deviceMessage, Domain.Device device)
    {
        var output = new DeviceOutput
        {
            Blocker = deviceMessage.Flag.Blocker == true ? EnumEventType.ON.ToInt() : EnumEventType.OFF.ToInt(),
            Buzzer = deviceMessage.Flag.Buzzer == true ? EnumEventType.ON.ToInt() : EnumEventType.OFF.ToInt(),
            BuzzerOutput3 = deviceMessage.Flag.SecondaryBuzzer == true ? EnumEventType.ON.ToInt() : EnumEventType.OFF.ToInt()
        };

        return output;
    }


    /// <summary>
    /// Groups driver code, macro, two temperature readings, CAN bus, trip and journey data under
    /// one object; nothing in this class populates it.
    /// </summary>
    public class TrackingSerialData
    {
        public string DriverCode { get; set; }

        public TrackingSerialMacroData Macro { get; set; }

        public TrackingSerialTemperatureData Temperature1 { get; set; }

        public TrackingSerialTemperatureData Temperature2 { get; set; }

        public DeviceCanBus DeviceCanBus { get; set; }

        public TdiData TdiData { get; set; }

        public TrackingSerialJourneyData Journey { get; set; }

        public DeviceCanBusTrip Trip { get; set; }
    }

    /// <summary>
    /// Carries a macro's alarm and free-number markers, its code and value, and its name and group
    /// identifiers.
    /// </summary>
    public class TrackingSerialMacroData
    {
        public bool IsAlarm { get; set; }

        public bool IsFreeNumber { get; set; }

        public int Code { get; set; }

        public long Value { get; set; }

        public string Name { get; set; }

        public string GroupId { get; set; }

        public string GroupName { get; set; }
    }

    /// <summary>
    /// Pairs a temperature value with its status so a reading can be marked by state as well as by
    /// number.
    /// </summary>
    public class TrackingSerialTemperatureData
    {
        public EnumTemperatureStatus Status { get; set; }

        public double Value { get; set; }
    }

    /// <summary>
    /// Records one journey transition by type together with the moment it happened.
    /// </summary>
    public class TrackingSerialJourneyData
    {
        public EnumDriverJourneyType Type { get; set; }

        public DateTime DateTime { get; set; }
    }
}
