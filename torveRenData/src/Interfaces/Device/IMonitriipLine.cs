/*
 * Defines storage for MonitriipLine entries. Each is added with an identification, code, name,
 * trip type, direction and date. They can be listed per user or per device from a start time.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IMonitriipLine
    {
        void Add(string userId, string deviceId, int identification, string code, string name,
            EnumMonitriipTripType type, EnumMonitriipCodeLineSense direction, DateTime dateTime);
        void Delete(string lineId);
        MonitriipLine Get(string lineId);
        List<MonitriipLine> GetAll(string userId);
        /// <summary>
        /// Takes a deviceId and a startFrom DateTime instead of a user id.
        /// </summary>
        List<MonitriipLine> GetAll(string deviceId, DateTime startFrom);
    }
}
