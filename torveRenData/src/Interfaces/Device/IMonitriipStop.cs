/*
 * Defines how stop events are added with a reason code and time, and how they are listed for a
 * user within an Interval.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IMonitriipStop
    {
        void Add(string userId, string deviceId, EnumMonitriipStopReasonCode type,DateTime dateTime);
        List<MonitriipStop> GetAll(string userId, Interval interval);
    }
}
