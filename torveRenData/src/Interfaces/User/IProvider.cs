/*
 * Declares data access for Provider records: add and update, delete, lookups by id or by a user's
 * document, and listings per user or of internal providers.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.User;

public interface IProvider
{
    Provider Add(string userId, string name, string fantasyName, string document, string description, string address, string city,
        string state, string postcode, PointData pointData, bool internalUsage);
    
    /// <summary>
    /// Update has no userId or internalUsage parameter, so neither can be changed through it.
    /// </summary>
    Provider Update(string providerId, string name, string fantasyName, string document, string description, string address, string city,
        string state, string postcode, PointData pointData);

    void Delete(string providerId);

    Provider Get(string providerId);

    /// <summary>
    /// The document lookup is scoped by userId.
    /// </summary>
    Provider GetByDocument(string userId, string document);

    List<Provider> GetAll(string userId);

    List<Provider> GetAllInternal();
}
