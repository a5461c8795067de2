/*
 * Serves the full list of states and their cities from a single cache entry under "all". On a miss
 * it builds the list from the proxy's records and caches the result. Each state is flattened into
 * StateData with a string ID, and each city into CityData with a string code. RemoveAllStates
 * deletes the entry so the next GetStates call rebuilds it.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Proxies.General;

namespace _torveRen.Data.Caching;

public class StateCache
{
    public static async Task<IList<StateData>> GetStates()
    {
        List<StateData> states = new List<StateData>();

        try
        {
            states = await CacheBase<List<StateData>>.GetAsync(EnumCacheType.State, "all");

            if (states == null || states.Count == 0)
            {
                // A city without a point gets latitude and longitude 0. Any exception in this
                // projection, such as a state with null Cities, leaves states null or empty, so
                // the method returns an empty list.
                states = new StateProxy().GetAll()
                       .Select(x => new StateData
                       {
                           Code = x.Code,
                           ID = x.ID.ToString(),
                           Name = x.Name,
                           Cities = x.Cities.Select(y => new CityData
                           {
                               Code = y.Code.ToString(),
                               Name = y.Name,
                               County = y.County,
                               Latitude = y.Point?.Latitude ?? 0,
                               Longitude = y.Point?.Longitude ?? 0,
                               StateDistrict = y.StateDistrict
                           }).ToList()
                       }).ToList();

                // Empty results are not cached, so the proxy is tried again on each call until it
                // returns states.
                if (states != null && states.Count > 0)
                    await CacheBase<List<StateData>>.PutAsync(EnumCacheType.State, "all", states);
                else
                    states = new List<StateData>();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Erro Redis ao acessar estados: " + ex.Message);
            Console.WriteLine("Stack: " + ex.StackTrace);
        }

        // Failures are only logged, leaving an empty list or whatever was
        // assigned before the error.
        return states ?? new List<StateData>();
    }

    public static async Task RemoveAllStates()
    {
        try
        {
            // Only the "all" key is removed, and the next GetStates call repeats the full
            // projection.
            await CacheBase<List<StateData>>.RemoveAsync(EnumCacheType.State, "all");
        }
        catch (Exception ex)
        {
            Console.WriteLine("Erro Redis ao limpar cache de estados: " + ex.Message);
            Console.WriteLine("Stack: " + ex.StackTrace);
        }
    }
}
