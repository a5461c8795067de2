/*
 * Saves installation-normalization tasks to MongoDB through an inherited base class and returns
 * the tasks still in the REGISTERED status, using the filter builder that the base class provides.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class TaskDeviceNormalizeInstallationProxy : MongoBaseNew<TaskDeviceNormalizeInstallation>, ITaskDeviceNormalizeInstallation
    {
        public void Insert(TaskDeviceNormalizeInstallation task)
        {
            // No insert options are passed, so the base method's handling of a null options object
            // applies.
            base.MongoInsert(task, (InsertOneOptions)null);
        }
        public List<TaskDeviceNormalizeInstallation> GetAllToNormalize()
        {
            // Tasks still in their first status have not been taken up yet.
            return MongoList(mongoFilter.Eq(x => x.Status, EnumDeviceNormalizeInstallation.REGISTERED));
        }

        /// <summary>
        /// The five flags go to the base class unchanged.
        /// </summary>
        public TaskDeviceNormalizeInstallationProxy() : base(true, true, true, true, false)
        {
        }
    }
}
