/*
 * Turns a list of item names into that user's checklist items. Stored items with a matching name
 * are reused and the other names are inserted as new items. The result is sorted and numbered from
 * 1.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device
{
    public static class CheckListItemProxyExtension
    {
        public static List<CheckListItem> UpdateListItems(string userId, List<string> listNames, ICheckListItem checkListItemProxy, CheckList? checkList = null)
        {
            var itemSorted = new List<CheckListItem>();
            var itemToCreate = new List<CheckListItem>();
            var items = checkListItemProxy.GetAll(userId);
            if (checkList != null)
            {
                // Items missing from the given checklist get int.MaxValue, so they sort after the
                // items that the checklist already places.
                items.ForEach(x => x.Order = checkList.Items.FirstOrDefault(i => i.Id == x.Id)?.Order ?? int.MaxValue);
            }
            foreach (var name in listNames)
            {
                // The incoming name is trimmed before the exact match, but stored names are
                // compared as they are.
                var item = items.FirstOrDefault(x => x.Name == name.Trim());

                if (item != null)
                {
                    itemSorted.Add(item);
                    continue;
                }

                itemToCreate.Add(new CheckListItem(userId, name.Trim()));
            }

            if (itemToCreate.Any())
            {
                itemSorted.AddRange(checkListItemProxy.InsertBulk(itemToCreate));
            }

            int order = 1;
            itemSorted = itemSorted.OrderBy(x => x.Order).ThenBy(x => x.Name).ToList();
            // Renumbers the items 1..n in sorted order. For example, stored Orders 5 and 2 become
            // 2 and 1. The new numbers are not saved here.
            itemSorted.ForEach(x => x.Order = order++);

            return itemSorted;
        }

    }
}
