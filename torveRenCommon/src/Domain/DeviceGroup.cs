/*
 * Models a user's group of devices as a MongoDB document. Only the ID, owning user, name, device
 * id strings and an optional color are persisted. The BsonIgnore members are filled in memory and
 * never stored: the resolved device objects, a fleet policy name and the alert area ids.
 * NameFormatted derives a compact name from Name, and Clone returns a shallow copy.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using _torveRen.Common.NewtonsoftConverter;

namespace _torveRen.Common.Domain
{
    public class DeviceGroup : ICloneable
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID { get; set; }

        /// <summary>
        /// Recomputed from ID on every read and excluded from the stored document.
        /// </summary>
        [BsonIgnore]
        public string ID_String => ID.ToString();

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID_User { get; set; }

        [Obsolete] [BsonIgnoreIfNull] public string RiskManagementUserId { get; set; }

        [BsonRequired] public string Name { get; set; }

        [BsonIgnore]
        public string NameFormatted
        {
            get
            {
                string name = "";

                if (string.IsNullOrEmpty(Name))
                {
                    return name;
                }

                // The (?i) flag makes the listed accented letters match in either case. Any
                // character that is not a digit, a letter from this set or whitespace is dropped,
                // and the next step removes plain spaces, so "Frota Sul-01!" becomes "FrotaSul01".
                // Tabs and other whitespace kept by \s stay, because only ' ' is replaced.
                string pattern = @"(?i)[^0-9a-záéíóúàèìòùâêîôûãõç\s]", replacement = "";

                Regex rgx = new(pattern);
                name = rgx.Replace(Name, replacement);
                name = name.Replace(" ", string.Empty);

                return name;
            }
        }

        [BsonIgnore]
        public string FleetPolicyName { get; set; }

        [BsonRequired] public List<string> Devices { get; set; }

        [BsonIgnore]
        public List<Device> DevicesList { get; set; }

        [BsonIgnoreIfNull]
        public string? Color { get; set; }

        [BsonIgnore]
        public List<string> AreasIdToShowAlert { get; set; }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the Devices, DevicesList and
        /// AreasIdToShowAlert lists with the original, and adding to one clone's list changes the
        /// other.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
