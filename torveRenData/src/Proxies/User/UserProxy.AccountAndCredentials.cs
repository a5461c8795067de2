/*
 * Persists changes to single user documents in MongoDB and keeps the user cache in step with them.
 * Most methods filter on the ObjectId parsed from userId, apply one or more Set operations through
 * MongoUpdate, then re-read the user with Get and block on UserCache.Update so the cache holds the
 * stored state. Methods that edit lists (journey settings, credentials) instead load the user,
 * change the list in memory, write the whole list back and pass that same in-memory object to the
 * cache. Contract files go into the GridFS bucket and are read back by id through GetGridFs, while
 * logos are stored as bytes on the user document itself. Two search methods match a regex built
 * from the query against several text fields, scoped to users or to sub-users.
 */
using System.Data;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using _torveRen.Common.Utilities;
using _torveRen.Common.Domain;
using MongoDB.Bson;
using System.Text.RegularExpressions;
using _torveRen.Common.Text;
using MongoDB.Driver.GridFS;
using System.IO;
using System;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Caching;

namespace _torveRen.Data.Proxies.User;

public partial class UserProxy : MongoBaseNew<_torveRen.Common.Domain.User>, IUser
{

    /// <summary>
    /// The new count is the value read by Get plus one, written with Set rather than an increment
    /// operator; for example, a stored count of 2 is written as 3.
    /// </summary>
    public void UpdateInfosRegistrationEmail(string userId)
    {
        var user = Get(userId);
        var now = DateTimeUtil.UtcNow;

        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.NumberSentRegistrationEmails, user.NumberSentRegistrationEmails + 1),
                this.mongoUpdate.Set(x => x.RegistrationEmailDateTime, now)
            )
        );

        // Runs the async cache update synchronously; Get is called after the write, so the cache
        // receives the stored document, and a failure surfaces from Wait as an AggregateException.
        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// ActivationTime is reset to now only when the new status is ACTIVE, and BlockingTime only
    /// when it is BLOCKED; otherwise the previous values are written back. The updater fields and
    /// BlockingObservation are overwritten on every call, so omitting them stores null.
    /// </summary>
    public void UpdateStatus(string userId,
                                EnumUserStatus userStatus,
                                string updateUserId = null,
                                string updateUserName = null,
                                string blockingObservation = null)
    {
        // The user is loaded first only so the existing ActivationTime and BlockingTime can be
        // kept; for example, blocking an active user stamps BlockingTime and keeps the old
        // ActivationTime.
        var user = Get(userId);

        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Status, userStatus.ToInt()),
                this.mongoUpdate.Set(x => x.ActivationTime, userStatus == EnumUserStatus.ACTIVE ? DateTimeUtil.UtcNow : user.ActivationTime),
                this.mongoUpdate.Set(x => x.BlockingTime, userStatus == EnumUserStatus.BLOCKED ? DateTimeUtil.UtcNow : user.BlockingTime),
                this.mongoUpdate.Set(x => x.UpdateUserId, updateUserId),
                this.mongoUpdate.Set(x => x.UpdateUserName, updateUserName),
                this.mongoUpdate.Set(x => x.BlockingObservation, blockingObservation)
            )
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// Stores the address exactly as given; this method checks neither its format nor whether
    /// another user already has it.
    /// </summary>
    public void UpdateEmail(string userId,
                            string newEmail)
    {
        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Set(x => x.Email, newEmail)
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// Records the campaign status as its integer value together with the current UTC time.
    /// </summary>
    public void UpdateCampaign(string userId,
                                EnumCampaignStatus status)
    {
        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.LastCampaignStatus, status.ToInt()),
                this.mongoUpdate.Set(x => x.LastCampaignDate, DateTimeUtil.UtcNow)
            )
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// Replaces the entire Integrations array with the given list rather than merging entries.
    /// </summary>
    public void UpdateIntegrations(string userId, List<PartnerIntegration> integrations)
    {
        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Set(x => x.Integrations, integrations)
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// ObjectId.Parse on companyId throws for a malformed id while the update is being built, so
    /// nothing is written.
    /// </summary>
    public void UpdateCompany(string userId, string companyId)
    {
        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Set(x => x.CompanyId, ObjectId.Parse(companyId))
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// Only the force-logout flag is changed; all other fields are left untouched.
    /// </summary>
    public void Update(string userId, bool doForceLogout)
    {
        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Set(x => x.DoForceLogout, doForceLogout)
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// Clears the RefreshLogin flag so the user is no longer marked as needing a refreshed login.
    /// </summary>
    public void LoginRefreshed(string userId)
    {
        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Set(x => x.RefreshLogin, false)
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// Upserts one journey setting, matched by code. An entry with the same code is removed and the
    /// new one is appended, so [A, B, C] updated with code B becomes [A, C, B']. An empty or null
    /// code gets a freshly generated ObjectId string and is added as a new entry.
    /// </summary>
    public void UpdateJourney(string userId,
                            string code,
                            DateTime startFrom,
                            bool isMondayToFriday,
                            double maxExtraHours,
                            double minRestHours,
                            double maxDirectionHours,
                            double minDirectionHoursRest,
                            double minBetweenJourneyRestHours,
                            double minBetweenJourneyRestHoursDirect,
                            double maxHoursBetweenJourneyToConsiderSameJourney,
                            double restAfterConfigured,
                            bool considerWaitHoursOnSundayAndHoliday,
                            int minDistanceToConsiderStartDirection,
                            bool considerNormalHourWhenOnDirectionOnly,
                            string defaultFaultMessage,
                            int overtimeTolerance,
                            bool? ignoreComplementaryBreak,
                            EnumJourneyExtraHundredPreference typesToConsiderHundredPercent,
                            AutomaticMeal automaticMealSetting,
                            bool ignoreWaitTime
                            )
    {
        // The whole list is rebuilt from this read and written back at once, not patched element
        // by element.
        var user = Get(userId);

        if (user.DriverJourney == null)
        {
            // A missing list is created so the Add below has something to append to.
            user.DriverJourney = new List<DriverJourneySetting>();
        }
        else
        {
            // Removes only the entry being replaced; the new entry is then appended at the end of
            // the list.
            user.DriverJourney.RemoveAll(x => x.Code == code);
        }

        user.DriverJourney.Add(new DriverJourneySetting
        {
            Code = string.IsNullOrEmpty(code) ? ObjectId.GenerateNewId().ToString() : code,
            MaxExtraHours = maxExtraHours,
            MinBetweenJourneyRestHours = minBetweenJourneyRestHours,
            StartFrom = startFrom,
            IsMondayToFriday = isMondayToFriday,
            MaxDirectionHours = maxDirectionHours,
            MinBetweenJourneyRestHoursDirect = minBetweenJourneyRestHoursDirect,
            MinDirectionHoursRest = minDirectionHoursRest,
            MinRestHours = minRestHours,
            MaxHoursBetweenJourneyToConciderSameJourney = maxHoursBetweenJourneyToConsiderSameJourney,
            RestAfterConfigured = restAfterConfigured,
            ConsiderWaitHoursOnSundayAndHoliday = considerWaitHoursOnSundayAndHoliday,
            MinDistanceToConciderStartDirection = minDistanceToConsiderStartDirection,
            ConsiderNormalHourWhenOnDirectionOnly = considerNormalHourWhenOnDirectionOnly,
            DefaultFaultMessage = defaultFaultMessage,
            OvertimeTolerance = overtimeTolerance,
            IgnoreComplementaryBreak = ignoreComplementaryBreak,
            ExtraHundredPreference = typesToConsiderHundredPercent,
            AutomaticMealSetting = automaticMealSetting,
            IgnoreWaitTime = ignoreWaitTime
        });

        // Writes the complete DriverJourney array, which replaces whatever array the document
        // held.
        base.MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.DriverJourney, user.DriverJourney)
        );

        // The cache gets the in-memory user, which already holds the new list, instead of a second
        // read.
        Task.Run(async () => await UserCache.Update(user)).Wait();
    }

    /// <summary>
    /// Moves the entry coded "default" to the end of the journey list, so [default, X] becomes [X,
    /// default]. If several entries share that code, only the first survives. If there is none, the
    /// list is written back unchanged, and a null list is stored as empty.
    /// </summary>
    public void UpdateJourney(string userId)
    {
        var user = Get(userId);

        if (user.DriverJourney == null)
        {
            user.DriverJourney = new List<DriverJourneySetting>();
        }
        else
        {
            // The entry is captured before RemoveAll so that exactly one copy can be re-added.
            var setting = user.DriverJourney.FirstOrDefault(x => x.Code == "default");
            user.DriverJourney.RemoveAll(x => x.Code == "default");

            if (setting != null)
            {
                user.DriverJourney.Add(setting);
            }
        }

        base.MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.DriverJourney, user.DriverJourney)
        );

        Task.Run(async () => await UserCache.Update(user)).Wait();
    }

    /// <summary>
    /// Marked Obsolete, so callers get a compiler warning, but it still writes ApiToken.
    /// </summary>
    [Obsolete]
    public void UpdateApiToken(string userId, string token)
    {
        base.MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.ApiToken, token)
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// Stores the refresh token as given; GetByRefreshToken later finds the user by an exact match
    /// on this value.
    /// </summary>
    public void UpdateRefreshToken(string userId, string token)
    {
        base.MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.RefreshToken, token)
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// Looks up the first user whose stored RefreshToken equals the given token.
    /// </summary>
    public _torveRen.Common.Domain.User GetByRefreshToken(string token)
        => base.MongoFirstOrDefault(
            mongoFilter.Eq(x => x.RefreshToken, token)
        );

    /// <summary>
    /// Replaces the whole FcmTokens list; the single FcmToken field is set separately by
    /// UpdateFcmToken.
    /// </summary>
    public void UpdateFcmTokens(string userId,
                                List<string> tokens)
    {
        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Set(x => x.FcmTokens, tokens)
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    public void UpdateFcmToken(string userId, string token)
    {
        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.FcmToken, token)
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// The pin is stored exactly as passed in.
    /// </summary>
    public void UpdatePin(string userId, string pin)
    {
        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.Pin, pin)
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// With a token, edits the credential holding that token; without one, adds a new credential
    /// with a generated token. On an edit, devices are assigned as given, null included, while a
    /// new credential defaults them to an empty list.
    /// </summary>
    public void UpdateCredential(string userId,
                                string name,
                                string token,
                                List<string> devices)
    {
        var user = Get(userId);

        if (user.Credentials == null)
        {
            // A missing credential list starts empty so both branches can work on it.
            user.Credentials = [];
        }

        if (!string.IsNullOrEmpty(token))
        {
            // First throws InvalidOperationException when no credential has this token, so an
            // unknown token aborts the call before anything is written.
            var credential = user.Credentials.First(x => x.Token == token);
            credential.Name = name;
            credential.Devices = devices;
        }
        else
        {
            // The token is the string form of a new ObjectId, which keeps it distinct from
            // existing tokens.
            user.Credentials.Add(new CredentialSetting
            {
                Name = name,
                Token = ObjectId.GenerateNewId().ToString(),
                Devices = devices ?? []
            });
        }

        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.Credentials, user.Credentials)
        );

        Task.Run(async () => await UserCache.Update(user)).Wait();
    }

    /// <summary>
    /// Removes every credential with the given token. If none matches, the list is still written
    /// back unchanged, and a null list is stored as empty.
    /// </summary>
    public void RemoveCredential(string userId,
                                string token)
    {
        var user = Get(userId);

        if (user.Credentials == null)
        {
            user.Credentials = new List<CredentialSetting>();
        }

        user.Credentials.RemoveAll(x => x.Token == token);

        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.Credentials, user.Credentials)
        );

        Task.Run(async () => await UserCache.Update(user)).Wait();
    }

    /// <summary>
    /// Uploads a contract file into GridFS and records its id and name on the user's installer
    /// service settings. It throws before uploading unless InstallerSetting.Service already exists.
    /// </summary>
    public InstallerService UploadServiceContractFile(string userId,
                                                Stream stream,
                                                string fileName)
    {
        var user = Get(userId);

        if (user.InstallerSetting?.Service == null)
            throw new Exception("Before upload file you should update the data.");

        // Rewinds the stream so content already read by the caller is uploaded in full; setting
        // Position needs a seekable stream.
        stream.Position = 0;

        var objectId = base.mongoBucket.UploadFromStream(fileName, stream);

        user.InstallerSetting.Service.FileId = objectId;
        user.InstallerSetting.Service.FileName = fileName;

        // Dotted paths set only FileId and FileName inside the nested service object, leaving its
        // other fields as stored.
        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.InstallerSetting.Service.FileId, objectId),
                this.mongoUpdate.Set(x => x.InstallerSetting.Service.FileName, fileName)
            )
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();

        // Returns the in-memory service object, already carrying the new FileId and FileName.
        return user.InstallerSetting.Service;
    }

    /// <summary>
    /// The logo bytes are stored directly on the user document, unlike contract files, which go to
    /// GridFS. The stream is rewound first so that all of its content is taken.
    /// </summary>
    public void UploadLogo(string userId,
                            Stream stream,
                            string fileName)
    {
        stream.Position = 0;

        base.MongoUpdate(
            this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.LogoImage, stream.ToArray()),
                this.mongoUpdate.Set(x => x.LogoName, fileName)
            )
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    /// <summary>
    /// Downloads the whole GridFS file into memory; a malformed id makes ObjectId.Parse throw
    /// before any download.
    /// </summary>
    public byte[] GetGridFs(string fileId)
    {
        var objId = ObjectId.Parse(fileId);
        return base.mongoBucket.DownloadAsBytes(objId);
    }

    /// <summary>
    /// The query is passed through Text.MapCharsForRegex and then used as an unanchored,
    /// case-insensitive pattern, so it matches anywhere inside a field. For example, "ana" matches
    /// a Name containing "Banana". The user scope from GetUserFilter is ANDed with an OR over seven
    /// fields, and only the Name regex also uses CultureInvariant.
    /// </summary>
    public List<_torveRen.Common.Domain.User> Search(string query)
    {
        query = Text.MapCharsForRegex(query);

        var filter = mongoFilter.And(
            GetUserFilter(),
            mongoFilter.Or(
                mongoFilter.Regex(x => x.Name, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))),
                mongoFilter.Regex(x => x.Document, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase))),
                mongoFilter.Regex(x => x.Document2, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase))),
                mongoFilter.Regex(x => x.TradeName, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase))),
                mongoFilter.Regex(x => x.ContactName, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase))),
                mongoFilter.Regex(x => x.Email, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase))),
                mongoFilter.Regex(x => x.FantasyName, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase))))
        );

        // ToList materializes the matches into a list.
        return MongoList(filter, null, null).ToList();
    }

    /// <summary>
    /// Same matching as Search, but scoped by GetSubUserFilter and over six fields, without
    /// FantasyName.
    /// </summary>
    public List<_torveRen.Common.Domain.User> SearchSubUsers(string query)
    {
        query = Text.MapCharsForRegex(query);

        return MongoList(
            mongoFilter.And(
                GetSubUserFilter(),
                mongoFilter.Or(
                    mongoFilter.Regex(x => x.Name, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))),
                    mongoFilter.Regex(x => x.Document, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase))),
                    mongoFilter.Regex(x => x.Document2, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase))),
                    mongoFilter.Regex(x => x.TradeName, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase))),
                    mongoFilter.Regex(x => x.ContactName, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase))),
                    mongoFilter.Regex(x => x.Email, new BsonRegularExpression(new Regex(query, RegexOptions.IgnoreCase)))
                )
            )
        );
    }

}
