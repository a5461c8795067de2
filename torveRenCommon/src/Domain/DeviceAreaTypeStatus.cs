/*
 * Holds a device's state for one area type (condition, inside flag, order, name and a Date), plus
 * unstored display values: NameFormatted prefixes the name with its order, and TimeIn counts
 * minutes since Date.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class DeviceAreaTypeStatus
    {
        public string Id { get; set; }
        [BsonIgnoreIfNull]
        public string AreaTypeId { get; set; }

        [BsonIgnoreIfNull]
        public string ConditionId { get; set; }

        [BsonIgnoreIfNull]
        public bool? InsideArea { get; set; }

        public int Order { get; set; }

        public string Name { get; set; }

        public DateTime Date { get; set; }

        [BsonIgnore]
        public string NameFormatted
        {
            get
            {
                // Order 0 or below gives an empty label; Order 2 with Name "Dock" gives "2 -
                // Dock".
                if (Order <= 0)
                    return "";
                return $"{Order} - {Name}";
            }
        }

        [BsonIgnore]
        [Description("In minutes")]
        public int TimeIn
        {
            get
            {
                var date = this.Date;
                // Takes the current time converted by DateTimeUtil.ToUtc with the South America
                // zone, subtracts Date and truncates to whole minutes; a Date in the future gives
                // a negative value.
                return (int)(DateTimeUtil.ToUtc(DateTimeUtil.Now, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).Subtract(date).TotalMinutes);
            }
        }
    }
}
