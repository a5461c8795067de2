/*
 * Declares storage of live-stream usage records keyed by user, year and month. Update sets
 * totalTimeSpent alone, and GetAll accepts a null month.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface ILiveStreamUsage
    {
        LiveStreamUsage Get(string id);
        LiveStreamUsage Get(string userId, int year, int month);
        List<LiveStreamUsage> GetAll(string userId, int year, int? month);
        void Insert(LiveStreamUsage liveStreamUsage);
        void Update(string id, long totalTimeSpent);
        void Delete(string id);
    }
}
