/*
 * Declares checklist-item storage; items are inserted as a batch through InsertBulk, which returns
 * a list, and updated, deleted or read singly.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device;

public interface ICheckListItem
{
    List<CheckListItem> InsertBulk(List<CheckListItem> checkList);
    void Update(string id, CheckListItem checkListItem);
    void Delete(string id);
    CheckListItem Get(string id);
    List<CheckListItem> GetAll(string userId);
}
