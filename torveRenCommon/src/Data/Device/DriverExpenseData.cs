/*
 * Holds a branch id and an area id as strings, with no logic.
 */
namespace _torveRen.Common.Data.Device
{
    public class DriverExpenseData
    {
        public string BranchId { get; set; }
        public string AreaId { get; set; }
    }
}
