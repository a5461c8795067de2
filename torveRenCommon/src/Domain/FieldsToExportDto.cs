/*
 * Holds one switch per column of a detailed export, and uses the switches to count the chosen
 * columns and pick out their widths.
 */
using System;
using System.Linq;
using System.Reflection;

namespace _torveRen.Common.Domain
{
    public class FieldsToExportDto
    {
        public bool receiptNumber { get; set; }
        public bool date { get; set; }
        public bool driver { get; set; }
        public bool odometer { get; set; }
        public bool expectedAvg { get; set; }
        public bool avg { get; set; }
        public bool value { get; set; }
        public bool quantity { get; set; }
        public bool totalDriven { get; set; }
        public bool cpk { get; set; }
        public bool category { get; set; }
        public bool subCategory { get; set; }
        public bool provider { get; set; }
        public bool description { get; set; }

        public bool dueDate { get; set; }
        public bool driverPresentedDate { get; set; }
        public bool paymentDate { get; set; }
        public bool appelDate { get; set; }
        public bool score { get; set; }
        public bool expenseAddress { get; set; }

        /// <summary>
        /// Uses reflection to count every public bool property that is true, so a newly added bool
        /// property is counted without changing this method.
        /// </summary>
        public int CountTrueFields()
        {
            return typeof(FieldsToExportDto)
                .GetProperties()
                .Count(p => p.PropertyType == typeof(bool) && (bool)p.GetValue(this)== true);
        }

        /// <summary>
        /// Keeps each width whose index matches a true entry in the array below, so widths must
        /// follow that array's order, which puts description after score. Example: with only
        /// receiptNumber and date true, {10,20,30,…} becomes {10,20}. A widths array longer than 20
        /// throws IndexOutOfRangeException, and a shorter one ignores the switches past its end.
        /// </summary>
        public float[] FilterWidths(float[] widths)
        {
            bool[] bools = { receiptNumber, date, driver, odometer, expectedAvg, avg, value, quantity, totalDriven, cpk, category, subCategory, provider, dueDate, driverPresentedDate, paymentDate, appelDate, score, description, expenseAddress };
            return widths.Where((w, i) => bools[i]).ToArray();
        }
    }
}
