/*
 * Declares add, list, get, update and delete operations for UserCrud records, each single record
 * keyed by a string id.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserCrud
    {
        void Add(string name, int idade, decimal altura, DateTime dataNascimento);
        List<_torveRen.Common.Domain.UserCrud> GetAll();
        _torveRen.Common.Domain.UserCrud Get(string userCrudId);
        void Update(string userCridId, string name, int idade, decimal altura, DateTime dataNascimento);
        void Delete(string userCrudId);
    }
}
