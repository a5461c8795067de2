/*
 * Declares storage for user telephones: a number lookup returns a list, a user id plus telephone
 * type returns one entry, and Save takes both of these along with the number.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserTelephone
    {
        List<UserTelephone> Get(string telephoneNumber);
        UserTelephone Get(string userId, EnumTelephoneType telephoneType);
        List<UserTelephone> GetAll();
        List<UserTelephone> GetAll(string userId);
        UserTelephone Save(string userId, string number, EnumTelephoneType telephoneType);
    }
}
