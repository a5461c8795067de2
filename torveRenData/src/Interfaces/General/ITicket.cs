/*
 * Declares ticket storage: creating tickets with watchers, type, subject and device data, updating
 * messages and reminders, rating, removing and querying by user, device, protocol number or open
 * state. The public, expired and activity queries return lists, counts or per-interval
 * MapReduceTicketActivity results.
 */
using _torveRen.Data.Proxies.General;
namespace _torveRen.Data.Interfaces.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

public interface ITicket
{
    /// <summary>
    /// typeId and subjectId are nullable while their names are required. The last three parameters
    /// are optional: isPublic and isFromApi default to false, and deviceDiagnostic to null.
    /// </summary>
    Ticket Add(string userId, string userName, HashSet<string> watchersId, string creatorId, string creatorName,
        string? typeId, string? subjectId, string typeName, string subjectName, string protocolNumber, string title,
        string message,
        DateTime? reminderTime, bool isOpen, string device, string deviceName, string branch, string branchName,
        string subjectComplement, bool isPublic = false, TicketDeviceDiagnosticData? deviceDiagnostic = null, bool isFromApi = false);

    /// <summary>
    /// The long Update form also sets userReplied, the responsible and two int time limits. The
    /// short overload below sets only watchers, message, reminder and open state.
    /// </summary>
    Ticket Update(string ticketId, string updaterId, string updatorName, HashSet<string> watchersId,
        string message, DateTime? reminderTime, bool isOpen, bool userReplied, string responsibleId,
        string responsibleName,
        int maxTimeToAnswer, int maxTimeToClose);

    Ticket Update(string ticketId, string updaterId, string updatorName, HashSet<string> watchersId,
        string message, DateTime? reminderTime, bool isOpen);

    /// <summary>
    /// Takes a list of ticket ids, so several tickets are removed in one call.
    /// </summary>
    void Remove(List<string> tickestId);

    void Rating(string ticketId, int rating);

    void UpdateReminderAsSent(string ticketId);

    /// <summary>
    /// Lookup by protocol number is scoped to a user, while the overload below uses the ticket id
    /// alone.
    /// </summary>
    Ticket Get(string userId, string protocolNumber);

    Ticket Get(string ticketId);

    Ticket GetOpened(string deviceId, string typeId, string subjectId);

    List<Ticket> GetAll(string userId);

    List<Ticket> GetAll(string userId, bool opened);

    List<Ticket> GetAll(string userId, string typeId);

    List<Ticket> GetAll(bool opened);

    /// <summary>
    /// excludeComments defaults to false when omitted.
    /// </summary>
    List<Ticket> GetAllOpened(string userId, bool excludeComments = false);

    List<Ticket> GetAllPublic(bool isOpen);
    List<Ticket> GetAllPublic(string userId, bool isOpen);

    List<Ticket> GetAllReminderExpired();

    List<Ticket> GetAllByDevice(string deviceId);

    long GetTotalPublic(bool isOpen);
    long GetTotalPublic(string userId, bool isOpen);

    long GetTotalExpired(string userId);

    IEnumerable<MapReduceTicketActivity> GetActivity(string userId, Interval interval);
}
