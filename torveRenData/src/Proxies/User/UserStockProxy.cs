/*
 * Stores per-user stock records, each of which carries a TimeLine of audit entries. Add writes a
 * new record with one opening entry. Update overwrites the fields of a loaded record and then
 * calls SetUserStockTimeLine, which reads the stored record again and appends one entry for each
 * tracked property that changed. The whole document is then replaced. UpdateLiters and Delete
 * instead change fields in place on the server and push one entry with AddToSet. GetAll joins a
 * required user filter with optional filters using AND.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.User;

public class UserStockProxy : MongoBaseNew<UserStock>, IUserStock
{
    /// <summary>
    /// userId, creatorId and userProductId must be valid ObjectId strings, or ObjectId.Parse throws
    /// before anything is written.
    /// </summary>
    public void Add(string userId, string creatorId, string creatorName, EnumUserStockStatus status, string userProductId, string userProductName,
                    EnumUserProductsType? productType, string providerId, string providerName, string deviceId, string deviceName,
                    string receiptNumber, int? liters, int value, DateTime? dateOfPurchase)
    {

        // A null or empty providerId or deviceId is stored as ObjectId.Empty, not as a missing
        // field. GetAll skips those filters when they are empty, so such records are still listed.
        var userStock = new UserStock
        {
            Id = ObjectId.GenerateNewId(),
            UserId = ObjectId.Parse(userId),
            Status = status,
            TimeLine = new List<UserStockTimeLine>
                {
                    new UserStockTimeLine
                    {
                        UserId = ObjectId.Parse(creatorId),
                        UserName = creatorName,
                        Description = $"Adicionado estoque por: {creatorName}",
                        DateTime = DateTimeUtil.UtcNow
                    }
                },
            UserProductId = ObjectId.Parse(userProductId),
            UserProductName = userProductName,
            UserProductType = productType,
            ProviderId = !string.IsNullOrEmpty(providerId) ? ObjectId.Parse(providerId) : ObjectId.Empty,
            ProviderName = providerName,
            DeviceId = !string.IsNullOrEmpty(deviceId) ? ObjectId.Parse(deviceId) : ObjectId.Empty,
            DeviceName = deviceName,
            ReceiptNumber = receiptNumber,
            Liters = liters,
            Value = value,
            DateOfPurchase = dateOfPurchase
        };

        MongoInsert(userStock);
    }

    /// <summary>
    /// The caller's object is changed in place. Its TimeLine must not be null, or Add throws.
    /// </summary>
    public void AddByExpense(UserStock userStock, string updatedId, string updatedName, string deviceName)
    {
        userStock.TimeLine.Add(new UserStockTimeLine
        {
            UserId = ObjectId.Parse(updatedId),
            UserName = updatedName,
            Description = $"Produto adicionado por despesa ao descontar valor em litros para o veículo {deviceName} por: {updatedName}",
            DateTime = DateTimeUtil.UtcNow
        });

        // The record is inserted with whatever Id it already carries, so that Id must not already
        // be stored.
        MongoInsert(userStock);
    }

    /// <summary>
    /// If id matches no record, Get returns nothing and the first assignment below throws.
    /// UserProductName, ProviderName and DeviceName are overwritten, but no timeline entry is added
    /// for them.
    /// </summary>
    public void Update(string id, string updatedId, string updatedName, EnumUserStockStatus status, string userProductId, string userProductName,
                       string providerId, string providerName, string deviceId, string deviceName, string receiptNumber,
                       int? liters, int value, DateTime? dateOfPurchase)
    {
        var userStock = Get(id);
        userStock.Status = status;
        userStock.UserProductId = ObjectId.Parse(userProductId);
        userStock.UserProductName = userProductName;
        userStock.ProviderId = !string.IsNullOrEmpty(providerId) ? ObjectId.Parse(providerId) : ObjectId.Empty;
        userStock.ProviderName = providerName;
        userStock.DeviceId = !string.IsNullOrEmpty(deviceId) ? ObjectId.Parse(deviceId) : ObjectId.Empty;
        userStock.DeviceName = deviceName;
        userStock.ReceiptNumber = receiptNumber;
        userStock.Liters = liters;
        userStock.Value = value;
        userStock.DateOfPurchase = dateOfPurchase;
        // This call must come after every field is assigned. It compares this object with a fresh
        // read of the stored record, and comparing it with itself would find no changes. The
        // returned list is the stored TimeLine with new entries added, and it replaces the
        // in-memory one.
        userStock.TimeLine = SetUserStockTimeLine(updatedId, updatedName, id, userStock);

        // The record is replaced as a whole, matched by Id, so every field of userStock is
        // written, TimeLine included.
        MongoReplace(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), userStock);
    }

    /// <summary>
    /// A null liters is written as null. Only one timeline entry is recorded, with the caller's
    /// description.
    /// </summary>
    public void UpdateLiters(string id, string updatedId, string updatedName, string description, int? liters)
    {
        var userStockTimeline = new UserStockTimeLine
        {
            UserId = ObjectId.Parse(updatedId),
            UserName = updatedName,
            Description = description,
            DateTime = DateTimeUtil.Now
        };

        // AddToSet adds the entry only if no identical element is already in TimeLine.
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Combine(
            mongoUpdate.Set(x => x.Liters, liters),
            mongoUpdate.AddToSet(x => x.TimeLine, userStockTimeline)
        ));
    }

    public UserStock Get(string id)
    {
        return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
    }

    /// <summary>
    /// userId is always required. Each optional argument is ignored when it is null or empty, and
    /// every one that is present narrows the result further.
    /// </summary>
    public List<UserStock> GetAll(string userId, EnumUserStockStatus? status = null, string userProductId = null, string providerId = null,
                                  string deviceId = null, string receiptNumber = null, EnumUserProductsType? productType = null)
    {
        var filters = new List<FilterDefinition<UserStock>>
        {
            mongoFilter.Eq(x=> x.UserId, ObjectId.Parse(userId))
        };

        if (status != null)
            filters.Add(mongoFilter.Eq(x => x.Status, status));

        if (!string.IsNullOrEmpty(userProductId))
            filters.Add(mongoFilter.Eq(x => x.UserProductId, ObjectId.Parse(userProductId)));

        if (!string.IsNullOrEmpty(providerId))
            filters.Add(mongoFilter.Eq(x => x.ProviderId, ObjectId.Parse(providerId)));

        if (!string.IsNullOrEmpty(deviceId))
            filters.Add(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));

        // receiptNumber is escaped, so characters such as "." match literally. The pattern has no
        // anchors and ignores case, so "a12" matches a stored "XA123".
        if (!string.IsNullOrEmpty(receiptNumber))
            filters.Add(mongoFilter.Regex(x => x.ReceiptNumber, new BsonRegularExpression(new Regex(Regex.Escape(receiptNumber), RegexOptions.IgnoreCase))));

        if (productType != null)
            filters.Add(mongoFilter.Eq(x => x.UserProductType, productType));

        return MongoList(mongoFilter.And(filters));
    }

    public void Delete(string id, string updatedId, string updatedName)
    {
        // Soft delete: the document remains, its status becomes DISCARDED and its device link is
        // cleared to ObjectId.Empty.
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Status, EnumUserStockStatus.DISCARDED),
                mongoUpdate.Set(x => x.DeviceId, ObjectId.Empty),
                mongoUpdate.AddToSet(x => x.TimeLine, new UserStockTimeLine
                {
                    UserId = ObjectId.Parse(updatedId),
                    UserName = updatedName,
                    Description = $"Estoque deletado por: {updatedName}",
                    DateTime = DateTimeUtil.Now
                })
            ));
    }

    public void Insert(List<UserStock> userStockList)
    {
        MongoInsert(userStockList);
    }

    /// <summary>
    /// The stored record is read again and each of its public properties is compared with the
    /// updated object as a string. For example, a stored Value of 1500 and an updated Value of 2000
    /// give "1500" against "2000", which adds one entry with ValueFormatted. Two nulls count as
    /// equal, and a null against 5 counts as a change.
    /// </summary>
    public List<UserStockTimeLine> SetUserStockTimeLine(string updatedId, string updatedName, string id, UserStock userStockUpdated)
    {
        var userStockDB = Get(id);

        // A record without a TimeLine starts from an empty list, so the first tracked change still
        // gets logged.
        var setTimeLine = userStockDB.TimeLine ?? new List<UserStockTimeLine>();

        var userStockDBType = userStockDB.GetType();
        var userStockDBProperties = userStockDBType.GetProperties();

        // GetProperties also returns computed properties such as StatusFormatted. Those
        // differences match no case below and add nothing.
        foreach (var property in userStockDBProperties)
        {
            var propertyName = property.Name;
            var blobValue = property.GetValue(userStockDB);

            // Se valor não for igual, adicionar o que mudou
            if (property.GetValue(userStockUpdated)?.ToString() != blobValue?.ToString())
            {
                // Only these seven properties produce entries. A change to any other property,
                // UserProductId included, is saved but not logged.
                switch (propertyName)
                {
                    case nameof(UserStock.DeviceId):
                        setTimeLine.Add(new UserStockTimeLine
                        {
                            UserId = ObjectId.Parse(updatedId),
                            UserName = updatedName,
                            Description = $"Veículo alterado para {userStockUpdated.DeviceName} por: {updatedName}",
                            DateTime = DateTimeUtil.UtcNow
                        });
                        break;
                    case nameof(UserStock.ProviderId):
                        setTimeLine.Add(new UserStockTimeLine
                        {
                            UserId = ObjectId.Parse(updatedId),
                            UserName = updatedName,
                            Description = $"Fornecedor alterado para {userStockUpdated.ProviderName} por: {updatedName}",
                            DateTime = DateTimeUtil.UtcNow
                        });
                        break;
                    case nameof(UserStock.Status):
                        setTimeLine.Add(new UserStockTimeLine
                        {
                            UserId = ObjectId.Parse(updatedId),
                            UserName = updatedName,
                            Description = $"Situação alterado para {userStockUpdated.StatusFormatted} por: {updatedName}",
                            DateTime = DateTimeUtil.UtcNow
                        });
                        break;
                    case nameof(UserStock.Value):
                        setTimeLine.Add(new UserStockTimeLine
                        {
                            UserId = ObjectId.Parse(updatedId),
                            UserName = updatedName,
                            Description = $"Valor alterado para {userStockUpdated.ValueFormatted} por: {updatedName}",
                            DateTime = DateTimeUtil.UtcNow
                        });
                        break;
                    // The text shows LocalDateOfPurchase as dd/MM/yyyy HH:mm, or nothing when
                    // there is no purchase date.
                    case nameof(UserStock.DateOfPurchase):
                        setTimeLine.Add(new UserStockTimeLine
                        {
                            UserId = ObjectId.Parse(updatedId),
                            UserName = updatedName,
                            Description = $"Data da compra alterado para {(userStockUpdated.LocalDateOfPurchase.HasValue ? userStockUpdated.LocalDateOfPurchase.Value.ToString("dd/MM/yyyy HH:mm") : string.Empty)}" +
                                          $" por: {updatedName}",
                            DateTime = DateTimeUtil.UtcNow
                        });
                        break;
                    case nameof(UserStock.ReceiptNumber):
                        setTimeLine.Add(new UserStockTimeLine
                        {
                            UserId = ObjectId.Parse(updatedId),
                            UserName = updatedName,
                            Description = $"Numero da nota alterado para {userStockUpdated.ReceiptNumber} por: {updatedName}",
                            DateTime = DateTimeUtil.UtcNow
                        });
                        break;
                    case nameof(UserStock.Liters):
                        setTimeLine.Add(new UserStockTimeLine
                        {
                            UserId = ObjectId.Parse(updatedId),
                            UserName = updatedName,
                            Description = $"Litros alterado para {userStockUpdated.LitersFormatted} por: {updatedName}",
                            DateTime = DateTimeUtil.UtcNow
                        });
                        break;

                }
            }
        }

        return setTimeLine;
    }
}
