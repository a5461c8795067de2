/*
 * Keeps users' addresses in MongoDB, one document per address, each with its type and geographic
 * point. Save upserts on the pair of user and address type, so repeated saves keep a single
 * address per type. Add inserts unconditionally and can create a second address of the same type.
 * Reads fetch one address by user and type, every address of a user, one type of address for a set
 * of users, or the whole collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using _torveRen.Common.Domain;
using _torveRen.Common.Data.General;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.User
{
    public class UserAddressProxy : MongoBaseNew<UserAddress>, IUserAddress
    {
        public UserAddressProxy() : base(true, true, true, true, false)
        {
        }

        public void Save(string userId, string street, string city, string state, string postcode, string county, string country, EnumAddressType addressType, PointData point)
        {
            // With IsUpsert, a document matching this user and type is overwritten, and a missing
            // one is inserted. ID_User and Type are set explicitly so that an inserted document
            // carries them. CreationTime is rewritten on every save, and Timestamp holds the ticks
            // of a separate UtcNow read.
            MongoUpdate(
               mongoFilter.And(
                   mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                   mongoFilter.Eq(x => x.Type, addressType)),
               mongoUpdate.Combine(
                   mongoUpdate.Set(x => x.ID_User, ObjectId.Parse(userId)),
                   mongoUpdate.Set(x => x.Street, street),
                   mongoUpdate.Set(x => x.City, city),
                   mongoUpdate.Set(x => x.State, state),
                   mongoUpdate.Set(x => x.Postcode, postcode),
                   mongoUpdate.Set(x => x.County, county),
                   mongoUpdate.Set(x => x.Country, country),
                   mongoUpdate.Set(x => x.Type, addressType),
                   mongoUpdate.Set(x => x.CreationTime, DateTimeUtil.UtcNow),
                   mongoUpdate.Set(x => x.Timestamp, DateTimeUtil.UtcNow.Ticks),
                   mongoUpdate.Set(x => x.Point, point)),
               new UpdateOptions
               {
                   IsUpsert = true
               });
        }

        /// <summary>
        /// Unlike Save, this does not check for an existing address of the same type, and it leaves
        /// CreationTime and Timestamp unset.
        /// </summary>
        public void Add(string userId, string street, string city, string state, string postcode, string county, string country, EnumAddressType addressType, PointData point)
        {
            var userAddress = new UserAddress
            {
                ID_User = ObjectId.Parse(userId),
                Street = street,
                City = city,
                State = state,
                Postcode = postcode,
                County = county,
                Country = country,
                Type = addressType,
                Point = point
            };
            MongoInsert(userAddress);
        }

        public void Delete(string id)
        {
            MongoDelete(mongoFilter.Eq(x => x.ID, ObjectId.Parse(id)));
        }

        /// <summary>
        /// Changes only the point of the address with this document id; all other fields stay as
        /// stored.
        /// </summary>
        public void Update(string addressId, PointData point)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(addressId)),
                                     mongoUpdate.Set(x => x.Point, point));
        }

        public UserAddress Get(string userId, EnumAddressType addressType)
        {
            List<FilterDefinition<UserAddress>> filters = new List<FilterDefinition<UserAddress>>();

            filters.Add(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)));
            filters.Add(mongoFilter.Eq(x => x.Type, addressType));

            // If several addresses share this user and type, which Add allows, this returns just
            // the first one found.
            return MongoFirstOrDefault(mongoFilter.And(filters));
        }

        public List<UserAddress> GetAll(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)));
        }

        public List<UserAddress> GetAll(List<string> usersId, EnumAddressType addressType)
        {
            // Every id in usersId is parsed first, so one malformed id throws before any query
            // runs. An empty list gives an $in with no values, which matches nothing.
            return MongoList(mongoFilter.And(mongoFilter.In(x => x.ID_User, usersId.Select(ObjectId.Parse)), mongoFilter.Eq(x => x.Type, addressType)));
        }

        public List<UserAddress> GetAll()
        {
            var list = MongoList(mongoFilter.Empty).ToList();
            return list;
        }

    }
}
