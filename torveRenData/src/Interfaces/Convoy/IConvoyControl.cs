/*
 * Contract for ConvoyControl records: insert, update, status change, removal, lookup by id, and
 * lists by user with device or status, unfiltered, or for a report.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.Convoy;

public interface IConvoyControl
{
    void Insert(ConvoyControl convoyControl);
    void Remove(string id);

    ConvoyControl Get(string id);

    List<ConvoyControl> GetAll(string userId, string deviceId);

    List<ConvoyControl> GetAllWithoutFilters();

    /// <summary>
    /// Report query over a user's devices, a set of statuses and a date range.
    /// </summary>
    List<ConvoyControl> GetReport(string userId, List<string> devices, List<EnumConvoyStatus> status, DateTime startDate, DateTime endDate);

    List<ConvoyControl> GetAll(string userId, EnumConvoyStatus status);

    void Update(ConvoyControl convoyControl);

    void UpdateStatus(string id, EnumConvoyStatus status);
}
