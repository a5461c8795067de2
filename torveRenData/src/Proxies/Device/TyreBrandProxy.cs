/*
 * Reads and writes tyre brands through the MongoBase helper. Add stores a brand that holds only a
 * name and returns that same object. GetAll loads every brand, with no user filter, and orders the
 * list by name.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class TyreBrandProxy : MongoBase<TyreBrand, MongoSecondary>, ITyreBrand
    {
        public TyreBrandProxy() : base(true, true, true, false)
        {
        }

        #region Public Method(s)
        /// <summary>
        /// No lookup for an existing brand with the same name is done here.
        /// </summary>
        public TyreBrand Add(string name)
        {
            TyreBrand result = new TyreBrand { Name = name };

            MongoAdd(result);

            return result;
        }

        public List<TyreBrand> GetAll()
        {
            var coll = MongoSelect();

            return coll.OrderBy(x => x.Name).ToList();
        }

        internal void CreateIndexes()
        {

        }
        #endregion
    }
}
