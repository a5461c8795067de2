/*
 * Generic holder that pairs a page's Result list with a TotalCount.
 */
using System.Collections.Generic;
namespace _torveRen.Common.Domain
{
    public class PaginationResult<T>
    {
        public long TotalCount { get; set; }
        public List<T> Result { get; set; }
    }
}
