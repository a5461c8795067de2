/*
 * Queries device telemetry in MongoDB through aggregation pipelines and returns per-day summaries,
 * per-device totals, or the list of days a device worked. Each method builds its pipeline stages
 * as BsonDocuments and passes them to the inherited MongoAggregate. It turns the result into JSON
 * and deserializes that JSON into result types. Stage order matters: filtering runs first, so the
 * later project and group stages only see matching documents.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>, IDeviceMetricTelemetry
    {
        /// <summary>
        /// Builds one row per device, area, parameter status and calendar day within the interval,
        /// with sums and averages taken over the unwound Parameters entries.
        /// </summary>
        public List<DeviceMetricTelemetryResumeByKeys> GetDeviceMetricTelemetrySummary(List<string> devicesList, Interval interval)
        {
            // Each id must be a 24-digit hex string, because the ObjectId constructor throws on
            // any other input. An empty list gives an empty $in, which matches nothing.
            var objectIds = new BsonArray().AddRange(devicesList.Select(u => new BsonObjectId(new ObjectId(u))));

            // The Parameters.DateTime condition applies to an array, so a document passes if any
            // one of its Parameters entries falls in the range.
            var match = new BsonDocument
            {
                { "DeviceId", new BsonDocument
                    {
                        { "$in", objectIds }
                    }
                },
                { "DateTime", new BsonDocument
                   {
                        { "$gte", interval.Start },
                        { "$lte", interval.End }
                   }
                },
                {
                    "Parameters.DateTime", new BsonDocument
                    {
                        { "$gte", interval.Start },
                        { "$lte", interval.End }
                    }
                }    
            };

            // With preserveNullAndEmptyArrays set to false, documents with a missing or empty
            // Parameters array are dropped. The arrayIndex field is added but not used by the
            // group stage.
            var unwind = new BsonDocument
            {
                { "path", "$Parameters"},
                { "includeArrayIndex", "arrayIndex"},
                { "preserveNullAndEmptyArrays", new BsonBoolean(false) },
            };

            // Year, month and day come from the document's DateTime, not from each parameter's own
            // DateTime. Without a timezone, these operators work in UTC.
            var group = new BsonDocument
            {
                {"_id", new BsonDocument
                    {
                        { "Year", new BsonDocument { {"$year", "$DateTime"} } },
                        { "Month", new BsonDocument { {"$month", "$DateTime"} } },
                        { "Day", new BsonDocument { {"$dayOfMonth", "$DateTime"} } },
                        { "DeviceId", "$DeviceId" },
                        { "AreaId", "$AreaId" },
                        { "Status", "$Parameters.Status" },
                    }
                },
                { "AverageSpeed", new BsonDocument{ { "$avg", "$Parameters.Speed" }}},
                { "AverageRpm", new BsonDocument { { "$avg", "$Parameters.Rpm" }}},
                { "AverageSeed", new BsonDocument { { "$avg", "$Parameters.SeedAverage" } } },
                { "TotalFuelConsumption", new BsonDocument(new BsonDocument { { "$sum", "$Parameters.FuelConsumptionRelative" } })},
                { "TotalHarvest", new BsonDocument { { "$sum", "$Parameters.WeightTotalRelative" }}},
                { "AverageHarvest", new BsonDocument { { "$avg", "$Parameters.WeightAverageArea" } } },
                { "TotalArea", new BsonDocument(new BsonDocument { { "$sum", "$Parameters.TotalArea" } }) },
                { "TotalSprayVolume", new BsonDocument { { "$sum", "$Parameters.SprayTotalVolume" }}},
                { "AverageSprayFlow", new BsonDocument { { "$avg", "$Parameters.SprayFlow" } } },
                { "TotalHourmeter", new BsonDocument { { "$sum", "$Parameters.HourmeterRelative" }}},
                { "TotalHourmeterWorked", new BsonDocument { { "$sum", "$Parameters.HourmeterWorkedRelative" }}},
                { "TotalOdometer", new BsonDocument(new BsonDocument { { "$sum", "$Parameters.OdometerRelative" } }) },
                { "TimeElapsed", new BsonDocument(new BsonDocument { { "$sum", "$Parameters.TimeElapsed" } }) }
            };

            // This stage rescales two totals: a TotalArea of 25000 becomes 2.5, and a
            // TotalOdometer of 12500 becomes 12.5. TotalFuelConsumption and AverageHarvest are not
            // listed here, so the results do not carry them.
            var project = new BsonDocument
            {
                { "_id", 1 },
                { "TotalArea",  new BsonDocument { { "$divide", new BsonArray { "$TotalArea", 10000.0 }}}},
                { "TotalOdometer",  new BsonDocument { { "$divide", new BsonArray { "$TotalOdometer", 1000.0 }}}},
                { "TotalHarvest", 1 },
                { "TotalHourmeter", 1 },
                { "TotalHourmeterWorked", 1 },
                { "TotalSprayVolume", 1 },
                { "AverageSprayFlow", 1 },
                { "AverageSpeed", 1 },
                { "AverageRpm", 1 },
                { "AverageSeed", 1 },
                { "TimeElapsed", 1 },
            };
            // The stages run in the order listed: filter, unwind, group, then project.
            var jsonQueryResult = MongoAggregate(
                new BsonDocument { { "$match", match } },
                new BsonDocument { { "$unwind", unwind } },
                new BsonDocument { { "$group", group } },
                new BsonDocument { { "$project", project } }).ToJson();

            // Sorting happens in memory after deserialization. Rows are ordered by device, then by
            // year, month and day; rows that differ only in area or status keep no defined order
            // among themselves.
            var result = BsonSerializer.Deserialize<List<DeviceMetricTelemetryResumeByKeys>>(jsonQueryResult)
                .SetDeviceAreaName()
                .OrderBy(x => x.Group.DeviceId)
                .ThenBy(x => x.Group.Year)
                .ThenBy(x => x.Group.Month)
                .ThenBy(x => x.Group.Day)
                .ToList();
            
            return result;
        }

        /// <summary>
        /// Adds up a device's meter and total fields over the interval, for one area.
        /// </summary>
        public List<SummaryDeviceMetricTelemetry> GetSummaryDeviceMetricTelemetry(string deviceId, string areaId, Interval interval)
        {
            // Although this stage is declared first, it runs second. By then the match has already
            // used DateTime, so this stage can drop it.
            var projectDevice = new BsonDocument
            {   
                { "$project",  
                    new BsonDocument
                    {
                        { "DeviceId", "$DeviceId" },
                        { "AreaId", "$AreaId" },
                        { "Odometer", "$Odometer" },
                        { "FuelConsumption", "$FuelConsumption" },
                        { "HourmeterEngine", "$HourmeterEngine" },
                        { "HourmeterWorked", "$HourmeterWorked" },
                        { "SprayTotal", "$SprayTotal" },
                        { "TotalArea", "$TotalArea" },
                    }
                }
            };

            // Both ids are parsed with ObjectId.Parse, which throws on a malformed string before
            // any query runs.
            var matchDevice = new BsonDocument
            {
                { "$match",  
                    new BsonDocument
                    {
                        { "DeviceId", new BsonDocument
                            {
                                { "$eq", ObjectId.Parse(deviceId) }
                            }
                        },
                        { "AreaId", new BsonDocument
                            {
                                { "$eq", ObjectId.Parse(areaId) }
                            }
                        },
                        { "DateTime", new BsonDocument
                            {
                                { "$gte", interval.Start },
                                { "$lte", interval.End }
                            }   
                        },
                    }
                }
            };

            // The match already fixes a single device and area, so this stage yields at most one
            // group. $max on AreaId just carries that single area through.
            var group = new BsonDocument
            {
                { "$group",  
                    new BsonDocument
                    {
                        { "_id", "$DeviceId" },
                        { "AreaId", new BsonDocument { { "$max", "$AreaId" } } },
                        { "Odometer", new BsonDocument { { "$sum", "$Odometer" } } },
                        { "FuelConsumption", new BsonDocument { { "$sum", "$FuelConsumption" } } },
                        { "HourmeterEngine", new BsonDocument { { "$sum", "$HourmeterEngine" } } },
                        { "HourmeterWorked", new BsonDocument { { "$sum", "$HourmeterWorked" } } },
                        { "SprayTotal", new BsonDocument { { "$sum", "$SprayTotal" } } },
                        { "TotalArea", new BsonDocument { { "$sum", "$TotalArea" } } },
                    }
                }
            };

            // The stages run as match, project, group, which is not the order they are declared
            // in.
            var jsonQueryResul = MongoAggregate(matchDevice, projectDevice, group).ToJson();

            // An empty aggregation result serializes as "[]", two characters long, so in that case
            // the method returns null instead of an empty list.
            if (jsonQueryResul.Length == 2)
                return null;
        
            var result = BsonSerializer.Deserialize<List<SummaryDeviceMetricTelemetry>>(jsonQueryResul);

            foreach (var item in result)
            {
                // The grouped documents have no interval field, so the requested interval is
                // copied onto each result for the caller.
                item.Interval = interval;
            }
             
            return result;

        }

        /// <summary>
        /// Returns one value per distinct calendar day on which the device logged positive worked
        /// hours. The method applies no date range, so every day on record for the device is
        /// included.
        /// </summary>
        public List<long> GetWorkingDays(string deviceId)
        {   
            // This stage keeps only the UTC year, month and day of each matching document's
            // DateTime.
            var project = new BsonDocument
            {
                { "$project",  
                    new BsonDocument
                    {
                        { "Year", new BsonDocument { { "$year", "$DateTime" } } },
                        { "Month", new BsonDocument { { "$month", "$DateTime" } } },
                        { "Day", new BsonDocument { { "$dayOfMonth", "$DateTime" } } },
                    }
                }
            };

            // A HourmeterWorked of 0, or a missing value, fails $gt 0, so such records never count
            // as a working day.
            var match = new BsonDocument
            {
                { "$match",
                    new BsonDocument
                        {
                        { "DeviceId", 
                            new BsonDocument
                            {
                                { "$eq", ObjectId.Parse(deviceId) }
                            }
                        },

                        { "HourmeterWorked", 
                            new BsonDocument
                            {
                                { "$gt",  0 }
                            }
                        },

                    }
                }
            };

            // Grouping on the three date parts alone removes duplicates, so several records on the
            // same day collapse into a single output document.
            var group = new BsonDocument
            {
                { "$group", new BsonDocument
                    {
                        { "_id", new BsonDocument {
                                {"Year", "$Year"},
                                {"Month", "$Month"},
                                {"Day", "$Day"}
                            }
                        }
                    }
                }
            };

            // This runs the match, then the project, then the group.
            var mongoAggregate = MongoAggregate(match, project, group).ToJson();

            // Each grouped day is read as DeviceMetricWorkingDays, and its Time value is converted
            // to a long.
            var devicesWorkedHsDay = BsonSerializer.Deserialize<List<DeviceMetricWorkingDays>>(mongoAggregate)
                .Select(x => (long)x.Time)
                .ToList();
            
            return devicesWorkedHsDay;
        }
    }
}
