/*
 * Holds a MongoDB record linking a device to an installation date and a normalization status.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class TaskDeviceNormalizeInstallation
    {
        [BsonId]
        public ObjectId ID { get; set; }
        public ObjectId DeviceId { get; set; }
        public DateTime DateInstallation { get; set; }
        /// <summary>
        /// With no BsonRepresentation attribute, this enum is stored as its numeric value.
        /// </summary>
        public EnumDeviceNormalizeInstallation Status { get; set; }
    }
}
