/*
 * Stores and queries SIM card records in a MongoDB collection, and sends text messages to an
 * external messaging service over HTTP. Every database method builds filter, update, sort or index
 * definitions with builders inherited from MongoBaseNew and passes them to its Mongo* helpers. The
 * class declares no fields of its own. Cards are matched mostly by Iccid and sometimes by Msisdn.
 * Lifecycle methods such as Cancel, Suspension, MoveToStock and RemoveDevices write the status,
 * timestamps, stock flag and device fields that GetAll, GetSimcardCount, Count and GetTotal later
 * filter and sort on. The two HTTP methods catch every exception and report failure through their
 * return values.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class SimcardProxy : MongoBaseNew<Common.Domain.Simcard>, ISimcard
    {
        #region Public Methods

        public void Insert(List<Common.Domain.Simcard> bulk)
        {
            MongoInsert(bulk);
        }

        public void Cancel(List<string> simcards, DateTime cancelledTime)
        {
            // Marks the listed ICCIDs as CANCEL_ADVANCE and records the requested cancellation
            // time, which GetAll filters on for that status. SuspensionTime and StockTime are
            // cleared, so the card keeps only the timestamp of its current state. The time keeps
            // only the calendar day and is set to noon before ToUtc, so 08:15 and 21:40 on the
            // same day store the same value. ICCIDs that match no document are simply not updated.
            MongoUpdate(mongoFilter.In(x => x.Iccid, simcards), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Status, EnumSimcardStatus.CANCEL_ADVANCE),
                mongoUpdate.Set(x => x.AskedCancelledTime, cancelledTime.Date.AddHours(12.0).ToUtc()),
                mongoUpdate.Set(x => x.SuspensionTime, null),
                mongoUpdate.Set(x => x.StockTime, null)));
        }

        public void Suspension(List<string> simcards, DateTime suspensionTime)
        {
            // Mirrors Cancel for SUSPENSION: it stores the noon-normalized SuspensionTime and
            // clears AskedCancelledTime and StockTime. The And wraps a single In filter, so it
            // matches exactly what the In alone would.
            MongoUpdate(mongoFilter.And(
                mongoFilter.In(x => x.Iccid, simcards)), mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Status, EnumSimcardStatus.SUSPENSION),
                    mongoUpdate.Set(x => x.SuspensionTime, suspensionTime.Date.AddHours(12.0).ToUtc()),
                    mongoUpdate.Set(x => x.AskedCancelledTime, null),
                    mongoUpdate.Set(x => x.StockTime, null)));
        }

        public void ClearChargingValue()
        {
            // The empty filter matches every card in the collection. How many documents are
            // changed depends on MongoUpdate.
            MongoUpdate(mongoFilter.Empty, mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastChargingAmount, null)));
        }

        public void Move(List<string> simcards)
        {
            // Only Status changes. InStock, StockTime and any timestamps written by Cancel or
            // Suspension are left as they were.
            MongoUpdate(mongoFilter.In(x => x.Iccid, simcards), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Status, EnumSimcardStatus.ACTIVE)));
        }

        public void RemoveDevices(List<string> iccids, EnumSimcardStatus? status = null)
        {
            // Unlinks the cards from their device; the status is only written when given.
            var updates = new List<UpdateDefinition<Common.Domain.Simcard>>
            {
                mongoUpdate.Unset(x => x.DeviceId),
                mongoUpdate.Unset(x => x.DeviceName),
                mongoUpdate.Unset(x => x.DeviceSerialNumber)
            };

            if (status != null)
            {
                updates.Add(mongoUpdate.Set(x => x.Status, status.Value));
            }

            // Unset removes the fields rather than storing null, so these cards stop matching the
            // Exists(DeviceId) filter in GetSimcardCount.
            MongoUpdate(mongoFilter.In(x => x.Iccid, iccids), mongoUpdate.Combine(updates));
        }

        public void MoveToStock(List<string> iccids)
        {
            // Sets the stock flag and stamps StockTime with the current UTC time. Status is not
            // touched.
            MongoUpdate(mongoFilter.In(x => x.Iccid, iccids), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.InStock, true),
                mongoUpdate.Set(x => x.StockTime, DateTimeUtil.UtcNow)));
        }

        public void MoveToActive(List<string> iccids)
        {
            // Reverses MoveToStock by clearing the flag and nulling StockTime.
            MongoUpdate(mongoFilter.In(x => x.Iccid, iccids), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.InStock, false),
                mongoUpdate.Set(x => x.StockTime, null)));
        }

        public void Update(string iccid, EnumSimcardStatus status, EnumSimcardCompany company)
        {
            // The ICCID is trimmed for both the filter and the insert, so " 8955 " and "8955"
            // address the same card. When MongoUpdate returns false, a new card is inserted with
            // only Iccid, Status and Company set.
            if (!MongoUpdate(mongoFilter.Eq(x => x.Iccid, iccid.Trim()),
                    mongoUpdate.Combine(mongoUpdate.Set(x => x.Status, status))))
            {
                MongoInsert(new Common.Domain.Simcard { Iccid = iccid.Trim(), Status = status, Company = company });
            }
        }

        public void Update(string iccid, EnumSimcardStatus status, DateTime? suspensionTime)
        {
            // Unlike Suspension, the time is stored exactly as given rather than normalized to
            // noon, and a null clears it. No insert happens when nothing matches.
            MongoUpdate(mongoFilter.Eq(x => x.Iccid, iccid.Trim()),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.Status, status),
                mongoUpdate.Set(x => x.SuspensionTime, suspensionTime)));
        }

        public void RemoveStockTime(string iccid)
        {
            // InStock is left unchanged, so a card can stay flagged in stock without a StockTime.
            MongoUpdate(mongoFilter.Eq(x => x.Iccid, iccid.Trim()), mongoUpdate.Set(x => x.StockTime, null));
        }

        public void Save(EnumSimcardStatus status,
                         EnumSimcardCompany company,
                         string iccid,
                         string imsi,
                         string msisdn,
                         DateTime? activationTime,
                         DateTime? lastAccessTime,
                         DateTime? cancelledTime,
                         DateTime? updateTime,
                         string usage)
        {
            // Matches the untrimmed ICCID, unlike the Update overloads. Activation, last access
            // and cancellation times are reduced to noon of their day before ToUtc, while
            // UpdateTime keeps its time of day. A null input writes null.
            MongoUpdate(mongoFilter.Eq(x => x.Iccid, iccid),
                mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Status, status),
                mongoUpdate.Set(x => x.Imsi, imsi),
                mongoUpdate.Set(x => x.Company, company),
                mongoUpdate.Set(x => x.Msisdn, msisdn),
                mongoUpdate.Set(x => x.ActivationTime, activationTime == null ? null : activationTime.Value.Date.AddHours(12.0).ToUtc()),
                mongoUpdate.Set(x => x.LastAccessTime, lastAccessTime == null ? null : lastAccessTime.Value.Date.AddHours(12.0).ToUtc()),
                mongoUpdate.Set(x => x.CancelledTime, cancelledTime == null ? null : cancelledTime.Value.Date.AddHours(12.0).ToUtc()),
                mongoUpdate.Set(x => x.UpdateTime, updateTime == null ? null : updateTime.Value.ToUtc()),
                mongoUpdate.Set(x => x.Usage, usage)));
        }

        public bool Save(
        string msisdn,
        int? lastChargingAmount,
        DateTime? lastChargingTime,
        DateTime? cancelledTime)
        {
            // Matches by Msisdn instead of Iccid and returns MongoUpdate's result unchanged. The
            // charging time and cancellation time are normalized to noon of their day, the same
            // way as in the other Save overload.
            return MongoUpdate(mongoFilter.Eq(x => x.Msisdn, msisdn),
            mongoUpdate.Combine(
            mongoUpdate.Set(x => x.LastChargingAmount, lastChargingAmount),
            mongoUpdate.Set(x => x.LastChargingTime, lastChargingTime == null ? null : lastChargingTime.Value.Date.AddHours(12.0).ToUtc()),
            mongoUpdate.Set(x => x.CancelledTime, cancelledTime == null ? null : cancelledTime.Value.Date.AddHours(12.0).ToUtc())));
        }

        public bool Save(string iccid,
                         EnumSimcardStatus status,
                         string deviceId,
                         string deviceName,
                         bool deviceHasRestriction,
                         bool canEnabled,
                         string userId,
                         string userName,
                         string userCompanyId,
                         bool userHasRestriction,
                         bool? inStock,
                         string deviceSerialNumber,
                         DateTime? lastTimestamp)
        {
            // Empty or null device and user ids are written as null. A non-empty value that is not
            // a valid ObjectId makes ObjectId.Parse throw before any write is sent. LastAccessTime
            // is stored as given, without normalization.
            var updates = new List<UpdateDefinition<Common.Domain.Simcard>>()
            {
                mongoUpdate.Set(x => x.DeviceId, string.IsNullOrEmpty(deviceId) ? null : ObjectId.Parse(deviceId)),
                mongoUpdate.Set(x => x.UserId, string.IsNullOrEmpty(userId) ? null : ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.Status, status),
                mongoUpdate.Set(x => x.DeviceName, deviceName),
                mongoUpdate.Set(x => x.UserName, userName),
                mongoUpdate.Set(x => x.DeviceHasRestriction, deviceHasRestriction),
                mongoUpdate.Set(x => x.UserHasRestriction, userHasRestriction),
                mongoUpdate.Set(x => x.DeviceHasCan, canEnabled),
                mongoUpdate.Set(x => x.UserCompanyId, userCompanyId),
                mongoUpdate.Set(x => x.DeviceSerialNumber, deviceSerialNumber),
                mongoUpdate.Set(x => x.LastAccessTime, lastTimestamp)
            };

            // A null inStock leaves the stored flag as it is. Only an explicit true or false
            // overwrites it.
            if (inStock != null)
            {
                updates.Add(mongoUpdate.Set(x => x.InStock, inStock));
            }

            return MongoUpdate(mongoFilter.Eq(x => x.Iccid, iccid), mongoUpdate.Combine(updates));
        }

        public Common.Domain.Simcard Get(string iccid)
        {
            // An exact, case-sensitive match on the untrimmed ICCID.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Iccid, iccid));
        }

        public List<Common.Domain.Simcard> GetAll(string iccid)
        {
            // The argument is used as a case-insensitive regular expression, not as a literal. A
            // fragment like 8955 matches any ICCID containing it, and characters such as '.' act
            // as regex metacharacters. Results are ordered by ActivationTime, ascending.
            return MongoList(mongoFilter.Regex(x => x.Iccid, BsonRegularExpression.Create(new Regex(iccid, RegexOptions.IgnoreCase))), mongoSort.Ascending(x => x.ActivationTime));
        }

        public List<Common.Domain.Simcard> GetAll()
        {
            return MongoList(mongoFilter.Empty, mongoSort.Ascending(x => x.ActivationTime));
        }

        public List<Common.Domain.Simcard> GetAll(List<string> iccid)
        {
            // Returns the cards in storage order, with no sorting.
            return MongoList(mongoFilter.And(mongoFilter.In(x => x.Iccid, iccid)));
        }

        public List<SimcardTotalData> GetTotal(List<string> usersId)
        {
            // The group stage puts the matched cards into one bucket per UserId and adds 1 per
            // card. For example, three active cards of one user yield {_id: that user,
            // NumberOfSimcards: 3}.
            var group = new BsonDocument
            {
                { "_id", "$UserId"},
                { "NumberOfSimcards", new BsonDocument
                    {
                         {"$sum", 1}
                    }
                }
            };

            // Only ACTIVE cards with a UserId among the given ids are grouped. Each id is parsed,
            // so a malformed one throws. The grouped result goes through JSON and is deserialized
            // into SimcardTotalData, which therefore has to accept the _id and NumberOfSimcards
            // fields.
            return BsonSerializer.Deserialize<List<SimcardTotalData>>(MongoAggregate(mongoFilter.And(
                mongoFilter.Exists(x => x.UserId, true),
                mongoFilter.In("UserId", usersId.Select(ObjectId.Parse)),
                mongoFilter.Eq(x => x.Status, EnumSimcardStatus.ACTIVE))).Group(group).ToList().ToJson());
        }

        public long GetSimcardCount(EnumSimcardStatus status, EnumSimcardCompany? provider, bool? inStock, bool? hasDevice)
        {
            var filters = new List<FilterDefinition<Common.Domain.Simcard>>();
            // Statuses not listed below add no status filter, so the count then covers every
            // status.
            switch (status)
            {
                case EnumSimcardStatus.ACTIVE:
                case EnumSimcardStatus.CANCEL_ADVANCE:
                case EnumSimcardStatus.SUSPENSION:
                case EnumSimcardStatus.SCREENING:
                    {
                        filters.Add(mongoFilter.Eq(x => x.Status, status));
                        // Requires an ActivationTime later than DateTime.MinValue. Cards with a
                        // null or missing activation time are not counted.
                        filters.Add(mongoFilter.Gt(x => x.ActivationTime, DateTime.MinValue));
                        break;
                    }

                case EnumSimcardStatus.CANCELLED:
                    {
                        // CANCELLED is identified by the absence of an activation time rather than
                        // by the Status field. CANCEL_ADVANCE cards without activation are
                        // excluded.
                        filters.Add(mongoFilter.Eq(x => x.ActivationTime, null));
                        filters.Add(mongoFilter.Ne(x => x.Status, EnumSimcardStatus.CANCEL_ADVANCE));
                        break;
                    }
            }

            if (inStock != null)
            { 
                filters.Add(mongoFilter.Eq(x => x.InStock, inStock));
            }

            // A false or null hasDevice adds no filter. It does not restrict the count to cards
            // without a device.
            if (hasDevice == true)
            {
                filters.Add(mongoFilter.Exists(x => x.DeviceId, true));
                filters.Add(mongoFilter.Ne(x => x.DeviceId, null));
            }

            if (provider != null)
            {
                filters.Add(mongoFilter.Eq(x => x.Company, provider));
            }

            // All collected conditions must hold together.
            return MongoCount(mongoFilter.And(filters), allDocuments: false);
        }

        public List<Common.Domain.Simcard> GetAll(EnumSimcardStatus? status, EnumSimcardCompany? provider, EnumFilterSimcardSituation? filterSimcardSituation, string userCompanyId, string userId, Interval interval)
        {
            var filters = new List<FilterDefinition<Common.Domain.Simcard>>();

            if (provider != null)
            {
                filters.Add(mongoFilter.Eq(x => x.Company, provider));
            }

            if (!string.IsNullOrEmpty(userCompanyId))
            {
                filters.Add(mongoFilter.Eq(x => x.UserCompanyId, userCompanyId));
            }

            if (!string.IsNullOrEmpty(userId))
            {
                filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            }

            // Both stock situations require the stock flag in the query. The split between cards
            // with and without a device happens in memory after loading.
            if (filterSimcardSituation == EnumFilterSimcardSituation.STOCK || filterSimcardSituation == EnumFilterSimcardSituation.STOCK_DEVICE)
            {
                filters.Add(mongoFilter.Eq(x => x.InStock, true));
            }

            // ACTIVE, CANCEL_ADVANCE and SUSPENSION each bound a different timestamp by the
            // interval, with both ends inclusive. SCREENING filters on status only. A null status
            // adds no status filter and ignores the interval.
            switch (status)
            {
                case EnumSimcardStatus.ACTIVE:
                    {
                        filters.Add(mongoFilter.Eq(x => x.Status, status));
                        filters.Add(mongoFilter.Gte(x => x.ActivationTime, interval.Start));
                        filters.Add(mongoFilter.Lte(x => x.ActivationTime, interval.End));
                        break;
                    }

                case EnumSimcardStatus.CANCEL_ADVANCE:
                    {
                        filters.Add(mongoFilter.Eq(x => x.Status, status));
                        filters.Add(mongoFilter.Gte(x => x.AskedCancelledTime, interval.Start));
                        filters.Add(mongoFilter.Lte(x => x.AskedCancelledTime, interval.End));
                        break;
                    }

                case EnumSimcardStatus.SUSPENSION:
                    {
                        filters.Add(mongoFilter.Eq(x => x.Status, status));
                        filters.Add(mongoFilter.Gte(x => x.SuspensionTime, interval.Start));
                        filters.Add(mongoFilter.Lte(x => x.SuspensionTime, interval.End));
                        break;
                    }

                case EnumSimcardStatus.SCREENING:
                    {
                        filters.Add(mongoFilter.Eq(x => x.Status, status));
                        break;
                    }

                case EnumSimcardStatus.CANCELLED:
                    {
                        // CANCELLED is selected the same way as in GetSimcardCount: the activation
                        // time is null and the status is not CANCEL_ADVANCE.
                        filters.Add(mongoFilter.Eq(x => x.ActivationTime, null));
                        filters.Add(mongoFilter.Ne(x => x.Status, EnumSimcardStatus.CANCEL_ADVANCE));
                        break;
                    }
            }

            // Adds mongoFilter.Empty when no condition was collected, so the And still matches
            // every card.
            if (!filters.Any())
            {
                filters.Add(mongoFilter.Empty);
            }

            var simcards = MongoList(mongoFilter.And(filters));

            // The in-memory situation filter is skipped for CANCELLED, SCREENING and
            // CANCEL_ADVANCE. For those, STOCK and STOCK_DEVICE still keep the InStock condition
            // but no device split. NORMAL and RESTRICTION apply no filtering at all.
            if (filterSimcardSituation != null && status != EnumSimcardStatus.CANCELLED && status != EnumSimcardStatus.SCREENING && status != EnumSimcardStatus.CANCEL_ADVANCE)
            {
                switch (filterSimcardSituation)
                {
                    case EnumFilterSimcardSituation.STOCK:
                        {
                            // Keeps stock cards that have no valid device id.
                            simcards.RemoveAll(x => Validate.IsValidObjectId(x.DeviceId));
                            break;
                        }
                    case EnumFilterSimcardSituation.STOCK_DEVICE:
                        {
                            // Keeps stock cards that are linked to a device.
                            simcards.RemoveAll(x => !Validate.IsValidObjectId(x.DeviceId));
                            break;
                        }
                    case EnumFilterSimcardSituation.NORMAL:
                        {
                            // Keeps only cards where HasRestriction is false; RESTRICTION keeps the
                            // opposite.
                            simcards.RemoveAll(x => x.HasRestriction);
                            break;
                        }
                    case EnumFilterSimcardSituation.RESTRICTION:
                        {
                            simcards.RemoveAll(x => !x.HasRestriction);
                            break;
                        }
                }
            }

            // Cards are always ordered by StatusColor descending first. Ties are broken by the
            // timestamp that matters for the status. Cancelled cards use the creation time
            // embedded in their ObjectId, because they have no activation time.
            switch (status)
            {
                case EnumSimcardStatus.CANCEL_ADVANCE:
                    return simcards.OrderByDescending(x => x.StatusColor).ThenBy(x => x.AskedCancelledTime).ToList();
                case EnumSimcardStatus.CANCELLED:
                    return simcards.OrderByDescending(x => x.StatusColor).ThenBy(x => x.Id.CreationTime).ToList();
                default:
                    return simcards.OrderByDescending(x => x.StatusColor).ThenBy(x => x.ActivationTime).ToList();
            }
        }

        public long Count(EnumSimcardStatus status, EnumSimcardCompany? provider, EnumFilterSimcardSituation? filterSimcardSituation, string userCompanyId, string userId)
        {
            // Status is always an equality condition here, unlike GetSimcardCount and GetAll. A
            // malformed non-empty userId makes ObjectId.Parse throw.
            var filters = new List<FilterDefinition<Common.Domain.Simcard>>
            {
                mongoFilter.Eq(x => x.Status, status)
            };

            if (provider != null)
            {
                filters.Add(mongoFilter.Eq(x => x.Company, provider));
            }

            if (!string.IsNullOrEmpty(userCompanyId))
            {
                filters.Add(mongoFilter.Eq(x => x.UserCompanyId, userCompanyId));
            }

            if (!string.IsNullOrEmpty(userId))
            {
                filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            }

            return MongoCount(mongoFilter.And(filters), allDocuments: false);
        }

        /// <summary>
        /// Enviar para eseye
        /// </summary>
        public async Task<bool> SendToEseye(List<string> listText, string destination, string messageId)
        {
            var username = "<eseye-username>";
            var password = "<eseye-password>";

            // Each text is posted as a separate form request with the same destination and message
            // id. An HTTP error status does not count as failure; only a thrown exception does.
            foreach (var text in listText)
            {
                var url = "https://messaging.eseye.com/";

                // A new client is created and disposed for each text.
                using var client = new HttpClient();
                try
                {
                    var formContent = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("destination", destination),
                        new KeyValuePair<string, string>("text", text),
                        new KeyValuePair<string, string>("message_id", messageId)
                    });

                    await client.PostAsync(url, formContent);
                }
                catch (Exception)
                {
                    // Returns at the first exception. Texts already posted stay sent, and the
                    // remaining ones are not attempted.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Consultar status no eseye
        /// </summary>
        public async Task<string> GetStatusEseye(string messageId)
        {
            var username = "<eseye-username>";
            var password = "<eseye-password>";

            var url = "https://messaging.eseye.com/mtstatusapi/index/post";

            using var client = new HttpClient();
            try
            {
                var formContent = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("message_id", messageId)
                });

                var result = await client.PostAsync(url, formContent);

                // The response body is parsed as XML, and the value of the first status element
                // anywhere in it is returned.
                var doc = XElement.Parse(await result.Content.ReadAsStringAsync());
                var status = doc.Descendants("status").First().Value;

                return status;
            }
            catch (Exception)
            {
                // Network errors, unparsable XML and a missing status element (which makes First
                // throw) all end here. Callers therefore cannot tell a failure from an empty
                // status.
                return string.Empty;
            }
        }

        public void Update(string iccid, Common.Domain.Simcard simcard)
        {
            // Replaces the whole stored document for that ICCID with the given object, so fields
            // left unset on it are not kept from the stored version.
            MongoReplace(mongoFilter.Eq(x => x.Iccid, iccid), simcard);
        }

        #endregion

        #region Protected Methods

        internal void CreateIndexes()
        {
            // Unique indexes on Iccid, Msisdn and Imsi: documents sharing a value cannot coexist,
            // so index creation fails if duplicates already exist. Msisdn and Imsi are sparse, so
            // any number of cards may lack them.
            MongoIndex(mongoIndexKeys.Ascending(x => x.Iccid), new CreateIndexOptions { Background = true, Unique = true });
            MongoIndex(mongoIndexKeys.Ascending(x => x.Msisdn), new CreateIndexOptions { Background = true, Unique = true, Sparse = true });
            MongoIndex(mongoIndexKeys.Ascending(x => x.Imsi), new CreateIndexOptions { Background = true, Unique = true, Sparse = true });
            // A non-unique index that supports the status filters used by GetAll, Count and
            // GetSimcardCount.
            MongoIndex(mongoIndexKeys.Ascending(x => x.Status));
        }

        public Common.Domain.Simcard GetByNumber(string number)
        {
            // Matches by Msisdn. The unique index on that field means at most one card can match.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Msisdn, number));
        }

        public SimcardProxy() : base(true, true, true, true)
        {
        }

        #endregion
    }
}
