/*
 * Records diagnostics for one device referenced by ObjectId: the current DeviceDiagnosticInfo in
 * Diagnostic, a list of them in DiagnosticHistory, and vehicle details in DeviceInfo. UserName and
 * UserClassification are not stored.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class DeviceDiagnostic
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId DeviceId { get; set; }
        /// <summary>
        /// BsonElement without BsonIgnoreIfNull writes a null value when the time is unset instead
        /// of leaving the element out.
        /// </summary>
        [BsonElement, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastUpdatedTime { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId? UserId { get; set; }
        [BsonIgnore]
        public string UserName { get; set; }
        [BsonIgnore]
        public string UserClassification { get; set; }
        [BsonIgnoreIfNull]
        public bool IsActive { get; set; }
        [BsonIgnore, Obsolete]
        public ObjectId? TicketId { get; set; }
        [BsonIgnoreIfNull]
        public DeviceDiagnosticVehicleInfo DeviceInfo { get; set; }
        [BsonIgnoreIfNull]
        public DeviceDiagnosticInfo Diagnostic { get; set; }
        [BsonIgnoreIfNull]
        public List<DeviceDiagnosticInfo> DiagnosticHistory { get; set; }
    }
}
