using _torveRen.Data.Framework.Context;
using _torveRen.Data.Proxies.Diagnostic;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;

namespace _torveRen.Tests;

/// <summary>
/// The library's own connections (MongoConnectionNew, XMongoRepository, the clone job) against the
/// MongoDB stand-in of stubs/mongo-server, with the local settings.
/// </summary>
public class MongoStandInTests
{
    internal static IMongoDatabase Database =>
        MongoConnectionNew.Instance.sessionHandle.Client.GetDatabase(MongoConnectionNew.Instance.mongoManager.Database);

    private static IMongoCollection<BsonDocument> NewCollection() => Database.GetCollection<BsonDocument>("StandIn" + Guid.NewGuid().ToString("N"));

    [Fact]
    public void The_X3_repository_runs_on_the_default_block_of_the_configured_environment()
    {
        using var repository = new XMongoRepository<BsonDocument>();
        var key = Guid.NewGuid().ToString("N");
        repository.Insert(new BsonDocument { { "key", key }, { "n", 1 } });

        Assert.Equal(MongoConnectionNew.Instance.mongoManager.Database, repository.Database.DatabaseNamespace.DatabaseName);
        Assert.Equal(1, repository.QueryFirstOrDefault(f => f.Eq("key", key))["n"].AsInt32);
    }

    [Fact]
    public void The_clone_job_watches_the_database_and_replays_insert_update_and_delete_into_the_dev_copy()
    {
        using var clone = new CloneDatabaseProxy();
        using var changes = clone.Watch(new ChangeStreamOptions { MaxAwaitTime = TimeSpan.FromMilliseconds(500) });
        var collection = NewCollection();
        var name = collection.CollectionNamespace.CollectionName;
        var id = ObjectId.GenerateNewId();
        var byId = new BsonDocument("_id", id);
        var copy = Database.Client.GetDatabase(Database.DatabaseNamespace.DatabaseName + "_Dev").GetCollection<BsonDocument>(name);

        collection.InsertOne(new BsonDocument { { "_id", id }, { "n", 1 } });
        var inserted = Next(changes, name, ChangeStreamOperationType.Insert);
        clone.Insert(name, inserted.FullDocument);
        collection.UpdateOne(byId, new BsonDocument("$set", new BsonDocument("n", 2)));
        clone.Update(name, id, Next(changes, name, ChangeStreamOperationType.Update).UpdateDescription);
        Assert.Equal(2, DataCoreTests.Until(() => copy.Find(byId).FirstOrDefault(), x => x?["n"] == 2)["n"].AsInt32);
        // An update that only removes a field sets nothing, and the copy is left as it is.
        collection.UpdateOne(byId, new BsonDocument("$unset", new BsonDocument("n", "")));
        clone.Update(name, id, Next(changes, name, ChangeStreamOperationType.Update).UpdateDescription);
        Assert.Equal(2, copy.Find(byId).First()["n"].AsInt32);

        clone.Delete(name, id);
        Assert.Equal(0, DataCoreTests.Until(() => copy.CountDocuments(byId), x => x == 0));
    }

    private static ChangeStreamDocument<BsonDocument> Next(IAsyncCursor<ChangeStreamDocument<BsonDocument>> changes, string collection, ChangeStreamOperationType type)
    {
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (DateTime.UtcNow < deadline && changes.MoveNext())
        {
            var change = changes.Current.FirstOrDefault(x => x.CollectionNamespace?.CollectionName == collection && x.OperationType == type);
            if (change != null)
                return change;
        }
        throw new TimeoutException($"no {type} on {collection}");
    }
}
