/*
 * A named, coded geofence whose outline is its list of latitude/longitude points.
 */
using _torveRen.Common.Data.General;

namespace _torveRen.Common.Data.Device
{
    public class GeoFenceApi
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public List<LatLngData> Points { get; set; }

    }
}
