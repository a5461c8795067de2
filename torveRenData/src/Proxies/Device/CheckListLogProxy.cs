/*
 * Appends checklist log entries to MongoDB and lists the entries whose CheckListId equals the
 * given id, parsed as an ObjectId.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device
{
    public class CheckListLogProxy : MongoBaseNew<CheckListLog>, ICheckListLog
    {
        public CheckListLogProxy()
            : base()
        {
        }

        public CheckListLog Add(CheckListLog checkList)
        {
            MongoInsert(checkList);
            return checkList;
        }

        public List<CheckListLog> GetAll(string checkListId)
        {
            // ObjectId.Parse throws on a string that is not a valid ObjectId.
            return MongoList(mongoFilter.Eq(x => x.CheckListId, ObjectId.Parse(checkListId)));
        }
    }
}
