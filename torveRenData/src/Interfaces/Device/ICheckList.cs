/*
 * Declares checklist storage: add, update by id, delete with the acting user's id and name, fetch,
 * list and count per user, and reorder.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device;

public interface ICheckList
{
    CheckList Add(CheckList checkList);
    void Update(string checkListId, CheckList checkList);
    void Delete(string id, string updateUserID, string updateUserName);
    CheckList Get(string id);
    List<CheckList> GetAll(string userId);
    long GetAllTotalSpan(string userId);
    List<CheckList> GetAll();
    /// <summary>
    /// rename defaults to an empty string; a CheckList is returned.
    /// </summary>
    CheckList ReorderCheckList(string checkListId, string id, int order, string rename = "");
}
