using System.Globalization;
using System.Text;
using _torveRen.Common.Csv;
using CsvHelper;
using CsvHelper.Configuration;
using Xunit;

namespace _torveRen.Tests;

public class CsvTests
{
    public record Refuel(string Plate, decimal Liters, DateTime When);

    [Fact]
    public void Write_exports_records_that_read_back_the_same_with_pt_BR_numbers_quoted()
    {
        Refuel[] rows = [new("ABC1D23", 41.5m, new DateTime(2024, 3, 1, 10, 30, 0)), new("XYZ9K88", 12m, new DateTime(2024, 3, 2, 8, 0, 0))];

        var bytes = new CsvWriterService().Write(rows);

        var text = Encoding.UTF8.GetString(bytes);
        Assert.StartsWith("Plate,Liters,When", text);
        Assert.Contains("\"41,5\"", text);
        using var reader = new CsvReader(new StringReader(text), new CsvConfiguration(new CultureInfo("pt-BR")) { Delimiter = "," });
        Assert.Equal(rows, reader.GetRecords<Refuel>().ToArray());
    }
}
