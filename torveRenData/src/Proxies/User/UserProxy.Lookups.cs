/*
 * Reads user documents from a MongoDB collection through the inherited mongoFilter,
 * mongoProjection and mongoUpdate builders and the MongoFirstOrDefault, MongoList, MongoCount and
 * mongoCollection helpers. Most methods build one filter and return the first match, a list, or a
 * bool from a count. Get(string), GetForCache and NewGetAllForCacheByIds also repair users whose
 * DriverJourney is null or empty by adding Base.GetDefaultJourney() and writing that list back, so
 * these reads can also write. GetAllById adds the default only in memory. Some email lookups match
 * case-insensitively through an escaped regex, while others compare a lowercased value exactly.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Security;
using _torveRen.Common.Text;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace _torveRen.Data.Proxies.User
{
    public partial class UserProxy : MongoBaseNew<Common.Domain.User>, IUser
    {
        /// <summary>
        /// ObjectId.Parse throws on a userId that is not a valid ObjectId string, so callers must
        /// pass a well-formed id.
        /// </summary>
        public Common.Domain.User Get(string userId)
        {
            ProjectionDefinition<Common.Domain.User> projection = null;

            var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));

            var userDto = MongoFirstOrDefault(filter, projection);

            if (userDto == null)
            {
                return null;
            }

            // Replacing a null list first lets the Any() check and the Insert below run without a
            // null check of their own.
            userDto.DriverJourney ??= new List<DriverJourneySetting>();

            if (!userDto.DriverJourney.Any())
            {
                // On an empty list, Insert at index 0 acts the same as Add, so the user ends up
                // with exactly one journey.
                userDto.DriverJourney.Insert(0, Base.GetDefaultJourney());

                var update = mongoUpdate.Set(x => x.DriverJourney, userDto.DriverJourney);

                // Writing the list back means later reads find the stored journey and skip this
                // branch; the Set touches only DriverJourney.
                MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), update);
            }

            return userDto;
        }

        /// <summary>
        /// Works like Get(string) but leaves out five fields, so those members come back unset and
        /// the result is not a full user.
        /// </summary>
        public Common.Domain.User GetForCache(string userId)
        {
            var projection = mongoProjection.Combine(
                mongoProjection.Exclude(x => x.AreaTypeStatusFlow),
                mongoProjection.Exclude(x => x.BillingInformation),
                mongoProjection.Exclude(x => x.BillingInformations),
                mongoProjection.Exclude(x => x.DashBoardGraphicsOrder),
                mongoProjection.Exclude(x => x.Credentials));

            var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));

            var userDto = MongoFirstOrDefault(filter, projection);

            if (userDto == null)
            {
                return null;
            }

            userDto.DriverJourney ??= new List<DriverJourneySetting>();

            if (!userDto.DriverJourney.Any())
            {
                userDto.DriverJourney.Insert(0, Base.GetDefaultJourney());

                var update = mongoUpdate.Set(x => x.DriverJourney, userDto.DriverJourney);

                // Because the update sets only DriverJourney, the fields left out of the
                // projection keep their stored values.
                MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), update);
            }

            return userDto;
        }

        public List<Common.Domain.User> NewGetAllForCacheByIds(List<string> userIds)
        {
            // A null or empty input returns a fresh empty list without querying the database.
            if (userIds == null || userIds.Count == 0)
            {
                return new List<Common.Domain.User>();
            }

            // Distinct drops repeated ids, so for ["a", "a", "b"] only two ids go into the In
            // filter, and each matching user comes back once. Any string that is not a valid
            // ObjectId makes Parse throw.
            var objectIds = userIds
                .Select(ObjectId.Parse)
                .Distinct();

            var filter = mongoFilter.In(x => x.ID, objectIds);

            var projection = mongoProjection.Combine(
                mongoProjection.Exclude(x => x.AreaTypeStatusFlow),
                mongoProjection.Exclude(x => x.BillingInformation),
                mongoProjection.Exclude(x => x.BillingInformations),
                mongoProjection.Exclude(x => x.DashBoardGraphicsOrder),
                mongoProjection.Exclude(x => x.Credentials));

            var userDtos = MongoList(filter, projection: projection);

            // ToList fixes the set of users to repair. Its items are the same objects as in
            // userDtos, so the journeys added below also appear in the returned list.
            var usersToPersist = userDtos
                .Where(user => user.DriverJourney == null || user.DriverJourney.Count == 0)
                .ToList();

            foreach (var user in usersToPersist)
            {
                user.DriverJourney ??= new List<DriverJourneySetting>();

                user.DriverJourney.Add(Base.GetDefaultJourney());
            }

            // Skipping the bulk write when nothing needs repair avoids sending an empty batch,
            // which the driver rejects.
            if (usersToPersist.Count > 0)
            {
                var updateModels = usersToPersist.Select(user =>
                {
                    // Each update targets one user by the ID read from the database and sets only
                    // that user's DriverJourney.
                    var updateFilter = mongoFilter.Eq(item => item.ID, user.ID);
                    var update = mongoUpdate.Set(item => item.DriverJourney, user.DriverJourney);

                    return (WriteModel<Common.Domain.User>)new UpdateOneModel<Common.Domain.User>(updateFilter, update);
                });

                // IsOrdered true runs the updates in sequence and stops at the first one that
                // fails.
                mongoCollection.BulkWrite(updateModels, new BulkWriteOptions
                {
                    IsOrdered = true
                });
            }

            return userDtos;
        }

        /// <summary>
        /// A null usersId throws at Any(). An empty list returns an empty list without a query.
        /// Unlike Get(string), any default journeys added here are not saved.
        /// </summary>
        public List<Common.Domain.User> GetAllById(List<string> usersId)
        {
            var usersDto = new List<Common.Domain.User>();

            if (usersId.Any())
            {
                usersDto = MongoList(mongoFilter.In(x => x.ID, usersId.Select(ObjectId.Parse)));
            }

            foreach (var userDto in usersDto)
            {
                if (userDto != null)
                {
                    userDto.DriverJourney ??= new List<DriverJourneySetting>();

                    if (!userDto.DriverJourney.Any())
                    {
                        userDto.DriverJourney.Insert(0, Base.GetDefaultJourney());
                    }
                }
            }

            return usersDto;
        }

        public List<Common.Domain.User> GetAllByIdWithFcmToken(List<ObjectId> usersId)
        {
            // The Exists filter keeps only users whose FcmToken field is present in the stored
            // document.
            return MongoList(mongoFilter.And(mongoFilter.In(x => x.ID, usersId), mongoFilter.Exists(x => x.FcmToken, true)));
        }

        public Common.Domain.User GetByCredential(string token)
        {
            // "Credentials.Token" is a dotted path, so the match is against the Token field nested
            // under Credentials.
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Exists(x => x.Credentials, true), mongoFilter.Eq("Credentials.Token", token)));
        }

        public List<Common.Domain.User> GetMastersWithPrivilege(EnumPrivilege privilege)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.Privileges, privilege), mongoFilter.Eq(x => x.ID_User, ObjectId.Empty)));
        }

        public bool IsActive(string userId)
        {
            // Status is stored as an int, so the enum is converted with ToInt before comparing,
            // and any match counts as active.
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()))) > 0;
        }

        [Obsolete]
        public Common.Domain.User GetByToken(string token)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.ApiToken, token));
        }

        public Common.Domain.User Get(Guid guid)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Guid, guid));
        }

        public Common.Domain.User GetByEmailForAuthentication(string companyId, string email)
        {
            // Employees and administrators match whatever their CompanyId is; other users must
            // belong to companyId.
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Or(
                        mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                        mongoFilter.Eq(x => x.Privileges, EnumPrivilege.EMPLOYEE),
                        mongoFilter.Eq(x => x.Privileges, EnumPrivilege.ADMINISTRATOR)),
                    mongoFilter.Regex(x => x.Email, BsonRegularExpression.Create(new Regex($"^{Regex.Escape(email ?? string.Empty)}$", RegexOptions.IgnoreCase)))));
        }

        public Common.Domain.User GetByEmail(string companyId, string email)
        {
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                    mongoFilter.Regex(x => x.Email, BsonRegularExpression.Create(new Regex($"^{Regex.Escape(email ?? string.Empty)}$", RegexOptions.IgnoreCase)))));
        }

        public bool EmailExists(string email, string excludeUserId = null)
        {
            // The value is trimmed and lowercased, then compared with plain equality, so only
            // stored emails that are already lowercase can match.
            var emailParam = (email ?? string.Empty).Trim().ToLowerInvariant();

            if (string.IsNullOrWhiteSpace(emailParam))
            {
                return false;
            }

            var filters = new List<FilterDefinition<Common.Domain.User>>
            {
                mongoFilter.Eq(x => x.Email, emailParam)
            };

            // An excludeUserId that does not parse is ignored and the check runs without excluding
            // anyone, rather than throwing.
            if (!string.IsNullOrWhiteSpace(excludeUserId) && ObjectId.TryParse(excludeUserId, out var excludeId))
            {
                filters.Add(mongoFilter.Ne(x => x.ID, excludeId));
            }

            return MongoCount(mongoFilter.And(filters)) > 0;
        }

        public Common.Domain.User GetByDocument(string companyId, string document)
        {
            // The input is lowercased and passed through Text.OnlyNumbersAnLetters before the
            // equality match against Document. A null document throws at ToLower.
            document = Text.OnlyNumbersAnLetters(document.ToLower(), "");

            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                    mongoFilter.Eq(x => x.Document, document)));
        }

        public Common.Domain.User Get(string email, string password)
        {
            // The trimmed password goes through Cryptography.Encrypt and is compared with the
            // stored Password, so a match needs Encrypt to return the same text that was stored
            // for that password.
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.Email, email.ToLower()),
                    mongoFilter.Eq(x => x.Password, Cryptography.Encrypt(password.Trim()))));
        }

        public Common.Domain.User Get(string companyId, string email, string password)
        {
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Or(
                        mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
                        mongoFilter.In(x => x.Privileges, new List<EnumPrivilege> { EnumPrivilege.EMPLOYEE, EnumPrivilege.ADMINISTRATOR })),
                    mongoFilter.Eq(x => x.Email, email.ToLower()),
                    mongoFilter.Eq(x => x.Password, Cryptography.Encrypt(password.Trim()))));
        }

        public List<Common.Domain.User> GetAll(string companyId, EnumUserStatus status)
        {
            var filter = new List<FilterDefinition<Common.Domain.User>>
            {
                mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)),
            };

            // Status is compared as its int value, the same way IsActive compares it.
            filter.Add(mongoFilter.Eq(x => x.Status, status.ToInt()));

            return MongoList(mongoFilter.And(filter)).ToList();
        }

        public List<Common.Domain.User> GetAllWithNoException()
        {
            // The empty filter returns every stored user, deleted ones included.
            return MongoList(mongoFilter.Empty).ToList();
        }

        public List<Common.Domain.User> GetAll()
        {
            // Deleted users are left out and Permissions is not loaded. The result is sorted by
            // Name in memory, not by the database.
            var usersDto = MongoList(
                mongoFilter.Ne(x => x.Status, EnumUserStatus.DELETED.ToInt()),
                projection: mongoProjection.Exclude(p => p.Permissions));

            return usersDto.OrderBy(x => x.Name).ToList();
        }

        public async System.Threading.Tasks.Task<List<Common.Domain.User>> GetAllUsersForManagementListAsync(string? companyId = null, EnumPrivilege? privilege = null, bool includeSubUsers = false)
        {
            var filters = new List<FilterDefinition<Common.Domain.User>>();

            if (!string.IsNullOrWhiteSpace(companyId))
            {
                // A blank companyId means no company filter, but a non-blank value that does not
                // parse throws instead of being ignored.
                if (!ObjectId.TryParse(companyId, out var parsedCompanyId))
                {
                    throw new ArgumentException("Invalid companyId for management user list.", nameof(companyId));
                }

                filters.Add(mongoFilter.Eq(x => x.CompanyId, parsedCompanyId));
            }

            filters.Add(mongoFilter.Ne(x => x.Status, EnumUserStatus.DELETED.ToInt()));

            if (!includeSubUsers)
            {
                // GetUserFilter is added only when sub-users are not wanted, so includeSubUsers
                // true widens the result.
                filters.Add(GetUserFilter());
            }

            if (privilege.HasValue)
            {
                filters.Add(mongoFilter.Eq(x => x.Privileges, privilege.Value));
            }

            // Only the listed fields are read, so every other User member stays unset in the
            // returned objects.
            var projection = mongoProjection
                .Include(user => user.ID)
                .Include(user => user.Guid)
                .Include(user => user.ID_User)
                .Include(user => user.CompanyId)
                .Include(user => user.Name)
                .Include(user => user.IsCompany)
                .Include(user => user.Email)
                .Include(user => user.Password)
                .Include(user => user.Document)
                .Include(user => user.Status)
                .Include(user => user.CreationTime)
                .Include(user => user.Contacts)
                .Include(user => user.Privileges);

            var usersDto = await MongoListAsync(mongoFilter.And(filters), projection);

            return usersDto.OrderBy(user => user.Name).ToList();
        }
    }
}
