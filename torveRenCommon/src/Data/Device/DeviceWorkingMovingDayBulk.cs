
/*
 * Extends the inherited moving-day type with a settable string device identifier.
 */
namespace _torveRen.Common.Data.Device
{
    public class DeviceWorkingMovingDayBulk : DeviceWorkingMovingDay
    {
        public string DeviceId { get; set; }
    }
}
