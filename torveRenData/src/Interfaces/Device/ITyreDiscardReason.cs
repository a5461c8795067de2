/*
 * Declares the contract for tyre discard reasons under a user id. It covers adding, renaming,
 * reading one, listing and deleting by id.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface ITyreDiscardReason
    {
        TyreDiscardReason Add(string userId, string name);
        TyreDiscardReason Update(string id, string name);
        List<TyreDiscardReason> GetAll(string userId);
        TyreDiscardReason Get(string id);
        void Delete(string id);
    }
}
