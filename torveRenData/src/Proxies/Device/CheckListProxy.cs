/*
 * Persists checklists in MongoDB, keyed by ObjectId values parsed from the string ids that callers
 * pass. Deletion is soft and only sets IsDeleted. Because of this, both GetAll methods still
 * return deleted checklists, while GetAllTotalSpan leaves them out. ReorderCheckList builds on Get
 * and Update: it reads the document, moves one item inside its Items list and writes the whole
 * list back.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device
{
    public class CheckListProxy : MongoBaseNew<CheckList>, ICheckList
    {
        public CheckListProxy()
            :base()
        {
        }

        public CheckList Add(CheckList checkList)
        {
            MongoInsert(checkList);
            return checkList;
        }

        /// <summary>
        /// Rewrites every listed field from checkList, including the whole Items array. IsDeleted
        /// is not part of the update, so a soft-deleted checklist stays deleted.
        /// </summary>
        public void Update(string id, CheckList checkList)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.GroupsId, checkList.GroupsId),
                                    mongoUpdate.Set(x => x.DriverGroupsId, checkList.DriverGroupsId),
                                    mongoUpdate.Set(x => x.Items, checkList.Items),
                                    mongoUpdate.Set(x => x.Name, checkList.Name),
                                    mongoUpdate.Set(x => x.Periodicity, checkList.Periodicity),
                                    mongoUpdate.Set(x => x.PhotoIsRequired, checkList.PhotoIsRequired),
                                    mongoUpdate.Set(x => x.OdometerIsRequired, checkList.OdometerIsRequired),
                                    mongoUpdate.Set(x => x.CanHaveMultiChecklist, checkList.CanHaveMultiChecklist),
                                    mongoUpdate.Set(x => x.BoolDeletedOldChecklist, checkList.BoolDeletedOldChecklist),
                                    mongoUpdate.Set(x => x.PeriodicityType, checkList.PeriodicityType),
                                    mongoUpdate.Set(x => x.TimeOfDay, checkList.TimeOfDay),
                                    mongoUpdate.Set(x => x.DayOfWeek, checkList.DayOfWeek),
                                    mongoUpdate.Set(x => x.UserId, checkList.UserId),
                                    mongoUpdate.Set(x => x.BoolAutomaticCompletion, checkList.BoolAutomaticCompletion),
                                    mongoUpdate.Set(x => x.BoolAutomaticOdometer, checkList.BoolAutomaticOdometer),
                                    mongoUpdate.Set(x => x.AlertForAutomaticOdometer, checkList.AlertForAutomaticOdometer),
                                    mongoUpdate.Set(x => x.DeviceType, checkList.DeviceType),
                                    mongoUpdate.Set(x => x.DeviceSubType, checkList.DeviceSubType),
                                    mongoUpdate.Set(x => x.UpdateUserID, checkList.UpdateUserID),
                                    mongoUpdate.Set(x => x.UpdateUserName, checkList.UpdateUserName)
                                    ));
        }

        /// <summary>
        /// Marks the document as deleted and records who did it, instead of removing the document.
        /// </summary>
        public void Delete(string id, string updateUserID, string updateUserName)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.IsDeleted, true),
                                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                                    ));
        }

        public CheckList Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<CheckList> GetAll(string userId)
        {
            // CreationTime comes from the timestamp stored inside each ObjectId, so the list runs
            // from oldest to newest by insert time.
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))).OrderBy(c => c.Id.CreationTime).ToList();
        }

        public List<CheckList> GetAll()
        {
            return MongoList(mongoFilter.Empty).OrderBy(c => c.UserId).ToList();
        }

        public long GetAllTotalSpan(string userId)
        {
            // Ne against true also matches documents that have no IsDeleted field.
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                                              mongoFilter.Ne(x => x.IsDeleted, true)));
        }

        /// <summary>
        /// Moves item id to position order and renumbers all items 1..n. Returns null when the
        /// checklist does not exist.
        /// </summary>
        public CheckList ReorderCheckList(string checkListId, string id, int order, string rename = "")
        {
            CheckList checkList = Get(checkListId);

            if (checkList == null)
            {
                return checkList;
            }

            // First throws InvalidOperationException when no item has this id, or, below, when no
            // item holds the target order.
            CheckListItem itemCurrent = checkList.Items.First(x => x.Id.ToString() == id);
            if (!string.IsNullOrEmpty(rename))
            {
                itemCurrent.Name = rename;
            }
            CheckListItem itemToOutOrder = checkList.Items.First(x => x.Order == order);
            // The item at the target spot shifts one step toward the moved item's old spot. For
            // example, with Orders 1-4, moving the item at 4 to 2 sets the old item 2 to 3 and the
            // moved item to 2. The stable sort keeps the old 2 ahead of the old 3, and renumbering
            // gives old1, moved, old2, old3. When order already equals the item's own order, both
            // variables point to the same item and nothing changes.
            itemToOutOrder.Order = itemToOutOrder.Order + (itemCurrent.Order > order ? 1 : -1);
            itemCurrent.Order = order;
            checkList.Items = checkList.Items.OrderBy(x => x.Order).ToList();
            for (int i = 0; i < checkList.Items.Count; i++)
            {
                checkList.Items[i].Order = i + 1;
            }
            // Update writes every other field back as it was read, so only the item order and
            // names change.
            this.Update(checkListId, checkList);
            return checkList;
        }
    }
}
