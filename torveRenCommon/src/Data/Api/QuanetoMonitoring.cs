/*
 * Represents one monitoring record whose dates are kept as the raw strings received. The
 * BsonIgnore members derive parsed dates, local display strings and a one-line trip description
 * from those strings on each read, and are left out of MongoDB documents.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Api
{
    public class QuanetoMonitoring
    {
        public string Plate { get; set; }
        public string SMNumber { get; set; }
        public string StatusDescription { get; set; }
        public string MonitoringRequestTypeDescription { get; set; }
        public string Branch { get; set; }
        public string Company { get; set; }
        public string CreationTime { get; set; }
        public string UpdateTime { get; set; }
        public string ApprovalOrDisapprovalDate { get; set; }
        public string DateTravelStart { get; set; }
        public string DateTravelEndedOrCanceled { get; set; }
        public string DriverName { get; set; }
        public string OriginCustomer { get; set; }
        public string DestinationCustomer { get; set; }
        public string FreightIndicator { get; set; }
        public string FreightIndicatorDescription { get; set; }
        
        [BsonIgnore]
        public DateTime? DateTravelStartFormatted => DateTimeUtil.ConvertDate(DateTravelStart);
        
        [BsonIgnore]
        public DateTime? DateTravelEndedOrCanceledFormatted => DateTimeUtil.ConvertDate(DateTravelEndedOrCanceled);
        
        /// <summary>
        /// Local time comes from a fixed shift of minus three hours on the parsed value; when the
        /// parsed value is null the result is null.
        /// </summary>
        [BsonIgnore]
        public string DateTravelStartLocalFormatted => DateTravelStartFormatted?.AddHours(-3).ToString("dd/MM/yyy HH:mm");
        
        [BsonIgnore]
        public string DateTravelEndedLocalFormatted => DateTravelEndedOrCanceledFormatted?.AddHours(-3).ToString("dd/MM/yyyy HH:mm");
        
        [BsonIgnore]
        public string DescriptionFormatted
        {
            get
            {
                // With no origin there is no description at all, even if destination and driver
                // are set.
                if (string.IsNullOrEmpty(OriginCustomer))
                    return "";

                // The dash is added only when a description exists, so with indicator X the result
                // reads "X -  Origin -> Destination (Driver)", with two spaces after the dash.
                // Without an indicator, Trim removes the leading space.
                var freightIndicatorDescription = string.IsNullOrEmpty(FreightIndicatorDescription) ? "" : FreightIndicatorDescription + " - "; 

                return $"{freightIndicatorDescription} {OriginCustomer} -> {DestinationCustomer} ({DriverName})".Trim();
            }
        }
    }
}
