/*
 * Declares a store for DenoxLog entries that exposes only Add.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device;

public interface IDenoxLog
{
    void Add(DenoxLog log);
}
