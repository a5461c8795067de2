/*
 * Saves and queries login packages keyed by imei through the inherited Mongo helpers, returning
 * either the last one or all within a time window.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class PackageLoginProxy : MongoBaseNew<PackageLogin>, IPackageLogin
    {
        public PackageLoginProxy() : base() { }

        public void Add(PackageLogin packageLogin)
        {
            MongoInsert(packageLogin);
        }
        /// <summary>
        /// Loads every match and keeps the last in the order MongoList returns, or the default when
        /// none match.
        /// </summary>
        public PackageLogin GetLast(long imei)
        {
            return MongoList(mongoFilter.Eq(x => x.Imei, imei)).LastOrDefault();
        }

        public System.Collections.Generic.List<PackageLogin> GetAll(long imei, Interval interval)
        {
            // Both bounds are inclusive, so a login stamped exactly at interval.End is returned.
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.Imei, imei),
                                             mongoFilter.And(mongoFilter.Gte(x => x.DateTime, interval.Start),
                                                             mongoFilter.Lte(x => x.DateTime, interval.End))));
        }
    }
}
