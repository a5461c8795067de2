/*
 * Builds a landscape A4 journey report as a PDF in memory and returns it to the caller as a
 * rewound MemoryStream. The single static method fills the iText Document in a fixed order. First
 * come an employer or branch block, a driver block and an optional hours-bank block. Then comes an
 * 18-column day table, whose header is a separate table and whose body ends with three totals
 * rows, followed by footer text and a signature area. Every journey table shares one widths array
 * and one column order, so a column change must touch the header, each day row and all three
 * totals rows together.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.draw;
using _torveRen.Resources.Tracking.Reports;
using Reports = _torveRen.Resources.Tracking.Reports;

namespace _torveRen.Common.Pdf {
    public partial class Report {
        /// <summary>
        /// Produces the whole report in one pass and returns an open stream that the caller owns
        /// and should dispose. The method dereferences employer, employerAddress, driver, total and
        /// journey without checks, so none of them may be null, while branch and summary may be.
        /// The date range arrives as ready-made strings and is printed verbatim, and all durations
        /// come preformatted from the journey data objects.
        /// </summary>
        public static MemoryStream JourneyAnalytic(Domain.Company company, string title, string startDate, string endDate, Domain.Driver driver, Domain.User employer, Domain.UserAddress employerAddress, List<Data.Device.DriverJourneyDataNew> journey, Data.Device.DriverJourneySummaryData summary, Data.Device.DriverJourneyDataNew total, Domain.Branch branch) {
            // The target stream for the writer; it must survive doc.Close so it can be returned,
            // which is why CloseStream is turned off before closing.
            var ms = new MemoryStream();
            // A rotated A4 page is about 842 points wide, so the 30-point side margins leave
            // roughly 782 points, enough for the 760-point journey table. The 75-point top margin
            // keeps body content well below the page top.
            var doc = new Document(PageSize.A4.Rotate(), 30f, 30f, 75f, 20f);
            // GetInstance binds the writer to doc and ms and must run before doc.Open. Anything
            // added to doc is written into ms from then on.
            var pdfWriter = PdfWriter.GetInstance(doc, ms);

            // The page event handler is registered before doc.Open, so it is already attached when
            // the first page starts. It receives the company and title passed to this method.
            pdfWriter.PageEvent = new Events(company, title, null);

            //Criando uma instancia das fontes
            var fontBold = FontFactory.GetFont("HELVETICA", 7f, Font.BOLD);
            // Two fonts are used throughout: 7-point bold for labels and totals, and 6-point
            // normal for values.
            var fontNormal = FontFactory.GetFont("HELVETICA", 6f, Font.NORMAL);

            //Open the document for writing
            doc.Open();

            //Informações do Empregador
            var tableDataWidths = new float[] { 40f * 1.75f, 130f * 2f, 25f * 2f, 60f * 2f };
            // The four relative widths come to 70 + 260 + 50 + 120 = 500. TotalWidth is 500 with
            // LockedWidth set, so these become the exact column widths in points.
            var tableData = new PdfPTable(4) { TotalWidth = 500f, LockedWidth = true };
            // SetWidths needs exactly as many entries as the table has columns, which is four
            // here.
            tableData.SetWidths(tableDataWidths);
            tableData.HorizontalAlignment = Element.ALIGN_LEFT;
            // DefaultCell settings apply only to cells added through AddCell with a Phrase. Cells
            // built as PdfPCell carry their own Border = NO_BORDER for that reason.
            tableData.DefaultCell.Border = Rectangle.NO_BORDER;
            tableData.SpacingBefore = 10f;
            tableData.SpacingAfter = 7f;

            // The employer's document, street and city are the defaults; a branch can replace
            // them. The branch label stays "-" only in memory and is printed only in the branch
            // case.
            var branchInfo = "-";
            var employerName = employer.Name;
            var employerDocument = employer.Document;
            var employerAddressStreet = employerAddress.Street;
            var employerAddressCity = employerAddress.City;

            // A branch counts only when it exists and has a non-empty NameFormatted. The
            // null-conditional makes a null branch take the employer path, and a branch with an
            // empty name is ignored even if its other fields are set.
            if (!string.IsNullOrEmpty(branch?.NameFormatted)) {
                branchInfo = branch.NameFormatted;
                employerDocument = branch.Document;
                employerAddressStreet = branch.Street;
                employerAddressCity = branch.City;

                // The branch case replaces the employer label and name row with a branch row. The
                // document, street and city rows below then show the branch values.
                tableData.AddCell(new Phrase("Filial", fontBold));
                tableData.AddCell(new PdfPCell(new Phrase(branchInfo, fontNormal)) { Colspan = 3, Border = Rectangle.NO_BORDER });
            } else {
                // A label cell plus a value spanning 3 columns fills the 4-column row exactly.
                // iText does not draw a row that is left incomplete.
                tableData.AddCell(new Phrase(Journey.Employer, fontBold));
                tableData.AddCell(new PdfPCell(new Phrase(employerName, fontNormal)) { Colspan = 3, Border = Rectangle.NO_BORDER });
            }

            // The document row follows the same label plus colspan-3 pattern. The address row uses
            // four single cells: address label, street, city label and city.
            tableData.AddCell(new Phrase(Journey.Document, fontBold));
            tableData.AddCell(new PdfPCell(new Phrase(employerDocument, fontNormal)) { Colspan = 3, Border = Rectangle.NO_BORDER });
            tableData.AddCell(new Phrase(Journey.Address, fontBold));
            tableData.AddCell(new Phrase(employerAddressStreet, fontNormal));
            tableData.AddCell(new Phrase(Journey.City, fontBold));
            tableData.AddCell(new Phrase(employerAddressCity, fontNormal));

            // The table is added as a block; SpacingBefore 10 and SpacingAfter 7 separate it from
            // the page top and the rule below.
            doc.Add(tableData);
            // A full-width horizontal rule divides the employer data from the driver data.
            doc.Add(new LineSeparator());

            //Informações do Motorista
            var tableDriverWidths = new float[] { 40f * 1.75f, 130f * 2f, 25f * 2f, 60f * 2f };
            // The driver block reuses the employer block's geometry of four columns totalling 500
            // points, so both blocks align on the page.
            var tableDriver = new PdfPTable(4) { TotalWidth = 500f, LockedWidth = true };
            tableDriver.SetWidths(tableDriverWidths);
            tableDriver.HorizontalAlignment = Element.ALIGN_LEFT;
            tableDriver.DefaultCell.Border = Rectangle.NO_BORDER;
            tableDriver.SpacingBefore = 5f;
            tableDriver.SpacingAfter = 5f;

            tableDriver.AddCell(new PdfPCell(new Phrase("Nome", fontBold)) { Border = Rectangle.NO_BORDER });
            tableDriver.AddCell(new PdfPCell(new Phrase(driver.Name, fontNormal)) { Border = Rectangle.NO_BORDER, Colspan = 3 });
            tableDriver.AddCell(new PdfPCell(new Phrase("Cargo", fontBold)) { Border = Rectangle.NO_BORDER });
            // Role, license document and enrolment print "----" when null or empty, so those cells
            // never render blank.
            tableDriver.AddCell(new PdfPCell(new Phrase(string.IsNullOrEmpty(driver.Role) ? "----" : driver.Role, fontNormal)) { Border = Rectangle.NO_BORDER });
            tableDriver.AddCell(new PdfPCell(new Phrase(Journey.LicenseNumber, fontBold)) { Border = Rectangle.NO_BORDER });
            tableDriver.AddCell(new PdfPCell(new Phrase(string.IsNullOrEmpty(driver.DocumentId) ? "----" : driver.DocumentId, fontNormal)) { Border = Rectangle.NO_BORDER, Colspan = 3 });
            tableDriver.AddCell(new PdfPCell(new Phrase(Journey.Enrolment, fontBold)) { Border = Rectangle.NO_BORDER });
            tableDriver.AddCell(new PdfPCell(new Phrase(string.IsNullOrEmpty(driver.Enrolment) ? "----" : driver.Enrolment, fontNormal)) { Border = Rectangle.NO_BORDER });
            tableDriver.AddCell(new PdfPCell(new Phrase(Reports.History.Period, fontBold)) { Border = Rectangle.NO_BORDER });

            // The period is one phrase: the normal-font start date, a bold localized "to" and the
            // normal-font end date, with a space on each side of the connector.
            var phrasePeriod = new Phrase(startDate + " ", fontNormal);
            phrasePeriod.Add(new Phrase(Reports.History.To, fontBold));
            phrasePeriod.Add(new Phrase(" " + endDate, fontNormal));

            // The composed period phrase spans the remaining columns of the row.
            tableDriver.AddCell(new PdfPCell(phrasePeriod) { Colspan = 3, Border = Rectangle.NO_BORDER });

            doc.Add(tableDriver);

            //Banco de Horas
            if (summary != null) {
                // The two relative widths are 120 and 380, which sum to the 500-point locked
                // width.
                var tableBankOfHoursWidths = new float[] { 60f * 2f, 190f * 2f };
                var tableBankOfHours = new PdfPTable(2) { TotalWidth = 500f, LockedWidth = true };
                tableBankOfHours.SetWidths(tableBankOfHoursWidths);
                tableBankOfHours.HorizontalAlignment = Element.ALIGN_LEFT;
                tableBankOfHours.DefaultCell.Border = Rectangle.NO_BORDER;
                tableBankOfHours.SpacingBefore = 5f;
                tableBankOfHours.SpacingAfter = 5f;

                tableBankOfHours.AddCell(new PdfPCell(new Phrase("Banco Anterior", fontBold)) { Border = Rectangle.NO_BORDER });
                // The previous bank shows "----" unless TotalBankOfHours is strictly positive, so
                // zero and negative balances both print as "----".
                tableBankOfHours.AddCell(new PdfPCell(new Phrase(summary.TotalBankOfHours > 0 ? summary.TotalBankOfHoursFormatted : "----", fontNormal)) { Border = Rectangle.NO_BORDER, Colspan = 3 });
                tableBankOfHours.AddCell(new PdfPCell(new Phrase("Banco do Mês", fontBold)) { Border = Rectangle.NO_BORDER });
                // The month bank and the compensated hours come from total, not summary. They
                // compare TimeSpan.TotalMinutes against 0, so a negative or zero span prints
                // "----".
                tableBankOfHours.AddCell(new PdfPCell(new Phrase(total.BankOfHours.TotalMinutes > 0 ? total.BankOfHoursFormatted : "----", fontNormal)) { Border = Rectangle.NO_BORDER});
                tableBankOfHours.AddCell(new PdfPCell(new Phrase("Horas Compensadas", fontBold)) { Border = Rectangle.NO_BORDER });
                tableBankOfHours.AddCell(new PdfPCell(new Phrase(total.CompensationHours.TotalMinutes > 0 ? total.CompensationHoursFormatted : "----", fontNormal)) { Border = Rectangle.NO_BORDER});
                tableBankOfHours.AddCell(new PdfPCell(new Phrase("Saldo", fontBold)) { Border = Rectangle.NO_BORDER });
                // The balance follows the same positive-only rule. A summary whose
                // BalanceBankOfHours is -30, for example, shows "----" rather than the negative
                // figure.
                tableBankOfHours.AddCell(new PdfPCell(new Phrase(summary.BalanceBankOfHours > 0 ? summary.BalanceBankOfHoursFormatted : "----", fontNormal)) { Border = Rectangle.NO_BORDER});

                // The hours-bank table is added only when summary is non-null. Without it, the
                // journey header follows the driver block directly.
                doc.Add(tableBankOfHours);
            }

            //Informações da Jornada
            var headJourney = new PdfPTable(18) { TotalWidth = (145f * 5f) + 35f, LockedWidth = true };
            // There are 18 relative widths: date 35, weekday 35, journey detail 160, missing hours
            // 38 and fourteen columns of 35. They sum to 758 and are scaled to the 760-point total
            // (145 × 5 + 35).
            var widthsHeadJourney = new[] { 35f, 35f, 160f, 38f, 35f, 35f, 35f, 35f, 35f, 35f, 35f, 35f, 35f, 35f, 35f, 35f, 35f, 35f };

            // The header and body tables both take this same widths array and total width. Keeping
            // them identical is what lines the separately added header up over the body columns.
            headJourney.SetWidths(widthsHeadJourney);
            headJourney.HorizontalAlignment = Element.ALIGN_LEFT;
            headJourney.SpacingBefore = 5f;
            headJourney.DefaultCell.PaddingBottom = 5f;

            // Each header cell clears its left and top borders, leaving only the right and bottom
            // lines. That gives vertical column dividers and an underline below the titles.
            headJourney.AddCell(new PdfPCell(new Phrase(Journey.Date, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("Dia Sem.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("Jornada", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("H. Dispensa", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("H.E 50%", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("H.E 50% Not.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("H.E 50% Total", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("H.E 100%", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("H.E 100% Not.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("H.E 100% Total", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("Espera 30%", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("Ad. Noturno", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("Refeição", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("Descanso Tempo de Direção", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("Interj.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("Interj. Comp.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            headJourney.AddCell(new PdfPCell(new Phrase("Banco Horas", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            // The last header cell also drops its right border, so no line closes the table's
            // right edge.
            headJourney.AddCell(new PdfPCell(new Phrase("Direção", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, BorderWidthRight = 0, HorizontalAlignment = Element.ALIGN_CENTER });

            // The header is its own table, added once, and the body table sets no header rows. A
            // day table that runs onto later pages therefore continues without repeated column
            // titles.
            doc.Add(headJourney);

            // The body table gets one row per journey item, followed by three totals rows. Every
            // row must supply exactly 18 cells in header order.
            var tableJourney = new PdfPTable(18) { TotalWidth = (145f * 5f) + 35f, LockedWidth = true };
            tableJourney.SetWidths(widthsHeadJourney);
            tableJourney.HorizontalAlignment = Element.ALIGN_LEFT;
            tableJourney.SpacingAfter = 5f;
            tableJourney.DefaultCell.PaddingTop = 3f;

            // Each item yields a nested table for the journey column plus 18 outer cells, which
            // makes exactly one body row. An empty journey list leaves only the totals rows.
            foreach (var item in journey) {
                PdfPTable tableJ;

                // A fault day replaces the whole journey breakdown with its fault message. A
                // normal day gets a 5-column breakdown.
                if (!item.IsFault) {
                    // The five widths sum to 30 + 25 + 30 + 39 + 30 = 154 points. That fits inside
                    // the 160-point journey column after the outer cell's 7-point right padding
                    // plus its default left padding.
                    tableJ = new PdfPTable(5) { TotalWidth = 154f, LockedWidth = true };
                    tableJ.SetWidths(new[] { 30f, 25f, 30f, 39f, 30f });
                    tableJ.HorizontalAlignment = Element.ALIGN_RIGHT;

                    // The time breakdown is printed only when at least one of the normal, 50%,
                    // 100% or 30% spans has positive minutes. Otherwise the nested table gets no
                    // time cells.
                    if ((item.NormalHour.TotalMinutes > 0) || (item.ExtraHourFifty.TotalMinutes > 0) || (item.ExtraHourHundred.TotalMinutes > 0) || (item.ExtraHourThirty.TotalMinutes > 0)) {
                        // JourneyFormatted must contain at least four '#'-separated parts, or
                        // indexing [3] throws. For "A#B#C#D" the first cell receives A and the
                        // fourth cell receives D.
                        var journeyTime = item.JourneyFormatted.Split('#');

                        // The second and third cells come from the meal intervals; the fourth is
                        // journeyTime[3]; the fifth is the normal-hours result.
                        tableJ.AddCell(new PdfPCell(new Phrase(journeyTime[0], fontNormal)) { Border = Rectangle.NO_BORDER });

                        var listMI = new List<string>();
                        var listMO = new List<string>();

                        // Each meal interval adds its start to one list and its end to the other
                        // in HH:mm form. The joined newline strings stack several intervals inside
                        // a single cell each.
                        if (item.MealIntervals != null && item.MealIntervals.Count > 0) {
                            foreach (var m in item.MealIntervals) {
                                listMI.Add(m.Start.ToString("HH:mm"));
                                listMO.Add(m.End.ToString("HH:mm"));
                            }

                            // Two intervals of 12:00–13:00 and 15:00–15:15 give a start cell
                            // "12:00\n15:00" and an end cell "13:00\n15:15".
                            tableJ.AddCell(new PdfPCell(new Phrase(string.Join("\n", listMI), fontNormal)) { Border = Rectangle.NO_BORDER });
                            tableJ.AddCell(new PdfPCell(new Phrase(string.Join("\n", listMO), fontNormal)) { Border = Rectangle.NO_BORDER });
                        } else {
                            // The placeholders keep the 5-cell row complete when the day has no
                            // meal intervals, or when MealIntervals is null.
                            tableJ.AddCell(new PdfPCell(new Phrase("--:--", fontNormal)) { Border = Rectangle.NO_BORDER });
                            tableJ.AddCell(new PdfPCell(new Phrase("--:--", fontNormal)) { Border = Rectangle.NO_BORDER });
                        }

                        tableJ.AddCell(new PdfPCell(new Phrase(journeyTime[3], fontNormal)) { Border = Rectangle.NO_BORDER });
                        // The last cell shows "= " followed by the formatted normal hours, or "=
                        // 00:00" when NormalHour is not positive. It is right-aligned against the
                        // table edge.
                        tableJ.AddCell(new PdfPCell(new Phrase("= " + (item.NormalHour.TotalMinutes > 0 ? item.NormalHourFormatted : "00:00"), fontNormal)) { Border = Rectangle.NO_BORDER, HorizontalAlignment = Element.ALIGN_RIGHT });
                    }

                    //compensação
                    if (item.IsCompensation) {
                        // A compensation day adds a full-width line of 5 columns with the
                        // compensated hours. This can follow the time row or stand alone when no
                        // time spans were positive.
                        tableJ.AddCell(new PdfPCell(new Phrase("Compensação (" + item.CompensationHoursFormatted + " horas)", fontNormal)) { Border = Rectangle.NO_BORDER, Colspan = 5 });
                    }
                } else {
                    // The fault layout is a single 144-point column holding FaultMessage,
                    // left-aligned in contrast to the right-aligned breakdown.
                    tableJ = new PdfPTable(1) { TotalWidth = 144f, LockedWidth = true };
                    tableJ.SetWidths(new[] { 144f });
                    tableJ.HorizontalAlignment = Element.ALIGN_LEFT;
                    tableJ.AddCell(new PdfPCell(new Phrase(item.FaultMessage, fontNormal)) { Border = Rectangle.NO_BORDER });
                }

                // An asterisk before the dd/MM/yyyy date marks an item with HumanChanged set. The
                // date format is fixed here and does not depend on culture.
                tableJourney.AddCell(new PdfPCell(new Phrase((item.HumanChanged ? "*" : string.Empty) + item.Date.ToString("dd/MM/yyyy"), fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER });
                // Body cells clear their left, top and bottom borders, leaving only vertical
                // dividers. Consecutive days are not separated by horizontal lines.
                tableJourney.AddCell(new PdfPCell(new Phrase(item.DayName, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                // The nested table from above becomes the content of the journey column. This
                // column is where the 160-point width matters.
                tableJourney.AddCell(new PdfPCell(tableJ) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                // From here the cells follow the header order: missing hours, the 50% group, the
                // 100% group, the 30% wait, night, meal, rest, interjourney, complementary break,
                // bank of hours and driving. Each is printed as its preformatted string.
                tableJourney.AddCell(new PdfPCell(new Phrase(item.MissingHoursFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.ExtraHourFiftyFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.ExtraHourFiftyNocturneFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.ExtraHourFiftyTotalFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.ExtraHourHundredFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.ExtraHourHundredNocturneFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.ExtraHourHundredTotalFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.ExtraHourThirtyFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.NightTripFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.MealHourFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.RestHourFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                // The interjourney value is blank when FaultMessage is non-null or the day is a
                // compensation. The test is on FaultMessage, not IsFault, so the two flags must
                // stay consistent for this column to behave.
                tableJourney.AddCell(new PdfPCell(new Phrase((item.FaultMessage == null && !item.IsCompensation ? item.OvernightFormatted : ""), fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.ComplementaryBreakFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableJourney.AddCell(new PdfPCell(new Phrase(item.BankOfHoursFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
                // As in the header, the last column has no right border, keeping the table's right
                // edge open.
                tableJourney.AddCell(new PdfPCell(new Phrase(item.DirectionHourFormatted, fontNormal)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, BorderWidthRight = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_RIGHT });
            }

            // The first totals row repeats column titles in bold inside the body table, so they
            // sit directly under the day rows. It is followed by a row of formatted totals and a
            // row of decimal totals.
            tableJourney.AddCell(new PdfPCell(new Phrase("Compensação", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            // The weekday column stays empty in all three totals rows. In the labels row, the
            // first column reads "Compensação" and the journey column reads "Normal".
            tableJourney.AddCell(new PdfPCell(new Phrase("", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("Normal", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("H. Dispensa", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("H.E 50%", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("H.E 50% Not.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("H.E 50% Total", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("H.E 100%", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("H.E 100% Not.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("H.E 100% Total", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("Espera 30%", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("Ad. Noturno", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("Refeição", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("Descanso Tempo de Direção", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            // Unlike the header, this column is titled as an alert count. The next row prints
            // total.OvernightAlerts there instead of a duration.
            tableJourney.AddCell(new PdfPCell(new Phrase("Alerta Inter.J.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("Interj. Comp.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("Banco Horas", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("Direção", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, BorderWidthRight = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });

            // The formatted-totals row prints each total's formatted string and falls back to "0"
            // when the tested string is exactly "". Null strings do not match "" and pass through
            // unchanged.
            tableJourney.AddCell(new PdfPCell(new Phrase(total.CompensationHoursFormatted == "" ? "0" : total.CompensationHoursFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            // Several conditions in this row test the Decimal property while printing the
            // Formatted one, so the "0" fallback follows the decimal value's emptiness. Changing
            // either property affects that cell.
            tableJourney.AddCell(new PdfPCell(new Phrase(total.NormalHourDecimal == "" ? "0" : total.NormalHourFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.MissingHoursFormatted == "" ? "0" : total.MissingHoursFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourFiftyDecimal == "" ? "0" : total.ExtraHourFiftyFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourFiftyNocturneDecimal == "" ? "0" : total.ExtraHourFiftyNocturneFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourFiftyTotalFormatted == "" ? "0" : total.ExtraHourFiftyTotalFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourHundredDecimal == "" ? "0" : total.ExtraHourHundredFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourHundredNocturneDecimal == "" ? "0" : total.ExtraHourHundredNocturneFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourHundredTotalFormatted == "" ? "0" : total.ExtraHourHundredTotalFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourThirtyDecimal == "" ? "0" : total.ExtraHourThirtyFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.NightTripDecimal == "" ? "0" : total.NightTripFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.MealHourDecimal == "" ? "0" : total.MealHourFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.RestHourDecimal == "" ? "0" : total.RestHourFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            // Here the interjourney column holds the integer count of overnight alerts, converted
            // with ToString, with no fallback.
            tableJourney.AddCell(new PdfPCell(new Phrase(total.OvernightAlerts.ToString(), fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ComplementaryBreakDecimal == "" ? "0" : total.ComplementaryBreakFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.BankOfHoursDecimal == "" ? "0" : total.BankOfHoursFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.DirectionHourDecimal == "" ? "0" : total.DirectionHourFormatted, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, BorderWidthRight = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });

            // The decimal-totals row uses "0.00" as the fallback. It prints the Decimal form of
            // each total under the same columns as the row above.
            tableJourney.AddCell(new PdfPCell(new Phrase(total.CompensationHoursDecimal == "" ? "0.00" : total.CompensationHoursDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase("", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.NormalHourDecimal == "" ? "0.00" : total.NormalHourDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            // This cell tests MissingHoursFormatted for emptiness but prints MissingHoursDecimal.
            tableJourney.AddCell(new PdfPCell(new Phrase(total.MissingHoursFormatted == "" ? "0.00" : total.MissingHoursDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourFiftyDecimal == "" ? "0.00" : total.ExtraHourFiftyDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourFiftyNocturneDecimal == "" ? "0.00" : total.ExtraHourFiftyNocturneDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            // The 50% total column prints ExtraHourFiftyNormalAndNocturneDecimal, guarded by the
            // emptiness of ExtraHourFiftyTotalFormatted. The 100% total cell below follows the
            // same pattern.
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourFiftyTotalFormatted == "" ? "0.00" : total.ExtraHourFiftyNormalAndNocturneDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourHundredDecimal == "" ? "0.00" : total.ExtraHourHundredDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourHundredNocturneDecimal == "" ? "0.00" : total.ExtraHourHundredNocturneDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourHundredTotalFormatted == "" ? "0.00" : total.ExtraHourHundredNormalAndNocturneDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ExtraHourThirtyDecimal == "" ? "0.00" : total.ExtraHourThirtyDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.NightTripDecimal == "" ? "0.00" : total.NightTripDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.MealHourDecimal == "" ? "0.00" : total.MealHourDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.RestHourDecimal == "" ? "0.00" : total.RestHourDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            // The interjourney column has no decimal total, so an empty cell keeps the row at 18
            // cells.
            tableJourney.AddCell(new PdfPCell(new Phrase("", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.ComplementaryBreakDecimal == "" ? "0.00" : total.ComplementaryBreakDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.BankOfHoursDecimal == "" ? "0.00" : total.BankOfHoursDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableJourney.AddCell(new PdfPCell(new Phrase(total.DirectionHourDecimal == "" ? "0.00" : total.DirectionHourDecimal, fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, BorderWidthRight = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });

            // The body table, with all day rows and the three totals rows, is added in one call.
            // iText splits it across pages as needed.
            doc.Add(tableJourney);

            // The employer's footer text is centered 50 points below the table.
            doc.Add(new Paragraph(employer.FooterTextJourneyPdf, fontBold) { SpacingBefore = 50f, Alignment = Element.ALIGN_CENTER });

            // The fixed declaration is centered in bold another 50 points down, above the
            // signature area.
            doc.Add(new Paragraph("*DECLARO SOB AS PENAS DA LEI QUE AS ANOTAÇÕES DE HORÁRIOS ACIMA TRADUZEM NA INTEGRA A JORNADA POR MIM REALIZADA PARA ESTA EMPRESA*", fontBold) { SpacingBefore = 50f, Alignment = Element.ALIGN_CENTER });
            // Underscores form the signature line, 80 points below the declaration, with the
            // driver's name centered beneath it.
            doc.Add(new Paragraph("______________________________", fontNormal) { SpacingBefore = 80f, Alignment = Element.ALIGN_CENTER });
            doc.Add(new Paragraph(driver.Name, fontBold) { Alignment = Element.ALIGN_CENTER });

            // Setting CloseStream to false before closing keeps ms open. Without it, closing would
            // close the stream and the returned object could not be read.
            pdfWriter.CloseStream = false;
            // Closing the document finishes the PDF structure in ms; content added after this
            // point would not be written.
            doc.Close();
            pdfWriter.Close();

            // The writer leaves the position at the end of the data, so rewinding lets the caller
            // read the PDF from byte zero.
            ms.Position = 0;

            // The caller receives the complete PDF and is responsible for disposing the stream.
            return ms;
        }
    }
}
