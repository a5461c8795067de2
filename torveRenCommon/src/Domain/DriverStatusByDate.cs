/*
 * Holds one driver's status for a single day, with a Portuguese display label and a date-only view
 * of when the status began.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Class to represent driver 1 on 1 day with no history
    /// </summary>
    public class DriverStatusByDate
    {
        [BsonIgnoreIfNull]
        public DateTime? StatusCreationTime { get; set; }

        public EnumDriverStatus Status { get; set; }

        [BsonIgnore]
        public String StatusString { get
            {
                // Only WORKING, AWAY and VACATION have labels; any other status gives an empty
                // string.
                switch (Status)
                {
                    case EnumDriverStatus.WORKING: return "Operando";
                    case EnumDriverStatus.AWAY: return "Afastado";
                    case EnumDriverStatus.VACATION: return "Férias";
                    default: return "";
                }
            } }

        /// <summary>
        /// Date sets the time to midnight with no time-zone conversion, and a null
        /// StatusCreationTime stays null.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalStatusCreationTime => StatusCreationTime?.Date;
    }
}
