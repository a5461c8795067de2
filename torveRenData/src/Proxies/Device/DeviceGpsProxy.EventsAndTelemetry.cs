/*
 * Reads and updates device GPS position records stored in MongoDB through the MongoBase helpers
 * MongoSelect, MongoSingle, MongoAggregate and MongoUpdate. The event methods find records flagged
 * for an event check, or a single record by id or by time. They leave heavy fields out of the
 * projection and copy the rest into DeviceGpsEventData. The telemetry, driver and interval methods
 * filter one device's records by creation time. GetIntervalAndPrevious first runs an aggregation
 * to move the interval start backwards and then hands off to GetAll. UpdateFromTelemetry writes
 * geofence and point-of-interest results back onto individual records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using MongoDB.Driver.Linq;
using _torveRen.Data.Framework.Context;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Utilities;
using _torveRen.Common.Domain;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {
        #region "Public"

        /// <summary>
        /// Returns records whose DoNeedCheckEvent flag is true, oldest CreationTime first, so
        /// events are handled in the order positions were created; numberToTake (default 1000) is
        /// passed through to MongoSelect to bound the batch.
        /// </summary>
        public List<DeviceGpsEventData> GetAllSubmittedForEvents(int numberToTake = 1000)
        {
            // The flag is the only filter, so records of every device are mixed in one batch.
            var matches = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.DoNeedCheckEvent), true)
            };

            // Excluded fields are not loaded, so they hold defaults on the mapped DeviceGps; Hdop
            // and IsMoving are kept here because they are copied below, and a DriverId equal to
            // ObjectId.Empty becomes null rather than a zero id string.
            return MongoSelect(Query.And(matches), SortBy.Ascending(PropertyName<DeviceGps>(x => x.CreationTime)),
                               Fields.Exclude(PropertyName<DeviceGps>(x => x.Altitude),
                                              PropertyName<DeviceGps>(x => x.CableStatus),
                                              PropertyName<DeviceGps>(x => x.PointOfInterest),
                                              PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                                              PropertyName<DeviceGps>(x => x.PositionNotValid),
                                              PropertyName<DeviceGps>(x => x.IsEventOnly),
                                              PropertyName<DeviceGps>(x => x.LastEventId),
                                              PropertyName<DeviceGps>(x => x.LastRouteId),
                                              PropertyName<DeviceGps>(x => x.Location),
                                              PropertyName<DeviceGps>(x => x.NorthAngle),
                                              PropertyName<DeviceGps>(x => x.SatNum),
                                              PropertyName<DeviceGps>(x => x.Type),
                                              PropertyName<DeviceGps>(x => x.GprsQuality),
                                              PropertyName<DeviceGps>(x => x.IsLastPosition),
                                              PropertyName<DeviceGps>(x => x.SpeedRatioOd)), numberToTake)
                                      .Select(x => new DeviceGpsEventData()
                                      {
                                          Id = x.ID_String,
                                          // derivated
                                          DriverId = x.DriverId != ObjectId.Empty ? x.DriverId.ToString() : null,

                                          // base
                                          CreationTime = x.CreationTime,
                                          DeviceCanBus = x.DeviceCanBus,
                                          DeviceComm = x.DeviceComm,
                                          DeviceEvent = x.DeviceEvent,
                                          DeviceId = x.ID_Device.ToString(),
                                          DeviceInput = x.DeviceInput,
                                          DeviceLinearInput = x.DeviceLinearInput,
                                          DeviceOutput = x.DeviceOutput,
                                          Latitude = x.Latitude,
                                          Longitude = x.Longitude,
                                          Speed = x.Speed,
                                          Hdop = x.Hdop,
                                          IsMoving = x.IsMoving
                                      })
                                      .ToList();
        }

        /// <summary>
        /// Fetches the odometer record from GetOdometerByDate, passing after and minimumOdometer
        /// through unchanged, and reads the CAN bus odometer when withCan is true, otherwise the
        /// linear-input odometer.
        /// </summary>
        public double GetOdometer(string deviceId, DateTime date, bool withCan, bool after = false, int minimumOdometer = 10)
        {
            // A null lookup is replaced by an empty DeviceGps, so a missing record gives 0 instead
            // of throwing.
            DeviceGps dg = GetOdometerByDate(deviceId, date, withCan, after, minimumOdometer) ?? new DeviceGps();

            // A missing source object or odometer value gives 0; the result is rounded to two
            // decimals, e.g. 15234.5671 becomes 15234.57.
            return Math.Round(!withCan
                                  ? dg.DeviceLinearInput?.Odometer ?? 0
                                  : dg.DeviceCanBus?.Odometer ?? 0, 2);
        }

        /// <summary>
        /// Loads one record by its own id; ObjectId.Parse throws a FormatException for a malformed
        /// id string. Hdop and IsMoving are excluded and not copied, while PointOfInterest,
        /// GeoFence and DeviceCanBus are loaded and returned.
        /// </summary>
        public DeviceGpsEventData GetEventData(string deviceGpsId)
        {
            var matches = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID), ObjectId.Parse(deviceGpsId))
            };

            // The id match is exact, so the descending sort has at most one document to order.
            var data = MongoSingle(Query.And(matches), SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)),
                                   Fields.Exclude(PropertyName<DeviceGps>(x => x.Altitude),
                                                  PropertyName<DeviceGps>(x => x.CableStatus),
                                                  PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                                                  PropertyName<DeviceGps>(x => x.PositionNotValid),
                                                  PropertyName<DeviceGps>(x => x.IsEventOnly),
                                                  PropertyName<DeviceGps>(x => x.LastEventId),
                                                  PropertyName<DeviceGps>(x => x.LastRouteId),
                                                  PropertyName<DeviceGps>(x => x.Location),
                                                  PropertyName<DeviceGps>(x => x.NorthAngle),
                                                  PropertyName<DeviceGps>(x => x.SatNum),
                                                  PropertyName<DeviceGps>(x => x.Type),
                                                  PropertyName<DeviceGps>(x => x.GprsQuality),
                                                  PropertyName<DeviceGps>(x => x.Hdop),
                                                  PropertyName<DeviceGps>(x => x.IsLastPosition),
                                                  PropertyName<DeviceGps>(x => x.IsMoving),
                                                  PropertyName<DeviceGps>(x => x.SpeedRatioOd)), true);

            // No record with that id yields null rather than an empty event.
            if (data == null)
            {
                return null;
            }

            return new DeviceGpsEventData()
            {
                // base
                Id = data.ID_String,

                CreationTime = data.CreationTime,
                DeviceComm = data.DeviceComm,
                DeviceEvent = data.DeviceEvent,
                DeviceId = data.ID_Device.ToString(),
                DeviceInput = data.DeviceInput,
                DeviceLinearInput = data.DeviceLinearInput,
                DeviceOutput = data.DeviceOutput,
                Latitude = data.Latitude,
                Longitude = data.Longitude,
                Speed = data.Speed,
                DevicePointOfInterest = data.PointOfInterest,
                DeviceGeoFence = data.GeoFence,
                DeviceCanBus = data.DeviceCanBus,
            };
        }

        /// <summary>
        /// Returns the first record of the device at or after the given time, which is converted
        /// with ToUtc before comparison; the ascending sort is what picks the earliest match.
        /// Unlike GetEventData, DeviceCanBus is not copied, so it stays at its default in the
        /// result.
        /// </summary>
        public DeviceGpsEventData GetEvent(string deviceId, DateTime after)
        {
            var matches = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), after.ToUtc())
            };

            var data = MongoSingle(Query.And(matches), SortBy.Ascending(PropertyName<DeviceGps>(x => x.CreationTime)),
                                   Fields.Exclude(PropertyName<DeviceGps>(x => x.Altitude),
                                                  PropertyName<DeviceGps>(x => x.CableStatus),
                                                  PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                                                  PropertyName<DeviceGps>(x => x.PositionNotValid),
                                                  PropertyName<DeviceGps>(x => x.IsEventOnly),
                                                  PropertyName<DeviceGps>(x => x.LastEventId),
                                                  PropertyName<DeviceGps>(x => x.LastRouteId),
                                                  PropertyName<DeviceGps>(x => x.Location),
                                                  PropertyName<DeviceGps>(x => x.NorthAngle),
                                                  PropertyName<DeviceGps>(x => x.SatNum),
                                                  PropertyName<DeviceGps>(x => x.Type),
                                                  PropertyName<DeviceGps>(x => x.GprsQuality),
                                                  PropertyName<DeviceGps>(x => x.Hdop),
                                                  PropertyName<DeviceGps>(x => x.IsLastPosition),
                                                  PropertyName<DeviceGps>(x => x.IsMoving),
                                                  PropertyName<DeviceGps>(x => x.SpeedRatioOd)), false);

            // No later record for the device yields null.
            if (data == null)
            {
                return null;
            }

            return new DeviceGpsEventData()
            {
                // base
                Id = data.ID_String,

                CreationTime = data.CreationTime,
                DeviceComm = data.DeviceComm,
                DeviceEvent = data.DeviceEvent,
                DeviceId = data.ID_Device.ToString(),
                DeviceInput = data.DeviceInput,
                DeviceLinearInput = data.DeviceLinearInput,
                DeviceOutput = data.DeviceOutput,
                Latitude = data.Latitude,
                Longitude = data.Longitude,
                Speed = data.Speed,
                DevicePointOfInterest = data.PointOfInterest,
                DeviceGeoFence = data.GeoFence,
            };
        }

        /// <summary>
        /// Loads every record of the device whose CreationTime lies inclusively between
        /// interval.Start and interval.End, with no field projection, so full documents are read.
        /// The bounds are used as given, without the ToUtc conversion that GetEvent applies.
        /// Ordering happens in memory after mapping.
        /// </summary>
        public List<DeviceTelemetryData> GetTelemetryReport(string deviceId, Interval interval)
        {
            List<IMongoQuery> matches = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End)
            };

            var test = Query.And(matches);

            // Ignition falls back to the integer value of EnumEventType.OFF when DeviceInput is
            // missing.
            return MongoSelect(test)
                .Select(x => new DeviceTelemetryData
                {
                    Speed = x.Speed,
                    CreationTime = x.CreationTime,
                    Ignition = x.DeviceInput?.Ignition ?? EnumEventType.OFF.ToInt(),
                    Latitude = x.Latitude,
                    Longitude = x.Longitude,
                    Location = x.Location,
                    Id = x.ID.ToString(),
                    CanBus = x.DeviceCanBus
                })
                .OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// Returns the newest record of the device that carries a non-empty DeviceComm.IButton
        /// value. Only ID_Device, TrueDriver, DriverId, DeviceComm and CreationTime are loaded, so
        /// other properties keep their defaults.
        /// </summary>
        public DeviceGps GetLastWithDriver(string deviceId, DateTime? date = null, bool before = true)
        {
            // DeviceComm must exist before its IButton subfield can be tested, and the NE check
            // drops records where IButton is stored as an empty string.
            List<IMongoQuery> matches = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.Exists(PropertyName<DeviceGps>(x => x.DeviceComm)),
                Query.Exists(PropertyName<DeviceGps>(x => x.DeviceComm.IButton)),
                Query.NE(PropertyName<DeviceGps>(x => x.DeviceComm.IButton), "")
            };

            // With no date, the newest qualifying record overall is returned.
            if (date != null)
            {
                // before true bounds the search at or before the date. With before false the bound
                // is at or after the date, and the sort stays descending, so the newest record
                // after the date is returned, not the first one.
                if (before)
                {
                    matches.Add(Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), date.Value));
                }
                else
                {
                    matches.Add(Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), date.Value));
                }
            }

            return MongoSingle(Query.And(matches), SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)),
                               Fields.Include(PropertyName<DeviceGps>(x => x.ID_Device),
                                              PropertyName<DeviceGps>(x => x.TrueDriver),
                                              PropertyName<DeviceGps>(x => x.DriverId),
                                              PropertyName<DeviceGps>(x => x.DeviceComm),
                                              PropertyName<DeviceGps>(x => x.CreationTime)), true);
        }

        /// <summary>
        /// Widens the interval backwards to take in up to limitOfPrevious earlier positions, then
        /// returns GetAll over the widened range. For example, with a limit of 3, a start of 10:00
        /// and earlier records at 09:50, 09:55 and 09:58, the new start is 09:50.
        /// </summary>
        public List<DeviceGpsData> GetIntervalAndPrevious(string deviceId, bool hasCan, Interval interval, int limitOfPrevious)
        {
            // The $lt bound is strict, so records exactly at interval.Start are left to GetAll
            // rather than counted among the previous ones.
            BsonDocument match = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                    {
                        {
                            "ID_Device", new BsonDocument
                            {
                                {
                                    "$eq", ObjectId.Parse(deviceId)
                                }
                            }
                        },
                        {
                            "CreationTime", new BsonDocument
                            {
                                {
                                    "$lt", interval.Start
                                }
                            }
                        }
                    }
                }
            };

            // Only CreationTime is needed to compute the new start, so the projection keeps the
            // aggregation output small.
            BsonDocument projection = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                    {
                        {
                            "CreationTime", "$CreationTime"
                        }
                    }
                }
            };

            // Sorting newest first before $limit makes the limit keep the records nearest to the
            // interval start, not the oldest in the collection.
            BsonDocument sort = new BsonDocument
            {
                {
                    "$sort", new BsonDocument
                    {
                        // from greater to lower e.g July 2012 -> March 2012
                        {
                            "CreationTime", -1
                        }
                    }
                }
            };

            // The $limit stage must come after the sort to select the nearest previous records.
            BsonDocument limit = new BsonDocument
            {
                {
                    "$limit", limitOfPrevious
                }
            };

            // execute
            DateTime start = MongoAggregate(false, match, projection, sort, limit)
                .Select(d => {
                    // Each aggregated document is read for its CreationTime element.
                    BsonElement time = d.GetElement("CreationTime");
                    // The BSON value is converted to a nullable UTC DateTime.
                    return time.Value.ToNullableUniversalTime();
                })
                .OrderBy(time => time)
                .FirstOrDefault() ?? interval.Start;

            // If no earlier record exists, FirstOrDefault yields null and the start stays at
            // interval.Start, so the call behaves like GetAll over the original interval.
            return GetAll(deviceId, hasCan, new Interval(start, interval.End));
        }

        /// <summary>
        /// Writes geofence and point-of-interest results onto each listed record, issuing one
        /// MongoUpdate per item rather than a batch.
        /// </summary>
        public void UpdateFromTelemetry(IEnumerable<(string Id, DeviceGeoFence Fence, DevicePointOfInterest Poi)> toUpdate)
        {
            foreach ((string Id, DeviceGeoFence Fence, DevicePointOfInterest Poi) in toUpdate)
            {
                // Updates are gathered so that only the non-null parts of each tuple are set.
                List<IMongoUpdate> updates = new List<IMongoUpdate>();

                // A null Fence leaves the stored GeoFence untouched instead of clearing it.
                if (Fence != null)
                {
                    // SetWrapped lets the driver serialize the DeviceGeoFence object as a nested
                    // document.
                    updates.Add(Update.SetWrapped(PropertyName<DeviceGps>(x => x.GeoFence), Fence));
                }

                // A null Poi likewise leaves PointOfInterest as stored.
                if (Poi != null)
                {
                    updates.Add(Update.SetWrapped(PropertyName<DeviceGps>(x => x.PointOfInterest), Poi));
                }

                // ObjectId.Parse throws on a malformed Id, which ends the loop; records updated
                // earlier in the loop keep their changes.
                MongoUpdate(Query.EQ(PropertyName<DeviceGps>(x => x.ID), ObjectId.Parse(Id)), Update.Combine(updates));
            }
        }

        #endregion
    }
}
