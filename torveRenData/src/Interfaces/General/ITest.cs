using _torveRen.Data.Proxies.General;
using MongoDB.Driver;

namespace _torveRen.Data.Interfaces.General
{
    public interface ITest
    {
        IAsyncCursor<ChangeStreamDocument<Test>> Watch(int client, ChangeStreamOptions options = null);
    }
}
