/*
 * Defines storage for NotationGoal entries. Goals are changed through a string value by id, and
 * looked up by id, by user, or by an int code together with a user id.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface INotationGoal
    {
        void Insert(NotationGoal notationGoal);
        void Delete(string id);
        void Update(string id, string value);

        NotationGoal Get(string id);

        List<NotationGoal> GetAllByUser(string userId);

        NotationGoal GetByCode(int code, string userId);
    }
}
