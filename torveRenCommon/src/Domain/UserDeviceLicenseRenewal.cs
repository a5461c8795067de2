/*
 * UserDeviceLicenseRenewal records one license renewal request made by a user at a UTC time. The
 * requester and the machine ids are held in LicenseRenewalInfo.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class UserDeviceLicenseRenewal
    {
        [BsonId] public ObjectId Id { get; set; }

        public ObjectId UserId { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime WhenUtc { get; set; }

        [BsonRequired] public LicenseRenewalInfo Input { get; set; }
        /// <summary>
        /// Returns the id as its 24-character hex text. Setting it parses the text and throws on
        /// anything that is not a valid ObjectId.
        /// </summary>
        [BsonIgnore] public string IdAsStr { get => Id.ToString(); set => Id = ObjectId.Parse(value); }
    }

    public class LicenseRenewalInfo
    {
        public UserPlatformMembershipInfo Requester { get; set; }
        public IEnumerable<string> MachinesIds { get; set; }
    }
}
