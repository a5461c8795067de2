/*
 * Device fields for a driver app: identity, plate, integer manufacturer code, and a flag for
 * warning sounds.
 */
namespace _torveRen.Common.Data.Api
{
    public class DeviceAppApi
    {
        public string Id { get; set; }
        public string SerialNumber { get; set; }
        public string Name { get; set; }
        public string Plate { get; set; }
        public bool DriverAppWithWarningSound { get; set; }
        public int Manufacturer { get; set; }
    }
}
