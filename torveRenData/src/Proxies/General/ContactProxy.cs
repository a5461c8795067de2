/*
 * Stores contact messages in MongoDB and moves them from opened to closed. Add creates an opened
 * record, Close reloads one through Get by its ObjectId string and saves it with the flag cleared,
 * and the two list methods page records by that flag.
 */
#region using

using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;

#endregion

namespace _torveRen.Data.Proxies.General
{
    public class ContactProxy : MongoBase<Contact, MongoPrimary>, IContact
    {
        public ContactProxy() : base(true, true, true, false)
        {
        }

        #region IContact

        public Contact Add(string name, string email, string telephone, string message)
        {
            // Each field goes to Asserter.Check with the bounds 1 and 50, or 1 and 10000 for the
            // message, before any record is built.
            Asserter.Check(name, 1, 50);
            Asserter.Check(email, 1, 50);
            Asserter.Check(telephone, 1, 50);
            Asserter.Check(message, 1, 10000);

            var contact = new Contact
            {
                Message = message,
                CreationTime = DateTimeUtil.UtcNow,
                Email = email,
                IsOpened = true,
                Name = name,
                Telephone = telephone
            };

            MongoAdd(contact);
            return contact;
        }

        public void Close(string contactId)
        {
            // The record is read first so that the save writes back its stored fields with only
            // IsOpened changed.
            var contact = Get(contactId);
            contact.IsOpened = false;
            MongoSave(contact);
        }

        public Contact Get(string contactId)
        {
            return MongoSingle(Query.EQ(PropertyName(x => x.ID, false), ObjectId.Parse(contactId)), true);
        }

        public List<Contact> GetAllClosed(Paging paging)
        {
            // OrderBy runs after MongoSelect has applied paging, so only the records of this page
            // are sorted by creation time.
            return MongoSelect(x => !x.IsOpened, paging).OrderBy(x => x.CreationTime).ToList();
        }

        public List<Contact> GetAllOpened(Paging paging)
        {
            return MongoSelect(x => x.IsOpened, paging).OrderBy(x => x.CreationTime).ToList();
        }

        #endregion

        internal void CreateIndexes()
        {
        }
    }
}
