/*
 * Declares storage of per-user passbook products with a name and an integer endurance value.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IPassbookProduct
    {
        PassbookProduct Add(string userId, string name, int endurance);
        void Delete(string passbookId);
        List<PassbookProduct> GetAll(string userId);
    }
}
