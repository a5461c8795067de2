/*
 * Keeps single drivers in a cache under their ID and keeps grouped driver lists under a
 * master-and-user key, reading through to the proxy on a miss. Every driver write or removal then
 * calls UserCache.RemoveAllDriversForUsers and clears all cached driver groups, because grouped
 * lists may hold the changed driver. Those steps run in that order, so if the user step throws,
 * the group lists stay cached. All methods catch exceptions and only log them to the console.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Proxies.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Caching;
    public class DriverCache
    {
        /// <summary>
        /// A null driver does nothing. If the put succeeds but a later step throws, the driver
        /// stays cached and the remaining invalidation is skipped.
        /// </summary>
        public static async Task Input(Driver driver)
        {
            if (driver is null)
                return;

            try
            {
                await CacheBase<Driver>.PutAsync(EnumCacheType.Driver, driver.ID.ToString(), driver);
                await UserCache.RemoveAllDriversForUsers();
                await RemoveAllDriverGroups();
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro Redis ao inserir driver: " + e.Message);
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Null entries are skipped, and the invalidations run once after all puts rather than once
        /// per driver. A failing put stops the loop, leaving earlier drivers cached and skipping
        /// invalidation.
        /// </summary>
        public static async Task InputMultiple(List<Driver> drivers)
        {
            if (drivers is null || drivers.Count == 0)
                return;

            try
            {
                foreach (Driver? driver in drivers)
                {
                    if (driver is not null)
                        await CacheBase<Driver>.PutAsync(EnumCacheType.Driver, driver.ID.ToString(), driver);
                }

                await UserCache.RemoveAllDriversForUsers();
                await RemoveAllDriverGroups();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro Redis ao inserir múltiplos drivers: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Delegates to Input, so an update is a plain overwrite followed by the same
        /// invalidations.
        /// </summary>
        public static async Task Update(Driver driver)
        {
            if (driver is null)
                return;

            try
            {
                await Input(driver);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro Redis ao atualizar driver: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Only the exception message is logged here, not the stack trace.
        /// </summary>
        public static async Task Remove(string driverId)
        {
            try
            {
                await CacheBase<Driver>.RemoveAsync(EnumCacheType.Driver, driverId);
                await UserCache.RemoveAllDriversForUsers();
                await RemoveAllDriverGroups();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao invalidar cache do driver " + driverId + ": " + ex.Message);
            }
        }

        /// <summary>
        /// A null list throws inside the try block, so it is only logged.
        /// </summary>
        public static async Task RemoveMultipleDrivers(List<string> driversId)
        {
            try
            {
                foreach (string id in driversId)
                    await CacheBase<Driver>.RemoveAsync(EnumCacheType.Driver, id);

                await UserCache.RemoveAllDriversForUsers();
                await RemoveAllDriverGroups();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao invalidar múltiplos caches de drivers: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Clears every key of the Driver type across all masters, then the dependent caches.
        /// </summary>
        public static async Task RemoveAllDrivers()
        {
            try
            {
                await CacheBase<Driver>.RemoveAllKeysOfType(EnumCacheType.Driver);
                await UserCache.RemoveAllDriversForUsers();
                await RemoveAllDriverGroups();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao invalidar cache de Drivers: " + ex.Message);
            }
        }

        /// <summary>
        /// A cache read error skips the proxy and returns null. An error while caching the proxy
        /// result still returns the loaded driver. Proxy results are stored with no explicit expiry
        /// argument.
        /// </summary>
        public static async Task<Driver?> Get(string driverId)
        {
            Driver? driver = null;

            try
            {
                driver = await CacheBase<Driver>.GetAsync(EnumCacheType.Driver, driverId);

                if (driver == null)
                {
                    driver = new DriverProxy().Get(driverId);

                    if (driver != null)
                        await CacheBase<Driver>.PutAsync(EnumCacheType.Driver, driverId, driver);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro Redis ao acessar driver: " + ex.Message);
                Console.WriteLine("Stack: " + ex.StackTrace);
            }

            return driver;
        }

        public static async Task<List<DriverGroup>> GetAllWithGroups(string masterId, string actionId, bool onlyActive = false, bool onlyWithRfid = false)
        {
            // Example: masterId "m1" and actionId "u1" give the key "m1:u1".
            string key = masterId + ":" + actionId;
            List<DriverGroup> driversGroup = new List<DriverGroup>();

            try
            {
                // The user is read first so the group with an empty ID can take its default name
                // below. If this read fails, the cache and proxy are skipped and an empty list is
                // returned.
                var user = await UserCache.Get(actionId);   
                driversGroup = await CacheBase<List<DriverGroup>>.GetAsync(EnumCacheType.DriverGroup, key);

                // An empty cached list counts as a miss, and an empty proxy result is not stored.
                // So a master with no groups queries the proxy on every call.
                if (driversGroup == null || driversGroup.Count == 0)
                {
                    driversGroup = new DriverProxy().GetAllWithGroups(masterId, actionId);

                    if (driversGroup != null && driversGroup.Count > 0)
                        await CacheBase<List<DriverGroup>>.PutAsync(EnumCacheType.DriverGroup, key, driversGroup);
                    else
                        driversGroup = new List<DriverGroup>();
                }

                // Blank names become "Outros". The onlyActive flag drops inactive drivers and
                // onlyWithRfid drops drivers without identification, both removing them in place
                // from the returned groups.
                foreach (var g in driversGroup)
                {  
                    if(string.IsNullOrWhiteSpace(g.Name))
                        g.Name = "Outros";

                    if (onlyActive)
                        g.DriversList.RemoveAll(x => !x.Active);

                    if (onlyWithRfid)
                        g.DriversList.RemoveAll(x => !x.HasIdentification);
                }

                // The first group whose ID is ObjectId.Empty is renamed only when at least one
                // other group exists. If the user or its default name is null, it gets "Outros".
                var groupWithoutName = driversGroup.FirstOrDefault(x => x.ID == ObjectId.Empty);
                if (driversGroup.Count > 1 && groupWithoutName is not null)
                    groupWithoutName.Name = user?.DefaultDeviceGroupNameFormatted ?? "Outros";
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao recuperar grupos de motoristas: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }


            return driversGroup;
        }

        /// <summary>
        /// Clears the DriverGroup keys of every master and user, since a single changed driver can
        /// appear under any of them.
        /// </summary>
        public static async Task RemoveAllDriverGroups()
        {
            try
            {                
                await CacheBase<List<DriverGroup>>.RemoveAllKeysOfType(EnumCacheType.DriverGroup);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao invalidar cache de Drivers: " + ex.Message);
            }
        }
    }
