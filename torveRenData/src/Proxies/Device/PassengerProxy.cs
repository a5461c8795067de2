/*
 * Manages passenger records in Mongo, each tied to an owning user id. Passengers are created
 * active, with a digits-only document and a UTC creation time. Delete only clears IsActive, while
 * RemoveOfSystem erases the record. Lookups go by id, by owner plus RFID card or document, or by a
 * set of owners, and CreateIndexes adds indexes on the owner and card-number fields those lookups
 * filter on.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class PassengerProxy : MongoBaseNew<Passenger>, IPassenger
    {
        public PassengerProxy() : base() { }

        /// <summary>
        /// ObjectId.Parse throws a FormatException on a malformed userId, so nothing is inserted in
        /// that case.
        /// </summary>
        public void Add(string userId, string name, string document, string enrolment, string rfidCardNumber, string telephone, string email)
        {
            var passenger = new Passenger
            {
                UserId = ObjectId.Parse(userId),
                Name = name,
                Document = Text.OnlyNumbers(document, string.Empty),
                Telephone = telephone,
                Enrolment = enrolment,
                IsActive = true,
                RfidCardNumber = rfidCardNumber,
                CreationTime = DateTimeUtil.UtcNow,
                Email = email
            };

            MongoInsert(passenger);
        }

        public void Update(string passengerId, string name, string document, string enrolment, string rfidCardNumber, string telephone, string email, bool isActive)
        {
            // Overwrites every editable field at once, IsActive included, so callers must pass all
            // values and not only the changed ones; UserId and CreationTime are left untouched.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(passengerId)),
                        mongoUpdate.Combine(mongoUpdate.Set(x => x.Name, name),
                        mongoUpdate.Set(x => x.Document, Text.OnlyNumbers(document, string.Empty)),
                        mongoUpdate.Set(x => x.Telephone, telephone),
                        mongoUpdate.Set(x => x.Enrolment, enrolment),
                        mongoUpdate.Set(x => x.RfidCardNumber, rfidCardNumber),
                        mongoUpdate.Set(x => x.Email, email),
                        mongoUpdate.Set(x => x.IsActive, isActive)));
        }

        public void Delete(string passengerId)
        {
            // This is a soft delete: the passenger stays stored and still comes back from Get,
            // GetAll and GetByRfidOrDocument, only with IsActive false.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(passengerId)), mongoUpdate.Set(x => x.IsActive, false));
        }

        public void RemoveOfSystem(string passengerId)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(passengerId)));
        }

        public Passenger Get(string passengerId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(passengerId)));
        }

        public Passenger GetByRfidOrDocument(string userId, string rfid, string document)
        {
            // The owner filter is built before the empty-input check, so a malformed userId throws
            // even when rfid and document are both empty.
            var filters = new List<FilterDefinition<Passenger>> { mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)) };

            if (string.IsNullOrEmpty(rfid) && string.IsNullOrEmpty(document))
            {
                return null;
            }

            // The filters are joined with And, so when both rfid and document are set the
            // passenger must match both. For example, rfid "A1" with an empty document matches on
            // owner and card only.
            if (!string.IsNullOrEmpty(rfid))
            {
                filters.Add(mongoFilter.Eq(x => x.RfidCardNumber, rfid));
            }
            if (!string.IsNullOrEmpty(document))
            {
                // The document is reduced to its digits before comparing, as Add and Update store
                // only its digits.
                filters.Add(mongoFilter.Eq(x => x.Document, Text.OnlyNumbers(document, string.Empty)));
            }


            return MongoFirstOrDefault(mongoFilter.And(filters));
        }

        public List<Passenger> GetAll(List<string> userId)
        {
            // Sorting by Name happens in memory after the query; an empty list matches no
            // passengers.
            return MongoList(mongoFilter.In(x => x.UserId, userId.Select(ObjectId.Parse))).OrderBy(x => x.Name).ToList();
        }

        internal void CreateIndexes()
        {
            MongoIndex(mongoIndexKeys.Ascending(x => x.UserId), new CreateIndexOptions { Background = true });
            MongoIndex(mongoIndexKeys.Ascending(x => x.RfidCardNumber), new CreateIndexOptions { Background = true });
        }
    }
}
