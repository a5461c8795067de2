/*
 * Stores and reads driver journey events (trip, meal, direction, wait, rest and repose starts and
 * ends) in a MongoDB collection through the MongoBase helpers, and turns a day of events into
 * chart data. Writes come in three forms: new documents seeded with an audit History entry, edits
 * that append to that History, and deletions that either flag IsDeleted or remove documents
 * outright, with UndoDelete clearing the flag again. Most reads filter by a driver, device or user
 * ObjectId and an inclusive CreationTime range, and the "last" lookups sort by CreationTime
 * descending so the newest match comes first. GetAll runs a fixed chain of extension-method steps
 * over the raw events unless the driver is manual, and GetJourneyDetail consumes an ascending
 * event list, pairing starts with ends into two-minute slots and per-category totals. Apart from
 * an empty userId in Add, id strings go through ObjectId.Parse, so a malformed id throws before
 * any database call is made.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Linq;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Implements IDriverJourney on top of MongoBase, so every read and write goes through the
    /// inherited MongoAdd, MongoAddBatch, MongoSelect, MongoSingle, MongoSave, MongoUpdate,
    /// MongoDelete and MongoCount helpers.
    /// </summary>
    public class DriverJourneyProxy : MongoBase<DriverJourney, MongoSecondary>, IDriverJourney
    {
        /// <summary>
        /// Inserts the whole list as one batch without waiting for a server acknowledgement;
        /// ContinueOnError lets the server keep inserting the remaining documents when one of them
        /// fails, for instance on a duplicate key, and with an unacknowledged write such a failure
        /// is not reported back to this caller.
        /// </summary>
        public void InsertBulk(List<DriverJourney> journeys)
        {
            MongoAddBatch(journeys, new MongoInsertOptions { WriteConcern = WriteConcern.Unacknowledged, Flags = InsertFlags.ContinueOnError });
        }

        /// <summary>
        /// Builds and inserts one event. dateTime becomes both OriginalCreationTime and
        /// CreationTime; Edit and UpdateCreationTime later move only CreationTime, so
        /// OriginalCreationTime keeps the first recorded time that Any matches on. deviceId,
        /// driverId and creatorId must be valid ObjectId strings, while a null or empty userId is
        /// stored as ObjectId.Empty.
        /// </summary>
        public void Add(string creatorId, string creatorName, string driverId, string userId, string deviceId, EnumDriverJourneyType type, DateTime dateTime, bool humanChanged, bool? alwaysHundredPercent, LocationNew location)
        {
            DriverJourney dataToInsert = new DriverJourney
            {
                OriginalCreationTime = dateTime,
                CreationTime = dateTime,
                ID_Device = ObjectId.Parse(deviceId),
                ID_User = ObjectId.Parse(driverId),
                UserId = !string.IsNullOrEmpty(userId) ? ObjectId.Parse(userId) : ObjectId.Empty,
                Type = type.ToInt(),
                IsNewGateway = false,
                IsDeleted = false,
                HumanChanged = humanChanged,
                Location =  location,
                History = new List<JourneyEventHistory>
                {
                    new JourneyEventHistory
                    {
                        // The creator and the current UTC time go into the first History entry,
                        // and the description embeds the type's description and dateTime converted
                        // to local time.
                        UserId = ObjectId.Parse(creatorId),
                        UserName = creatorName,
                        DateTime = DateTimeUtil.UtcNow,
                        Description = $"Evento {type.GetDescription()} lançado na data {dateTime.ToLocal().ToString()}."
                    }
                }
            };
            // The property is only assigned when a value is passed, so a null argument leaves
            // whatever value a new DriverJourney gives it.
            if (alwaysHundredPercent != null)
            {
                dataToInsert.AlwaysHundredPercent = alwaysHundredPercent;
            }
            // The write is unacknowledged, so the method returns without learning whether the
            // insert succeeded.
            MongoAdd(dataToInsert, WriteConcern.Unacknowledged);
        }

        /// <summary>
        /// Reports whether the driver already has an event of this type at exactly this timestamp,
        /// so a caller can use it as a duplicate check before Add. Equality is exact, and IsDeleted
        /// is not filtered, so a soft-deleted duplicate still counts.
        /// </summary>
        public bool Any(string userId, EnumDriverJourneyType type, DateTime dateTime)
        {
            IMongoQuery queryDriver = Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(userId));
            IMongoQuery queryType = Query.EQ(PropertyName<DriverJourney>(x => x.Type), type.ToInt());
            // Matching OriginalCreationTime instead of CreationTime means an event whose time was
            // moved by Edit or UpdateCreationTime is still found under the time it was first
            // stored with.
            IMongoQuery queryDateTime = Query.EQ(PropertyName<DriverJourney>(x => x.OriginalCreationTime), dateTime);

            return MongoSelect(Query.And(queryDriver, queryType, queryDateTime)).Any();
        }

        /// <summary>
        /// Loads the event, rewrites its type and CreationTime, marks it HumanChanged, records
        /// userUpdate, appends a History entry and saves it. journeyId must identify an existing
        /// document, because the loaded value is used without a null check; OriginalCreationTime is
        /// left untouched.
        /// </summary>
        public DriverJourney Edit(string creatorId, string creatorName, string journeyId, EnumDriverJourneyType type, DateTime dateTime, string userUpdate)
        {
            DriverJourney journey = Get(journeyId);

            // A document stored without a History array would otherwise make the History.Add below
            // throw.
            if (journey.History == null)
            {
                journey.History = new List<JourneyEventHistory>();
            }
            
            journey.Type = type.ToInt();
            journey.IsNewGateway = false;
            journey.CreationTime = dateTime;
            // Setting HumanChanged to true takes the event out of reach of DeleteAllFromRfid,
            // which only removes events whose HumanChanged is false.
            journey.HumanChanged = true;
            journey.UserUpdate = userUpdate;
            //UPDATE HISTORY
            journey.History.Add(new JourneyEventHistory()
            {
                UserId = ObjectId.Parse(creatorId),
                UserName = creatorName,
                DateTime = DateTimeUtil.UtcNow,
                Description = $"Evento {type.GetDescription()} lançado na data {dateTime.ToLocal().ToString()}."
            });

            // The same instance that was saved, now carrying the new History entry, is returned to
            // the caller.
            MongoSave(journey);
            return journey;
        }

        /// <summary>
        /// The single-argument overload is a soft delete: it only sets IsDeleted.
        /// </summary>
        public void Delete(string journeyId)
        {
            Delete(journeyId, false);
        }

        /// <summary>
        /// When fisicaly is true the document is removed; when false IsDeleted is set to true,
        /// which the GetLast, GetAll, GetAllByDriver and GetAllForDevice reads filter out and
        /// UndoDelete can clear again.
        /// </summary>
        public void Delete(string journeyId, bool fisicaly)
        {
            if (fisicaly)
                MongoDelete(Query.EQ(PropertyName<DriverJourney>(x => x.ID), ObjectId.Parse(journeyId)));
            else
                MongoUpdate(Query.EQ(PropertyName<DriverJourney>(x => x.ID), ObjectId.Parse(journeyId)), Update.SetWrapped(PropertyName<DriverJourney>(x => x.IsDeleted), true));
        }

        /// <summary>
        /// Physically removes every event of the driver whose CreationTime lies in the interval,
        /// both bounds included, whether or not it was already flagged IsDeleted; UndoDelete only
        /// updates flags, so these cannot be brought back with it.
        /// </summary>
        public void DeleteAll(string driverId, Interval interval)
        {
            IMongoQuery queryDriver = Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(driverId));
            IMongoQuery queryTimeMore = Query.GTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.Start);
            IMongoQuery queryTimeLess = Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.End);

            MongoDelete(Query.And(queryDriver, queryTimeMore, queryTimeLess));
        }

        /// <summary>
        /// Same physical removal, narrowed to the events that came from one device.
        /// </summary>
        public void DeleteAll(string driverId, string deviceId, Interval interval)
        {
            IMongoQuery queryDriver = Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(driverId));
            IMongoQuery queryDevice = Query.EQ(PropertyName<DriverJourney>(x => x.ID_Device), ObjectId.Parse(deviceId));
            IMongoQuery queryTimeMore = Query.GTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.Start);
            IMongoQuery queryTimeLess = Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.End);

            MongoDelete(Query.And(queryDriver, queryDevice, queryTimeMore, queryTimeLess));
        }

        /// <summary>
        /// Removes the driver's RFID-generated events in the interval, but only those whose
        /// HumanChanged field exists and is false, so events edited through Edit and documents with
        /// no HumanChanged field both survive.
        /// </summary>
        public void DeleteAllFromRfid(string driverId, Interval interval)
        {
            IMongoQuery queryDriver = Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(driverId));
            IMongoQuery queryTimeMore = Query.GTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.Start);
            IMongoQuery queryTimeLess = Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.End);
            IMongoQuery queryIsFromRfid = Query.Exists(PropertyName<DriverJourney>(x => x.IsFromRfidIdentifier));
            IMongoQuery queryIsFromRfidValue = Query.EQ(PropertyName<DriverJourney>(x => x.IsFromRfidIdentifier), true);
            IMongoQuery queryIsEditedExists = Query.Exists(PropertyName<DriverJourney>(x => x.HumanChanged));
            IMongoQuery queryIsEditedValue = Query.EQ(PropertyName<DriverJourney>(x => x.HumanChanged), false);

            MongoDelete(Query.And(queryDriver, queryTimeMore, queryTimeLess, queryIsFromRfid, queryIsFromRfidValue, queryIsEditedExists, queryIsEditedValue));
        }

        /// <summary>
        /// Unlike DeleteAllFromRfid, this variant filters on one event type and does not look at
        /// HumanChanged, so RFID events of that type are removed even after a manual edit.
        /// </summary>
        public void DeleteAllFromRfidWithStatus(string driverId, Interval interval, EnumDriverJourneyType type)
        {
            IMongoQuery queryDriver = Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(driverId));
            IMongoQuery queryType = Query.EQ(PropertyName<DriverJourney>(x => x.Type), type.ToInt());
            IMongoQuery queryTimeMore = Query.GTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.Start);
            IMongoQuery queryTimeLess = Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.End);
            IMongoQuery queryIsFromRfid = Query.Exists(PropertyName<DriverJourney>(x => x.IsFromRfidIdentifier));
            IMongoQuery queryIsFromRfidValue = Query.EQ(PropertyName<DriverJourney>(x => x.IsFromRfidIdentifier), true);

            MongoDelete(Query.And(queryDriver, queryType, queryTimeMore, queryTimeLess, queryIsFromRfid, queryIsFromRfidValue));
        }

        /// <summary>
        /// Clears IsDeleted on every matching document of the driver in the interval (Multi),
        /// including ones that were never deleted, and $set also adds the field to documents that
        /// lacked it; physically deleted events are not restored.
        /// </summary>
        public void UndoDelete(string driverId, Interval interval)
        {
            IMongoQuery queryDriver = Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(driverId));
            IMongoQuery queryTimeMore = Query.GTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.Start);
            IMongoQuery queryTimeLess = Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.End);

            MongoUpdate(Query.And(queryDriver, queryTimeMore, queryTimeLess), Update.Set(PropertyName<DriverJourney>(x => x.IsDeleted), false), UpdateFlags.Multi);
        }

        /// <summary>
        /// No driver filter is applied, so this removes events of the given type in the interval
        /// for every driver.
        /// </summary>
        public void DeleteAll(EnumDriverJourneyType type, Interval interval)
        {
            IMongoQuery queryType = Query.EQ(PropertyName<DriverJourney>(x => x.Type), type.ToInt());
            IMongoQuery queryTimeMore = Query.GTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.Start);
            IMongoQuery queryTimeLess = Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.End);

            MongoDelete(Query.And(queryType, queryTimeMore, queryTimeLess));
        }

        /// <summary>
        /// Moves one event's CreationTime without touching OriginalCreationTime, HumanChanged or
        /// History, so unlike Edit it leaves no audit entry.
        /// </summary>
        public void UpdateCreationTime(string journeyId, DateTime creationtime)
        {
            MongoUpdate(Query.EQ(PropertyName<DriverJourney>(x => x.ID), ObjectId.Parse(journeyId)),
                        Update.SetWrapped(PropertyName<DriverJourney>(x => x.CreationTime), creationtime));
        }

        /// <summary>
        /// Reassigns every event of the old driver to the new one; Multi makes the update apply to
        /// all matches rather than only the first.
        /// </summary>
        public void UpdateDriver(string oldDriverId, string newDriverId)
        {
            MongoUpdate(Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(oldDriverId)),
                        Update.SetWrapped(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(newDriverId)),
                        UpdateFlags.Multi);
        }

        /// <summary>
        /// Looks up one event by ID with no IsDeleted filter, so a soft-deleted event is still
        /// returned; Edit loads through this method.
        /// </summary>
        public DriverJourney Get(string journeyId)
        {
            return MongoSingle(Query.EQ(PropertyName<DriverJourney>(x => x.ID), ObjectId.Parse(journeyId)), true);
        }

        /// <summary>
        /// Finds the driver's most recent END_TRIP at or before beforeTime, with matches sorted by
        /// CreationTime descending so the newest is first. A missing IsDeleted field counts as not
        /// deleted, which is why NotExists is ORed with IsDeleted == false.
        /// </summary>
        public DriverJourney GetLastJorney(string driverId, DateTime beforeTime)
        {
            return MongoSingle(Query.And(Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(driverId)),
                                         Query.EQ(PropertyName<DriverJourney>(x => x.Type), EnumDriverJourneyType.END_TRIP.ToInt()),
                                         Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), beforeTime),
                                         Query.Or(Query.NotExists(PropertyName<DriverJourney>(x => x.IsDeleted)), Query.EQ(PropertyName<DriverJourney>(x => x.IsDeleted), false))), SortBy<DriverJourney>.Descending(x => x.CreationTime), true);
        }

        /// <summary>
        /// Newest event of any type strictly before beforeTime (LT rather than the LTE used in
        /// GetLastJorney), so an event stamped exactly at beforeTime is skipped.
        /// </summary>
        public DriverJourney GetLastEvent(string driverId, DateTime beforeTime)
        {
            return MongoSingle(Query.And(Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(driverId)),
                                         Query.LT(PropertyName<DriverJourney>(x => x.CreationTime), beforeTime),
                                         Query.Or(Query.NotExists(PropertyName<DriverJourney>(x => x.IsDeleted)), Query.EQ(PropertyName<DriverJourney>(x => x.IsDeleted), false))), SortBy<DriverJourney>.Descending(x => x.CreationTime), true);
        }

        /// <summary>
        /// Same as the END_TRIP lookup but accepting any type in events. events must not be null
        /// because Select is called on it, and an empty list yields an $in with no values, which
        /// matches nothing.
        /// </summary>
        public DriverJourney GetLastJorney(string driverId, DateTime beforeTime, List<EnumDriverJourneyType> events)
        {
            return MongoSingle(Query.And(Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(driverId)),
                                         Query.In(PropertyName<DriverJourney>(x => x.Type), events.Select(x => BsonValue.Create(x.ToInt()))),
                                         Query.Or(Query.NotExists(PropertyName<DriverJourney>(x => x.IsDeleted)), Query.EQ(PropertyName<DriverJourney>(x => x.IsDeleted), false)),
                                         Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), beforeTime)), SortBy<DriverJourney>.Descending(x => x.CreationTime), true);
        }

        /// <summary>
        /// Newest non-deleted event recorded by one device, of any type and at any time.
        /// </summary>
        public DriverJourney GetLastJorney(string deviceId)
        {
            return MongoSingle(Query.And(Query.EQ(PropertyName<DriverJourney>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                                         Query.Or(Query.NotExists(PropertyName<DriverJourney>(x => x.IsDeleted)), Query.EQ(PropertyName<DriverJourney>(x => x.IsDeleted), false))), SortBy<DriverJourney>.Descending(x => x.CreationTime), true);
        }

        /// <summary>
        /// Loads the driver's events in the interval oldest first and, unless the driver is flagged
        /// for manual journeys, passes them through a fixed chain of list extension methods before
        /// sorting by CreationTime again. The query requires IsDeleted to equal false, so unlike
        /// the GetLast reads it skips documents with no IsDeleted field.
        /// </summary>
        public List<DriverJourney> GetAll(string userId, Interval interval, List<DriverJourneySetting> settings, Driver driver)
        {
            List<DriverJourney> journeyData = MongoSelect(Query.And(Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(userId)),
                                                                    Query.EQ(PropertyName<DriverJourney>(x => x.IsDeleted), false),
                                                                    Query.GTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.Start),
                                                                    Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.End))).OrderBy(x => x.CreationTime).ToList();

            // Settings are ordered by StartFrom descending, and a null list becomes an empty one
            // so the extension steps never receive null.
            settings = settings?.OrderByDescending(x => x.StartFrom).ToList() ?? new List<DriverJourneySetting>();

            // Driver configurations are ordered by Start descending, so the first element is the
            // one starting latest; a null driver or a null Journey gives an empty list.
            List<DriverJourneyType> fromDriverEvents = driver?.Journey?.OrderByDescending(x => x.Start).ToList() ?? new List<DriverJourneyType>();

            // The != true test makes a null driver and an IsManualDriverJourney of false both run
            // the automatic steps; only an explicit true returns the stored events with nothing
            // changed but the sort.
            if (driver?.IsManualDriverJourney != true)
            {
                // Each step receives the list produced by the step before it, so these calls run
                // in exactly this order.
                journeyData = journeyData.RemoveSameEvents();
                journeyData = journeyData.AdjusteDirectionsEvents();
                journeyData = journeyData.RemoveFalseMiddleJourney();
                journeyData = journeyData.GroupSameJourneys(settings, fromDriverEvents);
                journeyData = journeyData.ReorderEvents();

                // BreakByDay is read from the latest-starting configuration only; with no
                // configuration FirstOrDefault yields null, which is not true, so the
                // normalization step runs.
                if (fromDriverEvents.FirstOrDefault()?.BreakByDay != true)
                {
                    journeyData = journeyData.NormalizeByDirections(settings);
                }

                // The automatic meal step receives a fresh empty string list and null for its last
                // two arguments.
                journeyData = journeyData.InputAutomaticDriverMeal(settings, fromDriverEvents, new List<string>(), null);
            }

            return journeyData.OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// True when at least one of the driver's events in the interval has HumanChanged set;
        /// IsDeleted is not filtered, so soft-deleted events count too.
        /// </summary>
        public bool JourneyWithHumanChange(string driverId, Interval interval)
        {
            return MongoCount(Query.And(Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(driverId)),
                                        Query.EQ(PropertyName<DriverJourney>(x => x.HumanChanged), true),
                                        Query.GTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.Start),
                                        Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.End))) > 0;
        }

        /// <summary>
        /// Returns at most limit non-deleted events of the device, newest first.
        /// </summary>
        public List<DriverJourney> GetAllForDevice(string deviceId, int limit)
        {
            return MongoSelect(Query.And(Query.EQ(PropertyName<DriverJourney>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                                         Query.Or(Query.NotExists(PropertyName<DriverJourney>(x => x.IsDeleted)), Query.EQ(PropertyName<DriverJourney>(x => x.IsDeleted), false))),
                              SortBy.Descending(PropertyName<DriverJourney>(x => x.CreationTime)), limit, true).ToList();
        }

        /// <summary>
        /// Same filter and ascending order as the first query in GetAll but with none of its
        /// extension steps, so stored events come back as they are; documents with no IsDeleted
        /// field are excluded here as well.
        /// </summary>
        public List<DriverJourney> GetAllByDriver(string userId, Interval interval)
        {
            return MongoSelect(Query.And(Query.EQ(PropertyName<DriverJourney>(x => x.ID_User), ObjectId.Parse(userId)),
                                         Query.EQ(PropertyName<DriverJourney>(x => x.IsDeleted), false),
                                         Query.GTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.Start),

                                        Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.End))).OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// Filters on UserId, the field Add fills from userId and UpdateUserByDriver rewrites, not
        /// on the driver's ID_User, and applies no IsDeleted filter, so soft-deleted events are
        /// included.
        /// </summary>
        public List<DriverJourney> GetAllByUser(string userId, Interval interval)
        {
            return MongoSelect(Query.And(Query.EQ(PropertyName<DriverJourney>(x => x.UserId), ObjectId.Parse(userId)),
                                         Query.GTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.Start),
                                         Query.LTE(PropertyName<DriverJourney>(x => x.CreationTime), interval.End))
                               ).OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// Sets UserId on every event belonging to any of the listed drivers; an empty driversId
        /// gives an empty $in that updates nothing, and a malformed id makes ObjectId.Parse throw.
        /// </summary>
        public void UpdateUserByDriver(List<string> driversId, string userId)
        {
            MongoUpdate(Query.In(PropertyName<DriverJourney>(x => x.ID_User), driversId.Select(x => BsonValue.Create(ObjectId.Parse(x)))), 
                        Update.SetWrapped(PropertyName<DriverJourney>(x => x.UserId), ObjectId.Parse(userId)), 
                        UpdateFlags.Multi);
        }

        /// <summary>
        /// Turns one list of events, sorted by CreationTime ascending as GetAll returns it, into
        /// chart rows, a flat list of paired events and category totals. It walks the list from the
        /// front, pairing each start with the first matching end still present, inventing a start
        /// when an end comes first, and removing what it used until the list is empty. The caller's
        /// list is changed: synthetic direction events can be added and a START_TRIP time shifted,
        /// and when no re-sort replaces the local reference the loop empties the caller's list.
        /// </summary>
        public JourneyDetailData GetJourneyDetail(List<DriverJourney> journeyData, Interval interval)
        {
            List<JourneyEventData> events = new List<JourneyEventData>();
            // One row per category, each keyed by its START_ type; the second switch finds its row
            // with First, so every category handled there needs a row here or First throws.
            List<JourneyPeriodData> periods = new List<JourneyPeriodData>()
            {
                new JourneyPeriodData()
                {
                    Title = "Jornada",
                    Type = EnumDriverJourneyType.START_TRIP.ToInt(),
                    Periods = new List<JourneyPeriodTimeData>()
                },
                new JourneyPeriodData()
                {
                    Title = "Refeição",
                    Type = EnumDriverJourneyType.START_MEAL.ToInt(),
                    Periods = new List<JourneyPeriodTimeData>()
                },
                new JourneyPeriodData()
                {
                    Title = "Direção",
                    Type = EnumDriverJourneyType.START_DIRECTION.ToInt(),
                    Periods = new List<JourneyPeriodTimeData>()
                },
                new JourneyPeriodData()
                {
                    Title = "Espera",
                    Type = EnumDriverJourneyType.START_WAIT.ToInt(),
                    Periods = new List<JourneyPeriodTimeData>()
                },
                new JourneyPeriodData()
                {
                    Title = "Descanso Tempo de Direção",
                    Type = EnumDriverJourneyType.START_REST.ToInt(),
                    Periods = new List<JourneyPeriodTimeData>()
                },
                new JourneyPeriodData()
                {
                    Title = "Repouso",
                    Type = EnumDriverJourneyType.START_REPOUSE.ToInt(),
                    Periods = new List<JourneyPeriodTimeData>()
                }
            };

            DriverJourney direction = journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_DIRECTION.ToInt() || x.Type == EnumDriverJourneyType.START_DIRECTION.ToInt());

            // The first direction-related event being END_DIRECTION means direction began before
            // the listed events. When a START_TRIP exists, a START_DIRECTION is added 5 seconds
            // before it and the trip start moves back 10 seconds, so the trip still opens first.
            // Example: START_TRIP at 08:00:00 becomes 07:59:50 and the synthetic START_DIRECTION
            // sits at 07:59:55. Without a START_TRIP nothing is added here.
            if (direction != null && direction.Type == EnumDriverJourneyType.END_DIRECTION.ToInt())
            {
                DriverJourney startWorkDay = journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.START_TRIP.ToInt());

                if (startWorkDay != null)
                {
                    journeyData.Add(new DriverJourney
                    {
                        Type = EnumDriverJourneyType.START_DIRECTION.ToInt(),
                        ID_User = direction.ID_User,
                        CreationTime = (startWorkDay != null ? startWorkDay.CreationTime : direction.CreationTime).AddSeconds(-5)
                    });

                    // DriverJourney is a class, so this changes the object held in the caller's
                    // list, not a copy.
                    startWorkDay.CreationTime = startWorkDay.CreationTime.AddSeconds(-10);

                    journeyData = journeyData.OrderBy(x => x.CreationTime).ToList();
                }
            }

            DriverJourney lastEvent = journeyData.LastOrDefault(x => x.Type == EnumDriverJourneyType.END_DIRECTION.ToInt() || x.Type == EnumDriverJourneyType.START_DIRECTION.ToInt());

            // The mirror case at the end: when the last direction-related event is
            // START_DIRECTION, an END_DIRECTION is added 5 seconds before the first END_TRIP, or 5
            // seconds after the open start if there is no END_TRIP. Example: START_DIRECTION at
            // 17:40:00 and END_TRIP at 18:00:00 give an END_DIRECTION at 17:59:55.
            if (lastEvent != null && lastEvent.Type == EnumDriverJourneyType.START_DIRECTION.ToInt())
            {
                DriverJourney endWorkDay = journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_TRIP.ToInt());

                journeyData.Add(new DriverJourney
                {
                    Type = EnumDriverJourneyType.END_DIRECTION.ToInt(),
                    ID_User = lastEvent.ID_User,
                    CreationTime = endWorkDay == null ? lastEvent.CreationTime.AddSeconds(5) : endWorkDay.CreationTime.AddSeconds(-5)
                });

                journeyData = journeyData.OrderBy(x => x.CreationTime).ToList();
            }

            // The first START_TRIP and first END_TRIP, read in local time, decide firstDayTime,
            // the origin every slot number is measured from.
            var currentDay = (journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.START_TRIP.ToInt())?.LocalCreationTime);
            var endDay = (journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_TRIP.ToInt())?.LocalCreationTime);
            DateTime? firstDayTime = null;

            if(currentDay != null && endDay != null)
            {
                // When the trip starts and ends on different days of the month, the origin is the
                // trip start itself, so slot 0 is the moment the trip began; otherwise it is local
                // midnight of the start day. Example: a trip from 22:30 on the 5th to 06:10 on the
                // 6th uses 22:30 on the 5th. Either value is built as a local time and converted
                // to UTC with E_SOUTH_AMERICA_STANDARD_TIME before being subtracted from
                // CreationTime values.
                if (currentDay.Value.Day != endDay.Value.Day)
                {
                    firstDayTime = DateTimeUtil.ToUtc(new DateTime(currentDay.Value.Year, currentDay.Value.Month, currentDay.Value.Day, currentDay.Value.Hour, currentDay.Value.Minute, currentDay.Value.Second), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                }
                else
                {
                    firstDayTime = DateTimeUtil.ToUtc(new DateTime(currentDay.Value.Year, currentDay.Value.Month, currentDay.Value.Day), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                }
            }

            // Each pass removes at least one element of the list: the start itself, the end a
            // start was invented for, or an unknown event, so the loop ends once the list is
            // empty.
            while (journeyData.Count > 0)
            {
                DriverJourney startEvent = journeyData.First();
                DriverJourney endEvent;

                // A START_ type pairs with the first remaining END_ of the same kind, or with null
                // when none is left, giving an open period. An END_ type with no start before it
                // gets a synthetic start at local midnight of its local date, converted to UTC, so
                // that period runs from the beginning of the day.
                switch (startEvent.Type)
                {
                    case var type when type == EnumDriverJourneyType.START_TRIP.ToInt():
                        {
                            endEvent = journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_TRIP.ToInt());
                            break;
                        }
                    case var type when type == EnumDriverJourneyType.END_TRIP.ToInt():
                        {
                            endEvent = startEvent;
                            // Synthetic starts are not in journeyData and set no ID_Device; the
                            // real end event is the one removed after the period is recorded.
                            startEvent = new DriverJourney
                            {
                                Type = EnumDriverJourneyType.START_TRIP.ToInt(),
                                ID_User = endEvent.ID_User,
                                CreationTime = DateTimeUtil.ToUtc(new DateTime(endEvent.LocalCreationTime.Year, endEvent.LocalCreationTime.Month, endEvent.LocalCreationTime.Day), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                                Location = endEvent.Location
                            };

                            break;
                        }
                    case var type when type == EnumDriverJourneyType.START_MEAL.ToInt():
                        {
                            endEvent = journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_MEAL.ToInt());
                            break;
                        }
                    case var type when type == EnumDriverJourneyType.END_MEAL.ToInt():
                        {
                            endEvent = startEvent;
                            startEvent = new DriverJourney
                            {
                                Type = EnumDriverJourneyType.START_MEAL.ToInt(),
                                ID_User = endEvent.ID_User,
                                CreationTime = DateTimeUtil.ToUtc(new DateTime(endEvent.LocalCreationTime.Year, endEvent.LocalCreationTime.Month, endEvent.LocalCreationTime.Day), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                                Location = endEvent.Location
                            };

                            break;
                        }
                    case var type when type == EnumDriverJourneyType.START_WAIT.ToInt():
                        {
                            endEvent = journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_WAIT.ToInt());
                            break;
                        }
                    case var type when type == EnumDriverJourneyType.END_WAIT.ToInt():
                        {
                            endEvent = startEvent;
                            startEvent = new DriverJourney
                            {
                                Type = EnumDriverJourneyType.START_WAIT.ToInt(),
                                ID_User = endEvent.ID_User,
                                CreationTime = DateTimeUtil.ToUtc(new DateTime(endEvent.LocalCreationTime.Year, endEvent.LocalCreationTime.Month, endEvent.LocalCreationTime.Day), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                                Location = endEvent.Location
                            };

                            break;
                        }
                    case var type when type == EnumDriverJourneyType.START_REST.ToInt():
                        {
                            endEvent = journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_REST.ToInt());
                            break;
                        }
                    case var type when type == EnumDriverJourneyType.END_REST.ToInt():
                        {
                            endEvent = startEvent;
                            startEvent = new DriverJourney
                            {
                                Type = EnumDriverJourneyType.START_REST.ToInt(),
                                ID_User = endEvent.ID_User,
                                CreationTime = DateTimeUtil.ToUtc(new DateTime(endEvent.LocalCreationTime.Year, endEvent.LocalCreationTime.Month, endEvent.LocalCreationTime.Day), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                                Location = endEvent.Location
                            };

                            break;
                        }
                    case var type when type == EnumDriverJourneyType.START_DIRECTION.ToInt():
                        {
                            endEvent = journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_DIRECTION.ToInt());
                            break;
                        }
                    // A lone END_DIRECTION gets a start at the same instant instead of at
                    // midnight, producing a zero-length period rather than one reaching back to
                    // midnight.
                    case var type when type == EnumDriverJourneyType.END_DIRECTION.ToInt():
                        {
                            endEvent = startEvent;
                            startEvent = new DriverJourney
                            {
                                Type = EnumDriverJourneyType.START_DIRECTION.ToInt(),
                                ID_User = endEvent.ID_User,
                                CreationTime = endEvent.CreationTime,
                                Location = endEvent.Location
                            };

                            break;
                        }
                    case var type when type == EnumDriverJourneyType.START_REPOUSE.ToInt():
                        {
                            endEvent = journeyData.FirstOrDefault(x => x.Type == EnumDriverJourneyType.END_REPOUSE.ToInt());
                            break;
                        }
                    case var type when type == EnumDriverJourneyType.END_REPOUSE.ToInt():
                        {
                            endEvent = startEvent;
                            startEvent = new DriverJourney
                            {
                                Type = EnumDriverJourneyType.START_REPOUSE.ToInt(),
                                ID_User = endEvent.ID_User,
                                CreationTime = DateTimeUtil.ToUtc(new DateTime(endEvent.LocalCreationTime.Year, endEvent.LocalCreationTime.Month, endEvent.LocalCreationTime.Day), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                                Location = endEvent.Location
                            };

                            break;
                        }
                    // Any other type has no row; it is dropped and the loop continues without
                    // adding a period or event.
                    default:
                        journeyData.Remove(startEvent);
                        continue;
                }

                var currentEventTime = startEvent.CreationTime; 
                // Seconds are cut off so positions count whole minutes: 08:17:42 becomes 08:17:00.
                currentEventTime = currentEventTime.AddSeconds(-startEvent.CreationTime.Second);

                var endTime = endEvent?.CreationTime;
                endTime = endTime?.AddSeconds(-endEvent.CreationTime.Second);

                // Only reached when the list lacked a START_TRIP and END_TRIP pair; the origin
                // then becomes midnight of the first handled event's CreationTime date, read as a
                // local date in E_SOUTH_AMERICA_STANDARD_TIME and converted to UTC, and stays
                // fixed for the rest of the loop.
                if (firstDayTime == null)
                {
                    firstDayTime = DateTimeUtil.ToUtc(new DateTime(currentEventTime.Year, currentEventTime.Month, currentEventTime.Day), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                }

                DateTime referenceDateTime = firstDayTime.Value;

                // Positions are two-minute slots from the origin: TotalMinutes is truncated to int
                // first, then integer-divided by 2. Example: origin at local midnight, start 08:17
                // and end 10:03 give 497 / 2 = 248 and 603 / 2 = 301. Events before the origin get
                // negative slots, and an open period with no end is drawn one slot wide.
                int baseStart = (int)currentEventTime.Subtract(referenceDateTime).TotalMinutes / 2;
                int baseEnd = endTime != null ? (int)endTime.Value.Subtract(referenceDateTime).TotalMinutes / 2 : (baseStart + 1);

                // startEvent is a start type here, real or synthetic; each case adds one slot
                // range to its row and one event record with local times and addresses, using
                // empty strings where there is no end or no location.
                switch (startEvent.Type)
                {
                    case var type when type == EnumDriverJourneyType.START_TRIP.ToInt() || type == EnumDriverJourneyType.END_TRIP.ToInt():
                        {
                            JourneyPeriodData period = periods.First(x => x.Type == EnumDriverJourneyType.START_TRIP.ToInt());

                            period.Periods.Add(new JourneyPeriodTimeData
                            {
                                Start = baseStart,
                                End = baseEnd,
                                StartTime = startEvent.LocalCreationTime.ToString("HH:mm"),
                                EndTime = endEvent?.LocalCreationTime.ToString("HH:mm") ?? string.Empty,
                                DeviceId = startEvent.ID_Device.ToString()
                            });


                            events.Add(new JourneyEventData
                            {
                                Title = period.Title,
                                Type = period.Type,
                                StartTime = startEvent.LocalCreationTime,
                                EndTime = endEvent?.LocalCreationTime,
                                DeviceId = startEvent.ID_Device.ToString(),
                                StartLocation = startEvent.Location?.FullAddress ?? "",
                                EndLocation = endEvent?.Location?.FullAddress ?? ""
                            });
                            break;
                        }
                    case var type when type == EnumDriverJourneyType.START_MEAL.ToInt() || type == EnumDriverJourneyType.END_MEAL.ToInt():
                        {
                            JourneyPeriodData period = periods.First(x => x.Type == EnumDriverJourneyType.START_MEAL.ToInt());

                            period.Periods.Add(new JourneyPeriodTimeData
                            {
                                Start = baseStart,
                                End = baseEnd,
                                StartTime = startEvent.LocalCreationTime.ToString("HH:mm"),
                                EndTime = endEvent?.LocalCreationTime.ToString("HH:mm") ?? string.Empty,
                                DeviceId = startEvent.ID_Device.ToString(),
                                IsAutomaticMeal = startEvent.IsAutomaticMeal || (endEvent?.IsAutomaticMeal ?? false),
                            });

                            events.Add(new JourneyEventData
                            {
                                Title = period.Title,
                                Type = period.Type,
                                StartTime = startEvent.LocalCreationTime,
                                EndTime = endEvent?.LocalCreationTime,
                                DeviceId = startEvent.ID_Device.ToString(),
                                IsAutomaticMeal = startEvent.IsAutomaticMeal || (endEvent?.IsAutomaticMeal ?? false),
                                StartLocation = startEvent.Location?.FullAddress ?? "",
                                EndLocation = endEvent?.Location?.FullAddress ?? ""
                            });
                            break;
                        }
                    case var type when type == EnumDriverJourneyType.START_REST.ToInt() || type == EnumDriverJourneyType.END_REST.ToInt():
                        {
                            JourneyPeriodData period = periods.First(x => x.Type == EnumDriverJourneyType.START_REST.ToInt());

                            period.Periods.Add(new JourneyPeriodTimeData
                            {
                                Start = baseStart,
                                End = baseEnd,
                                StartTime = startEvent.LocalCreationTime.ToString("HH:mm"),
                                EndTime = endEvent != null ? endEvent.LocalCreationTime.ToString("HH:mm") : string.Empty,
                                DeviceId = startEvent.ID_Device.ToString()
                            });

                            events.Add(new JourneyEventData
                            {
                                Title = period.Title,
                                Type = period.Type,
                                StartTime = startEvent.LocalCreationTime,
                                EndTime = endEvent?.LocalCreationTime,
                                DeviceId = startEvent.ID_Device.ToString(),
                                StartLocation = startEvent.Location?.FullAddress ?? "",
                                EndLocation = endEvent?.Location?.FullAddress ?? ""
                            });
                            break;
                        }
                    case var type when type == EnumDriverJourneyType.START_WAIT.ToInt() || type == EnumDriverJourneyType.END_WAIT.ToInt():
                        {
                            JourneyPeriodData period = periods.First(x => x.Type == EnumDriverJourneyType.START_WAIT.ToInt());

                            period.Periods.Add(new JourneyPeriodTimeData
                            {
                                Start = baseStart,
                                End = baseEnd,
                                StartTime = startEvent.LocalCreationTime.ToString("HH:mm"),
                                EndTime = endEvent != null ? endEvent.LocalCreationTime.ToString("HH:mm") : string.Empty,
                                DeviceId = startEvent.ID_Device.ToString()
                            });

                            events.Add(new JourneyEventData
                            {
                                Title = period.Title,
                                Type = period.Type,
                                StartTime = startEvent.LocalCreationTime,
                                EndTime = endEvent?.LocalCreationTime,
                                DeviceId = startEvent.ID_Device.ToString(),
                                StartLocation = startEvent.Location?.FullAddress ?? "",
                                EndLocation = endEvent?.Location?.FullAddress ?? ""
                            });
                            break;
                        }
                    case var type when type == EnumDriverJourneyType.START_DIRECTION.ToInt() || type == EnumDriverJourneyType.END_DIRECTION.ToInt():
                        {
                            JourneyPeriodData period = periods.First(x => x.Type == EnumDriverJourneyType.START_DIRECTION.ToInt());

                            period.Periods.Add(new JourneyPeriodTimeData
                            {
                                Start = baseStart,
                                End = baseEnd,
                                StartTime = startEvent.LocalCreationTime.ToString("HH:mm"),
                                EndTime = endEvent != null ? endEvent.LocalCreationTime.ToString("HH:mm") : string.Empty,
                                DeviceId = startEvent.ID_Device.ToString()
                            });

                            events.Add(new JourneyEventData
                            {
                                Title = period.Title,
                                Type = period.Type,
                                StartTime = startEvent.LocalCreationTime,
                                EndTime = endEvent?.LocalCreationTime,
                                DeviceId = startEvent.ID_Device.ToString(),
                                StartLocation = startEvent.Location?.FullAddress ?? "",
                                EndLocation = endEvent?.Location?.FullAddress ?? ""
                            });
                            break;
                        }
                    case var type when type == EnumDriverJourneyType.START_REPOUSE.ToInt() || type == EnumDriverJourneyType.END_REPOUSE.ToInt():
                        {
                            JourneyPeriodData period = periods.First(x => x.Type == EnumDriverJourneyType.START_REPOUSE.ToInt());

                            period.Periods.Add(new JourneyPeriodTimeData
                            {
                                Start = baseStart,
                                End = baseEnd,
                                StartTime = startEvent.LocalCreationTime.ToString("HH:mm"),
                                EndTime = endEvent != null ? endEvent.LocalCreationTime.ToString("HH:mm") : string.Empty,
                                DeviceId = startEvent.ID_Device.ToString()
                            });

                            events.Add(new JourneyEventData
                            {
                                Title = period.Title,
                                Type = period.Type,
                                StartTime = startEvent.LocalCreationTime,
                                EndTime = endEvent?.LocalCreationTime,
                                DeviceId = startEvent.ID_Device.ToString(),
                                StartLocation = startEvent.Location?.FullAddress ?? "",
                                EndLocation = endEvent?.Location?.FullAddress ?? ""
                            });
                            break;
                        }
                }

                // For a synthetic start this Remove finds nothing; the real end is removed just
                // below.
                journeyData.Remove(startEvent);

                if (endEvent != null)
                    journeyData.Remove(endEvent);
            }

            // Each total adds up the Taken spans of that category's paired events; rest and repose
            // events are not summed here.
            JourneyTotalData totalData = new JourneyTotalData
            {
                TotalMeal = TimeSpan.FromTicks(events.Where(x => x.Type == EnumDriverJourneyType.START_MEAL.ToInt()).Sum(x => x.Taken.Ticks)),
                TotalWait = TimeSpan.FromTicks(events.Where(x => x.Type == EnumDriverJourneyType.START_WAIT.ToInt()).Sum(x => x.Taken.Ticks)),
                TotalDirection = TimeSpan.FromTicks(events.Where(x => x.Type == EnumDriverJourneyType.START_DIRECTION.ToInt()).Sum(x => x.Taken.Ticks)),
                TotalJourney = TimeSpan.FromTicks(events.Where(x => x.Type == EnumDriverJourneyType.START_TRIP.ToInt()).Sum(x => x.Taken.Ticks))
            };

            // Rest is derived as journey minus direction minus meal, so START_REST events and wait
            // time play no part in it. Example: a 10 h journey with 6 h direction and 1 h meal
            // gives 3 h rest. Nothing clamps the value, so direction plus meal longer than the
            // journey yields a negative span.
            totalData.TotalRest = TimeSpan.FromSeconds(totalData.TotalJourney.TotalSeconds - totalData.TotalDirection.TotalSeconds - totalData.TotalMeal.TotalSeconds);

            JourneyDetailData result = new JourneyDetailData
            {
                Periods = periods,
                Events = events,
                Total = totalData
            };

            return result;
        }

        #region Constructor

        internal void CreateIndexes() { }

        public DriverJourneyProxy() : base(true, true, true, false) { }
        #endregion
    }


}
