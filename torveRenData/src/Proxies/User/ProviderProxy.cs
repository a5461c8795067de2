/*
 * Stores and queries a user's provider records in MongoDB using the legacy Query builders of the
 * MongoBase helper. Add builds a provider from loose fields, stamps a UTC creation time and
 * inserts it. Update reloads the provider by id, overwrites its editable fields and saves the
 * whole document. Lookups match by id, or by user plus the digits of the document. Listings
 * separate a user's ordinary providers from the internal-usage ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Data.General;
using _torveRen.Data.Interfaces.User;
using _torveRen.Common.Utilities;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Conventions;
using _torveRen.Data.Framework.Context;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.User
{
    public class ProviderProxy : MongoBase<Provider, MongoSecondary>, IProvider
    {
        public ProviderProxy() : base(true, true, true, false)
        {
        }

        /// <summary>
        /// Every id string goes through ObjectId.Parse, which throws FormatException unless it is a
        /// 24-character hex string. CreationTime and InternalUsage are set only here, and Update
        /// leaves them alone.
        /// </summary>
        public Provider Add(string userId, string name, string fantasyName, string document, string description, string address, string city, string state, string postcode, PointData pointData, bool internalUsage)
        {
            var provider = new Provider
            {
                ID_User = ObjectId.Parse(userId),
                Name = name,
                FantasyName = fantasyName,
                Document = document,
                Description = description,
                City = city,
                InternalUsage = internalUsage,
                CreationTime = DateTimeUtil.UtcNow,
                PointData = pointData,
                Address = address,
                Postcode = postcode,
                State = state
            };

            MongoAdd(provider);

            return provider;
        }

        public Provider Update(string providerId, string name, string fantasyName, string document, string description, string address, string city, string state, string postcode, PointData pointData)
        {
            // Expects providerId to name an existing provider. The loaded document is changed in
            // place and saved whole, so fields not assigned here (user, InternalUsage,
            // CreationTime) keep their stored values.
            var provider = Get(providerId);
            provider.Name = name;
            provider.FantasyName = fantasyName;
            provider.Document = document;
            provider.Description = description;
            provider.City = city;
            provider.Address = address;
            provider.State = state;
            provider.Postcode = postcode;
            provider.PointData = pointData;

            MongoSave(provider);

            return provider;
        }

        public void Delete(string providerId)
        {
            var query = Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(providerId));

            MongoDelete(query);
        }

        public Provider Get(string providerId)
        {
            var query = Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(providerId));

            var entity = MongoSingle(query, true);

            return entity;
        }

        public Provider GetByDocument(string userId, string document)
        {
            // Formatting is ignored: only the digits are kept and joined with lazy wildcards, so
            // "12.345-6" becomes ^1.*?2.*?3.*?4.*?5.*?6$ and matches a stored document with any
            // characters between those digits. Input with no digits yields ^$, which matches only
            // an empty Document.
            var regexString = Regex.Replace(document, "[^0-9]", "");
            var regex = new BsonRegularExpression("^" + String.Join(".*?", regexString.ToCharArray()) + "$");
            var query = Query.And(Query.Matches(PropertyName(x => x.Document), regex), Query.EQ(PropertyName(x => x.ID_User), ObjectId.Parse(userId)));

            var entity = MongoSingle(query, true);

            return entity;
        }

        /// <summary>
        /// Sorted by Name, and leaves out the internal-usage providers that GetAllInternal returns
        /// across all users.
        /// </summary>
        public List<Provider> GetAll(string userId)
        {
            var list = MongoSelect(x => x.ID_User == ObjectId.Parse(userId) && !x.InternalUsage)
                           .OrderBy(x => x.Name)
                           .ToList();
            return list;
        }
        public List<Provider> GetAllInternal()
        {
            var list = MongoSelect(x => x.InternalUsage)
                           .OrderBy(x => x.Name)
                           .ToList();
            return list;
        }
        internal void CreateIndexes()
        {
        }

    }
}
