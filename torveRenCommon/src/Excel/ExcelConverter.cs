using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace _torveRen.Common.Excel
{
    public class ExcelConverter
    {
        /// <summary>
        /// Reads only the first sheet of an xls or xlsx stream into rows of strings, one entry per
        /// column, including the header row.
        /// </summary>
        public static List<List<string>> ToList(Stream content)
        {
            // Registers legacy code pages, which ExcelDataReader needs for older xls files on .NET
            // Core.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            List<List<string>> list = new List<List<string>>();
            
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateReader(content))
            {
                // The reader starts on the first sheet; Read moves one row at a time through it.
                while (excelReader.Read())
                {
                    List<string> line = new List<string>();
                    for (int j = 0; j < excelReader.FieldCount; j++)
                    {
                        object val = excelReader.GetValue(j);
                        // Empty cells come back as null and turn into empty strings.
                        string vstr = val?.ToString() ?? string.Empty;
                        if (val is DateTime)
                        {
                            // Dates are rendered as day/month/year with hours and minutes, for
                            // example 03/07/2024 14:05.
                            vstr = ((DateTime)val).ToString("dd/MM/yyyy HH:mm", new CultureInfo("pt-BR"));
                        }
                        line.Add(vstr);
                    }
                    list.Add(line);
                }
                return list;
            }
        }
    }
}
