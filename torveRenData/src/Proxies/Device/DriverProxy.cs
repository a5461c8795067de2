/*
 * Stores and queries driver records in a MongoDB collection through the MongoBaseNew helpers, and
 * keeps DriverCache in step with the database. A write method makes its Mongo call first, then
 * blocks on a DriverCache call through Task.Run(...).Wait(). Most such methods re-read the record
 * with Get, so the cache receives the stored document. Driver codes are numbered per user by
 * GetNextCodeAndUpdateInvalidCodes, which also fills in zero codes through UpdateCode. Add and
 * Update store iButtons with leading zeros trimmed and upper-cased, plus a hex form that
 * GetByIButton also searches. The grouping readers merge drivers into DriverGroupProxy groups.
 */
using _torveRen.Common.Data.Api;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using Live = _torveRen.Resources.Tracking.Live;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Implements IDriver on top of MongoBaseNew&lt;Driver&gt;, whose mongoFilter, mongoUpdate and
    /// mongoProjection builders and Mongo* helpers carry out the database calls here. The class
    /// declares no fields of its own, so instances share state only through the database and
    /// DriverCache.
    /// </summary>
    public class DriverProxy : MongoBaseNew<Driver>, IDriver
    {
        public DriverProxy() : base(true, true, true, true, false) { }

        #region Watch

        /// <summary>
        /// Opens a change stream over the whole driver collection. The empty filter lets every
        /// change through, and options goes to MongoWatch as given, which is null when omitted.
        /// </summary>
        public IAsyncCursor<ChangeStreamDocument<Driver>> Watch(int client, ChangeStreamOptions options = null)
        {
            return MongoWatch(mongoChangeFilterFilter.Empty, options);
        }

        /// <summary>
        /// Async form of Watch with the same empty filter. The returned cursor is disposable, and
        /// disposing it is left to the caller.
        /// </summary>
        public Task<IChangeStreamCursor<ChangeStreamDocument<Driver>>> WatchAsync(int client, ChangeStreamOptions options = null)
        {
            return MongoWatchAsync(mongoChangeFilterFilter.Empty, options);
        }

        #endregion

        /// <summary>
        /// Bulk insert followed by a push of the same list into DriverCache. Task.Run(...).Wait()
        /// blocks the calling thread until the cache call ends, and a cache failure surfaces as an
        /// AggregateException after the documents are already stored.
        /// </summary>
        public void Insert(List<Driver> drivers)
        {
            MongoInsert(drivers);
            Task.Run(async () => await DriverCache.InputMultiple(drivers)).Wait();
        }

        public Driver Add(string userId, string updaterId, string subUserId, string branchId, string name, string email, string document,
                          string enrolment, DateTime? dateOfBirth, string description, string documentId, DateTime? documentIdExpiration,
                          DateTime? dateFirstCNH, DateTime? driverToxicologicalExamExpiration, string iButton, string telephone,
                          List<DriverJourneyType> journey, bool isInactive, EnumDriverIdentificationType identificationType, bool alwaysExtraFifityPercent,
                          List<DriverBankOfHour> bankOfHours, string pis, int? timezone, string role, string documentIdType, string telephoneHome,
                          DriverStatusByDate driverStatusByDate, bool? enableDriverApp, DateTime? defensiveDirectionExpiration,
                          List<string> driverDevices, string managementId, string managementName,
                          int? valueHourlyChargeCost, int? valueHourlySalaryCost, int? valueSimpleDailyCost, int? valueCompositeDailyCost,
                          string costCenter = "", List<string> attachments = null)
        {
            // Name goes through Asserter.Check with bounds 1 and 100 before any id is parsed or
            // anything is written.
            Asserter.Check(name, 1, 100);

            // The identification timestamp is set only when an iButton is supplied; null or empty
            // leaves it null.
            DateTime? iButtonUpdateTime = null;
            if (!string.IsNullOrEmpty(iButton))
            {
                iButtonUpdateTime = DateTimeUtil.UtcNow;
            }

            // The hex form is derived from the raw value with its leading zeros, while the iButton
            // stored below is trimmed. For a numeric id the zeros don't change the parsed number,
            // so both paths agree on its value.
            string iButtonHex = ConvertIbuttonToHex(iButton);

            // Code is taken before insertion, so the new driver isn't in the list that
            // GetNextCodeAndUpdateInvalidCodes scans, and that call may write codes to other
            // drivers of the same user. Empty updaterId and subUserId become null and an empty
            // managementId becomes ObjectId.Empty. branchId and userId are always parsed, so a
            // malformed one throws before the insert. For the iButton: "00ab12" is stored as
            // "AB12" with HasIdentification true, "000" trims to "" and gives false, and null
            // gives null and false, because a lifted comparison with null is false.
            Driver driver = new Driver
            {
                Code = GetNextCodeAndUpdateInvalidCodes(userId),
                Password = Utils.GenerateRandomNumbers(5),
                Name = name,
                CreationTime = DateTimeUtil.UtcNow,
                iButtonUpdateTime = iButtonUpdateTime,
                DateOfBirth = dateOfBirth,
                Description = description,
                Document = Text.OnlyNumbers(document),
                Email = email,
                ID_Branch = ObjectId.Parse(branchId),
                ID_User = ObjectId.Parse(userId),
                UpdaterId = string.IsNullOrEmpty(updaterId) ? null : ObjectId.Parse(updaterId),
                DocumentId = Text.OnlyNumbersAnLetters(documentId),
                Telephone = telephone,
                HasIdentification = iButton?.TrimStart('0').Length > 0,
                iButton = iButton?.TrimStart('0')?.ToUpper(),
                iButtonHex = iButtonHex,
                Enrolment = enrolment,
                DocumentIdExpiration = documentIdExpiration,
                DateFirstCNH = dateFirstCNH,
                ToxicologicalExamExpiration = driverToxicologicalExamExpiration,
                DefensiveDirectionCourseExpiration = defensiveDirectionExpiration,
                Journey = journey,
                IsInactive = isInactive,
                IdentificationType = identificationType.ToInt(),
                AlwaysExtraFifityPercent = alwaysExtraFifityPercent,
                BankOfHourNew = bankOfHours,
                PIS = pis,
                DriverTimeZone = timezone,
                Role = role,
                DocumentIdType = documentIdType,
                TelephoneHome = telephoneHome,
                StatusByDate = new List<DriverStatusByDate> { driverStatusByDate },
                EnableDriverApp = enableDriverApp ?? false,
                DriverDevices = driverDevices,
                SubUserId = string.IsNullOrEmpty(subUserId) ? null : ObjectId.Parse(subUserId),
                RefreshToken = Token.WithTimeStamp(),
                History = new List<DriverHistory>(),
                CostCenter = costCenter,
                Attachments = attachments,
                ManagementId = !string.IsNullOrEmpty(managementId) ? ObjectId.Parse(managementId) : ObjectId.Empty,
                ManagementName = managementName,
                ValueHourlyChargeCost = valueHourlyChargeCost,
                ValueHourlySalaryCost = valueHourlySalaryCost,
                ValueSimpleDailyCost = valueSimpleDailyCost,
                ValueCompositeDailyCost = valueCompositeDailyCost
            };

            // MongoInsert is expected to fill driver.ID. The cache is filled only when the ID is
            // no longer empty, and it receives the inserted object itself rather than a re-read.
            MongoInsert(driver);

            if (driver.ID != ObjectId.Empty)
            {
                Task.Run(async () => await DriverCache.Input(driver)).Wait();
            }

            return driver;
        }

        /// <summary>
        /// Overwrites the editable fields of an existing driver with one combined update, after
        /// recording its previous state in History. The record is read first; that copy feeds
        /// History, the iButton timestamp, the password and the refresh-token choice, while the
        /// arguments are written as given.
        /// </summary>
        public Driver Update(string updaterId, string driverId, string subUserId, string branchId, string name, string email,
                             string document, string enrolment, DateTime? dateOfBirth, string description, string documentId,
                             DateTime? documentIdExpiration, DateTime? dateFirstCNH, DateTime? driverToxicologicalExamExpiration,
                             string iButton, string telephone, List<DriverJourneyType> journey, bool isInactive,
                             EnumDriverIdentificationType identificationType, bool alwaysExtraFifityPercent, List<DriverBankOfHour> bankOfHours,
                             string pis, int? timezone, string role, string documentIdType, string telephoneHome, DriverStatusByDate driverStatusByDate,
                             bool? enableCabApp, DateTime? defensiveDirectionExpiration, List<string> driverDevices,
                             string managementId, string managementName, int? valueHourlyChargeCost, int? valueHourlySalaryCost,
                             int? valueSimpleDailyCost, int? valueCompositeDailyCost, string costCenter = "", List<string> attachments = null)
        {
            Asserter.Check(name, 1, 100);

            Driver driver = Get(driverId);

            // The pre-update document is cast into a DriverHistory entry, stamped with the updater
            // when one is given, and appended. The whole History array is written back by the
            // update below, so each call adds one entry.
            driver.History ??= new List<DriverHistory>();
            DriverHistory history = _torveRen.Common.Utilities.Convert.Cast<DriverHistory>(driver);
            if (!string.IsNullOrEmpty(updaterId))
            {
                history.UpdaterId = ObjectId.Parse(updaterId);
            }
            driver.History.Add(history);

            string iButtonHex = ConvertIbuttonToHex(iButton);

            // The timestamp moves only when the normalized new value differs from the stored one.
            // For example, stored "7B" and new "0007b" compare equal, so nothing is recorded.
            if (driver.iButton != iButton?.TrimStart('0').ToUpper())
            {
                driver.iButtonUpdateTime = DateTimeUtil.UtcNow;
            }

            driver.StatusByDate ??= new List<DriverStatusByDate>();
            if (driverStatusByDate != null)
            {
                if (driver.CurrentStatus?.Status != driverStatusByDate.Status)
                {
                    driver.StatusByDate.Add(driverStatusByDate);
                }
            }

            // An empty stored password is replaced with Utils.GenerateRandomNumbers(5) and written
            // with the other fields; an existing password is written back unchanged.
            if (string.IsNullOrEmpty(driver.Password))
            {
                driver.Password = Utils.GenerateRandomNumbers(5);
            }

            // Every listed field is overwritten, so a null argument clears the stored value rather
            // than keeping it. iButtonHex is written trimmed and upper-cased, so 00000000FF is
            // stored as FF. Code, EnableDriverApp and RefreshToken are not in this list; the last
            // two are handled below.
            List<UpdateDefinition<Driver>> updates =
            [
                mongoUpdate.Set(x => x.Name, name),
                mongoUpdate.Set(x => x.DateOfBirth, dateOfBirth),
                mongoUpdate.Set(x => x.Description, description),
                mongoUpdate.Set(x => x.Document, Text.OnlyNumbers(document)),
                mongoUpdate.Set(x => x.Email, email),
                mongoUpdate.Set(x => x.UpdaterId, string.IsNullOrEmpty(updaterId) ? null : ObjectId.Parse(updaterId)),
                mongoUpdate.Set(x => x.SubUserId, string.IsNullOrEmpty(subUserId) ? null : ObjectId.Parse(subUserId)),
                mongoUpdate.Set(x => x.ID_Branch, ObjectId.Parse(branchId)),
                mongoUpdate.Set(x => x.DocumentId, Text.OnlyNumbersAnLetters(documentId)),
                mongoUpdate.Set(x => x.Telephone, telephone),
                mongoUpdate.Set(x => x.HasIdentification, iButton?.TrimStart('0').Length > 0),
                mongoUpdate.Set(x => x.iButton, iButton?.TrimStart('0').ToUpper()),
                mongoUpdate.Set(x => x.iButtonHex, iButtonHex?.TrimStart('0').ToUpper()),
                mongoUpdate.Set(x => x.iButtonUpdateTime, driver.iButtonUpdateTime),
                mongoUpdate.Set(x => x.Enrolment, enrolment),
                mongoUpdate.Set(x => x.DocumentIdExpiration, documentIdExpiration),
                mongoUpdate.Set(x => x.DateFirstCNH, dateFirstCNH),
                mongoUpdate.Set(x => x.ToxicologicalExamExpiration, driverToxicologicalExamExpiration),
                mongoUpdate.Set(x => x.DefensiveDirectionCourseExpiration, defensiveDirectionExpiration),
                mongoUpdate.Set(x => x.Journey, journey),
                mongoUpdate.Set(x => x.IsInactive, isInactive),
                mongoUpdate.Set(x => x.IdentificationType, identificationType.ToInt()),
                mongoUpdate.Set(x => x.AlwaysExtraFifityPercent, alwaysExtraFifityPercent),
                mongoUpdate.Set(x => x.BankOfHourNew, bankOfHours),
                mongoUpdate.Set(x => x.PIS, pis),
                mongoUpdate.Set(x => x.DriverTimeZone, timezone),
                mongoUpdate.Set(x => x.DocumentIdType, documentIdType),
                mongoUpdate.Set(x => x.Role, role),
                mongoUpdate.Set(x => x.Password, driver.Password),
                mongoUpdate.Set(x => x.TelephoneHome, telephoneHome),
                mongoUpdate.Set(x => x.DriverDevices, driverDevices),
                mongoUpdate.Set(x => x.History, driver.History),
                mongoUpdate.Set(x => x.CostCenter, costCenter),
                mongoUpdate.Set(x => x.Attachments, attachments),
                mongoUpdate.Set(x => x.ManagementName, managementName),
                mongoUpdate.Set(x => x.ManagementId, !string.IsNullOrEmpty(managementId) ? ObjectId.Parse(managementId) : ObjectId.Empty),
                mongoUpdate.Set(x => x.ValueHourlyChargeCost, valueHourlyChargeCost),
                mongoUpdate.Set(x => x.ValueHourlySalaryCost, valueHourlySalaryCost),
                mongoUpdate.Set(x => x.ValueSimpleDailyCost, valueSimpleDailyCost),
                mongoUpdate.Set(x => x.ValueCompositeDailyCost, valueCompositeDailyCost)
            ];

            // Estas atualizações são condicionais
            if (enableCabApp.HasValue)
            {
                updates.Add(mongoUpdate.Set(x => x.EnableDriverApp, enableCabApp.Value));
            }

            // A null or false enableCabApp clears the token. True keeps an existing token and
            // calls Token.WithTimeStamp only when none is stored. EnableDriverApp changes only
            // when a value is passed, so null leaves it as stored while still clearing the token.
            if (!enableCabApp.HasValue || !enableCabApp.Value)
            {
                updates.Add(mongoUpdate.Set(x => x.RefreshToken, null));
            }
            else if (string.IsNullOrEmpty(driver.RefreshToken))
            {
                updates.Add(mongoUpdate.Set(x => x.RefreshToken, Token.WithTimeStamp()));
            }

            // A driver still at code 0 triggers renumbering of the user's active zero-code
            // drivers. Those codes are written through UpdateCode, and the combined update never
            // touches Code, so the two writes don't collide. An inactive driver isn't in the
            // scanned list and stays at 0.
            if (driver.Code == 0)
            {
                GetNextCodeAndUpdateInvalidCodes(driver.ID_User.ToString(), driver);
            }

            // All sets go out in one update. The record is then read back, so the cache and the
            // caller get the stored state, including any code written above, rather than the
            // edited copy.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Combine(updates));
            driver = Get(driverId);
            Task.Run(async () => await DriverCache.Update(driver)).Wait();
            return driver;
        }

        /// <summary>
        /// $pull removes every Attachments element equal to url, not only the first, and leaves the
        /// array unchanged when url is absent. The cache is then refreshed from a re-read.
        /// </summary>
        public void DeleteFile(string driverId, string url)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), 
                mongoUpdate.Pull(x => x.Attachments, url));
            
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// Appends the status unconditionally, whereas Update adds one only when the status
        /// changes. The whole StatusByDate array is written back, so the stored list becomes the
        /// list read here plus the new entry. The in-memory driver, not a re-read, is cached and
        /// returned.
        /// </summary>
        public Driver UpdateStatus(string updateId, string driverId, DriverStatusByDate driverStatusByDate)
        {
            Driver driver = Get(driverId);

            driver.StatusByDate ??= new List<DriverStatusByDate>();
            driver.UpdaterId = ObjectId.Parse(updateId);
            driver.StatusByDate.Add(driverStatusByDate);

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.UpdaterId, ObjectId.Parse(updateId)),
                    mongoUpdate.Set(x => x.StatusByDate, driver.StatusByDate)));

            Task.Run(async () => await DriverCache.Update(driver)).Wait();
            return driver;
        }

        /// <summary>
        /// Soft delete: only IsInactive is set. Lookups that filter on IsInactive false stop
        /// returning the driver, while the document and its cache entry remain.
        /// </summary>
        public void Inactive(string driverId)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.IsInactive, true));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// The generated password is handed back through the out parameter after it has been
        /// written and cached.
        /// </summary>
        public void UpdatePassword(string driverId, out string password)
        {
            password = Utils.GenerateRandomNumbers(5);
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.Password, password));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// Single-field setters like this one share a pattern: a $set by ID, then a cache refresh
        /// from a re-read, so the cache holds the full stored document and not only the changed
        /// field.
        /// </summary>
        public void UpdateFcmToken(string driverId, string token)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.FcmToken, token));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// The enum is stored as its integer through ToInt, the same form the identification
        /// filters compare against.
        /// </summary>
        public void UpdateIdentificationType(string driverId, EnumDriverIdentificationType identificationType)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.IdentificationType, identificationType.ToInt()));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// Minimal creation with no Code, Password or RefreshToken. ibutton is stored as passed,
        /// without trimming, with no hex form and without setting HasIdentification. The branch is
        /// ObjectId.Empty, and the cache is filled under the same non-empty ID condition as Add.
        /// </summary>
        public Driver FastAdd(string userId, string name, string enrolment = "",
                              string document = "", string documentId = "", string ibutton = "", string documentIdType = "")
        {
            Asserter.Check(name, 1, 100);

            Driver driver = new Driver
            {
                Name = name,
                CreationTime = DateTimeUtil.UtcNow,
                ID_User = ObjectId.Parse(userId),
                IsInactive = false,
                BankOfHourNew = new List<DriverBankOfHour>(),
                Journey = new List<DriverJourneyType>(),
                ID_Branch = ObjectId.Empty,
                StatusByDate = new List<DriverStatusByDate>(),
                Enrolment = enrolment,
                iButton = ibutton,
                Document = document,
                DocumentId = documentId,
                DocumentIdType = documentIdType
            };

            MongoInsert(driver);

            if (driver.ID != ObjectId.Empty)
            {
                Task.Run(async () => await DriverCache.Input(driver)).Wait();
            }

            return driver;
        }

        /// <summary>
        /// Creation for app-enabled drivers. A password is generated, but document is stored
        /// without the Text.OnlyNumbers step that Add applies, and no Code is assigned.
        /// </summary>
        public Driver FastAdd(string userId, string name, string document, string telephone, List<string> driverDevices, bool enableDriverApp)
        {
            Asserter.Check(name, 1, 100);

            Driver driver = new Driver
            {
                Name = name,
                CreationTime = DateTimeUtil.UtcNow,
                ID_User = ObjectId.Parse(userId),
                IsInactive = false,
                BankOfHourNew = new List<DriverBankOfHour>(),
                Journey = new List<DriverJourneyType>(),
                ID_Branch = ObjectId.Empty,
                StatusByDate = new List<DriverStatusByDate>(),
                Document = document,
                DriverDevices = driverDevices,
                Password = Utils.GenerateRandomNumbers(5),
                EnableDriverApp = enableDriverApp
            };

            MongoInsert(driver);

            if (driver.ID != ObjectId.Empty)
            {
                Task.Run(async () => await DriverCache.Input(driver)).Wait();
            }

            return driver;
        }

        /// <summary>
        /// One input fills two fields: Document gets Text.OnlyNumbers of it and Enrolment gets it
        /// unchanged. The driver can therefore be reached by GetByDocument with the digits or by
        /// GetByEnrolment with the original text.
        /// </summary>
        public Driver FastAddSolberia(string userId, string name, string document)
        {
            Asserter.Check(name, 1, 100);

            Driver driver = new Driver
            {
                Name = name,
                CreationTime = DateTimeUtil.UtcNow,
                ID_User = ObjectId.Parse(userId),
                IsInactive = false,
                BankOfHourNew = new List<DriverBankOfHour>(),
                Journey = new List<DriverJourneyType>(),
                ID_Branch = ObjectId.Empty,
                StatusByDate = new List<DriverStatusByDate>(),
                Document = Text.OnlyNumbers(document),
                Enrolment = document
            };

            MongoInsert(driver);

            if (driver.ID != ObjectId.Empty)
            {
                Task.Run(async () => await DriverCache.Input(driver)).Wait();
            }

            return driver;
        }

        /// <summary>
        /// Overwrites the last metric time with the given value without comparing it to the stored
        /// one, so an older time replaces a newer one.
        /// </summary>
        public void UpdateLastMetricTime(string driverId, DateTime dateTime)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.LastMetricTime, dateTime));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// Null is accepted and stored, which clears the last identification time.
        /// </summary>
        public void UpdateLastIdentificationTime(string driverId, DateTime? dateTime)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.LastIdentificationTime, dateTime));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// Unlike Add and Update, the new iButton is stored exactly as passed, with no trimming or
        /// upper-casing. The hex form comes from the raw value through ConvertIbuttonToHex, and the
        /// update timestamp is always moved.
        /// </summary>
        public void UpdateIbutton(string driverId, string newIbutton)
        {
            string iButtonHex = ConvertIbuttonToHex(newIbutton);

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.iButton, newIbutton),
                mongoUpdate.Set(x => x.iButtonHex, iButtonHex),
                mongoUpdate.Set(x => x.iButtonUpdateTime, DateTimeUtil.UtcNow)));

            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }
        
        /// <summary>
        /// Stores the flag exactly as given; nothing here derives it from the expiration dates.
        /// </summary>
        public void UpdateDocumentExpired(string driverId, bool documentExpired)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.DocumentExpired, documentExpired));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }        

        /// <summary>
        /// The Wiegand form has its own field; iButton, iButtonHex and HasIdentification are left
        /// untouched.
        /// </summary>
        public void UpdateWiegandIbutton(string driverId, string newIbutton)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.WiegandiButton, newIbutton));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// Replaces the whole Journey list in one $set; a null list clears it.
        /// </summary>
        public void UpdateDriverJourneyType(string driverId, List<DriverJourneyType> driverJourneysType)
        {
            Driver driver = Get(driverId);
            driver.Journey = driverJourneysType;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.Journey, driverJourneysType));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// Replaces the whole DriverDevices list, which GetByDevice matches against element by
        /// element.
        /// </summary>
        public void UpdateDriverDevices(string driverId, List<string> driverDevices)
        {
            Get(driverId);
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.DriverDevices, driverDevices));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// Sets Code directly, with no check against other drivers' codes.
        /// GetNextCodeAndUpdateInvalidCodes calls this once per code it assigns, and each call
        /// re-reads and re-caches that driver.
        /// </summary>
        public void UpdateCode(string driverId, int code)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)), mongoUpdate.Set(x => x.Code, code));
            Task.Run(async () => await DriverCache.Update(Get(driverId))).Wait();
        }

        /// <summary>
        /// Hard delete, unlike Inactive: the document is removed and the cache entry is dropped by
        /// its id string.
        /// </summary>
        public void Delete(string driverId)
        {
            MongoDelete(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)));
            Task.Run(async () => await DriverCache.Remove(driverId)).Wait();
        }

        /// <summary>
        /// ObjectId.Parse throws FormatException for a malformed id before any query runs.
        /// </summary>
        public Driver Get(string driverId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.ID, ObjectId.Parse(driverId)));
        }

        /// <summary>
        /// Lookup across all users. The document is reduced with Text.OnlyNumbers before
        /// comparison, the password must match, and inactive drivers are excluded.
        /// </summary>
        public Driver Get(string document, string password)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.Document, Text.OnlyNumbers(document)),
                mongoFilter.Eq(x => x.Password, password),
                mongoFilter.Eq(x => x.IsInactive, false)));
        }

        /// <summary>
        /// Same as the two-argument Get but limited to one user. new ObjectId(userId) throws on a
        /// malformed id, as Parse does.
        /// </summary>
        public Driver GetByDocumentAndPassword(string document, string password, string userId)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.ID_User, new ObjectId(userId)),
                mongoFilter.Eq(x => x.Document, Text.OnlyNumbers(document)),
                mongoFilter.Eq(x => x.Password, password),
                mongoFilter.Eq(x => x.IsInactive, false)));
        }

        /// <summary>
        /// Enrolment is compared as given, with no normalization, among the user's active drivers.
        /// </summary>
        public Driver GetByEnrolment(string enrolment, string userId)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.ID_User, new ObjectId(userId)),
                mongoFilter.Eq(x => x.Enrolment, enrolment),
                mongoFilter.Eq(x => x.IsInactive, false)));
        }

        /// <summary>
        /// The pt collation at Secondary strength makes string comparisons in this query ignore
        /// case but not accents, so "ab12" matches "AB12". It applies to the password comparison as
        /// well.
        /// </summary>
        public Driver GetByEnrolmentAndPassword(string enrolment, string password, string userId)
        {
            FindOptions findOptions = new FindOptions()
            {
                Collation = new Collation("pt", strength: CollationStrength.Secondary)
            };

            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.ID_User, new ObjectId(userId)),
                mongoFilter.Eq(x => x.Enrolment, enrolment),
                mongoFilter.Eq(x => x.Password, password),
                mongoFilter.Eq(x => x.IsInactive, false)), options: findOptions);
        }

        /// <summary>
        /// Equality on an array field matches any driver whose DriverDevices holds deviceId as one
        /// element. The field is named by string rather than by expression.
        /// </summary>
        public List<Driver> GetByDevice(string deviceId)
        {
            return MongoList(mongoFilter.Eq("DriverDevices", deviceId));
        }

        /// <summary>
        /// A malformed id anywhere in the list throws before the query. Ids with no document are
        /// simply absent, and the result isn't reordered to follow the input.
        /// </summary>
        public List<Driver> GetMultiple(List<string> driversId)
        {
            return MongoList(mongoFilter.In(x => x.ID, driversId.Select(ObjectId.Parse))).ToList();
        }

        /// <summary>
        /// Codes are numbered per user by GetNextCodeAndUpdateInvalidCodes, so the lookup pairs
        /// Code with ID_User and skips inactive drivers.
        /// </summary>
        public Driver GetByCode(string userId, int code)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.Code, code),
                mongoFilter.Eq(x => x.IsInactive, false)));
        }

        public Driver GetBySubUser(string subUserId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.SubUserId, ObjectId.Parse(subUserId)));
        }

        /// <summary>
        /// Exact match on the stored token, with no active filter. Update clears the token when the
        /// app is disabled, so those drivers stop matching.
        /// </summary>
        public Driver GetByRefreshToken(string refreshToken)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.RefreshToken, refreshToken));
        }

        /// <summary>
        /// The number is passed through Standardize.ToTelephone first, and an empty result returns
        /// null without a query. With userId null the search spans every user; inactive drivers are
        /// included and the first match wins.
        /// </summary>
        public Driver GetByTelephone(string telephone, string userId = null)
        {
            telephone = Standardize.ToTelephone(telephone);

            if (string.IsNullOrEmpty(telephone))
            {
                return null;
            }

            List<FilterDefinition<Driver>> filters = [
                mongoFilter.Eq(x => x.Telephone, telephone)
            ];

            if (userId != null)
            {
                filters.Add(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)));
            }

            return MongoFirstOrDefault(mongoFilter.And(filters));
        }

        /// <summary>
        /// The document is reduced with Text.OnlyNumbers, and null is returned when nothing
        /// remains. Otherwise the first match is returned, across all users when userId is null,
        /// inactive drivers included.
        /// </summary>
        public Driver GetByDocument(string document, string userId = null)
        {
            document = Text.OnlyNumbers(document);

            if (string.IsNullOrEmpty(document))
            {
                return null;
            }

            List<FilterDefinition<Driver>> filters = [
                mongoFilter.Eq(x => x.Document, document)
            ];

            if (userId != null)
            {
                filters.Add(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)));
            }

            return MongoFirstOrDefault(mongoFilter.And(filters));
        }

        /// <summary>
        /// The name is turned into a pattern by Text.MapCharsForRegex and matched
        /// case-insensitively. Only the first matching document is returned, and inactive drivers
        /// count.
        /// </summary>
        public Driver GetByName(string name, string userId = null)
        {
            string nameRegex = Text.MapCharsForRegex(name, false);

            List<FilterDefinition<Driver>> filters = new()
            {
                mongoFilter.Regex(x => x.Name, BsonRegularExpression.Create(new Regex(nameRegex, RegexOptions.IgnoreCase)))
            };

            if (userId != null)
            {
                filters.Add(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)));
            }

            return MongoFirstOrDefault(mongoFilter.And(filters));
        }

        /// <summary>
        /// Same pattern and scope as GetByName, but every match is returned, in database order.
        /// </summary>
        public List<Driver> GetAllByName(string name, string userId = null)
        {
            string nameRegex = Text.MapCharsForRegex(name, false);

            List<FilterDefinition<Driver>> filters = new()
            {
                mongoFilter.Regex(x => x.Name, BsonRegularExpression.Create(new Regex(nameRegex, RegexOptions.IgnoreCase)))
            };

            if (userId != null)
            {
                filters.Add(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)));
            }

            return MongoList(mongoFilter.And(filters));
        }

        public List<Driver> GetByUser(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId))).ToList();
        }

        /// <summary>
        /// Looks for a driver whose iButton or hex form matches buttonId, trying the normalized id
        /// and, for numeric ids, its hex renderings as alternatives.
        /// </summary>
        public Driver GetByIButton(string buttonId, ObjectId? userId)
        {
            // Só bloqueia o cadastro do cartão 0 por todos os condutores
            if (string.IsNullOrEmpty(buttonId) || buttonId == "0")
            {
                return null;
            }

            // The first alternative is the stored normalized form, so "000123" looks for "123".
            // All-zero strings other than "0", such as "00", pass the check above and look for an
            // empty iButton.
            List<FilterDefinition<Driver>> filter = [mongoFilter.Eq(x => x.iButton, buttonId.TrimStart('0').ToUpper())];

            if (Validate.IsNumeric(buttonId))
            {
                // Adiciona o nro decimal como String, e também hexadecimal com letras maiúsculas
                long.TryParse(buttonId, out long ibuttonNum);

                // A failed parse, such as a number too large for long, leaves 0 and skips the
                // extra alternatives. For "123": 123 formats as 0000007B, so the filters also look
                // for iButton "7B" and for an iButtonHex containing 0000007B, which the 000000007B
                // form written by Add does.
                if (ibuttonNum != 0)
                {
                    string ibuttonNumHex = $"{ibuttonNum:X8}";
                    filter.Add(mongoFilter.Eq(x => x.iButton, ibuttonNumHex.TrimStart('0').ToUpper()));
                    filter.Add(mongoFilter.Regex("iButtonHex", new BsonRegularExpression(new Regex($"{ibuttonNumHex}", RegexOptions.None))));
                }
            }

            // The alternatives are OR-ed. With a user id they are also limited to that user;
            // otherwise the first match across all users is returned.
            if (userId != null)
            {
                return MongoFirstOrDefault(mongoFilter.And(
                    mongoFilter.Or(filter),
                    mongoFilter.Eq(x => x.ID_User, userId)));
            }

            return MongoFirstOrDefault(mongoFilter.Or(filter));
        }

        /// <summary>
        /// onlyActive true keeps drivers with IsInactive false, false keeps only inactive ones, and
        /// null applies no status filter. Logins and History are excluded, so the returned objects
        /// lack them; sorting by Name happens in memory after the read.
        /// </summary>
        public List<Driver> GetAll(string userId, bool? onlyActive = null)
        {
            List<FilterDefinition<Driver>> filters = new()
            {
                mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId))
            };

            if (onlyActive.HasValue)
            {
                filters.Add(mongoFilter.Eq(x => x.IsInactive, !onlyActive.Value));
            }

            return MongoList(mongoFilter.And(filters), projection: mongoProjection.Combine(
                [
                    mongoProjection.Exclude(x => x.Logins),
                    mongoProjection.Exclude(x => x.History)
                ]))
                .OrderBy(x => x.Name)
                .ToList();
        }

        /// <summary>
        /// The whole collection with every field, without projection or sorting.
        /// </summary>
        public List<Driver> GetAll()
        {
            return MongoList(mongoFilter.Empty).ToList();
        }

        /// <summary>
        /// The API Code field carries the iButton, not the numeric Code.
        /// </summary>
        public List<DriverApi> GetAllApi(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)))
                .Select(x => new DriverApi
                {
                    Id = x.ID.ToString(),
                    Code = x.iButton,
                    Name = x.Name,
                    Document = x.Document
                })
                .ToList();
        }

        /// <summary>
        /// The projection drops fields the mapping doesn't use. Only id, name, phones, user id and
        /// cost center reach each DriverData, sorted by name in memory.
        /// </summary>
        public List<DriverData> GetAllData(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)), projection: mongoProjection.Combine(
                [
                    mongoProjection.Exclude(x => x.ID_Branch),
                    mongoProjection.Exclude(x => x.Document),
                    mongoProjection.Exclude(x => x.Enrolment),
                    mongoProjection.Exclude(x => x.DateOfBirth),
                    mongoProjection.Exclude(x => x.Email),
                    mongoProjection.Exclude(x => x.Description),
                    mongoProjection.Exclude(x => x.DocumentId),
                    mongoProjection.Exclude(x => x.DocumentIdExpiration),
                    mongoProjection.Exclude(x => x.DateFirstCNH),
                    mongoProjection.Exclude(x => x.HasIdentification),
                    mongoProjection.Exclude(x => x.iButton),
                    mongoProjection.Exclude(x => x.Logins),
                    mongoProjection.Exclude(x => x.Journey),
                    mongoProjection.Exclude(x => x.CreationTime)
                ]))
                .Select(x => new DriverData
                {
                    Id = x.ID.ToString(),
                    Name = x.Name,
                    Telephone = x.Telephone,
                    TelephoneHome = x.TelephoneHome,
                    UserId = x.ID_User.ToString(),
                    CostCenter = x.CostCenter
                })
                .OrderBy(x => x.Name)
                .ToList();
        }

        /// <summary>
        /// Active drivers flagged with HasIdentification, across all users.
        /// </summary>
        public List<Driver> GetAllWithIdentification()
        {
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.HasIdentification, true), 
                mongoFilter.Eq(x => x.IsInactive, false)))
                .ToList();
        }

        /// <summary>
        /// Lists a user's drivers as DriverData with their active flag and last metric time, sorted
        /// by name.
        /// </summary>
        public List<DriverData> GetAllWithIdentification(string userId, EnumDriverIdentificationType? identificationType, bool onlyActive)
        {
            List<FilterDefinition<Driver>> filters = new()
            {
                mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId))
            };

            if (onlyActive)
            {
                filters.Add(mongoFilter.Eq(x => x.IsInactive, false));
            }

            // Only the presence of a type is tested. Any value other than null or NONE keeps
            // drivers whose IdentificationType exists and differs from NONE's integer, whatever
            // the specific type passed. Null and NONE add no filter, and both grouping methods
            // below pass one of these.
            if (identificationType != null && identificationType != EnumDriverIdentificationType.NONE)
            {
                filters.Add(mongoFilter.And(
                    mongoFilter.Exists(x => x.IdentificationType, true),
                    mongoFilter.Ne(x => x.IdentificationType, EnumExtention.ToInt(EnumDriverIdentificationType.NONE))));
            }

            return MongoList(mongoFilter.And(filters), projection: mongoProjection.Combine(
                [
                    mongoProjection.Exclude(x => x.ID_Branch),
                    mongoProjection.Exclude(x => x.Document),
                    mongoProjection.Exclude(x => x.Enrolment),
                    mongoProjection.Exclude(x => x.DateOfBirth),
                    mongoProjection.Exclude(x => x.Email),
                    mongoProjection.Exclude(x => x.Description),
                    mongoProjection.Exclude(x => x.DocumentId),
                    mongoProjection.Exclude(x => x.DocumentIdExpiration),
                    mongoProjection.Exclude(x => x.DateFirstCNH),
                    mongoProjection.Exclude(x => x.HasIdentification),
                    mongoProjection.Exclude(x => x.iButton),
                    mongoProjection.Exclude(x => x.Logins),
                    mongoProjection.Exclude(x => x.Journey),
                    mongoProjection.Exclude(x => x.CreationTime)
                ]))
                .Select(x => new DriverData
                {
                    Id = x.ID.ToString(),
                    Name = x.Name,
                    Active = !x.IsInactive,
                    LastMetric = x.LastMetricTime,
                    CostCenter = x.CostCenter
                })
                .OrderBy(x => x.Name)
                .ToList();
        }

        /// <summary>
        /// Builds the user's DriverGroup list filled with DriverData. Passing null to
        /// GetAllWithIdentification means no identification filter applies.
        /// </summary>
        public List<DriverGroup> GetAllWithRfidIdentification(string userId, bool onlyActive)
        {
            List<DriverData> drivers = GetAllWithIdentification(userId, null, onlyActive);
            List<DriverGroup> driverGroups = new DriverGroupProxy().GetAll(userId);

            foreach (DriverGroup driverGroup in driverGroups)
            {
                driverGroup.DriversList = [];
                // Each driver found is moved out of drivers, so a driver listed by several groups
                // lands only in the first of them. Group ids with no matching driver are skipped,
                // and whatever remains in drivers is unassigned.
                foreach (string driverId in driverGroup.Drivers)
                {
                    DriverData driver = drivers.FirstOrDefault(x => x.Id == driverId);

                    if (driver != null)
                    {
                        driverGroup.DriversList.Add(driver);
                        drivers.Remove(driver);
                    }
                }

                driverGroup.DriversList = driverGroup.DriversList
                    .OrderBy(x => x.Name)
                    .ToList();
            }

            // Leftovers form one extra group. It is named Live.Index.Other when at least one
            // existing group received a driver, and is unnamed otherwise, including when the user
            // has no groups. For example, two groups whose ids match nothing give an unnamed third
            // group holding every driver.
            if (drivers.Count > 0)
            {
                if (driverGroups.Count > 0)
                {
                    if (driverGroups.Any(x => x.DriversList.Count > 0))
                    {
                        driverGroups.Add(new DriverGroup
                        {
                            DriversList = drivers
                                .OrderBy(x => x.Name)
                                .ToList(),
                            Name = Live.Index.Other
                        });
                    }
                    else
                    {
                        driverGroups.Add(new DriverGroup
                        {
                            DriversList = drivers
                                .OrderBy(x => x.Name)
                                .ToList(),
                            Name = string.Empty
                        });
                    }
                }
                else
                {
                    driverGroups.Add(new DriverGroup
                    {
                        DriversList = drivers
                            .OrderBy(x => x.Name)
                            .ToList(),
                        Name = string.Empty
                    });
                }
            }

            return driverGroups;
        }

        /// <summary>
        /// Same merge as GetAllWithRfidIdentification. NONE is passed, which also applies no
        /// identification filter, and every list puts active drivers first, then sorts by name.
        /// </summary>
        public List<DriverGroup> GetAllWithIdentificationInGroup(string userId, bool onlyActive)
        {
            List<DriverData> drivers = GetAllWithIdentification(userId, EnumDriverIdentificationType.NONE, onlyActive);
            List<DriverGroup> driverGroups = new DriverGroupProxy().GetAll(userId);

            foreach (DriverGroup driverGroup in driverGroups)
            {
                driverGroup.DriversList = [];
                foreach (string driverId in driverGroup.Drivers)
                {
                    DriverData driver = drivers.FirstOrDefault(x => x.Id == driverId);

                    if (driver != null)
                    {
                        driverGroup.DriversList.Add(driver);
                        drivers.Remove(driver);
                    }
                }

                driverGroup.DriversList = driverGroup.DriversList
                    .OrderByDescending(x => x.Active)
                    .ThenBy(x => x.Name)
                    .ToList();
            }

            if (drivers.Count > 0)
            {
                if (driverGroups.Count > 0)
                {
                    if (driverGroups.Any(x => x.DriversList.Count > 0))
                    {
                        driverGroups.Add(new DriverGroup
                        {
                            DriversList = drivers
                                .OrderByDescending(x => x.Active)
                                .ThenBy(x => x.Name)
                                .ToList(),
                            Name = Live.Index.Other
                        });
                    }
                    else
                    {
                        driverGroups.Add(new DriverGroup
                        {
                            DriversList = drivers
                                .OrderByDescending(x => x.Active)
                                .ThenBy(x => x.Name)
                                .ToList(),
                            Name = string.Empty
                        });
                    }
                }
                else
                {
                    driverGroups.Add(new DriverGroup
                    {
                        DriversList = drivers
                            .OrderByDescending(x => x.Active)
                            .ThenBy(x => x.Name)
                            .ToList(),
                        Name = string.Empty
                    });
                }
            }

            return driverGroups;
        }

        /// <summary>
        /// Counts drivers other than driverId, across every user, that hold the same normalized
        /// iButton.
        /// </summary>
        public bool IsiButtonRegistered(string driverId, string ibutton)
        {
            return MongoCount(mongoFilter.And(mongoFilter.Ne(x => x.ID, ObjectId.Parse(driverId)), mongoFilter.Eq(x => x.iButton, ibutton.TrimStart('0').ToUpper()))) > 0;
        }

        /// <summary>
        /// Lists the other drivers across all users that hold the normalized iButton. An empty
        /// driverId falls back to ObjectId.Empty for the exclusion.
        /// </summary>
        public List<Driver> GetDriverWithRefId(string driverId, string ibutton)
        {
            return MongoList(mongoFilter.And(mongoFilter.Ne(x => x.ID, driverId != "" ? ObjectId.Parse(driverId) : ObjectId.Empty),
                mongoFilter.Eq(x => x.iButton, ibutton.TrimStart('0').ToUpper()))).ToList();
        }

        public bool IsSubUserDriver(string subUserId)
        {
            return MongoCount(mongoFilter.Eq(x => x.SubUserId, ObjectId.Parse(subUserId))) > 0;
        }

        /// <summary>
        /// The driver's own record is ignored, so this tells whether the sub-user is already linked
        /// to a different driver.
        /// </summary>
        public bool IsSubUserDriver(string subUserId, string driverId)
        {
            return MongoCount(mongoFilter.And(mongoFilter.Ne(x => x.ID, ObjectId.Parse(driverId)), mongoFilter.Eq(x => x.SubUserId, ObjectId.Parse(subUserId)))) > 0;
        }

        /// <summary>
        /// Returns null for null input. If "255" passes Validate.IsNumeric, it parses to 255 and
        /// becomes 00000000FF, ten digits. A numeric zero or an unparsable number also gives null,
        /// and input that isn't numeric is returned unchanged.
        /// </summary>
        public string ConvertIbuttonToHex(string iButton)
        {
            string iButtonHex = null;
            if (iButton != null)
            {
                if (Validate.IsNumeric(iButton))
                {
                    // Converte para hexadecimal
                    long.TryParse(iButton, out long iButtonDecimal);
                    if (iButtonDecimal != 0)
                    {
                        iButtonHex = $"{iButtonDecimal:X10}";
                    }
                }
                else
                {
                    iButtonHex = iButton;
                }
            }

            return iButtonHex;
        }

        /// <summary>
        /// $unset removes both fields from each listed driver. The cache entries are evicted with
        /// RemoveMultipleDrivers rather than refreshed.
        /// </summary>
        public void UnsetManagement(List<string> driversId)
        {
            MongoUpdate(mongoFilter.In(x => x.ID, driversId.Select(ObjectId.Parse)), 
                mongoUpdate.Combine(mongoUpdate.Unset(x => x.ManagementId), 
                    mongoUpdate.Unset(x => x.ManagementName)));
            
            Task.Run(async () => await DriverCache.RemoveMultipleDrivers(driversId)).Wait();
        }

        /// <summary>
        /// An empty managementId stores ObjectId.Empty instead of removing the field as
        /// UnsetManagement does. The cache entries are evicted afterwards.
        /// </summary>
        public void UpdateManagement(List<string> driversId, string managementId, string managementName)
        {
            MongoUpdate(mongoFilter.In(x => x.ID, driversId.Select(ObjectId.Parse)), 
                mongoUpdate.Combine(mongoUpdate.Set(x => x.ManagementId, !string.IsNullOrEmpty(managementId) ? ObjectId.Parse(managementId) : ObjectId.Empty), 
                mongoUpdate.Set(x => x.ManagementName, managementName)));
            
            Task.Run(async () => await DriverCache.RemoveMultipleDrivers(driversId)).Wait();
        }

        /// <summary>
        /// Groups the master's drivers using the master's DriverGroup definitions, limited to what
        /// the acting user may see.
        /// </summary>
        public List<DriverGroup> GetAllWithGroups(string masterId, string actionId)
        {
            List<Driver> drivers = MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(masterId)));

            // When another user acts, that user's DriversId restricts the list. An empty or
            // missing list leaves every driver of the master visible.
            if (actionId != masterId)
            {
                _torveRen.Common.Domain.User actionUser = new User.UserProxy().Get(actionId);
                actionUser.DriversId ??= [];

                if (actionUser.DriversId.Count > 0)
                {
                    drivers = drivers.Where(x => actionUser.DriversId.Contains(x.ID.ToString())).ToList();
                }
            }

            List<DriverGroup> driverGroups = new DriverGroupProxy().GetAll(masterId);

            foreach (DriverGroup driverGroup in driverGroups)
            {
                driverGroup.DriversList = [];
                // As in the other grouping methods, a matched driver is removed from drivers, so
                // it appears in at most one group and isn't counted again among the leftovers.
                foreach (string driverId in driverGroup.Drivers)
                {
                    Driver driver = drivers.FirstOrDefault(x => x.ID.ToString() == driverId);

                    if (driver != null)
                    {
                        DriverData temp = new()
                        {
                            Id = driverId,
                            UserId = masterId,
                            Name = driver.Name,
                            CostCenter = driver.CostCenter,
                            Telephone = driver.Telephone,
                            TelephoneHome = driver.TelephoneHome,
                            Active = !driver.IsInactive,
                            HasIdentification = driver.HasIdentification,
                            LastMetric = driver.LastMetricTime
                        };

                        driverGroup.DriversList.Add(temp);
                        drivers.Remove(driver);
                    }
                }

                driverGroup.DriversList = driverGroup.DriversList
                    .OrderBy(x => x.Name)
                    .ToList();
            }

            // Leftovers go into a group named "Outros" whenever groups exist, even if none
            // received a driver, and into an unnamed group otherwise. Unlike the other grouping
            // methods, this list isn't sorted.
            if (drivers.Count > 0)
            {
                if (driverGroups.Count > 0)
                {
                    driverGroups.Add(new DriverGroup
                    {
                        DriversList = drivers.ConvertAll(x => new DriverData
                        {
                            Id = x.ID.ToString(),
                            UserId = masterId,
                            Name = x.Name,
                            CostCenter = x.CostCenter,
                            Telephone = x.Telephone,
                            TelephoneHome = x.TelephoneHome,
                            Active = !x.IsInactive,
                            HasIdentification = x.HasIdentification,
                            LastMetric = x.LastMetricTime
                        }),
                        Name = "Outros"
                    });
                }
                else
                {
                    driverGroups.Add(new DriverGroup
                    {
                        DriversList = drivers.ConvertAll(x => new DriverData
                        {
                            Id = x.ID.ToString(),
                            UserId = masterId,
                            Name = x.Name,
                            CostCenter = x.CostCenter,
                            Telephone = x.Telephone,
                            TelephoneHome = x.TelephoneHome,
                            Active = !x.IsInactive,
                            HasIdentification = x.HasIdentification,
                            LastMetric = x.LastMetricTime
                        }),
                        Name = string.Empty
                    });
                }
            }

            return driverGroups.ToList();
        }

        /// <summary>
        /// Returns the next free code for the user and first numbers the active drivers still at 0.
        /// For example, active codes 3, 0, 5, 0 give max 5; the zeros become 6 and 7 and 8 is
        /// returned. With no active drivers, 1 is returned.
        /// </summary>
        public int GetNextCodeAndUpdateInvalidCodes(string userId, Driver driver = null)
        {
            // Only active drivers are read, so inactive drivers' codes neither raise the maximum
            // nor get renumbered.
            List<Driver> drivers = GetAll(userId, true);
            int nextCode = drivers.Count > 0 ? drivers.Max(d => d.Code) : 0;

            // Each zero-code driver gets the next number, persisted and cached through UpdateCode
            // before the next one is handled.
            foreach (Driver d in drivers.Where(d => d.Code == 0).ToArray())
            {
                d.Code = ++nextCode;
                UpdateCode(d.ID.ToString(), d.Code);

                // A driver passed by the caller is kept in step, so its in-memory Code matches the
                // value just written.
                if (driver?.ID == d.ID)
                {
                    driver.Code = d.Code;
                }
            }

            // One past the last code used, whether that was the stored maximum or a code assigned
            // in the loop.
            return nextCode + 1;
        }
    }
}
