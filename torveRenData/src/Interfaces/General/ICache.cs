/*
 * Declares the contract for cache entries per EnumCacheServer. It clears a stored request or
 * response for one item, type and server, clears all responses, and lists entries for a server.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface ICache
    {
        void CleanRequest(string itemId, EnumCacheType type, EnumCacheServer server);
        void CleanResponse(string itemId, EnumCacheType type, EnumCacheServer server);
        void CleanAllResponse();
        List<Cache> GetAll(EnumCacheServer server);
    }
}
