/*
 * Defines MongoDB documents for a sales lead with its status history, and for a LeadTime record
 * that follows a user and device through a list of areas. Stored fields carry Bson attributes.
 * Members marked BsonIgnore are either computed on each read or set by callers, such as user
 * names, User and Device. Times are stored as UTC and converted to the South America Standard Time
 * zone through DateTimeUtil for display. LeadTime derives durations, totals and ratios from its
 * areas, from its Expected and Accomplished parts and from a compressed JSON route, mostly as
 * display strings.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Maps.GoogleNew;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// A lead document. Elements marked BsonRequired must be present when the driver reads it, or
    /// deserialization fails. UserName and OriginName are not stored and must be filled by whoever
    /// loads the lead.
    /// </summary>
    public class Lead
    {
        [BsonId]
        public ObjectId ID { get; set; }
        /// <summary>
        /// Text form of the ObjectId, rebuilt on each read and never stored.
        /// </summary>
        [BsonIgnore]
        public string ID_String
        {
            get
            {
                return ID.ToString();
            }
        }
        [BsonRequired]
        [System.ComponentModel.Description("Resposnsible for the lead")]
        public ObjectId ID_User { get; set; }
        [BsonIgnore]
        public string UserName { get; set; }

        [BsonRequired]
        public string Name { get; set; }
        [BsonRequired]
        public string Document { get; set; }
        [BsonRequired]
        public bool IsCompany { get; set; }

        [BsonIgnoreIfNull]
        public string ContactName { get; set; }
        [BsonIgnoreIfNull]
        public int NumberOfVehicles { get; set; }

        [BsonRequired]
        public string Email { get; set; }

        [BsonRequired]
        public string Mobile { get; set; }

        [BsonRequired]
        public string Landline { get; set; }

        [BsonRequired]
        public string Website { get; set; }

        [BsonRequired]
        public string Postcode { get; set; }

        [BsonRequired]
        public string Street { get; set; }

        [BsonRequired]
        public string County { get; set; }

        [BsonRequired]
        public string City { get; set; }

        [BsonRequired]
        public string State { get; set; }

        [BsonRequired]
        [System.ComponentModel.Description("Where the user came from.")]
        public int Origin { get; set; }
        [BsonIgnore]
        public string OriginName { get; set; }

        [BsonRequired]
        public int Status { get; set; }
        [BsonIgnore]
        public string StatusString
        {
            get
            {
                // Maps the stored status number to a localized resource label. Any number outside
                // the listed EnumLeadStatus values throws, so reading this for a document with an
                // unknown status raises an exception. LeadHistory repeats the same mapping and
                // must be changed with it.
                switch (Status) 
                {
                    case (int)EnumLeadStatus.CREATED:
                        return Resources.Erp.Leads.Index.Submitted;
                    case (int)EnumLeadStatus.OPENNED:
                        return Resources.Erp.Leads.Index.Openned;
                    case (int)EnumLeadStatus.CONTACTED:
                        return Resources.Erp.Leads.Index.Contacted;
                    case (int)EnumLeadStatus.COMPANY_WITHOUT_PROFILE:
                        return Resources.Erp.Leads.Index.CompanyWithNoProfile;
                    case (int)EnumLeadStatus.IN_TEST:
                        return Resources.Erp.Leads.Index.InTest;
                    case (int)EnumLeadStatus.PROPOSAL_NOT_ACCEPTED:
                        return Resources.Erp.Leads.Index.ProposalNotAccepted;
                    case (int)EnumLeadStatus.PROPOSAL_SENT:
                        return Resources.Erp.Leads.Index.ProposalSent;
                    case (int)EnumLeadStatus.STAND_BY:
                        return Resources.Erp.Leads.Index.StandBy;
                    case (int)EnumLeadStatus.CONVERTED:
                        return Resources.Erp.Leads.Index.Converted;
                    case (int)EnumLeadStatus.DELETED:
                        return Resources.Erp.Leads.Index.Deleted;
                    case (int)EnumLeadStatus.VISITED:
                        return Resources.Erp.Leads.Index.Visited;
                    default:
                        throw new Exception("EnumLeadStatus not found: " + Status);
                }
            }
        }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime UpdatedTime { get; set; }
        /// <summary>
        /// Converts the stored UTC time to South America Standard Time through DateTimeUtil on each
        /// read. LocalCreationTime and LocalReminderTime follow the same pattern.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalUpdatedTime
        {
            get { return DateTimeUtil.ToLocal(UpdatedTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get { return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        [BsonRequired]
        public List<LeadHistory> History { get; set; }

        [BsonIgnoreIfNull]
        public bool IsReminderAlertSent { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ReminderTime { get; set; }
        [BsonIgnore]
        public DateTime? LocalReminderTime
        { 
            get
            {
                // Stays null when no reminder is set, instead of converting a default date.
                return ReminderTime == null ? null : DateTimeUtil.ToLocal(ReminderTime.GetValueOrDefault(), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); 
            }
        }
        [BsonIgnore]
        public bool HasReminderExpired
        {
            get
            {
                // True only when a reminder exists and its local time is earlier than
                // DateTimeUtil.Now. With no reminder the result is false.
                if (LocalReminderTime != null)
                {
                    return (LocalReminderTime < DateTimeUtil.Now);

                }
                return false;
            }
        }
        [BsonIgnore]
        public string TotalInProgress
        {
            get
            {
                // Elapsed time from the local creation time up to DateTimeUtil.Now, formatted by
                // GetFormattedTimeSpan, so the value changes with every read.
                return DateTimeUtil.Now.Subtract(LocalCreationTime).GetFormattedTimeSpan(true);
            }
        }
        [BsonIgnore]
        public string TotalLastStatus { get; set; }
        [BsonIgnoreIfNull]
        public Dictionary<string, string> Watchers { get; set; }

    }
    /// <summary>
    /// One entry in a lead's History list, recording who set which status, with a comment and a
    /// time. UserName is filled by callers, not stored.
    /// </summary>
    public class LeadHistory
    {
        public ObjectId ID_User { get; set; }
        [BsonIgnore]
        public string UserName { get; set; }

        public int Status { get; set; }
        [BsonIgnore]
        public string StatusString
        {
            get
            {
                switch (Status)
                {
                    case (int)EnumLeadStatus.CREATED:
                        return Resources.Erp.Leads.Index.Submitted;
                    case (int)EnumLeadStatus.OPENNED:
                        return Resources.Erp.Leads.Index.Openned;
                    case (int)EnumLeadStatus.CONTACTED:
                        return Resources.Erp.Leads.Index.Contacted;
                    case (int)EnumLeadStatus.COMPANY_WITHOUT_PROFILE:
                        return Resources.Erp.Leads.Index.CompanyWithNoProfile;
                    case (int)EnumLeadStatus.IN_TEST:
                        return Resources.Erp.Leads.Index.InTest;
                    case (int)EnumLeadStatus.PROPOSAL_NOT_ACCEPTED:
                        return Resources.Erp.Leads.Index.ProposalNotAccepted;
                    case (int)EnumLeadStatus.PROPOSAL_SENT:
                        return Resources.Erp.Leads.Index.ProposalSent;
                    case (int)EnumLeadStatus.STAND_BY:
                        return Resources.Erp.Leads.Index.StandBy;
                    case (int)EnumLeadStatus.CONVERTED:
                        return Resources.Erp.Leads.Index.Converted;
                    case (int)EnumLeadStatus.DELETED:
                        return Resources.Erp.Leads.Index.Deleted;
                    case (int)EnumLeadStatus.VISITED:
                        return Resources.Erp.Leads.Index.Visited;
                    default:
                        throw new Exception("EnumLeadStatus not found: " + Status);
                }
            }
        }

        public string Comment { get; set; }

        public DateTime DateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalDateTime
        {
            get { return DateTimeUtil.ToLocal(DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }
    }
    /// <summary>
    /// A run by a user and device over a list of areas. Expected holds the plan and Accomplished
    /// the execution. Several computed members below prefer Accomplished and fall back to Expected.
    /// </summary>
    public class LeadTime
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonIgnoreIfNull]
        public string Code { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        [BsonRequired]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public ObjectId CreatorId { get; set; }
        [BsonRequired]
        public ObjectId DeviceId { get; set; }
        [BsonIgnoreIfNull]
        public uint DeviceShortId { get; set; }
        [BsonRequired]
        public List<LeadTimeArea> Areas { get; set; }
        [BsonRequired]
        public LeadTimeExpected Expected { get; set; }
        [BsonIgnoreIfNull]
        public string BranchCNPJ { get; set; }
        [BsonIgnoreIfNull]
        public LeadTimeAccomplished Accomplished { get; set; }
        [BsonIgnoreIfNull]
        public bool IsLateNotification { get; set; }
        [BsonIgnoreIfNull]
        public bool IsOutOfOrderNotification { get; set; }
        [BsonIgnoreIfNull]
        public bool WaitingProcess { get; set; }
        [BsonIgnoreIfNull]
        public int LeadTimeHashCode { get; set; }

        [BsonRequired]
        public EnumLeadTimeStatus Status { get; set; }
        [BsonIgnore]
        public string StatusName
        {
            get 
            {
                // Gives the Portuguese display label of the status. Any value other than the three
                // listed throws.
                switch (Status)
                {
                    case EnumLeadTimeStatus.SCHEDULED:
                        return "Agendado";
                    case EnumLeadTimeStatus.IN_PROGRESS:
                        return "Em Progresso";
                    case EnumLeadTimeStatus.FINISHED:
                        return "Finalizado";
                    default:
                        throw new Exception($"EnumLeadTimeStatus.{Status} not found!");
                }
            }
        }


        [BsonIgnoreIfNull]
        public List<GoogleAddressGeometryLocation> Path { get; set; }
        [BsonIgnoreIfNull]
        public List<LeadTimePosition> Positions { get; set; }
        [BsonIgnoreIfNull]
        public LeadTimeCost Cost { get; set; }
        [BsonIgnoreIfNull]
        public LeadTimeRevenueCost RevenueCost { get; set; }

        /// <summary>
        /// Only CreationTime has a local-time counterpart; LastCheckTime and ForceStartTime are
        /// stored as UTC and exposed as they are.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime LastCheckTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ForceStartTime { get; set; }

        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get { return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        [BsonIgnoreIfNull]
        [Obsolete]
        public Cluster Cluster { get; set; }

        /// <summary>
        /// Areas strictly between the first and the last one that have a TimeIn, ordered by TimeIn.
        /// </summary>
        [BsonIgnore]
        public List<LeadTimeArea> ClientsVisited
        {
            get
            {
                // ToList works on a copy, so the removals below leave the stored Areas untouched.
                var list = Areas.ToList();

                // With zero or one area there is nothing between a first and a last; with exactly
                // two, both removals leave an empty list. Example: five areas A to E where C has
                // no TimeIn give B and D, in TimeIn order.
                if (list.Count <= 1)
                    return new List<LeadTimeArea>();
                list.RemoveAt(0);
                list.RemoveAt(list.Count - 1);
                return list.Where(x => x.TimeIn != null).OrderBy(x => x.TimeIn).ToList();
            }
        }
        /// <summary>
        /// User and Device are not stored and must be attached by callers. OccupancyRate reads
        /// Device and gives 0 while it is null.
        /// </summary>
        [BsonIgnore]
        public User User { get; set; }
        [BsonIgnore]
        public Device Device { get; set; }
        [BsonIgnore]
        public TimeSpan TotalDuration
        {
            get 
            {
                // Zero until a departure is recorded. Once the run has departed, an arrival that
                // is still null falls back to DateTimeUtil.UtcNow, so a run in progress reports
                // its time so far.
                if (Accomplished == null || Accomplished.Departure == null)
                    return TimeSpan.Zero;
                var arrival = Accomplished?.Arrival ?? DateTimeUtil.UtcNow;
                return arrival.Subtract(Accomplished.Departure.Value);
            }
        }
        [BsonIgnore]
        public bool HasLeadTimeInProgress { get; set; }
        [BsonIgnore]
        public bool HasLostConnection { get; set; }
        [BsonIgnore]
        public TimeSpan ClientsPermanenceDuration
        {
            get 
            {
                // Adds each visited area's TotalIn, read as seconds. The first and last areas are
                // not counted, because ClientsVisited drops them.
                return TimeSpan.FromSeconds(ClientsVisited.Sum(x => x.TotalIn));
            }
        }
        [BsonIgnore]
        public TimeSpan DirectionDuration
        {
            get
            {
                // Time spent outside the visited areas. Example: a run of 10800 s with 4500 s
                // spent at clients gives 6300 s, that is 1 h 45 min.
                return TimeSpan.FromSeconds(TotalDuration.TotalSeconds - ClientsPermanenceDuration.TotalSeconds);
            }
        }
        [BsonIgnore]
        public string DirectionDurationFormatted
        {
            get
            {
                return DirectionDuration.GetFormattedTimeSpan(true);
            }
        }
        [BsonIgnore]
        public string TotalDurationFormatted
        {
            get
            {
                return TotalDuration.GetFormattedTimeSpan(true);
            }
        }
        [BsonIgnore]
        public string ClientsPermanenceDurationFormatted
        {
            get
            {
                return ClientsPermanenceDuration.GetFormattedTimeSpan(true);
            }
        }

        [BsonIgnore]
        public string DriverId
        {
            get
            {
                // An accomplished driver id counts only when it is set and is not ObjectId.Empty;
                // otherwise Expected.DriverId is used.
                ObjectId? id = null;
                if (Accomplished?.DriverId != null)
                {
                    if (Accomplished?.DriverId != null && Accomplished?.DriverId != ObjectId.Empty)
                        id = Accomplished?.DriverId;
                }
                if (id == null)
                {
                    id = Expected.DriverId;
                }
                // ToString on a nullable ObjectId without a value returns an empty string, so no
                // driver gives "".
                return id.ToString() ?? "";
            }
        }

        [BsonIgnore]
        public List<string> DriversId
        {
            get
            {
                // Uses the accomplished driver list only when it has entries; an empty or missing
                // list falls back to Expected. The result is null when Expected or its list is
                // null.
                if (Accomplished?.DriversId != null)
                {
                    if (Accomplished?.DriversId.Count > 0)
                    {
                        return Accomplished?.DriversId;
                    }
                }
                return Expected?.DriversId;
            }
        }
        [BsonIgnore]
        public string ExecutionTime
        {
            get 
            {
                // Stays "00:00" unless both the local arrival and the local departure exist.
                string result = "00:00";
                if (Accomplished?.LocalArrival != null)
                {
                    if (Accomplished.LocalDeparture != null)
                    {
                        result = Accomplished.LocalArrival.Value.Subtract(Accomplished.LocalDeparture.Value).GetFormattedTimeSpan(true);

                    }
                }
                // If formatting yields an empty string, "00:00" is shown instead.
                result = result == "" ? "00:00" : result;
                return result;
            }
        }
        [BsonIgnore]
        public string DepartureDifference
        {
            get
            {
                string result = "00:00";
                if (Expected?.LocalDeparture != null)
                {
                    if (Accomplished?.LocalDeparture != null)
                    {
                        // Actual minus planned local departure, so a positive span means the run
                        // left later than planned. The result stays "00:00" unless both departures
                        // are present.
                        result = Accomplished.LocalDeparture.Value.Subtract(Expected.LocalDeparture).GetFormattedTimeSpan(true);
                    }
                }
                return result;
            }
        }
        [BsonIgnore]
        public string TotalVolume
        {
            get
            {
                // Sums the nullable Volume of all areas, skipping nulls, then rounds to two places
                // and appends the unit. Zero or less gives an empty string, which GetDescription
                // relies on to leave the part out. TotalWeight and TotalValue work the same way.
                var volume = Math.Round(Areas.Sum(x => x.Volume) ?? 0, 2);
                return volume > 0 ? $"{volume} m³" : "";
            }
        }

        [BsonIgnore]
        public string TotalWeight
        {
            get
            {
                var weight = Math.Round(Areas.Sum(x => x.Weight) ?? 0, 2);
                return weight > 0 ? $"{weight} Kg" : "";
            }
        }
        [BsonIgnore]
        public string TotalValue
        {
            get
            { 
                var value = Math.Round(Areas.Sum(x => x.Value) ?? 0, 2);
                // C2 formats the value as currency in the current culture.
                return value > 0 ? value.ToString("C2") : "";
            }
        }
        [BsonIgnore]
        public string GetDescription
        {
            get
            {
                // Joins the non-empty totals and puts "| " before weight and value. Example:
                // volume 3.5 and weight 120 with no value give "3.5 m³| 120 Kg", using the current
                // culture's decimal separator. Without a volume, the text starts with "| ".
                var volume = !string.IsNullOrEmpty(TotalVolume) ? TotalVolume : "";
                var weight = !string.IsNullOrEmpty(TotalWeight) ? $"| {TotalWeight}" : "";
                var value = !string.IsNullOrEmpty(TotalValue) ? $"| {TotalValue}" : "";

                return volume + weight + value;
            }
        }

        /// <summary>
        /// Compressed UTF-8 JSON of a LeadTimeRoute, read back through the LeadTimeRoute property.
        /// </summary>
        [BsonIgnoreIfNull]
        public byte[] Route { get; set; }
        [BsonIgnore]
        public LeadTimeRoute LeadTimeRoute
        {
            get { 
                // Each access decompresses and parses the route again, and Dropsize and
                // OccupancyRate each trigger a fresh parse.
                var bytes = Utils.Decompress(Route);
                return JsonConvert.DeserializeObject<LeadTimeRoute>(System.Text.Encoding.UTF8.GetString(bytes));
            }
        }
        [BsonIgnore]
        public double Dropsize
        {
            // Route volume divided by the count of all areas, including the first and the last,
            // rounded to two places. Example: 12 m³ over 4 areas gives 3.
            get { return Math.Round((LeadTimeRoute?.TotalVolume ?? 0) / Areas.Count, 2); }
        }
        [BsonIgnore]
        public string DropsizeFormatted
        {
            get
            {
                // The invariant culture keeps a dot as the decimal separator whatever the current
                // culture is, unlike TotalValue.
                return Dropsize.ToString(CultureInfo.InvariantCulture);
            }
        }
        [BsonIgnore]
        public double OccupancyRate
        {
            get
            {
                double totalWeight = LeadTimeRoute?.TotalWeight ?? 0;
                double? weightMax = Device?.WeightMax;

                // When Device is null, weightMax is null, the lifted division yields null, and the
                // rate becomes 0. Example: a route weight of 1500 on a device with WeightMax 2000
                // gives 0.75, a fraction rather than a percentage.
                double? occupancyRate = totalWeight / weightMax;

                return Math.Round(occupancyRate ?? 0, 2);
            }

        }

        [BsonIgnore]
        public string OccupancyRateFormatted
        {
            get
            {
                return OccupancyRate.ToString(CultureInfo.InvariantCulture);
            }
        }

    }

}
