/*
 * Declares the contract for last positions under an API token. It stores a device id with its GPS
 * id and lists all entries for a token.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IApiLastPosition
    {
        void Update(string token, string deviceId, string deviceGpsId);

        List<ApiLastPosition> GetAll(string token);
    }
}
