/*
 * Adds the owning Bill to a BillDevice entry and inherits all of its fields.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Setup;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class BillDeviceData : BillDevice
    {
        public Bill Bill { get; set; }
    }
}
