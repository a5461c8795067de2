/*
 * Stores documents in MongoDB that belong to a user and may be tied to a device and a driver, each
 * with a type id, a due date and attachment URLs. Add and Update turn string ids into ObjectIds,
 * and an empty device or driver id becomes ObjectId.Empty. Deletion is usually a soft IsDeleted
 * flag that GetAll filters out by default, while one Delete overload removes the record for good.
 * UpdateDocumentDueWarningSent sets a DocumentDueWarningSent flag and GetAll can exclude flagged
 * documents. Update clears that flag when the due date moves later, so the document can be picked
 * up again.
 */
using System.Text.RegularExpressions;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class DocumentProxy : MongoBaseNew<Document>, IDocument
{
    public DocumentProxy() : base(true, true, true, true, false)
    {
    }

    /// <summary>
    /// Empty lists return without calling MongoInsert.
    /// </summary>
    public void InsertBulk(List<Document> documents)
    {
        if (documents.Count > 0)
        {
            MongoInsert(documents);
        }
    }

    public void Insert(Document document)
    {
        MongoInsert(document);
    }

    /// <summary>
    /// userId, typeId and creatorId must be valid ObjectId strings or ObjectId.Parse throws;
    /// deviceId and driverId may be null or empty and then store ObjectId.Empty. The Id is
    /// generated here, so the returned object already carries the stored key.
    /// </summary>
    public Document Add(string userId, string creatorId, string deviceId, string deviceName, string driverId, string driverName, string typeId,
        string documentName, DateTime dueDate, int? daysUntilDueWarning, string updateUserId, string updateUserName, List<string> attachments)
    {
        var document = new Document
        {
            Id = ObjectId.GenerateNewId(),
            UserId = ObjectId.Parse(userId),
            DeviceId = !string.IsNullOrEmpty(deviceId) ? ObjectId.Parse(deviceId) : ObjectId.Empty,
            DriverId = !string.IsNullOrEmpty(driverId) ? ObjectId.Parse(driverId) : ObjectId.Empty,
            DeviceName = deviceName,
            DriverName = driverName,
            Name = documentName,
            IsDeleted = false,
            TypeId = ObjectId.Parse(typeId),
            DueDateTime = dueDate.ToUtc(),
            DaysUntilDueWarning = daysUntilDueWarning,
            CreationTime = DateTimeUtil.UtcNow,
            CreatorId = ObjectId.Parse(creatorId),
            UpdateUserID = updateUserId,
            UpdateUserName = updateUserName,
            Attachments = attachments
        };

        MongoInsert(document);

        return document;
    }

    /// <summary>
    /// Every listed field is overwritten, Attachments included, so callers must pass the full
    /// attachment list and not only new entries.
    /// </summary>
    public void Update(string documentId, string deviceId, string deviceName, string driverId, string driverName, string typeId, string documentName,
        DateTime dueDate, int? daysUntilDueWarning, string updateUserId, string updateUserName, List<string> attachments)
    {
        var updateDefinition = new List<UpdateDefinition<Document>>()
        {
            mongoUpdate.Set(x => x.DeviceId, !string.IsNullOrEmpty(deviceId) ? ObjectId.Parse(deviceId) : ObjectId.Empty),
            mongoUpdate.Set(x => x.DriverId, !string.IsNullOrEmpty(driverId) ? ObjectId.Parse(driverId) : ObjectId.Empty),
            mongoUpdate.Set(x => x.DriverName, driverName),
            mongoUpdate.Set(x => x.DeviceName, deviceName),
            mongoUpdate.Set(x => x.Name, documentName),
            mongoUpdate.Set(x => x.TypeId, ObjectId.Parse(typeId)),
            mongoUpdate.Set(x => x.DueDateTime, dueDate.ToUtc()),
            mongoUpdate.Set(x => x.DaysUntilDueWarning, daysUntilDueWarning),
            mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
            mongoUpdate.Set(x => x.UpdateUserName, updateUserName),
            mongoUpdate.Set(x => x.Attachments, attachments)
        };
        
        // The stored record is read before the update so that its old due date can be compared; if
        // no record has this id, no flag is reset and the update below matches nothing.
        var document = Get(documentId);

        if (document != null)
        {
            // Only a later due date clears DocumentDueWarningSent: moving a due date of 10 March
            // to 20 March resets the flag, while keeping it or moving it earlier leaves the flag
            // as it was.
            if (dueDate > document.DueDateTime)
            {
                updateDefinition.Add(mongoUpdate.Set(x => x.DocumentDueWarningSent, false));
            }
        }
        
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(documentId)), mongoUpdate.Combine(updateDefinition));
    }

    /// <summary>
    /// Sets the flag straight to the given value, whatever the due date is.
    /// </summary>
    public void UpdateDocumentDueWarningSent(string documentId, bool isExpired)
    {
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(documentId)), mongoUpdate.Set(x => x.DocumentDueWarningSent, isExpired));
    }

    //Deleted documents are being keep in the database
    public void Delete(string documentId, string updateUserId, string updateUserName)
    {
        // The audit fields are written in the same combined update as the flag, so the record
        // stays stored but GetAll hides it unless includeDeleted is true.
        var updateDefinition = new List<UpdateDefinition<Document>>()
        {
            mongoUpdate.Set(x => x.IsDeleted, true),
            mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
            mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
        };

        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(documentId)), mongoUpdate.Combine(updateDefinition));
    }
    
    /// <summary>
    /// Removes the record outright, unlike the overload above.
    /// </summary>
    public void Delete(string documentId)
    {
        MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(documentId)));
    }
    
    /// <summary>
    /// Soft-deletes every listed id in one update; an empty list matches no record.
    /// </summary>
    public void DeleteAll(List<string> documentIds, string updateUserId, string updateUserName)
    {
        var updateDefinition = new List<UpdateDefinition<Document>>()
        {
            mongoUpdate.Set(x => x.IsDeleted, true),
            mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
            mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
        };

        MongoUpdate(mongoFilter.In(x => x.Id, documentIds.Select(ObjectId.Parse)), mongoUpdate.Combine(updateDefinition));
    }

    public Document Get(string documentId)
    {
        return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(documentId)));
    }

    /// <summary>
    /// Each null or empty argument adds no clause, and the clauses that remain are joined with And,
    /// so an empty userId searches across all users.
    /// </summary>
    public List<Document> GetAll(string userId, List<string>? devicesId, List<string>? driversId, List<string>? typesId, string? documentName, Interval? interval,
        EnumDocumentDateFilter? dateFilter = EnumDocumentDateFilter.REGISTRATION_DATE, bool includeDeleted = false, bool includeDocumentsWithWarningSent = true,
        bool includeOnlyDue = false)
    {
        var filters = new List<FilterDefinition<Document>>();

        if (!string.IsNullOrEmpty(userId))
        {
            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
        }

        if (!string.IsNullOrEmpty(documentName))
        {
            // The name is escaped, so it matches as a literal, case-insensitive substring: "ins"
            // matches "Insurance".
            filters.Add(mongoFilter.Regex(x => x.Name, new BsonRegularExpression(new Regex(Regex.Escape(documentName), RegexOptions.IgnoreCase))));            
        }

        if (devicesId?.Count > 0)
        {
            filters.Add(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));
        }
        
        if (driversId?.Count > 0)
        {
            filters.Add(mongoFilter.In(x => x.DriverId, driversId.Select(ObjectId.Parse)));
        }

        if (typesId?.Count > 0)
        {
            filters.Add(mongoFilter.In(x => x.TypeId, typesId.Select(ObjectId.Parse)));
        }

        // includeOnlyDue keeps only documents whose due time is already past, and it ignores
        // interval and dateFilter.
        if (includeOnlyDue)
        {
            filters.Add(mongoFilter.Lt(x=> x.DueDateTime, DateTime.Now.ToUtc()));            
        }
        else
        {
            if (interval != null)
            {
                // Both bounds are inclusive. A null dateFilter is possible because the parameter
                // is nullable, and it falls to default and throws.
                switch (dateFilter)
                {
                    case EnumDocumentDateFilter.REGISTRATION_DATE:
                        filters.Add(mongoFilter.And(mongoFilter.Gte(x => x.CreationTime, interval.Start),
                            mongoFilter.Lte(x => x.CreationTime, interval.End)));
                        break;
                    case EnumDocumentDateFilter.DUE_DATE:
                        filters.Add(mongoFilter.And(mongoFilter.Gte(x => x.DueDateTime, interval.Start),
                            mongoFilter.Lte(x => x.DueDateTime, interval.End)));
                        break;
                    default:
                        throw new Exception($"{nameof(EnumDocumentDateFilter)}.{dateFilter} não encontrado");
                }
            }
        }
        
        // Ne true also keeps records where the flag is false or absent.
        if (!includeDeleted)
        {
            filters.Add(mongoFilter.Ne(x => x.IsDeleted, true));
        }

        // Documents already flagged as warned are left out only when the caller asks for it.
        if (!includeDocumentsWithWarningSent)
        {
            filters.Add(mongoFilter.Ne(x => x.DocumentDueWarningSent, true));
        }

        // Sorting runs in memory after the query, by DeviceId and then by CreationTime.
        return MongoList(mongoFilter.And(filters))
            .OrderBy(x => x.DeviceId)
            .ThenBy(x => x.CreationTime)
            .ToList();
    }

    public bool Exists(string userId, string name)
    {
        // A case-insensitive match of the whole name, so "Ins" does not count as existing when
        // "Insurance" is stored; deleted documents still count.
        return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
            mongoFilter.Regex(x => x.Name, BsonRegularExpression.Create(new Regex("^" + Regex.Escape(name) + "$", RegexOptions.IgnoreCase))))) > 0;
    }

    /// <summary>
    /// Pull removes every entry in Attachments that equals url; the document itself stays.
    /// </summary>
    public void DeleteFile(string id, string url)
    {
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Pull(x => x.Attachments, url));
    }
}
