/*
 * A named group owned by a user, listing permissions, device groups, driver groups and member user
 * IDs. Permissions are stored as enum names (strings), so renaming an EnumPermission member stops
 * stored groups from mapping back to it. OldDeviceGroups exists only in memory.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class UserGroup: ICloneable
    {
        [BsonId]
       public ObjectId Id { get; set; }
        [BsonIgnore]
        public string Id_String => Id.ToString();
        [BsonRequired]
        public ObjectId Id_User { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public List<EnumPermission> Permissions { get; set; }
        [BsonIgnoreIfNull]
        public List<string> DeviceGroups { get; set; }
        [BsonIgnoreIfNull]
        public List<string> DriversGroup { get; set; }
        [BsonRequired]
        public List<string> Users { get; set; }
        [BsonIgnore]
        public List<string> OldDeviceGroups { get; set; }

        /// <summary>
        /// Clone is shallow: the copy shares the same List instances, so adding to or removing from
        /// Permissions, Users, DeviceGroups, DriversGroup or OldDeviceGroups on the clone also
        /// changes the original. Assign new lists to the clone if the two must differ.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
