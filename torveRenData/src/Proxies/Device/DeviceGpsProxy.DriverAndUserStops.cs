/*
 * Reads stored GPS points for one driver or a set of devices from a MongoDB collection and
 * projects them into DeviceGpsData lists sorted by CreationTime; it also builds a yearly summary
 * from month-boundary odometer readings. The two stop methods share one pattern: an AND of
 * equality and inclusive time-range filters with Speed equal to 0, a field-exclusion projection, a
 * filter on IsReconstruction, a mapping, then an ascending sort. GetAllByDriver drops the speed
 * filter and maps event, input and engine flags. GetYearlySummary calls
 * GetAllFirstOcurrenceOdometers once per month boundary and hands the date-sorted rows to
 * GroupYearlySummary.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using MongoQuery = MongoDB.Driver.Builders.Query;
using Fields = MongoDB.Driver.Builders.Fields;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {
        /// <summary>
        /// Obtém todos os dados gps do motorista
        /// </summary>
        /// <param name="driverIds">Id do motorista que desejamos conhecer as paradas</param>
        /// <param name="interval">Período desejado. Indica início e fim da busca</param>
        /// <returns></returns>
        public List<DeviceGpsData> GetAllDriverWithStops(String driverIds, Interval interval)
        {
            // Only points with Speed equal to 0 inside the inclusive window are kept, since both
            // bounds use GTE and LTE; ObjectId.Parse throws if driverIds is not a valid ObjectId
            // string.
            var query = new List<IMongoQuery>
            {
                MongoQuery.EQ(PropertyName<DeviceGps>(x => x.DriverId), ObjectId.Parse(driverIds)),
                MongoQuery.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
                MongoQuery.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End),
                MongoQuery.EQ(PropertyName<DeviceGps>(x => x.Speed), 0),
            };
            // Speed is excluded from the returned fields even though it is filtered on, so it is
            // not available after projection. Points with IsReconstruction equal to true are
            // dropped, while null or false are kept. An empty DriverId or ID_Device becomes null,
            // and Odometer takes the CAN bus value first, then the linear input value, then 0.
            var result = MongoSelect(MongoQuery.And(query),
                Fields.Exclude(PropertyName<DeviceGps>(x => x.Altitude), PropertyName<DeviceGps>(x => x.CableStatus),
                    PropertyName<DeviceGps>(x => x.DeviceEvent), PropertyName<DeviceGps>(x => x.DeviceOutput),
                    PropertyName<DeviceGps>(x => x.ID_Manufacturer), PropertyName<DeviceGps>(x => x.LastEventId),
                    PropertyName<DeviceGps>(x => x.LastRouteId), PropertyName<DeviceGps>(x => x.NorthAngle),
                    PropertyName<DeviceGps>(x => x.SatNum), PropertyName<DeviceGps>(x => x.Speed),
                    PropertyName<DeviceGps>(x => x.DeviceMacroInput), PropertyName<DeviceGps>(x => x.Drivers),
                    PropertyName<DeviceGps>(x => x.EventsType), PropertyName<DeviceGps>(x => x.SpeedRatioOd)))
                .Where(x => x.IsReconstruction != true)
                .Select(x => new DeviceGpsData
                {
                    ID = (x.ID).ToString(),
                    CreationTime = x.CreationTime,
                    Latitude = x.Latitude,
                    Longitude = x.Longitude,
                    Location = x.Location,
                    DevicePointOfInterest = x.PointOfInterest,
                    DeviceGeoFence = x.GeoFence,
                    DriverId = x.DriverId == ObjectId.Empty ? null : x.DriverId.ToString(),
                    IButton = x.DeviceComm?.IButton,
                    Odometer = (x.DeviceCanBus?.Odometer ?? x.DeviceLinearInput?.Odometer) ?? 0,
                    DeviceCanBus = x.DeviceCanBus,
                    ID_Device = x.ID_Device == ObjectId.Empty ? null : x.ID_Device.ToString(),
                    Ignition = x.DeviceInput?.Ignition ?? (int)EnumEventType.NONE
                })
                .OrderBy(x => x.CreationTime);
            // ToList evaluates the sorted sequence, so callers get points in ascending
            // CreationTime order.
            return result.ToList();
        }

        /// <summary>
        /// Obtém todos os dados gps do usuário
        /// </summary>
        /// <param name="devicesId">Id dos veiculos que desejamos conhecer o status</param>
        /// <param name="interval">Período desejado. Indica início e fim da busca</param>
        /// <returns></returns>
        public List<DeviceGpsData> GetAllUserDevicesWithStops(List<String> devicesId, Interval interval)
        {
            // Each device id is parsed to an ObjectId, and any invalid string throws before the
            // query runs. An empty list gives an $in with no values, which matches no documents.
            var query = new List<IMongoQuery>
            {
                MongoQuery.In(PropertyName<DeviceGps>(x => x.ID_Device), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                MongoQuery.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
                MongoQuery.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End),
                MongoQuery.EQ(PropertyName<DeviceGps>(x => x.Speed), 0),
            };
            // The projection and mapping match GetAllDriverWithStops, except that IsEventOnly and
            // DeviceCan are also excluded here.
            var result = MongoSelect(MongoQuery.And(query), Fields.Exclude(PropertyName<DeviceGps>(x => x.Altitude), PropertyName<DeviceGps>(x => x.CableStatus), PropertyName<DeviceGps>(x => x.DeviceEvent), PropertyName<DeviceGps>(x => x.DeviceOutput), PropertyName<DeviceGps>(x => x.ID_Manufacturer), PropertyName<DeviceGps>(x => x.IsEventOnly), PropertyName<DeviceGps>(x => x.LastEventId), PropertyName<DeviceGps>(x => x.LastRouteId), PropertyName<DeviceGps>(x => x.NorthAngle), PropertyName<DeviceGps>(x => x.SatNum), PropertyName<DeviceGps>(x => x.Speed), PropertyName<DeviceGps>(x => x.DeviceCan), PropertyName<DeviceGps>(x => x.DeviceMacroInput), PropertyName<DeviceGps>(x => x.Drivers), PropertyName<DeviceGps>(x => x.EventsType), PropertyName<DeviceGps>(x => x.SpeedRatioOd)))
                .Where(x => x.IsReconstruction != true)
                .Select(x => new DeviceGpsData
                {
                    ID = (x.ID).ToString(),
                    CreationTime = x.CreationTime,
                    Latitude = x.Latitude,
                    Longitude = x.Longitude,
                    Location = x.Location,
                    DevicePointOfInterest = x.PointOfInterest,
                    DeviceGeoFence = x.GeoFence,
                    DriverId = x.DriverId == ObjectId.Empty ? null : x.DriverId.ToString(),
                    IButton = x.DeviceComm?.IButton,
                    Odometer = (x.DeviceCanBus?.Odometer ?? x.DeviceLinearInput?.Odometer) ?? 0,
                    DeviceCanBus = x.DeviceCanBus,
                    ID_Device = x.ID_Device == ObjectId.Empty ? null : x.ID_Device.ToString(),
                    Ignition = x.DeviceInput?.Ignition ?? (int)EnumEventType.NONE
                })
                .OrderBy(x => x.CreationTime);
            // The list is returned in ascending CreationTime order, with points from every
            // requested device mixed together.
            return result.ToList();
        }

        /// <summary>
        /// Somatórios anuais de paradas não programadas, duração total e distância total.
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="year"></param>
        public DeviceGpsDataYearlySummary GetYearlySummary(List<DeviceData> devices, int year, List<DeviceCommand> commands)
        {
            // The current UTC time decides where the loop stops when the requested year is the
            // current year.
            var currentDate = DateTimeUtil.ToUtc(DateTimeUtil.Now);
            // The loop below runs up to months + 1 times, which gives one call per month start
            // plus one for the start of the following year.
            var months = 12; // Garante que teremos sempre 12 meses mesmo o ano não tendo dados dos ultimos meses
            // Rows from every GetAllFirstOcurrenceOdometers call are added to this single list,
            // and each call receives all devices.
            List<DeviceData> result = new List<DeviceData>();
            // One month before the first of January of the requested year, passed through
            // DateTimeUtil.ToUtc. The loop adds at least one month to it, so this value itself is
            // never queried.
            var lastDate = DateTimeUtil.ToUtc(new DateTime(year, 1, 1).AddMonths(-1)); // Primeiro loop busca último odômetro do ano anterior
            // For year Y, i = 1 gives lastDate plus one month, the first of January of Y, and i =
            // 13 gives the first of January of Y + 1.
            for (var i = 1; i <= (months + 1); i++)
            {
                // This only applies to the current year. If the current month is 3, the dates for
                // January, February and March are queried and i = 4 breaks out. Past years and
                // future years run all 13 iterations.
                if (i > currentDate.Month && year == currentDate.Year) break;
                // Each call is made with one month-boundary date.
                result.AddRange(GetAllFirstOcurrenceOdometers(devices, lastDate.AddMonths(i)));
            }
            // Rows are sorted by Date ascending before GroupYearlySummary receives them together
            // with devices, year and commands.
            return result?.OrderBy(X => X.Date).GroupYearlySummary(devices, year, commands) ?? new DeviceGpsDataYearlySummary();
        }

        /// <summary>
        /// Obtém todos os dados do device pegando somente os campos mais essenciais
        /// </summary>
        /// <param name="driverId"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        public List<DeviceGpsData> GetAllByDriver(String driverId, Interval interval)
        {
            // Unlike the stop methods, there is no Speed filter, so moving points are returned
            // too. The bounds are wrapped with BsonValue.Create, and the window is still inclusive
            // at both ends.
            var query = new List<IMongoQuery>
            {
                MongoQuery.EQ(PropertyName<DeviceGps>(x => x.DriverId), ObjectId.Parse(driverId)),
                MongoQuery.GTE(PropertyName<DeviceGps>(x => x.CreationTime), BsonValue.Create(interval.Start)),
                MongoQuery.LTE(PropertyName<DeviceGps>(x => x.CreationTime), BsonValue.Create(interval.End)),
            };
            // Reconstructed points are not filtered out here. Event flags are false when
            // DeviceEvent is null. Idling is true if either IdlingTimeExceed or the comm IsIdling
            // flag is set. Edn2 to Edn4 are true only when the input equals ON. IButton is an
            // empty string rather than null when DeviceComm is absent. ID_Device is converted to a
            // string without the empty check the stop methods use.
            var result = MongoSelect(MongoQuery.And(query), Fields.Exclude(PropertyName<DeviceGps>(x => x.Altitude), PropertyName<DeviceGps>(x => x.CableStatus), PropertyName<DeviceGps>(x => x.ID_Manufacturer), PropertyName<DeviceGps>(x => x.PositionNotValid), PropertyName<DeviceGps>(x => x.IsEventOnly), PropertyName<DeviceGps>(x => x.LastEventId), PropertyName<DeviceGps>(x => x.LastRouteId), PropertyName<DeviceGps>(x => x.SatNum), PropertyName<DeviceGps>(x => x.Type), PropertyName<DeviceGps>(x => x.GprsQuality), PropertyName<DeviceGps>(x => x.Hdop), PropertyName<DeviceGps>(x => x.IsLastPosition), PropertyName<DeviceGps>(x => x.SpeedRatioOd)))
                .Select(x => new DeviceGpsData
                {
                    ID = x.ID.ToString(),
                    TransmissionReason = x.DeviceComm?.TransmissionReason ?? 0,
                    ID_Device = x.ID_Device.ToString(),
                    Blocker = x.DeviceOutput?.Blocker ?? EnumEventType.NONE.ToInt(), // Somente placas de 8 portas tem esse campo.
                    Buzzer = x.DeviceOutput?.Buzzer ?? EnumEventType.NONE.ToInt(),   // Usado para recriar ocorrências
                    Speed = x.Speed,
                    SpeedExceed = x.DeviceEvent != null && x.DeviceEvent.SpeedExceed,
                    NormalSpeedReturn = x.DeviceEvent != null && x.DeviceEvent.NormalSpeedReturn,
                    SpeedRpmExceed = x.DeviceEvent != null && x.DeviceEvent.SpeedRpmExceed,
                    AccelerationExceed = x.DeviceEvent != null && x.DeviceEvent.AccelerationExceed,
                    DecelerationExceed = x.DeviceEvent != null && x.DeviceEvent.DecelerationExceed,
                    CurveExceed = x.DeviceEvent != null && x.DeviceEvent.CurveExceed,
                    RpmMovingExceed = x.DeviceEvent != null && x.DeviceEvent.RpmMovingExceed,
                    RpmStoppedExceed = x.DeviceEvent != null && x.DeviceEvent.RpmStoppedExceed,
                    Idling = (x.DeviceEvent != null && x.DeviceEvent.IdlingTimeExceed) || (x.DeviceComm?.IsIdling ?? false),
                    IsMobile = x.IsMobile,
                    IsMoving = x.IsMoving,
                    IsOperating = x.IsWorking ?? false,
                    Rpm = x.DeviceLinearInput?.Rpm ?? 0,
                    Edn2 = x.DeviceInput != null && x.DeviceInput.Edn2 == EnumEventType.ON.ToInt(),
                    Edn3 = x.DeviceInput != null && x.DeviceInput.Edn3 == EnumEventType.ON.ToInt(),
                    Edn4 = x.DeviceInput != null && x.DeviceInput.Edn4 == EnumEventType.ON.ToInt(),
                    IButton = x.DeviceComm != null ? x.DeviceComm.IButton : string.Empty,
                    CreationTime = x.CreationTime,
                    Ignition = x.DeviceInput?.Ignition ?? EnumEventType.NONE.ToInt(),
                    Latitude = x.Latitude,
                    Longitude = x.Longitude,
                    NorthAngle = x.NorthAngle,
                    Location = x.Location,
                    DevicePointOfInterest = x.PointOfInterest,
                    DeviceGeoFence = x.GeoFence,
                    DeviceLinearInput = x.DeviceLinearInput,
                    DeviceCanBus = x.DeviceCanBus,
                    // Indicadores preenchidos caso exista parametrização de RPM
                    EngineRunning = x.EngineRunning,
                    SlowRunning = x.SlowRunning,
                    IsRunningOutsidePeriod = x.IsRunningOutsidePeriod,
                })
                .OrderBy(x => x.CreationTime);
            // The points come back in ascending CreationTime order.
            return result.ToList();
        }
    }
}
