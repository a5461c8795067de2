/*
 * Declares read-only access to CustomFields records, by id or as a full list.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.User;

public interface ICustomFields
{
    CustomFields Get(string customFieldId);
    List<CustomFields> GetAll();
}
