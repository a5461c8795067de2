/*
 * Computes per-device telemetry totals in MongoDB with a three-stage aggregation. The first stage
 * matches records by time window and by device ids, area ids or both. The second unwinds each
 * record's Parameters array, and the third groups by device. The grouped output is converted to
 * JSON and deserialized into DeviceSumHourmeterOdometer objects.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>,IDeviceMetricTelemetry
    {
        /// <summary>
        /// Both lists must be non-null, because their Count is read first. Each string must parse
        /// as an ObjectId, or ObjectId.Parse throws while the filter is being built. The interval
        /// bounds are inclusive at both ends ($gte and $lte).
        /// </summary>
        public List<DeviceSumHourmeterOdometer> GetTotals(List<string> devicesList, List<string> areasList, Interval interval)
        {
            BsonDocument matchStage;


            // Chooses the filter by which lists have entries: both, devices only, or areas only.
            // An empty list adds no condition rather than matching nothing, so passing only
            // devices ignores area entirely.
            if (devicesList.Count > 0 && areasList.Count > 0)
            {
                matchStage = new BsonDocument
                {
                    {
                        "$match", new BsonDocument
                        {
                            { "DateTime", new BsonDocument { { "$gte", interval.Start }, { "$lte", interval.End } } },
                            { "DeviceId", new BsonDocument { { "$in", BsonArray.Create(from device in devicesList select ObjectId.Parse(device)) } } },
                            { "AreaId", new BsonDocument { { "$in", BsonArray.Create(from area in areasList select ObjectId.Parse(area)) } } }
                        }
                    }
                };
            }else if (devicesList.Count > 0)
            {
                matchStage = new BsonDocument
                {
                    {
                        "$match", new BsonDocument
                        {
                            { "DateTime", new BsonDocument { { "$gte", interval.Start }, { "$lte", interval.End } } },
                            { "DeviceId", new BsonDocument { { "$in", BsonArray.Create(from device in devicesList select ObjectId.Parse(device)) } } }
                        }
                    }
                };
            }
            else if (areasList.Count > 0)
            {
                matchStage = new BsonDocument
                {
                    {
                        "$match", new BsonDocument
                        {
                            { "DateTime", new BsonDocument { { "$gte", interval.Start }, { "$lte", interval.End } } },
                            { "AreaId", new BsonDocument { { "$in", BsonArray.Create(from area in areasList select ObjectId.Parse(area)) } } }
                        }
                    }
                };
            }
            else
            {
                // With neither list given, the method returns null rather than an empty list, so
                // callers must check for null before iterating.
                return null;
            }
            // Etapa para desmembrar o array Parameters
            var unwindStage = new BsonDocument
    {
        { "$unwind", "$Parameters" }
    };

            // Etapa para agrupar por device e calcular os valores iniciais, finais e totais
            var groupStage = new BsonDocument
    {
        {
            "$group", new BsonDocument
            {
                { "_id", "$DeviceId" },
                { "HourmeterInitial", new BsonDocument { { "$min", "$Parameters.Hourmeter" } } },
                { "HourmeterFinal", new BsonDocument { { "$max", "$Parameters.Hourmeter" } } },
                { "HourmeterWorkedInitial", new BsonDocument { { "$min", "$Parameters.HourmeterWorked" } } },
                { "HourmeterWorkedFinal", new BsonDocument { { "$max", "$Parameters.HourmeterWorked" } } },
                { "OdometerInitial", new BsonDocument { { "$min", "$Parameters.Odometer" } } },
                { "OdometerFinal", new BsonDocument { { "$max", "$Parameters.Odometer" } } },
                { "FuelInitial", new BsonDocument { { "$min", "$Parameters.FuelConsumption" } } },
                { "FuelFinal", new BsonDocument { { "$max", "$Parameters.FuelConsumption" } } },
                { "TotalArea", new BsonDocument { { "$sum", "$Parameters.TotalArea" } } },
                { "TotalFuelConsumption", new BsonDocument { { "$sum", "$Parameters.FuelConsumptionRelative" } } },
                { "TotalVolume", new BsonDocument { { "$sum", "$Parameters.SprayTotalVolume" } } },

            }
        }
    };

            // The stages run in the order match, unwind, group, so $min, $max and $sum see
            // individual Parameters entries of matching records only. Records whose Parameters is
            // missing or empty are dropped by $unwind. Initial and final values are minimum and
            // maximum, not earliest and latest in time. For example, Hourmeter readings 105, 100
            // and 112 give 100 and 112. TotalArea entries 2.5 and 3 sum to 5.5, and missing or
            // non-numeric values add nothing.
            var result = BsonSerializer.Deserialize<List<DeviceSumHourmeterOdometer>>(MongoAggregate(new[] { matchStage, unwindStage, groupStage }).ToJson());
            return result;
        }

    }
}
