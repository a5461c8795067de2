/*
 * Defines how a LogServer record is stored and how one is fetched back by its string id.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface ILogServer
    {
        void Add(LogServer log);

        /// <summary>
        /// The lookup key is a string id. The result is the LogServer type itself, not a list.
        /// </summary>
        LogServer GteById(string id);
    }
}
