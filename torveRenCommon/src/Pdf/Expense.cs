/*
 * Renders an expense report as a landscape A4 PDF held in memory. Create groups the expenses by
 * device, and for each device it writes a heading, a column header table from SetContentHeaders,
 * one detail row per expense from SetContentValues, and a totals table per category. It then
 * starts a new page. When the expenses span more than one device, it appends a summary by category
 * across the whole list. SetContentHeaders and SetContentValues must add cells for the same flags
 * in the same order, because the header and detail tables share one width array. Money,
 * quantities, odometers and distances arrive as whole hundredths and are divided by 100 only for
 * display.
 */
using System.Globalization;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Resources.Tracking;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Linq;
using Anchor = iTextSharp.text.Anchor;
using Font = iTextSharp.text.Font;
using ExpenseReport = _torveRen.Resources.Tracking.Expense.Report;
using Document = iTextSharp.text.Document;
using Reports = _torveRen.Resources.Tracking.Reports;

namespace _torveRen.Common.Pdf
{
    /// <summary>
    /// Holds no state: every member is static, and all layout state lives in locals of Create.
    /// </summary>
    public class Expense
    {
        /// <summary>
        /// Returns the stream still open and rewound to position 0, and the caller owns it. The
        /// category argument does not filter expenses. It only chooses the detail column layout for
        /// the whole document: the traffic-fine layout or the general one. startDate and endDate
        /// are printed in each device heading but never used to select rows.
        /// </summary>
        public static MemoryStream Create(Company company, string title, DateTime startDate, DateTime endDate, List<Domain.Expense> expenses, FieldsToExportDto fields, EnumExpenseCategory category = EnumExpenseCategory.OTHERS)
        {
            // The writer targets this stream. It stays open after the document closes because
            // CloseStream is turned off further down.
            var memoryStream = new MemoryStream();

            // Landscape A4 with 30pt side margins, a 75pt top margin and a 20pt bottom margin, so
            // the content tables begin below a 75pt band.
            var coreDoc = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);

            var coreWriter = PdfWriter.GetInstance(coreDoc, memoryStream);
            // The Events instance receives the writer's page events. Setting it before Open means
            // it already sees the first page. The third argument is passed as null.
            coreWriter.PageEvent = new Events(company, title, null);

            // Titles use 10pt Helvetica and cell content uses 8pt. The bold variants mark labels
            // and totals, and the normal ones mark data values.
            var tableTitleFont = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            var tableTitleSmallFont = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

            var tableContentFont = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
            var tableContentSmallFont = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

            // Open must come before any Add call. Every table below is added between this call and
            // Close.
            coreDoc.Open();

            // Groups by DeviceId. The name and group name come from the first expense in each
            // group and fall back to empty text. GroupBy keeps the input order within each group.
            // ToList materialises the groups once, so the loops below reuse them. An empty expense
            // list yields no groups, so neither device pages nor the summary get written.
            var expensesGroupById = expenses
                .GroupBy(x => x.DeviceId)
                .Select(x => new
                {
                    name = x.FirstOrDefault()?.DeviceName ?? "",
                    expenses = x.AsEnumerable(),
                    deviceGroupName = x.FirstOrDefault()?.DeviceGroupName ?? "",
                }).ToList();

            // Running sum, in hundredths, of every device's total distance (odometer span plus
            // added distance). The summary uses it for its KM Total cell and for the overall
            // average.
            var valueTotalAccumulated = 0m;

            foreach (var device in expensesGroupById)
            {
                var deviceName = device.name;
                var deviceGroupName = device.deviceGroupName;

                // Heading block with four columns at a fixed 500pt. The width array only gives
                // relative shares, 80:150:50:220 of those 500pt.
                var header = new PdfPTable(4)
                {
                    TotalWidth = 500f,
                    LockedWidth = true
                };

                var widthsHeader = new float[]
                {
                    80f, 150f, 50f, 220f
                };

                header.SetWidths(widthsHeader);
                // 0 left-aligns the table on the page. Border 0 on DefaultCell affects only cells
                // added from a Phrase or a string, which covers every cell in this heading.
                header.HorizontalAlignment = 0;
                header.DefaultCell.Border = 0;
                header.SpacingBefore = 50f;
                header.SpacingAfter = 10f;

                // First row: vehicle label and device name, then group label and group name.
                header.AddCell(new Phrase(Reports.History.ForVehicle, tableTitleFont));
                header.AddCell(new Phrase(deviceName, tableTitleSmallFont));
                header.AddCell(new Phrase($"Grupo", tableTitleFont));
                header.AddCell(new Phrase(deviceGroupName, tableTitleSmallFont));
                // Second row: a single cell mixes fonts, with the dates in normal weight around a
                // bold joining word. The dd/MM/yyyy pattern takes its separator from the current
                // culture.
                header.AddCell(new Phrase($"{Reports.History.BetweenDates}", tableTitleFont));
                var phrase = new Phrase(startDate.ToString("dd/MM/yyyy") + " ", tableTitleSmallFont);
                phrase.Add(new Phrase($"{Reports.History.And}", tableTitleFont));
                phrase.Add(new Phrase(" " + endDate.ToString("dd/MM/yyyy"), tableTitleSmallFont));
                header.AddCell(phrase);
                // These two empty cells fill out the second row of four. iTextSharp does not draw
                // an incomplete last row.
                header.AddCell("");
                header.AddCell("");

                coreDoc.Add(header);

                // Returns the full width array, the filtered array and the finished header table.
                // filteredWidths is reused for the detail table so that its columns sit under the
                // matching headers.
                SetContentHeaders(fields, tableContentFont, category, out var widths, out var filteredWidths, out var tableHeader);

                // The header is a separate table. It therefore appears once per device and is not
                // repeated when the detail rows run onto another page.
                coreDoc.Add(tableHeader);

                expenses = expenses
                    .OrderBy(x => x.DateOfExpense)
                    .ThenBy(x => x.Category)
                    .ThenBy(x => x.CreationTime)
                    .ToList();

                // One column per true flag in fields. SetWidths requires exactly that many widths,
                // so CountTrueFields and FilterWidths have to agree, or iTextSharp rejects the
                // widths.
                var tableContent = new PdfPTable(fields.CountTrueFields())
                {
                    TotalWidth = filteredWidths.Sum(),
                    LockedWidth = true
                };

                tableContent.SetWidths(filteredWidths);
                tableContent.HorizontalAlignment = 0;
                // Applies only to cells added through DefaultCell. SetContentValues adds its own
                // PdfPCell objects, which keep their own padding.
                tableContent.DefaultCell.PaddingTop = 3f;

                // One row per expense of this device, in the order the group holds them.
                foreach (var data in device.expenses)
                {
                    SetContentValues(fields, tableContentSmallFont, tableContent, data, category);
                }

                // Value is in hundredths: 15000 + 2550 = 17550 becomes 175.50.
                var valueFormatted = (decimal)device.expenses.Sum(x => x.Value) / 100;

                // Formats with pt-BR currency, then strips the R$ symbol and the space next to it.
                // 175.50 prints as 175,50 and 1234.5 as 1.234,50. The category totals row reuses
                // this string.
                var valueTotalStr = valueFormatted.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                // Reuses the currency format only for its two decimals and Brazilian separators. A
                // quantity of 5000 becomes 50,00.
                valueFormatted = (decimal)device.expenses.Sum(x => x.Quantity) / 100;

                var quantityStr = valueFormatted.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                // Flags for the totals tables. The type column is always on and the rest copy the
                // export choices. Both odometer and odometerExpenses follow fields.odometer.
                var fieldsTotal = new FieldsToExportTotalDto
                {
                    groupByExpenseType = true,
                    total = fields.value,
                    avg = fields.avg,
                    expectedAvg = fields.expectedAvg,
                    quantity = fields.quantity,
                    odometer = fields.odometer,
                    odometerExpenses = fields.odometer
                };

                // Trailing cells on the detail table: one blank cell per enabled total flag. The
                // device's value total goes only in the last cell, which is right-aligned and
                // driven by the odometer flag.
                if (fieldsTotal.groupByExpenseType)
                    tableContent.AddCell(new PdfPCell(new Phrase(string.Empty)) { Border = 0 });

                if (fieldsTotal.total)
                    tableContent.AddCell(new PdfPCell(new Phrase(string.Empty)) { Border = 0 });

                if (fieldsTotal.avg)
                    tableContent.AddCell(new PdfPCell(new Phrase(string.Empty)) { Border = 0 });

                if (fieldsTotal.expectedAvg)
                    tableContent.AddCell(new PdfPCell(new Phrase(string.Empty)) { Border = 0 });

                if (fieldsTotal.quantity)
                    tableContent.AddCell(new PdfPCell(new Phrase(string.Empty)) { Border = 0 });

                if (fieldsTotal.odometer)
                    tableContent.AddCell(new PdfPCell(new Phrase(string.Empty)) { Border = 0 });

                // This cell exists only when fields.odometer is set. With that flag off, these
                // trailing cells carry no total at all.
                if (fieldsTotal.odometerExpenses)
                    tableContent.AddCell(new PdfPCell(new Phrase(valueTotalStr, tableContentFont)) { Border = 0, HorizontalAlignment = 2, PaddingTop = 5 });


                coreDoc.Add(tableContent);


                // TOTAIS POR TIPO DE DESPESA
                var distanceAdded = 0m;
                // For each category, the earliest expense by date supplies the subcategory and an
                // extra distance of its TotalDistance / 100; for example, 15000 adds 150.00. The
                // query is not materialised, so it runs again every time costByCategory searches
                // it.
                var categoryGroup = device.expenses.GroupBy(x => new { x.Category }).Select(x =>
                {
                    var first = x.OrderBy(y => y.DateOfExpense).First();

                    var addedDistance = x.Count() >= 1 ? (decimal)first.TotalDistance / 100 : 0;

                    return new
                    {
                        key = x.Key,
                        subcategory = first.SubCategory,
                        distanceAdded = addedDistance
                    };
                });

                // One entry per category and subcategory pair. This query is also lazy, so the two
                // loops below each run the grouping again. Both runs give the same result because
                // the expense list does not change between them.
                var costByCategory = device.expenses.GroupBy(x => new { x.Category, x.SubCategory }).Select(x =>
                {
                    var first = x.OrderBy(y => y.DateOfExpense).First();
                    var last = x.OrderByDescending(y => y.DateOfExpense).First();

                    // Only the subcategory group that holds its category's earliest expense
                    // matches here. Other subcategories of the same category get 0, so each
                    // category's extra distance is counted once.
                    var distanceAddedByCategory = categoryGroup.FirstOrDefault(c => c.key.Category == x.Key.Category && c.subcategory == x.Key.SubCategory)?.distanceAdded ?? 0;

                    // Odometer span from the earliest to the latest expense, converted from
                    // hundredths, plus the extra distance. Odometers 1200000 and 1250000 give
                    // 500.00, and adding 150.00 makes 650.00.
                    var totalDrive = (decimal)(last.Odometer - first.Odometer) / 100 + distanceAddedByCategory;

                    // Kept in hundredths. It is divided by 100 only when printed.
                    var quantity = x.Sum(y => y.Quantity);

                    // average is distance per unit of quantity: 650.00 / (5000 / 100) = 13.00. A
                    // zero quantity gives 0 rather than a division. expectedAverage averages only
                    // positive expected values, because nulls fail the > 0 test. It stays in
                    // hundredths until it is printed.
                    return new
                    {
                        key = x.Key,
                        total = x.Sum(y => y.Value),
                        average = quantity > 0 ? Math.Round(totalDrive / x.Sum(y => (decimal)y.Quantity / 100), 2) : 0m,
                        expectedAverage = x.Any(y => y.ExpectedAverageConsumption > 0) ? Math.Round(x.Where(y => y.ExpectedAverageConsumption > 0).Average(y => y.ExpectedAverageConsumption.Value), 2) : 0d,
                        quantity,
                        totalDrive,
                        distanceAdded = distanceAddedByCategory
                    };
                });

                // Seven relative widths, one per FieldsToExportTotalDto flag, in the order the
                // cells are added below. The header's widths are replaced here because this table
                // has a different set of columns.
                widths = new float[]
                {
                    140f, 50f, 50f, 80f, 60f, 80f, 80f
                };

                filteredWidths = fieldsTotal.FilterWidths(widths);

                // Column count and widths both come from fieldsTotal, so they stay in step for
                // SetWidths.
                var tableCategoryGroup = new PdfPTable(fieldsTotal.CountTrueFields())
                {
                    TotalWidth = filteredWidths.Sum(),
                    LockedWidth = true,
                };

                tableCategoryGroup.SetWidths(filteredWidths);
                tableCategoryGroup.HorizontalAlignment = 0;
                tableCategoryGroup.SpacingBefore = 20f;

                // Header row. Every cell drops its left border and the last one also drops its
                // right border, so only the lines between columns and the bottom rule remain.
                if (fieldsTotal.groupByExpenseType)
                {
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase(ExpenseReport.GroupByType, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsTotal.total)
                {
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase(ExpenseReport.Total, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsTotal.avg)
                {
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase(ExpenseReport.AverageByKm, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsTotal.expectedAvg)
                {
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase("Média Desejada/Km", tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsTotal.quantity)
                {
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase("Quantidade", tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsTotal.odometer)
                {
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase("KM Total", tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsTotal.odometerExpenses)
                {
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase("KM Total Despesas", tableContentFont)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                foreach (var item in costByCategory)
                {
                    // One row per category pair. The value total uses pt-BR format (1.234,50),
                    // while the averages below use invariant 0.00 with a dot (13.00).
                    valueFormatted = (decimal)item.total / 100;

                    var total = valueFormatted.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                    // Shows the category alone, or the category followed by the subcategory in
                    // parentheses when a subcategory is present.
                    var description = item.key.Category;

                    if (!string.IsNullOrEmpty(item.key.SubCategory))
                    {
                        description += " (" + item.key.SubCategory + ")";
                    }

                    if (fieldsTotal.groupByExpenseType)
                        tableCategoryGroup.AddCell(new PdfPCell(new Phrase(description, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

                    if (fieldsTotal.total)
                        tableCategoryGroup.AddCell(new PdfPCell(new Phrase(total, tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                    // Already rounded to two places when computed, so this only pads the value, as
                    // in 13 printing as 13.00.
                    if (fieldsTotal.avg)
                        tableCategoryGroup.AddCell(new PdfPCell(new Phrase(item.average.ToString("0.00", CultureInfo.InvariantCulture), tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                    // Still in hundredths here: 1250 prints as 12.50.
                    if (fieldsTotal.expectedAvg)
                        tableCategoryGroup.AddCell(new PdfPCell(new Phrase((item.expectedAverage / 100d).ToString("0.00", CultureInfo.InvariantCulture), tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                    // 5000 prints as 50.00, with a dot. The device totals row shows the same scale
                    // with a comma (50,00) because it uses the pt-BR format.
                    if (fieldsTotal.quantity)
                    {
                        valueFormatted = (decimal)item.quantity / 100;
                        tableCategoryGroup.AddCell(new PdfPCell(new Phrase(valueFormatted.ToString("0.00", CultureInfo.InvariantCulture).Replace("R$", string.Empty).Trim(), tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });
                    }

                    // totalDrive is already in whole units, including the category's extra
                    // distance.
                    if (fieldsTotal.odometer)
                    {
                        valueFormatted = item.totalDrive;
                        tableCategoryGroup.AddCell(new PdfPCell(new Phrase(valueFormatted.ToString("0.00", CultureInfo.InvariantCulture).Replace("R$", string.Empty).Trim(), tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });
                    }

                    // Placeholder that keeps the row at the table's column count. The distance
                    // total appears only in the totals row.
                    if (fieldsTotal.odometerExpenses)
                        tableCategoryGroup.AddCell(new PdfPCell(new Phrase("", tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });
                }

                // Adds up the extra distance that each category pair carries. Only one pair per
                // category has a non-zero share, so the sum counts each category's earliest
                // TotalDistance once.
                foreach (var item in costByCategory)
                {
                    distanceAdded += item.distanceAdded;
                }


                // Odometer span across the device's whole period, in hundredths: the odometer at
                // the latest date minus the one at the earliest date. Both sorts are stable, so
                // when every date is equal they pick the same expense and the span is 0.
                var totalOdometer = device.expenses.OrderByDescending(x => x.DateOfExpense).First().Odometer - device.expenses.OrderBy(x => x.DateOfExpense).First().Odometer;

                // distanceAdded is in whole units, so it is scaled back by 100. A span of 50000
                // plus 150.00 * 100 gives 65000, which is 650.00.
                var totalDistance = ((decimal)totalOdometer + (distanceAdded * 100));

                // Accumulated in hundredths for the cross-device summary.
                valueTotalAccumulated += totalDistance;

                valueFormatted = totalDistance / 100;

                // pt-BR format without the symbol: 65000 / 100 prints as 650,00.
                var strTotalDistace = valueFormatted.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                // Totals row, with one cell per enabled flag in the same order as the header.
                if (fieldsTotal.groupByExpenseType)
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase(string.Empty)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

                // Reuses the device value total that was already formatted for the detail table.
                if (fieldsTotal.total)
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase(valueTotalStr, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2, PaddingTop = 5 });

                if (fieldsTotal.avg)
                {
                    // Left blank when no expense has a positive average consumption. Otherwise
                    // hundredths of distance over hundredths of fuel quantity, so the scales
                    // cancel: 66750 / 5000 = 13.35.
                    var strTotalAvg = !device.expenses.Any(x => x.AverageConsumption > 0) ? "" : Math.Round(totalDistance / device.expenses.Where(x => x.CategoryType == EnumExpenseCategory.FUEL).Sum(x => x.Quantity), 2).ToString("0.00", CultureInfo.InvariantCulture);
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase(strTotalAvg, tableContentFont)) { BorderWidthLeft = 0, BorderWidthBottom = 0, BorderWidthTop = 0, HorizontalAlignment = 2, PaddingTop = 5 });
                }

                // Mean of the device's positive expected averages, converted from hundredths. It
                // stays blank when no expense has one.
                if (fieldsTotal.expectedAvg)
                {
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase(device.expenses.Any(x => x.ExpectedAverageConsumption > 0) ? Math.Round(device.expenses.Where(x => x.ExpectedAverageConsumption > 0).Average(x => x.ExpectedAverageConsumption.Value) / 100, 2).ToString("0.00", CultureInfo.InvariantCulture) : "", tableContentFont)) { BorderWidthLeft = 0, BorderWidthBottom = 0, BorderWidthTop = 0, HorizontalAlignment = 2, PaddingTop = 5 });
                }

                // Includes every category's quantity, whereas the average cell above divides by
                // fuel quantity only.
                if (fieldsTotal.quantity)
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase(quantityStr, tableContentFont)) { BorderWidthLeft = 0, BorderWidthBottom = 0, BorderWidthTop = 0, HorizontalAlignment = 2, PaddingTop = 5 });

                // Blank because the KM Total column has no device-wide figure. The distance goes
                // in the next cell.
                if (fieldsTotal.odometer)
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase("", tableContentFont)) { BorderWidthLeft = 0, BorderWidthBottom = 0, BorderWidthTop = 0, HorizontalAlignment = 2, PaddingTop = 5 });

                if (fieldsTotal.odometerExpenses)
                    tableCategoryGroup.AddCell(new PdfPCell(new Phrase(strTotalDistace, tableContentFont)) { BorderWidthLeft = 0, BorderWidthBottom = 0, BorderWidthRight = 0, BorderWidthTop = 0, HorizontalAlignment = 2, PaddingTop = 5 });

                // Each device ends with a page break, so the next device or the summary starts on
                // a fresh page.
                coreDoc.Add(tableCategoryGroup);

                coreDoc.NewPage();
            }

            // The summary is written only when the expenses cover at least two devices.
            if (expensesGroupById.Count() > 1)
            {
                // Totals over the full expense list across all devices, formatted the same way as
                // the per-device strings.
                var valueFormatted = (decimal)expenses.Sum(x => x.Value) / 100;

                var valueTotalStr = valueFormatted.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                var quantityTotal = expenses.Sum(x => x.Quantity);

                valueFormatted = (decimal)quantityTotal / 100;

                var quantityTotalStr = valueFormatted.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                // Sum of the per-device distances in hundredths: 65000 + 30000 prints as 950,00.
                valueFormatted = valueTotalAccumulated / 100;

                var valueTotalAccumulatedStr = valueFormatted.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                // Both operands are in hundredths, so the scale cancels. A zero fuel quantity
                // gives 0, which the totals row then shows as blank.
                var fuelQuantityTotal = expenses.Where(x => x.CategoryType == EnumExpenseCategory.FUEL).Sum(x => x.Quantity);
                double? totalAvg = fuelQuantityTotal > 0 ? Math.Round((double)valueTotalAccumulated / fuelQuantityTotal, 2) : 0;

                // CUSTO POR TIPO DE DESPESA
                var resumeByExpenseTypeGroup = expenses.GroupBy(x => new { x.Category, x.SubCategory }).Select(x => new
                {
                    total = x.Sum(y => y.Value),
                    average = x.Any(y => y.AverageConsumption > 0) ? Math.Round((double)x.Sum(y => y.TotalDistance) / x.Sum(y => y.Quantity), 2) : 0f,
                    expectedAverage = x.Any(y => y.ExpectedAverageConsumption > 0) ? Math.Round(x.Where(y => y.ExpectedAverageConsumption > 0).Average(y => y.ExpectedAverageConsumption.Value), 2) : 0f,
                    quantity = x.Sum(y => y.Quantity),
                    totalDrive = (decimal)x.Sum(y => y.TotalDistance) / 100,
                    ExpenseTypeItem = x.Key.Category,
                    ExpenseTypeSubItem = x.Key.SubCategory
                })
                .OrderBy(x => x.ExpenseTypeItem)
                .ThenBy(x => x.ExpenseTypeSubItem)
                .ToList();

                // Flags for the summary, which has no odometerExpenses column. Its rows, built by
                // resumeByExpenseTypeGroup above, work differently from the device rows:
                // totalDrive is the sum of TotalDistance rather than an odometer span. average is
                // summed TotalDistance over summed Quantity; both are in hundredths, so the scale
                // cancels (65000 / 5000 = 13.00).
                var fieldsResume = new FieldsToExportResumeDto
                {
                    groupByExpenseType = true,
                    total = fields.value,
                    avg = fields.avg,
                    expectedAvg = fields.expectedAvg,
                    quantity = fields.quantity,
                    odometer = fields.odometer
                };
                // Six relative widths, matching the fieldsResume flags in cell order. The type
                // column gets the widest share.
                var widthsResume = new float[]
                {
                   380f, 60f, 60f, 80f, 60f, 80f
                };

                var widthsResumeFiltered = fieldsResume.FilterWidths(widthsResume);

                // Column count and widths both come from fieldsResume, which keeps SetWidths
                // consistent.
                var tableCategoryGroupByExpenseType = new PdfPTable(fieldsResume.CountTrueFields())
                {
                    TotalWidth = widthsResumeFiltered.Sum(),
                    LockedWidth = true
                };

                tableCategoryGroupByExpenseType.SetWidths(widthsResumeFiltered);
                tableCategoryGroupByExpenseType.HorizontalAlignment = 0;
                tableCategoryGroupByExpenseType.SpacingBefore = 15f;
                tableCategoryGroupByExpenseType.DefaultCell.PaddingTop = 3f;

                if (fieldsResume.groupByExpenseType)
                {
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(ExpenseReport.GroupByType, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsResume.total)
                {
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(ExpenseReport.Total, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsResume.avg)
                {
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(ExpenseReport.AverageByKm, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsResume.expectedAvg)
                {
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase("Média Desejada/Km", tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsResume.quantity)
                {
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase("Quantidade", tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                if (fieldsResume.odometer)
                {
                    // The last header cell also drops its right border, matching the device totals
                    // table.
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase("KM Total", tableContentFont)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5 });
                }

                // Rows come sorted by category and then by subcategory, so the summary reads
                // alphabetically.
                foreach (var item in resumeByExpenseTypeGroup)
                {
                    valueFormatted = (decimal)item.total / 100;

                    var total = valueFormatted.ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty).Trim();

                    var expenseTypeSubItemName = "";

                    if (!string.IsNullOrEmpty(item.ExpenseTypeSubItem))
                    {
                        // Unlike the device table, this adds a trailing space after the closing
                        // parenthesis.
                        expenseTypeSubItemName = " (" + item.ExpenseTypeSubItem + ") ";
                    }

                    if (fieldsResume.groupByExpenseType)
                        tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(item.ExpenseTypeItem + expenseTypeSubItemName, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

                    if (fieldsResume.total)
                        tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(total, tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                    // A group with no positive AverageConsumption shows 0.00 here. The totals row,
                    // by contrast, leaves its average cell blank when the value is zero.
                    if (fieldsResume.avg)
                        tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(item.average.ToString("0.00", CultureInfo.InvariantCulture), tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                    // Still in hundredths: 1250 prints as 12.50.
                    if (fieldsResume.expectedAvg)
                        tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase((item.expectedAverage / 100d).ToString("0.00", CultureInfo.InvariantCulture), tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                    // Invariant format with a dot: 5000 prints as 50.00.
                    if (fieldsResume.quantity)
                    {
                        valueFormatted = (decimal)item.quantity / 100;
                        tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(valueFormatted.ToString("0.00", CultureInfo.InvariantCulture).Replace("R$", string.Empty).Trim(), tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });
                    }

                    // Summed TotalDistance already divided by 100.
                    if (fieldsResume.odometer)
                    {
                        valueFormatted = item.totalDrive;
                        tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(valueFormatted.ToString("0.00", CultureInfo.InvariantCulture).Replace("R$", string.Empty).Trim(), tableContentSmallFont)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });
                    }
                }

                // TOTALIZADORES
                if (fieldsResume.groupByExpenseType)
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(string.Empty)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

                // Grand value total across all devices.
                if (fieldsResume.total)
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(valueTotalStr, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2, PaddingTop = 5 });

                // A zero average, including the case of no fuel quantity, prints as an empty cell.
                if (fieldsResume.avg)
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(totalAvg > 0 ? totalAvg.Value.ToString("0.00", CultureInfo.InvariantCulture) : "", tableContentFont)) { BorderWidthLeft = 0, BorderWidthBottom = 0, BorderWidthTop = 0, HorizontalAlignment = 2, PaddingTop = 5 });

                if (fieldsResume.expectedAvg)
                {
                    // Mean of all positive expected averages across every device, converted from
                    // hundredths. It is blank when none exist.
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(expenses.Any(x => x.ExpectedAverageConsumption > 0) ? Math.Round(expenses.Where(x => x.ExpectedAverageConsumption > 0).Average(x => x.ExpectedAverageConsumption.Value) / 100, 2).ToString("0.00", CultureInfo.InvariantCulture) : "", tableContentFont)) { BorderWidthLeft = 0, BorderWidthBottom = 0, BorderWidthRight = 0, BorderWidthTop = 0, HorizontalAlignment = 2, PaddingTop = 5 });
                }

                // Quantity across all categories and devices in pt-BR format.
                if (fieldsResume.quantity)
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(quantityTotalStr, tableContentFont)) { BorderWidthLeft = 0, BorderWidthBottom = 0, BorderWidthTop = 0, HorizontalAlignment = 2, PaddingTop = 5 });

                // Sum of each device's odometer span plus added distance, not the sum of
                // TotalDistance used in the rows above.
                if (fieldsResume.odometer)
                    tableCategoryGroupByExpenseType.AddCell(new PdfPCell(new Phrase(valueTotalAccumulatedStr, tableContentFont)) { BorderWidthLeft = 0, BorderWidthBottom = 0, BorderWidthRight = 0, BorderWidthTop = 0, HorizontalAlignment = 2, PaddingTop = 5 });

                coreDoc.Add(tableCategoryGroupByExpenseType);
            }

            // Keeps the writer from closing memoryStream when it closes, so the stream can still
            // be returned and read.
            coreWriter.CloseStream = false;

            // Closing the document writes the remaining content and finishes the PDF. It must
            // happen before the writer is closed.
            coreDoc.Close();

            coreWriter.Close();

            // Rewinds the stream so that the caller reads the PDF from its first byte.
            memoryStream.Position = 0;

            return memoryStream;
        }

        /// <summary>
        /// Appends one detail row for one expense. Cell order and flags must mirror
        /// SetContentHeaders, or values shift under the wrong headers. category is the report-wide
        /// choice, so every row in the document takes the same branch.
        /// </summary>
        private static void SetContentValues(FieldsToExportDto fields, Font tableContentFont, PdfPTable tableContent, Domain.Expense data, EnumExpenseCategory category)
        {
            // Without both coordinates, the anchor stays empty. The address cell is still added,
            // which keeps the row at the header's column count.
            var hasPosition = data.Latitude.HasValue && data.Longitude.HasValue;
            var anchor = new Anchor();

            if (hasPosition)
            {
                var font = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.UNDERLINE, BaseColor.Blue);
                anchor = new Anchor("ver no mapa", font);
                // ToString uses the current culture, which may write a decimal comma. Replacing it
                // with a dot keeps the query as latitude,longitude, so -23,5 becomes -23.5. The
                // link opens Google Maps at that point.
                anchor.Reference = "https://www.google.com/maps?q=" + data.Latitude.ToString().Replace(",", ".") + "," + data.Longitude.ToString().Replace(",", ".");
            }

            // The four shared columns come first in both layouts: receipt number, date, driver and
            // odometer.
            if (fields.receiptNumber)
                tableContent.AddCell(new PdfPCell(new Phrase(data.ReceiptNumber, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

            // The dd/MM/yyyy pattern takes its date separator from the current culture.
            if (fields.date)
                tableContent.AddCell(new PdfPCell(new Phrase(data.DateOfExpense.ToString("dd/MM/yyyy"), tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

            if (fields.driver)
                tableContent.AddCell(new PdfPCell(new Phrase(data.DriverName, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

            if (fields.odometer)
                tableContent.AddCell(new PdfPCell(new Phrase(data.OdometerFormatted, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

            // Traffic-fine layout. A missing TrafficFine or a missing date produces an empty cell
            // rather than a skipped one, so the columns stay aligned.
            if (category == EnumExpenseCategory.TRAFFIC_FINE)
            {
                if (fields.value)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.ValueFormatted, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

                // Under the traffic-fine layout, the subcategory fills the Infração column.
                if (fields.subCategory)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.SubCategory ?? string.Empty, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                if (fields.provider)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.ProviderName ?? string.Empty, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                if (fields.dueDate)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.TrafficFine?.LocalDueDate?.ToString("dd/MM/yyyy") ?? string.Empty, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 0 });

                if (fields.driverPresentedDate)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.TrafficFine?.LocalDriverPresentedDate?.ToString("dd/MM/yyyy") ?? string.Empty, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 0 });

                if (fields.paymentDate)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.TrafficFine?.LocalPaymentDate?.ToString("dd/MM/yyyy") ?? string.Empty, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 0 });

                if (fields.appelDate)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.TrafficFine?.LocalAppelDate?.ToString("dd/MM/yyyy") ?? string.Empty, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 0 });

                if (fields.score)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.TrafficFine?.ScoreFormatted ?? string.Empty, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                // Description and address drop their right borders, matching their headers.
                if (fields.description)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.Description ?? string.Empty, tableContentFont)) { BorderWidthRight = 0, BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                if (fields.expenseAddress)
                    tableContent.AddCell(new PdfPCell(anchor) { BorderWidthRight = 0, BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });
            }
            else
            {
                // General layout. It begins with the expected and realised averages, which come
                // before value and quantity, just as in the header table.
                if (fields.expectedAvg)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.ExpectedAverageConsumptionFormatted, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

                if (fields.avg)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.AverageConsumptionFormatted, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

                if (fields.value)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.ValueFormatted, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

                if (fields.quantity)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.QuantityFormatted, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                if (fields.totalDriven)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.TotalDistanceFormatted, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 });

                if (fields.cpk)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.CostPerKmFormatted, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                // Category and subcategory are shown as stored. Here SubCategory falls back to
                // empty text, but Category has no such fallback.
                if (fields.category)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.Category, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                if (fields.subCategory)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.SubCategory ?? string.Empty, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                if (fields.provider)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.ProviderName ?? string.Empty, tableContentFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                if (fields.description)
                    tableContent.AddCell(new PdfPCell(new Phrase(data.Description ?? string.Empty, tableContentFont)) { BorderWidthRight = 0, BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });

                // The address cell holds either the map link or the empty anchor.
                if (fields.expenseAddress)
                    tableContent.AddCell(new PdfPCell(anchor) { BorderWidthRight = 0, BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });
            }

        }

        /// <summary>
        /// Builds the column header table for the detail rows and hands back both width arrays
        /// through out parameters. The twenty relative widths are passed through
        /// fields.FilterWidths. The table's fixed total width is the sum of the filtered widths, so
        /// each column keeps its absolute size however many columns are turned on.
        /// </summary>
        private static void SetContentHeaders(FieldsToExportDto fields, Font tableTitleFont, EnumExpenseCategory category, out float[] widths, out float[] filteredWidths, out PdfPTable tableHeader)
        {
            widths = new float[]
            {
                65f, 50f, 65f, 50f, 60f, 60f, 40f, 50f, 60f, 40f, 65f, 65f, 80f, 60f, 60f, 60f, 60f, 45f, 80f, 60f
            };

            filteredWidths = fields.FilterWidths(widths);

            // One column per true flag. The cells added below must number the same, or the last
            // row is left incomplete.
            tableHeader = new PdfPTable(fields.CountTrueFields())
            {
                TotalWidth = filteredWidths.Sum(),
                LockedWidth = true
            };

            tableHeader.SetWidths(filteredWidths);
            tableHeader.HorizontalAlignment = 0;
            tableHeader.SpacingBefore = 15f;
            // Only cells added through DefaultCell use this padding. Every cell below is an
            // explicit PdfPCell that sets PaddingBottom itself.
            tableHeader.DefaultCell.PaddingBottom = 5;

            // Shared leading columns, in the same order SetContentValues writes them.
            if (fields.receiptNumber)
                tableHeader.AddCell(new PdfPCell(new Phrase("Numeração", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

            if (fields.date)
                tableHeader.AddCell(new PdfPCell(new Phrase(ExpenseReport.Date, tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

            if (fields.driver)
                tableHeader.AddCell(new PdfPCell(new Phrase("Motorista", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

            if (fields.odometer)
                tableHeader.AddCell(new PdfPCell(new Phrase(ExpenseReport.Odometer, tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

            // Layout chosen by the report category. The flags checked here and their order must
            // match the same branch in SetContentValues.
            if (category == EnumExpenseCategory.TRAFFIC_FINE)
            {
                if (fields.value)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Valor", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                // In traffic-fine reports, the subcategory holds the infraction, so it gets this
                // label.
                if (fields.subCategory)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Infração", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.provider)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Fornecedor", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.dueDate)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Vencimento", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.driverPresentedDate)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Apresentação motorista", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.paymentDate)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Pagamento", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.appelDate)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Recurso", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.score)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Pontuação", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                // The last columns drop their right borders so that the table ends without an
                // outer line.
                if (fields.description)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Descrição", tableTitleFont)) { BorderWidthRight = 0, BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.expenseAddress)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Endereço", tableTitleFont)) { BorderWidthRight = 0, BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
            }
            else
            {
                // General layout labels: expected average, realised average, value, quantity,
                // distance, cost per km, category, subcategory, provider, description and address.
                if (fields.expectedAvg)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Média desejada", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.avg)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Média realizada", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.value)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Valor", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.quantity)
                    tableHeader.AddCell(new PdfPCell(new Phrase(ExpenseReport.Quantity, tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.totalDriven)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Km Rodado", tableTitleFont)) { BorderWidthTop = 0, BorderWidthLeft = 0, PaddingBottom = 5 });

                if (fields.cpk)
                    tableHeader.AddCell(new PdfPCell(new Phrase("CPK", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.category)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Categoria", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.subCategory)
                    tableHeader.AddCell(new PdfPCell(new Phrase("SubCategoria", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.provider)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Fornecedor", tableTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.description)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Descrição", tableTitleFont)) { BorderWidthRight = 0, BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });

                if (fields.expenseAddress)
                    tableHeader.AddCell(new PdfPCell(new Phrase("Endereço", tableTitleFont)) { BorderWidthRight = 0, BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5 });
            }

        }
    }
}
