/*
 * Builds A4 PDF reports with iTextSharp and returns each as a MemoryStream rewound to position 0:
 * a maintenance order and a checklist report. The maintenance order shows device and maintenance
 * details, its comments and tasks, then a footer of blank date/time fields and signature lines.
 * The checklist report lays out each checklist by its rejected/finished flags and embeds item
 * attachments fetched over HTTP(S). Both methods follow one sequence: create the document and
 * writer, attach an Events page handler with company and title, open, add tables, close without
 * closing the stream, then rewind.
 */
using iTextSharp.text;
using iTextSharp.text.html;
using iTextSharp.text.pdf;
using _torveRen.Common.Domain;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// device may be null, in which case the vehicle and group values print as empty text, and
        /// a null actualOdometer prints as empty too; maintenance itself is dereferenced unchecked.
        /// </summary>
        public static MemoryStream MaintenanceOrder(Company company, string title, string? actualOdometer, Domain.Device? device, Maintenance maintenance)
        {
            var output = new MemoryStream();

            // Margins are left 30, right 30, top 75 and bottom 20 points; A4 is about 595 points
            // wide, so about 535 points are usable and the 510-point tables fit inside the left
            // margin.
            var document = new Document(PageSize.A4, 30, 30, 75, 20);
            var writer = PdfWriter.GetInstance(document, output);

            // The page event is assigned before document.Open so its handlers are already attached
            // when the first page starts.
            writer.PageEvent = new Events(company, title);

            Font fontBold = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            Font fontRegular = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

            document.Open();

            // LockedWidth makes iTextSharp use TotalWidth as an absolute 510-point width instead
            // of a percentage of the page.
            var informationsTable = new PdfPTable(1)
            {
                TotalWidth = 510,
                LockedWidth = true
            };
            // This widths array is reused for the comments and items tables below, then replaced
            // by the footer's three-column widths.
            float[] widths = new float[] { 510f };
            informationsTable.SetWidths(widths);
            // Alignment 0 is Element.ALIGN_LEFT.
            informationsTable.HorizontalAlignment = 0;
            informationsTable.DefaultCell.Border = 0;
            informationsTable.SpacingBefore = 30f;

            // Adding a Phrase rather than a PdfPCell copies DefaultCell, so these rows inherit the
            // zero border; each row is a bold label followed by a regular value.
            informationsTable.AddCell(new Phrase()
            {
                new Phrase("Veículo: ", fontBold),
                new Phrase($"{device?.NameFormatted}", fontRegular),
            });

            informationsTable.AddCell(new Phrase()
            {
                new Phrase("Grupo: ", fontBold),
                new Phrase($"{device?.DeviceGroupName}", fontRegular),
            });

            informationsTable.AddCell(new Phrase()
            {
                new Phrase("Empresa: ", fontBold),
                new Phrase($"{maintenance.BranchName}", fontRegular),
            });

            informationsTable.AddCell(new Phrase()
            {
                new Phrase("Fornecedor: ", fontBold),
                new Phrase($"{maintenance.Provider}", fontRegular),
            });

            informationsTable.AddCell(new Phrase()
            {
                new Phrase("Situação: ", fontBold),
                new Phrase($"{maintenance.StatusFormatted}", fontRegular),
            });

            informationsTable.AddCell(new Phrase()
            {
                new Phrase("Tipo de manutenção: ", fontBold),
                new Phrase($"{maintenance.TypeFormatted} ({maintenance.MaintenanceTypeFormatted})", fontRegular),
            });

            informationsTable.AddCell(new Phrase()
            {
                new Phrase("Km planejado: ", fontBold),
                new Phrase($"{maintenance.EndValueFormatted}", fontRegular),
            });
            informationsTable.AddCell(new Phrase()
            {
                new Phrase("Km realizado: ", fontBold),
                new Phrase($"{maintenance.ExecutedValueFormatted}", fontRegular),
            });

            informationsTable.AddCell(new Phrase()
            {
                new Phrase("Número ordem de serviço: ", fontBold),
                new Phrase($"{maintenance.ServiceOrderNumber ?? string.Empty}", fontRegular),
            });

            informationsTable.AddCell(new Phrase()
            {
                new Phrase("Odômetro atual: ", fontBold),
                new Phrase($"{actualOdometer ?? string.Empty}", fontRegular),
            });

            document.Add(informationsTable);

            var commentsTable = new PdfPTable(1)
            {
                TotalWidth = 510,
                LockedWidth = true
            };

            commentsTable.SetWidths(widths);
            commentsTable.HorizontalAlignment = 0;
            commentsTable.DefaultCell.Border = 0;
            commentsTable.SpacingBefore = 30f;

            // Border is cleared first and BorderWidthBottom set afterwards, so only a bottom rule
            // is drawn under the heading; initializer assignments run in the order written.
            var commentsTitleCell = new PdfPCell(new Phrase("Comentários", fontBold))
            {
                Border = 0,
                BorderWidthBottom = 1,
            };
            commentsTable.AddCell(commentsTitleCell);

            // With a null or empty comment list the table still appears, holding only its heading.
            if (maintenance.Comments != null && maintenance.Comments.Count > 0)
            {
                foreach (var comment in maintenance.Comments)
                {
                    var commentCell = new PdfPCell(new Phrase($"• {comment.Comment}", fontRegular))
                    {
                        Border = 0
                    };
                    commentsTable.AddCell(commentCell);
                }
            }

            document.Add(commentsTable);

            var maintenanceItemsTable = new PdfPTable(1)
            {
                TotalWidth = 510,
                LockedWidth = true
            };

            maintenanceItemsTable.SetWidths(widths);
            maintenanceItemsTable.HorizontalAlignment = 0;
            maintenanceItemsTable.DefaultCell.Border = 0;
            maintenanceItemsTable.SpacingBefore = 30f;

            var maintenanceItemTitleCell = new PdfPCell(new Phrase("Manutenções", fontBold))
            {
                Border = 0,
                BorderWidthBottom = 1,
            };

            maintenanceItemsTable.AddCell(maintenanceItemTitleCell);

            // In this one-column table the sub-heading takes its own row, directly below the
            // "Manutenções" heading.
            var maintenanceProductTitleCell = new PdfPCell(new Phrase("Produtos da tarefa", fontBold))
            {
                Border = 0,
                HorizontalAlignment = Element.ALIGN_CENTER,
            };
            maintenanceItemsTable.AddCell(maintenanceProductTitleCell);

            if (maintenance.Maintenances != null && maintenance.Maintenances.Count > 0)
            {
                foreach (var item in maintenance.Maintenances)
                {
                    // Each entry of Maintenances is used directly as the Phrase text, and its top
                    // border separates consecutive entries.
                    var maintenanceItemCell = new PdfPCell(new Phrase(item, fontRegular))
                    {
                        Border = 0,
                        BorderWidthTop = 1,
                    };
                    maintenanceItemsTable.AddCell(maintenanceItemCell);
                }
            }

            document.Add(maintenanceItemsTable);

            //Inicio footer
            var height = 120f;

            // The footer tables are never passed to document.Add; they are drawn at absolute
            // coordinates with WriteSelectedRows, which needs TotalWidth and LockedWidth to lay
            // out rows. The height of 120 points is both the footer's top y, measured from the
            // page bottom, and the space the body may not enter.
            var initialExpirationTable = new PdfPTable(3)
            {
                TotalWidth = 510,
                LockedWidth = true
            };

            // 150 + 150 + 210 = 510, matching TotalWidth, so the column widths are used as given.
            widths = new float[] { 150f, 150f, 210f };
            initialExpirationTable.SetWidths(widths);
            initialExpirationTable.HorizontalAlignment = 0;
            initialExpirationTable.DefaultCell.Border = 0;

            // Six cells fill two rows of three: start date, time and final odometer, then end
            // date, time and final hour meter.
            initialExpirationTable.AddCell(new Phrase("Data início: ____/____/____", fontBold));
            initialExpirationTable.AddCell(new Phrase("Hora: ____:____", fontBold));
            initialExpirationTable.AddCell(new Phrase("Odômetro final: ____________________", fontBold));
            initialExpirationTable.AddCell(new Phrase("Data fim: ____/____/____", fontBold));
            initialExpirationTable.AddCell(new Phrase("Hora: ____:____", fontBold));
            initialExpirationTable.AddCell(new Phrase("Horímetro final: ____________________", fontBold));

            var signaturesTable = new PdfPTable(3)
            {
                TotalWidth = 510,
                LockedWidth = true
            };

            widths = new float[] { 170f, 170f, 170f };
            signaturesTable.SetWidths(widths);
            // Unlike the other tables this one is centered, though with x fixed by
            // WriteSelectedRows the placement comes from the coordinates passed below.
            signaturesTable.HorizontalAlignment = Element.ALIGN_CENTER;
            signaturesTable.DefaultCell.Border = 0;
            signaturesTable.SpacingBefore = 10f;

            // Three heading cells form the first row and the three underscore lines below form the
            // second, so each line sits under its heading.
            var executedAutographCell = new PdfPCell(new Phrase("Executado por:", fontBold))
            {
                Border = 0,
                HorizontalAlignment = Element.ALIGN_CENTER,
            };
            signaturesTable.AddCell(executedAutographCell);

            var approvedAutographCell = new PdfPCell(new Phrase("Aprovado por:", fontBold))
            {
                Border = 0,
                HorizontalAlignment = Element.ALIGN_CENTER,
            };
            signaturesTable.AddCell(approvedAutographCell);

            var provisionedAutographCell = new PdfPCell(new Phrase("Registrado por:", fontBold))
            {
                Border = 0,
                HorizontalAlignment = Element.ALIGN_CENTER,
            };
            signaturesTable.AddCell(provisionedAutographCell);

            var executedLineCell = new PdfPCell(new Phrase("____________________", fontBold))
            {
                Border = 0,
                HorizontalAlignment = Element.ALIGN_CENTER,
            };
            signaturesTable.AddCell(executedLineCell);

            var approvedLineCell = new PdfPCell(new Phrase("____________________", fontBold))
            {
                Border = 0,
                HorizontalAlignment = Element.ALIGN_CENTER,
            };
            signaturesTable.AddCell(approvedLineCell);

            var provisionedLineCell = new PdfPCell(new Phrase("____________________", fontBold))
            {
                Border = 0,
                HorizontalAlignment = Element.ALIGN_CENTER,
            };
            signaturesTable.AddCell(provisionedLineCell);

            // DirectContent is the page canvas above the flowing text, where absolutely positioned
            // tables are drawn.
            PdfContentByte canvas = writer.DirectContent;

            // GetVerticalPosition(true) gives the current y from the page bottom; if the body has
            // ended below 120, for example at y = 100, the footer would overlap it, so a new page
            // is started and the footer goes there.
            if (writer.GetVerticalPosition(true) < height)
            {
                document.NewPage();
            }

            // Rows 0 to -1 mean all rows; the table's top-left corner is placed at x = 30, the
            // left margin, and y = 120.
            initialExpirationTable.WriteSelectedRows(0, -1, 30f, height, canvas);

            // The signature block starts 50 points lower, at y = 70, beneath the date and time
            // rows.
            signaturesTable.WriteSelectedRows(0, -1, 30f, height - 50f, canvas);

            // Without CloseStream = false, closing would also close the MemoryStream and the
            // caller would receive an unusable stream.
            writer.CloseStream = false;
            // Closing the document finishes the last page and writes the PDF structure into the
            // stream.
            document.Close();
            writer.Close();

            // Rewinding lets the caller read or copy the PDF from its first byte; the caller owns
            // and disposes the stream.
            output.Position = 0;

            return output;
        }

        /// <summary>
        /// isRejected is tested before isFinished, so when both are true the rejected layout is
        /// used; an empty list yields a document with no added content.
        /// </summary>
        public static MemoryStream CheckListReport(Company company, string title, List<CheckListValidationData> checkListEntities, bool isRejected, bool isFinished)
        {
            var output = new MemoryStream();

            var document = new Document(PageSize.A4, 30, 30, 75, 20);
            var writer = PdfWriter.GetInstance(document, output);

            writer.PageEvent = new Events(company, title);

            Font fontBold = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            Font fontRegular = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

            document.Open();

            foreach (var check in checkListEntities)
            {
                // Two columns of 360 and 150 points total 510; cells fill left to right, so an
                // empty first cell pushes the next value into the right column.
                var checkTable = new PdfPTable(2)
                {
                    TotalWidth = 510,
                    LockedWidth = true
                };

                float[] widthsChecklist = new float[] { 360f, 150f };
                checkTable.SetWidths(widthsChecklist);
                checkTable.HorizontalAlignment = 0;
                checkTable.DefaultCell.Border = 0;
                checkTable.SpacingBefore = 30f;

                // Rejected layout has three rows: empty | rejection time, checklist name | user,
                // device and driver line | empty.
                if (isRejected)
                {
                    checkTable.AddCell(new Phrase("", fontBold));

                    checkTable.AddCell(new Phrase()
                    {
                        new Phrase("Rejeitado em: ", fontBold),
                        new Phrase(check.LocalCreationTimeFormatted, fontRegular),
                    });

                    checkTable.AddCell(new Phrase(check.CheckListName, fontBold));

                    checkTable.AddCell(new Phrase
                    {
                        new Phrase("Pelo usuário: ", fontBold),
                        new Phrase(check.UserName, fontRegular),
                    });

                    // The odometer is appended only when OdometerIsRequired; for device "A",
                    // driver "B" and odometer 1200 the text reads "A - B| Odômetro: 1200".
                    checkTable.AddCell(new Phrase($"{check.DeviceName} - {check.DriverName}{(check.OdometerIsRequired ? $"| Odômetro: {check.Odometer}" : "")}", fontRegular));
                    checkTable.AddCell(new Phrase("", fontBold));
                }
                else if (isFinished)
                {
                    checkTable.AddCell(new Phrase("", fontBold));

                    checkTable.AddCell(new Phrase()
                    {
                        new Phrase("Criado em: ", fontBold),
                        new Phrase(check.LocalCreationTimeFormatted, fontRegular),
                    });

                    checkTable.AddCell(new Phrase("", fontBold));

                    checkTable.AddCell(new Phrase()
                    {
                        new Phrase("Realizado em: ", fontBold),
                        new Phrase(check.LocalReviewDateFormatted, fontRegular),
                    });

                    checkTable.AddCell(new Phrase("", fontBold));

                    checkTable.AddCell(new Phrase()
                    {
                        new Phrase("Finalizado em: ", fontBold),
                        new Phrase(check.LocalEndDateFormatted, fontRegular),
                    });

                    checkTable.AddCell(new Phrase("", fontBold));

                    checkTable.AddCell(new Phrase()
                    {
                        new Phrase("Pelo usuário: ", fontBold),
                        new Phrase(check.UserName, fontRegular),
                    });

                    checkTable.AddCell(new Phrase("", fontBold));

                    checkTable.AddCell(new Phrase()
                    {
                        new Phrase("Total de itens positivos: ", fontBold),
                        new Phrase(check.TotalItemsWithNoProblem.ToString(), fontRegular),
                    });

                    checkTable.AddCell(new Phrase(check.CheckListName, fontBold));

                    checkTable.AddCell(new Phrase
                    {
                        new Phrase("Total de itens negativos: ", fontBold),
                        new Phrase(check.TotalItemsWithProblem.ToString(), fontRegular),
                    });

                    checkTable.AddCell(new Phrase($"{check.DeviceName} - {check.DriverName}{(check.OdometerIsRequired ? $"| Odômetro: {check.Odometer}" : "")}", fontRegular));
                    checkTable.AddCell(new Phrase("", fontBold));
                }
                else
                {
                    // Pending layout, used when neither flag is set, has two rows: checklist name
                    // | creation time, then device name | empty.
                    checkTable.AddCell(new Phrase(check.CheckListName, fontBold));

                    checkTable.AddCell(new Phrase
                    {
                        new Phrase("Criado em: ", fontBold),
                        new Phrase(check.LocalCreationTimeFormatted, fontRegular),
                    });

                    checkTable.AddCell(new Phrase(check.DeviceName, fontRegular));
                    checkTable.AddCell(new Phrase("", fontBold));
                }

                document.Add(checkTable);

                // Every item gets its own one-column table added after the checklist header table.
                foreach (var item in check.Items)
                {
                    var itemTable = new PdfPTable(1)
                    {
                        TotalWidth = 510,
                        LockedWidth = true
                    };
                    
                    widthsChecklist = new float[] { 510f };
                    itemTable.SetWidths(widthsChecklist);
                    itemTable.HorizontalAlignment = 0;
                    itemTable.DefaultCell.Border = 0;
                    itemTable.SpacingBefore = 10f;

                    // Status text appears only for rejected or finished checklists; for pending
                    // ones it is empty and only the item name shows.
                    var itemStatus = !isRejected && !isFinished ? "" : item.HasProblem ? "(Item negativo)" : "(Item positivo)";

                    itemTable.AddCell(new Phrase()
                    {
                        new Phrase($"{item.Name}", fontBold),
                        new Phrase($"{itemStatus}", fontRegular),
                    });

                    // The non-short-circuit | gives the same result as || here, since both
                    // operands are plain bools.
                    if ((isRejected | isFinished))
                    {
                        itemTable.AddCell(new Phrase()
                        {
                            new Phrase("Obs: ", fontBold),
                            new Phrase(string.IsNullOrEmpty(item.Observation) ? "Sem observação" : item.Observation, fontRegular),
                        });

                        // Select is lazy, so nothing is downloaded until the foreach below
                        // enumerates it; each HTTP or HTTPS attachment is then fetched
                        // synchronously, one at a time, and an exception from a download leaves
                        // this method. Non-HTTP entries are skipped by IsHttpUrl.
                        var cells = item.Attachments.Where(IsHttpUrl).Select(imageUrl =>
                        {
                            using (var client = new WebClient())
                            {
                                var image = iTextSharp.text.Image.GetInstance(client.DownloadData(new Uri(imageUrl, UriKind.Absolute)));

                                // ScaleToFit keeps the aspect ratio inside a 150 by 150 box; a 600
                                // by 300 image becomes 150 by 75.
                                image.ScaleToFit(150f, 150f);

                                image.Alignment = Element.ALIGN_LEFT;

                                var cell = new PdfPCell(image);
                                cell.Border = 0;

                                return cell;
                            }
                        });
                        
                        // Each image cell becomes its own row of the item table, under the
                        // observation row.
                        foreach (var cell in cells)
	                    {
		                    itemTable.AddCell(cell);
	                    }
                    }

                    // The item table is added even when it holds only the name row, as for pending
                    // checklists.
                    document.Add(itemTable);
                }
            }

            // As in MaintenanceOrder, keeping the stream open lets it be rewound and returned
            // after the document closes.
            writer.CloseStream = false;
            document.Close();
            writer.Close();

            output.Position = 0;

            return output;
        }

        /// <summary>
        /// Returns true only for an absolute URI whose scheme is http or https; null, relative
        /// paths and other schemes such as file or ftp give false.
        /// </summary>
        private static bool IsHttpUrl(string? url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// True maps to the color #ED4031; false and null both map to #ffffff.
        /// </summary>
        private static BaseColor? GetIsRedRowColor(bool? isRedRow)
        {
            return (isRedRow == true) ? WebColors.GetRgbColor("#ED4031") : WebColors.GetRgbColor("#ffffff");
        }
    }
}
