/*
 * Declares the contract for stored API token records. It covers updating with a token string,
 * removing by id, listing up to a limit, and reading a single record with no argument.
 */
using System.Collections.Generic;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IXirgoAPIToken
    {
        void Update(string token);
        void Remove(string id);
        List<XirgoAPIToken> GetAll(int limit);
        XirgoAPIToken Get();
    }
}
