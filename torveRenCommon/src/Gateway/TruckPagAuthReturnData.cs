/*
 * Holds a login reply: both gateway classes here send Token as a bearer header, and ExpiresTime
 * converts the Unix Expires value on every read.
 */
using System;

using _torveRen.Common.Utilities;
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway
{
    public class TruckPagAuthReturnData
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("expires")]
        public long Expires { get; set; }

        [JsonIgnore]
        public DateTime ExpiresTime => DateTimeUtil.ToLocal(DateTimeUtil.FromUnixTimestamp(this.Expires, false), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
