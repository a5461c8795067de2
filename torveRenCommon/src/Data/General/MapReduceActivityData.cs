/*
 * Shapes lead activity read from MongoDB. LeadActivityData holds a user's id, name and list of
 * history entries, and each LeadActivityHistoryData records who acted, a status number, a comment
 * and a time. ObjectIds and the raw DateTime are hidden from System.Text.Json output and replaced
 * by derived string ids, a localized status label and a local time. These derived members are
 * BsonIgnore, so they are never written back. UserName is also BsonIgnore, so it must be filled in
 * after loading.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Text.Json.Serialization;

namespace _torveRen.Common.Data.General
{
    public class LeadActivityData
    {
        [BsonElement("UserId")]
        [JsonIgnore]
        public ObjectId UserIdObject { get; set; }
        /// <summary>
        /// Computed from the ObjectId on every read, so JSON sees a plain string.
        /// </summary>
        [BsonIgnore]
        public string UserId => UserIdObject.ToString();
        [BsonElement("Name")]
        public string Name { get; set; }
        [BsonElement("Activity")]
        public List<LeadActivityHistoryData> Activity { get; set; }
    }

    /// <summary>
    /// One status change in a lead's history. It is read from documents whose field names differ
    /// from the property names, hence the explicit BsonElement names such as ID_User.
    /// </summary>
    public class LeadActivityHistoryData
    {
        [BsonElement("ID_User")]
        [JsonIgnore]
        public ObjectId UserIdObject { get; set; }
        [BsonIgnore]
        public string UserId => UserIdObject.ToString();
        [BsonIgnore]
        public string UserName { get; set; }
        [BsonElement("Status")]
        public int Status { get; set; }
        [BsonIgnore]
        public string StatusString
        {
            get
            {
                // Uses the same mapping as LeadStatData: the stored int is cast, each known status
                // maps to its resource text, and any other value throws with the number in the
                // message.
                var status = (Enumerator.EnumLeadStatus)Status;

                return status switch
                {
                    Enumerator.EnumLeadStatus.CREATED => Resources.Erp.Leads.Index.Submitted,
                    Enumerator.EnumLeadStatus.OPENNED => Resources.Erp.Leads.Index.Openned,
                    Enumerator.EnumLeadStatus.CONTACTED => Resources.Erp.Leads.Index.Contacted,
                    Enumerator.EnumLeadStatus.COMPANY_WITHOUT_PROFILE => Resources.Erp.Leads.Index.CompanyWithNoProfile,
                    Enumerator.EnumLeadStatus.IN_TEST => Resources.Erp.Leads.Index.InTest,
                    Enumerator.EnumLeadStatus.PROPOSAL_NOT_ACCEPTED => Resources.Erp.Leads.Index.ProposalNotAccepted,
                    Enumerator.EnumLeadStatus.PROPOSAL_SENT => Resources.Erp.Leads.Index.ProposalSent,
                    Enumerator.EnumLeadStatus.STAND_BY => Resources.Erp.Leads.Index.StandBy,
                    Enumerator.EnumLeadStatus.CONVERTED => Resources.Erp.Leads.Index.Converted,
                    Enumerator.EnumLeadStatus.DELETED => Resources.Erp.Leads.Index.Deleted,
                    Enumerator.EnumLeadStatus.VISITED => Resources.Erp.Leads.Index.Visited,
                    _ => throw new Exception("EnumLeadStatus not found: " + Status.ToString()),
                };
            }
        }
        [BsonElement("Comment")]
        public string Comment { get; set; }
        [BsonElement("DateTime")]
        [JsonIgnore]
        public DateTime DateTime { get; set; }
        /// <summary>
        /// Converts the stored DateTime to South America Standard Time through the ToLocal
        /// extension on each read. Only this converted value reaches JSON.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime => DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
