/*
 * Read model for a checklist validation: it extends the stored CheckListValidation with
 * display-only fields (names, local time, item counts) that are never written to MongoDB.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class CheckListValidationData : CheckListValidation
    {
        #region BSonIgnore

        /// <summary>
        /// Marked BsonIgnore, so these values are never persisted and are empty after a load until
        /// the code building the view fills them in.
        /// </summary>
        [BsonIgnore]
        public string DeviceName { get; set; }

        [BsonIgnore]
        public string DriverName { get; set; }

        [BsonIgnore]
        public string CheckListName { get; set; }

        /// <summary>
        /// Computed on each read from the inherited CreationTime through the ToLocal helper.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal();

        [BsonIgnore]
        public Int32 TotalItemsWithProblem { get; set; }

        [BsonIgnore]
        public int TotalItemsWithNoProblem { get; set; }

        #endregion

        public CheckListValidationData() { }
    }
}
