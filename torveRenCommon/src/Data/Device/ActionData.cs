/*
 * Pairs a device with one GPS record, so both can be passed around together.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Common.Data.Device
{
    public class ActionData
    {
        public _torveRen.Common.Domain.Device Device { get; set; }
        public DeviceGps DeviceGps { get; set; }
    }
}
