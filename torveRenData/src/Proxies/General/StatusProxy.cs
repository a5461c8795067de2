/*
 * Saves a timestamped list of status info per status type and returns the most recently saved
 * entry for a given type.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Driver;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.General
{
    public class StatusProxy : MongoBaseNew<Status>, IStatus
    {
        #region Constructor
        public StatusProxy() : base(false, true, false, false, false)
        {
            doUseTempCollection = false;
        }
        #endregion

        #region Methods
        public void Insert(EnumStatusType type, List<StatusInfo> list)
        {
            MongoInsert(new Status()
            {
                Type = type,
                CreationTime = DateTimeUtil.UtcNow,
                List = list
            });
        }

        public Status GetLast(EnumStatusType type)
        {
            // Sorting by Id descending puts the newest entry first, because driver-generated
            // ObjectIds begin with their creation time.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Type, type), mongoSort.Descending(x => x.Id), false, true);
        }
        #endregion
    }
}
