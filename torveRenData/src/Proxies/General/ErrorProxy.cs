/*
 * Records application exceptions as error documents and groups repeats. Each occurrence is reduced
 * to an integer hash of user, ip, controller, action and exception text. When a document already
 * holds that hash, its occurrence counter is raised instead of inserting a new document. The
 * shorter Add overloads fill in missing context, taking controller and action from the exception's
 * TargetSite, and pass everything to the full overload. The remaining methods list errors by type
 * newest first, count them and delete them, and CreateIndexes adds ascending indexes on the user
 * id and on the hash used for the lookup.
 */
using System;
using _torveRen.Data.Interfaces.General;
using System.Collections.Generic;
using System.Reflection;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.General
{
    public class ErrorProxy : MongoBaseNew<Error>, IError
    {
        public ErrorProxy() : base(false, true, true, true, false)
        {
        }

        public Error Add(Exception exception, EnumErrorType type)
        {
            // Passes empty user id and ip, so a newly stored error gets ObjectId.Empty as its
            // user.
            return Add(exception, type, String.Empty, String.Empty);
        }

        public Error Add(Exception exception, EnumErrorType type, string userId, string ip)
        {
            MethodBase targetSite = exception?.TargetSite;

            // TargetSite is the method that threw, and its declaring type's name becomes the
            // controller name. Empty strings are used when the exception, the method or its type
            // is missing.
            string controllerName = targetSite != null && targetSite.DeclaringType != null
                ? targetSite.DeclaringType.Name
                : string.Empty;

            string actionName = targetSite?.Name ?? string.Empty;
            // A new empty list is passed, so errors stored through this path have an empty, not
            // null, Parameters list.
            return Add(exception, type, userId, ip, controllerName, actionName, new List<string>());
        }

        public Error Add(Exception exception, EnumErrorType type, string userId, string ip, string controllerName, string actionName, List<string> parameters)
        {
            try
            {
                string message = exception.Message;
                string innerException = exception.InnerException?.Message ?? string.Empty;
                string stackTrace = exception.ToString();
                // User and ip are part of the hash, so the same exception thrown for two users, or
                // from two addresses, yields two documents rather than one with a higher count.
                int hashCode = GetHashCode(userId, ip, controllerName, actionName, message, innerException, stackTrace);

                Error error = GetByCode(hashCode);

                if (error != null)
                {
                    // Inc raises the stored counter on the server rather than writing a value
                    // computed here. The returned error still shows the count that was read before
                    // this occurrence.
                    UpdateDefinition<Error> update = mongoUpdate.Inc(x => x.NumberOfOccurredTime, 1);
                    FilterDefinition<Error> filter = mongoFilter.Eq(x => x.ID, error.ID);
                    MongoUpdate(filter, update);
                }
                else
                {
                    // First occurrence: the counter starts at 1, and a null or empty userId maps
                    // to ObjectId.Empty. The exception's ToString text, which includes type,
                    // message and stack, is kept as StackTrace.
                    error = new Error
                    {
                        ActionName = actionName,
                        ControllerName = controllerName,
                        CreationTime = DateTimeUtil.UtcNow,
                        HashCode = hashCode,
                        ID_User = !string.IsNullOrEmpty(userId) ? ObjectId.Parse(userId) : ObjectId.Empty,
                        InnerException = innerException,
                        Message = message,
                        NumberOfOccurredTime = 1,
                        Parameters = parameters,
                        StackTrace = stackTrace,
                        Type = type.ToInt(),
                        Ip = ip
                    };
                    MongoInsert(error);
                }

                return error;
            }
            catch (Exception)
            {
                try
                {
                    string message = exception.Message;
                    string innerException = exception.InnerException?.Message ?? string.Empty;
                    string stackTrace = exception.StackTrace;

                    Error error = new Error
                    {
                        ActionName = actionName,
                        ControllerName = controllerName,
                        CreationTime = DateTimeUtil.UtcNow,
                        ID_User = !string.IsNullOrEmpty(userId) ? ObjectId.Parse(userId) : ObjectId.Empty,
                        InnerException = innerException,
                        Message = message,
                        NumberOfOccurredTime = 1,
                        Parameters = parameters,
                        StackTrace = stackTrace,
                        Type = type.ToInt()
                    };
                }
                catch
                {
                }
            }

            // Reached only when the try block threw, so in that case callers receive null instead
            // of an error record.
            return null;
        }

        public void DeleteAll()
        {
            // Lte now matches every error created up to this moment, so this removes all stored
            // errors except any whose CreationTime lies later than the clock reading.
            FilterDefinition<Error> filter = mongoFilter.Lte(x => x.CreationTime, DateTimeUtil.UtcNow);
            MongoDelete(filter);
        }

        public void Delete(string errorId)
        {
            FilterDefinition<Error> filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(errorId));
            MongoDelete(filter);
        }

        public List<Error> GetAll(EnumErrorType type, int skip, int limit)
        {
            // Filters by type, sorts newest first, then skips and limits. For example, skip 20
            // with limit 10 returns the third page of ten.
            FilterDefinition<Error> filter = mongoFilter.Eq(x => x.Type, type.ToInt());
            SortDefinition<Error> sort = mongoSort.Descending(x => x.CreationTime);

            return MongoList(filter: filter, sort: sort, limit: limit, skip: skip);
        }

        public long GetTotal()
        {
            FilterDefinition<Error> filter = mongoFilter.Lte(x => x.CreationTime, DateTimeUtil.UtcNow);
            // Counts errors of every type created up to now.
            return MongoCount(filter);
        }

        public Error Get(string errorId)
        {
            FilterDefinition<Error> filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(errorId));
            return MongoFirstOrDefault(filter: filter);
        }

        private Error GetByCode(int code)
        {
            // Looks up an earlier occurrence by its hash. CreateIndexes adds the index this query
            // relies on.
            FilterDefinition<Error> filter = mongoFilter.Eq(x => x.HashCode, code);
            return MongoFirstOrDefault(filter: filter);
        }

        private int GetHashCode(string userId, string ip, string controllerName, string actionName, string message, string innerException, string stackTrace)
        {
            // The seven strings are joined without separators before hashing, so only the combined
            // text matters. For example, controller "ab" with action "c" hashes the same as
            // controller "a" with action "bc".
            string text = userId + ip + controllerName + actionName + message + innerException + stackTrace;
            // Inside unchecked, the cast of the starting constant, which exceeds int.MaxValue, is
            // allowed, and each multiplication wraps on overflow instead of throwing. The same
            // text therefore always gives the same value, which the stored HashCode lookup depends
            // on.
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char character in text)
                    hash = (hash ^ character) * 16777619;
                return hash;
            }
        }

        internal void CreateIndexes()
        {

            // The HashCode index serves the lookup that every Add performs before writing, and the
            // ID_User index serves queries by user.
            IndexKeysDefinition<Error> keys = mongoIndexKeys.Ascending(x => x.ID_User);
            MongoIndex(keys);
            keys = mongoIndexKeys.Ascending(x => x.HashCode);
            MongoIndex(keys);
        }
    }
}
