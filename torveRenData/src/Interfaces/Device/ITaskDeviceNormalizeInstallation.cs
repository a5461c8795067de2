/*
 * Defines how TaskDeviceNormalizeInstallation entries are queued one by one through Insert and
 * listed in full through GetAllToNormalize.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface ITaskDeviceNormalizeInstallation
    {
        void Insert(TaskDeviceNormalizeInstallation task);
        List<TaskDeviceNormalizeInstallation> GetAllToNormalize();
    }
}
