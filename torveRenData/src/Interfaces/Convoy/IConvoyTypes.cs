/*
 * Contract for ConvoyTypes records: single or bulk insert, update, removal, lookup by id and by
 * user.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.Convoy;

public interface IConvoyTypes
{
    void InsertMany(List<ConvoyTypes> types);

    void Insert(ConvoyTypes type);

    void Remove(string typeId);

    ConvoyTypes Get(string id);

    List<ConvoyTypes> GetAll(string userId);

    List<ConvoyTypes> GetAllByType(string userId, EnumConvoyTypes type);

    void Update(ConvoyTypes type);
}
