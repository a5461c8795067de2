/*
 * Declares listing all entries, adding one with its model list and EnumFipeType, and appending a
 * single model string to an existing entry by id.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.Device;

public interface IFipe
{
    List<Fipe> GetAll();
    void Add(string name, List<FipeModel> models, EnumFipeType type);
    void AddModel(string fipeId, string model);
}
