/*
 * Builds a landscape A4 PDF journey report for one driver over a period and returns it in a
 * MemoryStream rewound to the start. The page fills from top to bottom. It starts with an employer
 * block, which branch data replaces when the branch has a formatted name, then a driver block with
 * the period and an optional bank-of-hours block when summary is given. Next comes an
 * eleven-column day table: a separate heading table, then one row per entry in journey, then three
 * total rows built from total. A signature footer ends the page. All tables share the Helvetica
 * 7-point fonts, and the heading and body tables share one width array so their columns line up.
 * The writer is told not to close the stream, so the document can be closed and the still-open
 * stream handed back to the caller.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Data.Device;
using System;
using System.Collections.Generic;

using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.draw;
using System.IO;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Returns a new MemoryStream that holds the finished PDF, positioned at 0. employer,
        /// employerAddress, driver and total are dereferenced without checks, so they must be
        /// non-null. journey must be non-null but may be empty, which leaves only the heading and
        /// total rows. summary and branch may be null. startDate and endDate are printed exactly as
        /// given, so the caller chooses their format.
        /// </summary>
        public static MemoryStream JourneyAnalyticNocturne(Company company, string title, string startDate, string endDate, Domain.Driver driver, User employer, UserAddress employerAddress,  List<DriverJourneyDataNew> journey, DriverJourneySummaryData summary, DriverJourneyDataNew total, Branch? branch)
        {
            // The PDF is written into this in-memory buffer, and it is returned still open, so
            // disposing it falls to the caller.
            MemoryStream ms = new MemoryStream();

            // Rotating A4 gives a landscape page of about 842 by 595 points. With 30-point left
            // and right margins about 782 points remain, which leaves room for the 760-point day
            // table. The bottom margin is 0, so content can run to the lower edge of the page.
            Document document = new Document(PageSize.A4.Rotate(), 30, 30, 30, 0);

            // GetInstance ties the writer to both the document and the stream; everything added to
            // document from here on is rendered into ms.
            PdfWriter writer = PdfWriter.GetInstance(document, ms);
            // The page event handler is attached before document.Open so that iTextSharp also
            // calls it for the first page. It receives the company and title, and its third
            // argument is passed as null.
            writer.PageEvent = new Events(company, title, null);

            // fontB is for labels and fontN for values. fontBW is created with the same face, size
            // and style as fontB and is used for the day-table headings and total rows.
            Font fontB = FontFactory.GetFont("HELVETICA", 7, Font.BOLD);
            Font fontBW = FontFactory.GetFont("HELVETICA", 7, Font.BOLD);
            Font fontN = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);

            // Open must come before any Add, because iTextSharp does not accept content for a
            // document that has not been opened.
            document.Open();

            // These are relative column widths. They sum to 500, the same as TotalWidth, so with
            // LockedWidth each column gets exactly its listed points (70, 260, 50, 120). The
            // driver table reuses the same array.
            float[] widthsEmployer = new float[] { 70f, 260f, 50f, 120f };

            PdfPTable tableEmployer = new PdfPTable(4);

            tableEmployer.TotalWidth = 500;
            // LockedWidth makes TotalWidth an absolute width in points rather than a percentage of
            // the page, so the block stays 500 points wide on the landscape page.
            // HorizontalAlignment 0 keeps it at the left margin.
            tableEmployer.LockedWidth = true;
            tableEmployer.SetWidths(widthsEmployer);
            tableEmployer.HorizontalAlignment = 0;
            // DefaultCell settings apply only to cells added as a bare Phrase. Cells built as
            // PdfPCell objects carry their own settings, which is why those below repeat
            // NO_BORDER.
            tableEmployer.DefaultCell.Border = Rectangle.NO_BORDER;
            tableEmployer.SpacingBefore = 4f;
            tableEmployer.SpacingAfter = 4f;

            // Defaults come from the employer and its address. Both objects are read here, before
            // the branch check, so they must be non-null even when a branch later replaces all
            // four values.
            string employerName = employer.Name;
            string employerDocument = employer.Document;
            string employerStreet = employerAddress.Street;
            string employerCity = employerAddress.City;

            // The branch takes over only when its NameFormatted is non-empty; a null branch or an
            // empty NameFormatted keeps the employer values. When the branch does take over, all
            // four fields come from it, and none are mixed with employer data.
            if (!string.IsNullOrEmpty(branch?.NameFormatted))
            {
                employerName = branch.Name;
                employerDocument = branch.Document;
                employerStreet = branch.Street;
                employerCity = branch.City;
            }

            // Each row pairs a bold resource label with a value. The name and document values span
            // the remaining three columns, while address and city share one row of four cells.
            tableEmployer.AddCell(new Phrase(Resources.Tracking.Reports.Journey.Employer, fontB));
            tableEmployer.AddCell(new PdfPCell(new Phrase(employerName, fontN)) { Border = Rectangle.NO_BORDER, Colspan = 3 });

            tableEmployer.AddCell(new Phrase(Resources.Tracking.Reports.Journey.Document, fontB));
            tableEmployer.AddCell(new PdfPCell(new Phrase(employerDocument, fontN)) { Border = Rectangle.NO_BORDER, Colspan = 3 });

            tableEmployer.AddCell(new Phrase(Resources.Tracking.Reports.Journey.Address, fontB));
            tableEmployer.AddCell(new Phrase(employerStreet, fontN));
            tableEmployer.AddCell(new Phrase(Resources.Tracking.Reports.Journey.City, fontB));
            tableEmployer.AddCell(new Phrase(employerCity, fontN));

            document.Add(tableEmployer);

            // A horizontal rule separates the employer block from the driver block below it.
            document.Add(new LineSeparator());

            PdfPTable tableDriver = new PdfPTable(4);

            tableDriver.TotalWidth = 500;
            tableDriver.LockedWidth = true;
            tableDriver.SetWidths(widthsEmployer);
            tableDriver.HorizontalAlignment = 0;
            tableDriver.DefaultCell.Border = Rectangle.NO_BORDER;
            tableDriver.SpacingBefore = 5f;
            tableDriver.SpacingAfter = 5f;

            // Labels here mix fixed Portuguese strings with resource lookups, and the fixed
            // strings stay the same whatever culture the resources resolve to.
            tableDriver.AddCell(new PdfPCell(new Phrase("Nome", fontB)) { Border = Rectangle.NO_BORDER });
            tableDriver.AddCell(new PdfPCell(new Phrase(driver.Name, fontN)) { Colspan = 3, Border = Rectangle.NO_BORDER });

            tableDriver.AddCell(new PdfPCell(new Phrase("Cargo", fontB)) { Border = Rectangle.NO_BORDER });
            // A null or empty Role prints as ---- so the cell never appears blank. DocumentId and
            // Enrolment follow the same rule.
            tableDriver.AddCell(new PdfPCell(new Phrase((!string.IsNullOrEmpty(driver.Role)) ? driver.Role : "----", fontN)) { Border = Rectangle.NO_BORDER });

            tableDriver.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.LicenseNumber, fontB)) { Border = Rectangle.NO_BORDER });
            tableDriver.AddCell(new PdfPCell(new Phrase((!string.IsNullOrEmpty(driver.DocumentId)) ? driver.DocumentId : "----", fontN)) { Colspan = 3, Border = Rectangle.NO_BORDER });

            tableDriver.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.Enrolment, fontB)) { Border = Rectangle.NO_BORDER });
            tableDriver.AddCell(new PdfPCell(new Phrase((!string.IsNullOrEmpty(driver.Enrolment)) ? driver.Enrolment : "----", fontN)) { Border = Rectangle.NO_BORDER });

            tableDriver.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.History.Period, fontB)) { Border = Rectangle.NO_BORDER });
            // The period is one phrase built from three pieces, so the connecting resource word is
            // bold while both dates stay normal. With '01/03' and '31/03' passed in, it reads
            // '01/03 ' + bold To + ' 31/03'.
            Phrase period = new Phrase(startDate + " ", fontN);
            period.Add(new Phrase(Resources.Tracking.Reports.History.To, fontB));
            period.Add(new Phrase(" " + endDate, fontN));
            tableDriver.AddCell(new PdfPCell(period) { Colspan = 3, Border = Rectangle.NO_BORDER });

            document.Add(tableDriver);

            // The bank-of-hours block is drawn only when summary is given. Inside it, total is
            // also read, for the month's bank and the compensated hours.
            if (summary != null)
            {
                // BANK OF HOURS
                PdfPTable tableBankHours = new PdfPTable(2);

                tableBankHours.TotalWidth = 500;
                tableBankHours.LockedWidth = true;
                // widthsEmployer is reassigned to a two-column split of 120 and 380, which again
                // sums to the 500-point TotalWidth.
                widthsEmployer = new float[] { 120f, 380f };
                tableBankHours.SetWidths(widthsEmployer);
                tableBankHours.HorizontalAlignment = 0;
                tableBankHours.DefaultCell.Border = Rectangle.NO_BORDER;
                tableBankHours.SpacingBefore = 10f;
                tableBankHours.SpacingAfter = 10f;

                tableBankHours.AddCell(new PdfPCell(new Phrase("Banco Anterior", fontB)) { Border = Rectangle.NO_BORDER });
                // Each value prints only when its amount is above zero, so zero and negative
                // amounts both show ----. The previous bank comes from summary, while the month's
                // bank and the compensated hours come from total.
                tableBankHours.AddCell(new PdfPCell(new Phrase((summary.TotalBankOfHours > 0) ? summary.TotalBankOfHoursFormatted : "----", fontN)) { Colspan = 3, Border = Rectangle.NO_BORDER });

                tableBankHours.AddCell(new PdfPCell(new Phrase("Banco do Mês", fontB)) { Border = Rectangle.NO_BORDER });
                tableBankHours.AddCell(new PdfPCell(new Phrase((total.BankOfHours.TotalMinutes > 0) ? total.BankOfHoursFormatted : "----", fontN)) { Border = Rectangle.NO_BORDER });

                tableBankHours.AddCell(new PdfPCell(new Phrase("Horas Compensadas", fontB)) { Border = Rectangle.NO_BORDER });
                tableBankHours.AddCell(new PdfPCell(new Phrase((total.CompensationHours.TotalMinutes > 0) ? total.CompensationHoursFormatted : "----", fontN)) { Border = Rectangle.NO_BORDER });

                tableBankHours.AddCell(new PdfPCell(new Phrase("Saldo", fontB)) { Border = Rectangle.NO_BORDER });
                // The balance uses the same test, so a balance of 0 and a negative balance print
                // alike as ----.
                tableBankHours.AddCell(new PdfPCell(new Phrase((summary.BalanceBankOfHours > 0) ? summary.BalanceBankOfHoursFormatted : "----", fontN)) { Border = Rectangle.NO_BORDER });

                document.Add(tableBankHours);
            }

            //JOURNEY
            PdfPTable tableHeader = new PdfPTable(11)
            {
                TotalWidth = 760,
                LockedWidth = true
            };

            // These eleven relative widths sum to 780 and are scaled to the 760-point TotalWidth,
            // so each column gets 760/780 of its value. The second column, for example, becomes
            // about 214 points, enough for the 203-point nested day table plus its 5-point right
            // padding. The body table reuses this array so both tables line up.
            widthsEmployer = new float[] { 60f, 220f, 55f, 55f, 60f, 60f, 65f, 55f, 50f, 50f, 50f };

            tableHeader.SetWidths(widthsEmployer);
            tableHeader.HorizontalAlignment = 0;
            tableHeader.SpacingBefore = 5;
            // This padding reaches only bare-phrase cells; every heading below is a PdfPCell and
            // sets its own PaddingBottom and PaddingLeft.
            tableHeader.DefaultCell.PaddingBottom = 5f;

            // Headings drop their left and top borders but keep right and bottom. Adjacent cells
            // therefore draw a single vertical divider between columns, and a line runs under the
            // whole heading row.
            tableHeader.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.Date, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            tableHeader.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.NormalHour, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            // Some headings are fixed short strings and others come from resources. Their order
            // decides which value each body column shows, so any change must be mirrored in the
            // body row and in all three total rows.
            tableHeader.AddCell(new PdfPCell(new Phrase("H. Disp.", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            tableHeader.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.ExtraHourFifty, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            tableHeader.AddCell(new PdfPCell(new Phrase("H.E 50% N.", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            tableHeader.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.ExtraHourHundred, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            tableHeader.AddCell(new PdfPCell(new Phrase("H.E 100% N.", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            tableHeader.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.ExtraHourThirty, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            tableHeader.AddCell(new PdfPCell(new Phrase("Ad. Not.", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            tableHeader.AddCell(new PdfPCell(new Phrase("Interj.", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            // The last heading also drops its right border, so no divider is drawn on the table's
            // right edge.
            tableHeader.AddCell(new PdfPCell(new Phrase("Interj. C.", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                PaddingBottom = 5, 
                PaddingLeft = 5,
                BorderWidthRight = 0f,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            // The heading is a table of its own and is added only once, so it is not repeated when
            // the body table breaks onto later pages.
            document.Add(tableHeader);

            // The body table has the same eleven columns and width as the heading. Each row added
            // to it must supply exactly eleven cells, because iTextSharp does not render a
            // trailing incomplete row.
            PdfPTable table = new PdfPTable(11)
            {
                TotalWidth = 760,
                LockedWidth = true
            };

            table.SetWidths(widthsEmployer);
            table.HorizontalAlignment = 0;
            // SpacingAfter keeps a gap before the footer. DefaultCell.PaddingTop does not reach
            // the cells below, since they are added as PdfPCell objects.
            table.SpacingAfter = 5f;
            table.DefaultCell.PaddingTop = 3;
            // Each entry in journey becomes one eleven-cell row: its date, a nested table for the
            // day's times or fault message, then nine formatted amounts. Entries print in list
            // order, with no sorting or grouping here.
            foreach (var journeyData in journey)
            {
                PdfPTable tableJourney;
                // A non-fault day gets a five-column nested table of times. A fault day gets a
                // single-cell table that holds only its FaultMessage.
                if (!journeyData.IsFault)
                {
                    // At 203 points, the nested table fits inside the second body column of about
                    // 214 points after that column's 5-point right padding.
                    tableJourney = new PdfPTable(5)
                    {
                        TotalWidth = 203,
                        LockedWidth = true
                    };

                    // These relative widths sum to 198 and are scaled to 203. HorizontalAlignment
                    // 2 right-aligns the table within its cell.
                    tableJourney.SetWidths(new float[] { 30f, 30f, 40f, 60f, 38f });
                    tableJourney.HorizontalAlignment = 2;

                    // The time row is added only when at least one of the normal, fifty, hundred
                    // or thirty amounts is positive. A day with none of these gets no time row,
                    // and if it has no compensation either, its nested table stays empty.
                    if (journeyData.NormalHour.TotalMinutes > 0 ||
                        journeyData.ExtraHourFifty.TotalMinutes > 0 ||
                        journeyData.ExtraHourHundred.TotalMinutes > 0 ||
                        journeyData.ExtraHourThirty.TotalMinutes > 0)
                    {
                        // JourneyFormatted is split on '#', and only parts 0 and 3 are printed.
                        // The string must therefore contain at least three '#' separators, or the
                        // index-3 access throws. For '07:00#a#b#17:00', the row starts with 07:00
                        // and shows 17:00 in its fourth cell.
                        var journeyFormatted = journeyData.JourneyFormatted.Split('#');
                        tableJourney.AddCell(new PdfPCell(new Phrase(journeyFormatted[0], fontN)) { Border = Rectangle.NO_BORDER });

                        List<string> mealStart = new List<string>();
                        List<string> mealEnd = new List<string>();
                        // Meal intervals are stacked. Each start goes into one list and its end
                        // into the other at the same index, and both lists are joined with
                        // newlines, so starts and ends line up line by line. With 12:00-13:00 and
                        // 18:00-18:30, the cells read '12:00\n18:00' and '13:00\n18:30'.
                        if (journeyData.MealIntervals != null && journeyData.MealIntervals.Count > 0)
                        {
                            foreach (var item in journeyData.MealIntervals)
                            {
                                // HH:mm gives 24-hour times, so an interval at 6 pm prints as
                                // 18:00.
                                mealStart.Add(item.Start.ToString("HH:mm"));
                                mealEnd.Add(item.End.ToString("HH:mm"));
                            }

                            tableJourney.AddCell(new PdfPCell(new Phrase(string.Join("\n", mealStart), fontN)) { Border = Rectangle.NO_BORDER });
                            tableJourney.AddCell(new PdfPCell(new Phrase(string.Join("\n", mealEnd), fontN)) { Border = Rectangle.NO_BORDER });
                        }
                        else
                        {
                            // A null or empty MealIntervals still fills both meal cells with
                            // --:--, so the row keeps all five cells.
                            tableJourney.AddCell(new PdfPCell(new Phrase("--:--", fontN)) { Border = Rectangle.NO_BORDER });
                            tableJourney.AddCell(new PdfPCell(new Phrase("--:--", fontN)) { Border = Rectangle.NO_BORDER });
                        }

                        tableJourney.AddCell(new PdfPCell(new Phrase(journeyFormatted[3], fontN)) { Border = Rectangle.NO_BORDER });
                        // The fifth cell holds the day's normal hours prefixed with '= ', or '=
                        // 00:00' when they are not positive, right aligned.
                        tableJourney.AddCell(new PdfPCell(new Phrase("= " + ((journeyData.NormalHour.TotalMinutes > 0) ? journeyData.NormalHourFormatted : "00:00"), fontN)) { Border = Rectangle.NO_BORDER, HorizontalAlignment = 2 });
                    }

                    // The compensation line spans all five columns, so it always sits on its own
                    // row. That row falls below the time row, or stands alone when no time row was
                    // added.
                    if (journeyData.IsCompensation)
                    {
                        tableJourney.AddCell(new PdfPCell(new Phrase("Compensação (" + journeyData.CompensationHoursFormatted + " horas)", fontN)) { Border = Rectangle.NO_BORDER, Colspan = 5 });
                    }
                }
                else
                {
                    // Fault days use a single 183-point column. It is left aligned (0), unlike the
                    // right-aligned normal-day table, so the message starts at the cell's left
                    // edge.
                    tableJourney = new PdfPTable(1)
                    {
                        TotalWidth = 183,
                        LockedWidth = true
                    };

                    tableJourney.SetWidths(new float[] { 183 });
                    tableJourney.HorizontalAlignment = 0;
                    tableJourney.AddCell(new PdfPCell(new Phrase(journeyData.FaultMessage, fontN)) { Border = Rectangle.NO_BORDER });
                }

                // Body cells drop their left, top and bottom borders, so only each cell's right
                // border draws. This gives continuous vertical dividers with no lines between
                // days. The '/' in the format is replaced by the current culture's date separator.
                table.AddCell(new PdfPCell(new Phrase(journeyData.Date.ToString("dd/MM/yyyy"), fontN))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    HorizontalAlignment = Element.ALIGN_CENTER
                });
                // The nested table is wrapped in a cell, and its own width and alignment decide
                // where it sits inside the column.
                table.AddCell(new PdfPCell(tableJourney)
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 5f,
                    HorizontalAlignment = 2
                });
                // The third column shows MissingHoursFormatted under the 'H. Disp.' heading. The
                // following columns keep the heading order: fifty, fifty nocturne, hundred,
                // hundred nocturne and thirty.
                table.AddCell(new PdfPCell(new Phrase(journeyData.MissingHoursFormatted, fontN))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 7f,
                    HorizontalAlignment = 2
                });
                table.AddCell(new PdfPCell(new Phrase(journeyData.ExtraHourFiftyFormatted, fontN))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 7f,
                    HorizontalAlignment = 2
                });
                table.AddCell(new PdfPCell(new Phrase(journeyData.ExtraHourFiftyNocturneFormatted, fontN))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 7f,
                    HorizontalAlignment = 2
                });
                table.AddCell(new PdfPCell(new Phrase(journeyData.ExtraHourHundredFormatted, fontN))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 7f,
                    HorizontalAlignment = 2
                });
                table.AddCell(new PdfPCell(new Phrase(journeyData.ExtraHourHundredNocturneFormatted, fontN))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 7f,
                    HorizontalAlignment = 2
                });
                table.AddCell(new PdfPCell(new Phrase(journeyData.ExtraHourThirtyFormatted, fontN))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 7f,
                    HorizontalAlignment = 2,
                });
                // NightTripFormatted sits under 'Ad. Not.', and OvernightFormatted under 'Interj.'
                // in the next cell.
                table.AddCell(new PdfPCell(new Phrase(journeyData.NightTripFormatted, fontN))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 7f,
                    HorizontalAlignment = 2,
                });
                table.AddCell(new PdfPCell(new Phrase(journeyData.OvernightFormatted, fontN))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 7f,
                    HorizontalAlignment = 2,
                });
                // The last cell also drops its right border, matching the heading's open right
                // edge. Its value, ComplementaryBreakFormatted, sits under 'Interj. C.'.
                table.AddCell(new PdfPCell(new Phrase(journeyData.ComplementaryBreakFormatted, fontN))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    BorderWidthRight = 0,
                    PaddingRight = 7f,
                    HorizontalAlignment = 2,
                });
            }

            // Totals take three rows of eleven cells each: labels, formatted values and decimal
            // values. The first label reads 'Compen.' only when total compensation is positive and
            // is blank otherwise, yet the compensation value and decimal cells below print either
            // way.
            if (total.CompensationHours.TotalMinutes > 0)
            {
                table.AddCell(new PdfPCell(new Phrase("Compen.", fontBW))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 5f,
                    HorizontalAlignment = 2
                });
            }
            else
            {
                table.AddCell(new PdfPCell(new Phrase("", fontBW))
                {
                    BorderWidthLeft = 0f,
                    BorderWidthTop = 0f,
                    BorderWidthBottom = 0f,
                    PaddingRight = 5f,
                    HorizontalAlignment = 2
                });
            }

            // Total labels use their own texts rather than the headings. The eighth column, headed
            // by the thirty resource, is labelled 'Espera' here, and the last two columns get
            // blank labels.
            table.AddCell(new PdfPCell(new Phrase("Normal", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("H. Disp.", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("H.E 50%", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("H.E 50% N.", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("H.E 100%", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("H.E 100% N.", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("Espera", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            // This label has no right padding, like the NightTrip total cells beneath it in the
            // same column.
            table.AddCell(new PdfPCell(new Phrase("Ad. Not.", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                BorderWidthRight = 0,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            // The second total row holds the formatted totals in the body's column order, starting
            // with compensation and then normal and missing hours. The last two columns stay
            // blank, so no totals appear under 'Interj.' and 'Interj. C.'.
            table.AddCell(new PdfPCell(new Phrase(total.CompensationHoursFormatted, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.NormalHourFormatted, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.MissingHoursFormatted, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.ExtraHourFiftyFormatted, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.ExtraHourFiftyNocturneFormatted, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.ExtraHourHundredFormatted, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.ExtraHourHundredNocturneFormatted, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.ExtraHourThirtyFormatted, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2,

            });
            table.AddCell(new PdfPCell(new Phrase(total.NightTripFormatted, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                BorderWidthRight = 0,
                HorizontalAlignment = 2
            });
            // The third total row repeats the same totals as their Decimal strings, in the same
            // column order and with the same two blank cells at the end.
            table.AddCell(new PdfPCell(new Phrase(total.CompensationHoursDecimal, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.NormalHourDecimal, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.MissingHoursDecimal, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.ExtraHourFiftyDecimal, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.ExtraHourFiftyNocturneDecimal, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.ExtraHourHundredDecimal, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.ExtraHourHundredNocturneDecimal, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase(total.ExtraHourThirtyDecimal, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2,
            });
            table.AddCell(new PdfPCell(new Phrase(total.NightTripDecimal, fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });
            table.AddCell(new PdfPCell(new Phrase("", fontBW))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                BorderWidthRight = 0,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            });

            // The body table is added only after all rows are in place, and iTextSharp splits it
            // across pages as needed.
            document.Add(table);

            //FOOTER
            document.Add(new Paragraph(employer.FooterTextJourneyPdf, fontB) { SpacingBefore = 50, Alignment = Element.ALIGN_CENTER });
            // The footer text above always comes from employer, even when a branch replaced the
            // header data. This fixed declaration follows 50 points lower, centered.
            document.Add(new Paragraph("*DECLARO SOB AS PENAS DA LEI QUE AS ANOTAÇÕES DE HORÁRIOS ACIMA TRADUZEM NA INTEGRA A JORNADA POR MIM REALIZADA PARA ESTA EMPRESA*", fontB) { SpacingBefore = 50, Alignment = Element.ALIGN_CENTER });

            // A line of underscores 80 points further down serves as the signature line, with the
            // driver's name centered beneath it.
            document.Add(new Paragraph("______________________________", fontN) { SpacingBefore = 80, Alignment = Element.ALIGN_CENTER });
            document.Add(new Paragraph(driver.Name, fontB) { Alignment = Element.ALIGN_CENTER });

            // CloseStream must be false before the document is closed. Otherwise closing would
            // also close ms, and the returned stream could not be read.
            writer.CloseStream = false;

            // document.Close finishes the last page and writes the rest of the PDF into ms.
            // writer.Close follows and, with CloseStream false, leaves ms open.
            document.Close();
            writer.Close();

            // Writing leaves the position at the end of the data. Rewinding to 0 lets the caller
            // read or copy the PDF from its first byte without seeking.
            ms.Position = 0;

            // The caller receives the open stream and is responsible for disposing it.
            return ms;
        }
    }
}
