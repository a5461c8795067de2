/*
 * Declares data access for Branch records that belong to a user. Add and Update each have two
 * overloads, with and without the tax fields. The interface also covers deletion, lookup by id or
 * by document, and listing either per user or across all users.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.User;

public interface IBranch
{
    Branch Add(string userId, string name, string email, string document, string document2, string landline,
        string postcode, string street, string county, string city, string state, string description,
        string cfop, bool taxSameCity, EnumUserTax taxType, string country, bool isInactive);

    /// <summary>
    /// This overload is the same as the first Add except that it has no cfop, taxSameCity or
    /// taxType arguments.
    /// </summary>
    Branch Add(string userId, string name, string email, string document, string document2, string landline,
        string postcode, string street, string county, string city, string state, string description, string country, bool isInactive);

    Branch Update(string branchId, string name, string email, string document, string document2, string landline,
        string postcode, string street, string county, string city, string state, string description,
        string cfop, bool taxSameCity, EnumUserTax taxType, string country, bool isInactive);

    /// <summary>
    /// This overload matches the shorter Add and leaves out the three tax arguments.
    /// </summary>
    Branch Update(string branchId, string name, string email, string document, string document2, string landline,
        string postcode, string street, string county, string city, string state, string description, string country, bool isInactive);

    void Delete(string branchId);

    Branch Get(string branchId);

    Branch GetByDocument(string document);

    /// <summary>
    /// onlyActive is nullable and defaults to null, so callers can omit it.
    /// </summary>
    List<Branch> GetAll(string userId, bool? onlyActive = null);

    List<Branch> GetAll();
}
