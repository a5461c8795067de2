/*
 * Device record for the API, with identity, vehicle and registration fields; ManufacturerName is
 * computed from the integer Manufacturer.
 */
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Data.Api
{
    public class DeviceApi
    {
        public string Id { get; set; }

        public string UserId { get; set; }

        public int Manufacturer { get; set; }
        /// <summary>
        /// Recomputed on each read through EnumHelper&lt;EnumManufacturer&gt; and has no setter, so
        /// it changes only when Manufacturer changes.
        /// </summary>
        public string ManufacturerName => EnumHelper<EnumManufacturer>.ToString(Manufacturer);

        public string SerialNumber { get; set; }

        public string Name { get; set; }

        public string Plate { get; set; }

        public string Model { get; set; }

        public string Brand { get; set; }

        public string Color { get; set; }

        public string Renavam { get; set; }

        public string Chassi { get; set; }
    }
}
