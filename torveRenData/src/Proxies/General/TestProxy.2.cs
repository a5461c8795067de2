/*
 * Opens a change stream on the Test collection and defines the shape of the documents it holds.
 */
using _torveRen.Data.Framework.Context;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.General
{
    public class TestProxy : MongoBaseNew<Test>, ITest
    {
        #region Constructor
        public TestProxy() : base(true, false, true, true, false) { }
        #endregion

        #region Methods
        public IAsyncCursor<ChangeStreamDocument<Test>> Watch(int client, ChangeStreamOptions options = null)
        {
            // The empty filter passes every change event through. The caller owns the returned
            // cursor and is responsible for disposing it.
            return MongoWatch(mongoChangeFilterFilter.Empty, options);
        }
        #endregion
    }

    public class Test
    {
        public ObjectId Id { get; set; }
        public int Client { get; set; }
        public int Index { get; set; }
    }
}
