/*
 * Returns device products by running the inherited Mongo select and copying its results into a
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device;

public class DeviceProductProxy : MongoBase<DeviceProduct, MongoSecondary>, IDeviceProduct
{
    public List<DeviceProduct> GetAll()
    {
        // ToList runs the query immediately, so callers receive a materialized list rather than a
        // deferred sequence.
        return MongoSelect().ToList();
    }

    /// <summary>
    /// Hides the inherited CreateIndexes with an empty body, so calls made through this type create
    /// no indexes.
    /// </summary>
    internal new void CreateIndexes()
    {
    }

    public DeviceProductProxy()
        : base(true, true, true, false)
    {
    }
}
