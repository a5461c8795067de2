/*
 * Builds MongoDB aggregation pipelines over device position documents to produce report data: a
 * per-position history for one device, and per-device speed/RPM, CAN bus and temperature series
 * for several devices. Each report method assembles its stages as raw BsonDocuments, hands them to
 * MongoAggregate in a fixed order, then turns the result into JSON and deserializes it into the
 * report type, so the field names in the last stage must match that type's members.
 * AssignPositions moves stored data from one device id to another, handling metric records through
 * DeviceMetricProxy before rewriting ID_Device on positions.
 */
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {
        #region Public Methods

        /// <summary>
        /// Returns one entry per matching position, sorted by time. deviceId must be a valid
        /// ObjectId string, or ObjectId.Parse throws before any query runs. The ignition argument
        /// is an exclusion, not a filter: with ignition = 1, positions whose DeviceInput.Ignition
        /// is 1 are dropped; with the default null, the $ne null test drops positions where
        /// Ignition is null or missing.
        /// </summary>
        public List<DeviceReportHistoryData> GetHistoryReport(string deviceId, Interval interval, int speed,
            int? ignition = null, bool isNorvelixCompany = false)
        {
            // All conditions are ANDed. Speed uses $gte, so speed = 0 admits every non-negative
            // speed. Both interval ends are inclusive, so a position stamped exactly at
            // interval.End is kept.
            var matchPipelineStageDefinition = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                    {
                        {"ID_Device", new BsonDocument {{"$eq", ObjectId.Parse(deviceId)}}},
                        {"Speed", new BsonDocument {{"$gte", speed}}},
                        {
                            "CreationTime", new BsonDocument
                            {
                                {"$gte", interval.Start},
                                {"$lte", interval.End}
                            }
                        },
                        {"DeviceInput.Ignition", new BsonDocument {{"$ne", ignition}}}
                    }
                }
            };

            // Renames _id to GpsId and lifts nested fields from DeviceEvent, DeviceInput,
            // DeviceCanBus and DeviceLinearInput to top-level names. A source path that is absent
            // on a document leaves that field out of the projected document rather than setting it
            // to null.
            var projectPipelineStageDefinition = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                    {
                        {"GpsId", "$_id"},
                        {"DriverId", "$DriverId"},
                        {"Speed", "$Speed"},
                        {"IsMoving", "$IsMoving"},
                        {"Location", "$Location"},
                        {"OverSpeed", "$DeviceEvent.OverSpeed"},
                        {"SpeedExceed20s", "$DeviceEvent.SpeedExceed20s"},
                        {"PointOfInterest", "$PointOfInterest"},
                        {"GeoFence", "$GeoFence"},
                        {"Ignition", "$DeviceInput.Ignition"},
                        {"CreationTime", "$CreationTime"},
                        {"Latitude", "$Latitude"},
                        {"Longitude", "$Longitude"},
                        {"DeviceComm", "$DeviceComm"},
                        {"CellMcc", "$CellMcc"},
                        {"CellMnc", "$CellMnc"},
                        {"EngineRunning", "$EngineRunning"},
                        {"IsRaining", "$DeviceInput.IsRaining"},
                        {"IsOnline", "$DeviceEvent.IsGprsConnectionValid"},
                        {"Odometer", "$DeviceCanBus.Odometer"},
                        {"Hourmeter", "$DeviceCanBus.Hourmeter"},
                        {"Rpm", "$DeviceCanBus.Rpm"},
                        {"FuelLevel", "$DeviceCanBus.FuelLevel"},
                        {"AdBlueLvl", "$DeviceCanBus.AdBlueLvl"},
                        {"PowerSupply", "$DeviceLinearInput.PowerSupply"},
                        {"Edn2", "$DeviceInput.Edn2"}
                    }
                }
            };

            // Groups on GpsId, the original _id, so each group holds exactly one document. $max
            // over a single value returns that value, so this stage restores _id and otherwise
            // passes every projected field through unchanged. A field added to the project stage
            // also has to be added here, or it is lost before deserialization.
            var groupPipelineStageDefinition = new BsonDocument
            {
                {
                    "$group",
                    new BsonDocument
                    {
                        {"_id", "$GpsId"},
                        {"DriverId", new BsonDocument {{"$max", "$DriverId"}}},
                        {"Speed", new BsonDocument {{"$max", "$Speed"}}},
                        {"EngineRunning", new BsonDocument {{"$max", "$EngineRunning"}}},
                        {"Ignition", new BsonDocument {{"$max", "$Ignition"}}},
                        {"IsRaining", new BsonDocument {{"$max", "$IsRaining"}}},
                        {"Latitude", new BsonDocument {{"$max", "$Latitude"}}},
                        {"Longitude", new BsonDocument {{"$max", "$Longitude"}}},
                        {"CreationTime", new BsonDocument {{"$max", "$CreationTime"}}},
                        {"IsMoving", new BsonDocument {{"$max", "$IsMoving"}}},
                        {"Location", new BsonDocument {{"$max", "$Location"}}},
                        {"OverSpeed", new BsonDocument {{"$max", "$OverSpeed"}}},
                        {"SpeedExceed20s", new BsonDocument {{"$max", "$SpeedExceed20s"}}},
                        {"PointOfInterest", new BsonDocument {{"$max", "$PointOfInterest"}}},
                        {"GeoFence", new BsonDocument {{"$max", "$GeoFence"}}},
                        {"DeviceComm", new BsonDocument {{"$max", "$DeviceComm"}}},
                        {"IsOnline", new BsonDocument {{"$max", "$IsOnline"}}},
                        {"CellMcc", new BsonDocument {{"$max", "$CellMcc"}}},
                        {"CellMnc", new BsonDocument {{"$max", "$CellMnc"}}},
                        {"Odometer", new BsonDocument {{"$max", "$Odometer"}}},
                        {"Hourmeter", new BsonDocument {{"$max", "$Hourmeter"}}},
                        {"PowerSupply", new BsonDocument {{"$max", "$PowerSupply"}}},
                        {"Edn2", new BsonDocument {{"$max", "$Edn2"}}},
                        {"Rpm", new BsonDocument {{"$max", "$Rpm"}}},
                        {"FuelLevel", new BsonDocument {{"$max", "$FuelLevel"}}},
                        {"AdBlueLvl", new BsonDocument {{"$max", "$AdBlueLvl"}}},
                    }
                }
            };

            // $group does not keep input order, so sorting is needed after it; ascending
            // CreationTime puts a 10:00 position before a 10:05 one.
            var sortPipelineStageDefinition = new BsonDocument
            {
                {
                    "$sort", new BsonDocument
                    {
                        {"CreationTime", 1}
                    }
                }
            };

            // Group reads the projected name GpsId, so project must precede it, and sort must
            // follow group to give an ordered result.
            var result = MongoAggregate(matchPipelineStageDefinition, projectPipelineStageDefinition,
                groupPipelineStageDefinition, sortPipelineStageDefinition);

            // The round trip through JSON lets BsonSerializer map the aggregate output onto
            // DeviceReportHistoryData by field name.
            return BsonSerializer.Deserialize<List<DeviceReportHistoryData>>(result.ToJson());
        }

        /// <summary>
        /// Returns one entry per device that has at least one position in the interval; devices
        /// with none are absent. An empty devices list gives an empty $in array, which matches
        /// nothing. Each id is parsed with ObjectId.Parse, so one malformed id throws for the whole
        /// call.
        /// </summary>
        public List<DeviceReportSpeedRpmDataNew> GetSpeedRpmReport(List<string> devices, Interval interval)
        {   
            var matchPipelineStageDefinition = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                    {
                        {"ID_Device", new BsonDocument { { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) } }},
                        {
                            "CreationTime", new BsonDocument
                            {
                                {"$gte", interval.Start},
                                {"$lte", interval.End}
                            }
                        }
                    }
                }
            };
            
            // Rpm is read from DeviceLinearInput.Rpm here, whereas the history report reads it
            // from DeviceCanBus.Rpm.
            var projectPipelineStageDefinition = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                    {
                        {"GpsId", "$_id"},
                        {"DeviceId","$ID_Device"},
                        {"Speed", "$Speed"},
                        {"Rpm", "$DeviceLinearInput.Rpm"},
                        {"CreationTime", "$CreationTime"},
                        {"Latitude", "$Latitude"},
                        {"Longitude", "$Longitude"},
                        { "Location", "$Location" },
                    }
                }
            };

            // Collects every position of a device into its values array. $push appends in the
            // order documents reach this stage, which is why the sort runs first.
            var groupPipelineStageDefinition = new BsonDocument
            {
                {
                    "$group",
                    new BsonDocument
                    {
                        {"_id", "$DeviceId"},
                        {"values", new BsonDocument
                        {
                            {"$push",new BsonDocument
                            {
                                {"GpsId", "$GpsId"},
                                {"Speed", "$Speed"},
                                {"Rpm", "$Rpm"},
                                {"Latitude", "$Latitude"},
                                {"Longitude", "$Longitude"},
                                {"CreationTime", "$CreationTime"},
                                { "Location", "$Location" }
                            } }
                        } }
                    }
                }
            };

            // Sorting before the group orders each device's values array by ascending time; the
            // order of the device entries themselves is not fixed by this pipeline.
            var sortPipelineStageDefinition = new BsonDocument
            {
                {
                    "$sort", new BsonDocument
                    {
                        {"CreationTime", 1}
                    }
                }
            };

            // Stage order is match, project, sort, group. Group reads the projected names DeviceId
            // and GpsId, so project has to run before it.
            var result = MongoAggregate(matchPipelineStageDefinition, projectPipelineStageDefinition,
                sortPipelineStageDefinition, groupPipelineStageDefinition);

            // Field names pushed into values must match DeviceReportSpeedRpmDataNew and its nested
            // item type for deserialization to fill them.
            return BsonSerializer.Deserialize<List<DeviceReportSpeedRpmDataNew>>(result.ToJson());
        }

        /// <summary>
        /// Returns one entry per device with its raw positions in the interval. With
        /// doIncludeAllPositions true (the default) every position is included; with false, only
        /// positions whose DeviceCanBus is present and not null.
        /// </summary>
        public List<DeviceTelemetryCanBusData> GetCanBusReport(List<string> devices, Interval interval,
            bool doIncludeAllPositions = true)
        {
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            // The two match documents differ only in the DeviceCanBus condition; $ne null excludes
            // both missing and null subdocuments.
            var matchPipelineStageDefinition = !doIncludeAllPositions ? new BsonDocument
            {
                {
                    "$match", new BsonDocument
                    {
                        {"ID_Device", new BsonDocument { { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) } }},
                        {
                            "CreationTime", new BsonDocument
                            {
                                {"$gte", interval.Start},
                                {"$lte", interval.End}
                            }
                        },
                        {"DeviceCanBus", new BsonDocument {{"$ne", BsonNull.Value}}}
                    }
                }
            } : new BsonDocument
            {
                {
                    "$match", new BsonDocument
                    {
                        {"ID_Device", new BsonDocument { { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) } }},
                        {
                            "CreationTime", new BsonDocument
                            {
                                {"$gte", interval.Start},
                                {"$lte", interval.End}
                            }
                        }
                    }
                }
            };


            // No project stage runs, so the group reads source paths directly: _id becomes GpsId
            // and DeviceInput.Ignition becomes Ignition. DeviceCanBus is pushed as the whole
            // subdocument. No stage sorts by CreationTime, so values follow the order in which the
            // match stage yields documents.
            var groupPipelineStageDefinition = new BsonDocument
            {
                {
                    "$group",
                    new BsonDocument
                    {
                        {"_id", "$ID_Device"},
                        {
                            "values", new BsonDocument
                            {
                                {
                                    "$push", new BsonDocument
                                    {
                                        {"GpsId", "$_id"},
                                        {"Ignition", "$DeviceInput.Ignition"},
                                        {"DeviceCanBus", "$DeviceCanBus"},
                                        {"Latitude", "$Latitude"},
                                        {"Longitude", "$Longitude"},
                                        {"CreationTime", "$CreationTime"},
                                    }
                                }
                            }
                        }
                    }
                }
            };
            
            // Only two stages are passed: match, then group.
            var result = MongoAggregate(matchPipelineStageDefinition, groupPipelineStageDefinition);
            string finalResult = result.ToJson();
            stopWatch.Stop();
            // Deserializes into DeviceTelemetryCanBusData, which must accept the whole
            // DeviceCanBus subdocument as pushed.
            return BsonSerializer.Deserialize<List<DeviceTelemetryCanBusData>>(finalResult);
        }

        /// <summary>
        /// Returns one entry per device, holding only positions in the interval whose transmission
        /// reason is in eventTypes. Devices with no such positions are absent, and an empty devices
        /// list yields an empty result.
        /// </summary>
        public List<DeviceReportTemperatureData> GetTemperatureReport(List<string> devices, Interval interval)
        {
            // Only positions whose DeviceComm.TransmissionReason equals one of these two values
            // pass the match.
            var eventTypes = new List<int> {75, 28};

            var matchPipelineStageDefinition = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                    {
                        {"ID_Device", new BsonDocument { { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) } }},
                        {
                            "CreationTime", new BsonDocument
                            {
                                {"$gte", interval.Start},
                                {"$lte", interval.End}
                            }
                        },
                        {"DeviceComm.TransmissionReason",  new BsonDocument { { "$in", BsonValue.Create(eventTypes) } }}
                    }    
                }
            };

            // Flattens DeviceLinearInput and DeviceInput fields to top-level names; Odometer here
            // comes from DeviceLinearInput, not DeviceCanBus as in the history report. EventType
            // is read from a top-level field, separate from the TransmissionReason used for
            // matching.
            var projectPipelineStageDefinition = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                    {
                        {"GpsId", "$_id"},
                        {"DeviceId","$ID_Device"},
                        {"Speed", "$Speed"},
                        {"Rpm", "$DeviceLinearInput.Rpm"},
                        {"CreationTime", "$CreationTime"},
                        {"Latitude", "$Latitude"},
                        {"Longitude", "$Longitude"},
                        {"EngineRunning", "$EngineRunning"},
                        {"EventType", "$EventType"},
                        {"Ignition", "$DeviceInput.Ignition"},
                        {"Temperature1", "$DeviceLinearInput.Temperature1"},
                        {"Temperature2", "$DeviceLinearInput.Temperature2"},
                        {"Odometer", "$DeviceLinearInput.Odometer"},
                        {"PowerSupply", "$DeviceLinearInput.PowerSupply"},
                    }
                }
            };
            
            // Groups by device and pushes each projected position into values; with no sort stage,
            // the order inside values is not set by CreationTime.
            var groupPipelineStageDefinition = new BsonDocument
            {
                {
                    "$group",
                    new BsonDocument
                    {
                        {"_id", "$DeviceId"},
                        {"values", new BsonDocument
                        {
                            {"$push",new BsonDocument
                            {
                                {"GpsId", "$GpsId"},
                                {"Speed", "$Speed"},
                                {"Rpm", "$Rpm"},
                                {"Latitude", "$Latitude"},
                                {"Longitude", "$Longitude"},
                                {"EngineRunning", "$EngineRunning"},
                                {"EventType", "$EventType"},
                                {"Ignition", "$Ignition"},
                                {"Temperature1", "$Temperature1"},
                                {"Temperature2", "$Temperature2"},
                                {"CreationTime", "$CreationTime"},
                                {"Odometer", "$Odometer"},
                                {"PowerSupply", "$PowerSupply"},
                            } }
                        } }
                    }
                }
            };
            
            // Project must come before group, since the group reads the projected names DeviceId,
            // GpsId and the flattened fields.
            var result = MongoAggregate(matchPipelineStageDefinition, projectPipelineStageDefinition, groupPipelineStageDefinition);

            return BsonSerializer.Deserialize<List<DeviceReportTemperatureData>>(result.ToJson());
        }

        /// <summary>
        /// Transfers data from oldDeviceId to newDeviceId. Metric records are handled first, with
        /// RemoveAll on the new id and then Replace from old to new, and only after that are
        /// positions re-pointed.
        /// </summary>
        public void AssignPositions(string newDeviceId, string oldDeviceId)
        {
            // A new DeviceMetricProxy is created for each call to carry out the metric steps.
            DeviceMetricProxy deviceMetricDataProxy = new DeviceMetricProxy();
            deviceMetricDataProxy.RemoveAll(newDeviceId);
            deviceMetricDataProxy.Replace(oldDeviceId, newDeviceId);

            // Filters on ID_Device equal to the old id and sets it to the new id, using the same
            // PropertyName expression for both so they target the same field. Both ids are parsed
            // here only after the metric calls have already run, so a malformed id throws at this
            // point, after those calls.
            MongoUpdate(Query.EQ(PropertyName(x => x.ID_Device), ObjectId.Parse(oldDeviceId)),
                Update.Set(PropertyName(x => x.ID_Device), ObjectId.Parse(newDeviceId)));
        }
        #endregion
    }
}
