/*
 * Declares storage for checklist validations: single add, update and delete, bulk delete by an id
 * list, lookups by id or checklist, filtered listing and per-status counts.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device;

public interface ICheckListValidation
{
    CheckListValidation Add(CheckListValidation checkListValidation);
    void Update(string checkListId, CheckListValidation checkListValidation);
    void Delete(string id, string updateUserID, string updateUserName);
    void DeleteBulk(List<string> ids, string updateUserID, string updateUserName);
    CheckListValidation Get(string id);

    List<CheckListValidation> GetAllByChecklistId(string checklistId);

    /// <summary>
    /// Combines a nullable status, device and driver id lists, two Interval ranges and a
    /// problem-only flag; results are CheckListValidationData rather than CheckListValidation.
    /// </summary>
    List<CheckListValidationData> GetAll(string userId, EnumStatusCheckList? status, List<string> devicesId,
        List<string> driversId,
        Interval interval, Interval intervalFinish, bool onlyItemsWithProblem);

    List<CheckListValidationData> GetAllByStatus(string userId, EnumStatusCheckList status);
    /// <summary>
    /// Returns a bool for a device, checklist, driver and date taken together.
    /// </summary>
    bool HasChecklistById(string deviceId, string checkListId, string driverId, DateTime date);
    long GetTotalByStatus(string userId, EnumStatusCheckList status);
    List<CheckListValidation> GetAllOpened(string deviceId);
}
