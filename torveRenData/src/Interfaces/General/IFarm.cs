/*
 * Declares storage operations for Farm records: insert, update, delete and get by id, and listing
 * per user.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IFarm
    {
        void Insert(Farm farm);
        void Update(Farm farm);
        void Delete(string id);
        List<Farm> GetAll(string userId);
        Farm Get(string id);
    }
}
