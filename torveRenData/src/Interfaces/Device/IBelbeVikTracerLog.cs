/*
 * Declares storage for tracer log records keyed by a ulong imei: adding records, reading the
 * latest state for one or many imeis, paged or interval queries, and recording malformed packages
 * and flow logs.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device;

public interface IBelbeVikTracerLog
{
    void Add(BelbeVikTracerLog log, ushort? currentIndex = null);
    BelbeVikTracerLatest GetLatest(ulong imei);
    List<BelbeVikTracerLatest> GetLatest(List<ulong> imei);
    /// <summary>
    /// typeMessage defaults to the string "All" when omitted.
    /// </summary>
    List<BelbeVikTracerLog> GetLatest(ulong imei, int currentPage, int pageSize, string typeMessage = "All");
    List<BelbeVikTracerLog> GetAll(ulong imei, Interval interval);
    void AddBadFormedPackage(BelbeVikTracerNotInCompliance packageNotInCompliance);
    void AddFlowLog(BelbeVikFlowLog packageNotInCompliance);
    void SetLastSyncIndex(ulong imei, uint curIndex, byte attemptsGetNext);
    /// <summary>
    /// Pairs with SetLastSyncIndex; results come back through out parameters, and curIndex is
    /// nullable so no stored index can be reported.
    /// </summary>
    void GetLastSyncIndex(ulong imei, out uint? curIndex, out byte attemptsGetNext);
    BelbeVikTracerLog GetLastFromHistoric(ulong imei);
    List<BelbeVikTracerLog> GetAllWithoutData(ulong imei, Interval interval);
}
