/*
 * Declares create, update, activate or deactivate, delete and read operations for expense types.
 * Each type belongs to a user and branch and carries a name, a long value, a Period and an active
 * flag.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device;

public interface IDriverExpenseType
{
    DriverExpenseType Add(string userId, string branchId, string name, long value, Period period, bool status);
    void Update(string expenseTypeId, string name, long value, Period period, bool status);
    void Update(string expenseTypeId, bool isActive);
    void Delete(string expenseTypeId);
    /// <summary>
    /// Exists checks the user, branch and name combination and returns a bool.
    /// </summary>
    bool Exists(string userId, string branchId, string name);

    DriverExpenseType Get(string expenseTypeId);

    List<DriverExpenseType> GetAll(string userId);
    List<DriverExpenseType> GetAllByBranch(string branchId, bool isActive);
}
