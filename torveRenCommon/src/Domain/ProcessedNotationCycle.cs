/*
 * Models one processed cycle of notations for a device and vehicle, stored in MongoDB. The cycle
 * keeps its type, UTC bounds, total duration and validity. Each ProcessedNotationCycleNotation
 * entry links back to processed notation ids. BuildNotationSequence derives the readable
 * NotationSequence from Notations, so it must be called again after Notations changes.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class ProcessedNotationCycle
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DeviceId { get; set; }

        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId VehicleInfoId { get; set; }

        [BsonIgnoreIfNull]
        public string VehicleTypeKey { get; set; }

        [BsonRequired]
        public VehicleType.Capability VehicleCapabilities { get; set; }

        [BsonRequired]
        public ProcessedNotationCycleType CycleType { get; set; }

        [BsonIgnoreIfNull]
        public string DriverName { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime StartPositionDateTime { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime EndPositionDateTime { get; set; }

        [BsonRequired]
        public double TotalDurationSeconds { get; set; }

        [BsonIgnoreIfNull]
        public string NotationSequence { get; set; }

        /// <summary>
        /// Initialized to an empty list, and BsonRequired makes reading a document without the
        /// element fail.
        /// </summary>
        [BsonRequired]
        public List<ProcessedNotationCycleNotation> Notations { get; set; } = [];

        [BsonRequired]
        public bool IsValid { get; set; }

        [BsonIgnoreIfNull]
        public string InvalidReason { get; set; }

        private const int MaxNotationSequenceLength =  4000;
        private const string NotationSequenceSeparator = " | ";

        /// <summary>
        /// Rebuilds NotationSequence from the current Notations and overwrites any earlier value.
        /// The result is null when Notations is null or empty, or when no entry has a usable name.
        /// </summary>
        public void BuildNotationSequence()
        {
            if (Notations == null || Notations.Count == 0)
            {
                NotationSequence = null;
                return;
            }

            // Skips null entries and names that are empty or only whitespace, trims the rest, and
            // keeps their original order. Duplicates are kept. For example, names ["A ", null, "
            // ", " B"] give ["A", "B"], which join to "A | B".
            var sequence = Notations
                .Where(x => x != null && !string.IsNullOrWhiteSpace(x.OriginalNotationName))
                .Select(x => x.OriginalNotationName.Trim())
                .ToList();

            if (sequence.Count == 0)
            {
                NotationSequence = null;
                return;
            }

            var joined = string.Join(NotationSequenceSeparator, sequence);

            // Caps the stored text at 4000 characters by cutting at that index. A name or a
            // separator can be split at the end, and no marker is added.
            NotationSequence = joined.Length <= MaxNotationSequenceLength
                ? joined
                : joined.Substring(0, MaxNotationSequenceLength);
        }
    }

    public class ProcessedNotationCycleNotation
    {
        [BsonIgnoreIfNull]
        public string OriginalNotationName { get; set; }

        [BsonRequired]
        public double DurationSeconds { get; set; }

        [BsonRequired]
        public List<ObjectId> ProcessedNotationIds { get; set; } = [];
    }

    /// <summary>
    /// Values start at 1, so the default value 0 matches no named cycle type.
    /// </summary>
    public enum ProcessedNotationCycleType
    {
        Transshipment = 1,
        CaneHaulerIndustry = 2,
        CaneHaulerField = 3
    }
}
