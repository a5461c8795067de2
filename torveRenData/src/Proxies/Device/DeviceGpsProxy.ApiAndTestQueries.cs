/*
 * Reads one device's stored GPS positions and returns them either as API objects or unchanged for
 * test endpoints. Both API methods filter by device id and creation time, then map each position
 * to a DeviceGpsApi: local time becomes a "dd/MM/yyyy HH:mm:ss" string, blocker, buzzer and
 * ignition flags are true only when their sub-document exists and equals ON, and missing linear
 * readings become 0. GetAllApiFrom also picks its own start time, limits the row count, fills a
 * per-step distance and carries a driver forward across ignition-on positions. The two test
 * methods return raw DeviceGps, one paged with a total count and one filtered by transmission
 * reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using _torveRen.Common.Data.Api;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Common.Data.General;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Driver;
using _torveRen.Data.Framework.Criteria;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {
        public List<DeviceGpsApi> GetAllApi(string deviceId, EnumManufacturer manufacturer, Interval interval,
            List<Driver> drivers)
        {
            // Both interval bounds are inclusive. ObjectId.Parse throws when deviceId is not a
            // valid ObjectId string. TrimStart('0') turns a driver value made only of zeros into
            // an empty string.
            List<DeviceGpsApi> positions = this.MongoSelect((x => x.ID_Device == ObjectId.Parse(deviceId)
                                                                && x.CreationTime >= interval.Start && x.CreationTime <= interval.End))
            .Select(x => new DeviceGpsApi()
            {
                Id = x.ID.ToString(),
                DeviceId = x.ID_Device.ToString(),
                Manufacturer = manufacturer,
                Altitude = x.Altitude,
                Latitude = x.Latitude,
                Longitude = x.Longitude,
                Direction = x.NorthAngle,
                Speed = x.Speed,
                DateTime = x.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss"),
                BlockerOn = x.DeviceOutput != null && x.DeviceOutput.Blocker == (int)EnumEventType.ON,
                BuzzerOn = x.DeviceOutput != null && x.DeviceOutput.Buzzer == (int)EnumEventType.ON,
                IgnitionOn = x.DeviceInput != null && x.DeviceInput.Ignition == (int)EnumEventType.ON,
                Rpm = (int)(x.DeviceLinearInput?.Rpm ?? 0),
                Odometer = (int)(x.DeviceLinearInput?.Odometer ?? 0),
                Hourmeter = (int)(x.DeviceLinearInput?.Hourmeter ?? 0),
                Location = x.Location,
                DriverId = x.DriverId.ToString().TrimStart('0'),
                TransmissionReason = x.DeviceComm?.TransmissionReason,
                DriverCode = x.DeviceComm?.IButton?.TrimStart('0')
            }).OrderBy(x => x.DateTime).ToList();
            return positions;
        }

        public List<DeviceGpsApi> GetAllApiFrom(string deviceId, EnumManufacturer manufacturer, string lastPositionId, List<Driver> drivers, DateTime? after, int limit)
        {
            // Start time from the caller's timestamp reaches 15 minutes back, so after = 10:00
            // searches from 09:45.
            DateTime? hourToSearch = null;
            if (after.HasValue)
            {
                hourToSearch = after.HasValue ? after.Value.AddMinutes(-15) : (DateTime?)null;
            }
            // A last position id takes precedence over after: the ObjectId's embedded creation
            // time, in UTC with second precision, becomes the start.
            if (!string.IsNullOrEmpty(lastPositionId))
            {
                ObjectId lastIdPosition = ObjectId.Parse(lastPositionId);

                hourToSearch = lastIdPosition.CreationTime;
            }

            // With no start, or a start 48 hours or more in the past, the search falls back to the
            // last 24 hours; a start 50 hours ago becomes now minus one day.
            if (hourToSearch is null || DateTimeUtil.UtcNow.Subtract(hourToSearch.Value).TotalHours >= 48)
            {
                hourToSearch = DateTimeUtil.UtcNow.AddDays(-1);
            }

            List<IMongoQuery> queries = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId))
            };
            queries.Add(Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), hourToSearch));

            // Sorting newest-first before applying limit keeps the most recent positions. The
            // excluded fields are never loaded because the mapping below does not read them.
            List<DeviceGpsApi> positions = this.MongoSelect(
                Query.And(queries),
                SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)),
                Fields.Exclude(PropertyName<DeviceGps>(x => x.CableStatus),
                    PropertyName<DeviceGps>(x => x.PointOfInterest), PropertyName<DeviceGps>(x => x.ID_Manufacturer), PropertyName<DeviceGps>(x => x.PositionNotValid),
                    PropertyName<DeviceGps>(x => x.IsEventOnly), PropertyName<DeviceGps>(x => x.LastEventId), PropertyName<DeviceGps>(x => x.LastRouteId),
                    PropertyName<DeviceGps>(x => x.SatNum), PropertyName<DeviceGps>(x => x.Type), PropertyName<DeviceGps>(x => x.GprsQuality),
                    PropertyName<DeviceGps>(x => x.IsLastPosition), PropertyName<DeviceGps>(x => x.SpeedRatioOd), PropertyName<DeviceGps>(x => x.DeviceCanBus),
                    PropertyName<DeviceGps>(x => x.DeviceEvent)),
                limit,
                false)
                .Select(x => new DeviceGpsApi()
                {
                    Id = x.ID.ToString(),
                    DeviceId = x.ID_Device.ToString(),
                    Manufacturer = manufacturer,
                    Altitude = x.Altitude,
                    Latitude = x.Latitude,
                    Longitude = x.Longitude,
                    Direction = x.NorthAngle,
                    Speed = x.Speed,
                    DateTime = x.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss"),

                    BlockerOn = x.DeviceOutput != null && x.DeviceOutput.Blocker == (int)EnumEventType.ON,
                    BuzzerOn = x.DeviceOutput != null && x.DeviceOutput.Buzzer == (int)EnumEventType.ON,
                    IgnitionOn = x.DeviceInput != null && x.DeviceInput.Ignition == (int)EnumEventType.ON,
                    Rpm = (int)(x.DeviceLinearInput?.Rpm ?? 0),
                    Odometer = (int)(x.DeviceLinearInput?.Odometer ?? 0),
                    Hourmeter = x.DeviceLinearInput?.Hourmeter ?? 0,
                    Location = x.Location,
                    DriverId = x.DriverId.ToString().TrimStart('0'),
                    TransmissionReason = x.DeviceComm?.TransmissionReason,
                    DriverCode = x.DeviceComm?.IButton?.TrimStart('0')
                })
                .OrderBy(x => DateTime.ParseExact(x.DateTime, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture))
                .ToList();

            // Holds the last driver id and code seen on an ignition-on position. It is never
            // reset, so a driver remembered before an ignition-off stretch is still applied after
            // it.
            KeyValueData<string, string> keyDataDriver = new KeyValueData<string, string>();
            // Starting at 1 pairs each position with the previous one; the first position never
            // gets a Distance, and an empty or single-item list skips the loop.
            for (int i = 1; i < positions.Count; i++)
            {
                var positionStart = positions[i - 1];
                var positionEnd = positions[i];

                LatLngData psStart = new LatLngData() { Lat = positionStart.Latitude, Lng = positionStart.Longitude };
                LatLngData psStop = new LatLngData() { Lat = positionEnd.Latitude, Lng = positionEnd.Longitude };

                // Distance is stored on the later point of each pair, in kilometres rounded to two
                // decimals.
                positionEnd.Distance = Math.Round(Geo.GetDistance(psStart, psStop, EnumDistanceType.KILOMETERS), 2);

                // Only the earlier point of each pair is examined, so the last position in the
                // list is never filled. Example: ignition-on positions with drivers "7", "", ""
                // become "7", "7", "" since the third is only ever a pair's end.
                if (positionStart.IgnitionOn)
                {
                    if (!string.IsNullOrEmpty(positionStart.DriverId))
                    {
                        keyDataDriver.Key = positionStart.DriverId;
                        keyDataDriver.Value = positionStart.DriverCode;
                    }
                    else if (!string.IsNullOrEmpty(keyDataDriver.Key))
                    {
                        positionStart.DriverId = keyDataDriver.Key;
                        positionStart.DriverCode = keyDataDriver.Value;
                    }
                }
            }

            return positions;
        }

        public PaginationResult<DeviceGps> GetAllForTest(string deviceId, Interval interval, Paging paging = null)
        {

            // The count uses the same device and inclusive time filter as the page query, so
            // TotalCount covers every page and not just the returned one.
            long count = this.MongoCount(
                Query.And(
                    Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                    Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
                    Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End)
                ));

            // Newest positions come first; paging may be null, as the default allows.
            List<DeviceGps> positions = this.MongoSelect((x => x.ID_Device == ObjectId.Parse(deviceId)
                                                                  && x.CreationTime >= interval.Start && x.CreationTime <= interval.End), paging,
                new Sorting<DeviceGps>(x => x.CreationTime, EnumSortOrder.DESC)).ToList();

            return new PaginationResult<DeviceGps>()
            {
                TotalCount = count,
                Result = positions
            };
        }

        public List<DeviceGps> GetAllForTestWithFilters(string deviceId, Interval interval, List<long?> listManufacturer)
        {
            // Each position's TransmissionReason is checked against listManufacturer, and
            // positions without a DeviceComm sub-document are excluded.
            return this.MongoSelect((x => x.ID_Device == ObjectId.Parse(deviceId)
                                          && x.CreationTime >= interval.Start && x.CreationTime <= interval.End
                                          && x.DeviceComm != null && listManufacturer.Contains(x.DeviceComm.TransmissionReason))).ToList();
        }
    }
}
