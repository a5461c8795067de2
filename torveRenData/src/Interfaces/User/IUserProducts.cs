/*
 * Declares storage for a user's products: add under a user id, update or fetch by product id, list
 * per user, and delete one id or a list of ids.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserProducts
    {
        UserProducts Add(string userId, string name, EnumUserProductsType? type = null);
        UserProducts Update(string id, string name, EnumUserProductsType? type = null);
        UserProducts Get(string id);
        List<UserProducts> GetAll(string userId);
        void Delete(string id);
        void DeleteBulk(List<string> ids);
    }
}
