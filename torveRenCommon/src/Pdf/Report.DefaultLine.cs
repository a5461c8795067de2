/*
 * Holds a fixed dashed separator string for the partial Report class.
 */
namespace _torveRen.Common.Pdf {
    public partial class Report {        
        /// <summary>
        /// Private constant, so only code inside Report can use it.
        /// </summary>
        private const string defaultLine = "------------------------------";
    }
}
