/*
 * Converts stored device records into the DeviceMessageNew shape. One extension maps the older
 * DeviceMessage: it copies fields and, for each telemetry value, picks the first non-null value
 * from CAN bus one, CAN bus two, the message's own telemetry and then GPS. Two extensions map a
 * DeviceGps point. The one that takes a Device adds input-driven sensors and decoded section bits,
 * and for three company flags it also normalizes spray telemetry and derives the transmission
 * reason and state flags. The one without a Device uses null-conditional access more widely and
 * takes the reason only from the point's comm data. Both GPS paths can be given the next point and
 * compare cumulative area and harvested weight with it to judge whether the machine is working;
 * both also change the input point by filling in an empty DeviceCanBus and dropping an event
 * detail with a negative duration.
 */
namespace _torveRen.Common.Device
{
    using _torveRen.Common.Domain;
    using _torveRen.Common.Enumerator;
    using static _torveRen.Common.Enumerator.Telemetry;
    using _torveRen.Common.Maps;
    using _torveRen.Common.Utilities;
    using MongoDB.Bson;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Holds only static methods and no state; the private helpers are shared by the two DeviceGps
    /// translators, and the spray normalizers are used only by the translator that has a Device.
    /// </summary>
    public static class DeviceMessageTranslator
    {
        /// <summary>
        /// Maps the older message form in a single object initializer. Gps, Flag, Info, Network and
        /// Network.Gsm are read without null checks, so the source must carry them; Telemetry,
        /// CanOne, CanTwo and EventDetail may be null. Two flags are derived. Maneuvering is false
        /// whenever Working is true, and otherwise true only when the source says so. Dislocating
        /// is true only when the point is moving with ignition on and is neither working nor
        /// maneuvering in the source. Example: Moving and Ignition true, Working null, Maneuvering
        /// false gives Dislocating true.
        /// </summary>
        public static DeviceMessageNew TranslateToNew(this DeviceMessage message)
        {
            // EventDetail is rebuilt only when the source has one: Duration becomes a ulong count
            // of milliseconds, and a null Type maps to enum value 0. TransmissionReason is the
            // first entry of Events, or NONE when that list is null or empty. Dm1 is filled only
            // when the FMI code is positive. Climate is created only when Telemetry.Humidity is
            // positive, yet its value then prefers CanOne's humidity.
            var newMessage = new DeviceMessageNew
            {
                Id = message.Id,
                DeviceId = message.DeviceId,
                EventDetail = message.EventDetail == null ? null : new DeviceMessageNew.EventDetailData
                {
                    AverageValue = message.EventDetail?.AverageValue,
                    Duration = (ulong?)message.EventDetail?.Duration?.TotalMilliseconds,
                    MaximumValue = message.EventDetail?.MaximumValue,
                    Type = (EnumEventLogType)(message.EventDetail?.Type ?? 0)
                },
                Location = message.Location,
                Sensors = message.Telemetry?.UltrassonicDistanceOne > 0 && message.Telemetry?.UltrassonicDistanceOne > 0
                    ? new List<DeviceMessageNew.SensorData>
                    {
                        new DeviceMessageNew.SensorData
                        {
                            // This list is built only when the first ultrasonic distance is
                            // positive, and it then always holds three entries. The first carries
                            // the distance and temperature; the second and third are null
                            // placeholders when their own distance is not positive. Example:
                            // distances 120, 0 and 80 give [sensor, null, sensor].
                            Distance = message.Telemetry.UltrassonicDistanceOne,
                            Temperature = message.Telemetry.UltrassonicTemperature,
                            Type = EnumSensorType.ULTRASONIC,
                        },
                        message.Telemetry?.UltrassonicDistanceTwo > 0
                            ? new DeviceMessageNew.SensorData
                            {
                                Distance = message.Telemetry.UltrassonicDistanceTwo,
                                Type = EnumSensorType.ULTRASONIC
                            }
                            : null,
                        message.Telemetry?.UltrassonicDistanceThree > 0
                            ? new DeviceMessageNew.SensorData
                            {
                                Distance = message.Telemetry.UltrassonicDistanceThree,
                                Type = EnumSensorType.ULTRASONIC
                            }
                            : null
                    } : null,
                SequenceNumber = message.SequenceNumber,
                PositionDateTime = message.PositionDateTime,
                Gps = new DeviceMessageNew.GpsData
                {
                    Latitude = message.Gps.Latitude,
                    Longitude = message.Gps.Longitude,
                    Altitude = message.Gps.Altitude,
                    Heading = message.Gps.Heading,
                    Hdop = message.Gps.Hdop,
                    IsValid = message.Gps.IsValid,
                    Odometer = message.Gps.Odometer,
                    Speed = message.Gps.Speed,
                    Satellites = message.Gps.Satellites
                },
                TransmissionReason = message.Events != null && message.Events.Count > 0 ? message.Events.First() : TransmissionReason.NONE,
                Flag = new DeviceMessageNew.FlagData
                {
                    Ignition = message.Flag.Ignition,
                    Moving = message.Flag.Moving,
                    CanBusOneActive = message.Flag.CanBusActive,
                    Working = message.Flag.Working,
                    Maneuvering = message.Flag.Working == true ? false : message.Flag.Maneuvering == true,
                    Dislocating = message.Flag.Moving == true && message.Flag.Ignition == true && message.Flag.Working != true && message.Flag.Maneuvering != true,
                    PowerLineDown = message.Flag.PowerLineDown,
                    IsThisPackComplete = message.Flag.IsThisPackComplete,
                    AirConditioner = message.Flag.AirConditioner,
                    Blocker = message.Flag.Blocker,
                    Buzzer = message.Flag.Buzzer,
                    BrakePedal = message.Flag.BrakeSwitch,
                    Engine = message.Flag.Engine,
                    EngineBrake = message.Flag.MotorBrake,
                    Headlights = message.Flag.Headlights,
                    Idling = message.Flag.Idling,
                    Jamming = message.Flag.Jamming,
                    OverSpeed = message.Flag.OverSpeed,
                    SlowRunning = message.Flag.SlowRunning,
                    Raining = message.Flag.Raining,
                    RunningOutsidePeriod = message.Flag.IsRunningOutsidePeriod,
                    SecondaryBuzzer = message.Flag.BuzzerOutput3,
                    Trunk = message.Flag.Trunk,
                    Seatbelt = message.Flag.Seatbelt,
                    DoorClosed = message.Flag.DoorClosed,
                    DoorLocked = message.Flag.DoorLocked
                },
                Info = new DeviceMessageNew.InfoData
                {
                    Battery = message.Info.DeviceBattery,
                    InputVoltage = message.Info.DeviceInputVoltage
                },
                Network = new DeviceMessageNew.NetworkData
                {
                    Gsm = new DeviceMessageNew.NetworkData.GsmData
                    {
                        CellId = message.Network.Gsm.CellId,
                        CellMcc = message.Network.Gsm.CellMcc,
                        CellMnc = message.Network.Gsm.CellMnc
                    },
                    Online = message.Network.Online,
                    Source = message.Network.Source
                },
                Telemetry = new DeviceMessageNew.TelemetryData
                {
                    Dm1 = message.Telemetry?.AlertMessagesFmi > 0 ? new DeviceMessageNew.TelemetryData.Dm1Data
                    {
                        Fmi = message.Telemetry?.AlertMessagesFmi,
                        Spn = message.Telemetry?.AlertMessagesSpn,
                        Occurrence = message.Telemetry?.AlertMessagesOccurence,
                        Source = message.Telemetry?.AlertMessagesSource,
                        RedStopLampOn = message.Telemetry?.RedStopLampStatus,
                        AmberWarningLampOn = message.Telemetry?.AmberWarningLampStatus,
                    } : null,
                    Climate = message.Telemetry?.Humidity > 0 ? new DeviceMessageNew.ClimateData { Humidity = message.CanOne?.XirgoHumidity ?? message.Telemetry.Humidity } : null,
                    TransmissionFluidTemperature = message.CanOne?.TransmissionFluidTemperature ?? message.Telemetry?.TransmissionFluidTemperature,
                    IntakeAirTemperature = message.CanOne?.AirInletTemperature ?? message.Telemetry?.AirInletTemperature,
                    AirCollectorTurboPressure = message.CanOne?.AirCollectorTurboPressure ?? message.Telemetry?.AirCollectorTurboPressure,
                    AirFilterRestriction = message.CanOne?.AirFilterRestriction ?? message.Telemetry?.AirFilterRestriction,
                    EngineTripFuelConsumed = message.CanOne?.EngineTripFuelConsumed ?? message.Telemetry?.EngineTripFuelConsumed,
                    BatteryVoltage = message.CanOne?.BatteryVoltage ?? message.Telemetry?.BatteryVoltage,
                    ImplementHourmeter = message.CanOne?.XirgoLibTimeOfHarvesting ?? message.Telemetry?.TimeOfHarvesting,
                    WorkedArea = message.CanOne?.XirgoLibHarvestedArea ?? message.Telemetry?.HarvestedArea,
                    Speed = message.CanOne?.Speed ?? message.CanTwo?.Speed ?? message.Telemetry?.Speed ?? message.Gps.Speed,
                    Odometer = message.Telemetry?.Odometer ?? message.Gps.Odometer,
                    Rpm = (int?)message.CanOne?.Rpm ?? message.Telemetry?.Rpm,
                    FuelLevelOne = message.CanOne?.XirgoLibFuelLevel1 ?? message.Telemetry?.FuelLevel1,
                    FuelLevelTwo = message.CanOne?.XirgoLibFuelLevel2 ?? message.Telemetry?.FuelLevel2,
                    EngineTotalFuelUsed = (int?)message.CanOne?.EngineTotalFuelUsed ?? message.Telemetry?.EngineTotalFuelUsed,
                    EngineFuelRate = (int?)message.CanOne?.FuelRate ?? message.Telemetry?.EngineFuelRate,
                    IntakeManifoldTemperature = message.CanOne?.IntakeMainfoldTemperature ?? message.Telemetry?.IntakeMainfoldTemperature,
                    EngineLoad = message.CanOne?.EngineLoad ?? message.Telemetry?.EngineLoad,
                    EngineCoolantTemperature = message.CanOne?.EngineCoolantTemperature ?? message.Telemetry?.EngineCoolantTemperature,
                    GasPedalPosition = message.CanOne?.XirgoLibPedalPosition ?? message.Telemetry?.ThrottlePedalPosition,
                    AmbientAirTemperature = message.CanOne?.XirgoLibExtAirTemperature ?? message.CanOne?.AirInletTemperature ?? message.Telemetry?.AirTemperature ?? message.Telemetry?.AmbientAirTemperature ?? message.Telemetry?.AirInletTemperature,
                    EngineOilPressure = message.Telemetry?.EngineOilPressure,
                    EngineHourmeter = message.CanOne?.TotalEngineHours ?? message.Telemetry?.TotalEngineHours,
                    AdBlueLevel = message.CanOne?.XirgoLibAdBlueLevel ?? message.Telemetry?.AdBlueLevel,
                    ActualApplicationRate = message.CanTwo?.ActualSprayingApplicationRate ?? message.CanTwo?.ActualFertilizingApplicationRate ?? message.Telemetry?.ActualSprayingApplicationRate ?? message.Telemetry?.ActualFertilizingApplicationRate,
                    ApplicationFlowRate = message.CanTwo?.SprayingFlowRate ?? message.Telemetry?.SprayingFlowRate,
                    SetPointApplicationRate = message.CanTwo?.SetpointSprayingApplicationRate ?? message.CanTwo?.SetpointFertilizingApplicationRate ?? message.Telemetry?.SetpointSprayingApplicationRate ?? message.Telemetry?.SetpointFertilizingApplicationRate,
                    ActualApplicationPressure = message.CanTwo?.ActualPressure * 100000 ?? message.Telemetry?.ActualSprayingPressure * 100000,
                    SetPointApplicationPressure = message.CanTwo?.SetpointPressure * 100000 ?? message.Telemetry?.SetpointSprayingPressure * 100000,
                    ActualPercentageApplicationRate = (int?)(message.CanTwo?.ActualPercentageApplicationRate ?? message.Telemetry?.ActualPercentageApplicationRate),
                    SetPointPercentageApplicationRate = (int?)(message.CanTwo?.SetpointPercentageApplicationRate ?? message.Telemetry?.SetpointPercentageApplicationRate),
                    ActualWorkingWidth = message.CanTwo?.ActualWorkingWidth ?? message.Telemetry?.ActualWorkingWidth,
                    RawSectionsData = message.CanTwo?.ActualCondensedSectionsWorkState ?? message.Telemetry?.ActualCondensedSectionsWorkState,
                    YawCompassBearing = message.CanTwo?.YawCompassBearing ?? message.Telemetry?.YawCompassBearing,
                    Pitch = message.CanTwo?.Pitch ?? message.Telemetry?.Pitch,
                    Altitude = message.CanTwo?.Altitude ?? message.Telemetry?.Altitude ?? message.Gps.Altitude,
                    Latitude = message.CanTwo?.Latitude ?? message.Telemetry?.Latitude ?? message.Gps.Latitude,
                    Longitude = message.CanTwo?.Longitude ?? message.Telemetry?.Longitude ?? message.Gps.Longitude,
                    Sections = message.CanTwo?.ActualCondensedSectionsWorkState != null || message.Telemetry?.ActualCondensedSectionsWorkState != null
                        ? new List<bool>
                        {
                            message.CanTwo?.SectionOneActive ?? message.Telemetry?.SectionOneActive ?? message.Telemetry?.LeftSectionActive ?? false,
                            message.CanTwo?.SectionTwoActive ?? message.Telemetry?.SectionTwoActive ?? message.Telemetry?.RightSectionActive ?? false,
                            message.CanTwo?.SectionThreeActive ?? message.Telemetry?.SectionThreeActive ?? false,
                            message.CanTwo?.SectionFourActive ?? message.Telemetry?.SectionFourActive ?? false,
                            message.CanTwo?.SectionFiveActive ?? message.Telemetry?.SectionFiveActive ?? false,
                            message.CanTwo?.SectionSixActive ?? message.Telemetry?.SectionSixActive ?? false,
                            message.CanTwo?.SectionSevenActive ?? message.Telemetry?.SectionSevenActive ?? false,
                            message.CanTwo?.SectionEightActive ?? message.Telemetry?.SectionEightActive ?? false,
                            message.CanTwo?.SectionNineActive ?? message.Telemetry?.SectionNineActive ?? false,
                            message.CanTwo?.SectionTenActive ?? message.Telemetry?.SectionTenActive ?? false,
                            message.CanTwo?.SectionElevenActive ?? message.Telemetry?.SectionElevenActive ?? false
                        } : null,
                    EngineCoolantTemperatureSensorVoltage = (int?)(message.CanOne?.EngineCoolantTemperatureSensVoltage ?? message.Telemetry?.EngineCoolantTemperatureSensVoltage),
                    ActualWorkingLength = message.CanTwo?.ActualWorkingLength ?? message.Telemetry?.ActualWorkingLength,
                    SpreaderRpm = message.CanTwo?.RpmFromFertilizerSpreaderDisc ?? message.Telemetry?.RpmFromFertilizerSpreaderDisc,
                    ElevatorRpm = message.Telemetry?.RpmFromElevator,
                    SlicerRpm = message.CanTwo?.HarvesterSlicerRpm ?? message.Telemetry?.HarvesterSlicerRpm,
                    ElevatorHourmeter = message.Telemetry?.ElevatorHourmeter,
                    CuttingHeight = message.Telemetry?.CuttingHeight,
                    CuttingPressure = message.Telemetry?.CuttingPressure
                }
            };

            // Telemetry fields take the first non-null source in a fixed order, mostly CanOne,
            // CanTwo for implement data, then the message's Telemetry, then GPS for speed,
            // odometer and position. EngineOilPressure, ElevatorRpm, ElevatorHourmeter and the
            // cutting values come from Telemetry only. Application pressures are multiplied by
            // 100000. Sections holds eleven flags when either source has condensed section state.
            // Sections one and two fall back to the left and right flags, and any flag that is
            // still missing becomes false.
            return newMessage;
        }

        /// <summary>
        /// Translates a stored GPS point. The Device supplies sensor naming, section count,
        /// movement period and the company-group rules. When nextDeviceGps is null, every counter
        /// comparison below evaluates false and the single-point spray normalization is used.
        /// DeviceInput, DeviceLinearInput, DeviceOutput, DeviceEvent and DeviceComm are
        /// dereferenced without null checks, so the caller must supply them. The steps must stay in
        /// order: build the message, normalize spray telemetry, compute the transmission reason,
        /// then rebuild the state flags from that reason.
        /// </summary>
        public static DeviceMessageNew TranslateToNew(this DeviceGps gps, Device device, DeviceGps nextDeviceGps = null)
        {
            // This changes the caller's point so that later reads, including the unguarded canbus
            // reads in the normalizers, have an object; a missing CAN bus then yields null
            // CAN-derived fields instead of an exception.
            gps.DeviceCanBus ??= new DeviceCanBus();

            // Stays null when the point lies in neither a geofence nor a point of interest.
            DeviceMessageNew.AreaData area = null;

            // Holds the movement period for the weekday of the point's local time; it is null when
            // the device has no periods or none for that day, and it is passed as is to
            // Utils.IsOutsidePeriod.
            var period = device.PeriodOfMovement?.FirstOrDefault(x => x.DayOfWeek == gps.LocalCreationTime.DayOfWeek);

            // A geofence takes priority and becomes a POLYGON area. ObjectId.Parse throws when Id
            // or AreaTypeId is not a valid ObjectId string.
            if (gps.GeoFence != null)
            {
                area = new DeviceMessageNew.AreaData
                {
                    Id = MongoDB.Bson.ObjectId.Parse(gps.GeoFence.Id),
                    Code = gps.GeoFence.Code,
                    Name = gps.GeoFence.Name,
                    Type = EnumAreaType.POLYGON,
                    AreaTypeId = MongoDB.Bson.ObjectId.Parse(gps.GeoFence.AreaTypeId)
                };
            }

            // A point of interest is used only when no geofence matched, and it becomes a CIRCLE
            // area.
            if (gps.PointOfInterest != null && area == null)
            {
                area = new DeviceMessageNew.AreaData
                {
                    Id = MongoDB.Bson.ObjectId.Parse(gps.PointOfInterest.Id),
                    Code = gps.PointOfInterest.Code,
                    Name = gps.PointOfInterest.Name,
                    Type = EnumAreaType.CIRCLE,
                    AreaTypeId = MongoDB.Bson.ObjectId.Parse(gps.PointOfInterest.AreaTypeId)
                };
            }

            // A negative duration discards the whole event detail on the point itself, so the
            // ulong cast in the initializer never receives a negative millisecond count.
            if (gps.DeviceEventDetail?.Duration?.TotalMilliseconds < 0)
                gps.DeviceEventDetail = null;

            if (gps.DeviceEventDetail?.Duration?.TotalMilliseconds < 0)
                gps.DeviceEventDetail = null;

            // The list is never null; it is empty when no rule below applies. The rules are
            // independent, so one name can match several of them and add one entry each.
            var sensors = new List<DeviceMessageNew.SensorData>();

            // string.Contains does an ordinal, case-sensitive substring match, and a null name
            // matches nothing. A match adds a PTO sensor whose status is the EDN2 input.
            if (device.Edn2SensorName?.Contains("Tomada") ?? false)
            {
                sensors.Add(new DeviceMessageNew.SensorData
                {
                    Status = gps.DeviceInput.Edn2On,
                    Type = EnumSensorType.PTO
                });
            }

            // The panic sensor's status is true only when the panic input equals the ON value.
            if (device.Edn2SensorName?.Contains("Botão") ?? false)
            {
                sensors.Add(new DeviceMessageNew.SensorData
                {
                    Status = gps.DeviceInput.Panic == (EnumEventType.ON).ToInt(),
                    Type = EnumSensorType.PANIC
                });
            }

            // Either text adds a single SCREW sensor that mirrors the EDN2 input. The short "Ar"
            // text matches any name that contains those two letters in that case.
            if ((device.Edn2SensorName?.Contains("Ar") ?? false) || (device.Edn2SensorName?.Contains("Rosca") ?? false))
            {
                sensors.Add(new DeviceMessageNew.SensorData
                {
                    Status = gps.DeviceInput.Edn2On,
                    Type = EnumSensorType.SCREW
                });
            }

            // Temperature sensors carry only a temperature and no Type. The second one is added
            // only after the first, and only when Temperature2 has a value.
            if (gps.DeviceLinearInput.DoHaveTemperature)
            {
                sensors.Add(new DeviceMessageNew.SensorData
                {
                    Temperature = gps.DeviceLinearInput.Temperature1
                });

                if (gps.DeviceLinearInput.Temperature2.HasValue)
                {
                    sensors.Add(new DeviceMessageNew.SensorData
                    {
                        Temperature = gps.DeviceLinearInput.Temperature2
                    });
                }
            }

            // These three company flags share the normalization and state rules below. Location is
            // hidden only for IsNorvelixCompany.
            var isNorvelixCompany = device.IsNorvelixCompany || device.IsRendavioCompany || device.IsCalvevioCompany;

            // Location is hidden only for IsNorvelixCompany. SequenceNumber is the memory index,
            // or 0 when it is missing. Driver exists only with a non-empty iButton code. Engine
            // uses EngineRunning when known, else GetEngineOn on the CAN rpm. Headlights is null
            // without a lamp reading, else true only for lamp value 1. Idling means not moving
            // with the engine running or ignition ON. ActualApplicationRate takes the first
            // non-null of the spraying rate, SprayFlow, SprayFlowRate and TotalWeightHarvested.
            // Sections decodes the SpraySection bitmask into NumberOfLines flags, 8 when unset.
            var newMessage = new DeviceMessageNew
            {
                Id = gps.ID,
                DeviceId = gps.ID_Device,
                Area = area,
                Event = gps.EventsType?.Count > 0 ? gps.EventsType?.FirstOrDefault() : null,
                Location = device.IsNorvelixCompany ? null : gps.Location,
                Sensors = sensors,
                SequenceNumber = (uint)(gps.MemoryIndex.HasValue ? gps.MemoryIndex.Value : 0),
                PositionDateTime = gps.CreationTime,
                Driver = string.IsNullOrEmpty(gps.Ibutton) ? null : new DeviceMessageNew.DriverData
                {
                    Code = gps.Ibutton,
                    Id = gps.DriverId,
                    ValidDriver = gps.TrueDriver,
                    Name = gps.DriverName
                },
                EventDetail = gps.DeviceEventDetail == null ? null : new DeviceMessageNew.EventDetailData
                {
                    AverageValue = gps.DeviceEventDetail?.AverageValue,
                    Duration = (ulong?)gps.DeviceEventDetail?.Duration?.TotalMilliseconds,
                    MaximumValue = gps.DeviceEventDetail?.MaximumValue,
                    Type = (EnumEventLogType)(gps.DeviceEventDetail?.Type ?? 0)
                },
                Gps = new DeviceMessageNew.GpsData
                {
                    Latitude = gps.Latitude,
                    Longitude = gps.Longitude,
                    Altitude = gps.Altitude,
                    Heading = Point.GetNorthAngleValue(gps.NorthAngle),
                    Hdop = gps.Hdop,
                    IsValid = !gps.PositionNotValid,
                    Odometer = gps.DeviceLinearInput.Odometer,
                    Speed = gps.Speed,
                    Satellites = (short?)gps.SatNum
                },
                Flag = new DeviceMessageNew.FlagData
                {
                    AirConditioner = gps.DeviceCanBus?.AirConditioner,
                    Blocker = gps.DeviceOutput.Blocker == (EnumEventType.ON).ToInt(),
                    Buzzer = gps.DeviceOutput.Buzzer == (EnumEventType.ON).ToInt(),
                    BrakePedal = gps.DeviceCanBus?.Brake,
                    Engine = gps.EngineRunning ?? GetEngineOn(gps.DeviceCanBus?.Rpm),
                    EngineBrake = gps.DeviceCanBus?.MotorBrake,
                    Headlights = gps.DeviceCanBus?.Lamp != null ? gps.DeviceCanBus?.Lamp == 1 : null,
                    Idling = !gps.IsMoving && (gps.EngineRunning == true || gps.DeviceEvent.Ignition == (EnumEventType.ON).ToInt()),
                    Ignition = gps.DeviceEvent.Ignition == (EnumEventType.ON).ToInt(),
                    Jamming = gps.DeviceEvent.Jammer == (EnumEventType.ON).ToInt(),
                    Moving = gps.IsMoving,
                    Dislocating = !gps.IsMoving || gps.DeviceCanBus?.SprayFlow != null && gps.DeviceCanBus?.SprayFlow != 0
                        ? false : !(gps.DeviceCanBus?.TotalArea < nextDeviceGps?.DeviceCanBus?.TotalArea) && !(gps.DeviceCanBus?.TotalWeightHarvested < nextDeviceGps?.DeviceCanBus?.TotalWeightHarvested),
                    Working = gps.DeviceCanBus?.SprayFlow != null && gps.DeviceCanBus?.SprayFlow != 0
                        ? true : gps.DeviceCanBus?.TotalArea < nextDeviceGps?.DeviceCanBus?.TotalArea || gps.DeviceCanBus?.TotalWeightHarvested < nextDeviceGps?.DeviceCanBus?.TotalWeightHarvested,
                    OverSpeed = gps.DeviceEvent.OverSpeed,
                    SlowRunning = gps.SlowRunning,
                    Raining = gps.DeviceInput.IsRaining,
                    PowerLineDown = gps.DeviceComm.IsBatteryDisconnected,
                    RunningOutsidePeriod = Utils.IsOutsidePeriod(period, gps.CreationTime),
                    SecondaryBuzzer = gps.DeviceOutput.BuzzerOutput3 == (EnumEventType.ON).ToInt()
                },
                Info = new DeviceMessageNew.InfoData
                {
                    Battery = gps.DeviceLinearInput.BackBattery,
                    InputVoltage = gps.DeviceLinearInput.PowerSupply
                },
                Network = new DeviceMessageNew.NetworkData
                {
                    Gsm = new DeviceMessageNew.NetworkData.GsmData
                    {
                        CellId = gps.CellId,
                        CellMcc = gps.CellMcc,
                        CellMnc = gps.CellMnc
                    },
                    Online = gps.DeviceEvent.IsGprsConnectionValid,
                    Source = gps.IsLoraMessage == true ? Common.Enumerator.Telemetry.Network.LORA : Common.Enumerator.Telemetry.Network.GSM
                },
                Telemetry = new DeviceMessageNew.TelemetryData
                {
                    Latitude = gps.Latitude,
                    Longitude = gps.Longitude,
                    Odometer = gps.DeviceCanBus?.Odometer,
                    Speed = gps.Speed,
                    Rpm = gps.DeviceCanBus?.Rpm,
                    FuelLevelOne = gps.DeviceCanBus?.FuelLevel,
                    FuelLevelTwo = gps.DeviceCanBus?.FuelLevel2,
                    EngineTotalFuelUsed = (int?)(gps.DeviceCanBus?.FuelConsumption ?? gps.DeviceCanBus?.FuelTotal),
                    EngineFuelRate = (int?)gps.DeviceCanBus?.InstantFuel,
                    IntakeManifoldTemperature = gps.DeviceCanBus?.AirAdmissionTemperature,
                    HydraulicTemperature = gps.DeviceCanBus?.HydraulicTemperature,
                    EngineOilTemperature = gps.DeviceCanBus?.OilTemperature,
                    EngineLoad = gps.DeviceCanBus?.Torque,
                    EngineCoolantTemperature = gps.DeviceCanBus?.EngineTemperature,
                    GasPedalPosition = gps.DeviceCanBus?.AceleratorPedalPositionAverage,
                    AmbientAirTemperature = gps.DeviceCanBus?.AmbientTemperature,
                    EngineOilPressure = gps.DeviceCanBus?.OilPressure,
                    EngineHourmeter = gps.DeviceCanBus?.Hourmeter / 60,
                    AdBlueLevel = gps.DeviceCanBus?.AdBlueLvl,
                    CuttingPressure = gps.DeviceCanBus?.CutPressure * 100,
                    CuttingHeight = gps.DeviceCanBus?.PlatformHeight,
                    ElevatorRpm = (uint?)gps.DeviceCanBus?.ExtractorRpmAverage,
                    ActualApplicationPressure = gps.DeviceCanBus?.ActualPressure ?? gps.DeviceCanBus?.SprayPressure,
                    ActualApplicationRate = gps.DeviceCanBus?.ActualSprayingApplicationRate != null
                        ? gps.DeviceCanBus?.ActualSprayingApplicationRate
                        : (gps.DeviceCanBus?.SprayFlow != null
                            ? gps.DeviceCanBus?.SprayFlow
                            : (gps.DeviceCanBus?.SprayFlowRate != null
                                ? gps.DeviceCanBus?.SprayFlowRate
                                : gps.DeviceCanBus?.TotalWeightHarvested)),
                    Altitude = gps.DeviceCanBus?.Altitude,
                    Pitch = gps.DeviceCanBus?.Pitch,
                    ActualWorkingWidth = (int?)gps.DeviceCanBus?.ActualWorkingWidth,
                    BatteryVoltage = gps.DeviceCanBus?.BatteryVoltage,
                    SetPointApplicationRate = gps.DeviceCanBus?.SetpointSprayingApplicationRate,
                    WorkedArea = gps.DeviceCanBus?.TotalArea,
                    Sections = TranslateSectionsToBoolArray(gps.DeviceCanBus?.SpraySection ?? 0, (int)(device.NumberOfLines ?? 8))
                }
            };

            // Normalization must run before the transmission reason, because the tracer check
            // below reads the ActualApplicationRate it may rewrite. It reads Flag.Working as set
            // in the initializer. Working is true for nonzero spray flow, otherwise only when the
            // next point's TotalArea or TotalWeightHarvested is larger. Dislocating is the moving
            // case where neither counter grew, so a moving point with no flow and no next point is
            // Dislocating. Example: TotalArea 10 then 12 with zero flow gives Working true and
            // Dislocating false.
            if (isNorvelixCompany)
            {
                // Without a next point there is no time gap or counter change, so only the
                // single-point rate and pressure normalization applies.
                if (nextDeviceGps == null)
                    InternalNormalizeLast(device, device.ImplementLength, newMessage, gps);
                else
                    InternalNormalizeBetween(device, device.ImplementLength, newMessage, gps, nextDeviceGps);
            }

            // Tracer devices in the company group get a reason derived from flow and counters;
            // every other device gets the reason reported in DeviceComm, or NONE.
            newMessage.TransmissionReason = GetTransmissionReason(gps, nextDeviceGps, device.IsTracer, isNorvelixCompany);

            // For the company group the state flags are rebuilt from the final reason. This
            // replaces the initializer values, so Working, Dislocating and Idling agree with
            // TransmissionReason and at most one of them is true.
            if (isNorvelixCompany)
            {
                var flag = newMessage.Flag;

                if (device.IsTracer)
                {
                    // Tracers in this group never report maneuvering.
                    flag.Maneuvering = false;
                    // Covers a spraying tracer classed as working by its counters but with no
                    // positive application rate after normalization; it is reclassified by
                    // movement and ignition alone. Example: TotalArea grew but the rate is null,
                    // and the point is stopped with ignition ON, so the reason becomes
                    // MACHINE_IN_IDLE_EVENT.
                    if (device.IsSpray && !(newMessage.Telemetry.ActualApplicationRate > 0) && newMessage.TransmissionReason == TransmissionReason.MACHINE_WORKING_EVENT)
                    {
                        newMessage.TransmissionReason = NormalizeTracerTransmissionReason(gps);
                    }
                }

                // Reads the reason after the possible tracer rewrite, so the flags follow the
                // reclassified value.
                var transmissionReason = newMessage.TransmissionReason;
                flag.Working = transmissionReason == TransmissionReason.MACHINE_WORKING_EVENT;
                flag.Dislocating = transmissionReason == TransmissionReason.MACHINE_DISLOCATING_EVENT;
                flag.Idling = transmissionReason == TransmissionReason.MACHINE_IN_IDLE_EVENT;
            }

            return newMessage;
        }

        /// <summary>
        /// Translates a GPS point without a Device. It keeps the same area, event detail and
        /// telemetry mapping, but adds no input-based sensors, does not hide location, and sets no
        /// movement-period flag and no section list. It does no spray normalization and takes the
        /// transmission reason from DeviceComm only. Most sub-objects are read with
        /// null-conditional access, so a missing DeviceEvent, DeviceOutput or DeviceLinearInput
        /// yields null or false fields instead of an exception.
        /// </summary>
        public static DeviceMessageNew TranslateToNewFromGps(this DeviceGps gps, DeviceGps nextDeviceGps = null)
        {
            // As in the Device variant, this changes the caller's point so that CAN fields resolve
            // to null instead of failing.
            gps.DeviceCanBus ??= new DeviceCanBus();

            DeviceMessageNew.AreaData area = null;

            // A geofence wins over a point of interest, and an invalid id string makes
            // ObjectId.Parse throw.
            if (gps.GeoFence != null)
            {
                area = new DeviceMessageNew.AreaData
                {
                    Id = MongoDB.Bson.ObjectId.Parse(gps.GeoFence.Id),
                    Code = gps.GeoFence.Code,
                    Name = gps.GeoFence.Name,
                    Type = EnumAreaType.POLYGON,
                    AreaTypeId = MongoDB.Bson.ObjectId.Parse(gps.GeoFence.AreaTypeId)
                };
            }

            if (gps.PointOfInterest != null && area == null)
            {
                area = new DeviceMessageNew.AreaData
                {
                    Id = MongoDB.Bson.ObjectId.Parse(gps.PointOfInterest.Id),
                    Code = gps.PointOfInterest.Code,
                    Name = gps.PointOfInterest.Name,
                    Type = EnumAreaType.CIRCLE,
                    AreaTypeId = MongoDB.Bson.ObjectId.Parse(gps.PointOfInterest.AreaTypeId)
                };
            }

            // A negative duration discards the event detail on the point before the ulong
            // millisecond cast below.
            if (gps.DeviceEventDetail?.Duration?.TotalMilliseconds < 0)
                gps.DeviceEventDetail = null;

            if (gps.DeviceEventDetail?.Duration?.TotalMilliseconds < 0)
                gps.DeviceEventDetail = null;

            // Only temperature sensors can appear here, and the list is empty rather than null
            // when there are none.
            var sensors = new List<DeviceMessageNew.SensorData>();

            if (gps.DeviceLinearInput != null && gps.DeviceLinearInput.DoHaveTemperature)
            {
                sensors.Add(new DeviceMessageNew.SensorData
                {
                    Temperature = gps.DeviceLinearInput.Temperature1
                });

                if (gps.DeviceLinearInput.Temperature2.HasValue)
                {
                    sensors.Add(new DeviceMessageNew.SensorData
                    {
                        Temperature = gps.DeviceLinearInput.Temperature2
                    });
                }
            }

            // Flags follow the Device variant's initializer rules, but comparisons against a
            // missing sub-object evaluate false. Ignition, Jamming, Blocker, Buzzer and Online are
            // therefore false when their source object is absent. CuttingPressure is converted to
            // uint? before being multiplied by 100, and EngineHourmeter is the CAN hourmeter
            // divided by 60.
            var newMessage = new DeviceMessageNew
            {
                Id = gps.ID,
                DeviceId = gps.ID_Device,
                Area = area,
                Event = gps.EventsType?.Count > 0 ? gps.EventsType?.FirstOrDefault() : null,
                Location = gps.Location,
                Sensors = sensors,
                SequenceNumber = (uint)(gps.MemoryIndex.HasValue ? gps.MemoryIndex.Value : 0),
                PositionDateTime = gps.CreationTime,
                Driver = string.IsNullOrEmpty(gps.Ibutton) ? null : new DeviceMessageNew.DriverData
                {
                    Code = gps.Ibutton,
                    Id = gps.DriverId,
                    ValidDriver = gps.TrueDriver,
                    Name = gps.DriverName
                },
                EventDetail = gps.DeviceEventDetail == null ? null : new DeviceMessageNew.EventDetailData
                {
                    AverageValue = gps.DeviceEventDetail?.AverageValue,
                    Duration = (ulong?)gps.DeviceEventDetail?.Duration?.TotalMilliseconds,
                    MaximumValue = gps.DeviceEventDetail?.MaximumValue,
                    Type = (EnumEventLogType)(gps.DeviceEventDetail?.Type ?? 0)
                },
                Gps = new DeviceMessageNew.GpsData
                {
                    Latitude = gps.Latitude,
                    Longitude = gps.Longitude,
                    Altitude = gps.Altitude,
                    Heading = Point.GetNorthAngleValue(gps.NorthAngle),
                    Hdop = gps.Hdop,
                    IsValid = !gps.PositionNotValid,
                    Odometer = gps.DeviceLinearInput?.Odometer,
                    Speed = gps.Speed,
                    Satellites = (short?)gps.SatNum
                },
                Flag = new DeviceMessageNew.FlagData
                {
                    AirConditioner = gps.DeviceCanBus?.AirConditioner,
                    Blocker = gps.DeviceOutput?.Blocker == (EnumEventType.ON).ToInt(),
                    Buzzer = gps.DeviceOutput?.Buzzer == (EnumEventType.ON).ToInt(),
                    BrakePedal = gps.DeviceCanBus?.Brake,
                    Engine = gps.EngineRunning ?? GetEngineOn(gps.DeviceCanBus?.Rpm),
                    EngineBrake = gps.DeviceCanBus?.MotorBrake,
                    Headlights = gps.DeviceCanBus?.Lamp != null ? gps.DeviceCanBus?.Lamp == 1 : null,
                    Idling = !gps.IsMoving && (gps.EngineRunning == true || gps.DeviceEvent?.Ignition == (EnumEventType.ON).ToInt()),
                    Ignition = gps.DeviceEvent?.Ignition == (EnumEventType.ON).ToInt(),
                    Jamming = gps.DeviceEvent?.Jammer == (EnumEventType.ON).ToInt(),
                    Moving = gps.IsMoving,
                    Dislocating = !gps.IsMoving || gps.DeviceCanBus?.SprayFlow != null && gps.DeviceCanBus?.SprayFlow != 0
                        ? false : !(gps.DeviceCanBus?.TotalArea < nextDeviceGps?.DeviceCanBus?.TotalArea) && !(gps.DeviceCanBus?.TotalWeightHarvested < nextDeviceGps?.DeviceCanBus?.TotalWeightHarvested),
                    Working = gps.DeviceCanBus?.SprayFlow != null && gps.DeviceCanBus?.SprayFlow != 0
                        ? true : gps.DeviceCanBus?.TotalArea < nextDeviceGps?.DeviceCanBus?.TotalArea || gps.DeviceCanBus?.TotalWeightHarvested < nextDeviceGps?.DeviceCanBus?.TotalWeightHarvested,
                    OverSpeed = gps.DeviceEvent?.OverSpeed,
                    SlowRunning = gps.SlowRunning,
                    Raining = gps.DeviceInput?.IsRaining,
                    PowerLineDown = gps.DeviceComm?.IsBatteryDisconnected,
                    SecondaryBuzzer = gps.DeviceOutput?.BuzzerOutput3 == (EnumEventType.ON).ToInt()
                },
                Info = new DeviceMessageNew.InfoData
                {
                    Battery = gps.DeviceLinearInput?.BackBattery,
                    InputVoltage = gps.DeviceLinearInput?.PowerSupply
                },
                Network = new DeviceMessageNew.NetworkData
                {
                    Gsm = new DeviceMessageNew.NetworkData.GsmData
                    {
                        CellId = gps.CellId,
                        CellMcc = gps.CellMcc,
                        CellMnc = gps.CellMnc
                    },
                    Online = gps.DeviceEvent != null && gps.DeviceEvent.IsGprsConnectionValid,
                    Source = gps.IsLoraMessage == true ? Common.Enumerator.Telemetry.Network.LORA : Common.Enumerator.Telemetry.Network.GSM
                },
                Telemetry = new DeviceMessageNew.TelemetryData
                {
                    Latitude = gps.Latitude,
                    Longitude = gps.Longitude,
                    Odometer = gps.DeviceCanBus?.Odometer,
                    Speed = gps.Speed,
                    Rpm = gps.DeviceCanBus?.Rpm,
                    FuelLevelOne = gps.DeviceCanBus?.FuelLevel,
                    FuelLevelTwo = gps.DeviceCanBus?.FuelLevel2,
                    EngineTotalFuelUsed = (int?)(gps.DeviceCanBus?.FuelConsumption ?? gps.DeviceCanBus?.FuelTotal),
                    EngineFuelRate = (int?)gps.DeviceCanBus?.InstantFuel,
                    IntakeManifoldTemperature = gps.DeviceCanBus?.AirAdmissionTemperature,
                    HydraulicTemperature = gps.DeviceCanBus?.HydraulicTemperature,
                    EngineOilTemperature = gps.DeviceCanBus?.OilTemperature,
                    EngineLoad = gps.DeviceCanBus?.Torque,
                    EngineCoolantTemperature = gps.DeviceCanBus?.EngineTemperature,
                    GasPedalPosition = gps.DeviceCanBus?.AceleratorPedalPositionAverage,
                    AmbientAirTemperature = gps.DeviceCanBus?.AmbientTemperature,
                    EngineOilPressure = gps.DeviceCanBus?.OilPressure,
                    EngineHourmeter = gps.DeviceCanBus?.Hourmeter / 60,
                    AdBlueLevel = gps.DeviceCanBus?.AdBlueLvl,
                    CuttingPressure = (uint?)gps.DeviceCanBus?.CutPressure * 100u,
                    CuttingHeight = gps.DeviceCanBus?.PlatformHeight,
                    ElevatorRpm = (uint?)gps.DeviceCanBus?.ExtractorRpmAverage,
                    ActualApplicationPressure = gps.DeviceCanBus?.ActualPressure ?? gps.DeviceCanBus?.SprayPressure,
                    ActualApplicationRate = gps.DeviceCanBus?.ActualSprayingApplicationRate != null
                        ? gps.DeviceCanBus?.ActualSprayingApplicationRate
                        : (gps.DeviceCanBus?.SprayFlow != null
                            ? gps.DeviceCanBus?.SprayFlow
                            : (gps.DeviceCanBus?.SprayFlowRate != null
                                ? gps.DeviceCanBus?.SprayFlowRate
                                : gps.DeviceCanBus?.TotalWeightHarvested)),
                    Altitude = gps.DeviceCanBus?.Altitude,
                    Pitch = gps.DeviceCanBus?.Pitch,
                    ActualWorkingWidth = (int?)gps.DeviceCanBus?.ActualWorkingWidth,
                    BatteryVoltage = gps.DeviceCanBus?.BatteryVoltage,
                    SetPointApplicationRate = gps.DeviceCanBus?.SetpointSprayingApplicationRate,
                    WorkedArea = gps.DeviceCanBus?.TotalArea
                }
            };

            // Called with the default arguments, so the tracer branch is skipped. The result is
            // the DeviceComm reason cast to the enum, or NONE when it is absent.
            newMessage.TransmissionReason = GetTransmissionReason(gps, nextDeviceGps);

            return newMessage;
        }


        /// <summary>
        /// Decodes a bitmask into SectionsCount flags, where bit i gives entry i. A null or zero
        /// mask returns null rather than an all-false list. Bits at or above SectionsCount are
        /// ignored. Example: mask 5 (binary 101) with count 4 gives [true, false, true, false].
        /// </summary>
        private static List<bool> TranslateSectionsToBoolArray(int? Sections, int SectionsCount)
        {
            if (Sections == null || Sections == 0)
                return null;

            var sections = new List<bool>();

            for (int i = 0; i < SectionsCount; i++)
            {
                // Math.Pow(2, i) builds the mask for bit i, and any overlap with Sections marks
                // that section active.
                if (((int)Math.Pow(2, i) & Sections.Value) > 0)
                {
                    sections.Add(true);
                }
                else
                {
                    sections.Add(false);
                }
            }

            return sections;
        }

        /// <summary>
        /// Works in two modes. For a tracer in the company group the reason comes from activity: a
        /// positive SprayFlow or SprayFlowRate, or a larger TotalArea or TotalWeightHarvested on
        /// the next point, means working; otherwise movement and then ignition decide. Every other
        /// call returns the reported DeviceComm reason, or NONE.
        /// </summary>
        private static TransmissionReason GetTransmissionReason(DeviceGps gps, DeviceGps nextgps, bool isTracer = false, bool isNorvelix = false)
        {
            if (isTracer && isNorvelix)
            {
                // Any comparison with a null value is false, so with no next point only the two
                // flow readings can make the point working. Example: SprayFlow 0, SprayFlowRate
                // null, no next point and moving gives MACHINE_DISLOCATING_EVENT.
                if (!(gps.DeviceCanBus?.SprayFlow > 0) && !(gps.DeviceCanBus?.SprayFlowRate > 0) &&
                    !(gps.DeviceCanBus?.TotalArea < nextgps?.DeviceCanBus?.TotalArea) &&
                    !(gps.DeviceCanBus?.TotalWeightHarvested < nextgps?.DeviceCanBus?.TotalWeightHarvested))
                {
                    // Movement outranks ignition, and DeviceEvent is read without a null check on
                    // this path.
                    if (gps.IsMoving)
                        return TransmissionReason.MACHINE_DISLOCATING_EVENT;
                    else if (gps.DeviceEvent.Ignition == (EnumEventType.ON).ToInt())
                        return TransmissionReason.MACHINE_IN_IDLE_EVENT;
                    else
                        return TransmissionReason.MACHINE_TURNED_OFF;
                }
                else
                    return TransmissionReason.MACHINE_WORKING_EVENT;
            }

            // The stored code passes through short and is taken as the enum's numeric value
            // directly; a code with no named member becomes an unnamed enum value rather than an
            // error.
            if (gps.DeviceComm?.TransmissionReason == null)
                return TransmissionReason.NONE;
            else
                return (TransmissionReason)(short)gps.DeviceComm.TransmissionReason;
        }

        /// <summary>
        /// Applies the same movement-then-ignition order as the tracer branch of
        /// GetTransmissionReason, and is used when a working classification is withdrawn.
        /// </summary>
        private static TransmissionReason NormalizeTracerTransmissionReason(DeviceGps gps)
        {
            if (gps.IsMoving)
                return TransmissionReason.MACHINE_DISLOCATING_EVENT;
            else if (gps.DeviceEvent.Ignition == (EnumEventType.ON).ToInt())
                return TransmissionReason.MACHINE_IN_IDLE_EVENT;
            else
                return TransmissionReason.MACHINE_TURNED_OFF;
        }

        /// <summary>
        /// Returns true when rpm is at least 0.2. Because rpm is an integer, any rpm of 1 or more
        /// counts as running, while 0 or null counts as off.
        /// </summary>
        private static bool GetEngineOn(int? rpm) { if ((double?)rpm >= 0.2) return true; else return false; }

        /// <summary>
        /// Normalizes spray telemetry for a point that has a successor; from is the translated
        /// point, to is the next one, and p is the message built from from. Work happens only for
        /// spray devices and gaps of at most 180 seconds; otherwise only Telemetry is ensured. It
        /// overwrites RawSectionsData and ActualApplicationPressure, and may overwrite
        /// ActualApplicationRate, WorkedArea and ApplicationTotalVolume with values for this
        /// interval.
        /// </summary>
        private static void InternalNormalizeBetween(Device device, double? implementLength, DeviceMessageNew p, DeviceGps from, DeviceGps to)
        {
            // Makes sure a Telemetry object exists before any field is written.
            p.Telemetry ??= new DeviceMessageNew.TelemetryData();
            // canbus is dereferenced without a null check, so it relies on the caller having
            // filled in DeviceCanBus.
            var canbus = from.DeviceCanBus;
            // Holds the seconds between the two points. Example: 10:00:00 to 10:01:30 gives 90,
            // which falls inside the 180-second window.
            var timeDiff = (to.CreationTime - from.CreationTime).TotalSeconds;
            // Prefers the CAN average speed over the point's own speed, and the chosen value is
            // what the km/h conversion helpers below receive.
            var averageSpeed = canbus.SpeedAverage ?? from.Speed;

            if (timeDiff <= 180 && device.IsSpray)
            {
                var section = canbus.SpraySection;
                // Keeps the raw section mask as a number next to the decoded Sections list.
                p.Telemetry.RawSectionsData = (long?)section;

                // SprayPressure wins, then the kPa average, then the psi average, with no unit
                // conversion between them. This replaces the initializer value, so ActualPressure
                // is not used for this field here.
                if (canbus.SprayPressure != null)
                    p.Telemetry.ActualApplicationPressure = canbus.SprayPressure;
                else
                    p.Telemetry.ActualApplicationPressure = canbus.SprayPressureKpaAverage ?? canbus.SprayPressurePsiAverage;

                // SpraySectionBar is read at two indices, taken as working width and overlap for
                // the active sections. The implement length defaults to 30 when the device has
                // none.
                var dimensions = Calculator.SpraySectionBar(device, device.EventTag, section, (double)(implementLength ?? 30));
                var sprayWorkingWidth = dimensions[0] * 1000;
                var sprayOverlap = dimensions[1] * 1000;
                // Both dimensions are multiplied by 1000, and their sum is the swath used for both
                // rate and area.
                var spraySize = sprayWorkingWidth + sprayOverlap;

                // A rate is computed only when a flow reading exists, the device lacks PVFR, the
                // speed is positive and the subtype is not DISTRIBUIDOR. In every other case the
                // rate from the initializer stands.
                if (canbus.SprayFlow != null)
                {
                    if (!device.CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.PVFR }) && averageSpeed > 0 && device.SubType != EnumFipeSubType.DISTRIBUIDOR)
                    {
                        // The two branches differ in the speed conversion, per second with PVFX
                        // and per minute otherwise, and in where the per-hectare conversion is
                        // applied.
                        if (device.CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.PVFX }))
                        {
                            // The raw flow is scaled by the device's FlowmeterConversion before
                            // the rate formula.
                            var convertedSprayFlow = canbus.SprayFlow / device.FlowmeterConversion;
                            p.Telemetry.ActualApplicationRate = Calculator.LiterSquareMeterToLiterHectare(convertedSprayFlow) / (Calculator.KilometerHourToMeterSecond(averageSpeed) * spraySize);
                        }
                        else
                        {
                            p.Telemetry.ActualApplicationRate = Calculator.LiterSquareMeterToLiterHectare(canbus.SprayFlow / (Calculator.KilometerHourToMeterMinute(averageSpeed) * spraySize));
                        }
                    }
                }

                // Clears negative, infinite or NaN rates to null; such values can arise from the
                // divisions above, for example with a zero swath.
                if (p.Telemetry.ActualApplicationRate.HasValue && (p.Telemetry.ActualApplicationRate < 0 || double.IsInfinity((double)p.Telemetry.ActualApplicationRate) || double.IsNaN((double)p.Telemetry.ActualApplicationRate)))
                    p.Telemetry.ActualApplicationRate = null;

                // With PVAT the area is the growth of the cumulative TotalArea up to the next
                // point, times 100, never below 0, with a missing reading counted as 0. Example:
                // 12.50 then 12.80 gives 30. Without PVAT the area is speed in m/s times seconds
                // times swath, and only while Flag.Working is set. Otherwise WorkedArea keeps the
                // cumulative TotalArea from the initializer.
                if (device.CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.PVAT }))
                    p.Telemetry.WorkedArea = Math.Max(((to.DeviceCanBus?.TotalArea).GetValueOrDefault() - canbus.TotalArea.GetValueOrDefault()) * 100, 0);
                else
                {
                    if (averageSpeed > 0)
                    {
                        // Flag.Working is still the initializer value here; the caller rewrites it
                        // from the transmission reason only after this method returns.
                        if (p.Flag.Working.GetValueOrDefault())
                            p.Telemetry.WorkedArea = Calculator.KilometerHourToMeterSecond(averageSpeed) * (timeDiff * spraySize);
                    }
                }

                // With PVVT the volume is the change in the cumulative SprayTotalVolume up to the
                // next point. It is null when either reading is missing and is not clamped at
                // zero.
                if (device.CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.PVVT }))
                {
                    p.Telemetry.ApplicationTotalVolume = to.DeviceCanBus?.SprayTotalVolume - canbus.SprayTotalVolume;
                }
                else
                {
                    // Without PVVT, the volume is derived from the application rate and the worked area
                    // only when both are positive. Otherwise ApplicationTotalVolume stays unset.
                    if (p.Telemetry.ActualApplicationRate > 0 && p.Telemetry.WorkedArea > 0)
                        p.Telemetry.ApplicationTotalVolume = Calculator.LiterHectareToLiterSquareMeter(p.Telemetry.ActualApplicationRate) * p.Telemetry.WorkedArea;
                }
            }
        }

        /// <summary>
        /// Handles the last point of a sequence, with no time-gap limit and no area or volume,
        /// since both need a successor. For spray devices only, it sets RawSectionsData and
        /// ActualApplicationPressure and may set ActualApplicationRate.
        /// </summary>
        private static void InternalNormalizeLast(Device device, double? implementLength, DeviceMessageNew p, DeviceGps last)
        {
            p.Telemetry ??= new DeviceMessageNew.TelemetryData();
            var canbus = last.DeviceCanBus;
            // The speed has the same preference as in the between variant; canbus again relies on
            // the caller having filled in DeviceCanBus.
            var averageSpeed = canbus.SpeedAverage ?? last.Speed;

            if (device.IsSpray)
            {
                var section = canbus.SpraySection;
                p.Telemetry.RawSectionsData = (long?)section;

                // Uses the same pressure order as the between variant, replacing the initializer
                // value.
                if (canbus.SprayPressure != null)
                    p.Telemetry.ActualApplicationPressure = canbus.SprayPressure;
                else
                    p.Telemetry.ActualApplicationPressure = canbus.SprayPressureKpaAverage ?? canbus.SprayPressurePsiAverage;

                // Uses the same swath derivation as the between variant, with a default implement
                // length of 30.
                var dimensions = Calculator.SpraySectionBar(device, device.EventTag, section, (double)(implementLength ?? 30));
                var sprayWorkingWidth = dimensions[0] * 1000;
                var sprayOverlap = dimensions[1] * 1000;
                var spraySize = sprayWorkingWidth + sprayOverlap;

                if (canbus.SprayFlow != null)
                {
                    // Unlike the between variant, PVFR here takes the reported rate directly,
                    // SprayFlowRate or else SprayFlow. Since SprayFlow is non-null in this branch,
                    // this assignment never yields null.
                    if (device.CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.PVFR }))
                        p.Telemetry.ActualApplicationRate = canbus.SprayFlowRate ?? canbus.SprayFlow;
                    else
                    {
                        // Without PVFR, a rate is computed only with positive speed and a subtype
                        // other than DISTRIBUIDOR; otherwise the initializer rate stands.
                        if (averageSpeed > 0 && device.SubType != EnumFipeSubType.DISTRIBUIDOR)
                        {
                            if (device.CanInformation.ContainsFlag(new List<Enum> { EnumCanInformation.PVFX }))
                            {
                                var convertedSprayFlow = canbus.SprayFlow / device.FlowmeterConversion;
                                p.Telemetry.ActualApplicationRate = Calculator.LiterSquareMeterToLiterHectare(convertedSprayFlow) / (Calculator.KilometerHourToMeterSecond(averageSpeed) * spraySize);
                            }
                            else
                            {
                                p.Telemetry.ActualApplicationRate = Calculator.LiterSquareMeterToLiterHectare(canbus.SprayFlow / (Calculator.KilometerHourToMeterMinute(averageSpeed) * spraySize));
                            }
                        }
                    }
                }

                // Negative, infinite or NaN rates are cleared to null, as in the between variant.
                if (p.Telemetry.ActualApplicationRate.HasValue && (p.Telemetry.ActualApplicationRate < 0 || double.IsInfinity((double)p.Telemetry.ActualApplicationRate) || double.IsNaN((double)p.Telemetry.ActualApplicationRate)))
                    p.Telemetry.ActualApplicationRate = null;
            }
        }
    }
}
