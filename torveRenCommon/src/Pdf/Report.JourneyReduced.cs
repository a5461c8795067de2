/*
 * Builds a landscape A4 PDF of one driver's journey report and returns it in a memory stream. The
 * report has an employer or branch block, a driver block and an optional hours-bank block. Then
 * comes a grid with one row per journey entry, followed by a label row, a totals row and a decimal
 * totals row, and last a footer with a declaration and a signature line. The grid's header and
 * body are two separate iTextSharp tables with the same column widths, so they line up on the
 * page. Several grid columns appear only when the employer's report preferences enable them, and
 * the caller's headers, total and totalDecimal lists must hold matching entry counts for every row
 * to fill exactly.
 */
#region

using System.Drawing;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using _torveRen.Resources.Tracking.Reports;
using Font = iTextSharp.text.Font;
using Image = iTextSharp.text.Image;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

#endregion

namespace _torveRen.Common.Pdf;

public partial class Report {
    /// <summary>
    /// Returns a new MemoryStream holding the finished PDF, rewound to 0; the caller owns it and
    /// disposes it. employer, employerAddress, driver, headers, journey, total and totalDecimal are
    /// dereferenced without checks, so none may be null, while branch and summary may be null.
    /// total needs at least four entries and totalDecimal at least two, since those indexes are
    /// read unconditionally.
    /// </summary>
    public static MemoryStream JourneyReduced(Company company,
        string title,
        string startDate,
        string endDate,
        Domain.Driver driver,
        User employer,
        UserAddress employerAddress,
        List<string> headers,
        List<DriverJourneyDataNew> journey,
        DriverJourneySummaryData summary,
        List<dynamic> total,
        List<dynamic> totalDecimal,
        Branch branch) {
        var memoryStream = new MemoryStream();

        //Document
        var document = new Document(PageSize.A4.Rotate(), 30, 30, 10, 0);
        // The writer must exist before Open, and the page event is attached before Open so it
        // applies from the first page onward.
        var writer = PdfWriter.GetInstance(document, memoryStream);

        //Rodapé
        writer.PageEvent = new Events(company);

        //Fontes
        var fontBold = FontFactory.GetFont("HELVETICA", 6, Font.BOLD);
        // Two sizes drive the whole layout: 6 pt bold Helvetica for labels and totals, 5 pt normal
        // for values.
        var fontNormal = FontFactory.GetFont("HELVETICA", 5, Font.NORMAL);
        // Content can only be added once the document is open, so every table below follows this
        // call.
        document.Open();

        //Header
        var widthsHeader = new float[] { 70f, 260f, 50f, 120f };
        // The relative widths 70/260/50/120 sum to 500, the locked total width, so one unit is one
        // point. Each row here is four columns: either a label plus a value spanning three
        // columns, or two label/value pairs.
        var pdfPTableHeader = new PdfPTable(4) {
            TotalWidth = 500f,
            LockedWidth = true
        };
        pdfPTableHeader.SetWidths(widthsHeader);
        pdfPTableHeader.HorizontalAlignment = Element.ALIGN_LEFT;
        // DefaultCell settings apply only to cells added from a bare Phrase; cells built as
        // PdfPCell set Border = 0 themselves.
        pdfPTableHeader.DefaultCell.Border = 0;
        pdfPTableHeader.SpacingBefore = 0f;
        pdfPTableHeader.SpacingAfter = 0f;

        // employerName's "-" is never printed: the branch path overwrites it, and the employer
        // path prints employer.Name directly. employerAddress is read here even when a branch
        // later replaces street and city, so it must be non-null regardless.
        var employerName = "-";
        var employerDocument = employer.Document;
        var employerStreet = employerAddress.Street;
        var employerCity = employerAddress.City;

        // A branch with a non-empty formatted name replaces name, document, street and city
        // together, and the label becomes "Filial". A null branch or an empty name falls back to
        // the employer and its Journey.Employer label.
        if (!string.IsNullOrEmpty(branch?.NameFormatted)) {
            employerName = branch.NameFormatted;
            employerDocument = branch.Document;
            employerStreet = branch.Street;
            employerCity = branch.City;

            pdfPTableHeader.AddCell(new Phrase("Filial", fontBold));
            pdfPTableHeader.AddCell(new PdfPCell(new Phrase(employerName, fontNormal)) {
                Colspan = 3,
                Border = 0,
            });
        } else {
            pdfPTableHeader.AddCell(new Phrase(Journey.Employer, fontBold));
            pdfPTableHeader.AddCell(new PdfPCell(new Phrase(employer.Name, fontNormal)) {
                Colspan = 3,
                Border = 0,
            });
        }

        // Prints whichever document was chosen above, the branch's or the employer's, spanning the
        // three value columns to complete the row.
        pdfPTableHeader.AddCell(new Phrase(Journey.Document, fontBold));
        pdfPTableHeader.AddCell(new PdfPCell(new Phrase(employerDocument, fontNormal)) {
            Colspan = 3,
            Border = 0,
        });

        // Address and city share one four-cell row: the street takes the wide second column, and
        // the city label and value take the last two.
        pdfPTableHeader.AddCell(new Phrase(Journey.Address, fontBold));
        pdfPTableHeader.AddCell(
            new Phrase(employerStreet, fontNormal));

        pdfPTableHeader.AddCell(new Phrase(Journey.City, fontBold));
        pdfPTableHeader.AddCell(new Phrase(employerCity, fontNormal));
        document.Add(pdfPTableHeader);

        //Header2
        var widthsHeader2 = new float[] { 70f, 260f, 50f, 120f };
        // Same widths and total as the first header table, so the label column of both blocks
        // aligns vertically.
        var pdfPTableHeader2 = new PdfPTable(4) {
            TotalWidth = 500f,
            LockedWidth = true
        };
        pdfPTableHeader2.SetWidths(widthsHeader2);
        pdfPTableHeader2.HorizontalAlignment = Element.ALIGN_LEFT;
        pdfPTableHeader2.DefaultCell.Border = 0;
        pdfPTableHeader2.SpacingBefore = 0f;
        pdfPTableHeader2.SpacingAfter = 0f;

        pdfPTableHeader2.AddCell(new PdfPCell(new Phrase("Nome", fontBold)) {
            Border = 0,
        });
        // The driver name spans three columns and is printed as given, with no placeholder when
        // empty.
        pdfPTableHeader2.AddCell(new PdfPCell(new Phrase(driver.Name, fontNormal)) {
            Colspan = 3,
            Border = 0,
        });
        pdfPTableHeader2.AddCell(new PdfPCell(new Phrase("Cargo", fontBold)) {
            Border = 0,
        });
        // Role, document id and enrolment print "----" when null or empty, so the cell is never
        // blank.
        pdfPTableHeader2.AddCell(
            new PdfPCell(new Phrase(!string.IsNullOrEmpty(driver.Role) ? driver.Role : "----", fontNormal)) {
                Border = 0,
            });
        pdfPTableHeader2.AddCell(new PdfPCell(new Phrase(Journey.LicenseNumber, fontBold)) {
            Border = 0,
        });
        pdfPTableHeader2.AddCell(new PdfPCell(new Phrase(
                !string.IsNullOrEmpty(driver.DocumentId) ? driver.DocumentId : "----", fontNormal)) {
            Colspan = 3,
            Border = 0,
        });
        pdfPTableHeader2.AddCell(new PdfPCell(new Phrase(Journey.Enrolment, fontBold)) {
            Border = 0,
        });
        pdfPTableHeader2.AddCell(new PdfPCell(new Phrase(
            !string.IsNullOrEmpty(driver.Enrolment) ? driver.Enrolment : "----", fontNormal)) {
            Border = 0,
        });

        pdfPTableHeader2.AddCell(new PdfPCell(new Phrase(Reports.History.Period, fontBold)) {
            Border = 0,
        });
        // The period is one phrase mixing fonts: start date in normal, the History.To label in
        // bold, then the end date in normal, with spaces added on either side of the label.
        var phrase = new Phrase(startDate + " ", fontNormal);
        phrase.Add(new Phrase(Reports.History.To, fontBold));
        phrase.Add(new Phrase(" " + endDate, fontNormal));
        pdfPTableHeader2.AddCell(new PdfPCell(phrase) {
            Colspan = 3,
            Border = 0,
        });
        document.Add(pdfPTableHeader2);

        // When summary is null the whole hours-bank block is skipped, and total[0] and total[1] go
        // unused; total[2] and total[3] are still read for the grid totals.
        if (summary != null) {
            // Periodo/BH
            var widthsPeriod = new float[] { 120f, 380f };
            // Two columns, 120 for labels and 380 for values, again summing to the 500-point
            // locked width.
            var pdfPTablePeriod = new PdfPTable(2) {
                TotalWidth = 500f,
                LockedWidth = true
            };
            pdfPTablePeriod.SetWidths(widthsPeriod);
            pdfPTablePeriod.HorizontalAlignment = Element.ALIGN_LEFT;
            pdfPTablePeriod.DefaultCell.Border = 0;
            pdfPTablePeriod.SpacingBefore = 0f;
            pdfPTablePeriod.SpacingAfter = 0f;

            pdfPTablePeriod.AddCell(new PdfPCell(new Phrase("Banco Anterior", fontBold)) {
                Border = 0,
            });
            // The previous bank is shown only when strictly positive; zero or a negative
            // TotalBankOfHours prints "----" instead of a formatted value.
            pdfPTablePeriod.AddCell(new PdfPCell(new Phrase(
                summary.TotalBankOfHours > 0 ? summary.TotalBankOfHoursFormatted : "----", fontNormal)) {
                Colspan = 3,
                Border = 0,
            });
            pdfPTablePeriod.AddCell(new PdfPCell(new Phrase("Banco do Mês", fontBold)) {
                Border = 0,
            });
            // total holds dynamic entries, so the Phrase constructor is bound at run time from
            // each entry's actual type. Here total[0] fills the month bank cell and total[1] the
            // compensated hours cell.
            pdfPTablePeriod.AddCell(new PdfPCell(new Phrase(total[0], fontNormal)) {
                Border = 0,
            });
            pdfPTablePeriod.AddCell(new PdfPCell(new Phrase("Horas Compensadas", fontBold)) {
                Border = 0,
            });
            pdfPTablePeriod.AddCell(new PdfPCell(new Phrase(total[1], fontNormal)) {
                Border = 0,
            });
            pdfPTablePeriod.AddCell(new PdfPCell(new Phrase("Saldo", fontBold)) {
                Border = 0,
            });
            // The balance follows the same rule as the previous bank: any value not above zero, a
            // deficit included, prints "----".
            pdfPTablePeriod.AddCell(new PdfPCell(new Phrase(
                summary.BalanceBankOfHours > 0 ? summary.BalanceBankOfHoursFormatted : "----", fontNormal)) {
                Border = 0,
            });
            document.Add(pdfPTablePeriod);
        }

        //Jornada - Header
        var pdfPTableJourneyTitle = new PdfPTable(headers.Count) {
            TotalWidth = 780f,
            LockedWidth = true
        };
        // The first three columns are fixed at 42, 40 and 225, and each further header gets 65.
        // With ten headers the relative widths sum to 42+40+225+7×65 = 762, scaled onto the locked
        // 780 points. SetWidths needs one width per column, so headers must hold at least three
        // entries.
        var widthsJourneyTitle = new List<float> { 42f, 40f, 225f };
        for (var count = 3; count < headers.Count; count++) widthsJourneyTitle.Add(65f);
        pdfPTableJourneyTitle.SetWidths(widthsJourneyTitle.ToArray());
        pdfPTableJourneyTitle.HorizontalAlignment = Element.ALIGN_LEFT;
        pdfPTableJourneyTitle.SpacingBefore = 5f;
        pdfPTableJourneyTitle.DefaultCell.PaddingBottom = 0;
        for (var i = 0; i < headers.Count; i++) {
            // Only the first header cell keeps its left border; the others drop it so neighbouring
            // cells share one line instead of drawing two. Top borders are dropped too, and
            // HorizontalAlignment 1 centres the text.
            if (i == 0)
                pdfPTableJourneyTitle.AddCell(new PdfPCell(new Phrase(headers[i], fontBold)) {
                    BorderWidthTop = 0,
                    PaddingBottom = 5,
                    PaddingLeft = 5,
                    HorizontalAlignment = 1
                });
            else
                pdfPTableJourneyTitle.AddCell(new PdfPCell(new Phrase(headers[i], fontBold)) {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    PaddingBottom = 5,
                    PaddingLeft = 5,
                    HorizontalAlignment = 1
                });
        }

        document.Add(pdfPTableJourneyTitle);

        //Jornada - Conteudo
        var widthsJourney = new List<float> { 42f, 40f, 225f };
        // The body table is separate from the header table, and these widths must stay identical
        // to widthsJourneyTitle for the columns to line up.
        for (var count = 3; count < headers.Count; count++) widthsJourney.Add(65f);

        // Each body row must receive exactly headers.Count cells. These are the date, the day name
        // and the nested hours table, plus one cell per optional column enabled below. headers
        // therefore has to list the same optional columns the preferences enable, or later cells
        // shift into the next row.
        var pdfPTableJourney = new PdfPTable(headers.Count) {
            TotalWidth = 780f,
            LockedWidth = true
        };
        pdfPTableJourney.SetWidths(widthsJourney.ToArray());
        pdfPTableJourney.HorizontalAlignment = Element.ALIGN_LEFT;
        pdfPTableJourney.SpacingAfter = 5f;
        pdfPTableJourney.DefaultCell.PaddingTop = 3;

        foreach (var j in journey)
        {
            PdfPTable journeyTable;
            // A normal day gets a five-column nested table (30/30/40/65/38, 203 points). It holds
            // journeyHours[0], the meal starts, the meal ends, journeyHours[3] and the
            // normal-hours total. A fault day gets a one-cell 183-point table holding only its
            // message.
            if (!j.IsFault) {
                journeyTable = new PdfPTable(5) {
                    TotalWidth = 203f,
                    LockedWidth = true
                };
                journeyTable.SetWidths(new[] { 30f, 30f, 40f, 65f, 38f });

                journeyTable.HorizontalAlignment = Element.ALIGN_RIGHT;

                // The hours cells are written only when normal hours or any of the three
                // extra-hour totals is positive. A day with none of them leaves the nested table
                // empty, unless a compensation row follows.
                if (j.NormalHour.TotalMinutes > 0 || j.ExtraHourFifty.TotalMinutes > 0 ||
                    j.ExtraHourHundred.TotalMinutes > 0 || j.ExtraHourThirty.TotalMinutes > 0) {
                    // JourneyFormatted is split on '#', and only parts 0 and 3 are printed, so it
                    // must contain at least three '#' separators or reading index 3 throws.
                    var journeyHours = j.JourneyFormatted.Split('#');
                    journeyTable.AddCell(new PdfPCell(new Phrase(journeyHours[0], fontNormal)) {
                        Border = 0,
                    });
                    var intervalsStart = new List<string>();
                    var intervalsEnd = new List<string>();
                    // Several meal intervals stack in the same two cells, one per line: intervals
                    // 12:00–13:00 and 18:00–18:30 give "12:00\n18:00" and "13:00\n18:30". A null
                    // or empty list prints "--:--" in both cells, keeping the five-cell row
                    // complete.
                    if (j.MealIntervals != null && j.MealIntervals.Count > 0) {
                        foreach (var range in j.MealIntervals) {
                            intervalsStart.Add(range.Start.ToString("HH:mm"));
                            intervalsEnd.Add(range.End.ToString("HH:mm"));
                        }

                        journeyTable.AddCell(new PdfPCell(new Phrase(string.Join("\n", intervalsStart), fontNormal)) {
                            Border = 0,
                        });
                        journeyTable.AddCell(new PdfPCell(new Phrase(string.Join("\n", intervalsEnd), fontNormal)) {
                            Border = 0,
                        });
                    } else {
                        journeyTable.AddCell(new PdfPCell(new Phrase("--:--", fontNormal)) {
                            Border = 0,
                        });
                        journeyTable.AddCell(new PdfPCell(new Phrase("--:--", fontNormal)) {
                            Border = 0,
                        });
                    }

                    journeyTable.AddCell(new PdfPCell(new Phrase(journeyHours[3], fontNormal)) {
                        Border = 0,
                    });
                    // Normal hours get a "= " prefix and fall back to "00:00" when zero;
                    // HorizontalAlignment 2 right-aligns the value.
                    journeyTable.AddCell(new PdfPCell(new Phrase("= " +
                                                                 (j.NormalHour.TotalMinutes > 0
                                                                     ? j.NormalHourFormatted
                                                                     : "00:00"), fontNormal)) {
                        Border = 0,
                        HorizontalAlignment = 2
                    });
                }

                // A compensation day adds a row spanning all five nested columns with the
                // compensated hours. It is the nested table's only row when no hours were
                // recorded.
                if (j.IsCompensation) {
                    journeyTable.AddCell(new PdfPCell(new Phrase(
                        "Compensação" + " (" + j.CompensationHoursFormatted + " horas)",
                        fontNormal)) {
                        Border = 0,
                        Colspan = 5,
                    });
                }
            } else {
                // A fault day replaces the hours layout entirely; its message cell is left-aligned
                // in a single column.
                journeyTable = new PdfPTable(1) {
                    TotalWidth = 183f,
                    LockedWidth = true
                };
                journeyTable.SetWidths(new[] { 183f });

                journeyTable.HorizontalAlignment = Element.ALIGN_LEFT;

                journeyTable.AddCell(new PdfPCell(new Phrase(j.FaultMessage, fontNormal)) {
                    Border = 0,
                });
            }

            // The date is prefixed with "*" when HumanChanged is set and formatted as
            // day/month/year. As the leftmost column it keeps its left border, while top and
            // bottom borders are dropped so rows read as one continuous column.
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase((j.HumanChanged ? "*" : string.Empty) +
                                                             j.Date.ToString("dd/MM/yyyy"), fontNormal)) {
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = 1
            });
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase(j.DayName, fontNormal)) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = 2
            });

            // Wrapping the nested table in a cell puts all of a day's hours, meals and
            // compensation into the wide third grid column.
            pdfPTableJourney.AddCell(new PdfPCell(journeyTable) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = 2,
            });

            // Every optional column follows one rule. It is shown when the employer has no report
            // preferences, or when preferences are on and ListJourneyReport contains its flag;
            // preferences on with a null list hides it. The same test guards the matching label
            // cell after the loop.
            if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
                 employer.ListJourneyReport.Contains(EnumJourneyReport.TIMEOFF)) || !employer.IsPreferencesReport)
                pdfPTableJourney.AddCell(new PdfPCell(new Phrase(j.MissingHoursFormatted, fontNormal)) {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = 2
                });

            if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
                 employer.ListJourneyReport.Contains(EnumJourneyReport.TOTALEXTRAFIFTY)) ||
                !employer.IsPreferencesReport)
                pdfPTableJourney.AddCell(new PdfPCell(new Phrase(j.ExtraHourFiftyFormatted, fontNormal)) {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = 2
                });

            if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
                 employer.ListJourneyReport.Contains(EnumJourneyReport.TOTALEXTRAHUNDRED)) ||
                !employer.IsPreferencesReport)
                pdfPTableJourney.AddCell(
                    new PdfPCell(new Phrase(j.ExtraHourHundredFormatted, fontNormal)) {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 7,
                        HorizontalAlignment = 2
                    });

            if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
                 employer.ListJourneyReport.Contains(EnumJourneyReport.ADDNIGHT)) || !employer.IsPreferencesReport)
                pdfPTableJourney.AddCell(new PdfPCell(new Phrase(j.NightTripFormatted, fontNormal)) {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = 2
                });

            if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
                 employer.ListJourneyReport.Contains(EnumJourneyReport.MEAL)) || !employer.IsPreferencesReport)
                pdfPTableJourney.AddCell(new PdfPCell(new Phrase(j.MealHourFormatted, fontNormal)) {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = 2
                });

            if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
                 employer.ListJourneyReport.Contains(EnumJourneyReport.REST)) || !employer.IsPreferencesReport)
                pdfPTableJourney.AddCell(new PdfPCell(new Phrase(j.RestHourFormatted, fontNormal)) {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = 2
                });

            // This column is blank on fault days (FaultMessage not null) and on compensation days,
            // and shows OvernightFormatted otherwise.
            if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
                 employer.ListJourneyReport.Contains(EnumJourneyReport.INTERJOURNEY)) ||
                !employer.IsPreferencesReport)
                pdfPTableJourney.AddCell(new PdfPCell(new Phrase(
                    j.FaultMessage == null && !j.IsCompensation ? j.OvernightFormatted : "",
                    fontNormal)) {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = 2
                });
        }

        // Three summary rows follow the per-day rows in the same grid: a label row, a totals row
        // and a decimal totals row. Each starts with cells for the date, day and nested-table
        // columns.
        pdfPTableJourney.AddCell(new PdfPCell(new Phrase("Compensação", fontBold)) {
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 5,
            HorizontalAlignment = 2
        });

        // The day-name column stays empty in all three summary rows.
        pdfPTableJourney.AddCell(new PdfPCell(new Phrase("", fontBold)) {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 5,
            HorizontalAlignment = 2
        });

        pdfPTableJourney.AddCell(new PdfPCell(new Phrase("Normal", fontBold)) {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 5,
            HorizontalAlignment = 2
        });

        // Label cells repeat the exact conditions of the per-day cells, so each label sits under
        // the values it names and the label row has as many cells as a day row.
        if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
             employer.ListJourneyReport.Contains(EnumJourneyReport.TIMEOFF)) || !employer.IsPreferencesReport)
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase("H. Dispensa", fontBold)) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = 2
            });

        if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
             employer.ListJourneyReport.Contains(EnumJourneyReport.TOTALEXTRAFIFTY)) ||
            !employer.IsPreferencesReport)
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase("H.E 50%", fontBold)) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = 2
            });

        if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
             employer.ListJourneyReport.Contains(EnumJourneyReport.TOTALEXTRAHUNDRED)) ||
            !employer.IsPreferencesReport)
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase("H.E 100%", fontBold)) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = 2
            });

        if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
             employer.ListJourneyReport.Contains(EnumJourneyReport.ADDNIGHT)) || !employer.IsPreferencesReport)
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase("Ad. Noturno", fontBold)) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = 2
            });

        if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
             employer.ListJourneyReport.Contains(EnumJourneyReport.MEAL)) || !employer.IsPreferencesReport)
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase("Refeição", fontBold)) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = 2
            });

        if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
             employer.ListJourneyReport.Contains(EnumJourneyReport.REST)) || !employer.IsPreferencesReport)
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase("Descanso Tempo de Direção", fontBold)) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = 2
            });

        // The interjourney column gets an empty label, but the cell is still needed to fill the
        // row.
        if ((employer.IsPreferencesReport && employer.ListJourneyReport != null &&
             employer.ListJourneyReport.Contains(EnumJourneyReport.INTERJOURNEY)) ||
            !employer.IsPreferencesReport)
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase("", fontBold)) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = 2
            });

        //total
        pdfPTableJourney.AddCell(new PdfPCell(new Phrase(total[2], fontBold)) {
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 5,
            HorizontalAlignment = 2
        });
        // The totals row places total[2] under the date column, a blank under the day column and
        // total[3] under the nested-table column. Entries from index 4 on fill the optional
        // columns in order, so total needs four plus the number of enabled optional columns.
        pdfPTableJourney.AddCell(new PdfPCell(new Phrase("", fontBold)) {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 5,
            HorizontalAlignment = 2
        });

        pdfPTableJourney.AddCell(new PdfPCell(new Phrase(total[3], fontBold)) {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 5,
            HorizontalAlignment = 2
        });

        for (var i = 4; i < total.Count; i++)
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase(total[i], fontBold)) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = 2
            });

        //total decimal
        pdfPTableJourney.AddCell(new PdfPCell(new Phrase(totalDecimal[0], fontBold)) {
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 5,
            HorizontalAlignment = 2
        });
        // The decimal row mirrors the totals row: totalDecimal[0], a blank, totalDecimal[1], then
        // entries from index 2 on. totalDecimal must therefore be two entries longer than the
        // number of enabled optional columns.
        pdfPTableJourney.AddCell(new PdfPCell(new Phrase("", fontBold)) {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 5,
            HorizontalAlignment = 2
        });

        pdfPTableJourney.AddCell(new PdfPCell(new Phrase(totalDecimal[1], fontBold)) {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 5,
            HorizontalAlignment = 2
        });

        for (var i = 2; i < totalDecimal.Count; i++)
            pdfPTableJourney.AddCell(new PdfPCell(new Phrase(totalDecimal[i], fontBold)) {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = 2
            });

        // The grid is added only after all day, label and total rows are in place.
        document.Add(pdfPTableJourney);

        //footer
        document.Add(new Paragraph(employer.FooterTextJourneyPdf, fontBold) {
            SpacingBefore = 20f,
            Alignment = Element.ALIGN_CENTER
        });
        // Below the employer's footer text comes a fixed declaration, centred with the same
        // 20-point gap.
        document.Add(new Paragraph(
            "*DECLARO SOB AS PENAS DA LEI QUE AS ANOTAÇÕES DE HORÁRIOS ACIMA TRADUZEM NA INTEGRA A JORNADA POR" +
            " MIM REALIZADA PARA ESTA EMPRESA*", fontBold) {
            SpacingBefore = 20f,
            Alignment = Element.ALIGN_CENTER
        });
        // A signature line, with the driver's name placed directly beneath it without extra
        // spacing.
        document.Add(new Paragraph("______________________________", fontNormal) {
            SpacingBefore = 20f,
            Alignment = Element.ALIGN_CENTER
        });
        document.Add(new Paragraph(driver.Name, fontBold) {
            Alignment = Element.ALIGN_CENTER
        });

        // CloseStream must be false before closing; otherwise closing the document also closes
        // memoryStream, and the caller would get a closed stream.
        writer.CloseStream = false;
        document.Close();
        writer.Close();
        // Rewind so the caller reads the PDF from its first byte instead of from the end of what
        // was written.
        memoryStream.Position = 0;

        return memoryStream;
    }
}
