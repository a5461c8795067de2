/*
 * One entry of a checklist, embedded in the item lists of the checklist documents. Id and UserId
 * are strings in code but stored as BSON ObjectIds, so a value set on either must be a valid
 * ObjectId string for the document to be written.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class CheckListItem
    {
        [BsonIgnoreIfNull]
        [BsonRepresentationAttribute(BsonType.ObjectId)]
        public string? Id { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentationAttribute(BsonType.ObjectId)]
        public string? UserId { get; set; }

        [BsonIgnore]
        public string? Id_String => Id?.ToString();

        [BsonIgnore]
        public string? UserId_String => UserId?.ToString();

        [BsonRequired]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public int? Order { get; set; }

        [BsonIgnoreIfNull]
        public bool PictureIsRequired { get; set; }

        [BsonIgnoreIfNull]
        public bool HasProblem { get; set; }

        [BsonIgnoreIfNull]
        public string? Observation { get; set; }

        [BsonIgnoreIfNull]
        public string? ImageUri { get; set; }

        [BsonIgnoreIfNull]
        public List<string>? Attachments { get; set; }

        /// <summary>
        /// Order is null or not above zero gives Name alone, since a lifted comparison with null is
        /// false; Order 3 and Name "Tires" give "3 - Tires".
        /// </summary>
        [BsonIgnore]
        public string NameFormatted { get { return Order > 0 ? $"{Order} - {Name}" : Name; } }

        [BsonIgnoreIfNull]
        public bool IsRejected { get; set; }

        /// <summary>
        /// Id stays null here, so it is left out of the stored subdocument until set.
        /// </summary>
        public CheckListItem(string userId, string name, bool pictureIsRequired = false)
        {
            this.Name = name;
            this.UserId = userId;
            this.PictureIsRequired = pictureIsRequired;
        }
    }
}
