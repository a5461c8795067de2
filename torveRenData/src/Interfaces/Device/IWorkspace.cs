/*
 * Declares the contract for a user's workspaces, each tied to an area by id and name. It covers
 * adding one, checking existence by user and area, reading one, listing and deleting.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IWorkspace
    {
        Workspace Get(string workspaceId);
        List<Workspace> GetAll(string userId);
        bool Exists(string userId, string areaId);
        void Delete(string workspaceId);
        Workspace Add(string userId, string areaId, string areaName, string workspaceName);
    }
}
