/*
 * Read-through cache for VehicleInfo records. Single records sit under VEHICLE_INFO, keyed by id,
 * and sets sit under VEHICLE_INFO_GROUP, keyed by "all" or by a company id. Get, GetAll and
 * GetAllByCompany try the cache first; on a miss they load from a new VehicleInfoProxy and write
 * the result back. Writes to single records never touch the group entries, and RemoveAllGroups
 * clears every group at once. Exceptions are caught and written to the console, and reads then
 * return null or an empty set.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Proxies.Device;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Caching;

public static class VehicleInfoCache
{
    public static async Task Input(VehicleInfo vehicleInfo)
    {
        // A null record is ignored and nothing is stored.
        if (vehicleInfo == null)
            return;

        try
        {
            // The key is Id.ToString(). Get looks up by the string it is given, so a later read
            // hits this entry only if the caller passes the same text form of the id.
            await CacheBase<VehicleInfo>.PutAsync(EnumCacheType.VEHICLE_INFO, vehicleInfo.Id.ToString(), vehicleInfo);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao inserir VehicleInfo: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }
    }

    public static async Task Update(VehicleInfo vehicleInfo)
    {
        if (vehicleInfo == null)
            return;

        try
        {
            // An update is the same write as Input, under the same id key.
            await Input(vehicleInfo);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao atualizar VehicleInfo: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }
    }

    public static async Task Remove(string vehicleInfoId)
    {
        try
        {
            // The id is not checked, and any failure is only logged.
            await CacheBase<VehicleInfo>.RemoveAsync(EnumCacheType.VEHICLE_INFO, vehicleInfoId);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao remover cache da VehicleInfo {vehicleInfoId}: {ex.Message}");
        }
    }

    public static async Task<VehicleInfo> Get(string vehicleInfoId)
    {
        // A null or empty id returns null without touching the cache or the proxy.
        if (string.IsNullOrEmpty(vehicleInfoId)) return null;
        VehicleInfo vehicleInfo = null;
        try
        {
            vehicleInfo = await CacheBase<VehicleInfo>.GetAsync(EnumCacheType.VEHICLE_INFO, vehicleInfoId);
            // On a miss only a non-null proxy result is written back, so an id the proxy does not
            // know goes to the proxy again on every call.
            if (vehicleInfo == null)
            {
                var proxy = CreateProxy();
                vehicleInfo = proxy.Get(vehicleInfoId);
                if (vehicleInfo != null)
                    await CacheBase<VehicleInfo>.PutAsync(EnumCacheType.VEHICLE_INFO, vehicleInfoId, vehicleInfo);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao buscar VehicleInfo: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }
        // After an exception this returns whatever was assigned before it. For example, if the
        // proxy found the record but the write-back threw, the record is still returned.
        return vehicleInfo;
    }

    public static async Task InputGroup(string key, HashSet<VehicleInfo> vehicleInfos)
    {
        // A null set or an empty key is ignored, but an empty set is still stored.
        if (vehicleInfos == null || string.IsNullOrEmpty(key))
            return;

        try
        {
            await CacheBase<HashSet<VehicleInfo>>.PutAsync(EnumCacheType.VEHICLE_INFO_GROUP, key, vehicleInfos);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao salvar grupo VehicleInfo ({key}): {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }
    }

    public static async Task<HashSet<VehicleInfo>> GetAll()
    {
        try
        {
            var list = await CacheBase<HashSet<VehicleInfo>>.GetAsync(EnumCacheType.VEHICLE_INFO_GROUP, "all");
            if (list == null)
            {
                var proxy = CreateProxy();
                // The proxy result is passed to InputGroup, which skips a null set.
                list = proxy.GetAll();
                await InputGroup("all", list);
            }

            return list;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao recuperar VehicleInfo.GetAll: {ex.Message}");
            // Any exception yields an empty set, not null.
            return new HashSet<VehicleInfo>();
        }
    }

    public static async Task<HashSet<VehicleInfo>> GetAllByCompany(string companyId)
    {
        try
        {
            // The company id itself is the group key, in the same key type as "all".
            var list = await CacheBase<HashSet<VehicleInfo>>.GetAsync(EnumCacheType.VEHICLE_INFO_GROUP, companyId);
            if (list == null)
            {
                var proxy = CreateProxy();
                // The set that the proxy builds for this company is what gets cached under the
                // company id.
                list = proxy.GetAllSharedAndByCompany(companyId);
                await InputGroup(companyId, list);
            }

            return list;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao recuperar VehicleInfo.GetAllByCompany({companyId}): {ex.Message}");
            // The collection expression here yields an empty HashSet.
            return [];
        }
    }

    public static async Task RemoveAllGroups()
    {
        try
        {
            // Clears "all" and every company group, but single VEHICLE_INFO records stay.
            await CacheBase<VehicleInfo>.RemoveAllKeysOfType(EnumCacheType.VEHICLE_INFO_GROUP);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao remover todos os grupos de VehicleInfo do Redis: {ex.Message}");
        }
    }

    public static async Task<bool> Exists(string key, string brand, string model)
    {
        try
        {
            var allVehicles = await GetAll();
            // Each pattern is the escaped input anchored at both ends, so it is an exact,
            // case-insensitive whole-string match. For example, "truck" matches "TRUCK" but not
            // "trucks", and a dot matches only a dot. A null argument, a vehicle without a Type,
            // or a null field throws and ends in false.
            Regex regexKey = new Regex($"^{Regex.Escape(key)}$", RegexOptions.IgnoreCase);
            Regex regexBrand = new Regex($"^{Regex.Escape(brand)}$", RegexOptions.IgnoreCase);
            Regex regexModel = new Regex($"^{Regex.Escape(model)}$", RegexOptions.IgnoreCase);

            return allVehicles.Any(v =>
                regexKey.IsMatch(v.Type.Key) &&
                 regexBrand.IsMatch(v.Brand) &&
                 regexModel.IsMatch(v.Model)
            );
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao verificar existência de VehicleInfo no cache: {ex.Message}");
            return false;
        }
    }

    private static VehicleInfoProxy CreateProxy()
    {
        // A new proxy is made for each miss.
        return new VehicleInfoProxy();
    }
}
