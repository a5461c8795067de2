/*
 * Stores device log entries in MongoDB and keeps, for each Imei, one summary document in a
 * separate latest collection, which Add upserts after each insert. Readers query the log by Imei
 * using time ranges or Package.Index ranges, either as typed entities or as a raw BsonDocument
 * cursor. The summary document also holds a sync index and an attempt counter, which
 * GetLastSyncIndex and SetLastSyncIndex read and write. Malformed packages and flow records go to
 * their own collections, each held by a repository that is built on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

public class BelbeVikTracerLogProxy : XMongoRepository<BelbeVikTracerLog>, IBelbeVikTracerLog
{
    /// <summary>
    /// Each side repository is created only when its property is first read, so a proxy that only
    /// writes logs never builds the other two.
    /// </summary>
    private readonly Lazy<XMongoRepository<BelbeVikTracerLatest>> _lazyLatestRepository;
    private readonly Lazy<XMongoRepository<BelbeVikTracerNotInCompliance>> _lazyNotInComplianceRepository;
    private readonly Lazy<XMongoRepository<BelbeVikFlowLog>> _lazyFlowLogRepository;
    public BelbeVikTracerLogProxy() : base()
    {
        _lazyLatestRepository = new Lazy<XMongoRepository<BelbeVikTracerLatest>>(() => new XMongoRepository<BelbeVikTracerLatest>(false, true));
        _lazyNotInComplianceRepository = new Lazy<XMongoRepository<BelbeVikTracerNotInCompliance>>(() => new XMongoRepository<BelbeVikTracerNotInCompliance>(false, true));
        _lazyFlowLogRepository = new Lazy<XMongoRepository<BelbeVikFlowLog>>(() => new XMongoRepository<BelbeVikFlowLog>(false, true));
    }
    private XMongoRepository<BelbeVikTracerLatest> LatestRepository => _lazyLatestRepository.Value;
    private XMongoRepository<BelbeVikTracerNotInCompliance> NotInComplianceRepository => _lazyNotInComplianceRepository.Value;
    private XMongoRepository<BelbeVikFlowLog> FlowLogRepository => _lazyFlowLogRepository.Value;

    /// <summary>
    /// Writes the log, then upserts the latest document for its Imei. Each package part that is
    /// present replaces its slot, stamped with the log's DateTime, and absent parts keep their
    /// earlier values. For example, a log that carries only Status updates Latest.Status and leaves
    /// Login and Sync from previous logs.
    /// </summary>
    public void Add(BelbeVikTracerLog log, ushort? currentIndex = null)
    {
        Insert(log);
        
        var imei = log.Imei;
        var dt = log.DateTime;
        
        var login = log.Package?.Login;
        var status = log.Package?.Status;
        var sync = log.Package?.Sync;
        
        
        // SetOnInsert writes Imei only when the upsert creates the document; for existing
        // documents the Imei filter already guarantees it matches.
        var update = LatestRepository.UpdateBuilder
            .SetOnInsert(last => last.Imei, imei);
        
        if(login != null)
            update = update.Set(latest => latest.Login, new BelbeVikTracerLatestInner<BelbeVikLogin>(dt, login));
        if(status != null)
            update = update.Set(latest => latest.Status, new BelbeVikTracerLatestInner<BelbeVikStatus>(dt, status));
        if(sync != null)
            update = update.Set(latest => latest.Sync, new BelbeVikTracerLatestInner<BelbeVikSync>(dt, sync));
        
        // A supplied index is widened to uint and resets AttemptsGetNext to 0, so recording a new
        // index restarts the attempt count.
        if (currentIndex != null)
        {
            update = update
                .Set(latest => latest.SyncIndex, (uint?) currentIndex)
                .Set(latest => latest.AttemptsGetNext, (byte?) 0);
        }
        
        FilterDefinition<BelbeVikTracerLatest> lsFilterDefinition = LatestRepository.Filter.Eq(last => last.Imei, log.Imei);
        // IsUpsert makes the first log of a device create its latest document.
        LatestRepository.Update(lsFilterDefinition, update, new UpdateOptions {IsUpsert = true});
    }

    public BelbeVikTracerLatest GetLatest(ulong imei)
    {
        return LatestRepository.QueryFirstOrDefault(builder => builder.Eq(x => x.Imei, imei));
    }

    /// <summary>
    /// Imeis that have no latest record are absent from the returned list rather than present as
    /// nulls.
    /// </summary>
    public List<BelbeVikTracerLatest> GetLatest(List<ulong> nImei)
    {
        return LatestRepository.Query(builder => builder.In(x => x.Imei, nImei));
    }

    /// <summary>
    /// Both interval bounds are inclusive here, whereas the raw queries further down exclude the
    /// end.
    /// </summary>
    public List<BelbeVikTracerLog> GetAll(ulong imei, Interval interval)
    {
        return Query(Filter.And(
                Filter.Eq(x => x.Imei, imei),
                Filter.Gte(x => x.DateTime, interval.Start),
                Filter.Lte(x => x.DateTime, interval.End)
            ),
            Sort.Ascending(x => x.DateTime)
        );
    }

    /// <summary>
    /// Leaves out Raw and Package.Data to keep results small and takes only entries that have
    /// Package.Index. The fetched list is then ordered by Package.Index in memory, not by time.
    /// </summary>
    public List<BelbeVikTracerLog> GetAllWithoutData(ulong imei, Interval interval)
    {
        var fields = new ProjectionDefinitionBuilder<BelbeVikTracerLog>().Exclude(x => x.Raw).Exclude(x => x.Package.Data);
        var filter = Filter.And(
            Filter.Eq(x => x.Imei, imei),
            Filter.Gte(x => x.DateTime, interval.Start),
            Filter.Lte(x => x.DateTime, interval.End),
            Filter.Exists(x=>x.Package.Index, true)
        );
        return Query(filter, projection:fields).OrderBy(x => x.Package.Index).ToList();
    }

    /// <summary>
    /// Pages through entries newest DateTime first, then reorders the page by Package.Index in
    /// memory. Tcp keeps entries with an index. Udp keeps entries whose Package.Data is null or
    /// missing, because a MongoDB equality test on null matches both cases.
    /// </summary>
    public List<BelbeVikTracerLog> GetLatest(ulong imei, int currentPage, int pageSize, string typeMessage = "All")
    {
        FilterDefinition<BelbeVikTracerLog> fil = null;
        switch (typeMessage)
        {
            case "All":
                fil = Filter.And(
                    Filter.Eq(x => x.Imei, imei));
                break;
            case "Tcp":
                fil = Filter.And(
                    Filter.Eq(x => x.Imei, imei),
                    Filter.Exists(x=>x.Package.Index, true));
                break;
            case "Udp":
                fil = Filter.And(
                    Filter.Eq(x => x.Imei, imei),
                    Filter.Eq(x=>x.Package.Data, null));
                break;
        }


        SortDefinition<BelbeVikTracerLog> srt = Sort.Descending(x=>x.DateTime);
        Paging pg = new Paging(currentPage, pageSize);      
        return  Query(fil, srt, pg).OrderBy(x => x.Package.Index).ToList();
        
    }
    
    /// <summary>
    /// The index range is inclusive at both ends, so 5 to 7 returns indexes 5, 6 and 7. Results are
    /// sorted by DateTime, not by index.
    /// </summary>
    public List<BelbeVikTracerLog> GetAll(ulong imei, uint beginIndex, uint endIndex)
    {
        var fil = Filter.And
        (
            Filter.Eq(x => x.Imei, imei),
            Filter.Exists(x => x.Package.Index, exists: true),
            Filter.Gte(x => x.Package.Index, beginIndex),
            Filter.Lte(x => x.Package.Index, endIndex)
        );
        var srt = Sort.Ascending(x => x.DateTime);
        return Query(fil, srt);
    }

    /// <summary>
    /// Reads the raw collection by name, so the name must match the collection that stores
    /// BelbeVikTracerLog. The end bound is exclusive. BatchSize 1 fetches one document per
    /// round trip, which keeps memory low for large Raw fields.
    /// </summary>
    public IAsyncCursor<BsonDocument> GetAllRawWithData(ulong imei, DateTime begin, DateTime end)
    {
        var filB = Builders<BsonDocument>.Filter;
        var projB = Builders<BsonDocument>.Projection;
        return Database
            .GetCollection<BsonDocument>("BelbeVikTracerLog")
            .Find(filB.And(
                    filB.Eq("Imei", imei),
                    filB.Exists("Package.Index"),
                    filB.Exists("Package.Data.DateTime"),
                    filB.And(
                        filB.Gte("Package.Data.DateTime", begin),
                        filB.Lt("Package.Data.DateTime", end)
                    )
                ),
                new FindOptions {BatchSize = 1}
            )
            .Project(projB
                .Include("_id")
                .Include("Package.Index")
                .Include("Raw")).ToCursor();
        
    }
    
    /// <summary>
    /// Like GetAllRawWithData, this matches Package.Data.DateTime in the half-open range from begin
    /// up to end. It returns one typed entity and applies no projection.
    /// </summary>
    public BelbeVikTracerLog GetFirstRawWithData(ulong imei, DateTime begin, DateTime end)
    {
        return QueryFirstOrDefault(f => f.And(
            f.Eq(x => x.Imei, imei),
            f.Exists(x => x.Package.Index),
            f.Exists(x => x.Package.Data),
            f.And(
                f.Gte("Package.Data.DateTime", begin),
                f.Lt("Package.Data.DateTime", end)
            )
        ));
    }

    /// <summary>
    /// A null index is compared for equality with null, which in MongoDB also matches entries that
    /// lack Package.Index.
    /// </summary>
    public BelbeVikTracerLog GetRawDataIndex(ulong imei, uint? index)
    {
        return QueryFirstOrDefault(f => f.And(
            f.Eq(x => x.Imei, imei),
            f.Eq(x => x.Package.Index, index)
        ));
    }

    /// <summary>
    /// When no insertion time is set, it falls back to the creation time embedded in the ObjectId,
    /// so the Id must be assigned before this call.
    /// </summary>
    public void AddBadFormedPackage(BelbeVikTracerNotInCompliance packageNotInCompliance)
    {
        if (packageNotInCompliance.InsertionDateTime == DateTime.MinValue)
        {
            packageNotInCompliance.InsertionDateTime = packageNotInCompliance.Id.CreationTime;
            
        }

        NotInComplianceRepository.Insert(packageNotInCompliance);
    }

    /// <summary>
    /// Defaults InsertionDateTime from the Id the same way AddBadFormedPackage does, so the Id must
    /// likewise be set first.
    /// </summary>
    public void AddFlowLog(BelbeVikFlowLog log)
    {
        if (log.InsertionDateTime == DateTime.MinValue)
        {
            log.InsertionDateTime = log.Id.CreationTime;
            
        }

        FlowLogRepository.Insert(log);
    }

    public void CreateIndexes()
    {
        // The Imei, DateTime key order serves per-device time-range queries. Entries expire 90
        // days after their DateTime through a separate single-field index, since a TTL index
        // must have a single field.
        CreateIndex(
            IndexKeysBuilder.Ascending(x => x.Imei).Ascending(x => x.DateTime), 
            new CreateIndexOptions
            {
                Background = true
            });
        CreateIndex(
            IndexKeysBuilder.Ascending(x => x.DateTime),
            new CreateIndexOptions
            {
                Background = true,
                ExpireAfter = TimeSpan.FromDays(90)
            });
    }

    /// <summary>
    /// Replaces the whole Package subdocument of the entry with that Id and leaves its Imei,
    /// DateTime and Raw fields as they are.
    /// </summary>
    public void ReplacePackage(object logId, BelbeVikPackage pck)
    {
        Update(Filter.Eq(log => log.Id, logId), UpdateBuilder.Set(l => l.Package, pck));
    }

    /// <summary>
    /// When the device has no latest document, curIndex comes back null and attemptsGetNext comes
    /// back 0.
    /// </summary>
    public void GetLastSyncIndex(ulong imei, out uint? curIndex, out byte attemptsGetNext)
    {
        var latest = GetLatest(imei);
        curIndex = latest?.SyncIndex;
        attemptsGetNext = latest?.AttemptsGetNext ?? 0;
    }
    
    /// <summary>
    /// Picks the newest entry by DateTime among those that have an index, and returns null when the
    /// device has none.
    /// </summary>
    public BelbeVikTracerLog GetLastFromHistoric(ulong imei)
    {
        return Query(Filter.And(
            Filter.Eq(x => x.Imei, imei),
            Filter.And(
                Filter.Exists(x => x.DateTime),
                Filter.Exists(x => x.Package.Index)
            )
        ), Sort.Descending(x => x.DateTime), 0, 1).FirstOrDefault();
    }

    /// <summary>
    /// Unlike Add, this sets Imei with a plain Set and passes no upsert options. It overwrites
    /// SyncIndex and AttemptsGetNext unconditionally with the given values.
    /// </summary>
    public void SetLastSyncIndex(ulong imei, uint lastSyncIndex, byte attemptsGetNext)
    {
        var upDefinition = LatestRepository.UpdateBuilder
            .Set(latest => latest.Imei, imei)
            .Set(latest => latest.SyncIndex, lastSyncIndex)
            .Set(latest => latest.AttemptsGetNext, attemptsGetNext);

        FilterDefinition<BelbeVikTracerLatest> filterDefinition = LatestRepository.Filter.Eq(last => last.Imei, imei);

        LatestRepository.Update(filterDefinition, upDefinition);
    }
}
