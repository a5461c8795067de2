/*
 * Looks up VehicleInfo for a Device through one process-wide IVehicleInfoProvider and exposes the
 * result through extension methods. RegistreProvider must be called before GetVehicleInfoAsync or
 * anything built on it, or those calls throw InvalidOperationException. The synchronous helpers
 * block on the provider through GetVehicleInfo, so each call such as GetBrand or ItsTractor makes
 * a fresh lookup, with no caching here. LoadVehicleInfoAsync instead stores the result on the
 * device.
 */
using System.Threading.Tasks;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Domain;

public interface IVehicleInfoProvider
{
    Task<VehicleInfo> GetVehicleInfoAsync(Device device);
}

public static class DeviceVehicleInfoExtensions
{
    /// <summary>
    /// Shared by the whole process; each RegistreProvider call replaces it for every caller.
    /// </summary>
    private static IVehicleInfoProvider _vehicleInfoProvider;

    public static void RegistreProvider(IVehicleInfoProvider provider)
    {
        _vehicleInfoProvider = provider;
    }

    public static Task<VehicleInfo> GetVehicleInfoAsync(this Device device)
    {
        // Registration is checked before the device argument, so with no provider even a null
        // device yields InvalidOperationException.
        if (_vehicleInfoProvider == null)
        {
            throw new InvalidOperationException("VehicleInfoProvider is not registered. Please call RegistreProvider before using this method.");
        }
        
        if (device == null) throw new ArgumentNullException(nameof(device));

        return _vehicleInfoProvider.GetVehicleInfoAsync(device);
    }
    public static VehicleInfo GetVehicleInfo(this Device device)
    {
        if (device == null) throw new ArgumentNullException(nameof(device));

        var task = GetVehicleInfoAsync(device);
        // Block to get result. 
        var vehicle =  task.ConfigureAwait(false).GetAwaiter().GetResult();
        
        // A null result becomes an exception, so synchronous callers never see null, unlike the
        // async path, which returns whatever the provider gives.
        if (vehicle == null)
            throw new InvalidOperationException($"VehicleInfo not found for Device with VehicleInfoId: {device.VehicleInfoId}");

        return vehicle;
    }   
    
    // =========================================================
    // EXTENSIONS (Sync - Blocking)
    // =========================================================

    public static string? GetBrand(this Device device)
    {
        return device.GetVehicleInfo().Brand;
    }
    
    public static string? GetModel(this Device device)
    {
        return device.GetVehicleInfo().Model;
    }

    public static EnumFipeType GetFipeType(this Device device)
    {
        return EnumFipeType.MAQUINA_AGRICOLA;
    }

    public static EnumFipeSubType GetFipeSubType(this Device device)
    {
        // Each of these helpers makes its own provider lookup, so reading several properties of
        // one device means several blocking calls.
        var vh =  device.GetVehicleInfo();
        
        return vh.Type.GetCategory();
    }

    public static EVehicleTypeBehavior GetTypeBehavior(this Device device)
    {
        var vh =  device.GetVehicleInfo();
        
        return vh.Type.GetBehavior();
    }

    public static string? GetFipeSubTypeVerb(this Device device)
    {
        var vh =  device.GetVehicleInfo();
        
        return vh.Type.GetWorkingVerb();
    }

    public static string? GetVehicleInfoName(this Device device)
    {
        var vh =  device.GetVehicleInfo();
        
        return vh.Type.Name;
    }

    public static bool ItsSugarcaneHarvester(this Device device)
    {
        // Each device-based Its method makes one lookup through GetTypeBehavior and compares the
        // result with a single enum value.
        return device.GetTypeBehavior() == EVehicleTypeBehavior.COLHEDORA_CANA;
    }
    
    public static bool ItsCornHarvester(this Device device)
    {
        return device.GetTypeBehavior() == EVehicleTypeBehavior.COLHEDORA_CANA;
    }
    
    public static bool ItsGrainHarvester(this Device device)
    { 
        return device.GetTypeBehavior() == EVehicleTypeBehavior.COLHEDORA_GRAOS;
    }

    public static bool ItsPlanter(this Device device)
    {
        return device.GetTypeBehavior() == EVehicleTypeBehavior.PLANTADEIRA;
    }

    public static bool ItsSprayer(this Device device)
    {
        return device.GetTypeBehavior() == EVehicleTypeBehavior.PULVERIZADOR_AUTOPROPELIDO;
    }

    public static bool ItsDistributor(this Device device)
    {
        return device.GetTypeBehavior() == EVehicleTypeBehavior.DISTRIBUIDOR;;
    }

    
    public static bool ItsTractor(this Device device)
    {
        return device.GetTypeBehavior() == EVehicleTypeBehavior.TRATOR;
    }

    public static bool ItsTruckOrTrailer(this Device device)
    {
        return device.GetTypeBehavior() == EVehicleTypeBehavior.TRUCK;
    }

    public static bool ItsSubsoiler(this Device device)
    {
        return device.GetTypeBehavior() == EVehicleTypeBehavior.SUBSOLADOR ;
    }

    public static bool ItsSeeder(this Device device)
    {
        return device.GetTypeBehavior() == EVehicleTypeBehavior.PLANTADEIRA;
    }
    
    public static bool ItsImplement(this Device device)
    { 
        return false;
    }

    public static bool ItsAgriculturalMachine(this Device device)
    {
        // GetFipeType returns MAQUINA_AGRICOLA without a lookup, so this is true for every device
        // and never calls the provider.
        return device.GetFipeType() == EnumFipeType.MAQUINA_AGRICOLA;
    }
    
    public static bool ItsAvolaModel(this Device device)
    {
        // A null model gives false; the match ignores case, so "AVOLA" also counts.
        return device.GetModel()?.Equals("Avola", StringComparison.OrdinalIgnoreCase) ?? false;
    }
    
    /// <summary>
    /// These overloads act on a behavior value the caller already has and make no provider call.
    /// </summary>
    public static bool ItsTractor(this EVehicleTypeBehavior subType)
    {
        return subType == EVehicleTypeBehavior.TRATOR;
    }
    
    public static bool ItsSprayer(this EVehicleTypeBehavior subType)
    {
        // Only PULVERIZADOR_AUTOPROPELIDO (75) matches; plain PULVERIZADOR (12) does not.
        return subType == EVehicleTypeBehavior.PULVERIZADOR_AUTOPROPELIDO;
    }

    public static bool ItsDistributor(this EVehicleTypeBehavior subType)
    {
        return subType == EVehicleTypeBehavior.DISTRIBUIDOR;
    }
        
    public static int GetAuthorizedMassByType(this Device device)
    {
        return 0;
    }
    
    
    // =========================================================
    // HELPERS (Async / UseCases)
    // =========================================================
    
    /// <summary>
    /// Busca o VehicleInfo do dispositivo de forma assíncrona.
    /// </summary>
    
    public static async Task<VehicleInfo> LoadVehicleInfoAsync(this Device device)
    {
        // Calls the provider directly, without the registration and null-device checks of
        // GetVehicleInfoAsync, and may return null. The result is kept in device.VehicleInfo.
        var vehicleInfo = await _vehicleInfoProvider.GetVehicleInfoAsync(device);
        device.SetVehicleInfo(vehicleInfo);
        return vehicleInfo;
    }
}
