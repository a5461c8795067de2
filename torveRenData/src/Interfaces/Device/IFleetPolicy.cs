/*
 * Declares insert, update, delete and read of fleet policies, with listing per user. Insert
 * returns a FleetPolicy.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IFleetPolicy
    {
        FleetPolicy Insert(FleetPolicy fleetPolicy);
        /// <summary>
        /// Update takes the settings separately, plus an optional whole policy defaulting to null.
        /// </summary>
        void Update(string fleetPolicyId, FleetPolicySettings settings, FleetPolicy fleetPolicy = null);
        void Delete(string fleetPolicyId);
        FleetPolicy Get(string fleetPolicyId);
        List<FleetPolicy> GetAll(string userId);
    }
}
