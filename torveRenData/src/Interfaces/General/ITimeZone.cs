/*
 * Inserts, updates, deletes and reads time zones by id or name. The alias makes TimeZone refer to
 * the domain type rather than System.TimeZone.
 */
using _torveRen.Common.Domain;
using TimeZone = _torveRen.Common.Domain.TimeZone;

namespace _torveRen.Data.Interfaces.General;

public interface ITimeZone
{
    void Insert(TimeZone timeZone);
    void Update(TimeZone timeZone);
    void Delete(string id);
    List<TimeZone> GetAll();
    TimeZone Get(string id);
    TimeZone GetByName(string name);
}
