/*
 * Declares storage operations for driver expense records. An expense is added with branch, user,
 * driver, device, an observation and a list of DriverExpenseValue entries. Later calls change its
 * values and observation or its status, and reads filter by user, device, driver, branch, period
 * and EnumDriverExpenseStatus.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device;

public interface IDriverExpense
{
    DriverExpense Get(string expenseId);

    List<DriverExpense> GetAll(string userId, EnumDriverExpenseStatus status);

    void Add(string branchId, string branchName, string userId, string driverId, string deviceId, string observation,
             List<DriverExpenseValue> value);

    /// <summary>
    /// UpdateTask differs from the three-argument Update only by the extra alertList argument.
    /// </summary>
    void UpdateTask(string driverExpenseId, string observation, List<DriverExpenseValue> value, List<string> alertList);

    void Update(string driverExpenseId, string observation, List<DriverExpenseValue> value);

    void Update(string driverExpenseId, EnumDriverExpenseStatus status);

    List<DriverExpense> GetAll(EnumDriverExpenseStatus status);

    List<DriverExpense> GetAllByDevice(string deviceId, EnumDriverExpenseStatus status);

    /// <summary>
    /// GetAllTotal takes the same userId and status as GetAll but returns a long instead of the
    /// list.
    /// </summary>
    long GetAllTotal(string userId, EnumDriverExpenseStatus status);

    /// <summary>
    /// GetAllByPeriod combines user, device, driver, an onlyAlerts flag, a status and an Interval
    /// in one call; all of them are required.
    /// </summary>
    List<DriverExpense> GetAllByPeriod(string userId, string deviceId, string driverId,
                                               bool onlyAlerts, EnumDriverExpenseStatus status, Interval interval);

    List<DriverExpense> GetAllByBranch(string userId, string branchId);

    List<DriverExpense> GetAllByDriver(string userId, string driverId);

    bool IsTypeBeingUsed(string driverExpenseTypeId);
}
