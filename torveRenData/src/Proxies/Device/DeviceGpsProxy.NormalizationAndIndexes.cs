/*
 * Cleans CAN-bus odometer and fuel-consumption readings in a sequence of GPS positions, and pages
 * stored GPS documents by ObjectId range. Each normalizer zeroes readings that fall below an
 * earlier value until the series climbs back to it. It then sends the remaining positive values
 * through NormalizeValues, whose tolerance band comes from PatternDiff, and zeroes any reading not
 * kept. The positions are edited in place and the same list is returned.
 */
using _torveRen.Common.Data.Api;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {
        public List<DeviceGpsData> NormalizeOdometer(List<DeviceGpsData> positions)
        {
            // Holds the last reading before a drop; while it is set, later readings are zeroed
            // until one reaches it again.
            double? originalValue = null;
            List<string> idsToRemoveOdometer = new List<string>();

            if (positions == null || positions.Count == 0)
            {
                return new List<DeviceGpsData>();
            }

            // Example: odometers 100, 105, 50, 60, 110 set originalValue to 105 at the pair 105→50
            // and mark 50, mark 60 as still below 105, then clear at 110. Current values stay
            // unchanged during the loop because zeroing waits until afterwards.
            for (int i = 0; i < positions.Count - 1; i++)
            {
                var current = positions[i];
                if (current.DeviceCanBus?.Odometer != null && current.DeviceCanBus.Odometer != 0)
                {
                    var nextItem = positions[i + 1];
                    if (nextItem.DeviceCanBus?.Odometer != null && nextItem.DeviceCanBus?.Odometer != 0
                        && nextItem.ID != null)
                    {
                        if (originalValue != null)
                        {
                            if (nextItem.DeviceCanBus.Odometer >= originalValue)
                            {
                                originalValue = null;
                            }
                            else
                            {
                                idsToRemoveOdometer.Add(nextItem.ID.ToString());
                            }
                        }
                        else
                        {
                            if (nextItem.DeviceCanBus.Odometer < current.DeviceCanBus.Odometer)
                            {
                                originalValue = current.DeviceCanBus.Odometer;
                                idsToRemoveOdometer.Add(nextItem.ID.ToString());
                            }
                        }
                    }
                }
            }

            if (idsToRemoveOdometer.Count > 0)
            {
                positions.Where(x => idsToRemoveOdometer.Contains(x.ID.ToString())).ToList().ForEach(c =>
                {
                    c.DeviceCanBus.Odometer = 0;
                });
            }


            // Only positive readings go to outlier filtering, so the zeroed drops do not pull the
            // average down.
            var originalValues = positions.Where(x => x.DeviceCanBus?.Odometer > 0)?.Select(x => x.DeviceCanBus.Odometer.Value).ToList();
            if (originalValues == null)
            {
                originalValues = new List<double>();
            }
            var normalizedValues = NormalizeValues(originalValues);
            if (normalizedValues.Count > 0)
            {
                // Positions whose reading was dropped as an outlier are zeroed, and positions
                // without DeviceCanBus are left alone. Odometer is copied from the CAN-bus value
                // only when at least one value survived.
                positions.Where(x => !normalizedValues.Contains(x.DeviceCanBus?.Odometer ?? 0) && x.DeviceCanBus != null).ToList().ForEach(c =>
                {
                    c.DeviceCanBus.Odometer = 0;
                });
                positions.ForEach(x =>
                {
                    x.Odometer = x.DeviceCanBus?.Odometer ?? 0;
                });
            }


            // A zero Odometer takes the first positive Odometer at or after it, or stays 0 if none
            // follows. A null Odometer is not equal to 0, so it is not filled.
            for (int i = 0; i < positions.Count; i++)
            {
                if (positions[i].Odometer == 0)
                {
                    var tmpcur = positions[i];
                    var tmpnxt = positions.Skip(i).FirstOrDefault(x => (x.Odometer ?? 0) > 0)?.Odometer;
                    tmpcur.Odometer = tmpnxt ?? 0;
                }
            }

            return positions;
        }

        public List<DeviceGpsData> NormalizeConsumption(List<DeviceGpsData> positions)
        {
            double? originalValue = null;
            List<string> idsToRemoveConsumption = new List<string>();

            // This is the same drop detection, but the next item only needs a DeviceCanBus. If its
            // FuelConsumption is null, both comparisons are false, so it is marked during a drop
            // and ignored outside one.
            for (int i = 0; i < positions.Count - 1; i++)
            {
                DeviceGpsData current = positions[i];
                DeviceGpsData nextItem = positions[i + 1];
                if (current.DeviceCanBus?.FuelConsumption != null && current.DeviceCanBus.FuelConsumption != 0
                    && nextItem.DeviceCanBus != null)
                {
                    if (originalValue != null)
                    {
                        if (nextItem.DeviceCanBus.FuelConsumption >= originalValue)
                        {
                            originalValue = null;
                        }
                        else
                        {
                            idsToRemoveConsumption.Add(nextItem.ID.ToString());
                        }
                    }
                    else
                    {
                        if (nextItem.DeviceCanBus.FuelConsumption < current.DeviceCanBus.FuelConsumption)
                        {
                            originalValue = current.DeviceCanBus.FuelConsumption;
                            idsToRemoveConsumption.Add(nextItem.ID.ToString());
                        }
                    }
                }
            }

            positions.Where(x => idsToRemoveConsumption.Contains(x.ID.ToString())).ToList().ForEach(c =>
            {
                c.DeviceCanBus.FuelConsumption = 0;
            });

            // Unlike the odometer path, kept values are not copied to another field and zeros are
            // not filled from later readings.
            var normalizedValues = NormalizeValues(positions.Where(x => x.DeviceCanBus?.FuelConsumption > 0).Select(x => (double)x.DeviceCanBus.FuelConsumption.Value).ToList(), 2.5);

            positions.Where(x => !normalizedValues.Contains(x.DeviceCanBus?.FuelConsumption ?? 0) && x.DeviceCanBus?.FuelConsumption != null).ToList().ForEach(c =>
            {
                c.DeviceCanBus.FuelConsumption = 0;
            });

            return positions;
        }

        /// <summary>
        /// Filters the list in place and returns it. Example: for 10, 11, 12, 13, 100, the values
        /// between min and max are 11, 12, 13, their average is 12 and the band is (1 + 1) × 2.5 =
        /// 5. So 100 is removed, while 10, which is 2 away, is kept.
        /// </summary>
        private static List<double> NormalizeValues(List<double> values, double tolerance = 2.5)
        {
            if (values.Count == 0)
            {
                return values;
            }

            var min = values.Min(x => x);
            var max = values.Max(x => x);

            var removed = values.Where(x => x != min && x != max).ToList();

            // When fewer than two distinct values lie between the min and the max, nothing is
            // filtered.
            if (removed.Distinct().Count() < 2)
            {
                return values;
            }

            // Math.Round uses its default midpoint rounding to even, so 12.5 becomes 12.
            var average = Math.Round(removed.Average(x => x));

            var diffSum = PatternDiff(removed) * tolerance;

            values.RemoveAll(x => Math.Abs(x - average) > diffSum);

            return values;
        }

        /// <summary>
        /// Sums absolute differences between neighbours in the list's current order, so reordering
        /// the same values changes the result. A single element gives 0.
        /// </summary>
        private static double PatternDiff(List<double> list)
        {
            double sumDiff = 0;
            for (int i = 0; i < list.Count - 1; i++)
            {
                double first = list[i];
                double next = list[i + 1];
                double diff = Math.Abs(next - first);
                sumDiff += diff;

            }
            return sumDiff;
        }

        public List<DeviceGps> GetAll(string afterId, string beforeId, int limit)
        {
            var all = new List<DeviceGps>();
            // Both bounds are exclusive; ObjectId.Parse throws on a string that is not a valid
            // ObjectId.
            var query = Query.And(
                Query.GT(PropertyName(x => x.ID, false), ObjectId.Parse(afterId)),
                Query.LT(PropertyName(x => x.ID, false), ObjectId.Parse(beforeId)));
            var result = MongoSelect(query, limit);
            // The sort runs after the fetch, so it orders only the documents that MongoSelect
            // returned under limit.
            all = result.OrderBy(x => x.ID).ToList();
            return all;
        }

        internal void CreateIndexes()
        {
        }

    }
}
