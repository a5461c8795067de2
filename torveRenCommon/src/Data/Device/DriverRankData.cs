/*
 * Holds one driver's aggregated driving counters and times, read from and written to BSON under
 * the listed element names, with the driver's ObjectId stored as the document "_id". Read-only
 * properties turn the raw counters into display strings, infraction totals and per-100-km rates.
 * RankingScore joins the acceleration, curve, deceleration and speed counters with per-event
 * weights from the assigned User's notification settings, falling back to built-in weights, into a
 * list of EventsRankingDetail. EventsRankingScore.Score then subtracts the summed impacts from 10.
 * The BsonIgnore members are not persisted and must be assigned after loading, and RankingScore
 * needs User to be set.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Data.Device
{
    public class DriverRankData
    {
        /// <summary>
        /// The driver id is the document key, so each stored document holds one driver's figures.
        /// </summary>
        [BsonElement("_id")]
        public ObjectId DriverId { get; set; }

        [BsonElement("maxSpeed")]
        public int MaxSpeed { get; set; }

        [BsonElement("distance")]
        public double Distance { get; set; }

        [BsonElement("numberOfMovingOutsideAllowedPeriod")]
        public int NumberOfMovingOutsideAllowedPeriod { get; set; }

        [BsonElement("numberOfSpeedExceed")]
        public int NumberOfSpeedExceed { get; set; }

        [BsonElement("numberOfSpeedRoadExceed")]
        public int NumberOfSpeedRoadExceed { get; set; }

        [BsonElement("numberOfSpeedExceed0Percent")]
        public int NumberOfSpeedExceed0Percent { get; set; }

        [BsonElement("numberOfSpeedExceed10Percent")]
        public int NumberOfSpeedExceed10Percent { get; set; }

        [BsonElement("numberOfSpeedExceed20Percent")]
        public int NumberOfSpeedExceed20Percent { get; set; }

        [BsonElement("numberOfSpeedExceed50Percent")]
        public int NumberOfSpeedExceed50Percent { get; set; }

        [BsonElement("numberOfSpeedRoadExceed10Percent")]
        public int NumberOfSpeedRoadExceed10Percent { get; set; }

        [BsonElement("numberOfSpeedRoadExceed20Percent")]
        public int NumberOfSpeedRoadExceed20Percent { get; set; }

        [BsonElement("numberOfSpeedRoadExceed50Percent")]
        public int NumberOfSpeedRoadExceed50Percent { get; set; }

        [BsonElement("numberOfAccelerationExceed")]
        public int NumberOfAccelerationExceed { get; set; }

        [BsonElement("numberOfDecelerationExceed")]
        public int NumberOfDecelerationExceed { get; set; }

        [BsonElement("numberOfCurveExceed")]
        public int NumberOfCurveExceed { get; set; }

        [BsonElement("numberOfAccelerationExceedDangerous")]
        public int NumberOfAccelerationExceedDangerous { get; set; }

        [BsonElement("numberOfDecelerationExceedDangerous")]
        public int NumberOfDecelerationExceedDangerous { get; set; }

        [BsonElement("numberOfCurveExceedDangerous")]
        public int NumberOfCurveExceedDangerous { get; set; }

        /// <summary>
        /// Shows the plain count when there are no dangerous events, otherwise "total/dangerous"
        /// with the dangerous part in bold red HTML; for example 4 light and 2 dangerous gives
        /// "6/&lt;b ...&gt;2&lt;/b&gt;", the total here being the sum of the two counters.
        /// </summary>
        [BsonElement("numberOfAccelerationExceedVisualization")]
        public string NumberOfAccelerationExceedVisualization
        {
            get
            {
                if (NumberOfAccelerationExceedDangerous == 0)
                    return $"{NumberOfAccelerationExceed}";

                return $"{NumberOfAccelerationExceed + NumberOfAccelerationExceedDangerous}/<b style='color:#e74c3c'>{NumberOfAccelerationExceedDangerous}</b>";
            }
        }

        /// <summary>
        /// Same format as the acceleration string, built from the deceleration counters.
        /// </summary>
        [BsonElement("numberOfDecelerationExceedVisualization")]
        public string NumberOfDecelerationExceedVisualization
        {
            get
            {
                if (NumberOfDecelerationExceedDangerous == 0)
                    return $"{NumberOfDecelerationExceed}";

                return $"{NumberOfDecelerationExceed + NumberOfDecelerationExceedDangerous}/<b style='color:#e74c3c'>{NumberOfDecelerationExceedDangerous}</b>";
            }
        }

        /// <summary>
        /// Same format as the acceleration string, built from the curve counters.
        /// </summary>
        [BsonElement("numberOfCurveExceedVisualization")]
        public string NumberOfCurveExceedVisualization
        {
            get
            {
                if (NumberOfCurveExceedDangerous == 0)
                    return $"{NumberOfCurveExceed}";

                return $"{NumberOfCurveExceed + NumberOfCurveExceedDangerous}/<b style='color:#e74c3c'>{NumberOfCurveExceedDangerous}</b>";
            }
        }

        [BsonElement("numberOfPunctuation")]
        public float NumberOfPunctuation { get; set; }

        /// <summary>
        /// The stored element name differs from the property name, so renaming the property does
        /// not change which field is read, but editing the string does.
        /// </summary>
        [BsonElement("numberOfTrafficFinePunctuation")]
        public float NumberTrafficFinePunctuation { get; set; }

        [BsonElement("numberOfRpmMovingExceed")]
        public int NumberOfRpmMovingExceed { get; set; }

        [BsonElement("numberOfRpmStoppedExceed")]
        public int NumberOfRpmStoppedExceed { get; set; }

        [BsonElement("numberOfSpeedRpmExceed")]
        public int NumberOfSpeedRpmExceed { get; set; }

        [BsonElement("numberOfIdlingTimeExceed")]
        public int NumberOfIdlingTimeExceed { get; set; }

        [BsonElement("numberOfUninterruptedDrivingExceeded")]
        public int NumberOfUninterruptedDrivingExceeded { get; set; }

        [BsonElement("totalTimeInSeconds")]
        public int TotalTimeInSeconds { get; set; }

        /// <summary>
        /// The element string must match the stored field name exactly, including its spelling, or
        /// this value stays 0 after loading.
        /// </summary>
        [BsonElement("totalTimOnMovingInSeconds")]
        public int TotalTimOnMovingInSeconds { get; set; }

        /// <summary>
        /// The ignored members below are not serialized; after deserialization they keep their
        /// defaults until assigned.
        /// </summary>
        [BsonIgnore]
        public AverageKilometersPerLiter AverageKilometersPerLiter { get; set; }

        [BsonIgnore]
        public string DriverName { get; set; }

        [BsonIgnore]
        public string TotalTimeOn
        {
            get
            {
                // Zero or negative seconds give an empty string rather than a zero duration; for
                // example 3700 seconds becomes a TimeSpan of 1:01:40 before formatting.
                if (TotalTimeInSeconds <= 0) return string.Empty;
                var timeSpan = TimeSpan.FromSeconds(TotalTimeInSeconds);
                return timeSpan.GetFormattedTimeSpan();
            }
        }

        [BsonIgnore]
        public string TotalTimeMoving
        {
            get
            {
                // Same rule as TotalTimeOn, applied to the moving seconds.
                if (TotalTimOnMovingInSeconds <= 0) return string.Empty;
                var timeSpan = TimeSpan.FromSeconds(TotalTimOnMovingInSeconds);
                return timeSpan.GetFormattedTimeSpan();
            }
        }

        /// <summary>
        /// Sums seven counters; the dangerous, RPM, percent-bucket and outside-period counters are
        /// not part of this total.
        /// </summary>
        [BsonIgnore]
        public int TotalInfractions => NumberOfSpeedExceed + NumberOfSpeedRoadExceed + NumberOfAccelerationExceed + NumberOfDecelerationExceed + NumberOfCurveExceed + NumberOfIdlingTimeExceed + NumberOfUninterruptedDrivingExceeded;

        /// <summary>
        /// Same as TotalInfractions without the idling and uninterrupted-driving counters.
        /// </summary>
        [BsonIgnore]
        public int TotalInfractionsSingleAcelerometer => NumberOfSpeedExceed + NumberOfSpeedRoadExceed + NumberOfAccelerationExceed + NumberOfDecelerationExceed + NumberOfCurveExceed;

        /// <summary>
        /// The int total is divided by a double, so the division is floating point; 12 infractions
        /// over 480 km gives 2.5. A zero Distance yields Infinity, or NaN when the total is also
        /// zero.
        /// </summary>
        [BsonIgnore]
        public double TotalInfractionsBy100Km => Math.Round(TotalInfractions / Distance * 100, 1);

        [BsonIgnore]
        public double TotalInfractionsSingleAcelerometerBy100Km => Math.Round(TotalInfractionsSingleAcelerometer / Distance * 100, 1);

        /// <summary>
        /// Returns 0 when either distance or infractions is not positive, which avoids dividing by
        /// zero; otherwise it truncates, so 250 km with 3 infractions gives 83.
        /// </summary>
        [BsonIgnore]
        public int KilometersPerInfraction => Distance <= 0 || TotalInfractions <= 0 ? 0 : (int)(Distance / TotalInfractions);

        [BsonIgnore]
        public Domain.User User { get; set; }

        [BsonIgnore]
        public Domain.Device Device { get; set; }

        [BsonIgnore]
        public List<Domain.Device> DriverDevices { get; set; }

        /// <summary>
        /// Builds a new score object on every read, so changes to the counters or to User show up
        /// on the next access.
        /// </summary>
        [BsonIgnore]
        public EventsRankingScore RankingScore
        {
            get
            {
                // Without a user there are no scoring settings to consult, so no score is
                // produced.
                if (this.User == null) return null;

                // Both NotificationSetting and EventScoring may be null; each lookup then yields
                // null and the built-in default weight is used.
                var eventScorings = this.User.NotificationSetting?.EventScoring;
                var overSpeedName = "Excesso de velocidade";

                var result = new EventsRankingScore();

                var eventsRankingDetails = new List<EventsRankingDetail>();

                // Light events are the total counter minus the dangerous one, clamped to 0 by
                // NormalizeQuantity; for example 5 total and 2 dangerous gives 3. When several
                // settings share an event id, FirstOrDefault takes the first.
                var accelerationExceed = new EventsRankingDetail
                {
                    EventType = EnumEventScoringType.ACCELERATION_EXCEED,
                    Name = "ACELERAÇÃO LEVE",
                    Description = "15 km/h em 1 seg",
                    Punctuation = NormalizePunctuation(eventScorings?.FirstOrDefault(x => x.Event == ((int)EnumEventScoringType.ACCELERATION_EXCEED))?.Scoring) ?? 0.15,
                    Quantity = NormalizeQuantity(NumberOfAccelerationExceed - NumberOfAccelerationExceedDangerous),
                    Distance = Distance
                };
                // Details are added in a fixed order: acceleration, curve, deceleration, then
                // speed, each light before dangerous.
                eventsRankingDetails.Add(accelerationExceed);

                // The dangerous count is used as stored, without clamping.
                var accelerationExceedDangerous = new EventsRankingDetail
                {
                    EventType = EnumEventScoringType.ACCELERATION_EXCEED_DANGEROUS,
                    Name = "ACELERAÇÃO PERIGOSA",
                    Description = "20 km/h em 1 seg",
                    Punctuation = NormalizePunctuation(eventScorings?.FirstOrDefault(x => x.Event == ((int)EnumEventScoringType.ACCELERATION_EXCEED_DANGEROUS))?.Scoring) ?? 0.50,
                    Quantity = NumberOfAccelerationExceedDangerous,
                    Distance = Distance
                };
                eventsRankingDetails.Add(accelerationExceedDangerous);

                var curve = new EventsRankingDetail
                {
                    EventType = EnumEventScoringType.CURVE_EXCEED,
                    Name = "CURVA LEVE",
                    Description = "100 km/h em curva de força G 30°",
                    Punctuation = NormalizePunctuation(eventScorings?.FirstOrDefault(x => x.Event == ((int)EnumEventScoringType.CURVE_EXCEED))?.Scoring) ?? 0.15,
                    Quantity = NormalizeQuantity(NumberOfCurveExceed - NumberOfCurveExceedDangerous),
                    Distance = Distance
                };
                eventsRankingDetails.Add(curve);

                var curveDangerous = new EventsRankingDetail
                {
                    EventType = EnumEventScoringType.CURVE_EXCEED_DANGEROUS,
                    Name = "CURVA PERIGOSA",
                    Description = "110 km/h em curva de força G 30°",
                    Punctuation = NormalizePunctuation(eventScorings?.FirstOrDefault(x => x.Event == ((int)EnumEventScoringType.CURVE_EXCEED_DANGEROUS))?.Scoring) ?? 0.30,
                    Quantity = NumberOfCurveExceedDangerous,
                    Distance = Distance
                };
                eventsRankingDetails.Add(curveDangerous);

                var decelerationExceed = new EventsRankingDetail
                {
                    EventType = EnumEventScoringType.DECELERATION_EXCEED,
                    Name = "FRENAGEM LEVE",
                    Description = "15 km/h em 1 seg",
                    Punctuation = NormalizePunctuation(eventScorings?.FirstOrDefault(x => x.Event == ((int)EnumEventScoringType.DECELERATION_EXCEED))?.Scoring) ?? 0.15,
                    Quantity = NormalizeQuantity(NumberOfDecelerationExceed - NumberOfDecelerationExceedDangerous),
                    Distance = Distance
                };
                eventsRankingDetails.Add(decelerationExceed);

                var decelerationExceedDangerous = new EventsRankingDetail
                {
                    EventType = EnumEventScoringType.DECELERATION_EXCEED_DANGEROUS,
                    Name = "FRENAGEM PERIGOSA",
                    Description = "20 km/h em 1 seg",
                    Punctuation = NormalizePunctuation(eventScorings?.FirstOrDefault(x => x.Event == ((int)EnumEventScoringType.DECELERATION_EXCEED_DANGEROUS))?.Scoring) ?? 0.50,
                    Quantity = NumberOfDecelerationExceedDangerous,
                    Distance = Distance
                };
                eventsRankingDetails.Add(decelerationExceedDangerous);

                // The weight comes from the SPEED_EXCEED0 setting while the detail is typed
                // SPEED_EXCEED_ALL, and only NumberOfSpeedExceed is counted, not the road-speed
                // counters.
                var speedExceedAll = new EventsRankingDetail
                {
                    EventType = EnumEventScoringType.SPEED_EXCEED_ALL,
                    Name = "VELOCIDADE",
                    Description = $"{overSpeedName}",
                    Punctuation = NormalizePunctuation(eventScorings?.FirstOrDefault(x => x.Event == ((int)EnumEventScoringType.SPEED_EXCEED0))?.Scoring) ?? 0.03,
                    Quantity = NumberOfSpeedExceed,
                    Distance = Distance
                };
                eventsRankingDetails.Add(speedExceedAll);

                result.EventsRankingDetails = eventsRankingDetails;

                return result;
            }
        }

        /// <summary>
        /// Treats a missing or zero setting as absent by returning null, so the caller's default
        /// applies and a configured weight of 0 cannot switch an event off; other values are
        /// rounded to 2 decimals, for example 0.1234 becomes 0.12.
        /// </summary>
        public double? NormalizePunctuation(double? punctuation)
        {
            if (punctuation == null || punctuation == 0) return null;

            return Math.Round(punctuation.Value, 2);
        }

        /// <summary>
        /// Clamps negative differences to 0 so a light-event count never goes below zero.
        /// </summary>
        public int NormalizeQuantity(int value)
        {
            if (value <= 0) return 0;
            return value;
        }

        /// <summary>
        /// Wraps the per-event details and derives a 0 to 10 score from them.
        /// </summary>
        public class EventsRankingScore
        {
            public double Score
            {
                get
                {
                    // Caso não tenha nenhum evento, a nota é máxima
                    if (EventsRankingDetails?.Count == 0 || !EventsRankingDetails.Any(x => x.Quantity > 0)) return 10;

                    // The penalty is the sum of each detail's ScoreImpact.
                    var result = EventsRankingDetails.Sum(x => x.ScoreImpact);

                    // The negated comparison sends any sum above 10, and also a NaN sum, which
                    // arises when Distance is zero and some detail has zero quantity, to a score
                    // of 0.
                    if (!(result <= 10)) return 0;

                    // For example, over 100 km, 2 light accelerations at 0.15 give 0.3 and 5 speed
                    // events at 0.03 give 0.15, so the score is 10 - 0.45 = 9.55.
                    return Math.Round(10 - EventsRankingDetails.Sum(x => x.ScoreImpact), 2);
                }
            }

            public List<EventsRankingDetail> EventsRankingDetails { get; set; }

        }

        /// <summary>
        /// One scoring line: an event type with its label, count, weight and the distance the count
        /// is spread over.
        /// </summary>
        public class EventsRankingDetail
        {
            public EnumEventScoringType EventType { get; set; }

            public string Name { get; set; }

            public string Description { get; set; }

            public int Quantity { get; set; }

            public double Punctuation { get; set; }

            public double Distance { get; set; }

            /// <summary>
            /// Events per 100 km times the weight, rounded to 2 decimals; 3 events over 200 km at
            /// 0.5 gives 3/200*100*0.5 = 0.75.
            /// </summary>
            public double ScoreImpact => Math.Round(Quantity / Distance * 100 * Punctuation, 2);


        }

    }
}
