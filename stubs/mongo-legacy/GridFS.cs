// Small replacement of the legacy MongoDB C# driver's GridFS API (the mongocsharpdriver package is not
// served), written for this project from its callers (ProposalProxy, UserFileProxy, IProposal, IUserFile),
// over the GridFSBucket of MongoDB.Driver 3.x.
using MongoDB.Bson;

namespace MongoDB.Driver.GridFS
{
  public class MongoGridFSCreateOptions
  {
    public ObjectId Id { get; set; }
  }

  public class MongoGridFS(IMongoDatabase database)
  {
    readonly GridFSBucket bucket = new(database);

    public MongoGridFSFileInfo Upload(Stream stream, string remoteFileName) =>
      new(bucket, bucket.UploadFromStream(remoteFileName, stream), remoteFileName);

    public MongoGridFSFileInfo Upload(Stream stream, string remoteFileName, MongoGridFSCreateOptions createOptions)
    {
      bucket.UploadFromStream(createOptions.Id, remoteFileName, stream);
      return new(bucket, createOptions.Id, remoteFileName);
    }

    /// <summary>The query runs against the files collection (fs.files).</summary>
    public MongoGridFSFileInfo FindOne(IMongoQuery query) => Find(query).FirstOrDefault();
    public MongoGridFSFileInfo FindOneById(ObjectId id) => FindOne(new QueryDocument("_id", id));
    public void Delete(IMongoQuery query)
    {
      foreach (var file in Find(query).ToList()) bucket.Delete(file.Id);
    }

    IEnumerable<MongoGridFSFileInfo> Find(IMongoQuery query) =>
      bucket.Find(new BsonDocumentFilterDefinition<GridFSFileInfo<ObjectId>>(MongoLegacyExtensions.Filter(query)))
        .ToEnumerable().Select(f => new MongoGridFSFileInfo(bucket, f.Id, f.Filename));
  }

  public class MongoGridFSFileInfo(GridFSBucket bucket, ObjectId id, string name)
  {
    public ObjectId Id => id;

    /// <summary>What is written replaces the file's contents (same id and name) when the stream is closed.</summary>
    public Stream OpenWrite() => new Writer(this);

    sealed class Writer(MongoGridFSFileInfo file) : MemoryStream
    {
      bool stored;
      protected override void Dispose(bool disposing)
      {
        if (disposing && !stored)
        {
          stored = true;
          file.Replace(ToArray());
        }
        base.Dispose(disposing);
      }
    }

    void Replace(byte[] contents)
    {
      bucket.Delete(id);
      bucket.UploadFromBytes(id, name, contents);
    }
  }
}
