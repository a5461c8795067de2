/*
 * Declares lookup of a stored LocationNew near a coordinate pair, and saving a coordinate with
 * address and road attributes; lanes and speed are nullable.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.General
{
    public interface ILocationNew
    {
        LocationNew GetNear(double latitude, double longitude);
        LocationNew Save(double latitude, double longitude, string streetNumber, string street, string city, string state, string country, string postCode, string driveOn, string roadType, int? lanes, int? speed, string surface);
    }
}
