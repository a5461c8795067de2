/*
 * Caches each user's list of notation groups under the user's ID and answers lookups of a single
 * group or a single notation code by searching that list. All reads go through GetAllByUser, which
 * returns the cached list or loads it from the proxy and stores it via Input. Every method first
 * rejects a blank user ID or one that isn't a valid ObjectId string, by returning an empty list or
 * null or by doing nothing. Exceptions are logged and turned into those same empty results.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Proxies.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Caching;

public static class NotationGroupCache
{
    /// <summary>
    /// Null or empty lists are not stored, so a user with no groups causes a proxy lookup on every
    /// read.
    /// </summary>
    public static async Task Input(string userId, List<NotationGroup> notationGroups)
    {
        if (string.IsNullOrWhiteSpace(userId) || !ObjectId.TryParse(userId, out _))
            return;

        if (notationGroups == null || notationGroups.Count == 0)
            return;

        try
        {
            await CacheBase<List<NotationGroup>>.PutAsync(EnumCacheType.NotationGroup, userId, notationGroups);
        }
        catch (Exception e)
        {
            Console.WriteLine("Erro Redis ao inserir NotationGroups do usuário " + userId + ": " + e.Message);
            Console.WriteLine("Stack: " + e.StackTrace);
        }
    }

    public static async Task<List<NotationGroup>> GetAllByUser(string userId)
    {
        if (string.IsNullOrWhiteSpace(userId) || !ObjectId.TryParse(userId, out _))
            return new List<NotationGroup>();

        try
        {
            List<NotationGroup>? groups = await CacheBase<List<NotationGroup>>.GetAsync(EnumCacheType.NotationGroup, userId);

            // Only a non-empty cached list counts as a hit.
            if (groups != null && groups.Count > 0)
                return groups;

            groups = new NotationGroupProxy().GetAllByUserId(userId);
            // Input ignores a null or empty result and catches its own cache errors, so a failed
            // store still returns the loaded groups.
            await Input(userId, groups);

            return groups ?? new List<NotationGroup>();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Erro Redis ao acessar NotationGroups do usuário " + userId + ": " + ex.Message);
            Console.WriteLine("Stack: " + ex.StackTrace);
            return new List<NotationGroup>();
        }
    }

    public static async Task<NotationGroup?> Get(string userId, string id)
    {
        if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(id))
            return null;

        // The group ID must also parse, because it is compared as an ObjectId against each group's
        // Id.
        if (!ObjectId.TryParse(userId, out _) || !ObjectId.TryParse(id, out ObjectId groupObjectId))
            return null;

        try
        {
            // Loads the user's whole list and searches it in memory, so an ID not in the list
            // gives null.
            List<NotationGroup> notationGroups = await GetAllByUser(userId);

            return notationGroups.FirstOrDefault(x => x.Id == groupObjectId);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Erro Redis ao acessar NotationGroup " + id + " do usuário " + userId + ": " + ex.Message);
            Console.WriteLine("Stack: " + ex.StackTrace);
            return null;
        }
    }

    public static async Task<NotationData?> GetNotationDataByIdUser(string userId, int code)
    {
        if (string.IsNullOrWhiteSpace(userId) || !ObjectId.TryParse(userId, out _))
            return null;

        try
        {
            List<NotationGroup> notationGroups = await GetAllByUser(userId);

            if (notationGroups == null || notationGroups.Count == 0)
                return null;

            // Searches notations across all groups in list order and returns the first one with
            // the code, treating a group with null Notations as empty. A duplicate code in a later
            // group is never returned.
            return notationGroups
                .SelectMany(x => x.Notations ?? new List<NotationData>())
                .FirstOrDefault(x => x.Code == code);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Erro Redis ao acessar NotationData code " + code + " do usuário " + userId + ": " + ex.Message);
            Console.WriteLine("Stack: " + ex.StackTrace);
            return null;
        }
    }

    public static async Task Remove(string userId)
    {
        if (string.IsNullOrWhiteSpace(userId) || !ObjectId.TryParse(userId, out _))
            return;

        try
        {
            // Clears the user's cached list so the next read reloads it from the proxy.
            await CacheBase<List<NotationGroup>>.RemoveAsync(EnumCacheType.NotationGroup, userId);
        }
        catch (Exception e)
        {
            Console.WriteLine("Erro Redis ao remover cache de NotationGroups do usuário " + userId + ": " + e.Message);
            Console.WriteLine("Stack: " + e.StackTrace);
        }
    }
}
