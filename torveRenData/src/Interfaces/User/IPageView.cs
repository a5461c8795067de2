/*
 * Declares recording and querying of PageView entries. Add stores one view with its user, area,
 * controller, action, timing and branch details. The reads return first or last access per user,
 * raw views over an Interval, or activity data for one user, for several users, or including
 * sub-users.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Proxies.User;

namespace _torveRen.Data.Interfaces.User;

public interface IPageView
{
    void Add(string userId, string userEmail, long code, string ip, string area, string controller, string action, DateTime start,
        DateTime end, int elapsedTime, string userAgent, string branchId, string branchName,
        string context = null, string simulationUserId = null);

    PageView GetFirstAccess(string userId);

    PageView GetLastAccess(string userId);

    /// <summary>
    /// Returns both dates per user id from a single call. Either date in the tuple can be null.
    /// </summary>
    Dictionary<string, (DateTime? FirstAccess, DateTime? LastAccess)> NewGetFirstAndLastAccess(IEnumerable<string> userIds);
    
    List<PageView> GetAll(List<string> usersId, Interval interval);

    List<PageViewActivityData> GetActivity(string userId, Interval interval);

    List<PageViewUserActivity> GetActivity(List<string> usersId, Interval interval);

    List<PageViewActivityData> GetActivityIncludingSubUsers(List<string> usersId, Interval interval);
}
