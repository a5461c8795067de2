/*
 * Keeps a latest-state document per Imei: a sync index, an attempt counter and the last login,
 * status and sync data. Each of the last three is wrapped in BelbeVikTracerLatestInner, so the
 * payload is stored together with the UTC time it applies to.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class BelbeVikTracerLatest
{
    [BsonId] public ObjectId Id { get; set; }

    [BsonRequired] public ulong Imei { get; set; }

    public uint? SyncIndex { get; set; }

    public byte? AttemptsGetNext { get; set; }

    public BelbeVikTracerLatestInner<BelbeVikLogin>? Login { get; set; }

    public BelbeVikTracerLatestInner<BelbeVikStatus>? Status { get; set; }

    public BelbeVikTracerLatestInner<BelbeVikSync>? Sync { get; set; }
}

public class BelbeVikTracerLatestInner<TData>
{
    /// <summary>
    /// The empty constructor keeps the type creatable without arguments, alongside the one that
    /// sets both values.
    /// </summary>
    public BelbeVikTracerLatestInner()
    {
    }

    public BelbeVikTracerLatestInner(DateTime when, TData data)
    {
        When = when;
        Data = data;
    }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime When { get; set; }
    
    /// <summary>
    /// This is left out of the stored document when null, so an entry can record just a time.
    /// </summary>
    [BsonIgnoreIfNull] public TData? Data { get; set; }
}
