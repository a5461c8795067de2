/*
 * Tracks password age, lockout, failed attempts and previous passwords for persistence, and
 * derives expiry at read time.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class PasswordSecurity
    {
        [BsonIgnoreIfNull]
        public DateTime? LastChange { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? LockoutUntil { get; set; }

        [BsonIgnoreIfNull]
        public int FailedAttempts { get; set; }

        [BsonIgnoreIfNull]
        public List<string> History { get; set; }

        /// <summary>
        /// Recomputed on every access and never stored. A null LastChange falls back to
        /// DateTime.MinValue, which counts as expired. Otherwise the password expires once 180 or
        /// more days have passed since LastChange.
        /// </summary>
        [BsonIgnore]
        public bool Expired { get => DateTimeUtil.UtcNow.Subtract(LastChange ?? DateTime.MinValue).TotalDays >= 180; }
    }
}
