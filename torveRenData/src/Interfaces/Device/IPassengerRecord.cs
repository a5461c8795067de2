/*
 * Defines how PassengerRecord entries are added and listed for a user, filtered by device ids,
 * passenger ids and an Interval.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IPassengerRecord
    {
        void Add(PassengerRecord passengerRecord);
        List<PassengerRecord> GetAll(string userId, List<string> devicesId, List<string> passengersId, Interval interval);
    }
}
