/*
 * Switches for the columns of a summary export, counted and used to filter column widths in the
 * same way as the detailed export flags.
 */
using System;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class FieldsToExportResumeDto
    {
        public bool groupByExpenseType { get; set; }
        public bool total { get; set; }
        public bool avg { get; set; }
        public bool expectedAvg { get; set; }
        public bool quantity { get; set; }
        public bool odometer { get; set; }

        public int CountTrueFields()
        {
            return typeof(FieldsToExportResumeDto)
                .GetProperties()
                .Count(p => p.PropertyType == typeof(bool) && (bool)p.GetValue(this) == true);
        }

        public float[] FilterWidths(float[] widths)
        {
            // Widths pair by index with groupByExpenseType, total, avg, expectedAvg, quantity and
            // odometer, so only indexes 0 to 5 are valid.
            bool[] bools = { groupByExpenseType, total, avg, expectedAvg, quantity, odometer };
            return widths.Where((w, i) => bools[i]).ToArray();
        }
    }
}
