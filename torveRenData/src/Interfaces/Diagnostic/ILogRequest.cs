/*
 * Declares a single call that records a request's visitor id, URL, body and elapsed time.
 */
namespace _torveRen.Data.Interfaces.Diagnostic
{
    public interface ILogRequest
    {
        void Insert(string visitorId, string url, string body, long elapsedTime);
    }
}
