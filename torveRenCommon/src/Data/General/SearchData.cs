/*
 * Represents one search hit across users, devices, bills and payments. Description builds a
 * summary whose fields depend on SearchType, using localized labels from the Erp search resources.
 * The two creation times are stored as given but read back converted to South America Standard
 * Time, unless they are unset.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System;

namespace _torveRen.Common.Data.General
{
    public class SearchData
    {
        public string ID { get; set; }
        public string ID_Item { get; set; }
        public string ID_User { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Description
        {
            get
            {
                var stringData = new System.Text.StringBuilder();

                // Only the four listed types produce text; any other SearchType yields an empty
                // string.
                switch (SearchType)
                {
                    case EnumSearchType.USER:
                        stringData.Append($"{Resources.Erp.Search.Index.Email}: {Email}");
                        stringData.Append($", {Resources.Erp.Search.Index.Document}: {Document}");
                        break;
                    case EnumSearchType.DEVICE:
                        stringData.Append($"{Resources.Erp.Search.Index.SerialNumber}: {SerialNumber}");
                        // The vehicle description is appended only when present, so a device shows
                        // either "serial, description" or the serial alone.
                        if (!String.IsNullOrEmpty(VehicleDescription))
                            stringData.Append($", {Resources.Erp.Search.Index.Description}: {VehicleDescription}");
                        break;
                    case EnumSearchType.BILL:
                        // Bills and payments show Value2 under the code label and Value under the
                        // value label. AppendLine then adds an HTML <br> before Content and a
                        // trailing newline.
                        stringData.Append($"{Resources.Erp.Search.Index.Code}: {Value2}, {Resources.Erp.Search.Index.Value}: {Value}");
                        stringData.AppendLine($"<br>{Content}");
                        break;
                    case EnumSearchType.PAYMENT:
                        // Payments additionally show Value3 as the transaction id.
                        stringData.Append($"{Resources.Erp.Search.Index.Code}: {Value2}, {Resources.Erp.Search.Index.Value}: {Value}, {Resources.Erp.Search.Index.TransactionId}: {Value3}");
                        stringData.AppendLine($"<br>{Content}");
                        break;
                }

                return stringData.ToString();
            }
        }
        public EnumSearchType SearchType { get; set; }
        public string Document { get; set; }
        public string Email { get; set; }
        public string SerialNumber { get; set; }
        public string VehicleDescription { get; set; }
        /// <summary>
        /// Value, Value2 and Value3 are generic slots whose meaning depends on SearchType, as
        /// Description shows.
        /// </summary>
        public string Value { get; set; }
        public string Value2 { get; set; }
        public string Value3 { get; set; }
        /// <summary>
        /// Holds the time exactly as set; the getter converts it on every read instead of storing a
        /// local time.
        /// </summary>
        private DateTime creationTime;
        public DateTime CreationTime
        {
            get
            {
                // DateTime.MinValue marks an unset time and is returned unchanged, so it never
                // goes through the zone conversion.
                if (creationTime == DateTime.MinValue)
                    return creationTime;
                return creationTime.ToLocal(Utilities.EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
            set { creationTime = value; }
        }
        /// <summary>
        /// Follows the same pattern as creationTime for the second timestamp.
        /// </summary>
        private DateTime creationTime2;
        public DateTime CreationTime2
        {
            get
            {
                if (creationTime2 == DateTime.MinValue)
                    return creationTime2;
                return creationTime2.ToLocal(Utilities.EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
            set { creationTime2 = value; }
        }
    }
}
