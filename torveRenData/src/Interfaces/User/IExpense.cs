/*
 * Declares the data-access contract for Expense records. Inserts come as ready-built objects,
 * singly or in bulk, or through a field-by-field Add. The interface also covers full and narrow
 * updates, deletion by id, by provider and receipt, or by user and interval, and several existence
 * checks keyed on different field combinations. Queries include lookups by id or receipt,
 * last-before-date per device, previous and next expenses per device and type, and filtered
 * listings. Some members maintain previous/next data or link two expenses together.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.User;

public interface IExpense
{
    /// <summary>
    /// InsertBulk takes already-built Expense objects, unlike Add, which receives every field
    /// separately and returns an Expense.
    /// </summary>
    void InsertBulk(List<Expense> expenses);
    
    void Insert(Expense expense);
    
    /// <summary>
    /// Every parameter from attachments onward has a null or false default, so a minimal call
    /// supplies only the fields through userProductId.
    /// </summary>
    Expense Add(string userId, string creatorId, string deviceId, string deviceName, string deviceGroupId, string deviceGroupName,
        uint deviceShortId, string typeId, EnumExpenseType type, EnumExpenseCategory categoryType, string category, string subCategory, string providerId,
        string providerName, string receiptNumber, int value, int? expectedAverageConsumption, int? apportionment, int? repeatForMonth,
        int? repeatValue, int? costPerLiter, int quantity, int odometer, int hourmeter, string description, DateTime dateOfExpense,
        string driverId, string driverName, string branchId, string userProductId, List<string> attachments = null, int? importedOdometer = null,
        string deviceCostCenter = null, string driverCostCenter = null, TrafficFine trafficFine = null, Claim claim = null,
        bool fromImport = false, bool IsInconsistentFuelExpense = false, PreviousNextExpense previous = null, double? latitude = null, double? longitude = null,
        EnumPartnerIntegration? partner = null,
        bool isUnderAnalysis = false);
    
    /// <summary>
    /// Unlike Add, Update takes no userId, creatorId, import, partner or analysis arguments and
    /// returns nothing. Its latitude and longitude come before attachments, which is the reverse of
    /// Add's optional order.
    /// </summary>
    void Update(string expenseId, string deviceId, string deviceName, string deviceGroupId, string deviceGroupName,
        uint deviceShortId, string typeId, EnumExpenseType type, EnumExpenseCategory categoryType, string category, string subCategory, string providerId,
        string providerName, string receiptNumber, int value, int? expectedAverageConsumption, int? apportionment, int? repeatForMonth,
        int? repeatValue, int? costPerLiter, int quantity, int odometer, int hourmeter, string description,
        DateTime dateOfExpense, string driverId, string driverName, string branchId, string userProductId, double? latitude = null, double? longitude = null,
        List<string> attachments = null, 
        string deviceCostCenter = null, string driverCostCenter = null, TrafficFine trafficFine = null, Claim claim = null);

    /// <summary>
    /// This narrow overload changes only the type and category classification of one expense.
    /// </summary>
    void Update(string expenseId, string typeId, EnumExpenseType type, EnumExpenseCategory categoryType, string category, string subCategory);

    /// <summary>
    /// It takes the whole Expense rather than its id.
    /// </summary>
    void UpdateOdometer(Expense expense, int odometer);

    void UpdateTrafficFine(string expenseId, TrafficFine trafficFine);
    
    void UpdateValue(string expenseId, int value);

    void UpdatePreviousNext(Expense expense);

    void UpdateGroup(string expenseId, string groupId, string groupName);

    void DeleteFile(string id, string url);

    void Delete(string expenseId);

    void UpdateShortId(string deviceId, uint deviceShortId);

    void UpdateSubCategory(string expenseId, string subCategory);

    /// <summary>
    /// Delete(string) and Delete(string, string) differ only in argument count: the first takes an
    /// expense id, the second a provider and a receipt number.
    /// </summary>
    void Delete(string providerId, string receiptNumber);
    
    void Delete(string userId, Interval interval);

    void Delete(string userId, Interval interval, string typeId);

    /// <summary>
    /// The Exists overloads are told apart only by parameter count and types. Adjacent parameters
    /// are often all strings, so argument order must match the declaration.
    /// </summary>
    bool Exists(string providerId, string receiptNumber, string category, string subcategory);

    bool Exists(string expenseId, string providerId, string receiptNumber, string category, string subcategory);

    /// <summary>
    /// In this overload deviceId takes the second position, where the other string-only overloads
    /// have receiptNumber.
    /// </summary>
    bool Exists(string providerId, string deviceId, string category, DateTime date);

    bool Exists(string receiptNumber, DateTime dateOfExpense, string category, string subcategory, int value);
    
    /// <summary>
    /// Here value is nullable, unlike the int value in the overload above, and quantity is nullable
    /// too.
    /// </summary>
    bool Exists(DateTime dateOfExpense, string category, string subcategory, int? value, int? quantity, string driverId);

    /// <summary>
    /// It has the same key shape as the Exists(providerId, deviceId, category, date) overload, with
    /// driverId in the first position.
    /// </summary>
    bool ExistsWithDriver(string driverId, string deviceId, string category, DateTime date);
    
    Expense Get(string expenseId);

    Expense Get(string userId, string receiptNumber, string providerId = null, string category = null, string subcategory = null);

    /// <summary>
    /// withPositiveAverage and ignoreArla are nullable booleans that default to false.
    /// </summary>
    Expense GetLast(string deviceId, EnumExpenseCategory category, DateTime before, bool? withPositiveAverage = false, bool? ignoreArla = false);
    
    /// <summary>
    /// Returns a PreviousNextExpenseData for the given expense, scoped by device and expense type.
    /// </summary>
    PreviousNextExpenseData GetPreviousNext(string deviceId, string typeId, string expenseId);

    Expense GetPreviousExpense(string deviceId, string typeId, DateTime dateOfExpense);

    List<Expense> GetAllByAssignmentId(string assignmentId, DateTime? date);

    List<Expense> Search(string userId, string query);

    /// <summary>
    /// Returns a string. RemoveLinkedExpenses takes the same pair of ids back.
    /// </summary>
    string LinkExpenses(string expenseId, string expenseToLinkId);

    void RemoveLinkedExpenses(string expenseId, string linkedExpenseId);

    /// <summary>
    /// It takes one set of expense ids to include and a second set to exclude, both scoped to one
    /// device and type.
    /// </summary>
    void CheckPreviousNext(string deviceId, string typeId, HashSet<string> expensesId, HashSet<string> excludeExpensesId);
    
    /// <summary>
    /// Every filter list and the nullable category must be passed explicitly. Only expenseNumber
    /// and expenseDescription are optional.
    /// </summary>
    List<Expense> GetAll(string userId, List<string> devicesId, List<string> providersId, List<string> typesId,
        List<string> driversId, List<string> branchesId, EnumExpenseCategory? category, Interval interval, EnumExpenseDateFilter dateFilter, string expenseNumber = null, string expenseDescription = null);

    void DeleteBulk(List<string> expensesId);
    
    /// <summary>
    /// One status value is passed for the whole list of ids.
    /// </summary>
    void UpdateExpenseUnderAnalysisFlagBulk(List<string> expensesId, bool status);
}
