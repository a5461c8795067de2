/*
 * Declares a single parameterless call that returns a Server statistics object.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Diagnostic
{
    public interface IServer
    {
        Server GetStat();
    }
}
