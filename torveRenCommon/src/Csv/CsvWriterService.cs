/*
 * Serializes a record sequence to CSV bytes fully in memory with CsvHelper, using pt-BR culture
 * and a comma delimiter.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using System.Collections.Generic;
using System.Text;
using System.IO;
using CsvHelper.Configuration.Attributes;
using System.Linq;
using System.Globalization;

namespace _torveRen.Common.Csv
{
    public class CsvWriterService : Abstractions.ICsvWriterService
    {
        /// <summary>
        /// pt-BR uses a decimal comma, and the delimiter is also a comma, so CsvHelper quotes
        /// numeric fields such as 1,5.
        /// </summary>
        static readonly CultureInfo ptBr = new CultureInfo("pt-BR");

        public byte[] Write<T>(IEnumerable<T> data)
        {
            var memoryStream = new MemoryStream();
            using (var streamWriter = new StreamWriter(memoryStream))
            using (var csvWriter = new CsvWriter(streamWriter, new CsvConfiguration(ptBr)
            {
                Delimiter = ",",
                Encoding = Encoding.UTF8,
            }))
            {
                csvWriter.WriteRecords(data);
                // Both flushes push buffered text into the memory stream before ToArray copies it;
                // without them the last rows would be missing.
                csvWriter.Flush();
                streamWriter.Flush();
                memoryStream.Position = 0;
                return memoryStream.ToArray();
            }
        }
    }
}
