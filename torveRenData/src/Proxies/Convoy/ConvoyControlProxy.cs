/*
 * Stores and queries convoy control records in MongoDB through the MongoBaseNew helpers, building
 * every filter with mongoFilter and every change with mongoUpdate. String ids from callers become
 * ObjectIds through ObjectId.Parse, so a malformed id throws before any query runs. Update first
 * gives new ObjectIds to nested lubricants, supplies and receipts, then overwrites a fixed set of
 * fields. UpdateStatus changes only the status and the timestamp tied to that status.
 */
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Convoy;

namespace _torveRen.Data.Proxies.Convoy
{
    public class ConvoyControlProxy : MongoBaseNew<ConvoyControl>, IConvoyControl
    {
        public void Insert(ConvoyControl convoyControl)
        {
            this.MongoInsert(convoyControl);
        }
        public void Remove(string id)
        {
            this.MongoDelete(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }
        public ConvoyControl Get(string id)
        {
            return this.MongoSingle(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }
        public List<ConvoyControl> GetAll(string userId, string deviceId)
        {
            // A record matches only when both DeviceId and UserId equal the arguments.
            return this.MongoList(this.mongoFilter.And(this.mongoFilter.Eq(x => x.DeviceId, deviceId),
                                                        this.mongoFilter.Eq(x => x.UserId, userId)));
        }
        public List<ConvoyControl> GetAllWithoutFilters()
        {
            // The empty filter matches every document in the collection, whatever its user or
            // device.
            return this.MongoList(this.mongoFilter.Empty);
        }
        public List<ConvoyControl> GetReport(string userId, List<string> devices, List<EnumConvoyStatus> status, DateTime startDate, DateTime endDate)
        {
            // All five conditions are joined with And. A record must belong to userId, have a
            // DeviceId in devices and a Status in status, and have a CreationTime within the
            // range. Both date bounds are inclusive. An empty devices or status list matches no
            // records, since a MongoDB $in over an empty array matches nothing.
            var filters = new List<FilterDefinition<ConvoyControl>>();
            filters.Add(this.mongoFilter.Eq(x => x.UserId, userId));
            filters.Add(this.mongoFilter.In(x => x.DeviceId, devices));
            filters.Add(this.mongoFilter.In(x => x.Status, status));
            filters.Add(this.mongoFilter.Gte(x => x.CreationTime, startDate));
            filters.Add(this.mongoFilter.Lte(x => x.CreationTime, endDate));

            return this.MongoList(this.mongoFilter.And(filters));
        }
        public List<ConvoyControl> GetAll(string userId, EnumConvoyStatus status)
        {
            return this.MongoList(this.mongoFilter.And(this.mongoFilter.Eq(x => x.Status, status),
                                                       this.mongoFilter.Eq(x => x.UserId, userId)));
        }
        public void Update(ConvoyControl convoyControl)
        {
            // Runs before the update is built so that the Set calls for Supplies, Lubricants and
            // Receipts write the lists with their new ids. The object passed in is changed in
            // place, and none of the three lists may be null.
            convoyControl = AddIdsInObjects(convoyControl);

            // Only the fields named here are overwritten on the document with the same Id. UserId
            // and any field not listed keep their stored values.
            this.MongoUpdateOne(this.mongoFilter.Eq(x => x.Id, convoyControl.Id),
                                this.mongoUpdate.Combine(
                                    this.mongoUpdate.Set(x => x.DeviceId, convoyControl.DeviceId),
                                    this.mongoUpdate.Set(x => x.Status, convoyControl.Status),
                                    this.mongoUpdate.Set(x => x.Supplies, convoyControl.Supplies),
                                    this.mongoUpdate.Set(x => x.CreationTime, convoyControl.CreationTime),
                                    this.mongoUpdate.Set(x => x.FinishedTime, convoyControl.FinishedTime),
                                    this.mongoUpdate.Set(x => x.Lubricants, convoyControl.Lubricants),
                                    this.mongoUpdate.Set(x => x.Receipts, convoyControl.Receipts),
                                    this.mongoUpdate.Set(x => x.ManagerApprovalDate, convoyControl.ManagerApprovalDate),
                                    this.mongoUpdate.Set(x => x.CoordinatorApprovalDate, convoyControl.CoordinatorApprovalDate),
                                    this.mongoUpdate.Set(x => x.RejectedStatusTime, convoyControl.RejectedStatusTime),
                                    this.mongoUpdate.Set(x => x.UpdateUserName, convoyControl.UpdateUserName)
                                ));
        }

        public void UpdateStatus(string id, EnumConvoyStatus status)
        {
            var updates = new List<UpdateDefinition<ConvoyControl>>();
            // Status is always written. The switch adds at most two timestamp fields, and any
            // status not listed below changes only Status.
            updates.Add(this.mongoUpdate.Set(x => x.Status, status));

            switch (status)
            {
                // Each timestamp is DateTime.Now passed through DateTimeUtil.ToUtc, taken at the
                // moment of the call.
                case EnumConvoyStatus.REJECTED:
                    updates.Add(
                        this.mongoUpdate.Set(
                                x => x.RejectedStatusTime, DateTimeUtil.ToUtc(DateTime.Now)
                            )
                        );
                    break;
                case EnumConvoyStatus.PENDING_COORDINATOR:
                    updates.Add(
                        this.mongoUpdate.Set(
                            x => x.ManagerApprovalDate, DateTimeUtil.ToUtc(DateTime.Now)
                            )
                        );
                    
                    break;
                // FINISHED stamps both FinishedTime and CoordinatorApprovalDate. Each reads
                // DateTime.Now on its own, so the two values can differ by a few ticks.
                case EnumConvoyStatus.FINISHED:
                    updates.Add(
                        this.mongoUpdate.Set(
                            x => x.FinishedTime, DateTimeUtil.ToUtc(DateTime.Now)
                            )
                        );
                    
                    updates.Add(
                        this.mongoUpdate.Set(
                            x => x.CoordinatorApprovalDate, DateTimeUtil.ToUtc(DateTime.Now)
                            )
                        );
                    break;
            }


            // All collected updates are combined and applied together to the document matching id.
            this.MongoUpdateOne(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                                this.mongoUpdate.Combine(updates)
                                );
        }

        /// <summary>
        /// Walks Lubricants, Supplies and Receipts and assigns ObjectId.GenerateNewId to any item
        /// whose Id is ObjectId.Empty. Items that already have an Id keep it, so calling Update
        /// again leaves existing ids unchanged.
        /// </summary>
        private ConvoyControl AddIdsInObjects(ConvoyControl convoyControl)
        {
            convoyControl.Lubricants.ForEach(x => { if (x.Id == ObjectId.Empty) x.Id = ObjectId.GenerateNewId(); });
            convoyControl.Supplies.ForEach(x => { if (x.Id == ObjectId.Empty) x.Id = ObjectId.GenerateNewId(); });
            convoyControl.Receipts.ForEach(x => { if (x.Id == ObjectId.Empty) x.Id = ObjectId.GenerateNewId(); });

            return convoyControl;
        }
    }
}
