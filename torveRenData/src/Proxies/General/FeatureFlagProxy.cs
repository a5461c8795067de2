/*
 * Reads and adds feature flag records, each pairing a Feature name with a Flag string, through the
 * query-builder Mongo base on the primary connection type.
 */
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.General
{
    public class FeatureFlagProxy : MongoBase<_torveRen.Common.Domain.FeatureFlag, MongoPrimary>, IFeatureFlag
    {
        public FeatureFlagProxy() : base(true, true, true, false)
        {
        }

        public Common.Domain.FeatureFlag Get(string feature)
        {
            return MongoSingle(Query.EQ(PropertyName(x => x.Feature), feature), true);
        }

        public void Insert(string feature, string flag)
        {
            // Insert adds a new record without looking for an existing one with the same feature
            // name.
            Common.Domain.FeatureFlag entity = new Common.Domain.FeatureFlag { Feature = feature, Flag = flag };

            MongoAdd(entity);
        }

        internal void CreateIndexes()
        {
        }
    }
}
