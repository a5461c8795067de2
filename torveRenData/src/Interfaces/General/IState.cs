/*
 * Stores states with their cities. Update takes a new list of cities for a state id.
 */
namespace _torveRen.Data.Interfaces.General;

using _torveRen.Common.Domain;

public interface IState
{
    State Add(string name, string code, string capital, List<City> cities);

    void Update(string stateId, List<City> cities);
    List<State> GetAll();
}
