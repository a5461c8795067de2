/*
 * Defines storage for Route records, each built from a list of PointData under a user and device.
 * A route can be enabled or disabled per device, its status can be updated, and a latitude and
 * longitude pair can be tested against a device's route.
 */
using System.Collections.Generic;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IRoute
    {
        List<Route> GetAll(string userId);
        List<Route> GetAllByDevice(string deviceId);
        Route Get(string routeId);
        Route Add(string userId, string deviceId, string name, string description, List<PointData> points);
        /// <summary>
        /// Sets one EnumPointStatus together with a timestamp.
        /// </summary>
        void UpdateStatus(string routeId, EnumPointStatus pointStatus, DateTime dateTime);
        void Delete(string routeId);
        void EnableDeviceRoute(string routeId, bool shouldEnable);
        bool HasActiveRoute(string deviceId);
        /// <summary>
        /// Takes the position as two doubles and returns a bool for that user and device.
        /// </summary>
        bool IsDeviceInsideRoute(string userId, string deviceId, double latitude, double longitude);
        Route GetDeviceRoute(string userId, string deviceId);
    }
}
