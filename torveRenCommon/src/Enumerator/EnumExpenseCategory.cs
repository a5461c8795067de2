/*
 * Expense categories with Portuguese display texts; OTHERS is 0, so it is the default, and it is
 * shown as the generic Despesa.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumExpenseCategory
    {
        [Description("Despesa")]
        OTHERS = 0,
        [Description("Multa")]
        TRAFFIC_FINE = 1,
        [Description("Combustível")]
        FUEL = 2, 
        [Description("Sinistro")]
        CLAIM = 3
    }
}
