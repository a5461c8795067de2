/*
 * Stores each user's macros as named groups of MacroItems and enforces two rules on every Add and
 * Update: group names are unique per user, and an item code appears only once across all of that
 * user's groups. Each write first runs VerifyExistence against the user's current groups, then
 * writes to Mongo, then awaits UserCache.RemoveAllMacros and blocks until it finishes.
 * UpdateSpecialMacro and UpdateGroup change items in memory and save each touched group through
 * Update. Because of this, they pass through the same checks and the same cache clearing.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class MacroProxy : MongoBaseNew<Macro>, IMacro
{
    public MacroProxy() : base(true, true, true, true, false)
    {
    }

    #region Public Methods

    public string Add(string userId, string name, string icon, List<MacroItem> items)
    {
        var error = "";
        // Null entries are dropped first, because VerifyExistence reads item.Code and would throw
        // on a null item.
        items.RemoveAll(item => item == null);
        // "0" never equals a 24-character ObjectId string, so no existing group is excluded from
        // the checks. An empty return means success.
        if (VerifyExistence(userId, name, items, "0", out error))
            return error;

        var newGroup = new Macro
        {
            UserId = ObjectId.Parse(userId),
            Name = name,
            Icon = icon,
            Items = items
        };
        MongoInsert(newGroup);
        Task.Run(async () =>
        {
            await UserCache.RemoveAllMacros();
        }).Wait();
        
        return "";
    }


    public string Update(string userId, string macroId, string name, string icon, List<MacroItem> items)
    {
        var error = "";
        items.RemoveAll(item => item == null);
        if (VerifyExistence(userId, name, items, macroId, out error))
            return error;

        // The filter matches only on macroId; userId is used only by the name and code checks.
        MongoUpdateOne(mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(macroId))), mongoUpdate.Combine
        (
            mongoUpdate.Set(x => x.Name, name),
            mongoUpdate.Set(x => x.Icon, icon),
            mongoUpdate.Set(x => x.Items, items)
        ));
        Task.Run(async () =>
        {
            await UserCache.RemoveAllMacros();
        }).Wait();
        
        return "";
    }

    public string UpdateSpecialMacro(string userId, int? macroCode, int journeyEvent)
    {
        var macros = GetAll(userId);

        var newMacro = macroCode != null
            ? macros.FirstOrDefault(x => x.Items.Select(y => y.Code).Contains(macroCode.Value))
            : new Macro();
        // With journeyEvent 0, an item with no button counts as 0 and can be matched here, but the
        // loop below clears only items whose button has a value.
        var oldMacro = macros.FirstOrDefault(x => x.Items.Select(y => y.JourneyButton?.ToInt() ?? 0).Contains(journeyEvent)) ?? new Macro();

        // Clearing runs before assigning. If the old and new items share a macro, the list object
        // then already lacks the old button when it is saved a second time.
        if (oldMacro.Items != null)
            foreach (var macro in oldMacro.Items)
                if (macro.JourneyButton.HasValue)
                    if (macro.JourneyButton.Value.ToInt() == journeyEvent)
                    {
                        macro.JourneyButton = null;
                        // The whole item list is saved once for each matching item, and oldMacro's
                        // own id is excluded from the checks.
                        Update(userId, oldMacro.Id.ToString(), oldMacro.Name, oldMacro.Icon, oldMacro.Items);
                    }

        if (newMacro?.Items != null)
        {
            foreach (var macro in newMacro.Items)
            {
                // Comparing an int with a null macroCode is false, so nothing is assigned when
                // macroCode is null.
                if (macro.Code == macroCode)
                {
                    macro.JourneyButton = (JourneyToMacro)journeyEvent;
                    // Only the first item with the code gets the button.
                    break;
                }
            }

            Update(userId, newMacro.Id.ToString(), newMacro.Name, newMacro.Icon, newMacro.Items);
        }
        Task.Run(async () =>
        {
            await UserCache.RemoveAllMacros();
        }).Wait();
        
        return "";
    }

    public List<Macro> GetAll(string userId)
    {
        // ObjectId.Parse throws FormatException on a malformed userId.
        return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), null).ToList();
    }

    public List<Macro> GetAll()
    {
        return MongoList(mongoFilter.Empty, null).ToList();
    }

    public Macro Get(string macroId)
    {
        // Returns null when no macro has this id.
        return
            MongoList(mongoFilter.Eq(x => x.Id, ObjectId.Parse(macroId)), null).FirstOrDefault();
    }

    public void Delete(string macroId)
    {
        MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(macroId)));
        Task.Run(async () =>
        {
            await UserCache.RemoveAllMacros();
        }).Wait();
    }


    public void UpdateGroup(string userId, int macroCode, string newGroupId)
    {
        var macros = GetAll(userId);
        var group = macros.FirstOrDefault(x => x.Items.Select(y => y.Code).Contains(macroCode));

        if (group == null)
            return;

        // Exits when the target id is not one of this user's macros.
        if (macros.All(x => x.Id.ToString() != newGroupId))
            return;

        var item = group?.Items.FirstOrDefault(x => x.Code == macroCode);
        group?.Items.RemoveAll(x => x.Code == macroCode);
        // The source group is saved first. This way the later Update of the target no longer finds
        // the moved code in another group and does not reject it as a duplicate.
        Update(userId, group.Id.ToString(), group.Name, group.Icon, group.Items);

        var newGroup = macros.FirstOrDefault(x => x.Id.ToString() == newGroupId);
        newGroup?.Items.Add(item);
        Update(userId, newGroupId, newGroup?.Name, newGroup?.Icon, newGroup?.Items);
        Task.Run(async () =>
        {
            await UserCache.RemoveAllMacros();
        }).Wait();
    }

    #endregion

    #region Private Methods

    private bool VerifyExistence(string userId, string groupName, List<MacroItem> items, string groupMacroId, out string error)
    {
        error = "";
        // The group being edited is excluded by id, so it can keep its own name and codes.
        var groups = GetAll(userId).Where(x => x.Id.ToString() != groupMacroId).ToList();
        var foundGroup = groups.FirstOrDefault(x => x.Name == groupName);
        if (foundGroup != null)
        {
            error = "Nome do grupo já existe";
            return true;
        }

        var foundItems = groups.SelectMany(x => x.Items).ToList();
        foundItems.RemoveAll(item => item == null);
        // Items with codes [5, 5] fail here before any other group is compared.
        if (items.GroupBy(a => a.Code).Any(a => a.Count() > 1))
        {
            error = "Existem macros com código repetido dentro deste grupo";
            return true;
        }

        foreach (var item in items)
        {
            // Code 7 already held by another group of the user returns a message naming 7.
            var foundItem = foundItems.FirstOrDefault(x => x.Code == item.Code);
            if (foundItem != null)
            {
                error = $"A macro com o código {item.Code} já existe";
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Maintenance

    /// <summary>
    /// Creates no indexes for this collection.
    /// </summary>
    internal void CreateIndexes()
    {
    }

    #endregion
}
