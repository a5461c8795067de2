/*
 * Writes one request log entry as a LogRequest document, stamped with its creation time, through
 * the Mongo base class.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Diagnostic;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Diagnostic;

public class LogRequestProxy : MongoBaseNew<LogRequest>, ILogRequest
{
    public LogRequestProxy() : base(true, true, true, true, false)
    {
    }

    public void Insert(string visitorId, string url, string body, long elapsedTime)
    {
        // Null or empty visitorId becomes null; any other value must be a valid ObjectId string,
        // or Parse throws.
        LogRequest logRequest = new() {
            VisitorId = string.IsNullOrEmpty(visitorId) ? null : ObjectId.Parse(visitorId), Url = url, Body = body,
            ElapsedTime = elapsedTime
        };
        logRequest.CreationTime = DateTimeUtil.UtcNow;

        MongoInsert(logRequest, null);
    }
}
