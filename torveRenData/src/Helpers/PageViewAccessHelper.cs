/*
 * Turns a BSON access-time value into a UTC DateTime, returning null for values that are not
 * dates, invalid dates, or DateTime.MinValue.
 */
using MongoDB.Bson;

namespace _torveRen.Data.Helpers
{
    internal static class PageViewAccessHelper
    {
        internal static DateTime? NewGetAccessTime(BsonValue value)
        {
            if (!value.IsBsonDateTime || !value.IsValidDateTime)
            {
                return null;
            }

            var result = value.ToUniversalTime();
            return result == DateTime.MinValue ? null : result;
        }
    }
}
