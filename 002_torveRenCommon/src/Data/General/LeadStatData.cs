using _torveRen.Common.Domain;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.General
{
    /// <summary>
    /// Row from a lead count grouped by status, where "_id" holds the status and "value" the total.
    /// </summary>
    public class LeadStatData
    {
        [BsonElement("_id")]
        public int Status { get; set; }
        [BsonElement("value")]
        public int Total { get; set; }
        [BsonIgnore]
        public string StatusString
        {
            // The int is cast to EnumLeadStatus and mapped to a localized label.
            get
            {
                var status = (Lead.EnumLeadStatus)Status;

                // A status with no case here throws; add a new enum member to this switch and to
                // the copy in LeadActivityHistoryData.
                return status switch
                {
                    Lead.EnumLeadStatus.SUBMITTED => Resources.Erp.Leads.Index.Submitted,
                    Lead.EnumLeadStatus.OPENNED => Resources.Erp.Leads.Index.Openned,
                    Lead.EnumLeadStatus.CONTACTED => Resources.Erp.Leads.Index.Contacted,
                    Lead.EnumLeadStatus.COMPANY_WITH_NO_PROFILE => Resources.Erp.Leads.Index.CompanyWithNoProfile,
                    Lead.EnumLeadStatus.IN_TEST => Resources.Erp.Leads.Index.InTest,
                    Lead.EnumLeadStatus.PROPOSAL_NOT_ACCEPTED => Resources.Erp.Leads.Index.ProposalNotAccepted,
                    Lead.EnumLeadStatus.PROPOSAL_SENT => Resources.Erp.Leads.Index.ProposalSent,
                    Lead.EnumLeadStatus.STAND_BY => Resources.Erp.Leads.Index.StandBy,
                    Lead.EnumLeadStatus.CONVERTED => Resources.Erp.Leads.Index.Converted,
                    Lead.EnumLeadStatus.DELETED => Resources.Erp.Leads.Index.Deleted,
                    Lead.EnumLeadStatus.VISITED => Resources.Erp.Leads.Index.Visited,
                    _ => throw new Exception("EnumLeadStatus not found: " + Status.ToString()),
                };
            }
        }
    }
}
