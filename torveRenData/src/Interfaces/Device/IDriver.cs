/*
 * Declares the data-access contract for driver records stored through the MongoDB driver. It
 * covers watching a change stream per client number, looking up one driver by several keys,
 * listing drivers by user, device, group or identification, and writes that add, update or adjust
 * single fields. Lookups that name one driver return a single Common.Domain.Driver, and queries
 * that may match several return lists. Several lookups take an optional userId defaulting to null,
 * so the same call works with or without a user filter.
 */
using _torveRen.Common.Data.Api;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Interfaces.Device
{
	public interface IDriver
	{
		/// <summary>
		/// Watch is the blocking form and WatchAsync the awaitable form of a MongoDB change stream
		/// over driver documents. Both take an int client and an optional ChangeStreamOptions
		/// defaulting to null.
		/// </summary>
		IAsyncCursor<ChangeStreamDocument<Common.Domain.Driver>> Watch(int client, ChangeStreamOptions options = null);
		Task<IChangeStreamCursor<ChangeStreamDocument<Common.Domain.Driver>>> WatchAsync(int client, ChangeStreamOptions options = null);
		/// <summary>
		/// The two Get overloads differ only by arity: one string means a driver id, and two
		/// strings mean a document and a password. A caller that passes two strings in the wrong
		/// order still compiles.
		/// </summary>
		Common.Domain.Driver Get(string driverId);
		Common.Domain.Driver Get(string document, string password);
		/// <summary>
		/// Unlike the two-argument Get, the document and enrolment lookups here also take a userId
		/// string as a required argument.
		/// </summary>
		Common.Domain.Driver GetByDocumentAndPassword(string document, string password, string userId);
		Common.Domain.Driver GetByEnrolment(string enrolment, string userId);
		Common.Domain.Driver GetByEnrolmentAndPassword(string enrolment, string password, string userId);
		/// <summary>
		/// The user id here is a nullable ObjectId rather than a string as in the other lookups, so
		/// a caller holding a string must parse it first; null is an accepted value.
		/// </summary>
		Common.Domain.Driver GetByIButton(string buttonId, ObjectId? userId);
		Common.Domain.Driver GetBySubUser(string subUserId);
		Common.Domain.Driver GetByRefreshToken(string refreshToken);
		/// <summary>
		/// In GetByTelephone, GetByName, GetAllByName and GetByDocument, userId defaults to null,
		/// so callers may omit it.
		/// </summary>
		Common.Domain.Driver GetByTelephone(string telephone, string userId = null);
		Common.Domain.Driver GetByName(string name, string userId = null);
		/// <summary>
		/// GetAllByName takes the same arguments as GetByName but returns a list instead of a
		/// single driver.
		/// </summary>
		List<Common.Domain.Driver> GetAllByName(string name, string userId = null);
		Common.Domain.Driver GetByDocument(string document, string userId = null);
		List<Common.Domain.Driver> GetByDevice(string deviceId);
		List<Common.Domain.Driver> GetByUser(string userId);
		List<Common.Domain.Driver> GetMultiple(List<string> driversId);
		Common.Domain.Driver GetByCode(string userId, int code);
		/// <summary>
		/// onlyActive is a nullable bool defaulting to null, which gives three states rather than
		/// two. The parameterless GetAll below takes no user at all.
		/// </summary>
		List<Common.Domain.Driver> GetAll(string userId, bool? onlyActive = null);
		List<Common.Domain.Driver> GetAll();
		List<DriverApi> GetAllApi(string userId);
		/// <summary>
		/// GetAllWithIdentification is overloaded. The parameterless form returns domain drivers,
		/// while the three-argument form returns DriverData and accepts a nullable identification
		/// type.
		/// </summary>
		List<Common.Domain.Driver> GetAllWithIdentification();
		List<DriverGroup> GetAllWithRfidIdentification(string userId, bool onlyActive);
		List<DriverData> GetAllWithIdentification(string userId, EnumDriverIdentificationType? identificationType, bool onlyActive);
		List<DriverGroup> GetAllWithIdentificationInGroup(string userId, bool onlyActive);
		void Insert(List<Common.Domain.Driver> drivers);
		/// <summary>
		/// Add takes every driver field positionally. Only costCenter (empty string) and
		/// attachments (null) have defaults, so every earlier parameter is required. Many
		/// neighbouring parameters share a type, such as strings, nullable DateTimes and nullable
		/// ints, so a swapped argument at a call site compiles without error.
		/// </summary>
		Common.Domain.Driver Add(string userId, string updaterId, string subUserId, string branchId, string name, string email,
									string document, string enrolment, DateTime? dateOfBirth, string description, string documentId,
									DateTime? documentIdExpiration, DateTime? dateFirstCNH, DateTime? driverToxicologicalExamExpiration, string iButton, string telephone, List<DriverJourneyType> journey,
									bool isInactive, EnumDriverIdentificationType identificationType, bool alwaysExtraFifityPercent,
									List<DriverBankOfHour> bankOfHours, string pis, int? timezone, string role, string documentIdType,
									string telephoneHome, DriverStatusByDate driverStatusByDate, bool? enableDriverApp, DateTime? defensiveDirectionExpiration, List<string> driverDevices, string managementId, string managementName,
									int? valueHourlyChargeCost, int? valueHourlySalaryCost, int? valueSimpleDailyCost, int? valueCompositeDailyCost,
									string costCenter = "", List<string> attachments = null);
		/// <summary>
		/// Update puts updaterId first and driverId second, while Add starts with userId then
		/// updaterId. From subUserId onward the order follows Add, with the same trailing defaults.
		/// </summary>
		Common.Domain.Driver Update(string updaterId, string driverId, string subUserId, string branchId, string name, string email,
									string document, string enrolment, DateTime? dateOfBirth, string description, string documentId,
									DateTime? documentIdExpiration, DateTime? dateFirstCNH, DateTime? driverToxicologicalExamExpiration, string iButton, string telephone, List<DriverJourneyType> journey,
									bool isInactive, EnumDriverIdentificationType identificationType, bool alwaysExtraFifityPercent,
									List<DriverBankOfHour> bankOfHours, string pis, int? timezone, string role, string documentIdType,
									string telephoneHome, DriverStatusByDate driverStatusByDate, bool? enableCabApp,
									DateTime? defensiveDirectionExpiration, List<string> driverDevices, string managementId, string managementName,
									int? valueHourlyChargeCost, int? valueHourlySalaryCost, int? valueSimpleDailyCost, int? valueCompositeDailyCost,
									string costCenter = "", List<string> attachments = null);
		void DeleteFile(string id, string url);
		Common.Domain.Driver UpdateStatus(string updateId, string driverId, DriverStatusByDate driverStatusByDate);
		void Inactive(string driverId);
		/// <summary>
		/// UpdatePassword hands the new password back through its out parameter, so the caller
		/// receives a value it did not supply.
		/// </summary>
		void UpdatePassword(string driverId, out string password);
		void UpdateFcmToken(string driverId, string token);
		void UpdateDocumentExpired(string driverId, bool documentExpired);
		void UpdateIdentificationType(string driverId, EnumDriverIdentificationType identificationType);
		/// <summary>
		/// The first FastAdd needs only userId and name, and every other string defaults to empty.
		/// The second overload requires document, telephone, a device list and an app flag. A call
		/// with just userId and name therefore resolves to the first overload.
		/// </summary>
		Common.Domain.Driver FastAdd(string userId, string name, string enrolment = "", string document = "", string documentId = "", string ibutton = "", string documentIdType = "");
		Common.Domain.Driver FastAdd(string userId, string name, string document, string telephone, List<string> driverDevices, bool enableDriverApp);
		Common.Domain.Driver FastAddSolberia(string userId, string name, string document);
		void UpdateLastMetricTime(string driverId, DateTime dateTime);
		/// <summary>
		/// UpdateLastIdentificationTime accepts a nullable DateTime, while UpdateLastMetricTime
		/// requires a value.
		/// </summary>
		void UpdateLastIdentificationTime(string driverId, DateTime? dateTime);
		void UpdateIbutton(string driverId, string newIbutton);
		void UpdateWiegandIbutton(string driverId, string newIbutton);
		void UpdateDriverJourneyType(string driverId, List<DriverJourneyType> driverJourneysType);
		void UpdateDriverDevices(string driverId, List<string> driverDevices);
		void UpdateCode(string driverId, int code);
		/// <summary>
		/// IsiButtonRegistered gives only a yes or no for a device and button pair, whereas
		/// GetDriverWithRefId returns the matching drivers for the same pair.
		/// </summary>
		bool IsiButtonRegistered(string deviceId, string ibutton);
		List<Common.Domain.Driver> GetDriverWithRefId(string deviceId, string ibutton);
		/// <summary>
		/// IsSubUserDriver has a sub-user-only form and one that also takes a driverId; both return
		/// a bool.
		/// </summary>
		bool IsSubUserDriver(string subUserId);
		bool IsSubUserDriver(string subUserId, string driverId);
		void Delete(string deviceId);
		List<DriverGroup> GetAllWithGroups(string masterId, string actionId);
	}
}
