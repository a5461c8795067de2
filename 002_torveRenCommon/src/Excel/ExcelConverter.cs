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
                DataTable dataTable = excelReader.AsDataSet().Tables[0];

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    List<string> line = new List<string>();
                    for (int j = 0; j < dataTable.Columns.Count; j++)
                    {
                        object val = dataTable.Rows[i][j];
                        // Empty cells come back as DBNull and turn into empty strings.
                        string vstr = val.ToString();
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
