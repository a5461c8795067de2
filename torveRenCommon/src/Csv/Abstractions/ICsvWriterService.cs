/*
 * Contract for turning any sequence of records into CSV bytes.
 */
using System.Collections.Generic;

namespace _torveRen.Common.Csv.Abstractions
{
    public interface ICsvWriterService
    {
        byte[] Write<T>(IEnumerable<T> data);
    }
}
