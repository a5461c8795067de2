using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Proxies.Device;
using _torveRen.Data.Proxies.General;
using _torveRen.Data.Proxies.User;

namespace _torveRen.Data.Caching;

/// <summary>
/// Cache de dados do Usuário no <see href="https://redis.com/">Redis</see>.
/// </summary>
public class UserCache
{
    /// <summary>
    ///     Insere o usuário no cache com Key = ID_String.
    ///
    ///     <para>
    ///         Retira <b>AreaTypeStatusFlow</b>, <b>BillingInformation</b>, <b>BillingInformations</b>,
    ///         <b>DashBoardGraphicsOrder</b> e <b>Credentials</b> antes de inserir.
    ///     </para>
    /// </summary>
    /// <param name="user">
    ///     Objeto usuário que será cacheado.
    /// </param>
    public static async Task Input(User user)
    {
        // A null user is ignored, so nothing is written and no cache entry is touched.
        if (user == null)
            return;

        try
        {
            // These fields are cleared on the caller's own instance, not on a copy. After this
            // call the object passed in no longer holds them.
            user.AreaTypeStatusFlow = null;
            user.BillingInformation = null;
            user.BillingInformations = null;
            user.DashBoardGraphicsOrder = null;
            user.Credentials = null;
            // The key is the user's ID_String, the same key that Get, Remove and GetAddress use.
            await Caching.CacheBase<User>.PutAsync(EnumCacheType.UserInformation, user.ID_String, user);
        }
        catch (Exception ex)
        {
            // Cache errors are only logged. Get loads the user from the database when the entry is
            // missing.
            Console.WriteLine($"Erro Redis ao inserir user: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
            // SAFETY-NET: sem cache a carga é servida pelo Get() via fallback.
        }
    }

    /// <summary>
    ///     Atualiza o usuário no cache com Key = ID_String (usuário logado).
    ///     
    ///     <para>
    ///         Retira <b>AreaTypeStatusFlow</b>, <b>BillingInformation</b>, <b>BillingInformations</b>,
    ///         <b>DashBoardGraphicsOrder</b> e <b>Credentials</b> antes de inserir.
    ///     </para>
    /// </summary>
    /// <param name="user">
    ///     Objeto usuário que será cacheado.
    /// </param>
    public static async Task Update(User user)
    {
        if (user == null)
            return;

        try
        {
            // Input already catches its own cache errors, so Update uses the same stripping and
            // the same key.
            await Input(user);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao atualizar user: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
            // SAFETY-NET: sem cache a carga é servida pelo Get() via fallback.
        }
    }

    /// <summary>
    /// Remove do cache o usuário especificado.
    /// </summary>
    /// <param name="userId">
    /// Id Mongo do usuário a ser removido.
    /// </param>
    public static async Task Remove(string userId)
    {
        // Faz remoção da key com o valor passado
        try
        {
            // Removing the entry makes the next Get reload the user from the database.
            await CacheBase<User>.RemoveAsync(EnumCacheType.UserInformation, userId);
        }
        catch (Exception e)
        {
            Console.WriteLine($"Erro ao invalidar cache do user {userId}: {e.Message}");
            // SAFETY-NET: falha de invalidação é não-crítica.
        }
    }

    /// <summary>
    /// Remove do cache os usuários especificados.
    /// </summary>
    /// <param name="usersId">
    /// Lista de Id Mongo dos usuários a serem removidos.
    /// </param>
    public static async Task RemoveMultipleUsers(List<string> usersId)
    {
        // Each id is handled on its own, so a failure on one id does not stop the rest from being
        // removed.
        foreach (string userId in usersId)
        {
            // Faz remoção da key com o valor passado
            try
            {
                await CacheBase<User>.RemoveAsync(EnumCacheType.UserInformation, userId);
            }
            catch (Exception e)
            {
                Console.WriteLine($"Erro ao invalidar cache do user {userId}: {e.Message}");
                // SAFETY-NET: falha de invalidação é não-crítica.
            }
        }
    }

    /// <summary>
    /// Remove do cache as informações de UserInformation
    /// </summary>
    public static async Task RemoveAllUsers()
    {
        // Faz remoção das keys de UserInformation
        try
        {
            // This clears the UserInformation entries of every user, not just one.
            await CacheBase<User>.RemoveAllKeysOfType(EnumCacheType.UserInformation);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao invalidar cache de Users: {ex.Message}");
            // SAFETY-NET: falha de invalidação é não-crítica.
        }
    }

    /// <summary>
    /// Obtém o usuário para o usuário.
    /// </summary>
    /// <param name="userId">
    /// Id Mongo do usuário a ser retornado.
    /// </param>
    /// <returns>
    ///     Se a chave existir, retorna o Usuario, com objetos ligados essenciais para o funcionamento do sistema e desligando todos os pesados, como chave Indentity por exemplo.
    ///     Caso não, procura no dado no banco e, achando, retorna e salva na cache.
    ///     Se não for encontrado o registro no banco, retorna nulo.
    /// </returns>
    public static async Task<User?> Get(string userId)
    {
        // If the cache read throws, this method returns this blank User, not null. Null is
        // returned only when the cache and the database both lack the id.
        User? user = new User();

        try
        {
            user = await Caching.CacheBase<User>.GetAsync(EnumCacheType.UserInformation, userId);

            if (user == null)
            {
                // On a miss the user is loaded from the database and stored under the requested
                // userId.
                user = new UserProxy().GetForCache(userId);

                // Salva o usuário no cache se encontrado
                if (user != null)
                    await Caching.CacheBase<User>.PutAsync(EnumCacheType.UserInformation, userId, user);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"Erro Redis: {e.Message}");
            Console.WriteLine($"Stack: {e.StackTrace}");
        }

        // Retorna o valor da chave
        return user;
    }

    /// <summary>
    /// Obtém múltiplos usuários.
    /// </summary>
    /// <param name="userList">
    /// Id Mongo dos usuários a serem retornados.
    /// </param>
    /// <returns>
    /// Usuários ordenados pelo nome.
    /// </returns>
    public static async Task<List<User>> GetMultipleUsers(List<string> userList)
    {
        // Ids are resolved one at a time through Get, so each miss costs a separate database read.
        List<User> retorno = new List<User>(userList.Count);

        foreach (string item in userList)
        {
            // A duplicate id adds the same user twice.
            User? found = await Get(item);

            if (found != null)
                retorno.Add(found);
        }

        // The result is sorted by Name, so it does not follow the order of userList.
        return retorno.OrderBy(x => x.Name).ToList();
    }

    /// <summary>
    /// Variante <b>NewCache</b> de <c>GetMultipleUsers</c>: resolve o lote de usuários pela leitura
    /// em lote do cache (<see cref="CacheBase{T}.NewReadManyAsync"/>) e repõe os que faltaram em lote no fallback.
    /// <b>Não</b> altera <see cref="GetMultipleUsers"/>.
    /// </summary>
    public static async Task<List<User>> NewGetMultipleUsers(List<string> userList)
    {
        // The whole batch is read from the cache in one call. Only the missing ids are loaded
        // together from the database, keyed by ID_String, and each one is written back with its
        // expected value.
        var nUsers = await _torveRen.Data.Helpers.CacheBatchHelper.NewLoadAsync(
            userList,
            ids => CacheBase<User>.NewReadManyAsync(EnumCacheType.UserInformation, ids),
            ids => new UserProxy().NewGetAllForCacheByIds(ids),
            user => user.ID_String,
            (user, expected) => CacheBase<User>.NewPopulateAsync(EnumCacheType.UserInformation, user.ID_String, user, expected));

        // This sorts by Name like GetMultipleUsers, so callers can use either method.
        return nUsers.OrderBy(user => user.Name).ToList();
    }

    /// <summary>
    /// Obtém o usuário master do usuário informado, caso exista.
    /// </summary>
    /// <param name="userId">Id Mongo do usuário.</param>
    /// <returns>Usuário Master, caso não exista retorna o próprio usuário informado.</returns>
    public static async Task<User> GetMaster(string userId)
    {
        User usuario = await Get(userId);
        // A user who is not a master is replaced by the user whose id is in ID_User. A master user
        // is returned as is.
        return usuario == null || usuario.IsMasterUser ? usuario : await Get(usuario.ID_User.ToString());
    }

    /// <summary>
    /// Obtém o usuário pela sua credencial.
    /// </summary>
    /// <param name="token">
    /// Credencial do usuário.
    /// </param>
    /// <returns>
    /// Se o usuário não exitir, retorna nulo.<br/><br/>
    /// Caso exista, retorna o Usuario consultado diretamente no banco.
    /// </returns>
    public static async Task<User> GetByCredential(string token)
    {
        // Lookup by credential always goes to the database. Credentials are removed from cached
        // users, so the cache cannot answer this.
        User user = new UserProxy().GetByCredential(token);
        
        return await Task.FromResult(user);
    }

    /// <summary>
    /// Obtém o endereço do usuário em question.
    /// </summary>
    /// <param name="userId">
    /// Id Mongo do usuário a ser retornado.
    /// </param>
    /// <returns>
    /// Retorna o Endereço do Usuario.
    /// </returns>
    public static async Task<UserAddress> GetAddress(string userId)
    {
        User userData = await Get(userId);

        if (userData == null)
            return null;

        // The billing address is loaded only once. The whole user is then stored again, so later
        // calls read the address from the cache.
        if (userData.AddressData == null)
        {
            userData.AddressData = new UserAddressProxy().Get(userId, EnumAddressType.Billing);
            await CacheBase<User>.PutAsync(EnumCacheType.UserInformation, userId, userData);
        }

        return userData.AddressData;
    }

    /// <summary>
    ///     Obtém as os telefones do usuário.
    /// </summary>
    /// <param name="userId">
    /// Id Mongo do usuário a ser retornado.
    /// </param>
    public static async Task<List<UserTelephone>> GetTelephones(string userId)
    {
        User? usuario = await Get(userId);
        List<UserTelephone> userTelephone = new List<UserTelephone>();

        if (usuario != null)
        {
            // A null Contacts list becomes empty, so a user without contacts yields an empty list.
            usuario.Contacts ??= [];
            // Every contact becomes a CriticalContact telephone. The ObjectId constructor needs
            // x.ID to be a valid 24-digit hex id, or it throws.
            usuario.Contacts.ForEach(x => userTelephone.Add(new UserTelephone()
                                                            {
                                                                Number = x.Phone,
                                                                ID = new MongoDB.Bson.ObjectId(x.ID),
                                                                Type = EnumTelephoneType.CriticalContact.ToInt()
                                                            }));
        }

        return userTelephone;
    }

    /// <summary>
    ///     Obtém as os feriados de um usuário.
    /// </summary>
    /// <param name="userId">
    /// Id Mongo do usuário a ser retornado.
    /// </param>
    public static async Task<List<Holiday>> GetHoliday (string userId)
    {
        // Holidays are not cached. They are always read from the database.
        var data = new HolidayProxy().GetAll(userId);
        await Task.CompletedTask;
        return data;
    }

    /// <summary>
    ///     Obtém as os tipos de área do usuário.
    /// </summary>
    /// <param name="userId">
    /// Id Mongo do usuário a ser retornado.
    /// </param>
    public static async Task<List<AreaType>> GetAreasType(string userId)
    {
        // Area types are not cached. They are always read from the database.
        List<AreaType> data = new AreaTypeProxy().GetAll(userId);
        await Task.CompletedTask;
        return data;
    }

    /// <summary>
    ///     Obtém as os avisos de área do usuário.
    /// </summary>
    /// <param name="userId">
    /// Id Mongo do usuário a ser retornado.
    /// </param>
    public static async Task<List<AreaAlert>> GetAreasAlert(string userId)
    {
        // Area alerts are not cached. They are always read from the database.
        List<AreaAlert> data = new AreaAlertProxy().GetAllByUser(userId);
        await Task.CompletedTask;
        return data;
    }

    /// <summary>
    /// Obtém os pontos de interesse.
    /// </summary>
    /// <param name="userId"></param>
    /// <returns></returns>
    public static async Task<List<PointOfInterest>> GetPointsOfInterest(string userId)
    {
        List<PointOfInterest> points = [];

        try
        {
            points = await CacheBase<List<PointOfInterest>>.GetAsync(EnumCacheType.PointOfInterest, userId);

            // An empty cached list counts as a miss. Empty results are never stored, so a user
            // with no points goes to the database on every call.
            if (points == null || points.Count == 0)
            {
                points = new PointOfInterestProxy().GetAll(userId);

                // Only non-empty lists are cached. Callers get an empty list, not null, when the
                // user has no points.
                if (points is { Count: > 0 })
                    await CacheBase<List<PointOfInterest>>.PutAsync(EnumCacheType.PointOfInterest, userId, points);
                else
                    points = [];
            }
        }
        catch (Exception ex)
        {
            // On a cache or database error the list read so far is returned. It may be empty or
            // null.
            Console.WriteLine($"Erro ao acessar pontos de interesse: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }

        return points;
    }

    /// <summary>
    /// Remove do cache as informações de Points of Interest
    /// </summary>
    public static async Task RemoveAllPointsOfInterest()
    {
        // Faz remoção das keys de PointOfInterest
        try
        {
            // This clears point-of-interest entries for every user.
            await CacheBase<List<PointOfInterest>>.RemoveAllKeysOfType(EnumCacheType.PointOfInterest);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao invalidar cache de Points of Interest: {ex.Message}");
            // SAFETY-NET: falha de invalidação é não-crítica.
        }
    }

    /// <summary>
    /// Obter GeoFences.
    /// </summary>
    /// <param name="userId"></param>
    /// <returns></returns>
    public static async Task<List<GeoFence>> GetGeoFences(string userId)
    {
        List<GeoFence> fences = [];

        try
        {
            fences = await CacheBase<List<GeoFence>>.GetAsync(EnumCacheType.GeofenceCache, userId);

            // This works like points of interest: an empty list is a miss and is never cached.
            if (fences == null || fences.Count == 0)
            {
                fences = new GeoFenceProxy().GetAll(userId);

                if (fences is { Count: > 0 })
                    await CacheBase<List<GeoFence>>.PutAsync(EnumCacheType.GeofenceCache, userId, fences);
                else
                    fences = [];
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao acessar geofences: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }

        return fences;
    }

    /// <summary>
    /// Remove do cache as informações de Geo Fences
    /// </summary>
    public static async Task RemoveAllGeoFences()
    {
        // Faz remoção das keys de GeoFence
        try
        {
            // This clears geofence entries for every user.
            await CacheBase<List<GeoFence>>.RemoveAllKeysOfType(EnumCacheType.GeofenceCache);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao invalidar cache de GeoFences: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
            // SAFETY-NET: falha de invalidação é não-crítica.
        }
    }
    
    /// <summary>
    /// Obtém um pontos de interesse e GeoFences.
    /// </summary>
    /// <param name="userId">Id do usuário</param>
    /// <param name="areasTypeFilter">Lista de 'Id' de 'AreaType'.</param>
    public static async Task<List<Common.Data.Device.PointOfInterestData>> GetPointsAndGeo(string userId, List<string>? areasTypeFilter)
    {
        // If the user is null, points and fences are returned without the area-type filter.
        var user = await Get(userId);

        List<PointOfInterest> points = await GetPointsOfInterest(userId);
        var geo = await GetGeoFences(userId);

        // History-only entries are always dropped, before any area-type filtering.
        points = points.Where(x => x.IsHistoryOnlyValue == false).ToList();
        geo = geo.Where(x => x.IsHistoryOnlyValue == false).ToList();

        if (user != null)
        {
            // With a non-empty filter list, items are kept when their AreaTypeId is in that list.
            if (areasTypeFilter is { Count: > 0 })
            {
                points = points.Where(x => areasTypeFilter.Contains(x.AreaTypeId.ToString())).ToList();
                geo    = geo.Where(x => areasTypeFilter.Contains(x.AreaTypeId.ToString())).ToList();
            }
        }

        // The result holds points first, then geofences. No FullAddressHashCode is set on any of
        // them.
        List<Common.Data.Device.PointOfInterestData> pois = new ();

        foreach (var point in points)
        {
            pois.Add(new Common.Data.Device.PointOfInterestData()
                     {
                         Code = point.Code,
                         Name = point.Name,
                         AreaTypeId = point.AreaTypeId.ToString(),
                         Latitude = point.Point.Latitude,
                         Longitude = point.Point.Longitude,
                         MaxTimeIn = point.MaxTimeInMinutes,
                         Id = point.ID_String,
                         FullAddressHashCode =  null
                     });
        }

        foreach (var fence in geo)
        {
            // A geofence is reported as a single position, the center of its polygon.
            var center = Common.Maps.Point.GetPolygonCenter(fence.Points);
            
            pois.Add(new Common.Data.Device.PointOfInterestData()
                     {
                         Code = fence.Code,
                         Name = fence.Name,
                         AreaTypeId = fence.AreaTypeId.ToString(),
                         Latitude = center.Latitude,
                         Longitude = center.Longitude,
                         MaxTimeIn = fence.MaxTimeInMinutes,
                         Id = fence.ID_String,
                         FullAddressHashCode =  null
                     });
        }
        
        return pois.ToList();
    }

    /// <summary>
    /// Obtém os grupos de dispositivos do usuário.
    /// </summary>
    /// <param name="userId">Id do usuário.</param>
    /// <returns>Lista de grupos de dispositivos.</returns>
    public static async Task<List<DeviceGroup>?> GetDeviceGroups(string userId)
    {
        List<DeviceGroup>? groups = [];

        try
        {
            groups = await CacheBase<List<DeviceGroup>>.GetAsync(EnumCacheType.DeviceGroupCache, userId);

            // An empty group list counts as a miss and is never cached, so users with no groups
            // hit the database on every call.
            if (groups == null || groups.Count == 0)
            {
                groups = new DeviceGroupProxy().GetAll(userId);

                if (groups is { Count: > 0 })
                    await CacheBase<List<DeviceGroup>>.PutAsync(EnumCacheType.DeviceGroupCache, userId, groups);
                else
                    groups = [];
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao acessar grupos de dispositivos: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }

        return groups;
    }

    /// <summary>
    /// Obtém os motoristas de um usuário (<see cref="Driver"/>).
    /// </summary>
    public static async Task<List<Driver>> GetDrivers(string userId)
    {
        List<Driver> drivers = [];

        try
        {
            drivers = await CacheBase<List<Driver>>.GetAsync(EnumCacheType.DriverCache, userId);

            // An empty driver list counts as a miss and is never cached.
            if (drivers == null || drivers.Count == 0)
            {
                drivers = new DriverProxy().GetAll(userId);

                if (drivers is { Count: > 0 })
                    await CacheBase<List<Driver>>.PutAsync(EnumCacheType.DriverCache, userId, drivers);
                else
                    drivers = [];
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao acessar motoristas: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }

        return drivers;
    }

    /// <summary>
    /// Remove do cache as informações de Motoristas.
    /// </summary>
    public static async Task RemoveAllDriversForUsers()
    {
        try
        {
            // This clears driver lists for every user.
            await CacheBase<List<Driver>>.RemoveAllKeysOfType(EnumCacheType.DriverCache);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao invalidar cache de motoristas: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }
    }

    /// <summary>
    /// Obtém o motorista pertencente ao usuário.
    /// </summary>
    /// <param name="userId">Id do usuário.</param>
    /// <param name="driverId">Id do motorista.</param>
    public static async Task<Driver?> GetDriver(string userId, string driverId)
    {
        var lista = await GetDrivers(userId);
        // The driver id is compared as the text form of ID. Null is returned when the user has no
        // such driver.
        return lista.FirstOrDefault(x => x.ID.ToString() == driverId);
    }

    /// <summary>
    /// Obtém as filiais de um usuário (<see cref="Branch"/>).
    /// </summary>
    public static async Task<List<Branch>> GetBranches(string userId)
    {
        List<Branch> branches = [];

        try
        {
            branches = await CacheBase<List<Branch>>.GetAsync(EnumCacheType.BranchCache, userId);

            // An empty branch list counts as a miss and is never cached.
            if (branches == null || branches.Count == 0)
            {
                branches = new BranchProxy().GetAll(userId);

                if (branches is { Count: > 0 })
                    await CacheBase<List<Branch>>.PutAsync(EnumCacheType.BranchCache, userId, branches);
                else
                    branches = [];
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao acessar filiais: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }

        return branches;
    }

    /// <summary>
    /// Remove do cache as informações de Filiais.
    /// </summary>
    public static async Task RemoveAllBranches()
    {
        try
        {
            // This clears branch lists for every user.
            await CacheBase<List<Branch>>.RemoveAllKeysOfType(EnumCacheType.BranchCache);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao invalidar cache de filiais: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }
    }

    /// <summary>
    /// Obtém a filial pertencente ao usuário.
    /// </summary>
    /// <param name="userId">Id do usuário.</param>
    /// <param name="branchId">Id da filial.</param>
    public static async Task<Branch?> GetBranch(string userId, string branchId)
    {
        List<Branch> branches = await GetBranches(userId);

        // Null is returned when the branch is not among the user's branches.
        return branches.FirstOrDefault(b => b.ID_String == branchId);
    }

    /// <summary>
    ///     Obtém as Macros do usuário.
    /// </summary>
    /// <param name="userId">
    /// Id Mongo do usuário.
    /// </param>
    public static async Task<List<Macro>> GetMacros(string userId)
    {
        List<Macro> macros = new();

        try
        {
            macros = await CacheBase<List<Macro>>.GetAsync(EnumCacheType.MacroCache, userId);

            // An empty macro list counts as a miss and is never cached.
            if (macros == null || macros.Count == 0)
            {
                macros = new MacroProxy().GetAll(userId);

                if (macros is { Count: > 0 })
                    await CacheBase<List<Macro>>.PutAsync(EnumCacheType.MacroCache, userId, macros);
                else
                    macros = new();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao acessar macros: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }

        return macros;
    }

    /// <summary>
    /// Remove do cache as informações de Macros
    /// </summary>
    public static async Task RemoveAllMacros()
    {
        try
        {
            // This clears macro lists for every user.
            await CacheBase<List<Macro>>.RemoveAllKeysOfType(EnumCacheType.MacroCache);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao invalidar cache de macros: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
            // SAFETY-NET: falha de invalidação é não-crítica.
        }
    }

    /// <summary>
    /// Obtém a Macro pertencente ao usuário.
    /// </summary>
    /// <param name="userId">Id do usuário.</param>
    /// <param name="code">Código da macro.</param>
    public static async Task<Common.Data.Device.MacroItemData?> GetMacro(string userId, int code)
    {
        var lista = await GetMacros(userId);

        Common.Data.Device.MacroItemData? macroData = null;

        // Macros are searched in list order, and the first macro holding an item with this code
        // wins.
        foreach (Macro? macro in lista)
        {
            MacroItem? item = macro.Items.FirstOrDefault(x => x.Code == code);

            if (item == null)
                continue;

            macroData = new Common.Data.Device.MacroItemData()
                        {
                            Id = macro.Id.ToString(),
                            GroupName = macro.Name,
                            Code = item.Code,
                            Name = item.Name
                        };

            break;
        }

        // The result is null when no macro has an item with this code.
        return macroData;
    }

    /// <summary>
    /// Obtém os técnicos do usuário.
    /// </summary>
    /// <param name="permissions">Lista de permissões dos técnicos no painel.</param>
    public static async Task<List<User>> GetEmployees(HashSet<EnumPermission>? permissions = null)
    {
        List<User> employees = [];

        try
        {
            // All employees share the one key "all", so the same list serves every caller.
            employees = await CacheBase<List<User>>.GetAsync(EnumCacheType.Employees, "all");

            if (employees == null || employees.Count == 0)
            {
                employees = new UserProxy().GetAllEmployee();

                if (employees is { Count: > 0 })
                    await CacheBase<List<User>>.PutAsync(EnumCacheType.Employees, "all", employees);
                else
                    employees = new List<User>();
            }

            // With permissions given, an employee is kept when it holds at least one of them. An
            // empty set therefore yields an empty list.
            return permissions == null
                           ? employees
                           : employees.Where(x => x.Permissions.Any(permissions.Contains)).ToList();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao acessar funcionários: {ex.Message}");
            Console.WriteLine(ex.StackTrace);

            // On any error callers get an empty list, not null.
            return new();
        }
    }

    /// <summary>
    /// Remove do cache as informações de funcionários
    /// </summary>
    public static async Task RemoveAllEmployees()
    {
        try
        {
            // Removing the single "all" key clears the whole employee list.
            await CacheBase<List<User>>.RemoveAsync(EnumCacheType.Employees, "all");
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao invalidar cache de funcionários: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }
    }
}
