/*
 * Edits settings stored on the MongoDB User document: expense-filling flags, area-control macros,
 * two ordered lists (lead-time justifications grouped by their Delivered flag, and area-type
 * status steps), billing status, payment check date, permissions and password data. The settings
 * and list methods load the user with Get, change the object in memory, write only the changed
 * field with MongoUpdate, then block on UserCache.Update so the cache holds the same state. The
 * billing, permission and password methods write first and then reread the user with Get to
 * refresh the cache. Ordered lists are renumbered and sorted in memory before being written, so
 * stored order follows the Order values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Security;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.User;

public partial class UserProxy: MongoBaseNew<Common.Domain.User>, IUser
{
    public void UpdateExpenseFillingSetting(string userId, bool odometerIsOptional, bool providerIsOptional)
    {
        var user = Get(userId);
        // The setting object is created on first use so the flags can be assigned, and the whole
        // sub-document is then replaced with Set.
        if(user.ExpenseFillingSetting == null)
            user.ExpenseFillingSetting = new ExpenseFillingSetting();
            
        user.ExpenseFillingSetting.OdometerIsOptional = odometerIsOptional;
        user.ExpenseFillingSetting.ProviderIsOptional = providerIsOptional;
        
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.ExpenseFillingSetting, user.ExpenseFillingSetting));
        
        // Task.Run plus Wait runs the async cache update synchronously, after the database write,
        // and any failure surfaces as an AggregateException.
        Task.Run(async () => await UserCache.Update(user)).Wait();
    }
    
    public Common.Domain.User UpdateAreaControlSetting(string userId, List<KeyValuePair<int, string>> macros)
    {
        var user = Get(userId);

        // Both Macro and AreaGroupsId are initialized only when no setting exists; for an existing
        // setting only Macro is replaced and AreaGroupsId is kept.
        if(user.AreaControlSetting == null)
            user.AreaControlSetting = new AreaControlSetting
            {
                Macro = new List<KeyValuePair<int, string>>(),
                AreaGroupsId = new HashSet<string>()
            };

        // Macros are stored sorted by key, so keys 3, 1, 2 are saved as 1, 2, 3.
        user.AreaControlSetting.Macro = macros.OrderBy(x => x.Key).ToList();
        
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));
        
        Task.Run(async () => await UserCache.Update(user)).Wait();
        
        return user;
    }
    
    public Common.Domain.User NewJustification(string userId, int? order, bool delivered, string description)
    {
        var user = Get(userId);
        if (user.LeadTimeJustifications == null)
        {
            user.LeadTimeJustifications = new List<LeadTimeJustificationSettings>();
        }

        // This is a lazy query over the same list, so each ToList below re-reads it; the argument
        // for Add is built before Add runs, so the count there excludes the new item.
        var list = user.LeadTimeJustifications.Where(x => x.Delivered == delivered);
        // A given order within range opens a slot in the same Delivered group: with orders 1, 2, 3
        // and an insert at 2, the existing items become 1, 3, 4. An order beyond the count shifts
        // nothing and is used as given.
        if (order != null && order <= list.ToList().Count)
        {
            foreach (var item in list)
            {
                if (item.Order >= order)
                {
                    item.Order++;
                }
            }
        }
        
        user.LeadTimeJustifications.Add(new LeadTimeJustificationSettings()
        {
            Id = ObjectId.GenerateNewId(),
            Delivered = delivered,
            Order = order ?? list.ToList().Count,
            Description = description
        });
        
        // The assignment inside Set also stores the sorted list on the user, so the cache and
        // return value match the database, with Delivered false items before true, each group by
        // Order.
        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(user.ID_String)),
            mongoUpdate.Set(x => x.LeadTimeJustifications, user.LeadTimeJustifications =
                user.LeadTimeJustifications.OrderBy(x => x.Delivered).ThenBy(x => x.Order).ToList())
        );
        
        Task.Run(async () => await UserCache.Update(user)).Wait();

        return user;
    }
    
    public Common.Domain.User AddAreaTypeStatusFlow(string userId, string name, int? order)
    {
        var user = Get(userId);

        if (user.AreaTypeStatusFlow == null)
        {
            user.AreaTypeStatusFlow = new List<AreaTypeStatus>();
        }

        // Unlike justifications, every step in the flow shifts, since the list has no grouping.
        if (order != null && order <= user.AreaTypeStatusFlow.Count)
        {
            foreach (var item in user.AreaTypeStatusFlow)
            {
                if (item.Order >= order)
                {
                    item.Order++;
                }
            }
        }

        user.AreaTypeStatusFlow.Add(new AreaTypeStatus()
        {
            Id = ObjectId.GenerateNewId(),
            Name = name,
            Order = order ?? user.AreaTypeStatusFlow.Count
        });
        
        // The helper sorts by Order, persists the list and refreshes the cache.
        return UpdateAreaTypeStatusFlow(user);
    }
    
    public Common.Domain.User RemoveAreaTypeStatusFlow(string userId, string id)
    {
        var user = Get(userId);

        if (user.AreaTypeStatusFlow == null)
        {
            return user;
        }

        // The id is compared against the string form of each ObjectId.
        var item = user.AreaTypeStatusFlow.FirstOrDefault(x => x.Id.ToString() == id);
        var order = item?.Order ?? -1;

        // Steps after the removed one move down by one to close the gap, so orders 1, 2, 3 with 2
        // removed become 1, 2.
        foreach (var areaType in user.AreaTypeStatusFlow)
        {
            if (areaType.Order > order)
            {
                areaType.Order--;
            }
        }
        
        user.AreaTypeStatusFlow.RemoveAll(x => x.Id.ToString() == id);
        
        return UpdateAreaTypeStatusFlow(user);
    }
    
    
    public Common.Domain.User DeleteJustification(string userId, string id)
    {
        var user = Get(userId);

        // Matching uses Contains, so a step matches when its Id string appears anywhere in id;
        // with no match the user is returned without any write.
        if (user.LeadTimeJustifications is null ||
            user.LeadTimeJustifications.FirstOrDefault(x => id.Contains(x.Id.ToString())) is null)
        {
            return user;
        }

        var justification = user.LeadTimeJustifications.FirstOrDefault(x => id.Contains(x.Id.ToString()));

        // Only justifications in the same Delivered group as the removed one are renumbered.
        foreach (var item in user.LeadTimeJustifications.Where(
                     x => x.Delivered == justification?.Delivered))
        {
            if (item.Order > justification?.Order)
            {
                item.Order--;
            }
        }

        user.LeadTimeJustifications.RemoveAll(x => id.Contains(x.Id.ToString()));
        // Sorted here as well so the saved list and the returned user share the
        // Delivered-then-Order order.
        user.LeadTimeJustifications = user.LeadTimeJustifications.OrderBy(x => x.Delivered).ThenBy(x => x.Order).ToList();

        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(user.ID_String)),
            mongoUpdate.Set(x => x.LeadTimeJustifications, user.LeadTimeJustifications));

        Task.Run(async () => await UserCache.Update(user)).Wait();

        return user;
    }

    
    public Common.Domain.User ReorderAreaTypeStatusFlow(string userId, string id, int order, string rename = "")
    {
        var user = Get(userId);

        if (user.AreaTypeStatusFlow == null)
        {
            return user;
        }

        // First throws InvalidOperationException when no step has this id.
        var item = user.AreaTypeStatusFlow.First(x => x.Id.ToString() == id);

        if (!string.IsNullOrEmpty(rename))
        {
            item.Name = rename;
        }
        
        // This also throws when no step currently holds the target order.
        var itemToReorder = user.AreaTypeStatusFlow.First(x => x.Order == order);
        // The holder of the target order moves one step toward the moved item, which can leave two
        // equal orders; the stable sort and the renumbering below resolve it. Example: A1 B2 C3 D4
        // with D moved to 2 gives B3, D2, then the sort yields A, D, B, C.
        itemToReorder.Order += item.Order > order ? 1 : -1;
        item.Order = order;
        user.AreaTypeStatusFlow = user.AreaTypeStatusFlow.OrderBy(x => x.Order).ToList();
        
        // Orders are rewritten as consecutive numbers starting at 1 whatever they were before.
        for (var i = 0; i < user.AreaTypeStatusFlow.Count; i++)
        {
            user.AreaTypeStatusFlow[i].Order = i + 1;
        }
        
        return UpdateAreaTypeStatusFlow(user);
    }

    public Common.Domain.User SaveJustification(string userId, string id, int? order, bool delivered, string description)
    {
        var user = Get(userId);

        if (user.LeadTimeJustifications is null)
        {
            return user;
        }

        // First throws when no justification has this id.
        var justification = user.LeadTimeJustifications.First(x => x.Id.ToString() == id);

        // An empty description leaves the existing text unchanged.
        if (!string.IsNullOrEmpty(description))
        {
            justification.Description = description;
        }

        var list = user.LeadTimeJustifications.Where(x => x.Delivered == justification.Delivered);


        // Items between the old and new positions shift one step toward the vacated slot. Moving 4
        // to 2 turns 2 and 3 into 3 and 4; moving 1 to 3 turns 2 and 3 into 1 and 2. The moved
        // item itself never meets the strict bounds.
        if (order != null && order != justification.Order)
        {
            foreach (var item in list)
            {
                if (item.Order >= order && item.Order < justification.Order ||
                    item.Order <= order && item.Order > justification.Order)
                {
                    item.Order += order > justification.Order ? -1 : 1;
                }
            }
        }

        // A null order keeps the current position, so only the description can change.
        justification.Order = order ?? justification.Order;

        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(user.ID_String)),
            mongoUpdate.Set(x => x.LeadTimeJustifications,
                user.LeadTimeJustifications = user.LeadTimeJustifications.OrderBy(x => x.Delivered).ThenBy(x => x.Order).ToList()));

        Task.Run(async () => await UserCache.Update(user)).Wait();

        return user;
    }

    /// <summary>
    /// Callers must set Order values first, as this only sorts by them before writing.
    /// </summary>
    private Common.Domain.User UpdateAreaTypeStatusFlow(Common.Domain.User user)
    {
        user.AreaTypeStatusFlow = user.AreaTypeStatusFlow.OrderBy(x => x.Order).ToList();

        MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(user.ID_String)), mongoUpdate.Set(x => x.AreaTypeStatusFlow, user.AreaTypeStatusFlow));
        
        Task.Run(async () => await UserCache.Update(user)).Wait();
        
        return user;
    }

    public void UpdateBillStatus(string userId, string ticketId, EnumUserBillStatus status, DateTime billDueDate)
    {
        // An empty ticketId stores a null BillTicketId; all three fields change in one update.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.BillTicketId, string.IsNullOrEmpty(ticketId) ? default(ObjectId?) : ObjectId.Parse(ticketId)),
                mongoUpdate.Set(x => x.BillStatus, status.ToInt()),
                mongoUpdate.Set(x => x.BillDueDate, billDueDate)
            )
        );

        // The user is reread after the write so the cache gets the stored values.
        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }
    
    public void UpdateLastCheckPayment(string userId, DateTime date)
    {
        // The date is converted to UTC before it is stored.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.LastCheckPayment, DateTimeUtil.ToUtc(date))
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }
    
    public void UpdateOnlyPermissions(string userId, List<EnumPermission> permissions)
    {
        // RefreshLogin is set to true in the same update as the new permissions.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Permissions, permissions),
                mongoUpdate.Set(x => x.RefreshLogin, true)
            )
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }
    
    public void UpdatePermissions(string userId, EnumPrivilege privilege, List<EnumPermission> permissions)
    {
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Privileges, privilege),
                mongoUpdate.Set(x => x.Permissions, permissions),
                mongoUpdate.Set(x => x.RefreshLogin, true)
            )
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();

        // After the user entry is refreshed, all cached employee entries are cleared as well.
        Task.Run(async () => await UserCache.RemoveAllEmployees()).Wait();
    }

    public void UpdatePassword(string userId, string newPassword, string oldPassword)
    {
        // The new password is trimmed before encryption and the old one is not; AddToSet adds the
        // encrypted old password to History only if that value is not already in the array, and
        // LastChange takes the current UTC time.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Password, Cryptography.Encrypt(newPassword.Trim())),
                mongoUpdate.Set(x => x.PasswordSecurity.LastChange, DateTimeUtil.UtcNow),
                mongoUpdate.AddToSet(x => x.PasswordSecurity.History, Cryptography.Encrypt(oldPassword))
            )
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }

    public void UpdatePasswordSecurity(string userId, PasswordSecurity passwordSecurity)
    {
        // The whole PasswordSecurity sub-document is replaced, so any field missing from the
        // argument is lost.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
            mongoUpdate.Set(x => x.PasswordSecurity, passwordSecurity)
        );

        Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
    }
}
