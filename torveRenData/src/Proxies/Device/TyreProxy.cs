/*
 * Stores tyres per user and tracks where each one is mounted. Add creates a tyre in STOCK with an
 * empty history. Update either sets the current device, position, axle, mileage, groove and date
 * fields, or finishes a cycle: it clears those fields back to STOCK and pushes the supplied values
 * as a new History entry with its own HistoryId. UpdateTyreHistory later fills end mileage or
 * groove on one such entry by that HistoryId. Delete only marks a tyre GARBAGE with a discard
 * reason, so the document remains and reports can still filter on its status.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class TyreProxy : MongoBaseNew<Tyre>, ITyre
    {
        public TyreProxy() : base(true, true, true, true, false)
        {
        }

        #region Public Method(s)
        /// <summary>
        /// A new tyre is stored in STOCK with an empty History and no device, position or mileage
        /// values; userId and brandId must both parse as ObjectIds.
        /// </summary>
        public Tyre Add(string userId, string brandId, string brandName, string model, string number, int? numberOfReclain, string marking, EnumTyreType type)
        {
            Tyre result = new Tyre
            {
                UserId = ObjectId.Parse(userId),
                BrandId = ObjectId.Parse(brandId),
                BrandName = brandName,
                Model = model,
                Number = number,
                Status = EnumTyreStatus.STOCK,
                Type = type,
                ReclainTimes = numberOfReclain,
                Marking = marking,
                History = new List<TyreHistory>()
            };

            MongoInsert(result);

            return result;
        }

        /// <summary>
        /// Tyres are inserted as given: no status, history or owner defaults are applied, unlike
        /// Add.
        /// </summary>
        public void Insert(List<Tyre> tyres)
        {
            MongoInsert(tyres);
        }

        /// <summary>
        /// All changes, including the fields common to both branches, are gathered into one list
        /// and sent as a single combined update on the tyre id. Every common field is overwritten
        /// with its argument even when that argument is null, so callers must pass current values
        /// for fields they do not mean to change.
        /// </summary>
        public Tyre Update(string tyreId, string deviceId, string deviceName, string brandId, string brandName, string model, string number, EnumTyrePosition tyrePosition, EnumTyreAxle axle, int? value, double? startKm, double? endKm, double? startGroove, double? endGroove, DateTime? startDate, DateTime? endDate, bool doFinishCicle, string observation, int? numberOfReclain, string marking, EnumTyreType type, string updateUserID, string updateUserName)
        {
            Tyre tyre = Get(tyreId);
            // brandId is parsed unconditionally, so a null or malformed id throws before any
            // update is sent.
            var updateList = new List<UpdateDefinition<Tyre>>
            {
                mongoUpdate.Set(x => x.BrandId, ObjectId.Parse(brandId)),
                mongoUpdate.Set(x => x.BrandName, brandName),
                mongoUpdate.Set(x => x.Model, model),
                mongoUpdate.Set(x => x.Number, number),
                mongoUpdate.Set(x => x.Type, type),
                mongoUpdate.Set(x => x.Value, value),
                mongoUpdate.Set(x => x.Observation, observation),
                mongoUpdate.Set(x => x.ReclainTimes, numberOfReclain),
                mongoUpdate.Set(x => x.Marking, marking),
                mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
            };

            // Finishing a cycle returns the tyre to stock: the live mounting fields are reset, and
            // the values passed in are archived as a history entry instead of being written onto
            // the tyre.
            if (doFinishCicle)
            {
                updateList.Add(mongoUpdate.Set(x => x.DeviceId, null));
                updateList.Add(mongoUpdate.Set(x => x.DeviceName, null));
                updateList.Add(mongoUpdate.Set(x => x.Position, EnumTyrePosition.NONE));
                updateList.Add(mongoUpdate.Set(x => x.Axle, EnumTyreAxle.NONE));
                updateList.Add(mongoUpdate.Set(x => x.StartKm, null));
                updateList.Add(mongoUpdate.Set(x => x.EndKm, null));
                updateList.Add(mongoUpdate.Set(x => x.StartGroove, null));
                updateList.Add(mongoUpdate.Set(x => x.EndGroove, null));
                updateList.Add(mongoUpdate.Set(x => x.StartDate, null));
                updateList.Add(mongoUpdate.Set(x => x.EndDate, null));
                updateList.Add(mongoUpdate.Set(x => x.Status, EnumTyreStatus.STOCK));

                // The history entry is built from the arguments, not from the stored tyre. It gets
                // a fresh HistoryId so UpdateTyreHistory can address it later, and an empty
                // deviceId is recorded as null.
                var tyreHistory = new TyreHistory
                {
                    HistoryId = ObjectId.GenerateNewId(),
                    DeviceId = string.IsNullOrEmpty(deviceId) ? null : ObjectId.Parse(deviceId),
                    DeviceName = deviceName,
                    Position = tyrePosition,
                    StartKm = startKm,
                    EndKm = endKm,
                    StartDate = startDate,
                    EndDate = endDate,
                    Axle = axle,
                    EndGroove = endGroove,
                    StartGroove = startGroove,
                    Value = value,
                    Type = type,
                    Observation = observation
                };

                updateList.Add(mongoUpdate.Push(x => x.History, tyreHistory));
            }
            else
            {
                // Without a finished cycle, the arguments become the current mounting state and
                // the status follows deviceId. For example, deviceId "" gives DeviceId null and
                // STOCK, while any non-empty id gives IN_USE.
                updateList.Add(mongoUpdate.Set(x => x.DeviceId, string.IsNullOrEmpty(deviceId) ?
                                                                            null :
                                                                            ObjectId.Parse(deviceId)));
                updateList.Add(mongoUpdate.Set(x => x.DeviceName, deviceName));
                updateList.Add(mongoUpdate.Set(x => x.Position, tyrePosition));
                updateList.Add(mongoUpdate.Set(x => x.StartKm, startKm));
                updateList.Add(mongoUpdate.Set(x => x.EndKm, endKm));
                updateList.Add(mongoUpdate.Set(x => x.StartDate, startDate));
                updateList.Add(mongoUpdate.Set(x => x.EndDate, endDate));
                updateList.Add(mongoUpdate.Set(x => x.Axle, axle));
                updateList.Add(mongoUpdate.Set(x => x.EndGroove, endGroove));
                updateList.Add(mongoUpdate.Set(x => x.StartGroove, startGroove));
                updateList.Add(mongoUpdate.Set(x => x.Status, string.IsNullOrEmpty(deviceId) ?
                                                                            EnumTyreStatus.STOCK :
                                                                            EnumTyreStatus.IN_USE));
            }

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(tyreId)),
                        mongoUpdate.Combine(updateList));

            return tyre;
        }

        /// <summary>
        /// Sets end values on one history entry. The filter requires the tyre id and an element
        /// with the given HistoryId, and the positional $ in the paths targets the first matching
        /// History element.
        /// </summary>
        public void UpdateTyreHistory(string historyId, string tyreId, double? endKm, double? endGroove)
        {
            var filter = Builders<Tyre>.Filter
                                       .And(Builders<Tyre>.Filter.Eq(x => x.Id, ObjectId.Parse(tyreId)),
                                            Builders<Tyre>.Filter.Eq("History.HistoryId", ObjectId.Parse(historyId)));
            var updateList = new List<UpdateDefinition<Tyre>>();

            // Only supplied values are written: endKm 1200 with endGroove null sets just
            // History.$.EndKm and leaves the stored EndGroove as it was.
            if (endKm.HasValue)
            {
                updateList.Add(Builders<Tyre>.Update.Set("History.$.EndKm", endKm.Value));
            }

            if (endGroove.HasValue)
            {
                updateList.Add(Builders<Tyre>.Update.Set("History.$.EndGroove", endGroove.Value));
            }

            // With neither value supplied, the list is empty and no update is sent.
            if (updateList.Any())
            {
                var update = Builders<Tyre>.Update.Combine(updateList);
                MongoUpdate(filter, update);
            }
        }

        /// <summary>
        /// A soft delete: the document stays, its status becomes GARBAGE, and the discard reason id
        /// and name are copied onto it, so GetAll still returns it.
        /// </summary>
        public void Delete(string tyreId, string discardReasonId, string discardReasonName)
        {
            var updateList = new List<UpdateDefinition<Tyre>>
            {
                mongoUpdate.Set(x => x.Status, EnumTyreStatus.GARBAGE),
                mongoUpdate.Set(x => x.DiscardResonId, ObjectId.Parse(discardReasonId)),
                mongoUpdate.Set(x => x.DiscardReasonName, discardReasonName)
            };

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(tyreId)),
                        mongoUpdate.Combine(updateList));
        }

        public List<Tyre> GetAll(string userId)
        {
            // The user's tyres are fetched first and then sorted by brand name, then model, then
            // number.
            var coll = MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), null);

            return coll.OrderBy(x => x.BrandName).
                        ThenBy(x => x.Model).ThenBy(x => x.Number).ToList();
        }

        public List<Tyre> GetAllReport(string userId, string brandId, string model, string deviceId, EnumTyrePosition? position, EnumTyreStatus? status)
        {
            // The owner filter is always present. Each optional criterion below is added only when
            // given, and all are joined with And; for example, brandId "" with status IN_USE
            // yields user AND status.
            var filterList = new List<FilterDefinition<Tyre>>() { mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)) };

            if (!string.IsNullOrEmpty(brandId))
            {
                filterList.Add(mongoFilter.Eq(x => x.BrandId, ObjectId.Parse(brandId)));
            }

            if (!string.IsNullOrEmpty(deviceId))
            {
                filterList.Add(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
            }

            if (!string.IsNullOrEmpty(model))
            {
                filterList.Add(mongoFilter.Eq(x => x.Model, model));
            }

            if (position.HasValue)
            {
                filterList.Add(mongoFilter.Eq(x => x.Position, position));
            }

            if (status.HasValue)
            {
                filterList.Add(mongoFilter.Eq(x => x.Status, status));
            }

            return MongoList(mongoFilter.And(filterList), null);
        }

        public Tyre Get(string tyreId)
        {
            return MongoSingle(mongoFilter.Eq(x => x.Id, ObjectId.Parse(tyreId)), false);
        }

        /// <summary>
        /// Number is checked only within the given user's tyres, so two users may hold the same
        /// number; any count above zero means it exists.
        /// </summary>
        public bool Exists(string userId, string number)
        {
            return MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                                              mongoFilter.Eq(x => x.Number, number))) > 0;
        }

        internal void CreateIndexes()
        {

        }
        #endregion
    }
}
