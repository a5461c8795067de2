/*
 * Setup payload that pairs a key with a device's id, serial number, name and plate.
 */
namespace _torveRen.Common.Data.Api
{
    public class SetupApi
    {
        public string Key { get; set; }
        public string Id { get; set; }
        public string SerialNumber { get; set; }
        public string Name { get; set; }
        public string Plate { get; set; }
    }
}
