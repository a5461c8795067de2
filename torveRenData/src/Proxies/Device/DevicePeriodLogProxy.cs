/*
 * Writes and reads a log of a device's movement-period settings, kept through the Mongo base
 * class. Each insert records one complete snapshot of the settings with the action id and creation
 * time. Get returns every snapshot for a device, newest first.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device;


public class DevicePeriodLogProxy : MongoBaseNew<DevicePeriodLog>, IDevicePeriodLog
{
    public DevicePeriodLogProxy() : base(true, true, true, true, false) { }

    /// <summary>
    /// Metodo para incluir o log completo dos períodos de movimentação dispositivo. 
    /// </summary>
    public void InsertLogDevicePeriodOfMovement(string deviceId, string actionId, DateTime creationTime, List<Period> periods, bool allowMovementOnHoliday,
        bool blockAutomatically, bool enableEngineOffAlertInWorkPeriod)
    {

        // ObjectId.Parse throws if deviceId or actionId is not a valid ObjectId string, so nothing
        // is inserted then.
        var insertModel = new DevicePeriodLog
        {
            ID_Device = ObjectId.Parse(deviceId),
            ID_Action = ObjectId.Parse(actionId),
            CreationTime = creationTime,
            PeriodOfMovement = periods,
            AvoidMovementOnHoliday = allowMovementOnHoliday,
            EnableEngineOffAlertInWorkPeriod = enableEngineOffAlertInWorkPeriod,
            DoBlockAutomatically = blockAutomatically
        };
        MongoInsert(insertModel);
    }

    /// <summary>
    /// Pesquisar por id do dispositivo no log dos períodos de movimentação.
    /// </summary>
    public List<DevicePeriodLog> Get(string deviceId)
    {
        // Empty input or the empty ObjectId returns null rather than an empty list, so callers
        // must check for null.
        if (string.IsNullOrEmpty(deviceId) || deviceId == ObjectId.Empty.ToString()) { return null; }

        // Sorting by CreationTime descending puts the most recent snapshot at index 0.
        return MongoList(mongoFilter.Eq(x => x.ID_Device, ObjectId.Parse(deviceId)), mongoSort.Descending(a => a.CreationTime));
    }
}
