/*
 * Declares a store for checklist log entries that are added and then listed per checkListId.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device;

public interface ICheckListLog
{
    CheckListLog Add(CheckListLog checkList);
    List<CheckListLog> GetAll(string checkListId);
}
