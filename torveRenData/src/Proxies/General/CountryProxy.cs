/*
 * Stores and reads country documents through the shared Mongo base class. Each public method turns
 * its arguments into a driver filter, and for updates a combined set of field assignments, then
 * passes them to the base's insert, update, delete, list or first-match helper.
 */
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;

namespace _torveRen.Data.Proxies.General
{
    public class CountryProxy : MongoBaseNew<Country>, ICountry
    {
        public CountryProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(Country country)
        {
            MongoInsert(country);
        }

        public void Update(Country country)
        {
            // Id, Code, Name and Initials are sent together as one update on the document matched
            // by Id, so stored fields not listed here keep their values.
            UpdateDefinition<Country> update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Id         , country.Id        ),
                mongoUpdate.Set(x => x.Code       , country.Code      ),
                mongoUpdate.Set(x => x.Name       , country.Name      ),
                mongoUpdate.Set(x => x.Initials   , country.Initials  )    );                                      

            MongoUpdate(filter: mongoFilter.Eq(x => x.Id, country.Id), update: update);
        }

        public void Delete(string id)
        {
            // A null id does nothing. Any other id must parse as an ObjectId, or ObjectId.Parse
            // throws before the delete is issued.
            if (id != null)
                MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<Country> GetAll()
        {
            return MongoList(filter: mongoFilter.Empty);
        }

        public Country Get(string id)
        {
            return MongoFirstOrDefault(filter: mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public Country GetByName(string name)
        {
            // Eq compares the whole Name value, and only the first matching document is returned.
            return MongoFirstOrDefault(filter: mongoFilter.Eq(x => x.Name, name));
        }


    }
}
