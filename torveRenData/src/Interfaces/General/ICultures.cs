/*
 * Declares storage operations for Cultures records: insert, update, delete and get by string id,
 * and list one user's records.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface ICultures
    {
        void Insert(Cultures culture);
        void Update(Cultures culture);
        void Delete(string id);
        List<Cultures> GetAll(string userId);
        Cultures Get(string id);
    }
}
