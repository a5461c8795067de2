/*
 * Declares the data-access contract for device records. Single lookups work by id, serial number,
 * plate, plate plus user, or chassis. List queries filter by users, companies, drivers,
 * manufacturer, status, license or group. Many narrow update methods each change one aspect of a
 * device, and most user-facing ones take the updating user's id and name next to the new value.
 * Ids travel as strings except in GetAllByIds, which takes ObjectId. The methods that return Task
 * must be awaited by callers.
 */
using _torveRen.Common.Data.Api;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using System.Collections.Generic;
using System.Threading.Tasks;
using static _torveRen.Common.Domain.Device;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// The domain type is always written as Common.Domain.Device. Inside this namespace the bare
    /// name Device binds to the enclosing _torveRen.Data.Interfaces.Device namespace, not to the
    /// class.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// The same call both sets and clears the in-test flag, depending on the testing argument.
        /// </summary>
        void SetAsInTest(string deviceId, bool testing);
        List<Common.Domain.Device> Search(string query);
        Common.Domain.Device Get(string deviceId);
        /// <summary>
        /// The batch overload returns IEnumerable rather than List, so a caller that needs Count or
        /// indexing has to materialize the result first.
        /// </summary>
        IEnumerable<Common.Domain.Device> Get(List<string> devicesId);
        /// <summary>
        /// This is the batch form of the single-device GetBySerialNumber below.
        /// </summary>
        List<Common.Domain.Device> NewGetAllBySerialNumbers(List<string> serialNumbers);
        Common.Domain.Device GetBySerialNumber(string serialNumber);
        /// <summary>
        /// Each plate lookup returns one device. This overload narrows the search to a user;
        /// GetByPlate does not.
        /// </summary>
        Common.Domain.Device GetByPlateAndUser(string plate, string userId);
        Common.Domain.Device GetByPlate(string plate);
        Common.Domain.Device GetByChassi(string chassi);
        /// <summary>
        /// Every flag defaults to false and groupsIds defaults to null, so the shortest call passes
        /// only the company, master and user ids.
        /// </summary>
        List<DeviceGroup> GetAllWithGroups(string companyId, string masterId, string userId, bool doIncludeDeleted = false, bool doIncludeNoDevice = false, bool getAllWithCompany = false, bool isGroupSelectionModeActive = false, List<string> groupsIds = null, bool canCrossCompanyReplication = false);
        /// <summary>
        /// This variant has no defaults and adds hasPermissionForAllDevices, so every option must
        /// be stated at each call site.
        /// </summary>
        List<DeviceGroup> NewGetAllWithGroup(string companyId, string masterId, string userId, bool isGroupSelectionModeActive, List<string> groupsIds, bool canCrossCompanyReplication, bool hasPermissionForAllDevices);
        List<Common.Domain.Device.DevicesByGroup> GetAllWithGroupsAndSubtypes(string companyId, string masterId, string userId);
        IEnumerable<DeviceDriver> GetDrivers(string deviceId);
        List<Common.Domain.Device> GetAllActiveByUsers(List<string> usersId);
        List<Common.Domain.Device> GetAll(List<string> usersId);
        /// <summary>
        /// This is the one lookup keyed by ObjectId. Callers holding string ids convert them first,
        /// for example with ObjectId.Parse.
        /// </summary>
        List<Common.Domain.Device> GetAllByIds(List<ObjectId> devicesIds);
        List<Common.Domain.Device> GetAllActive(List<string> companiesId);
        /// <summary>
        /// The manufacturers list narrows the company-scoped active query. The license variant
        /// below follows the same pattern.
        /// </summary>
        List<Common.Domain.Device> GetAllActiveByManufacturer(List<string> companyIds, List<EnumManufacturer> manufacturers);
        List<Common.Domain.Device> GetAllWithActiveLicense(List<string> companyIds);
        List<Common.Domain.Device> GetAllWithActiveLicenseByManufacturer(List<string> companyIds, List<EnumManufacturer> manufacturers);
        List<DeviceStatus> GetStatus(List<string> devicesId);
        List<Common.Domain.Device> GetAllByCompany(string companyId);
        List<Common.Domain.Device> GetAllByDriver(string driverId);
        /// <summary>
        /// This overload adds a status filter to the company query above.
        /// </summary>
        List<Common.Domain.Device> GetAllByCompany(string companyId, EnumDeviceStatus status);
        List<Common.Domain.Device> GetAllWithoutSimcard(List<string> userIds);
        List<Common.Domain.Device> GetAllWithNoException();
        /// <summary>
        /// Returns a long count that combines the status, SIM card and test filters in one call.
        /// </summary>
        long GetDevicesCount(EnumDeviceStatus deviceStatus, bool withSimcard, bool onTest);
        List<Common.Domain.Device> GetAllForUser(string userId);
        List<Common.Domain.Device> GetAllWithActiveLicenseByUser(string userId);
        List<Common.Domain.Device> GetAllForOrderService(string userId);
        /// <summary>
        /// Returns only a serial number string, located by the cnpj and plate pair rather than by
        /// device id.
        /// </summary>
        string GetCCOSerialNumber(string cnpj, string plate);
        /// <summary>
        /// Several statuses can be passed at once as an array. Replicated devices stay excluded
        /// unless doIncludeReplication is set to true.
        /// </summary>
        List<Common.Domain.Device> GetAllByUser(string userId, EnumDeviceStatus[] status, bool doIncludeReplication = false);
        List<Common.Domain.Device> GetAllByUserWithMonitoring(string userId);
        List<Common.Domain.Device> GetMultiplesActives(List<string> devicesId);
        /// <summary>
        /// Omitting status passes default(EnumDeviceStatus), the enum's zero value, not a null. A
        /// bare GetAll(null) does not compile, because null fits both this string overload and the
        /// List&lt;string&gt; one above.
        /// </summary>
        List<Common.Domain.Device> GetAll(string userId, EnumDeviceStatus status = default(EnumDeviceStatus), bool doIncludeReplication = false, bool doIncludeNoDevice = false);
        List<Common.Domain.Device> GetAllWithRiskManagementProgram(string userId);
        List<Common.Domain.Device> GetAllForResponsible(string userId);
        List<Common.Domain.Device> GetDevices(List<string> usersId);
        /// <summary>
        /// Since every parameter is optional, a call to GetAll() with no arguments resolves to this
        /// overload.
        /// </summary>
        List<Common.Domain.Device> GetAll(EnumDeviceStatus deviceStatus = default);
        /// <summary>
        /// companyId defaults to null, so a call without arguments is legal.
        /// </summary>
        Task<List<Common.Domain.Device>> GetAllForManagementListAsync(string companyId = null);
        List<Common.Domain.Device> GetAll(EnumManufacturer manufacturer);
        List<Common.Domain.Device> GetAllTracerWithoutSwap();
        /// <summary>
        /// The current app and modem versions are passed as doubles, so version comparison depends
        /// on numeric ordering.
        /// </summary>
        List<Common.Domain.Device> GetAllMaxtrackFirmware(EnumProductIdMaxtrack productId, double currentAppVersion, double currentModemVersion);
        /// <summary>
        /// Manufacturer and tabletEnabled are nullable, so either one may be passed as null.
        /// </summary>
        List<Common.Domain.Device> GetAllWithDriver(string driverId, EnumManufacturer? manufacturer, bool? tabletEnabled);
        List<Common.Domain.Device> GetAllWithFleetPolicy(string fleetPolicyId);
        /// <summary>
        /// One DebitIntegrationData value is applied to every device in the list.
        /// </summary>
        void UpdateDebitIntegration(List<string> devicesId, DebitIntegrationData debitIntegration);
        void UpdateFleetPolicy(string deviceId, string fleetPolicyId, FleetPolicySettings settings, string updateUserID, string updateUserName);
        List<Common.Domain.Device> GetAllImplements(string userId);
        void UpdateActiveLicenseStatus(string deviceId, bool isWithAnActiveLicense);
        void UpdateVehicleInfoId(string deviceId, string vehicleinfoId);
        /// <summary>
        /// The overview queries below come in three shapes: by users plus status, by numeric
        /// manufacturer and product ids, and by serial numbers.
        /// </summary>
        List<DeviceTotalData> GetTotal(List<string> usersId);
        List<DeviceOverview> GetOverview(List<string> usersId, EnumDeviceStatus status);
        List<DeviceOverview> GetOverview(int manufacturerId, int productId);
        List<DeviceOverview> GetOverview(List<string> serialNumbers);
        /// <summary>
        /// If only the required arguments are given, status falls back to EnumDeviceStatus.DELETED.
        /// Plate, cnpj, name and userId fall back to empty strings, and drivers to null. Callers
        /// that want any other initial status must pass it explicitly.
        /// </summary>
        Common.Domain.Device Add(string companyId, EnumManufacturer manufacturer, int productId, string serialNumber, string telephoneNumber, string iccid, string provider, EnumDeviceStatus status = EnumDeviceStatus.DELETED, string plate = "", string cnpj = "", string name = "", string userId = "", List<DeviceDriver> drivers = null);
        /// <summary>
        /// Both this update and the custom-field update return the resulting Device, so callers
        /// need no follow-up Get.
        /// </summary>
        Common.Domain.Device UpdateName(string deviceId, string value, string updateUserID, string updateUserName);
        Common.Domain.Device UpdateCustomFieldValues(string deviceId, Dictionary<string, string> customFieldValues, string updateUserID, string updateUserName);
        /// <summary>
        /// The group id and name are passed together, and the same pair applies to every listed
        /// device.
        /// </summary>
        void UpdateGroup(List<string> devicesId, string deviceGroupId, string deviceGroupName, string updateUserID, string updateUserName);
        /// <summary>
        /// Unlike most updates, setting or unsetting management takes no updating user id or name.
        /// </summary>
        void UpdateManagement(List<string> devicesId, string managementId, string managementName);
        void UnsetManagement(List<string> devicesId);
        /// <summary>
        /// The target device comes first and the source, fromDeviceId, second. Both are strings, so
        /// swapping them compiles silently and copies in the wrong direction. The portable variant
        /// below uses the same order.
        /// </summary>
        string ImportSettings(string deviceId, string fromDeviceId);
        string ImportSettingsPortable(string deviceId, string fromDeviceId);
        void UpdateRiskManagementProgram(string deviceId, RiskManagementProgram riskManagementProgram, string updateUserID, string updateUserName);
        /// <summary>
        /// A deviceId is passed along with the plate, so the check is made relative to that device.
        /// </summary>
        bool DoesPlateExists(string deviceId, string plate);
        void Delete(string deviceId, string updateUserID, string updateUserName);
        bool IsBranchBeingUsed(string branchId);
        /// <summary>
        /// The Wiegand and output-2 options default to false when omitted.
        /// </summary>
        void UpdateDriverIdProduct(string deviceId, bool ibuttonEnale, string driverId, string updateUserID, string updateUserName, bool isWiengand = false, bool DriverIdOnOutput2 = false);
        /// <summary>
        /// installationTime and internacional are nullable, and installationSpot defaults to null.
        /// </summary>
        void UpdateInstallationTime(string deviceId, string telephoneNumber, System.DateTime? installationTime, string updateUserID, string updateUserName, string installationSpot = null, bool? internacional = null);
        void UpdateSpot(string deviceId, string installationSpot, string updateUserID, string updateUserName);
        /// <summary>
        /// Two UpdateTracer overloads exist. This one records firmware, GSM version, a timestamp
        /// and licenses; the other sets only seedFreqFactor.
        /// </summary>
        void UpdateTracer(string deviceId, string firmwareVersion, string gsmVersion, System.DateTime dateTime, List<DeviceLicense> licenses);
        void UpdateGalileoInfo(string deviceId, DeviceGalileo deviceGalileo);
        void UpdateTracer(string deviceId, double? seedFreqFactor);
        void UpdateOsDeviceObservation(string deviceId, string blockageSymptoms, string installationSpot, string updateUserID, string updateUserName);
        /// <summary>
        /// Branch updates come in a list form and a single-device form with the same updating-user
        /// pair.
        /// </summary>
        void UpdateBranch(List<string> devicesId, string branchId, string updateUserID, string updateUserName);
        void UpdateBranch(string deviceId, string branchId, string updateUserID, string updateUserName);
        void UpdateIccid(string deviceId, string iccid, string updateUserID, string updateUserName);
        void UpdateImei(string deviceId, string imei);
        void UpdateLoraId(string deviceId, string loraId);
        void UpdateLoraWanEui(string deviceId, string loraWanEui);
        void UpdateMaxio(string deviceId, bool hasMaxio);
        void UpdateProductId(string deviceId, int productId);
        /// <summary>
        /// Product and manufacturer are plain ints here, whereas Add takes an EnumManufacturer.
        /// </summary>
        void UpdateProductIdAndManufacturer(string deviceId, int productId, int manufacturer);
        void UpdateTabletVersion(string deviceId, double version);
        void RemoveSimcard(List<string> devicesId);
        /// <summary>
        /// Sets one status on every listed device and takes no updating user.
        /// </summary>
        void UpdateBulkStatus(List<string> devicesId, EnumDeviceStatus deviceStatus);
        void DisconnectLogApp(string deviceId);
        /// <summary>
        /// Many adjacent parameters share a type: runs of strings, doubles and the int? cost
        /// fields. Positional calls can swap values without a compile error, so named arguments
        /// make edits safer. Only seatCapacity is optional.
        /// </summary>
        Common.Domain.Device Update(string deviceId, string name, string branchId, List<DeviceDriver> drivers, string description, string color, int year, int fuelCapacity, double expectedFuelConsumption, EnumFuelType fuelType, List<string> convoyLubricants, Dictionary<string, string> subUsers, string renavam, bool antiTheftByDriver, bool driverAppMode, string plate, string chassi, string costCenter, string numberSensor, List<string> implementsId, bool isCarsharing, bool isCarRental, System.DateTime? startRentalContract, System.DateTime? endRentalContract, double? valueRentalContract, double? maximumKmRentalContract, double? additionalKmCostCarRental, string providerIdRental, string providerNameRental, List<string> attachments, string updateUserID, string updateUserName, string managementId, string managementName, string uf, int? weightMax, int? valueFuelPricePerLiter, int? valueMaintenanceCostPerKM, int? valueUnloadingCost, int? valueAnnualIPVACost, int? valueAnnualInsuranceCost, int? valueAnnualTrackingCost, int? seatCapacity = null);
        /// <summary>
        /// This overload targets implement and machine fields such as line count and spray nozzles,
        /// and it returns the Device.
        /// </summary>
        Common.Domain.Device Update(string deviceId, string name, string vehicleInfo, string description, string color, int year, int fuelCapacity, EnumFuelType fuelType, string renavam, string plate, string chassi, double? implementLength, double? numberOfLines, double? numberOfSprayNozzles, double? lineSpacing, string updateUserID, string updateUserName);
        /// <summary>
        /// This overload begins with companyId before deviceId, unlike the other Update overloads.
        /// Both are strings, so reusing another overload's argument order swaps them silently.
        /// onTest and readOnly default to false, and riskManagement and uf to null.
        /// </summary>
        Common.Domain.Device Update(string companyId, string deviceId, string vehicleInfoId, string internalName, string name, string color, int year, string description, string plate, string renavam, string chassi, EnumDeviceStatus status, int totalMaxSpeed, int fuelCapacity, EnumFuelType fuelType, double? implementLength, double? numberOfLines, double? numberOfSprayNozzles, double? implementCapacity, double? lineSpacing, int axis2EmptyWeight, int axis3EmptyWeight, double tankVolume, int flowmeterConvertion, string spraySectionsMode, string updateUserID, string updateUserName, bool onTest = false, bool readOnly = false, RiskManagementProgram riskManagement = null, string uf = null);
        void UpdateMetricTime(string deviceId, System.DateTime? dateTime);
        void UpdateTrip(string deviceId, Trip trip);
        void UpdateAlert(string deviceId, Alert alert);
        /// <summary>
        /// Trip and alert processing each have their own last-message timestamp setter.
        /// </summary>
        void UpdateTripLastMessageToProcess(string deviceId, System.DateTime when);
        void UpdateAlertLastMessageToProcess(string deviceId, System.DateTime when);
        void UpdateKmToleranceOutOfHours(string deviceId, double? value, string updateUserID, string updateUserName);
        void UpdateOutputMaxSpeedDisable(string deviceId, bool outputMaxSpeedDisable, string updateUserID, string updateUserName);
        void UpdateMaxSpeedSpecial(string deviceId, int value, string updateUserID, string updateUserName);
        void UpdateMaxSpeedTolerance(string deviceId, int value, string updateUserID, string updateUserName);
        void SetAsWithOutDevice(string deviceId);
        void UpdateMaxTimeWithoutSignal(string deviceId, int value, string updateUserID, string updateUserName);
        void UpdateMaxRpmMoving(string deviceId, int value, string updateUserID, string updateUserName);
        /// <summary>
        /// eventTag is nullable but still required. The second overload adds canInfoExt1, and
        /// ResetCan is the matching clear operation.
        /// </summary>
        void EnableCan(string deviceId, HashSet<Information> telemetryInformation, EnumCanInformation canInformation, EnumBelbeVikEvent? eventTag);
        void EnableCan(string deviceId, HashSet<Information> telemetryInformation, EnumCanInformation canInformation, EnumCanInfoExt1 canInfoExt1, EnumBelbeVikEvent? eventTag);
        void ResetCan(string deviceId);
        void UpdateMaxRpmStopped(string deviceId, int value, string updateUserID, string updateUserName);
        /// <summary>
        /// Speed and rpm are set together in one call.
        /// </summary>
        void UpdateNeutralSpeedRpm(string deviceId, int speed, int rpm, string updateUserID, string updateUserName);
        void UpdateIdlingTime(string deviceId, int minutes, string updateUserID, string updateUserName);
        /// <summary>
        /// Four bounds are passed, min, max, minCritical and maxCritical, all as ints and in that
        /// order.
        /// </summary>
        void UpdateTemperatureRange(string deviceId, int min, int max, int minCritical, int maxCritical, string updateUserID, string updateUserName);
        void UpdateLimits(string deviceId, DeviceLimits limits, string updateUserID, string updateUserName);
        /// <summary>
        /// The three thresholds are passed in green, yellow, red order. The speed-range method
        /// below uses the same order.
        /// </summary>
        void UpdateRpmRange(string deviceId, int green, int yellow, int red, string updateUserID, string updateUserName);
        void UpdateSpeedRange(string deviceId, int green, int yellow, int red, string updateUserID, string updateUserName);
        /// <summary>
        /// The periods list is passed together with the holiday, automatic-block and engine-off
        /// flags as one update.
        /// </summary>
        void UpdatePeriodOfMovement(string deviceId, List<Period> periods, bool allowMovementOnHoliday, bool blockAutomatically, bool enableEngineOffAlertInWorkPeriod, string updateUserID, string updateUserName);
        /// <summary>
        /// The user id comes before the device id here, the reverse of most methods in this
        /// interface. The vendor and installer assignments share this order.
        /// </summary>
        void AssignToUser(string userId, string deviceId, string updateUserId, string updateUserName);
        void UpdateInternalName(string deviceId, string value, string updateUserID, string updateUserName);
        void UnAssignUser(string deviceId, string updateUserId, string updateUserName);
        /// <summary>
        /// Sub-user changes come in single and list forms and take no updating user.
        /// </summary>
        void AddSubUser(string deviceId, string userId);
        void AddSubUser(List<string> deviceIds, string userId);
        void RemoveSubUser(string deviceId, string userId);
        void RemoveSubUser(List<string> deviceIds, string userId);
        void AssignToVendor(string vendorId, string deviceId, string updateUserId, string updateUserName);
        void UnAssignVendor(string deviceId, string updateUserId, string updateUserName);
        void AssignToInstaller(string installerId, string deviceId, string updateUserId, string updateUserName);
        void UnAssignInstaller(string deviceId, string updateUserId, string updateUserName);
        /// <summary>
        /// This call replaces the whole component configuration at once, and every argument except
        /// panic is required. The many adjacent bools make named arguments the dependable way to
        /// call it.
        /// </summary>
        void UpdateComponentsConfiguration(string deviceId, bool isBuzzerEnabled, bool isBlockerEnabled, bool isBlockerProgressive, bool isKeyboardEnabled, bool isCounterEnabled, string counterName, bool isIdentificationActive, bool isiButtonEnabled, bool isRpmEnabled, int maxRpmValue, int rpmWorkingTime, bool isTachographEnabled, bool isHourmeterEnabled, bool isOdometerEnabled, bool isDriverAppEnabled, string output1Label, string output2Label, EnumInput ignoreRpmAlertOnInput, bool isCanEnabled, bool isElectronicBlocker, bool isAntiTheft, string outputAntiTheft, bool hasMaxIO, bool workingGeoFenceEnabled, string driverIdproduct, bool blockerOnlyERP, bool isWiegand, bool driverIdOnOutput2, List<EnumSensorType> sensors, int maxTemp, int minTemp, bool videoEnabled, bool assistantiButtonEnabled, string updateUserID, string updateUserName, bool isVirtualIgnition, PanicData panic = null);
        void UpdateVideoChannels(string deviceId, int productId);
        void UpdateBuzzer(string deviceId, bool activate, string updateUserID, string updateUserName);
        void UpdateIdentification(string deviceId, bool activate, string updateUserID, string updateUserName);
        void UpdateEmergencyMode(string deviceId, bool activate, string updateUserID, string updateUserName);
        void UpdateBlocker(string deviceId, bool activate, string updateUserID, string updateUserName);
        /// <summary>
        /// The API projections below are asynchronous and return API shapes rather than domain
        /// devices.
        /// </summary>
        Task<List<DeviceApi>> GetAllApiAsync(string userId);
        /// <summary>
        /// doIncludeNonShared controls whether non-shared devices join the mobile result.
        /// </summary>
        Task<IEnumerable<DeviceAgroApi>> GetAllForMobileApp(string userId, string companyId, bool doIncludeNonShared);
        Task<IEnumerable<DeviceAgroApi>> GetAllList(string userId);
        Task<List<DeviceApi>> GetAllReplicatedApiAsync(string userId);
        void UpdateDeviceDrivers(string deviceId, List<DeviceDriver> drivers, string updateUserID, string updateUserName);
        Task<IEnumerable<DeviceAgroApi>> GetAllReplicatedListAsync(string userId);
        void UpdateCCOStatus(string deviceId, string ccoDocument, EnumDeviceStatus status);
        void Remove(string deviceId);
        /// <summary>
        /// Returns the resulting Device after setting the manufacturer, cnpj and plate.
        /// </summary>
        Common.Domain.Device UpdateCCO(string deviceId, EnumManufacturer manufacturer, string cnpj, string plate, string updateUserID, string updateUserName);
        Common.Domain.Device Update(string deviceId, LogApp logApp, string plate, string companyId, string updateUserID, string updateUserName);
        void UpdateAntiTheft(string deviceId, bool antiTheft, string Output, string updateUserID, string updateUserName);
        /// <summary>
        /// driverId is optional and defaults to null.
        /// </summary>
        List<Common.Domain.Device> GetAllAvailableDevices(string userId, string driverId = null);
        void UpdateDriverListEmbedded(string deviceId, bool doUpdate, string updateUserID, string updateUserName);
        void UpdateXirgoProfile(string deviceId, EnumXirgoProfile profile);
        /// <summary>
        /// Creates a vehicle from explicit fields. numberSensor defaults to an empty string and uf
        /// to null.
        /// </summary>
        Common.Domain.Device SaveNewVehicle(string companyId, string userId, string name, string color, int year, string plate, string renavam, string chassi, int fuelCapacity, EnumFuelType fuelType, string groupId, string branchId, List<string> attachments, int? weightMax, int? valueFuelPricePerLiter, int? valueMaintenanceCostPerKM, int? valueUnloadingCost, int? valueAnnualIPVACost, int? valueAnnualInsuranceCost, int? valueAnnualTrackingCost, string numberSensor = "", string uf = null);
        /// <summary>
        /// active defaults to false when omitted.
        /// </summary>
        Common.Domain.Device SaveNewMachine(string companyId, string userId, string name, string plate, bool active = false);
        void UpdateGalileoProfile(string deviceId, EnumGalileoProfile profile);
        void UpdateGsDebugStatus(string deviceId, bool status, string updateUserID, string updateUserName);
        long GetTotalExpired();
        void UpdateCompany(string companyId, string deviceId, string master);
        /// <summary>
        /// In this overload fuelType is an int, not the EnumFuelType taken by the Update overloads.
        /// </summary>
        void UpdateCompany(string companyId, string deviceId, string name, string vehicleInfoId, string plate, string renavam, string chassi, int yearModel, string color, int fuelType, int fuelCapacity, int maxSpeed, double? implementLength, double? numberOfLines, double? numberOfSprayNozzles, double? lineSpacing, double? implementCapacity, string updateUserID, string updateUserName);
        void MarkLicenseInActivationProcess(List<string> infoMachinesIds);
        List<Common.Domain.Device> GetAllDevices(string userId);
        List<Common.Domain.Device> GetAllByDevices(List<string> devices);
        List<Common.Domain.Device> GetAllForDiagnostic();
        void DeleteFile(string id, string url);
        void UpdateUser(string deviceId, string newUserId);
        /// <summary>
        /// The result is a bool rather than void, so callers can check the outcome.
        /// </summary>
        bool ClearUserReferences(string userId);
        void UpdateDeviceMapColors(string deviceId, DeviceMapColors mapColor);
        /// <summary>
        /// The color is looked up for one device and one Information layer type.
        /// </summary>
        DeviceMapColors GetDeviceMapColor(string deviceId, Information layerType);
        void ClearDevice(string deviceId);
        /// <summary>
        /// The status parameter follows the same zero-value default as GetAll.
        /// </summary>
        List<Common.Domain.Device> GetAllTracer(EnumDeviceStatus status = default(EnumDeviceStatus));
        void UpdateNumberOfLines(string deviceId, double? numberOfLines);
    } 

}
