/*
 * Projection of a device's id and status as read from MongoDB, plus a display name resolved from
 * resources that is never stored.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Resources.Erp.Users;
using System;

namespace _torveRen.Common.Data.Device
{
    public class DeviceStatus
    {
        [BsonElement("_id")]
        public ObjectId DeviceId { get; set; }

        [BsonElement("Status")]
        public EnumDeviceStatus Status { get; set; }

        [BsonIgnore]
        public string StatusName
        {
            get
            {
                switch (this.Status)
                {
                    case EnumDeviceStatus.ACTIVE:
                        return Edit.Active;
                    case EnumDeviceStatus.DELETED:
                        return Edit.Deleted;
                    case EnumDeviceStatus.NO_DEVICE:
                        return Edit.NoDevice;
                    case EnumDeviceStatus.SWAPPED:
                        return Edit.Swapped;
                    case EnumDeviceStatus.STOCK:
                        return Edit.Stock;
                    default:
                        // Any status without a case here throws, so a new EnumDeviceStatus member
                        // needs a matching case before StatusName is read for it.
                        throw new Exception("EnumDeviceStatus not found: " + Status.ToString());
                }
            }
        }
    }
}
