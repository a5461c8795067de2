/*
 * Describes a device's passenger route: the device id and name, a quantity, and a list of route
 * stops. Each stop carries its coordinates, name, address and estimated time.
 */
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Data.General
{
    [Serializable]
    public class PassengerRouteDto
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public int Quantity { get; set; }
        public List<PassengerRouteWays> RouteWays { get; set; }
    }
    public class PassengerRouteWays
    {
        /// <summary>
        /// Order gives the stop's position in the route; nothing here sorts the list by it.
        /// </summary>
        public int Order { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        public string Name { get; set; }
        public string FullAddress { get; set; }
        public DateTime EstimatedDate { get; set; }
        /// <summary>
        /// Derived from EstimatedDate and converted to South America Standard Time on each read.
        /// </summary>
        public DateTime LocalCreationTime => EstimatedDate.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
