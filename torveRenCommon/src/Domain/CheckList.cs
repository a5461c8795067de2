/*
 * A checklist template stored in MongoDB: an owner, the group ids and driver-group ids it applies
 * to, its items, and its scheduling and requirement settings. The constructor builds one from raw
 * input by parsing the owner id string into an ObjectId and decoding the two group lists from JSON
 * array strings; all other arguments are copied as given. NameFormatted and the two name lists are
 * BsonIgnore, so they are never stored: NameFormatted is computed from Name, and the name lists
 * stay null unless set.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class CheckList
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public List<string>? GroupsId { get; set; }

        [BsonIgnoreIfNull]
        public List<string>? DriverGroupsId { get; set; }

        [BsonIgnoreIfNull]
        public List<CheckListItem> Items { get; set; }

        /// <summary>
        /// Non-nullable ints and bools here are never null, so BsonIgnoreIfNull does not omit them
        /// and they are always written.
        /// </summary>
        [BsonIgnoreIfNull]
        public int Periodicity { get; set; }

        /// <summary>
        /// Reads Name directly, so a null Name throws NullReferenceException here.
        /// </summary>
        [BsonIgnore]
        public string NameFormatted => Name.ToUpper();

        [BsonIgnore]
        public List<string>? GroupsName { get; set; }

        [BsonIgnore]
        public List<string>? DriverGroupsName { get; set; }

        [BsonIgnoreIfNull]
        public int AdvanceDays { get; set; }

        [BsonIgnoreIfNull]
        public bool PhotoIsRequired { get; set; }

        [BsonIgnoreIfNull]
        public bool OdometerIsRequired { get; set; }

        [BsonIgnoreIfNull]
        public bool CanHaveMultiChecklist { get; set; }
        [BsonIgnoreIfNull]
        public bool BoolDeletedOldChecklist { get; set; }
        [BsonIgnoreIfNull]
        public bool BoolAutomaticCompletion { get; set; }
        [BsonIgnoreIfNull]
        public bool BoolAutomaticOdometer { get; set; }

        [BsonIgnoreIfNull]
        public int? AlertForAutomaticOdometer { get; set; }

        [BsonIgnoreIfNull]
        public EnumChecklistPeriodicityType PeriodicityType { get; set; }

        [BsonIgnoreIfNull]
        public DayOfWeek? DayOfWeek { get; set; }

        /// <summary>
        /// Left out of the document while null; the constructor defaults it to null when the caller
        /// omits it.
        /// </summary>
        [BsonIgnoreIfNull]
        public TimeSpan? TimeOfDay { get; set; }

        [BsonIgnoreIfNull]
        public bool IsDeleted { get; set; }

        [BsonIgnoreIfNull]
        public string? UpdateUserID { get; set; }
        [BsonIgnoreIfNull]
        public string? UpdateUserName { get; set; }

        /// <summary>
        /// Stored as the enum's integer value rather than its name, so reordering or renumbering
        /// the enum changes how existing documents read back.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(MongoDB.Bson.BsonType.Int32)]
        public EnumFipeType? DeviceType { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(MongoDB.Bson.BsonType.Int32)]
        public EnumFipeSubType? DeviceSubType { get; set; }

        /// <summary>
        /// ObjectId.Parse throws FormatException unless userId is a 24-digit hex string.
        /// JsonConvert throws on malformed JSON. For the input "null" it returns null, which leaves
        /// the list null and omitted from the document. For example, groupsList ["a","b"] yields a
        /// list of two ids. The items list is kept by reference, not copied.
        /// </summary>
        public CheckList(string userId, string name, string groupsList, string driversList, List<CheckListItem> items, int periodicity, bool photoIsRequired, bool odometerIsRequired, bool canHaveMultiChecklist, bool boolDeletedOldChecklist,EnumChecklistPeriodicityType periodicityType, DayOfWeek? dayOfWeek, bool isDeleted, bool boolAutomaticCompletion, bool boolAutomaticOdometer, int? alertForAutomaticOdometer, EnumFipeType? deviceType, EnumFipeSubType? deviceSubType, string? updateUserID = null, string? updateUserName = null, TimeSpan? timeOfDay = null)
        {
            this.Name = name;
            this.UserId = ObjectId.Parse(userId);
            this.GroupsId = JsonConvert.DeserializeObject<List<string>>(groupsList);
            this.DriverGroupsId = JsonConvert.DeserializeObject<List<string>>(driversList);
            this.Items = items;
            this.Periodicity = periodicity;
            this.PhotoIsRequired = photoIsRequired;
            this.OdometerIsRequired = odometerIsRequired;
            this.CanHaveMultiChecklist = canHaveMultiChecklist;
            this.BoolDeletedOldChecklist = boolDeletedOldChecklist;
            this.PeriodicityType = periodicityType;
            this.DayOfWeek = dayOfWeek;
            this.IsDeleted = isDeleted;

            this.BoolAutomaticCompletion = boolAutomaticCompletion;
            this.BoolAutomaticOdometer = boolAutomaticOdometer;
            this.AlertForAutomaticOdometer = alertForAutomaticOdometer;

            this.DeviceType = deviceType;
            this.DeviceSubType = deviceSubType;

            this.UpdateUserID = updateUserID; 
            this.UpdateUserName = updateUserName;
            this.TimeOfDay = timeOfDay;
        }
    }

}
