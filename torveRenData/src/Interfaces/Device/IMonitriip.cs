/*
 * Defines storage for Monitriip event items tied to a device, plate and imei. Writers cover
 * location, driver, stop, and trip start or end events. Items are read back in batches and marked
 * as sent one by one.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IMonitriip
    {
        void UpdateAsSent(string itemId);

        /// <summary>
        /// This overload takes prebuilt items in bulk. The next one builds a single location item
        /// from its fields.
        /// </summary>
        void AddLocation(List<Common.Domain.Monitriip> data);
        void AddLocation(string userId, string deviceId, string plate, string imei,
            DateTime eventTime, double speed, int travelledDistance,
            EnumMonitriipEngineSituation engineSituation, EnumMonitriipDoorSituation doorSituation);

        void AddDriver(string userId, string deviceId, string plate, string imei,
            DateTime eventTime, string driverId, EnumMonitriipEventType eventType);

        void AddStop(string userId, string deviceId, string plate, string imei,
            DateTime eventTime, EnumMonitriipStopReasonCode stopReasonCode);

        void AddStartEndTrip(string userId, string deviceId, string plate, string imei,
            DateTime eventTime, string lineId, EnumMonitriipEventType eventType);

        /// <summary>
        /// Returns at most as many items as numberToTake asks for, which is 1000 if no value is
        /// given.
        /// </summary>
        List<Common.Domain.Monitriip> GetAll(int numberToTake = 1000);

        /// <summary>
        /// Takes only a deviceId and returns a bool.
        /// </summary>
        bool InTrip(string deviceId);
    }
}
