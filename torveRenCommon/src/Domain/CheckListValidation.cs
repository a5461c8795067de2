/*
 * A stored checklist filled in for a device and driver: its status, the answered items, an
 * odometer reading, rejection notes and lifecycle dates for creation, deadline, review, rejection,
 * end and deletion. Ids are strings in code but stored as BSON ObjectIds. Each UTC date has a
 * Local property that converts it to the fixed South America time zone enum. A matching Formatted
 * property renders that local time as dd/MM/yyyy HH:mm, or an empty string when the date is null.
 * The requirement flags repeat those of CheckList and sit on this document itself.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;

namespace _torveRen.Common.Domain
{
    public class CheckListValidation
    {
        [BsonId]
        [BsonRepresentation(BsonType.ObjectId)]
        public string? Id { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.ObjectId)]
        public string? DeviceId { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.ObjectId)]
        public string? UserId { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.ObjectId)]
        public string? CheckListId { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.ObjectId)]
        public string? DriverId { get; set; }

        /// <summary>
        /// Has no BsonIgnoreIfNull, so an unset UserName is written as a BSON null rather than left
        /// out; Name below behaves the same way.
        /// </summary>
        public string? UserName { get; set; }
        
        [BsonIgnoreIfNull]
        public List<string>? DriversGroups { get; set; }

        /// <summary>
        /// Embedded as full DeviceDriver subdocuments, while DriversGroups holds only id strings.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<DeviceDriver>? Drivers { get; set; }

        /// <summary>
        /// Gives an empty string when CheckListId is null, so callers need not have CheckListId set.
        /// </summary>
        [BsonIgnore]
        public string CheckListId_String => CheckListId ?? "";

        /// <summary>
        /// A non-nullable enum is never null, so Status is always written despite BsonIgnoreIfNull.
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumStatusCheckList Status { get; set; }

        [BsonIgnoreIfNull]
        public List<CheckListItem>? Items { get; set; }

        /// <summary>
        /// Always stored; the Utc option makes the driver hand back a UTC-kind value on read, which
        /// the Local properties rely on before converting.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public string? RejectionObservation { get; set; }
        
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DeadlineDate { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DeletedDate { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? RejectionDate { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// ?. carries a null EndDate through as null; LocalEndDateFormatted then turns that into
        /// "".
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalEndDate => EndDate?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// dd/MM/yyyy puts the day first and HH uses a 24-hour clock.
        /// </summary>
        [BsonIgnore]
        public string LocalEndDateFormatted => LocalEndDate?.ToString("dd/MM/yyyy HH:mm") ?? "";

        [BsonIgnore]
        public DateTime? LocalDeadlineDate => DeadlineDate?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        public string LocalDeadlineDateFormatted => LocalDeadlineDate?.ToString("dd/MM/yyyy HH:mm")??"";

        [BsonIgnore]
        public DateTime? LocalRejectionDate => RejectionDate?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        public string LocalRejectionDateFormatted => LocalRejectionDate?.ToString("dd/MM/yyyy HH:mm") ?? "";

        /// <summary>
        /// CreationTime is not nullable, so this always has a value and LocalCreationTimeFormatted
        /// never takes its empty-string fallback.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        public string LocalCreationTimeFormatted => LocalCreationTime?.ToString("dd/MM/yyyy HH:mm") ?? "";

        [BsonIgnoreIfNull]
        public bool PhotoIsRequired { get; set; }

        [BsonIgnoreIfNull]
        public bool OdometerIsRequired { get; set; }

        [BsonIgnoreIfNull]
        public bool BoolDeletedOldChecklist { get; set; }

        [BsonIgnoreIfNull]
        public bool CanHaveMultiChecklist { get; set; }

        [BsonIgnoreIfNull]
        public bool BoolAutomaticCompletion { get; set; }

        [BsonIgnoreIfNull]
        public bool BoolAutomaticOdometer { get; set; }

        [BsonIgnoreIfNull]
        public int? AlertForAutomaticOdometer { get; set; }

        /// <summary>
        /// Left out of the document while null, so a missing reading is distinct from a zero
        /// reading.
        /// </summary>
        [BsonIgnoreIfNull]
        public double? Odometer { get; set; }

        [BsonIgnoreIfNull]
        public string? UpdateUserID { get; set; }

        [BsonIgnoreIfNull]
        public string? UpdateUserName { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ReviewDate { get; set; }

        /// <summary>
        /// Follows the same pattern as the other dates: null when ReviewDate is null, else
        /// converted to the fixed zone.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalReviewDate => ReviewDate?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        public string LocalReviewDateFormatted => LocalReviewDate?.ToString("dd/MM/yyyy HH:mm") ?? "";
    }
}
