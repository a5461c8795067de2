/*
 * Declares email restrictions: adding one with a type and notification text, linking it to a user,
 * and checking existence.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.General
{
    public interface IEmailRestriction
    {
        void Add(string email, EnumEmailRestrictionType type, string notification);
        void UpdateUser(string email, string userId);
        bool Any(string email);
    }
}
