/*
 * Declares the data-access contract for ExpenseType records owned by a user. It covers add, update
 * and delete, a name-based existence check, and lookups by id, by category name, or all of a
 * user's types, optionally narrowed by category.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.User;

public interface IExpenseType
{
    /// <summary>
    /// categoryType defaults to OTHERS when the caller does not classify the type.
    /// </summary>
    ExpenseType Add(string userId, string creatorId, string category, List<string> subCategory,
        EnumExpenseType type, EnumExpenseUnitOfMeasurement unitOfMeasurement, EnumExpenseCategory categoryType = EnumExpenseCategory.OTHERS);

    /// <summary>
    /// Omitting categoryType passes OTHERS, as in Add, and the signature has no value meaning keep
    /// current.
    /// </summary>
    ExpenseType Update(string typeId, string category, List<string> subCategory,
        EnumExpenseType type, EnumExpenseUnitOfMeasurement unitOfMeasurement, EnumExpenseCategory categoryType = EnumExpenseCategory.OTHERS);

    void Delete(string typeId);

    bool Exists(string userId, string name);

    ExpenseType Get(string expenseTypeId);

    ExpenseType GetByCategory(string userId, string category);

    /// <summary>
    /// category is nullable but has no default, so callers must pass null explicitly to skip it.
    /// </summary>
    List<ExpenseType> GetAll(string userId, EnumExpenseCategory? category);
}
