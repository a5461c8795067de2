/*
 * Stores and reads checklist items in a MongoDB collection through the filter and update helpers
 * of MongoBaseNew, matching items by their Id or by the UserId that owns them.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class CheckListItemProxy : MongoBaseNew<CheckListItem>, ICheckListItem
    {
        public CheckListItemProxy()
            :base()
        {
        }

        /// <summary>
        /// Inserts the whole batch and returns the same list object it was given.
        /// </summary>
        public List<CheckListItem> InsertBulk(List<CheckListItem> checkList)
        {
            MongoInsert(checkList);
            return checkList;
        }

        /// <summary>
        /// Only Name, PictureIsRequired, ImageUri and Attachments are overwritten, so UserId and
        /// Order keep their stored values.
        /// </summary>
        public void Update(string id, CheckListItem checkList)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, id),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.Name, checkList.Name),
                                    mongoUpdate.Set(x => x.PictureIsRequired, checkList.PictureIsRequired),
                                    mongoUpdate.Set(x => x.ImageUri, checkList.ImageUri),
                                    mongoUpdate.Set(x => x.Attachments, checkList.Attachments)
                                    ));
        }

        public void Delete(string id)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, id));
        }

        public CheckListItem Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, id));
        }

        public List<CheckListItem> GetAll(string userId)
        {
            // The sort by Name happens in memory after the query returns.
            return MongoList(mongoFilter.Eq(x => x.UserId, userId)).OrderBy(i => i.Name).ToList();
        }
    }
}
