/*
 * Carries one conciliation report entry: a category, an integer value, a date, and debit and
 * do-not-account flags.
 */
namespace _torveRen.Common.Data.General
{
    public class ConciliationReportData
    {
        public bool DoNotAccount { get; set; }
        public bool IsDebit { get; set; }
        public string CategoryId { get; set; }
        public int Value { get; set; }
        public DateTime Date { get; set; }
    }
}
