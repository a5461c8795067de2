/*
 * Declares storage operations for Country records: insert, update, delete by string id, and lookup
 * by id, by name or all.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface ICountry
    {
        void Insert(Country country);
        void Update(Country country);
        void Delete(string id);
        List<Country> GetAll();
        Country Get(string id);
        Country GetByName(string name);
    }
}
