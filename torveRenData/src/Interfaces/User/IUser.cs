/*
 * Declares the data-access contract for user records, written with MongoDB driver types such as
 * change-stream cursors and ObjectId. Lookups return one User or a list, and come in many
 * overloads keyed by user id, Guid, email, document, token or company. Update methods are mostly
 * void and keyed by the user id string, while some setting editors return the updated User. The
 * interface holds no state and fixes no call order. Callers depend only on these signatures, so
 * choosing the right overload and keeping parameter order are the main rules to follow.
 */
using MongoDB.Driver;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUser
    {
        /// <summary>
        /// Returns a MongoDB change-stream cursor over User documents rather than a list. The
        /// consumer pulls batches with MoveNext and reads Current, and because IAsyncCursor is
        /// IDisposable, the consumer ends the stream by disposing it.
        /// </summary>
        IAsyncCursor<ChangeStreamDocument<_torveRen.Common.Domain.User>> Watch();
        /// <summary>
        /// Search and SearchSubUsers take the same single query string, so the call site tells them
        /// apart only by method name.
        /// </summary>
        List<_torveRen.Common.Domain.User> Search(string query);
        List<_torveRen.Common.Domain.User> SearchSubUsers(string query);
        /// <summary>
        /// Ids arrive as strings here, whereas GetAllByIdWithFcmToken below takes MongoDB ObjectId
        /// values. A caller holding strings must convert them first, and ObjectId.Parse throws a
        /// FormatException on any string that is not 24 hex digits.
        /// </summary>
        List<_torveRen.Common.Domain.User> GetAllById(List<string> usersId);
        List<_torveRen.Common.Domain.User> GetAllByIdWithFcmToken(List<MongoDB.Bson.ObjectId> usersId);
        /// <summary>
        /// Get is overloaded by arity and type: one string is a user id, a Guid selects the Guid
        /// overload, two strings are email then password, and three strings are companyId, email,
        /// password. Since every argument is a string, swapped positions still compile, so order
        /// must be checked by hand.
        /// </summary>
        _torveRen.Common.Domain.User Get(string userId);
        _torveRen.Common.Domain.User GetForCache(string userId);
        /// <summary>
        /// Batch counterpart of GetForCache, taking a list of string user ids instead of one.
        /// </summary>
        List<_torveRen.Common.Domain.User> NewGetAllForCacheByIds(List<string> userIds);
        _torveRen.Common.Domain.User Get(Guid guid);
        /// <summary>
        /// GetByEmailForAuthentication and GetByEmail have identical parameters, companyId before
        /// email, so the method name alone selects between them; passing the two strings in reverse
        /// order still compiles.
        /// </summary>
        _torveRen.Common.Domain.User GetByEmailForAuthentication(string companyId, string email);
        _torveRen.Common.Domain.User GetByEmail(string companyId, string email);
        /// <summary>
        /// Takes no companyId, unlike the email lookups above; excludeUserId is optional and is
        /// null when omitted.
        /// </summary>
        bool EmailExists(string email, string excludeUserId = null);
        _torveRen.Common.Domain.User GetByDocument(string companyId, string document);
        /// <summary>
        /// GetByCredential, GetByToken and GetByRefreshToken each take one token string, so which
        /// lookup runs depends only on the method called.
        /// </summary>
        _torveRen.Common.Domain.User GetByCredential(string token);
        _torveRen.Common.Domain.User Get(string email, string password);
        _torveRen.Common.Domain.User Get(string companyId, string email, string password);
        /// <summary>
        /// Registers a master account; paymentDay defaults to the fifth, status to the enum's zero
        /// value and privilege to USER unless given.
        /// </summary>
        _torveRen.Common.Domain.User Add(
            string companyId,
            string name,
            string fantasyName,
            bool isCompany,
            string document,
            string document2,
            string email,
            string phone,
            string password,
            string updateUserId,
            string updateUserName,
            bool billByBranch,
            bool oneBillPerBranch,
            int paymentDay = 5,
            _torveRen.Common.Enumerator.EnumUserStatus status = 0,
            _torveRen.Common.Enumerator.EnumPrivilege privilege = _torveRen.Common.Enumerator.EnumPrivilege.USER,
            string? branchId = null,
            string? countryId = null,
            string? responsible = null,
            string? responsibleName = null,
            string? timeZoneInfoId = null,
            int numberSentRegistrationEmails = 0,
            string? uf = null,
            string? cityCode = null);
        /// <summary>
        /// Against the first Add, a bool in third position (isCompany) picks this overload, whereas
        /// the first Add has the string fantasyName there. Permissions and branchId are required
        /// here, while userId, the location fields and the group options default to null and
        /// paymentDay to 5.
        /// </summary>
        _torveRen.Common.Domain.User Add(
           string companyId,
           string name,
           bool isCompany,
           string document,
           string document2,
           string email,
           string phone,
           string password,
           List<_torveRen.Common.Domain.EnumPermission> permissions,
           string branchId,
           string updateUserId,
           string updateUserName,
           int paymentDay = 5,
           string? userId = null,
           bool? hasPermissionForAllDevices = null,
           string? countryId = null,
           string? timeZoneInfoId = null,
            string? uf = null,
            string? cityCode = null,
            bool? isGroupSelectionMode = null,
            List<string> selectedGroups = null);

        /// <summary>
        /// Differs from the previous overload by a required driversId list in thirteenth place,
        /// where the previous one has the int paymentDay. A List&lt;string&gt; or a bare null there
        /// binds here, because null cannot convert to int, and an int binds there. This overload
        /// takes no uf or cityCode.
        /// </summary>
        _torveRen.Common.Domain.User Add(
           string companyId,
           string name,
           bool isCompany,
           string document,
           string document2,
           string email,
           string phone,
           string password,
           List<_torveRen.Common.Domain.EnumPermission> permissions,
           string branchId,
           string updateUserId,
           string updateUserName,
           List<string> driversId,
           int paymentDay = 5,
           string? userId = null,
           bool? hasPermissionForAllDevices = null,
           string? countryId = null,
           string? timeZoneInfoId = null,
           bool? isGroupSelectionMode = null,
           List<string> selectedGroups = null);

        void UpdateDoIncludeProtestInformation(string userId, bool enable);
        void UpdateSendBuzzerWithBlocker(string userId, bool enable);
        void UpdateSpeedMaxToSendBlocker(string userId, int speed);
		void UpdateDefaultGroupDeviceName(string userId, string groupDeviceName);
		void UpdateBillingInformation(string userId, string description);
        /// <summary>
        /// Update is heavily overloaded; this form takes only a name and a nullable date of birth
        /// besides the user id.
        /// </summary>
        void Update(string userId, string name, DateTime? dateOfBirth);
        /// <summary>
        /// The shortest call needs five arguments: userId, branchId, name, permissions and status.
        /// document defaults to an empty string rather than null, and the three group-related
        /// options default to null.
        /// </summary>
        void Update(string userId, string branchId, string name, List<_torveRen.Common.Domain.EnumPermission> permissions, _torveRen.Common.Enumerator.EnumUserStatus status, string document = "", bool? hasPermissionForAllDevices = null, bool? isGroupSelectionMode = null, List<string> selectedGroups = null);

        /// <summary>
        /// A call Update(userId, someString, null) is ambiguous between this overload and the
        /// name/dateOfBirth one, because null converts to both string and DateTime?. Casting the
        /// null, e.g. (string)null, selects one.
        /// </summary>
        void Update(string userId, string email, string document);
		void UpdateInstallerSetting(string userId, _torveRen.Common.Domain.InstallerSetting setting);
        void AddResponsible(string userId, string responsableId);
        void UpdateDriverListEmbedded(string userId, bool doUpdate);
        /// <summary>
        /// Batch form taking many user ids; permissions may be omitted and is then null. The
        /// single-user UpdatePermissions further down also requires an EnumPrivilege.
        /// </summary>
        void UpdatePermissions(List<string> userIds, List<_torveRen.Common.Domain.EnumPermission> permissions = null);
        void RemoveResponsible(string userId, string responsableId);
        void UpdateResponsible(string userId, string responsibleId, string responsibleName);
        void AddAccount(string userId, string accountId);
        void LoginRefreshed(string userId);
        void RemoveAccount(string userId, string accountId);
        /// <summary>
        /// A bool second argument binds to this overload; every other Update overload has a string
        /// or ObjectId in that position.
        /// </summary>
        void Update(string userId, bool doForceLogout);
        void UpdateInstallerRating(string userId, int rating);
        void UpdateInstallerAddress(string userId, _torveRen.Common.Data.General.AddressData address);
        void UpdateInstallerService(string userId, _torveRen.Common.Domain.InstallerBank bank, _torveRen.Common.Domain.InstallerService service);
        void UpdateCredential(string userId, string name, string token, List<string> devices);
		void RemoveCredential(string userId, string key);
        void SavePartner(string userId, _torveRen.Common.Domain.PartnerIntegration partner);
        /// <summary>
        /// DeletePartner, DisablePartner and UpdatePartnerIndex all locate an integration by the
        /// trio userId, integrationId and partner enum, while SavePartner takes a whole
        /// PartnerIntegration object instead.
        /// </summary>
        void DeletePartner(string userId, string integrationId, _torveRen.Common.Enumerator.EnumPartnerIntegration partner);
        void DisablePartner(string userId, string integrationId, _torveRen.Common.Enumerator.EnumPartnerIntegration partner, string exception);
        void UpdatePartnerIndex(string userId, string integrationId, _torveRen.Common.Enumerator.EnumPartnerIntegration partner, int index);
        /// <summary>
        /// All twenty-one parameters are required. The eight consecutive doubles from maxExtraHours
        /// to restAfterConfigured share one type, so a transposed pair compiles silently; named
        /// arguments keep the mapping visible.
        /// </summary>
        void UpdateJourney(string userId, string code, DateTime startFrom, bool isMondayToFriday, double maxExtraHours, double minRestHours, double maxDirectionHours, double minDirectionHoursRest, double minBetweenJourneyRestHours, double minBetweenJourneyRestHoursDirect, double maxHoursBetweenJourneyToConciderSameJourney, double restAfterConfigured, bool considerWaitHoursOnSundayAndHoliday, int minDistanceToConsiderStartDirection, bool considerNormalHourWhenOnDirectionOnly, string defaultFaultMessage, int overtimeTolerance, bool? ignoreComplementaryBreak, _torveRen.Common.Enumerator.EnumJourneyExtraHundredPreference typesToConsiderHundredPercent, _torveRen.Common.Domain.AutomaticMeal automaticMealSetting, bool ignoreWaitTime);
        void UpdateCampaign(string userId, _torveRen.Common.Enumerator.EnumCampaignStatus status);
        /// <summary>
        /// Takes the full list of PartnerIntegration objects in one call, unlike SavePartner, which
        /// takes one.
        /// </summary>
        void UpdateIntegrations(string userId, List<_torveRen.Common.Domain.PartnerIntegration> integrations);
        /// <summary>
        /// Batch method taking a list of user ids and a single classification, like the list form
        /// of UpdatePermissions.
        /// </summary>
        void UpdateClassification(List<string> usersId, _torveRen.Common.Enumerator.EnumUserClassification classification);
        /// <summary>
        /// Thirty-six parameters are required, and only countryId, uf and cityCode are optional.
        /// companyId comes before userId here, the reverse of most members, and six strings from
        /// name to mobilePhone run back to back, so positional calls need care. status is nullable
        /// here, unlike in the first Add, where it has a default.
        /// </summary>
        _torveRen.Common.Domain.User Update(
            string companyId,
            string userId,
            string name,
             string tradeName,
             string fantasyName,
             string contactName,
             string email,
             string mobilePhone,
            DateTime? dateOfBirth,
            int paymentDay,
            _torveRen.Common.Enumerator.EnumUserStatus? status,
            string document2,
            DateTime lastCheck,
            string observation,
            List<string> emailsCarbonCopy,
            bool billByBranch,
            bool hasBeenSentToProtest,
            bool doNotSendInvoiceCharging,
            _torveRen.Common.Enumerator.EnumBank bank,
            bool isBillSentByCarnet,
            bool oneBillPerBranch,
            string cfop,
            bool isPayingDebt,
            _torveRen.Common.Enumerator.EnumBillPaymentType paymentMethod,
            int maxTimeToPay,
            int numberWorkingDaysBeforeBillDueDate,
            bool hasBeenSentToRegistry,
            bool enableProtestInformation,
            _torveRen.Common.Enumerator.EnumBusinessType businessType,
            bool isRegistryInOffice,
            bool taxSameCity,
            _torveRen.Common.Enumerator.EnumUserTax taxType,
             bool onTest,
            int? potencialFleetTotal,
             string updateUserId,
            string updateUserName,
            string? countryId = null,
            string? uf = null,
            string? cityCode = null);

        void UpdateAreaControlSetting(string userId, int? minimunTimeToConsiderStop, int? minimunTimeToGroupSameArea, int? minimunStoppedTimeOutOfArea);
        void UpdateExpenseFillingSetting(string userId, bool odometerIsOptional, bool providerIsOptional);
        /// <summary>
        /// Same name as the void UpdateAreaControlSetting above, but told apart by its second
        /// parameter, a list of int-to-string pairs; this overload returns the User.
        /// </summary>
        _torveRen.Common.Domain.User UpdateAreaControlSetting(
            string userId,
           List<KeyValuePair<int, string>> macros);
        /// <summary>
        /// order is nullable here, so the signature allows adding without a position;
        /// ReorderAreaTypeStatusFlow, by contrast, requires an int order.
        /// </summary>
        _torveRen.Common.Domain.User AddAreaTypeStatusFlow(
            string userId,
            string name,
            int? order);
        _torveRen.Common.Domain.User NewJustification(
            string userId,
            int? order,
            bool delivered,
            string description);
        _torveRen.Common.Domain.User RemoveAreaTypeStatusFlow(string userId, string id);
        _torveRen.Common.Domain.User DeleteJustification(string userId, string id);
        /// <summary>
        /// name defaults to an empty string rather than null, so a call that omits it passes "".
        /// </summary>
        _torveRen.Common.Domain.User ReorderAreaTypeStatusFlow(string userId, string id, int order, string name = "");
        /// <summary>
        /// order stays nullable, and delivered and description default to false and an empty
        /// string. After the id, the parameters follow the same order as NewJustification.
        /// </summary>
        _torveRen.Common.Domain.User SaveJustification(string userId, string id, int? order, bool delivered = false, string description = "");
        /// <summary>
        /// Because the alerts arrive as a HashSet, duplicate EnumEventLogType values collapse
        /// before the call; passing {A, A, B} delivers two entries.
        /// </summary>
        _torveRen.Common.Domain.User UpdateNotificationSettingAlerts(
            string userId,
            HashSet<_torveRen.Common.Enumerator.EnumEventLogType> allowedAlerts);
        /// <summary>
        /// Colour data comes in three forms: an AlertColor object, a colour string and an int
        /// eventType rather than an enum value.
        /// </summary>
        _torveRen.Common.Domain.User UpdateNotificationSettingColors(
            string userId,
            _torveRen.Common.Domain.AlertColor objectAlertColor,
            string color,
            int eventType);

        void UpdateToleranceForSendingEmail(string userId, int updateToleranceForSendingEmail);
        /// <summary>
        /// Takes the whole list of EventScoring entries together with one shared seconds threshold.
        /// </summary>
        void UpdateEventPunctuation(string userId, List<_torveRen.Common.Domain.EventScoring> punctuations, int secondsToConsiderSpeedExceeded);

        /// <summary>
        /// The six ints are not grouped by unit. Days and kilometres for maintenance and repeat
        /// come first, and the two hour values come last, so hoursMaintenance is the fifth int, not
        /// the third.
        /// </summary>
        void SaveMaintenanceNotification(string userId,
                                        int daysMaintenance,
                                        int kilometersMaintenance,
                                        int daysForRepeat,
                                        int kilometersForRepeat,
                                        int hoursMaintenance,
                                        int hoursForRepeat);

        /// <summary>
        /// Takes the same pair of values as taxSameCity and taxType in the large Update.
        /// </summary>
        void UpdateTaxSetting(
            string userId,
            bool sameCity,
            _torveRen.Common.Enumerator.EnumUserTax tax);
        /// <summary>
        /// All thirty parameters are required. ignoreFirstLines, plateIndex, dateIndex, timeIndex
        /// and valueIndex are plain ints, while the other column indexes are int? and accept null.
        /// separator is a single char, so a multi-character delimiter cannot be expressed.
        /// </summary>
        _torveRen.Common.Domain.User SaveExpenseFileImport(string userId, string id, string name, string description, int ignoreFirstLines, char separator, string providerId, string providerName, string categoryId, string category, string subCategory, int plateIndex, int dateIndex, int timeIndex, string dateTimeIndexFormat, int? receiptNumberIndex, int valueIndex, int? quantityIndex, int? odometerIndex, int? odometerIndexMultiplier, int? averageByKmIndex, int? descriptionIndex, int? companyDocumentIndex, int? providerDocumentIndex, int? categoryIndex, int? subCategoryIndex, int? driverIndex, int? costPerLiterIndex, string image, bool allowDuplicate);
        /// <summary>
        /// Every column index here is a non-nullable int, unlike the expense import, so each column
        /// must be given a position.
        /// </summary>
        _torveRen.Common.Domain.User SaveLeadTimeFileImport(string userId, string id, string name, string description, int ignoreFirstRolls, char separator, int codRefLeadTimeIndex, int plateIndex, int dateIndex, int clientCodeIndex, int clientNameIndex, int streetIndex, int countyIndex, int stateIndex, int cepIndex);
        /// <summary>
        /// Mixes fixed values, such as maintenanceType, provider, branch, type and the maintenances
        /// and recipients lists, with nullable column indexes. Provider and branch each take a
        /// fixed id and name plus an optional document index.
        /// </summary>
        _torveRen.Common.Domain.User SaveMaintenanceFileImport(string userId, string id, string name, string description, int ignoreFirstRolls, char separator, int plateIndex, _torveRen.Common.Enumerator.EnumMaintenanceType maintenanceType, string providerId, string providerName, int? providerDocumentIndex, string branchId, string branchName, int? branchDocumentIndex, _torveRen.Common.Enumerator.EnumMaintenancePreventiveType? type, int? maintenanceValueIndex, List<string> maintenances, int? maintenancesIndex, List<string> recipients, int? commentIndex);
        /// <summary>
        /// Each import kind is deleted by the pair userId and id, and each delete returns a User.
        /// </summary>
        _torveRen.Common.Domain.User DeleteExpenseFileImport(string userId, string id);
        _torveRen.Common.Domain.User DeleteLeadTimeFileImport(string userId, string id);
        _torveRen.Common.Domain.User DeleteMaintenanceFileImport(string userId, string id);

        /// <summary>
        /// Takes the whole list of Period values for one user in a single call.
        /// </summary>
        void UpdateDefaultPeriodOfMovement(string userId, List<_torveRen.Common.Domain.Period> periods);
        _torveRen.Common.Domain.User UpdateNotificationSettingAutomaticHide(string userId, bool automaticHide);
        void UpdateNotificationSettingPlaySound(string userId, bool playSound);
        void UpdateBankOfHoursSetting(string userId, bool enabled, _torveRen.Common.Enumerator.EnumBankOfHoursType type, int value);
        void UpdateFooterTextJourneyPdf(string userId, string text);
        /// <summary>
        /// This setter and the area setters after it each take one user id and a whole
        /// List&lt;string&gt; per call rather than a single entry.
        /// </summary>
        void UpdateAreaTypeSetting(string userId, List<string> lstAreaType);
        void UpdateAreaToAvoidEvents(string userId, List<string> listAvoidEventAreaType);
        void UpdateAreasAllowedPeriod(string userId, List<string> listAreasAllowedPeriod);
        void UpdateAreasUnblockedOutOfAllowedPeriod(string userId, List<string> listAreasUnblocked);
        void UpdateAreasPTOTriggerAllowed(string userId, List<string> listPTOTriggerAllowed);
        void UpdateAreasDoorTriggerAllowed(string userId, List<string> listDoorTriggerAllowed);
        void UpdateAreaTypesToConsiderDealerships(string userId, List<string> listAreaTypesToConsiderDealerships);
        void UpdateAreasDisallowedStoppedTime(string userId, List<string> listAreasDisallowedStoppedTime);
        void UpdateAreaTypeLeadTime(string userId, List<string> lstAreaType);
        void UpdateDistanceToMakeClusterLeadTime(string userId, int distanceInMeters);
        void UpdateVolumeLeadTime(string userId, int volume);
        void UpdateImportAreaRadius(string userId, int radius);
        void UpdateOnlyEndLeadTimeAfterArrivalTime(string userId, bool onlyEndLeadTimeAfterArrivalTime);

        /// <summary>
        /// Here status is an int rather than EnumUserStatus, branchId is an ObjectId, countryId is
        /// an ObjectId?, and a long timestamp is required. The twelve leading parameters have no
        /// defaults.
        /// </summary>
        void Update(
            string userId,
            MongoDB.Bson.ObjectId branchId,
            string name,
            List<_torveRen.Common.Domain.EnumPermission> permissions,
            int status,
            long timestamp,
            string document,
            MongoDB.Bson.ObjectId? countryId,
            string timeZoneInfoId,
             string updateUserId,
            string updateUserName,
            string phone,
            bool? hasPermissionForAllDevices = null,
            bool? isGroupSelectionMode = null,
            List<string> selectedGroups = null);

        /// <summary>
        /// Adds a required driverIds list after phone. A thirteenth argument of type
        /// List&lt;string&gt; binds here and a bool binds to the previous overload; a bare null is
        /// ambiguous between them, because it converts to both bool? and List&lt;string&gt;.
        /// </summary>
        void Update(
           string userId,
           MongoDB.Bson.ObjectId branchId,
           string name,
           List<_torveRen.Common.Domain.EnumPermission> permissions,
           int status,
           long timestamp,
           string document,
           MongoDB.Bson.ObjectId? countryId,
           string timeZoneInfoId,
           string updateUserId,
           string updateUserName,
           string phone,
           List<string> driverIds,
           bool? hasPermissionForAllDevices = null,
            bool? isGroupSelectionMode = null,
            List<string> selectedGroups = null);

        /// <summary>
        /// Both endpoints are passed as LeadTimeArea objects, in origin-then-destiny order.
        /// </summary>
        void UpdateLeadTimeOriginAndDestiny(string userId, _torveRen.Common.Domain.LeadTimeArea origin, _torveRen.Common.Domain.LeadTimeArea destiny);
        void SaveAreasToComputeDistance(string userId, List<string> areas);
        void SaveAreasToShowAlert(string userId, List<string> areas);
        void UpdateTimeLeadTime(string userId, int time);
        /// <summary>
        /// UpdateLayer and RemoveLayer both identify a layer by name and link; only RemoveLayer
        /// returns the User.
        /// </summary>
        void UpdateLayer(string userId, string name, string link);
        _torveRen.Common.Domain.User RemoveLayer(string userId, string name, string link);
        void UpdateMaxOffsetLeadTime(string userId, int maximumMeters);
        void UpdateKmToFinishRouteAndNotify(string userId, int? KmToFinishRouteAndNotify);
        void UpdateGroupsOfStatusFlowSetting(string userId, List<string> groups);
        /// <summary>
        /// These four setters each take one settings object and return a User, unlike most setters
        /// here, which return nothing.
        /// </summary>
        _torveRen.Common.Domain.User UpdateRiskManagementProgram(string userId, _torveRen.Common.Domain.RiskManagementProgram riskManagement);
        _torveRen.Common.Domain.User UpdateCommandSetting(string userId, _torveRen.Common.Domain.UserCommandSetting userCommandSetting);
        _torveRen.Common.Domain.User UpdateRfidSetting(string userId, _torveRen.Common.Domain.UserRfidSetting userRfidSetting);
        _torveRen.Common.Domain.User UpdateSaaSSetting(string userId, _torveRen.Common.Domain.UserSaaSSetting saaSSetting);
        void UpdateAlertWithoutSignalSetting(string userId, int minutesForAlert, List<string> devices);
        /// <summary>
        /// Settings are keyed by groupId here and by driverGroupId in DeleteDriverAppSetting;
        /// modules and areasType are both passed as whole lists.
        /// </summary>
        void UpdateDriverAppSetting(string userId, string groupId, List<_torveRen.Common.Enumerator.EnumDriverAppModules> modules, bool blockerOutArea, List<string> areasType);
        void DeleteDriverAppSetting(string userId, string driverGroupId);
        void UpdateMacroStoppedTolerance(string userId, int stoppedTolerance);
        void UpdateMacroInMotionTolerance(string userId, int inMotionTolerance);
        void UpdateBilling(string userId, List<_torveRen.Common.Domain.Recipient> recipients);
        void UpdateDashBoardGraphicsOrder(string userId, List<_torveRen.Common.Domain.DashBoardGraphics> dashBoardGraphicsOrder);
        void UpdateBillStatus(string userId, _torveRen.Common.Enumerator.EnumUserBillStatus status);
        /// <summary>
        /// The overload with ticketId also requires billDueDate; the two-argument form above takes
        /// only the status.
        /// </summary>
        void UpdateBillStatus(string userId, string ticketId, _torveRen.Common.Enumerator.EnumUserBillStatus status, DateTime billDueDate);
        /// <summary>
        /// Differs from the ObjectId-based Update overloads above in its fourth parameter, a bool
        /// isCompany instead of a permissions list. It takes email and document2 but no
        /// updateUserId or updateUserName.
        /// </summary>
        void Update(
            string userId,
            MongoDB.Bson.ObjectId branchId,
            string name,
            bool isCompany,
            string document,
            string email,
            string document2,
            int status,
            MongoDB.Bson.ObjectId? countryId,
            string timeZoneInfoId,
             string phone);

        void UpdateLastCheckPayment(string userId, DateTime date);
        /// <summary>
        /// Only userId and userStatus are required; updateUserId, updateUserName and
        /// blockingObservation default to null.
        /// </summary>
        void UpdateStatus(string userId, _torveRen.Common.Enumerator.EnumUserStatus userStatus, string? updateUserId = null, string? updateUserName = null, string blockingObservation = null);
        void UpdateEmail(string userId, string newEmail);
        /// <summary>
        /// newPassword precedes oldPassword, and both are strings, so reversing them compiles
        /// without error.
        /// </summary>
        void UpdatePassword(string userId, string newPassword, string oldPassword);
        void UpdatePasswordSecurity(string userId, _torveRen.Common.Domain.PasswordSecurity passwordSecurity);
        /// <summary>
        /// Single-user form that also requires an EnumPrivilege; UpdateOnlyPermissions takes just
        /// the permission list.
        /// </summary>
        void UpdatePermissions(string userId, _torveRen.Common.Enumerator.EnumPrivilege privilege, List<_torveRen.Common.Domain.EnumPermission> permissions);
        void UpdateOnlyPermissions(string userId, List<_torveRen.Common.Domain.EnumPermission> permissions);
        void UpdateInfosRegistrationEmail(string userId);
        void UpdateApiToken(string userId, string token);
        /// <summary>
        /// UpdateFcmTokens takes a list, while UpdateFcmToken takes a single token string.
        /// </summary>
        void UpdateFcmTokens(string userId, List<string> tokens);
        void UpdateFcmToken(string userId, string token);
        void UpdatePin(string userId, string pin);
        /// <summary>
        /// Takes a Stream and a file name and returns the InstallerService, whereas UploadLogo
        /// takes the same pair and returns nothing.
        /// </summary>
        _torveRen.Common.Domain.InstallerService UploadServiceContractFile(string userId, Stream stream, string fileName);
        void UploadLogo(string userId, Stream stream, string fileName);
        /// <summary>
        /// Returns raw bytes for a file id string, not the GridFS file info returned by
        /// IUserFile.GetGridFs.
        /// </summary>
        byte[] GetGridFs(string fileId);
        /// <summary>
        /// GetAll has three forms: by companyId and status, with no arguments, and with Paging and
        /// Sorting.
        /// </summary>
        List<_torveRen.Common.Domain.User> GetAll(string companyId, _torveRen.Common.Enumerator.EnumUserStatus status);
        List<_torveRen.Common.Domain.User> GetAllInstallers();
        List<_torveRen.Common.Domain.User> GetUsersToCreateBill(int numberOfDaysBeforeExpiration);
        List<_torveRen.Common.Domain.User> GetUsersAfterSales(_torveRen.Data.Framework.Criteria.Paging paging);
        List<_torveRen.Common.Domain.User> GetAllEmployee();
        List<_torveRen.Common.Domain.User> GetAllRiskManagement();
        List<_torveRen.Common.Domain.User> GetAllMonitoringActive();
        List<_torveRen.Common.Domain.User> GetAllDeleted();
        List<_torveRen.Common.Domain.User> GetAllProtestedUsers();
        List<_torveRen.Common.Domain.User> GetAllRegistryUsers();
        List<_torveRen.Common.Domain.User> GetAll();
        /// <summary>
        /// These three list methods return Task and must be awaited. privilege defaults to null,
        /// and includeSubUsers, present only on this first one, defaults to false.
        /// </summary>
        Task<List<_torveRen.Common.Domain.User>> GetAllUsersForManagementListAsync(string companyId = null, _torveRen.Common.Enumerator.EnumPrivilege? privilege = null, bool includeSubUsers = false);

        Task<List<_torveRen.Common.Domain.User>> GetAllSubUsersForManagementListAsync(string userId, _torveRen.Common.Enumerator.EnumPrivilege? privilege = null);

        Task<List<_torveRen.Common.Domain.User>> GetAllByIdForManagementListAsync(List<string> usersId, _torveRen.Common.Enumerator.EnumPrivilege? privilege = null);

        List<_torveRen.Common.Domain.User> GetAllMonitoredByResponsible(string responsibleId);
        List<_torveRen.Common.Domain.User> GetAllWithIntegrations();
        List<_torveRen.Common.Domain.User> GetAllWithDebitIntegration();
        List<_torveRen.Common.Domain.User> GetAllMasters();
        List<_torveRen.Common.Domain.User> GetAllMastersByCompany(string companyId);
        List<_torveRen.Common.Domain.User> GetAllMaster(string companyId, _torveRen.Common.Enumerator.EnumUserStatus status);
        List<_torveRen.Common.Domain.User> GetAllWithNoException();
        List<_torveRen.Common.Domain.User> GetMyUsers(string userId);
        List<_torveRen.Common.Domain.User> GetAll(_torveRen.Data.Framework.Criteria.Paging paging, _torveRen.Data.Framework.Criteria.Sorting<_torveRen.Common.Domain.User> sorting);
        List<_torveRen.Common.Domain.User> GetAllActive();
        List<_torveRen.Common.Domain.User> GetAllActive(string companyId);
        /// <summary>
        /// A call GetAllActive() with no arguments binds to the parameterless overload, since C#
        /// prefers a candidate that fills no optional parameters. A bare null argument is ambiguous
        /// between this overload and the companyId one.
        /// </summary>
        List<_torveRen.Common.Domain.User> GetAllActive(System.Linq.Expressions.Expression<Func<_torveRen.Common.Domain.User, bool>> extraFilter = null);
        List<_torveRen.Common.Domain.User> GetAllToUpdateDriverListEmbedded();
        /// <summary>
        /// Takes a company string and two Interval values, one for blocking and one for unblocking.
        /// </summary>
        List<_torveRen.Common.Domain.User> GetAllBlockedAndUnBlockedUsers(string company, _torveRen.Common.Utilities.Interval blockedIn, _torveRen.Common.Utilities.Interval unBlockedIn);
        List<_torveRen.Common.Domain.User> GetAllForCharging();
        List<_torveRen.Common.Domain.User> GetAllJudicial();
        List<_torveRen.Common.Domain.User> GetAllJudicialReturned();
        /// <summary>
        /// The second overload adds an EnumUserStatus argument.
        /// </summary>
        List<_torveRen.Common.Domain.User> GetAllSubUsers(string userId);
        List<_torveRen.Common.Domain.User> GetAllSubUsers(string userId, _torveRen.Common.Enumerator.EnumUserStatus status);
        List<_torveRen.Common.Domain.User> GetAllForBilling();
        List<_torveRen.Common.Domain.User> GetAllForBilling(string companyId);
        List<_torveRen.Common.Domain.User> GetManufacturerUsers(string companyId);
        List<_torveRen.Common.Domain.User> GetMastersWithPrivilege(_torveRen.Common.Enumerator.EnumPrivilege privilege);
        bool IsActive(string userId);
        _torveRen.Common.Domain.User GetByToken(string token);
        void UpdateRefreshToken(string userId, string token);
        _torveRen.Common.Domain.User GetByRefreshToken(string token);
        void UpdateEnabledLastDriver(string userId, bool enabled);
        void UpdateEnabledDuplicateExpense(string userId, bool enabled);
        void UpdateEnabledJourneyForApp(string userId, bool enabled);
        void UpdateEnabledLeadTimeForApp(string userId, bool enabled);
        void UpdateEnableAutomaticOdometerForApp(string userId, bool enabled);
        void UpdateDisableShowAutomaticOdometerInExpense(string userId, bool enabled);
        void UpdateKeepExpensesUnderAnalysis(string userId, bool enabled);
        void UpdateExpenseAutomaticOdometerMaximumDifference(string userId, int max);
        void UpdateEnableRouteOrderForApp(string userId, bool enabled);
        void UpdateEnableRequiredPhotoForApp(string userId, bool enabled);
        void UpdateEnableMaintenanceProgress(string userId, bool enabled);
        void UpdateIsDriverAllowedToStartMaintenance(string userId, bool isAllowed);
        void UpdateEnabledOriginAsAreaForApp(string userId, bool enabled);
        void UpdatePreventLeadTimeWithOpenChecklistForApp(string userId, bool enabled);
        void UpdateDoNotAllowAccessJourneyForDriver(string userId, bool enabled);
        void UpdateDoNotAllowIdentificationIfChecklistIsExpired(string userId, bool enabled);
        void UpdateDoNotAllowAddNewType(string userId, bool enabled);
        void UpdateJourneyReport(string userId, List<_torveRen.Common.Domain.EnumJourneyReport> listJourney);
        void UpdatePreferencesReport(string userId, bool enabled);
        void UpdateRankingConsumptionByExpenses(string userId, bool enabled);
        void UpdateDriverTripByTrafficFine(string userId, bool enabled);
        /// <summary>
        /// minimumDistance is a required double, and the eleven weights after it are double?
        /// without defaults. Every call must therefore supply all twelve values, using null where
        /// no weight is given.
        /// </summary>
        void UpdateScoreWeight(string userId, double minimumDistance, double? trafficFine, double? speed, double? speedInVia, double? harshAcceleration, double? criticalAcceleration, double? harshBraking, double? criticalBraking, double? sharpCurve, double? criticalCurve, double? maxDirectionTime, double? idling);
        void UpdateChangeIconByType(string userId, bool enable);
        /// <summary>
        /// These three members take updateUserId and updateUserName right after userId, the same
        /// pair carried by the Add and large Update members.
        /// </summary>
        void UpdateServiceInformation(string userId, string updateUserId, string updateUserName, string description);
        void UpdateAttachments(string userId, string updateUserId, string updateUserName, List<string> attachments = null);
        void DeleteFile(string userId, string updateUserId, string updateUserName, string url);
        /// <summary>
        /// justifications is optional and is null when omitted.
        /// </summary>
        _torveRen.Common.Domain.User UpdateEventSetting(string userId, List<string> justifications = null);
        void UpdateUserContacts(string userId, List<_torveRen.Common.Domain.UserContact> contacts);
        /// <summary>
        /// Takes a whole User object rather than a user id string, unlike the other members.
        /// </summary>
        void AddUserBillInformation(_torveRen.Common.Domain.UserBillInformation userBillInformation, _torveRen.Common.Domain.User user);
        List<_torveRen.Common.Domain.User> GetAllProvider();
        void RemoveUserPhone(string userId);
        void UpdateUserPhone(string userId, string phone);
        void UpdateEnabledEnrolmentWithName(string userId, bool enabled);
        void UpdateEnabledNewGuideModal(string userId, bool enabled);
        void UpdateEnabledNotCreationDevicesForExpense(string userId, bool enabled);
        void UpdateDriversIdUser(string userId, List<string> driversId);
        void UpdateLinkedUserAccountsIds(string userId, List<string> listLinkedUserAccountsIds);
        void DeleteFromBase(string userId);
        void UpdateCabAppUsePasswordOnLogin(string userId, bool enabled);
    }
}
