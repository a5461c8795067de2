/*
 * Builds an Excel workbook of expense records with EPPlus and returns it as a MemoryStream. Create
 * groups the expenses by device. For each device it writes, on one worksheet, a heading block, a
 * table with one column per enabled export flag, a per-category summary and a totals row. With
 * more than one device it adds a combined summary grouped by category and subcategory. Values,
 * quantities, odometers and distances are treated as hundredths and divided by 100 only when
 * formatted. Unless the category is traffic fines, a second worksheet lists one row per device,
 * and the package is then saved and copied into the returned stream.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Resources.Tracking;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Security.Policy;
using MongoDB.Bson;
using Expense_Strings = _torveRen.Resources.Tracking.Expense;

namespace _torveRen.Common.Excel
{
    /// <summary>
    /// Holds no fields; all work is done by the static Create, which calls InsertLogo without
    /// qualification, so that member comes from the base type.
    /// </summary>
    public class Expense : ExcelBase
    {
        public Expense()
        {
        }

        /// <summary>
        /// Each call builds a fresh package. company is used only for the logo step, and title
        /// names both the first worksheet and its heading cell. startDate and endDate appear only
        /// as text on the period line. expenseCategory picks the subcategory header label and
        /// decides whether the second worksheet is added. An empty expenses list yields a first
        /// sheet with just the title and a second sheet with just its header row.
        /// </summary>
        public static MemoryStream Create (Company company, string title, DateTime startDate, DateTime endDate, List<Domain.Expense> expenses, FieldsToExportDto fields, EnumExpenseCategory expenseCategory = EnumExpenseCategory.OTHERS)
        {
            // One entry per DeviceId, in order of first appearance. The vehicle name and group
            // come from the first expense of each group, so differing names within a device are
            // ignored. A missing name becomes "", while a missing group stays null. GroupBy keeps
            // input order inside each group, and that is the order of the data rows below.
            var devices01 = expenses.GroupBy(x => x.DeviceId).Select(x => new { VehicleName = x.FirstOrDefault()?.DeviceName ?? "", expenses = x, devideGroup = x.FirstOrDefault()?.DeviceGroupName }).ToList();

            // Created outside the using block so it outlives the package, which is disposed before
            // the method returns.
            var stream = new MemoryStream();
            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                ExcelWorksheet excelWorksheet = excelPackage.Workbook.Worksheets.Add(title);

                // Single row cursor for the first worksheet; every section advances it, and all
                // the layout below depends on those increments.
                int row = 1;

                excelWorksheet.Cells[row, 1].Value = title;
                // Merges columns 1 to 11 of the title row; the range uses a literal 1 for its end
                // row, which matches row only because row is still 1 here.
                excelWorksheet.Cells[row, 1, 1, 11].Merge = true;
                excelWorksheet.Cells[row, 1, 1, 11].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 1, 1, 11].Style.Font.Size = 16;
                // Fixed width for column 6; the AutoFit loop near the end also covers column 6 and
                // runs afterwards.
                excelWorksheet.Column(6).Width = 12;
                row += 2;

                // Despite its name, this accumulates each device's distance in hundredths (see
                // distance below). The multi-device summary uses it for the KM total and the
                // overall average.
                decimal totalValue = new decimal();

                int collumn = 1;

                // Each device takes a vehicle/group line, a period line, a header row, one row per
                // expense, a blank row, a summary header, one row per category and a totals row.
                // Two blank rows then separate it from the next device.
                foreach (var device in devices01)
                {
                    collumn = 1;
                    excelWorksheet.Cells[row, 1].Value = "Veículo";
                    excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                    excelWorksheet.Cells[row, 1].Style.Font.Size = 12;

                    excelWorksheet.Cells[row, 2].Value = device.VehicleName;
                    excelWorksheet.Cells[row, 2].Style.Font.Size = 12;

                    excelWorksheet.Cells[row, 3].Value = "Grupo";
                    excelWorksheet.Cells[row, 3].Style.Font.Bold = true;
                    excelWorksheet.Cells[row, 3].Style.Font.Size = 12;

                    excelWorksheet.Cells[row, 4].Value = device.devideGroup;
                    excelWorksheet.Cells[row, 4].Style.Font.Size = 12;
                    row += 1;

                    // Period line: the label, then both dates as dd/MM/yyyy joined by " até ".
                    excelWorksheet.Cells[row, 1].Value = "Período";
                    excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                    excelWorksheet.Cells[row, 1].Style.Font.Size = 12;
                    excelWorksheet.Cells[row, 2].Value = $"{startDate.ToString("dd/MM/yyyy")} até {endDate.ToString("dd/MM/yyyy")}";
                    excelWorksheet.Cells[row, 2].Style.Font.Size = 12;
                    row += 1;

                    #region INITIALIZE FIELDS
                    // Header cells follow a fixed flag order, and the SET FIELDS block writes
                    // values in the same order under the same flags. A column added, removed or
                    // moved here must change there too, or headers and values shift apart. Each
                    // written header advances collumn, so disabled flags leave no gap.
                    if (fields.receiptNumber)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Numeração";
                    }
                    if (fields.date)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = Expense_Strings.Report.Date;
                    }
                    if (fields.driver)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Motorista";
                    }
                    if (fields.odometer)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = Expense_Strings.Report.Odometer;
                    }
                    if (fields.expectedAvg)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Média desejada";
                    }
                    if (fields.avg)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Média realizada";
                    }
                    if (fields.value)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Valor";
                    }
                    if (fields.quantity)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = Expense_Strings.Report.Quantity;
                    }
                    if (fields.totalDriven)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Km Rodado";
                    }
                    if (fields.cpk)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "CPK";
                    }
                    if (fields.category)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Categoria";
                    }
                    if (fields.subCategory)
                    {
                        // For traffic-fine reports the subcategory column gets the infractions
                        // label; only the header changes, and the value still comes from
                        // SubCategory.
                        excelWorksheet.Cells[row, collumn++].Value = expenseCategory == EnumExpenseCategory.TRAFFIC_FINE ? "Infrações" : "SubCategoria";
                    }
                    if (fields.provider)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Fornecedor";
                    }
                    if (fields.dueDate)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Vencimento";
                    }
                    if (fields.driverPresentedDate)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Apresentação motorista";
                    }
                    if (fields.paymentDate)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Pagamento";
                    }
                    if (fields.appelDate)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Recurso";
                    }
                    if (fields.score)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Pontuação";
                    }
                    if (fields.description)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Descrição";
                    }
                    if (fields.expenseAddress)
                    {
                        // The last header does not advance collumn, since nothing is written after
                        // it.
                        excelWorksheet.Cells[row, collumn].Value = "Endereço";
                    }
                    // The black fill spans column 1 to the number CountTrueFields returns, so it
                    // matches the header width only while that count equals the number of flags
                    // checked above. Example: with three flags enabled and CountTrueFields
                    // returning 3, columns 1 to 3 are filled.
                    using (ExcelRange range = excelWorksheet.Cells[row, 1, row, fields.CountTrueFields()])
                    {
                        range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                        range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                        range.Style.Font.Color.SetColor(Color.White);
                    }
                    #endregion
                    row += 1;
                    // Rows follow the input order within the device, not date order.
                    foreach (var expense in device.expenses)
                    {
                        // Each expense row restarts at column 1, so its cells line up under the
                        // header written just above.
                        collumn = 1;

                        #region SET FIELDS
                        if (fields.receiptNumber)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expense.ReceiptNumber;
                        }
                        if (fields.date)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expense.DateOfExpense.ToString("dd/MM/yyyy");
                        }
                        if (fields.driver)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expense.DriverName;
                        }
                        if (fields.odometer)
                        {
                            // The formatted values are strings, so the cell is right-aligned
                            // explicitly. Value and style go to the same cell, and collumn
                            // advances only on the second statement.
                            excelWorksheet.Cells[row, collumn].Value = expense.OdometerFormatted;
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (fields.expectedAvg)
                        {
                            excelWorksheet.Cells[row, collumn].Value = expense.ExpectedAverageConsumptionFormatted;
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (fields.avg)
                        {
                            excelWorksheet.Cells[row, collumn].Value = expense.AverageConsumptionFormatted;
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (fields.value)
                        {
                            excelWorksheet.Cells[row, collumn].Value = expense.ValueFormatted;
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (fields.quantity)
                        {
                            excelWorksheet.Cells[row, collumn].Value = expense.QuantityFormatted;
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (fields.totalDriven)
                        {
                            excelWorksheet.Cells[row, collumn].Value = expense.TotalDistanceFormatted;
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (fields.cpk)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expense.CostPerKmFormatted;
                        }
                        if (fields.category)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expense.Category;
                        }
                        if (fields.subCategory)
                        {
                            // Null text fields become "", so the cell holds empty text rather than
                            // null.
                            excelWorksheet.Cells[row, collumn++].Value = expense.SubCategory ?? string.Empty;
                        }
                        if (fields.provider)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expense.ProviderName ?? string.Empty;
                        }
                        if (fields.dueDate)
                        {
                            // Blank when the expense has no TrafficFine or the date is null;
                            // otherwise the date is written as dd/MM/yyyy.
                            excelWorksheet.Cells[row, collumn++].Value = expense.TrafficFine?.LocalDueDate?.ToString("dd/MM/yyyy") ?? string.Empty;
                        }
                        if (fields.driverPresentedDate)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expense.TrafficFine?.LocalDriverPresentedDate?.ToString("dd/MM/yyyy") ?? string.Empty;
                        }
                        if (fields.paymentDate)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expense.TrafficFine?.LocalPaymentDate?.ToString("dd/MM/yyyy") ?? string.Empty;
                        }
                        if (fields.appelDate)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expense.TrafficFine?.LocalAppelDate?.ToString("dd/MM/yyyy") ?? string.Empty;
                        }
                        if (fields.score)
                        {
                            // No fallback here: a missing TrafficFine gives a null cell value.
                            excelWorksheet.Cells[row, collumn++].Value = expense.TrafficFine?.ScoreFormatted;
                        }
                        if (fields.description)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expense.Description ?? string.Empty;
                        }
                        if (fields.expenseAddress)
                        {
                            // The map link is added only when both coordinates are present;
                            // otherwise the cell gets "".
                            if (expense.Latitude != null && expense.Longitude != null)
                            {
                                excelWorksheet.Cells[row, collumn].Value = "ver no mapa";
                                // ToString follows the current culture, which may write a comma as
                                // the decimal separator. Replacing it with a dot keeps the query
                                // as "lat,lng": 1,5 and 2,25 become q=1.5,2.25.
                                excelWorksheet.Cells[row, collumn].Hyperlink = new Uri("https://www.google.com/maps?q=" + expense.Latitude.ToString().Replace(",", ".") + "," + expense.Longitude.ToString().Replace(",", "."));
                                var linkFont = excelWorksheet.Cells[row, collumn].Style.Font;
                                linkFont.UnderLine = true;
                                linkFont.Color.SetColor(Color.Blue);
                            }
                            else
                            {
                                excelWorksheet.Cells[row, collumn].Value = "";
                            }
                        }
                        row += 1;
                        #endregion
                    }
                    // Blank row between the expense rows and the category summary.
                    row += 1;

                    // Sum of each category's distanceAdded in whole units (already divided by
                    // 100); it is scaled back to hundredths in the device distance below.
                    var aux_distance = new decimal();
                    // Deferred query with no ToList, so it runs again on each foreach below. Each
                    // pass rebuilds the same values from the unchanged group.
                    var expensesByCategory = device.expenses.GroupBy(x => x.Category).Select(x =>
                    {
                        // Earliest and latest expense by DateOfExpense within the category; a
                        // group is never empty, so First always finds one. Both sorts are stable,
                        // so with tied dates each picks the earliest-listed expense.
                        var firstExpense = x.OrderBy(y => y.DateOfExpense).First();
                        var lastExpense = x.OrderByDescending(y => y.DateOfExpense).First();
                        // TotalDistance of the earliest expense, converted to units and added on
                        // top of the odometer span; a null counts as 0.
                        var distanceAdded = (firstExpense?.TotalDistance / 100m) ?? 0;
                        // Example: odometers 1000000 and 1050000 with a first TotalDistance of
                        // 2000 give 500 + 20 = 520 km. A category with one expense, or with all
                        // its expenses on one date, gets only its distanceAdded.
                        var km = (decimal)(lastExpense.Odometer - firstExpense.Odometer) / 100 + distanceAdded;
                        // Only FUEL-type expenses count as fuel, so in a category without them the
                        // average below is 0.
                        var fuelQuantity = x.Where(y => y.CategoryType == EnumExpenseCategory.FUEL).Sum(y => y.Quantity);
                        // average is km per unit of fuel: 520 km with a fuel quantity of 4000
                        // (40.00) gives 13. desiredAverage is the mean of the positive
                        // ExpectedAverageConsumption values, still in hundredths, rounded to 2
                        // places; it is 0 when none are positive.
                        return new
                        {
                            name = x.Key,
                            value = x.Sum(y => y.Value),
                            average = fuelQuantity > 0 ? km / ((decimal)fuelQuantity / 100) : 0.0m,
                            desiredAverage = x.Any(y => y.ExpectedAverageConsumption > 0) ? Math.Round(x.Where(y => y.ExpectedAverageConsumption != null && y.ExpectedAverageConsumption > 0).Average(y => (double)(y.ExpectedAverageConsumption ?? 0)), 2) : 0d,
                            quantity = x.Sum(y => y.Quantity),
                            Km = km,
                            distanceAdded
                        };
                    });

                    foreach (var expenseType in expensesByCategory)
                    {
                        aux_distance = aux_distance + expenseType.distanceAdded;
                    }

                    // Summary columns follow the user's flags: total follows value, and both
                    // odometer columns follow odometer. The first column, the category name, is
                    // always present.
                    var resumeFields = new FieldsToExportTotalDto
                    {
                        groupByExpenseType = true,
                        total = fields.value,
                        avg = fields.avg,
                        expectedAvg = fields.expectedAvg,
                        quantity = fields.quantity,
                        odometer = fields.odometer,
                        odometerExpenses = fields.odometer
                    };
                    // The header order here must match the category rows and the totals row below.
                    collumn = 1;
                    if (resumeFields.groupByExpenseType)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = Expense_Strings.Report.GroupByType;
                    }
                    if (resumeFields.total)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = Expense_Strings.Report.Total;
                    }
                    if (resumeFields.avg)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = Expense_Strings.Report.AverageByKm;
                    }
                    if (resumeFields.expectedAvg)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Média Desejada/Km";
                    }
                    if (resumeFields.quantity)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "Quantidade";
                    }
                    if (resumeFields.odometer)
                    {
                        excelWorksheet.Cells[row, collumn++].Value = "KM Total";
                    }
                    if (resumeFields.odometerExpenses)
                    {
                        // Last header, written without advancing collumn.
                        excelWorksheet.Cells[row, collumn].Value = "KM Total Despesas";
                    }
                    // The fill width comes from CountTrueFields on the summary flags, the same way
                    // as for the detail header.
                    using (ExcelRange range = excelWorksheet.Cells[row, 1, row, resumeFields.CountTrueFields()])
                    {
                        range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                        range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                        range.Style.Font.Color.SetColor(Color.White);
                    }
                    row += 1;

                    // Category rows fill up to the KM Total column; the KM Total Despesas column
                    // stays empty on these rows and is filled only on the totals row.
                    foreach (var expenseType in expensesByCategory)
                    {
                        // pt-BR currency format with the symbol removed and the text trimmed,
                        // leaving dot thousands and comma decimals: a value of 123456 becomes
                        // "1.234,56".
                        var totalByType = (((decimal)expenseType.value) / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();
                        collumn = 1;
                        if (resumeFields.groupByExpenseType)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expenseType.name;
                        }
                        if (resumeFields.total)
                        {
                            excelWorksheet.Cells[row, collumn].Value = totalByType;
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (resumeFields.avg)
                        {
                            // Averages use the invariant culture instead, so they show a dot
                            // decimal, e.g. 13.00.
                            excelWorksheet.Cells[row, collumn].Value = expenseType.average.ToString("0.00", CultureInfo.InvariantCulture);
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (resumeFields.expectedAvg)
                        {
                            // desiredAverage is still in hundredths, so 1250 shows as 12.50.
                            excelWorksheet.Cells[row, collumn].Value = (expenseType.desiredAverage / 100d).ToString("0.00", CultureInfo.InvariantCulture);
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (resumeFields.quantity)
                        {
                            // Quantity uses invariant "0.00", so 4000 shows as 40.00.
                            excelWorksheet.Cells[row, collumn].Value = ((decimal)expenseType.quantity / 100).ToString("0.00", CultureInfo.InvariantCulture).Replace("R$", string.Empty).Trim();
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (resumeFields.odometer)
                        {
                            // Km is already in units, so it is formatted without further division.
                            excelWorksheet.Cells[row, collumn].Value = expenseType.Km.ToString("0.00", CultureInfo.InvariantCulture).Replace("R$", string.Empty).Trim();
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        row += 1;
                    }

                    // Device totals over all its expenses, in the same pt-BR text as the category
                    // totals. Quantity here also uses the currency format, so 4000 shows as
                    // "40,00".
                    var totalResume = (((decimal)device.expenses.Sum(x => x.Value)) / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();
                    var totalQuantityResume = (((decimal)device.expenses.Sum(x => x.Quantity)) / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                    // Odometer span from the device's earliest to its latest expense, in
                    // hundredths, plus the categories' added distances scaled back by 100.
                    // Example: 1050000 − 1000000 + 20 × 100 = 52000, shown as "520,00".
                    var distance = device.expenses.OrderByDescending(x => x.DateOfExpense).First().Odometer - device.expenses.OrderBy(x => x.DateOfExpense).First().Odometer + aux_distance * 100;
                    // totalValue collects this for every device for the combined summary.
                    totalValue += distance;
                    var totalDistance = (distance / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();
                    // Starts at column 2 so the totals sit under the Total column, leaving the
                    // category-name column blank.
                    collumn = 2;

                    if (resumeFields.total)
                    {
                        excelWorksheet.Cells[row, collumn].Value = totalResume;
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;

                    }
                    if (resumeFields.avg)
                    {
                        // Distance and fuel quantity are both in hundredths, so the ratio is km
                        // per unit: 52000 / 4000 gives 13.00. The cell is left empty when no
                        // expense has a positive AverageConsumption.
                        excelWorksheet.Cells[row, collumn].Value = device.expenses.Any(x => x.AverageConsumption > 0) ? (distance / device.expenses.Where(x => x.CategoryType == EnumExpenseCategory.FUEL).Sum(x => x.Quantity)).ToString("0.00", CultureInfo.InvariantCulture) : string.Empty;
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;

                    }
                    if (resumeFields.expectedAvg)
                    {
                        // Mean of the positive expected averages, each cast to int, converted from
                        // hundredths and rounded to 2 places; empty when none are positive.
                        excelWorksheet.Cells[row, collumn].Value = device.expenses.Any(x => x.ExpectedAverageConsumption != null && x.ExpectedAverageConsumption > 0) ? Math.Round(device.expenses.Where(x => x.ExpectedAverageConsumption != null && x.ExpectedAverageConsumption > 0).Average(x => (int)x.ExpectedAverageConsumption) / 100.0, 2).ToString("0.00", CultureInfo.InvariantCulture) : string.Empty;
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;

                    }
                    if (resumeFields.quantity)
                    {
                        excelWorksheet.Cells[row, collumn].Value = totalQuantityResume;
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;

                    }
                    if (resumeFields.odometer)
                    {
                        // KM Total is blank on the totals row; the distance goes in the next
                        // column.
                        excelWorksheet.Cells[row, collumn].Value = "";
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;

                    }
                    if (resumeFields.odometerExpenses)
                    {
                        excelWorksheet.Cells[row, collumn].Value = totalDistance;
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;

                    }
                    // Moves past the totals row and leaves two blank rows before the next device
                    // block.
                    row += 3;

                }

                // The combined summary is written only when there are two or more devices.
                if (devices01.Count > 1)
                {
                    // Totals over every expense of all devices, formatted as in the device blocks;
                    // totalValue, the sum of device distances, gives the KM total.
                    var totalResume = (((decimal)expenses.Sum(x => x.Value)) / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();
                    var totalQuantityResume = expenses.Sum(x => x.Quantity);
                    var totalQuantityResumeCurrency = (((decimal)totalQuantityResume) / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();
                    var totalDistance = (totalValue / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                    // Distance and quantity are both in hundredths, so the scaling cancels.
                    // Example: totalValue 52000 with quantity 4000 gives 13.00. The result is 0
                    // when no fuel quantity was recorded.
                    var fuelQuantityResume = expenses.Where(x => x.CategoryType == EnumExpenseCategory.FUEL).Sum(x => x.Quantity);
                    double averageTotal = fuelQuantityResume > 0
                        ? Math.Round((double)totalValue / fuelQuantityResume, 2)
                        : 0;

                    // One row per category and subcategory pair, sorted by both. average divides
                    // summed TotalDistance by summed Quantity, both in hundredths, so 52000 over
                    // 4000 gives 13.00. It is 0 when no expense in the pair has a positive
                    // AverageConsumption. Unlike the device blocks, this uses TotalDistance rather
                    // than odometer spans.
                    var expensesGroupByType = expenses
                        .GroupBy(x => new { x.Category, x.SubCategory })
                        .Select(x => new { ExpenseTypeItem = x.Key.Category, ExpenseTypeSubItem = x.Key.SubCategory, value = x.Sum(y => y.Value), average = x.Any(y => y.AverageConsumption > 0) ? Math.Round((decimal)x.Sum(y => y.TotalDistance) / (decimal)x.Sum(y => y.Quantity), 2) : 0.0m })
                        .OrderBy(x => x.ExpenseTypeItem)
                        .ThenBy(x => x.ExpenseTypeSubItem)
                        .ToList();

                    // Caption formatted from a resource string, with the number of devices as its
                    // argument.
                    excelWorksheet.Cells[row, 1].Value = string.Format(Expense_Strings.Report.TotalByTypeResume, devices01.Count);
                    row += 2;
                    collumn = 1;
                    // Same flag mapping as the device summary, without the KM Total Despesas
                    // column.
                    var aux = new FieldsToExportResumeDto
                    {
                        groupByExpenseType = true,
                        total = fields.value,
                        avg = fields.avg,
                        expectedAvg = fields.expectedAvg,
                        quantity = fields.quantity,
                        odometer = fields.odometer
                    };
                    // Header cells here are styled one by one instead of through a shared range.
                    if (aux.groupByExpenseType)
                    {
                        excelWorksheet.Cells[row, collumn].Value = Expense_Strings.Report.GroupByType;
                        excelWorksheet.Cells[row, collumn].Style.Fill.PatternType = ExcelFillStyle.Solid;
                        excelWorksheet.Cells[row, collumn].Style.Fill.BackgroundColor.SetColor(Color.Black);
                        excelWorksheet.Cells[row, collumn++].Style.Font.Color.SetColor(Color.White);
                    }
                    if (aux.total)
                    {
                        excelWorksheet.Cells[row, collumn].Value = Expense_Strings.Report.Total;
                        excelWorksheet.Cells[row, collumn].Style.Fill.PatternType = ExcelFillStyle.Solid;
                        excelWorksheet.Cells[row, collumn].Style.Fill.BackgroundColor.SetColor(Color.Black);
                        excelWorksheet.Cells[row, collumn].Style.Font.Color.SetColor(Color.White);
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    }
                    if (aux.avg)
                    {
                        excelWorksheet.Cells[row, collumn].Value = Expense_Strings.Report.AverageByKm;
                        excelWorksheet.Cells[row, collumn].Style.Fill.PatternType = ExcelFillStyle.Solid;
                        excelWorksheet.Cells[row, collumn].Style.Fill.BackgroundColor.SetColor(Color.Black);
                        excelWorksheet.Cells[row, collumn].Style.Font.Color.SetColor(Color.White);
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    }
                    if (aux.expectedAvg)
                    {
                        excelWorksheet.Cells[row, collumn].Value = "Média Desejada/Km";
                        excelWorksheet.Cells[row, collumn].Style.Fill.PatternType = ExcelFillStyle.Solid;
                        excelWorksheet.Cells[row, collumn].Style.Fill.BackgroundColor.SetColor(Color.Black);
                        excelWorksheet.Cells[row, collumn].Style.Font.Color.SetColor(Color.White);
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    }
                    if (aux.quantity)
                    {
                        excelWorksheet.Cells[row, collumn].Value = "Quantidade";
                        excelWorksheet.Cells[row, collumn].Style.Fill.PatternType = ExcelFillStyle.Solid;
                        excelWorksheet.Cells[row, collumn].Style.Fill.BackgroundColor.SetColor(Color.Black);
                        excelWorksheet.Cells[row, collumn].Style.Font.Color.SetColor(Color.White);
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    }
                    if (aux.odometer)
                    {
                        excelWorksheet.Cells[row, collumn].Value = "KM Total";
                        excelWorksheet.Cells[row, collumn].Style.Fill.PatternType = ExcelFillStyle.Solid;
                        excelWorksheet.Cells[row, collumn].Style.Fill.BackgroundColor.SetColor(Color.Black);
                        excelWorksheet.Cells[row, collumn].Style.Font.Color.SetColor(Color.White);
                        excelWorksheet.Cells[row, collumn].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    }
                    // The data rows below fill only name, total and average; the other header
                    // columns stay empty until the totals row.
                    row += 1;

                    foreach (var expenseType in expensesGroupByType)
                    {
                        var totalByType = (((decimal)expenseType.value) / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();
                        var expenseTypeSubItemResume = "";
                        // A non-empty subcategory is appended in parentheses: category A with
                        // subcategory B gives "A (B) ", including the trailing space.
                        if (!string.IsNullOrEmpty(expenseType.ExpenseTypeSubItem))
                        {
                            expenseTypeSubItemResume = " (" + expenseType.ExpenseTypeSubItem + ") ";
                        }

                        collumn = 1;
                        if (aux.groupByExpenseType)
                        {
                            excelWorksheet.Cells[row, collumn++].Value = expenseType.ExpenseTypeItem + expenseTypeSubItemResume;
                        }
                        if (aux.total)
                        {
                            excelWorksheet.Cells[row, collumn].Value = totalByType;
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }
                        if (aux.avg)
                        {
                            excelWorksheet.Cells[row, collumn].Value = expenseType.average.ToString("0.00", CultureInfo.InvariantCulture);
                            excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                        }

                        row += 1;
                    }

                    // As in the device blocks, totals start in column 2, under Total.
                    collumn = 2;
                    if (aux.total)
                    {
                        excelWorksheet.Cells[row, collumn].Value = totalResume;
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    }
                    if (aux.avg)
                    {
                        // Shows averageTotal from above; empty when no expense has a positive
                        // AverageConsumption.
                        excelWorksheet.Cells[row, collumn].Value = expenses.Any(x => x.AverageConsumption > 0) ? averageTotal.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty;
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    }
                    if (aux.expectedAvg)
                    {
                        excelWorksheet.Cells[row, collumn].Value = expenses.Any(x => x.ExpectedAverageConsumption != null && x.ExpectedAverageConsumption > 0) ? Math.Round(expenses.Where(x => x.ExpectedAverageConsumption != null && x.ExpectedAverageConsumption > 0).Average(x => (int)x.ExpectedAverageConsumption) / 100.0, 2).ToString("0.00", CultureInfo.InvariantCulture) : string.Empty;
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    }
                    if (aux.quantity)
                    {
                        // Combined quantity in the pt-BR currency-style text.
                        excelWorksheet.Cells[row, collumn].Value = totalQuantityResumeCurrency;
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn++].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    }
                    if (aux.odometer)
                    {
                        // Sum of all device distances, in units with pt-BR separators.
                        excelWorksheet.Cells[row, collumn].Value = totalDistance;
                        excelWorksheet.Cells[row, collumn].Style.Font.Bold = true;
                        excelWorksheet.Cells[row, collumn].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    }
                }

                // AutoFit runs after all content is written, so widths reflect it; only columns 1
                // to 12 are fitted.
                for (int columna = 1; columna <= 12; columna++)
                {
                    excelWorksheet.Column(columna).AutoFit();
                }

                // Inserts one empty row at the top, shifting the report down; this runs after
                // AutoFit and before InsertLogo.
                excelWorksheet.InsertRow(1, 1);

                // This is the only use of company.
                InsertLogo(company, excelWorksheet);

                // Traffic-fine reports get no second worksheet.
                if(expenseCategory != EnumExpenseCategory.TRAFFIC_FINE)
                {
                    #region SHEET DOIS
                    ExcelWorksheet excelWorksheetDois = excelPackage.Workbook.Worksheets.Add("Totais despesa por categoria");
                    int rowA = 1;
                    int columnA = 1;

                    // Distinct categories in sorted order. Each becomes one column after the six
                    // fixed ones, and every device row writes them in this same order.
                    var category = expenses.Select(x => x.Category).Distinct().OrderBy(x => x).ToList();

                    // Per device: distinct driver names joined with ", ", fuel quantity from
                    // positive FUEL quantities only, and total and per-category totals converted
                    // from hundredths to units.
                    var devices = expenses.GroupBy(x => x.DeviceId).Select(x => new { deviceId = x.Key, name = x.FirstOrDefault()?.DeviceName ?? "", expenses = x, driverName = string.Join(", ", x.Select(y => y.DriverName).Distinct()), km = x.Sum(y => y.TotalDistance), quantity = x.Where(y => y.Quantity > 0 && y.CategoryType == EnumExpenseCategory.FUEL).Sum(y => y.Quantity), total = ((decimal)x.Sum(y => y.Value)) / 100, totalCategory = x.GroupBy(y => y.Category).Select(y => new { deviceId = x.Key, category = y.Key, totalCategory = ((decimal)y.Sum(z => z.Value)) / 100 }).ToList() }).ToList();

                    excelWorksheetDois.Cells[rowA, columnA++].Value = "Veículo";
                    excelWorksheetDois.Cells[rowA, columnA++].Value = "Motorista";
                    excelWorksheetDois.Cells[rowA, columnA++].Value = "Km Rodado";
                    excelWorksheetDois.Cells[rowA, columnA++].Value = "Quantidade";
                    excelWorksheetDois.Cells[rowA, columnA++].Value = "Km/L médio";
                    excelWorksheetDois.Cells[rowA, columnA++].Value = Expense_Strings.Report.Total;
                    foreach (var desc in category)
                    {
                        excelWorksheetDois.Cells[rowA, columnA++].Value = $"Valor total {desc}";
                    }
                    // The header fill covers the six fixed columns plus one per category.
                    using (ExcelRange range = excelWorksheetDois.Cells[rowA, 1, rowA, 6 + category.Count])
                    {
                        range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                        range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                        range.Style.Font.Color.SetColor(Color.White);
                    }
                    rowA += 1;

                    // Devices appear in order of their first appearance in the input.
                    foreach (var device in devices)
                    {
                        var fuelExpense = device.expenses.Where(x => x.CategoryType == EnumExpenseCategory.FUEL);

                        // Odometer span between the device's earliest and latest expense, in
                        // hundredths; a group is never empty, so First always finds one.
                        decimal totalValueDecimal = (decimal)(device.expenses.OrderByDescending(x => x.DateOfExpense).First().Odometer - device.expenses.OrderBy(x => x.DateOfExpense).First().Odometer);

                        // The same span restricted to FUEL expenses, or 0 when the device has
                        // none.
                        decimal averageTotalDecimal = fuelExpense.Any() ? (decimal)(fuelExpense.OrderByDescending(x => x.DateOfExpense).First().Odometer - fuelExpense.OrderBy(x => x.DateOfExpense).First().Odometer) : 0;

                        columnA = 1;
                        excelWorksheetDois.Cells[rowA, columnA++].Value = device.name;
                        excelWorksheetDois.Cells[rowA, columnA++].Value = device.driverName;
                        // Km Rodado in pt-BR text, so a span of 50000 shows as "500,00".
                        excelWorksheetDois.Cells[rowA, columnA++].Value = (totalValueDecimal / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();
                        // Fuel quantity with an invariant dot decimal, so 4000 shows as 40.00.
                        excelWorksheetDois.Cells[rowA, columnA++].Value = ((decimal)device.quantity / 100).ToString("0.00", CultureInfo.InvariantCulture).Replace("R$", string.Empty).Trim();
                        // Fuel odometer span over fuel quantity, both in hundredths, to three
                        // decimals: 50000 / 4000 gives 12.500. It is "0.000" when there is no fuel
                        // quantity.
                        excelWorksheetDois.Cells[rowA, columnA++].Value = (device.quantity > 0 ? ((double)(averageTotalDecimal / device.quantity)).ToString("0.000", CultureInfo.InvariantCulture) : "0.000");
                        // total is already in units, so it is formatted directly.
                        excelWorksheetDois.Cells[rowA, columnA++].Value = device.total.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                        foreach (var description in category)
                        {
                            // Looks up this device's total for the category, or "0.00" when the
                            // device has no expense there. The deviceId check always matches,
                            // since each totalCategory entry carries its own device's key.
                            excelWorksheetDois.Cells[rowA, columnA++].Value = device.totalCategory.Where(x => x.deviceId == device.deviceId && x.category == description).Select(x => x.totalCategory.ToString("0.00", CultureInfo.InvariantCulture)).FirstOrDefault() ?? "0.00";
                        }
                        rowA++;
                    }

                    // Fits exactly the columns written in the header.
                    for (int i = 1; i <= 6 + category.Count; i++)
                    {
                        excelWorksheetDois.Column(i).AutoFit();
                    }
                    #endregion
                }

                // Save writes the package into its own stream. The position is reset because
                // CopyTo copies only from the current position onward.
                excelPackage.Save();
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(stream);
            }

            // After CopyTo, the returned stream's position is at its end, so a reader must seek to
            // 0 before reading.
            return stream;
        }
    }
}
