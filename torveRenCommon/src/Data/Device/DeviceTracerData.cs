/*
 * A trace record of a device message, stored in MongoDB under short element names. The Seed and
 * Evt lists are kept out of Newtonsoft JSON output, where the comma-joined Seeds and Evts strings
 * stand in for them. Those strings are never stored. Time is likewise hidden from JSON and exposed
 * as LocalTime instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Data.Device
{
    public class DeviceTracerData
    {
        [BsonElement("_id")]
        public ObjectId Id { get; set; }

        [BsonElement("Idx")]
        public int Idx { get; set; }

        [BsonElement("Scn")]
        public int? Scn { get; set; }

        [BsonElement("Ntw")]
        public int? Ntw { get; set; }

        [BsonElement("Seed")]
        [JsonIgnore]
        public List<KeyValueData<int,int>> Seed { get; set; }

        [BsonIgnore]
        public string Seeds => Seed == null ? null : string.Join(separator: ",", values: Seed.Select(selector: x => $"S{x.Key}: {x.Value}"));

        [BsonElement("Evt")]
        [JsonIgnore]
        public List<EnumBelbeVikEvent> Evt { get; set; }

        [BsonIgnore]
        public string Evts => Evt == null ? null : string.Join(separator: ",", values: Evt.Select(selector: x => x.ToString()));

        [BsonElement("Speed")]
        public double? Speed { get; set; }

        [BsonElement("Rpm")]
        public double? Rpm { get; set; }

        [BsonElement("Ign")]
        public int Ign { get; set; }

        [BsonElement("Lat")]
        public double Lat { get; set; }

        [BsonElement("Lng")]
        public double Lng { get; set; }

        [BsonElement("Time")]
        [JsonIgnore]
        public DateTime Time { get; set; }

        [BsonIgnore]
        public DateTime LocalTime => DateTimeUtil.ToLocal(Time, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
