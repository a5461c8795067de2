using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Each geofence has id, name, single Point location, and a radius that delimit its area.
    /// </summary>
    public class DeviceGeoFence
    {
        /// <summary>
        /// Geofence id...
        /// </summary>
        /// <value></value>
        public string Id { get; set; }

        /// <summary>
        /// Area type id
        /// </summary>
        /// <value></value>
        [BsonIgnoreIfNull]
        public string AreaTypeId { get; set; }

        /// <summary>
        /// Custom code
        /// </summary>
        /// <value></value>
        [BsonIgnoreIfNull]
        public string Code { get; set; }

        /// <summary>
        /// Area name
        /// </summary>
        /// <value></value>
        public string Name { get; set; }

        /// <summary>
        /// Area name and local time: Fence 0 (21/03/25 13:40)
        /// </summary>
        /// <returns></returns>
        public string NameFormatted
        {
            // When TimeIn is null the suffix is empty, so the result ends with a trailing space
            // after Name.
            get { return $"{Name} {LocalTimeInFormatted}"; }
        }

        /// <summary>
        /// Area description
        /// </summary>
        /// <value></value>
        public string Description { get; set; }


        /// <summary>
        /// Wheater is a control area 
        /// </summary>
        /// <value></value>
        public bool? IsControlArea { get; set; }

        /// <summary>
        /// Wheater is a worked area or not
        /// </summary>
        /// <value></value>
        public bool? IsWorkedArea { get; set; }

        /// <summary>
        /// Is Distribution area
        /// </summary>
        /// <value></value>
        public bool? IsDistributionArea { get; set; }

        /// <summary>
        /// Max time that the instance can remain in area
        /// </summary>
        /// <value></value>
        [BsonIgnoreIfNull]
        [Description("Time in minutes")]
        public int MaxTimeIn { get; set; }


        /// <summary>
        /// Time in order to calculate the time stopped
        /// </summary>
        /// <value></value>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? TimeIn { get; set; }

        /// <summary>
        ///Use in geofence server service
        /// </summary>
        /// <value></value>
        [BsonIgnoreIfNull]
        public bool LastAreaInside { get; set; }

        /// <summary>
        /// Local time in. Ex: 13/03/2024 08:30
        /// </summary>
        /// <returns></returns>
        [BsonIgnore]
        public DateTime? LocalTimeIn
        {
            // Derived on every read and never stored, so changing the time zone here changes every
            // label without touching the database.
            get
            {
                // The pattern match both checks for null and unwraps the nullable in one step.
                if (TimeIn is DateTime time)
                {
                    // The conversion always uses South America Standard Time, whatever zone the
                    // device is in.
                    return DateTimeUtil.ToLocal(time, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Local time In with Small version. Ex: (13/03/24 08:30) or (08:30)
        /// </summary>
        /// <value></value>
        [BsonIgnore]
        public string LocalTimeInFormatted
        {
            // Example: a TimeIn on the current UTC day shows "(08:30)", an earlier day shows
            // "(13/03/24 08:30)".
            get
            {
                // With no TimeIn the label is empty, not "()".
                if (LocalTimeIn == null)
                    return "";
                var now = DateTimeUtil.UtcNow;
                // The day comparison uses the UTC dates of TimeIn and now, while the printed value
                // is local, so near midnight a same-day local time can still get the full date
                // format.
                return $"({(LocalTimeIn.Value.ToString(TimeIn?.Date == now.Date ? "HH:mm" : "dd/MM/yy HH:mm"))})";
            }
        }
    }
}
