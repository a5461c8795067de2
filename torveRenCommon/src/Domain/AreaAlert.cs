using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Document format for Area Alert
    /// </summary>
    public class AreaAlert
    {
        /// <summary>
        /// Identifier of this type
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Identification of the owner of this alert (or group)
        /// </summary>
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// Name of the alert type to be searched, as it is informed by user
        /// </summary>
        [BsonRequired]
        public string Name { get; set; }

        /// <summary>
        /// This is a comment informed by user, to give some detail
        /// </summary>
        [BsonIgnoreIfNull]
        public string Description { get; set; }

        /// <summary>
        /// A list of the areas used in this alert
        /// </summary>
        [BsonRequired]
        public List<AreaAlertType> Areas { get; set; }

        /// <summary>
        /// If it is NULL or Count == 0 all devices will be verified
        /// </summary>
        [BsonIgnoreIfNull]
        public List<string> Devices { get; set; }

        /// <summary>
        /// Will provent alert without Device
        /// </summary>
        [BsonIgnoreIfNull]
        public bool DoVerifyDevicesToSendEmail { get; set; }

        /// <summary>
        /// Email addreses to send alert
        /// </summary>
        [BsonRequired]
        public List<string> Emails { get; set; }

        /// <summary>
        /// This will send an alert (like speed or stop) even for the devices outside any area
        /// </summary>
        [BsonIgnoreIfNull]
        public bool DoSendAlertWithOutsideAnyArea { get; set; }

        /// <summary>
        /// Date of creation. Not editable.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Alert creation time from UTC to local
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            // Assumes CreationTime is UTC and always converts to one fixed zone, whatever the
            // viewer's own zone.
            get { return DateTimeUtil.ToLocal(this.CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        /// <summary>
        /// Amount of area to be monitored
        /// </summary>
        [BsonIgnore]
        public int NumberOfAreas
        {
            // Throws when Areas is null, so every stored alert must carry a list.
            get { return this.Areas.Count; }
        }

        /// <summary>
        /// Amount of device to be monitored
        /// </summary>
        [BsonIgnore]
        public int NumberOfDevices
        {
            // A null Devices list counts as zero, which is the same as the "check all devices"
            // case described above.
            get { return this.Devices?.Count ?? 0; }
        }

        /// <summary>
        /// Emails in a string
        /// </summary>
        [BsonIgnore]
        public string Recipients
        {
            // Throws when Emails is null; an empty list gives an empty string.
            get { return string.Join(", ", this.Emails); }
        }
    }

    /// <summary>
    /// Document format for a alert based in a AreaType
    /// </summary>
    public class AreaAlertType
    {
        /// <summary>
        /// This is the id from AreaType, and the verification will be with this property. Can not be refreshed.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// This is the name from AreaType. It will be refreshed.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// If true this area is valid only for points
        /// </summary>
        public bool IsPoint { get; set; }

        /// <summary>
        /// This is the maximum amount of time to be expected by this vehicle inside of area
        /// </summary>
        public int MaxTimeOnMinutes { get; set; }

        /// <summary>
        /// This is the total time that the vehicle have spent in the last time out
        /// </summary>
        [BsonIgnoreIfNull]
        public int TotalTimeOnMinutes { get; set; }
    }
}
