/*
 * Stores device diagnostic records: insert, disable by item ids, update a device's vehicle and
 * diagnostic info for a user, read by device or by filters and company, and add a device history
 * entry.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceDiagnostic
    {
        void Insert(DeviceDiagnostic deviceDiagnostic);
        void SetDisabled(List<string> itemsId);
        void Update(string deviceId, string userId, DeviceDiagnosticVehicleInfo deviceInfo, DeviceDiagnosticInfo diagnostic);
        List<DeviceDiagnostic> GetAll();
        DeviceDiagnostic Get(string deviceId);
        List<DeviceDiagnostic> GetAll(List<EnumDiagnosticFilter> filter, string companyId);
        void InsertDiagnosticHistory(string deviceId);
    }
}
