/*
 * Manages per-user document types in MongoDB. It can create a type with an optional creator,
 * rename it with audit fields, hard-delete it, fetch by id or by user, and check whether that user
 * already has a type with a given name.
 */
using System.Text.RegularExpressions;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device
{
    public class DocumentTypeProxy : MongoBaseNew<DocumentType>, IDocumentType
    {
        public DocumentTypeProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// A null or empty creatorId stores null, while userId must parse as an ObjectId or
        /// ObjectId.Parse throws.
        /// </summary>
        public DocumentType Add(string userId, string? creatorId, string documentTypeName, string updateUserId, string updateUserName)
        {
            var documentType = new DocumentType()
            {
                UserId = ObjectId.Parse(userId),
                CreatorId = string.IsNullOrEmpty(creatorId) ? null : ObjectId.Parse(creatorId),
                Name = documentTypeName,
                CreationTime = DateTimeUtil.UtcNow,
                UpdateUserID = updateUserId,
                UpdateUserName = updateUserName

            };

            MongoInsert(documentType);

            return documentType;

        }

        /// <summary>
        /// Returns a fresh read after the update, so the result is null if no type has that id.
        /// </summary>
        public DocumentType Update(string typeId, string documentTypeName, string updateUserId, string updateUserName)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(typeId)), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Name, documentTypeName),
                mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));

            return Get(typeId);
        }

        /// <summary>
        /// Removes the type outright; documents that refer to its id are not changed by this
        /// method.
        /// </summary>
        public void Delete(string typeId)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(typeId)));
        }

        public DocumentType Get(string typeId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(typeId)));
        }

        /// <summary>
        /// Returns every type of the user with no sort applied.
        /// </summary>
        public List<DocumentType> GetAll(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
        }
        
        public bool Exists(string userId, string name)
        {
            // Case-insensitive match of the whole name, so "Ins" does not match "Insurance".
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), 
                mongoFilter.Regex(x => x.Name, BsonRegularExpression.Create(new Regex("^" + Regex.Escape(name) + "$", RegexOptions.IgnoreCase))))) > 0;
        }
    }
}
