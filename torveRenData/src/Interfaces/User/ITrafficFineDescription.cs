/*
 * Declares bulk insertion and full listing of TrafficFineDescription entries.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.User;

public interface ITrafficFineDescription
{
    void Insert(List<TrafficFineDescription> descriptions);

    List<TrafficFineDescription> GetAll();
}
