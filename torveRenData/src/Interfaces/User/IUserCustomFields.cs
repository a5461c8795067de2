/*
 * Declares per-user custom-field storage. Add and Update take and return a UserCustomFields
 * entity, Get needs both the field id and a userId, and Delete needs only the field id.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserCustomFields
    {
        _torveRen.Common.Domain.UserCustomFields Add(_torveRen.Common.Domain.UserCustomFields userCustomFieldsEntity);
        _torveRen.Common.Domain.UserCustomFields Update(string userCustomFieldId, _torveRen.Common.Domain.UserCustomFields userCustomFieldsEntity);
        _torveRen.Common.Domain.UserCustomFields Get(string userCustomFieldId, string userId);
        void Delete(string userCustomFieldId);
        List<_torveRen.Common.Domain.UserCustomFields> GetAll(string userId);
    }
}
