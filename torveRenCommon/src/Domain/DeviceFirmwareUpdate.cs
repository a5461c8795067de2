using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// This class is used to register requests made to make a firmware update on a device
    /// </summary>
    public class DeviceFirmwareUpdate
    {
        /// <summary>
        /// The ObjectId carries its own creation second, so the request time can be read from Id
        /// without a separate field.
        /// </summary>
        [BsonId]
        /// <summary>
        /// First we need to know the create time of this request
        /// </summary>
        /// <value></value>
        public ObjectId Id { get; set; }
        /// <summary>
        /// Which device should have its firmware updated
        /// </summary>
        /// <value></value>
        public ObjectId DeviceId { get; set; }
        /// <summary>
        /// Which user requested
        /// </summary>
        /// <value></value>
        public ObjectId RequestByUserId { get; set; }
        /// <summary>
        /// When was sent
        /// </summary>
        /// <value></value>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime WhenUtc { get; set; }
        /// <summary>
        /// What was the Old subtype, before update
        /// </summary>
        /// <value></value>
        [BsonRepresentation(BsonType.Int32)]
        public EnumFipeSubType? OldSubType { get; set; }
        /// <summary>
        /// What was the OldBrand, before update
        /// </summary>
        /// <value></value>
        public string? OldBrand { get; set; }
        /// <summary>
        /// What was the OldModel, before update
        /// </summary>
        /// <value></value>
        public string? OldModel { get; set; }
        /// <summary>
        /// What wass the OldYearModel, before update
        /// </summary>
        /// <value></value>
        public int? OldYearModel { get; set; }
        /// <summary>
        /// How the subtype should be after update
        /// </summary>
        /// <value></value>
        [BsonRepresentation(BsonType.Int32)]
        public EnumFipeSubType NewSubType { get; set; }
        /// <summary>
        /// How the Brand should be after update
        /// </summary>
        /// <value></value>
        public string NewBrand { get; set; }
        /// <summary>
        /// How the Model should be after update
        /// </summary>
        /// <value></value>
        public string NewModel { get; set; }
        /// <summary>
        /// How the YearModel should be after update
        /// </summary>
        /// <value></value>
        public int NewYearModel { get; set; }
        /// <summary>
        /// When the device has changed from old to new firmware
        /// </summary>
        /// <value></value>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? StartUpdateUtc { get; set; }
        /// <summary>
        /// When the update has finished
        /// </summary>
        /// <value></value>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? FinishUpdateUtc { get; set; }
        /// <summary>
        /// Process status
        /// </summary>
        /// <value></value>
        [BsonRepresentation(BsonType.Int32)]
        public EnumDeviceFirmwareUpdate Status { get; set; }
        /// <summary>
        /// Id as string; setting it parses the value into Id.
        /// </summary>
        /// <value></value>
        [BsonIgnore]
        public string IdAsString
        {
            // Returns the 24-character hex form; an empty Id gives all zeros rather than null.
            get => Id.ToString();
            // ObjectId.Parse throws on null or on text that is not a 24-character hex string, so
            // callers binding this from input must validate first.
            set => Id = ObjectId.Parse(value);
        }
    }
}
