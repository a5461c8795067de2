using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class TaskDeviceNormalizeInstallationProxy : MongoBaseNew<TaskDeviceNormalizeInstallation>, ITaskDeviceNormalizeInstallation
    {
        public void Insert(TaskDeviceNormalizeInstallation task)
        {
            // The null cast selects the InsertOneOptions overload, so the driver's default insert
            // options apply.
            base.MongoInsert(task, (InsertOneOptions)null);
        }
        /// <summary>
        /// The five flags are passed through unchanged to MongoBaseNew.
        /// </summary>
        public TaskDeviceNormalizeInstallationProxy() : base(true, true, true, true, false)
        {
        }
    }
}
