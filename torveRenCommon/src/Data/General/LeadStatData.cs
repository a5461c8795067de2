/*
 * Receives one row of a MongoDB lead aggregation: the status number taken from _id and its count
 * from value. StatusString turns the number into a localized label from the Erp leads resources.
 * Because it is BsonIgnore, that label is never stored.
 */
using _torveRen.Common.Domain;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.General
{
    public class LeadStatData
    {
        [BsonElement("_id")]
        public int Status { get; set; }
        [BsonElement("value")]
        public int Total { get; set; }
        [BsonIgnore]
        public string StatusString
        {
            get
            {
                // Casting an int to the enum never fails, so an undefined number only surfaces in
                // the switch below.
                var status = (Enumerator.EnumLeadStatus)Status;

                // Each known status maps to its resource string; note that CREATED shows the
                // Submitted text. Any other value throws, with the raw number in the message.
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
    }
}
