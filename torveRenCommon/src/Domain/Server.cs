/*
 * Summarizes a database server for JSON output: replica set name, collection count, raw member
 * entries, and storage, data and index sizes in bytes. The raw sizes are [JsonIgnore], so JSON
 * carries only the strings Text.FormatBytes produces from them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

using _torveRen.Common.Text;

namespace _torveRen.Common.Domain
{
    public class Server
    {
        public string ReplicasetName { get; set; }
        public int CollectionsCount { get; set; }
        [JsonIgnore]
        public long StorageSize { get; set; }
        [JsonIgnore]
        public long DataSize { get; set; }
        [JsonIgnore]
        public long IndexSize { get; set; }
        /// <summary>
        /// Held as plain objects, so member entries of any shape pass through to JSON as they are.
        /// </summary>
        public List<object> Members { get; set; }
        public string StorageSizeFormatted
        {
            get
            {
                return Text.Text.FormatBytes(this.StorageSize);
            }
        }
        public string DataSizeFormatted
        {
            get
            {
                return Text.Text.FormatBytes(this.DataSize);
            }
        }
        public string IndexSizeFormatted
        {
            get
            {
                return Text.Text.FormatBytes(this.IndexSize);
            }
        }
    }
}
