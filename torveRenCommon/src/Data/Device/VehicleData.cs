/*
 * Holds a vehicle's registration details (plate, Renavam, fuel, brand and model, year, color and
 * other notes), all as plain strings, the year included.
 */
namespace _torveRen.Common.Data.Device
{
    public class VehicleData
    {
        public string Plate { get; set; }
        public string Renavam { get; set; }
        public string Fuel { get; set; }
        public string BrandModel { get; set; }
        public string Year { get; set; }
        public string Color { get; set; }
        public string Other { get; set; }
    }
}
