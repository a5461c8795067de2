/*
 * Writes, edits, deletes and queries Prescription documents through the MongoBaseNew helpers
 * (mongoFilter, mongoUpdate, mongoSort and the Mongo* calls). Insert gives each new prescription a
 * sequence number per user and prescription type, which IncNumber derives from the highest stored
 * Number, and it stores dates in UTC. Update sets a fixed list of fields on the document with the
 * same Id instead of replacing the document. The read methods take string ids, parse them to
 * ObjectId, and combine equality, date-range and optional $in filters.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.General
{
    public class PrescriptionProxy : MongoBaseNew<Prescription>, IPrescription
    {
        public PrescriptionProxy() : base(true,false,true,true,false)
        {
            doUseTempCollection48Hr = true;
        }

        public void Insert(Prescription data)
        {
            // This must run before the insert. IncNumber reads the highest Number already stored
            // for this UserId and PrescriptionType, so each user and type pair has its own
            // sequence.
            data.Number = IncNumber(data.UserId, data.PrescriptionType);
            data.CreationTime = DateTimeUtil.UtcNow;
            // Update converts DatePrescription the same way, so every saved DatePrescription is
            // kept in UTC.
            data.DatePrescription = DateTimeUtil.ToUtc(data.DatePrescription);
            MongoInsert(data);
        }

        public void Update(Prescription data)
        {
            var filter = mongoFilter.Eq(x => x.Id, data.Id);
            // Only these fields change, so CreationTime and any field not listed keep their stored
            // values. Number is written as given and is not recomputed. A null DateRealized is
            // stored as null rather than converted.
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.UserId, data.UserId),
                mongoUpdate.Set(x => x.PrescriptionType, data.PrescriptionType),
                mongoUpdate.Set(x => x.Number, data.Number),
                mongoUpdate.Set(x => x.Status, data.Status),
                mongoUpdate.Set(x => x.DatePrescription, DateTimeUtil.ToUtc(data.DatePrescription)),
                mongoUpdate.Set(x => x.DateRealized, data.DateRealized == null ? null : DateTimeUtil.ToUtc(data.DateRealized.GetValueOrDefault())),
                mongoUpdate.Set(x => x.Operators, data.Operators),
                mongoUpdate.Set(x => x.DeviceId, data.DeviceId),
                mongoUpdate.Set(x => x.DeviceName, data.DeviceName),
                mongoUpdate.Set(x => x.CropType, data.CropType),
                mongoUpdate.Set(x => x.Areas, data.Areas),
                mongoUpdate.Set(x => x.SprayConditions, data.SprayConditions),
                mongoUpdate.Set(x => x.Sprays, data.Sprays),
                mongoUpdate.Set(x => x.Harvests, data.Harvests),
                mongoUpdate.Set(x => x.Seeders, data.Seeders)
            );

            MongoUpdate(filter, update);
        }

        public void Delete(string id)
        {
            // A null id is ignored. A non-null id that is not a valid ObjectId makes
            // ObjectId.Parse throw.
            if (id != null)
            {
                MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
            }
        }

        public List<Prescription> GetAll(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
        }

        public List<Prescription> GetAll(string userId, EnumPrescriptionType prescriptionType)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), mongoFilter.Eq(x => x.PrescriptionType, prescriptionType)));
        }

        public List<Prescription> GetAll(string userId, EnumPrescriptionType prescriptionType, Interval interval, List<string> areas, List<string> devices)
        {
            var filterForUser = mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId));
            var filterForPrescriptionType = mongoFilter.Eq(x => x.PrescriptionType, prescriptionType);
            // Both ends are inclusive, so a prescription dated exactly interval.End is returned.
            var filterForDate = mongoFilter.And(mongoFilter.Gte(x => x.DatePrescription, interval.Start), mongoFilter.Lte(x => x.DatePrescription, interval.End));
            FilterDefinition<Prescription> filterTotal;

            // A null list means there is no filter on that field. An empty list is different: $in
            // with no values matches nothing, so the result is empty.
            if (areas != null && devices != null)
            {
                // The dotted path matches a prescription when any element of its Areas array has
                // an AreaId in the list.
                var filterForAreas = mongoFilter.In("Areas.AreaId", areas.Select(ObjectId.Parse));
                var filterForDevices = mongoFilter.In(x => x.DeviceId, devices.Select(ObjectId.Parse));
                filterTotal = mongoFilter.And(filterForUser, filterForPrescriptionType, filterForDate, filterForAreas, filterForDevices);
            }
            else if (areas != null)
            {
                var filterForAreas = mongoFilter.In("Areas.AreaId", areas.Select(ObjectId.Parse));
                filterTotal = mongoFilter.And(filterForUser, filterForPrescriptionType, filterForDate, filterForAreas);
            }
            else if (devices != null)
            {
                var filterForDevices = mongoFilter.In(x => x.DeviceId, devices.Select(ObjectId.Parse));
                filterTotal = mongoFilter.And(filterForUser, filterForPrescriptionType, filterForDate, filterForDevices);
            }
            else
            {
                filterTotal = mongoFilter.And(filterForUser, filterForPrescriptionType, filterForDate);
            }

            return MongoList(filterTotal);
        }

        public Prescription Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }
        private long IncNumber(ObjectId userId, EnumPrescriptionType prescriptionType)
        {
            // The list is sorted by Number in descending order, so its first item, if there is
            // one, holds the highest number for this user and type.
            Prescription lastPrescription = MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.UserId, userId), 
                mongoFilter.Eq(x => x.PrescriptionType, prescriptionType))
                ,mongoSort.Descending(x => x.Number),0, 1)
                .FirstOrDefault();

            // For example, a highest stored Number of 7 gives 8. With no earlier prescription for
            // this user and type, the sequence starts at 1.
            if (lastPrescription is not null)
            {
                return lastPrescription.Number + 1;
            }

            return 1;
        }
    }
}
