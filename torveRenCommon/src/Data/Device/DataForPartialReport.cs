/*
 * Groups a device id, an interval and an integer speed as the input data for a partial report.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using Newtonsoft.Json;

namespace _torveRen.Common.Data.Device
{
    public class DataForPartialReport
    {
        public string DeviceId { get; set; }
        
        public Interval Interval { get; set; }
        
        public int Speed { get; set; }
    }
}
