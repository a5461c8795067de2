/*
 * Storage for DeviceAndTcuDiagnostics records: update, read by id or device, delete.
 */
using _torveRen.Common.Domain;

public interface IDeviceAndTcuDiagnostics
{
    void Update(DeviceAndTcuDiagnostics data);
    void DeleteAll();
    void DeleteByDevice(string deviceId);
    void DeleteByDevice(List<string> deviceIds);
    void DeleteById(string id);
    DeviceAndTcuDiagnostics GetById(string id);
    DeviceAndTcuDiagnostics GetByDevice(string deviceId);
}
