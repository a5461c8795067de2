/*
 * Carries a license request's serial number, requester and dates, all as plain strings.
 */
namespace _torveRen.Common.Domain;

public class DeviceLicensesJson
{
    public string SerialNumber { get;set; }
    public string RequestUserId { get; set; }
    public string RequestDate { get; set; }
    public string DueDate { get; set; }
    public string PayDay { get; set; }
}
