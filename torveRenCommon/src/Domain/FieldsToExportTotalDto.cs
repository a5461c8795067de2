/*
 * Switches for the columns of a totals export: the summary set plus odometerExpenses.
 */
using System;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class FieldsToExportTotalDto
    {
        public bool groupByExpenseType { get; set; }
        public bool total { get; set; }
        public bool avg { get; set; }
        public bool expectedAvg { get; set; }
        public bool quantity { get; set; }
        public bool odometer { get; set; }
        public bool odometerExpenses { get; set; }

        /// <summary>
        /// Counts the true bool properties through reflection, so the result is between 0 and 7.
        /// </summary>
        public int CountTrueFields()
        {
            return typeof(FieldsToExportTotalDto)
                .GetProperties()
                .Count(p => p.PropertyType == typeof(bool) && (bool)p.GetValue(this) == true);
        }

        public float[] FilterWidths(float[] widths)
        {
            // Widths pair by index with the seven switches. With only total and odometer true,
            // {5,6,7,8,9,10,11} becomes {6,10}.
            bool[] bools = { groupByExpenseType, total, avg, expectedAvg, quantity, odometer, odometerExpenses };
            return widths.Where((w, i) => bools[i]).ToArray();
        }
    }
}
