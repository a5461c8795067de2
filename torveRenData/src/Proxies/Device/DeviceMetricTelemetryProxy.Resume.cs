/*
 * Summarises device telemetry per device over a time window. GetResume runs a MongoDB aggregation
 * that keeps the listed devices' readings inside the window, unwinds them, and groups them by
 * device. The groups hold first and last reading times, summed area, distance, spray, weight and
 * fuel, working averages of speed and rpm, and seconds per position status. The JSON result is
 * deserialized into one summary per device. Each summary then gains a share of the reading before
 * the window, and its reported interval and total seconds are set from whether readings exist
 * before and after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Options;

namespace _torveRen.Data.Proxies.Device;

public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>, IDeviceMetricTelemetry
{
    /// <summary>
    /// Only devices with at least one reading inside the window get an entry. An empty device list
    /// gives an empty $in, which matches nothing and returns an empty list.
    /// </summary>
    public List<DeviceMetricTelemetryResumeByDevice> GetResume(List<string> devicesList, Interval interval)
    {
        // Each string must be a 24-digit hex ObjectId, or the ObjectId constructor throws before
        // any query runs.
        var deviceIds = new BsonArray().AddRange(devicesList.Select(u => new BsonObjectId(new ObjectId(u))));
        // Both the document time and each reading time must fall inside the window. The array
        // condition only selects documents; readings outside the window are dropped after the unwind.
        var deviceMatch = new BsonDocument {
            {"DeviceId", new BsonDocument { { "$in", deviceIds } } },
            { "DateTime", new BsonDocument { { "$gte", interval.Start }, { "$lte", interval.End }  } },
            { "Parameters.DateTime", new BsonDocument { { "$gte", interval.Start }, { "$lte", interval.End } } }
        };
        // With preserveNullAndEmptyArrays false, a document whose Parameters is missing or empty
        // yields no rows and so adds nothing to any group.
        var deviceUnwind = new BsonDocument { { "path", "$Parameters" }, { "includeArrayIndex", "arrayIndex" }, { "preserveNullAndEmptyArrays", new BsonBoolean(false) } };
        // The group key is the device id, so all readings of one device across many documents fold
        // into a single result.
        var deviceGroup = new BsonDocument { { "_id", "$DeviceId" } };
        // The pipeline has no sort stage, so $first and $last take the readings in whatever order
        // they reach the group.
        deviceGroup.Add("FirstDateTime", new BsonDocument {
            { "$first", "$Parameters.DateTime" }
        });
        deviceGroup.Add("LastDateTime", new BsonDocument {
            { "$last", "$Parameters.DateTime" }
        });
        // Unlike the four sums below, area is summed as stored, so zero or negative values also
        // count.
        deviceGroup.Add("AreaTotal", new BsonDocument {{
            "$sum", "$Parameters.TotalArea"
        }
    });
        // The $cond passes only values above zero. Zero, negative or null relative values add 0,
        // so a reading of -50 does not lower the total.
        deviceGroup.Add("OdometerTotal", new BsonDocument {
            { "$sum",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$gt", new BsonArray{ "$Parameters.OdometerRelative", 0 }}},
                            "$Parameters.OdometerRelative",
                            0
                        }
                    }
                }
            }
        });
        // Same positive-only rule as the odometer sum.
        deviceGroup.Add("SprayVolumeTotal", new BsonDocument {
            { "$sum",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$gt", new BsonArray{ "$Parameters.SprayTotalVolume", 0 }}},
                            "$Parameters.SprayTotalVolume",
                            0
                        }
                    }
                }
            }
        });

        // Same positive-only rule, applied to relative weight.
        deviceGroup.Add("WeightTotal", new BsonDocument {
            { "$sum",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$gt", new BsonArray{ "$Parameters.WeightTotalRelative", 0 }}},
                            "$Parameters.WeightTotalRelative",
                            0
                        }
                    }
                }
            }
        });
        // Same positive-only rule, applied to relative fuel consumption.
        deviceGroup.Add("FuelConsumptionTotal", new BsonDocument {
            { "$sum",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$gt", new BsonArray{ "$Parameters.FuelConsumptionRelative", 0 }}},
                            "$Parameters.FuelConsumptionRelative",
                            0
                        }
                    }
                }
            }
        });
        // Non-working readings give null, which $avg ignores, so the average covers only
        // OPERATION readings. With none it is null.
        deviceGroup.Add("SpeedWorkAvg", new BsonDocument {
            { "$avg",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$eq", new BsonArray{ "$Parameters.Status", EnumPositionStatus.OPERATION}}},"$Parameters.Speed",
                            BsonNull.Value
                        }
                    }
                }
            }
        });
        // Same OPERATION-only averaging as speed; a device with no working readings gets null.
        deviceGroup.Add("RpmWorkAvg", new BsonDocument {
            { "$avg",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$eq", new BsonArray{ "$Parameters.Status", EnumPositionStatus.OPERATION}}},"$Parameters.Rpm",
                            BsonNull.Value
                        }
                    }
                }
            }
        });
        // Each reading's TimeElapsed lands in at most one status bucket below. A status not listed
        // here is counted in none of them.
        deviceGroup.Add("TimeWorkedTotal", new BsonDocument {
            { "$sum",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$eq", new BsonArray{"$Parameters.Status", EnumPositionStatus.OPERATION}}},"$Parameters.TimeElapsed",
                            0
                        }
                    }
                }
            }
        });
        // Seconds from STOPPED readings, kept apart from STOPPED_OFF below.
        deviceGroup.Add("TimeStoppedTotal", new BsonDocument {
            { "$sum",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$eq", new BsonArray{"$Parameters.Status", EnumPositionStatus.STOPPED}}},
                            "$Parameters.TimeElapsed",
                            0
                        }
                    }
                }
            }
        });
        deviceGroup.Add("TimeStoppedOffTotal", new BsonDocument {
            { "$sum",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$eq", new BsonArray{ "$Parameters.Status", EnumPositionStatus.STOPPED_OFF}}},
                            "$Parameters.TimeElapsed",
                            0
                        }
                    }
                }
            }
        });
        deviceGroup.Add("TimeDisplacementTotal", new BsonDocument {
            { "$sum",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$eq", new BsonArray{ "$Parameters.Status", EnumPositionStatus.DISPLACEMENT}}},
                            "$Parameters.TimeElapsed",
                            0
                        }
                    }
                }
            }
        });
        deviceGroup.Add("TimeManeuverTotal", new BsonDocument {
            { "$sum",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$eq", new BsonArray{ "$Parameters.Status", EnumPositionStatus.MANEUVER}}},
                            "$Parameters.TimeElapsed",
                            0
                        }
                    }
                }
            }
        });

        // SYRUP_SUPPLY readings feed the total that the projection exposes as Times.SupplyTotal.
        deviceGroup.Add("TimeSupplyTotal", new BsonDocument {
            { "$sum",
                new BsonDocument {
                    {
                        "$cond",
                        new BsonArray {
                            new BsonDocument {{ "$eq", new BsonArray{ "$Parameters.Status", EnumPositionStatus.SYRUP_SUPPLY}}},
                            "$Parameters.TimeElapsed",
                            0
                        }
                    }
                }
            }
        });
        // Area is divided by 10000 and distance by 1000, so a summed area of 25000 becomes 2.5 and
        // 12500 of distance becomes 12.5. Times move under a nested Times object, and _id is kept
        // because a projection includes it by default.
        var deviceProjection = new BsonDocument {
            { "FirstDateTime", 1d },
            { "LastDateTime", 1d },
            { "AreaTotal", new BsonDocument { {
                "$divide", new BsonArray { "$AreaTotal", 10000d }
            } }},
            { "OdometerTotal", new BsonDocument { {
                "$divide", new BsonArray { "$OdometerTotal", 1000d }
            } }},
            { "WeightTotal", 1d },
            { "SprayVolumeTotal", 1d },
            { "FuelConsumptionTotal", 1d },
            { "SpeedWorkAvg", 1d },
            { "RpmWorkAvg", 1d },
            { "Times.WorkedTotal", "$TimeWorkedTotal" },
            { "Times.DisplacementTotal", "$TimeDisplacementTotal" },
            { "Times.ManeuverTotal", "$TimeManeuverTotal" },
            { "Times.StoppedTotal", "$TimeStoppedTotal" },
            { "Times.StoppedOffTotal", "$TimeStoppedOffTotal" },
            { "Times.SupplyTotal", "$TimeSupplyTotal" },
        };
        // Stage order matters. The first match narrows documents, unwind makes one row per
        // reading, the second match drops readings outside the window, then group and project
        // build the per-device totals.
        var docs = MongoAggregate(new[] {
            new BsonDocument
            {
                {"$match", deviceMatch},
            },
            new BsonDocument
            {
                {"$unwind", deviceUnwind},
            },
            new BsonDocument
            {
                {"$match", new BsonDocument { { "Parameters.DateTime", new BsonDocument { { "$gte", interval.Start }, { "$lte", interval.End } } } } },
            },
            new BsonDocument
            {
                {"$group", deviceGroup},
            },
            new BsonDocument
            {
                {"$project", deviceProjection},
            }
        }).ToJson();

        // The aggregation result is read back through its JSON text into the summary type, one
        // element per device group.
        var response = BsonSerializer.Deserialize<List<DeviceMetricTelemetryResumeByDevice>>(docs);
        foreach (var item in response)
        {
            // The document returned for the device and its first in-window time is taken as the
            // one before the window, and its last reading as the reading just before it.
            var priorDocument = GetPrior(item.DeviceId, item.FirstDateTime);
            // Either no document or an empty Parameters list leaves priorParameter null, and then
            // nothing is added.
            var priorParameter = priorDocument?.Parameters.LastOrDefault();
            if (priorParameter != null)
            {
                // priorSeconds is the gap from the prior reading to the first in-window reading.
                // currentSeconds is the part of that gap inside the window. For a prior reading at
                // 07:58, a window start of 08:00 and a first reading at 08:02, these are 240 and
                // 120, so proportion is 0.5.
                var priorSeconds = (item.FirstDateTime - priorParameter.DateTime).TotalSeconds;
                var currentSeconds = (item.FirstDateTime - interval.Start).TotalSeconds;
                var proportion = currentSeconds / priorSeconds;
                // STOPPED_OFF has no case here, so a prior reading in that status adds no time,
                // although its relative values below are still apportioned.
                switch (priorParameter.Status)
                {
                    // The in-window part of the gap is booked to the status of the prior reading;
                    // in the example, 120 seconds go to that status.
                    case EnumPositionStatus.DISPLACEMENT:
                        item.Times.DisplacementTotal += currentSeconds;
                        break;
                    case EnumPositionStatus.MANEUVER:
                        item.Times.ManeuverTotal += currentSeconds;
                        break;
                    case EnumPositionStatus.OPERATION:
                        item.Times.WorkedTotal += currentSeconds;
                        break;
                    case EnumPositionStatus.STOPPED:
                        item.Times.StoppedTotal += currentSeconds;
                        break;
                    case EnumPositionStatus.SYRUP_SUPPLY:
                        item.Times.SupplyTotal += currentSeconds;
                        break;
                }
                // The prior reading's relative values are scaled by proportion and divided by the
                // same 10000 and 1000 as the projection, so units match. With 400 of distance and
                // proportion 0.5 this adds 0.2. A null value makes the product null, and ?? 0 adds
                // nothing.
                item.OdometerTotal += (priorParameter.OdometerRelative / 1000 * proportion) ?? 0;
                item.AreaTotal += (priorParameter.TotalArea / 10000 * proportion) ?? 0;
                item.FuelConsumptionTotal += (priorParameter.FuelConsumptionRelative * proportion) ?? 0;
                item.SprayVolumeTotal += (priorParameter.SprayTotalVolume * proportion) ?? 0;
                item.WeightTotal += (priorParameter.WeightTotalRelative * proportion) ?? 0;
            }

            // The lookup for a following reading starts at the later of the window end and the
            // last in-window reading.
            var lastDateTime = interval.End > item.LastDateTime ? interval.End : item.LastDateTime;
            var nextDocument = GetNext(item.DeviceId, lastDateTime);
            // Only the existence of a next reading is used; none of its values are added to the
            // totals.
            var nextParameter = nextDocument?.Parameters?.FirstOrDefault();

            // The reported interval reaches out to the window start only when a prior reading
            // exists, otherwise it begins at the first in-window reading.
            var firtDateTime = priorParameter != null ? interval.Start : item.FirstDateTime;
            // The end likewise reaches the window end only when a next reading exists.
            var lastDateTime2 = nextParameter != null ? interval.End : item.LastDateTime;
            item.Interval = new Interval(firtDateTime, lastDateTime2);
            // For a 08:00–09:00 window with a prior reading, no next reading and a last reading at
            // 08:55, the interval is 08:00–08:55 and Total is 3300 seconds.
            item.Times.Total = (item.Interval.End - item.Interval.Start).TotalSeconds;
        }

        // Each summary in the returned list has been adjusted in place by the loop above.
        return response;
    }
}
