/*
 * Builds PDF documents in memory with iTextSharp and returns each one as a MemoryStream rewound to
 * position 0. ProductionOrder merges a batch of service orders into one production order. Its page
 * has a header, a product table with counts, a fixed list of operations, the provider, optional
 * RFID reader settings, one row per order, and a place, date and signature block. Create builds a
 * form for a single order with a vehicle checklist and blank sign-off fields. Both methods create
 * their own document, writer and stream, attach an Events page handler, add content between Open
 * and Close, and leave the stream open for the caller to own and dispose.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    /// <summary>
    /// Holds only static methods and no fields, so no state is kept or shared between calls. Each
    /// call builds its own stream, document and writer, so separate calls do not affect each other
    /// through this class.
    /// </summary>
    public class ServiceOrder
    {
        /// <summary>
        /// Renders one production order for all the given service orders. The first order supplies
        /// every header value: number, type, client, installer, shipment, addresses, expected
        /// start, invoices, provider and start date. The list must therefore be non-empty, because
        /// First throws InvalidOperationException on an empty list. Contracts are searched only for
        /// orders whose contract carries a term. hasObservation only decides whether the shipment
        /// observation row is printed, and user only feeds the RFID section.
        /// </summary>
        public static MemoryStream ProductionOrder(Company company,
                                                User user,
                                                List<Domain.ServiceOrder> orders,
                                                List<Domain.Contract> contracts,
                                                bool hasObservation = false)
        {
            // Receives the PDF bytes. It is returned still open, so the caller owns it and must
            // dispose it.
            MemoryStream ms = new MemoryStream();
            // A4 page with margins of 30 points left, 30 right, 75 top and 20 bottom. The large
            // top margin keeps body content well below the top edge of every page.
            Document doc = new Document(PageSize.A4, 30, 30, 75, 20);
            // GetInstance binds the writer to both the document and the stream. This must happen
            // before doc.Open, so that everything added afterwards is written into ms.
            PdfWriter writer = PdfWriter.GetInstance(doc, ms);

            // Every header field below is read from this first order. Later orders only add
            // products to the aggregated table and rows to the order list.
            var orderBase = orders.First();

            // Both values feed only the page-event title built on the next line.
            var number = orderBase.ProductionOrder.NumberFormatted;
            var type = orderBase.TypeFormatted;

            // The page handler receives the company and an upper-cased title. For example, number
            // "123" and type "Instalação" give "ORDEM DE PRODUÇÃO Nº 123 (INSTALAÇÃO)". ToUpper
            // without arguments follows the current culture.
            writer.PageEvent = new Events(company, $"Ordem de Produção nº {number} ({type})".ToUpper());

            // Sizes used in this method: 12-point bold for section titles, 9-point bold for field
            // labels, and 10-point normal for values.
            Font font_headLine = FontFactory.GetFont("HELVETICA", 12, Font.BOLD);
            Font font_headCells = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            Font font_Cells = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);
            Font font_Cell_Header = FontFactory.GetFont("HELVETICA", 9, Font.BOLD);
            Font font_Cell = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);


            // Open must come before any doc.Add, because iTextSharp rejects body content added to
            // a document that is not open yet.
            doc.Open();

            // Two equal 275-point columns on a locked 550-point width. Every header cell spans
            // both columns, so each field gets its own full-width line. HorizontalAlignment 0
            // places the table at the left.
            PdfPTable headerTable = new PdfPTable(2) { TotalWidth = 550, LockedWidth = true };
            float[] widths = { 275, 275 };
            headerTable.SetWidths(widths);
            headerTable.HorizontalAlignment = 0;
            headerTable.SpacingBefore = 5;
            headerTable.SpacingAfter = 10;

            // The installer name is read once from the first order, like the other header values.
            var installerName = orderBase.InstallerName;

            // Each header row is one borderless cell. It holds a bold label phrase followed by the
            // value phrase in normal weight, so label and value share a line. PaddingBottom of 5
            // separates consecutive rows.
            Phrase phrase_User = new Phrase("CLIENTE ", font_Cell_Header);
            phrase_User.Add(new Phrase(orderBase.UserName, font_Cell));
            PdfPCell cell_User = new PdfPCell(phrase_User) { Colspan = 2 };
            cell_User.Border = 0;
            cell_User.PaddingBottom = 5;
            headerTable.AddCell(cell_User);

            // Installer row; it follows the same label-plus-value pattern as the client row.
            Phrase phrase_Installer = new Phrase("INSTALADOR ", font_Cell_Header);
            phrase_Installer.Add(new Phrase(installerName, font_Cell));
            PdfPCell cell_Installer = new PdfPCell(phrase_Installer) { Colspan = 2 };
            cell_Installer.Border = 0;
            cell_Installer.PaddingBottom = 5;
            headerTable.AddCell(cell_Installer);

            // The shipment mode and the two shipment rows after it read from the first order's
            // ProductionOrder, so that object must not be null at this point.
            Phrase phrase_TypeShipping = new Phrase("MODO DE ENVIO ", font_Cell_Header);
            phrase_TypeShipping.Add(new Phrase(orderBase.ProductionOrder.ShipmentTypeFormatted, font_Cell));
            PdfPCell cell_TypeShipping = new PdfPCell(phrase_TypeShipping) { Colspan = 2 };
            cell_TypeShipping.Border = 0;
            cell_TypeShipping.PaddingBottom = 5;
            headerTable.AddCell(cell_TypeShipping);

            // The shipping address is the destination for the shipment. It is distinct from the
            // service address printed further down.
            Phrase phrase_shippingAddress = new Phrase("ENDEREÇO PARA ENVIO ", font_Cell_Header);
            phrase_shippingAddress.Add(new Phrase(orderBase.ProductionOrder.ShipmentAddress, font_Cell));
            PdfPCell cell_localInstall = new PdfPCell(phrase_shippingAddress) { Colspan = 2 };
            cell_localInstall.Border = 0;
            cell_localInstall.PaddingBottom = 5;
            headerTable.AddCell(cell_localInstall);

            // The observation row is added only when the caller sets hasObservation. The value
            // itself is not checked, so the caller decides whether an empty observation is still
            // shown.
            if (hasObservation)
            {
                Phrase phrase_Observation = new Phrase("OBSERVAÇÃO PARA ENVIO ", font_Cell_Header);
                phrase_Observation.Add(new Phrase(orderBase.ProductionOrder.ShipmentObservation, font_Cell));
                PdfPCell cell_Observation = new PdfPCell(phrase_Observation) { Colspan = 2 };
                cell_Observation.Border = 0;
                cell_Observation.PaddingBottom = 5;
                headerTable.AddCell(cell_Observation);
            }

            // The service address comes from the order itself, not from its production order.
            Phrase phrase_ServiceAddress = new Phrase("ENDEREÇO DO SERVIÇO ", font_Cell_Header);
            phrase_ServiceAddress.Add(new Phrase(orderBase.Address, font_Cell));
            PdfPCell cell_ServiceAddress = new PdfPCell(phrase_ServiceAddress) { Colspan = 2 };
            cell_ServiceAddress.Border = 0;
            cell_ServiceAddress.PaddingBottom = 5;
            headerTable.AddCell(cell_ServiceAddress);

            // A null expected start leaves the value empty instead of throwing. A present value
            // prints as day/month/year hour:minute on a 24-hour clock.
            Phrase phrase_ExpectedStart = new Phrase("SERVIÇO PREVISTO EM ", font_Cell_Header);
            phrase_ExpectedStart.Add(new Phrase(orderBase.LocalExpectedStartTime?.ToString("dd/MM/yyyy HH:mm") ?? string.Empty, font_Cell));
            PdfPCell cell_ExpectedStart = new PdfPCell(phrase_ExpectedStart) { Colspan = 2 };
            cell_ExpectedStart.Border = 0;
            cell_ExpectedStart.PaddingBottom = 5;
            headerTable.AddCell(cell_ExpectedStart);

            // Invoice keys are joined with a comma and a space, so keys A1 and B2 print as "A1,
            // B2". A null production order or a null invoice collection falls back to an empty
            // list, and the value then prints empty.
            Phrase phrase_Invoices = new Phrase("NOTA FISCAL ", font_Cell_Header);
            phrase_Invoices.Add(new Phrase(
                string.Join(", ",orderBase.ProductionOrder?.Invoices?.Select(x => x.Key) ?? new List<string>()), font_Cell));
            PdfPCell cell_Invoices = new PdfPCell(phrase_Invoices) { Colspan = 2 };
            cell_Invoices.Border = 0;
            cell_Invoices.PaddingBottom = 5;
            headerTable.AddCell(cell_Invoices);

            // The header table is written before products are aggregated, so it sits directly
            // under the top margin on the first page.
            doc.Add(headerTable);

            // Collects one entry per distinct product across all orders, in the order each product
            // is first seen. Quantity counts how many times the product occurs.
            var productsRelease = new List<ProductItemExtension>();
            // Declared outside the loop because it is reused by both passes over the orders.
            ContractTerm contractTerm = null;

            foreach (var orderItem in orders)
            {
                // Reset for every order, so a term found for an earlier order never carries over
                // to an order without a term.
                contractTerm = null;

                // Only orders whose contract has a term consult the contracts list. The contract
                // is matched by Id equal to the order's ContractId, and the term by Code. A null
                // contracts list yields a null term. Otherwise a contract with that Id must be
                // present, because First throws when none matches. When no term code matches,
                // FirstOrDefault gives null and the order falls through to its own Products.
                if (orderItem?.Contract?.Term != null)
                {
                    contractTerm = contracts?
                             .First(x => x.Id == orderItem.Contract.ContractId)?
                             .Terms
                             .FirstOrDefault(l => l.Code == orderItem?.Contract?.Term?.Code);
                }

                // A term with a solution takes priority: its product list drives the counting, and
                // the order's own Products are ignored. An order with neither a solution nor
                // Products adds nothing.
                if (contractTerm?.Solution != null)
                {
                    foreach (var item in contractTerm?.Solution?.Solution.Products)
                    {
                        // Solution products whose code appears in the contract's ExcludeProduct
                        // list are skipped. A null exclusion list excludes nothing.
                        if (orderItem.Contract.ExcludeProduct == null || !orderItem.Contract.ExcludeProduct.Contains(item.Code))
                        {
                            // Solution products are merged by Code. The first occurrence creates
                            // an entry with Quantity 1, copying name, NCM and value. Each later
                            // occurrence adds 1. For example, two orders sharing a solution with
                            // codes 10 and 20 yield two entries, each with Quantity 2.
                            var productRelease = productsRelease.FirstOrDefault(x => x.Code == item.Code);
                            if (productRelease != null)
                                productRelease.Quantity += 1;
                            else
                                productsRelease.Add(new ProductItemExtension
                                {
                                    Code = item.Code,
                                    Name = item.Name,
                                    Ncm = item.Ncm,
                                    Quantity = 1,
                                    Value = item.Value
                                });
                        }
                    }
                }
                else if (orderItem.Products != null)
                {
                    // Products here come as key/value pairs. Only the Key is used, as the product
                    // name, and each pair counts once.
                    foreach (var product in orderItem.Products)
                    {
                        // Fallback products are merged by Name, taken from each Key. New entries
                        // get Quantity 1 and leave Code, Ncm and Value at their defaults.
                        var productRelease = productsRelease.FirstOrDefault(x => x.Name == product.Key);
                        if (productRelease != null)
                            productRelease.Quantity += 1;
                        else
                            productsRelease.Add(new ProductItemExtension
                            {
                                Name = product.Key,
                                Quantity = 1
                            });
                    }
                }
            }

            // Three columns of relative widths 100/300/100 on a locked 540-point width. SetWidths
            // treats the values as proportions, so the 500 total is scaled to 540 points. The
            // centre alignment set in the initializer is replaced by 0, which means left, on the
            // next lines.
            PdfPTable table_Products = new PdfPTable(3) { TotalWidth = 540, LockedWidth = true, HorizontalAlignment = Element.ALIGN_CENTER };
            table_Products.SetWidths(new float[] { 100, 300, 100 });
            table_Products.HorizontalAlignment = 0;
            table_Products.SpacingBefore = 10;
            table_Products.SpacingAfter = 10;

            // The section title goes straight into the document before the table, so it prints
            // above the table. Header cells are centred.
            doc.Add(new Paragraph(new Phrase("PRODUTOS", font_headLine)) { Alignment = Element.ALIGN_CENTER });
            table_Products.AddCell(new PdfPCell(new Phrase("CÓDIGO", font_Cell_Header)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table_Products.AddCell(new PdfPCell(new Phrase("DISCRIMINAÇÃO", font_Cell_Header)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table_Products.AddCell(new PdfPCell(new Phrase("QUANTIDADE", font_Cell_Header)) { HorizontalAlignment = Element.ALIGN_CENTER });
            // Adds one row per aggregated product, in first-seen order. Each row has the code
            // right-aligned, the name, and the quantity right-aligned. Every row adds exactly
            // three cells, so columns stay aligned.
            foreach (var item in productsRelease)
            {
                table_Products.AddCell(new PdfPCell(new Phrase(item.Code.ToString(), font_Cell)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                table_Products.AddCell(new PdfPCell(new Phrase(item.Name, font_Cell)));
                table_Products.AddCell(new PdfPCell(new Phrase(item.Quantity.ToString(), font_Cell)) { HorizontalAlignment = Element.ALIGN_RIGHT });
            }

            // Adding the table writes all of its rows. A table longer than the remaining space
            // continues on the next page.
            doc.Add(table_Products);

            // Uses the same geometry as the product table, so the two tables line up vertically.
            PdfPTable table_Operations = new PdfPTable(3) { TotalWidth = 540, LockedWidth = true, HorizontalAlignment = Element.ALIGN_CENTER };
            table_Operations.SetWidths(new float[] { 100, 300, 100 });
            table_Operations.HorizontalAlignment = 0;
            table_Operations.SpacingBefore = 10;
            table_Operations.SpacingAfter = 10;

            // Fixed operations list. It does not depend on the orders and is identical in every
            // production order.
            doc.Add(new Paragraph(new Phrase("ROTEIRO DE OPERAÇÕES", font_headLine)) { Alignment = Element.ALIGN_CENTER });
            table_Operations.AddCell(new PdfPCell(new Phrase("ORDEM", font_Cell_Header)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table_Operations.AddCell(new PdfPCell(new Phrase("OPERAÇÃO", font_Cell_Header)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table_Operations.AddCell(new PdfPCell(new Phrase("SITUAÇÃO", font_Cell_Header)) { HorizontalAlignment = Element.ALIGN_CENTER });
            // Six operations numbered 1 to 6, added as triples of number, operation text and an
            // empty status cell. The status cells are left blank on the printout. Adding or
            // removing a step requires all three cells, or every following row shifts.
            table_Operations.AddCell(new PdfPCell(new Phrase("1", font_Cell)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table_Operations.AddCell(new PdfPCell(new Phrase("SEPARAR PRODUTO", font_Cell)));
            table_Operations.AddCell(new PdfPCell(new Phrase(string.Empty, font_Cell)));
            table_Operations.AddCell(new PdfPCell(new Phrase("2", font_Cell)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table_Operations.AddCell(new PdfPCell(new Phrase("CONFIGURAR PRODUTO", font_Cell)));
            table_Operations.AddCell(new PdfPCell(new Phrase(string.Empty, font_Cell)));
            table_Operations.AddCell(new PdfPCell(new Phrase("3", font_Cell)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table_Operations.AddCell(new PdfPCell(new Phrase("TESTAR PRODUTO", font_Cell)));
            table_Operations.AddCell(new PdfPCell(new Phrase(string.Empty, font_Cell)));
            table_Operations.AddCell(new PdfPCell(new Phrase("4", font_Cell)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table_Operations.AddCell(new PdfPCell(new Phrase("EMBALAR PRODUTO", font_Cell)));
            table_Operations.AddCell(new PdfPCell(new Phrase(string.Empty, font_Cell)));
            table_Operations.AddCell(new PdfPCell(new Phrase("5", font_Cell)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table_Operations.AddCell(new PdfPCell(new Phrase("EMITIR NOTA FISCAL", font_Cell)));
            table_Operations.AddCell(new PdfPCell(new Phrase(string.Empty, font_Cell)));
            // The final step. Its empty status cell completes the sixth row of three cells.
            table_Operations.AddCell(new PdfPCell(new Phrase("6", font_Cell)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table_Operations.AddCell(new PdfPCell(new Phrase("ENVIAR PRODUTO", font_Cell)));
            table_Operations.AddCell(new PdfPCell(new Phrase(string.Empty, font_Cell)));

            doc.Add(table_Operations);

            // A single full-width column. SetWidths with one value gives that column all 540
            // points.
            PdfPTable table_Orders = new PdfPTable(1) { TotalWidth = 540, LockedWidth = true, HorizontalAlignment = Element.ALIGN_CENTER };
            table_Orders.SetWidths(new float[] { 500 });
            table_Orders.HorizontalAlignment = 0;
            table_Orders.SpacingBefore = 10;
            table_Orders.SpacingAfter = 10;

            // The provider section shows only ProviderFormatted from the first order's production
            // order, left-aligned under a centred title.
            doc.Add(new Paragraph(new Phrase("OPERADORA", font_headLine)) { Alignment = Element.ALIGN_CENTER });
            doc.Add(new Paragraph(new Phrase(orderBase.ProductionOrder.ProviderFormatted, font_Cell)) { Alignment = Element.ALIGN_LEFT, SpacingAfter = 10 });

            // The RFID section appears only when the user has RFID settings. The line joins the
            // frequency text from GetDescription, the protocol, the trigger, the cards per reader,
            // and DriverRestriction rendered as Sim or Não. Vertical bars separate the parts.
            if (user.RfidSetting != null)
            {
                doc.Add(new Paragraph(new Phrase("PADRÃO LEITOR RFID", font_headLine)) { Alignment = Element.ALIGN_CENTER });
                doc.Add(new Paragraph(new Phrase($"Frequência: {user.RfidSetting.Frequency.GetDescription()} | Protocolo: {user.RfidSetting.Protocol} | Acionamento: {user.RfidSetting.Trigger} | Qtde de cartões por leitor: {user.RfidSetting.QuantityOfCardsPerReader} | Restringir motoristas: {(user.RfidSetting.DriverRestriction ? "Sim" : "Não")}", font_Cell)) { Alignment = Element.ALIGN_LEFT, SpacingAfter = 10 });
            }

            // Title for the per-order list that follows.
            doc.Add(new Paragraph(new Phrase("ORDEM DE SERVIÇO", font_headLine)) { Alignment = Element.ALIGN_CENTER });

            // A second pass over the same orders builds one row per order. It repeats the first
            // pass's term lookup, so an order uses solution products here exactly when it did in
            // the product table.
            foreach (var serviceOrder in orders)
            {
                contractTerm = null;

                // Stays empty for an order with neither a term solution nor Products. Such a row
                // then shows only the PRODUTOS label after its number and device.
                string products = string.Empty;

                if (serviceOrder?.Contract?.Term != null)
                {
                    // Same lookup rules as in the first pass: contract by Id, then term by Code. A
                    // missing term falls back to the order's own Products.
                    contractTerm = contracts?
                            .First(x => x.Id == serviceOrder.Contract.ContractId)?
                            .Terms
                            .FirstOrDefault(l => l.Code == serviceOrder.Contract.Term.Code);
                }

                if (contractTerm?.Solution != null)
                {
                    List<string> prod = new List<string>();
                    foreach (var item in contractTerm.Solution.Solution?.Products)
                    {
                        // Applies the same exclusion rule as the first pass, so excluded products
                        // are missing both here and in the totals.
                        if (serviceOrder.Contract.ExcludeProduct == null || !serviceOrder.Contract.ExcludeProduct.Contains(item.Code))
                        {
                            prod.Add(item.Name);
                        }
                    }
                    // Solution-based text puts the solution name in parentheses on its own line,
                    // followed by the included product names. For example, solution Kit with
                    // products A and B gives "(Kit)" then a line break then "A, B". Repeated names
                    // within one order are listed again, not merged.
                    products = "(" + contractTerm.Solution.Solution.Name + ")\n" + string.Join(", ", prod);
                }
                else if (serviceOrder.Products != null)
                {
                    // Fallback text joins the order's product keys with a comma and a space.
                    products = string.Join(", ", serviceOrder.Products?.Select(x => x.Key)) ?? "";
                }

                // Each row shows "Nº", the formatted number, " - ", the device name, a line break,
                // then PRODUTOS and the product text. A 3-point left border marks each row, and 7
                // points of padding surround the text.
                table_Orders.AddCell(new PdfPCell(new Phrase($"Nº{serviceOrder.NumberFormatted} - {serviceOrder.DeviceName}\nPRODUTOS {products}", font_Cell)) { BorderWidthLeft = 3, Padding = 7f});
            }

            // The list is added after all rows are built, so it breaks across pages like the other
            // tables.
            doc.Add(table_Orders);

            // Place-and-date line taken from the first production order's LocalStartTime. It
            // prints the day number, then the month name from the pt-BR culture passed through
            // Captalize, then the year. For example, day 5 of month 3 prints "5 de", then
            // Captalize applied to "março", then "de" and the year. The month name does not depend
            // on the server culture because pt-BR is fixed here.
            doc.Add(new Paragraph(new Phrase($"Londrina (PR), {orderBase.ProductionOrder.LocalStartTime.Day} de {new CultureInfo("pt-BR").DateTimeFormat.GetMonthName(orderBase.ProductionOrder.LocalStartTime.Month).Captalize()} de {orderBase.ProductionOrder.LocalStartTime.Year}", font_Cell)) { SpacingAfter = 40, SpacingBefore = 10 });

            // A rule line with the caption "Solicitante" under it forms a centred signature block.
            // The 40 points after the date line leave room to sign above the rule.
            doc.Add(new Paragraph(new Phrase("____________________________________", font_Cell_Header)) { Alignment = Element.ALIGN_CENTER });
            doc.Add(new Paragraph(new Phrase("Solicitante", font_Cell_Header)) { Alignment = Element.ALIGN_CENTER, SpacingAfter = 40 });



            // CloseStream false stops the writer from closing ms when the document closes. Without
            // it, the returned stream would already be closed and unreadable.
            writer.CloseStream = false;
            // Closing the document finishes the PDF, writing the remaining pages and trailer into
            // ms. It must run before the stream is rewound or returned.
            doc.Close();

            writer.Close();
            // Rewinds to 0 so the caller can read or copy the PDF from the start without seeking
            // first.
            ms.Position = 0;

            return ms;
        }

        /// <summary>
        /// Renders a form for one service order. The top rows hold the client name, user.Document
        /// under the CNPJ label, the device name and the service type. Below come a fifteen-row
        /// vehicle checklist with blank mark and note cells, a legend, a declaration text, the
        /// responsible's name and CPF, a blank installation-place box, the order's observation, and
        /// blank date, technician and technician-CPF lines.
        /// </summary>
        public static MemoryStream Create(Company company, Domain.ServiceOrder orderService, User user)
        {
            // Same setup as ProductionOrder: an in-memory stream, an A4 document with a 75-point
            // top margin, and a writer bound to both before the document opens.
            MemoryStream ms = new MemoryStream();
            Document doc = new Document(PageSize.A4, 30, 30, 75, 20);
            PdfWriter writer = PdfWriter.GetInstance(doc, ms);
            // The title is "Ordem de Serviço -" followed directly by the formatted number, without
            // upper-casing. For example, number 42 gives "Ordem de Serviço -42".
            writer.PageEvent = new Events(company, "Ordem de Serviço -" + orderService.NumberFormatted);

            // The section title font is 14-point bold here, larger than the 12-point titles in
            // ProductionOrder.
            Font font_headLine = FontFactory.GetFont("HELVETICA", 14, Font.BOLD);
            Font font_headCells = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            Font font_Cell = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);


            doc.Open();

            // Four columns of 100/225/75/150, which sum to the locked 550 width, so the widths map
            // straight to points. Each of the three rows is label, value, label, value.
            PdfPTable headerTable = new PdfPTable(4) { TotalWidth = 550, LockedWidth = true };
            float[] widths = { 100, 225, 75, 150 };
            headerTable.SetWidths(widths);
            headerTable.HorizontalAlignment = 0;
            headerTable.SpacingBefore = 5;
            headerTable.SpacingAfter = 5;

            // Borders are set side by side to draw one outer box. Label cells draw left and right
            // lines, value cells draw only a top line, and the last cell of a row draws the right
            // edge. Every row draws top lines, and only the last row draws bottom lines, which
            // closes the box.
            PdfPCell cliente_cell = new PdfPCell(new Phrase("CLIENTE", font_headCells));
            cliente_cell.BorderWidthLeft = 1;
            cliente_cell.BorderWidthRight = 1;
            cliente_cell.BorderWidthBottom = 0;
            cliente_cell.BorderWidthTop = 1;
            cliente_cell.PaddingBottom = 5;
            headerTable.AddCell(cliente_cell);
            // The client name comes from the order, while the CNPJ beside it comes from the user.
            PdfPCell cliente_cellr = new PdfPCell(new Phrase(orderService.UserName, font_Cell));
            cliente_cellr.BorderWidthLeft = 0;
            cliente_cellr.BorderWidthRight = 0;
            cliente_cellr.BorderWidthBottom = 0;
            cliente_cellr.BorderWidthTop = 1;
            cliente_cellr.PaddingBottom = 5;
            headerTable.AddCell(cliente_cellr);
            PdfPCell cliente_cellb = new PdfPCell(new Phrase("CNPJ", font_headCells));
            cliente_cellb.BorderWidthLeft = 1;
            cliente_cellb.BorderWidthRight = 1;
            cliente_cellb.BorderWidthBottom = 0;
            cliente_cellb.BorderWidthTop = 1;
            cliente_cellb.PaddingBottom = 5;
            headerTable.AddCell(cliente_cellb);
            // The CNPJ value is user.Document and ends the row with a right border, because it is
            // the fourth cell.
            PdfPCell cliente_cellc = new PdfPCell(new Phrase(user.Document, font_Cell));
            cliente_cellc.BorderWidthLeft = 0;
            cliente_cellc.BorderWidthRight = 1;
            cliente_cellc.BorderWidthBottom = 0;
            cliente_cellc.BorderWidthTop = 1;
            cliente_cellc.PaddingBottom = 5;
            headerTable.AddCell(cliente_cellc);

            // The vehicle row repeats the client row's border pattern: label boxed at the sides,
            // value open, second label boxed, value closed on the right.
            PdfPCell veiculo_label = new PdfPCell(new Phrase("VEÍCULO", font_headCells));
            veiculo_label.BorderWidthLeft = 1;
            veiculo_label.BorderWidthRight = 1;
            veiculo_label.BorderWidthBottom = 0;
            veiculo_label.BorderWidthTop = 1;
            veiculo_label.PaddingBottom = 5;
            headerTable.AddCell(veiculo_label);
            PdfPCell veiculo_value = new PdfPCell(new Phrase(orderService.DeviceName, font_Cell));
            veiculo_value.BorderWidthLeft = 0;
            veiculo_value.BorderWidthRight = 0;
            veiculo_value.BorderWidthBottom = 0;
            veiculo_value.BorderWidthTop = 1;
            veiculo_value.PaddingBottom = 5;
            headerTable.AddCell(veiculo_value);
            // The serial-number value is an empty phrase, so the field prints blank for writing
            // in.
            PdfPCell serieVeiculo_label = new PdfPCell(new Phrase("Nº DE SÉRIE", font_headCells));
            serieVeiculo_label.BorderWidthLeft = 1;
            serieVeiculo_label.BorderWidthRight = 1;
            serieVeiculo_label.BorderWidthBottom = 0;
            serieVeiculo_label.BorderWidthTop = 1;
            serieVeiculo_label.PaddingBottom = 5;
            headerTable.AddCell(serieVeiculo_label);
            PdfPCell serieVeiculo_value = new PdfPCell(new Phrase("", font_Cell));
            serieVeiculo_value.BorderWidthLeft = 0;
            serieVeiculo_value.BorderWidthRight = 1;
            serieVeiculo_value.BorderWidthBottom = 0;
            serieVeiculo_value.BorderWidthTop = 1;
            serieVeiculo_value.PaddingBottom = 5;
            headerTable.AddCell(serieVeiculo_value);

            // The service-type row is the last header row, so all four of its cells draw bottom
            // borders to close the header box.
            PdfPCell servico_label = new PdfPCell(new Phrase("TIPO DE SERVIÇO", font_headCells));
            servico_label.BorderWidthLeft = 1;
            servico_label.BorderWidthRight = 1;
            servico_label.BorderWidthBottom = 1;
            servico_label.BorderWidthTop = 1;
            servico_label.PaddingBottom = 5;
            headerTable.AddCell(servico_label);
            PdfPCell servico_value = new PdfPCell(new Phrase(orderService.TypeFormatted, font_Cell));
            servico_value.BorderWidthLeft = 0;
            servico_value.BorderWidthRight = 0;
            servico_value.BorderWidthBottom = 1;
            servico_value.BorderWidthTop = 1;
            servico_value.PaddingBottom = 5;
            headerTable.AddCell(servico_value);
            // The last two cells of this row are empty and draw no side lines, so the service type
            // reads as one open area closed only at the right edge.
            PdfPCell servicoNota_label = new PdfPCell(new Phrase("", font_Cell));
            servicoNota_label.BorderWidthLeft = 0;
            servicoNota_label.BorderWidthRight = 0;
            servicoNota_label.BorderWidthBottom = 1;
            servicoNota_label.BorderWidthTop = 1;
            servicoNota_label.PaddingBottom = 5;
            headerTable.AddCell(servicoNota_label);
            PdfPCell servicoNota_value = new PdfPCell(new Phrase("", font_Cell));
            servicoNota_value.BorderWidthLeft = 0;
            servicoNota_value.BorderWidthRight = 1;
            servicoNota_value.BorderWidthBottom = 1;
            servicoNota_value.BorderWidthTop = 1;
            servicoNota_value.PaddingBottom = 5;
            headerTable.AddCell(servicoNota_value);

            // The header table is added before the checklist title, so the title prints between
            // the two tables.
            doc.Add(headerTable);

            doc.Add(new Paragraph(new Phrase("CHECKLIST", font_headLine)) { Alignment = Element.ALIGN_CENTER });

            // Six columns of 45/195/35/35/35/200, summing to 545 and scaled to the locked 550.
            // They hold the item number, the description, the OK, NF and NC marks, and an
            // observation. AddCell fills cells left to right, so every row must add exactly six
            // cells in this order, or later cells shift into the wrong columns.
            PdfPTable orderCheckTable = new PdfPTable(6) { TotalWidth = 550, LockedWidth = true };
            float[] types = { 45, 195, 35, 35, 35, 200 };
            orderCheckTable.SetWidths(types);
            orderCheckTable.HorizontalAlignment = 0;
            orderCheckTable.SpacingBefore = 5;
            orderCheckTable.SpacingAfter = 5;


            // In the header row, ITENS is boxed on both sides and the other five cells draw only a
            // right line, which gives vertical separators between columns. No bottom line is
            // drawn, because the next row's top line closes the header.
            PdfPCell itens_label = new PdfPCell(new Phrase("ITENS", font_headCells));
            itens_label.BorderWidthLeft = 1;
            itens_label.BorderWidthRight = 1;
            itens_label.BorderWidthBottom = 0;
            itens_label.BorderWidthTop = 1;
            itens_label.PaddingBottom = 5;
            orderCheckTable.AddCell(itens_label);
            PdfPCell descri_label = new PdfPCell(new Phrase("DESCRIÇÃO", font_headCells));
            descri_label.BorderWidthLeft = 0;
            descri_label.BorderWidthRight = 1;
            descri_label.BorderWidthBottom = 0;
            descri_label.BorderWidthTop = 1;
            descri_label.PaddingBottom = 5;
            orderCheckTable.AddCell(descri_label);
            PdfPCell ok_label = new PdfPCell(new Phrase("OK", font_headCells));
            ok_label.BorderWidthLeft = 0;
            ok_label.BorderWidthRight = 1;
            ok_label.BorderWidthBottom = 0;
            ok_label.BorderWidthTop = 1;
            ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(ok_label);
            PdfPCell nf_label = new PdfPCell(new Phrase("NF", font_headCells));
            nf_label.BorderWidthLeft = 0;
            nf_label.BorderWidthRight = 1;
            nf_label.BorderWidthBottom = 0;
            nf_label.BorderWidthTop = 1;
            nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(nf_label);
            PdfPCell nc_label = new PdfPCell(new Phrase("NC", font_headCells));
            nc_label.BorderWidthLeft = 0;
            nc_label.BorderWidthRight = 1;
            nc_label.BorderWidthBottom = 0;
            nc_label.BorderWidthTop = 1;
            nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(nc_label);
            PdfPCell obs_label = new PdfPCell(new Phrase("OBSERVAÇÃO", font_headCells));
            obs_label.BorderWidthLeft = 0;
            obs_label.BorderWidthRight = 1;
            obs_label.BorderWidthBottom = 0;
            obs_label.BorderWidthTop = 1;
            obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(obs_label);

            // Each checklist row has a bold two-digit number, a description, and four empty cells
            // for marks and notes. All six cells draw top and right lines, and only the number
            // cell draws a left line, forming the table's left edge.
            PdfPCell r1_label = new PdfPCell(new Phrase("01", font_headCells));
            r1_label.BorderWidthLeft = 1;
            r1_label.BorderWidthRight = 1;
            r1_label.BorderWidthBottom = 0;
            r1_label.BorderWidthTop = 1;
            r1_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1_label);
            PdfPCell r1d_label = new PdfPCell(new Phrase("ALARME DO VEÍCULO", font_Cell));
            r1d_label.BorderWidthLeft = 0;
            r1d_label.BorderWidthRight = 1;
            r1d_label.BorderWidthBottom = 0;
            r1d_label.BorderWidthTop = 1;
            r1d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1d_label);
            PdfPCell r1ok_label = new PdfPCell(new Phrase("", font_Cell));
            r1ok_label.BorderWidthLeft = 0;
            r1ok_label.BorderWidthRight = 1;
            r1ok_label.BorderWidthBottom = 0;
            r1ok_label.BorderWidthTop = 1;
            r1ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1ok_label);
            PdfPCell r1nf_label = new PdfPCell(new Phrase("", font_Cell));
            r1nf_label.BorderWidthLeft = 0;
            r1nf_label.BorderWidthRight = 1;
            r1nf_label.BorderWidthBottom = 0;
            r1nf_label.BorderWidthTop = 1;
            r1nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1nf_label);
            PdfPCell r1nc_label = new PdfPCell(new Phrase("", font_Cell));
            r1nc_label.BorderWidthLeft = 0;
            r1nc_label.BorderWidthRight = 1;
            r1nc_label.BorderWidthBottom = 0;
            r1nc_label.BorderWidthTop = 1;
            r1nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1nc_label);
            PdfPCell r1obs_label = new PdfPCell(new Phrase("", font_Cell));
            r1obs_label.BorderWidthLeft = 0;
            r1obs_label.BorderWidthRight = 1;
            r1obs_label.BorderWidthBottom = 0;
            r1obs_label.BorderWidthTop = 1;
            r1obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1obs_label);

            PdfPCell r2_label = new PdfPCell(new Phrase("02", font_headCells));
            r2_label.BorderWidthLeft = 1;
            r2_label.BorderWidthRight = 1;
            r2_label.BorderWidthBottom = 0;
            r2_label.BorderWidthTop = 1;
            r2_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r2_label);
            PdfPCell r2d_label = new PdfPCell(new Phrase("AR CONDICIONADO", font_Cell));
            r2d_label.BorderWidthLeft = 0;
            r2d_label.BorderWidthRight = 1;
            r2d_label.BorderWidthBottom = 0;
            r2d_label.BorderWidthTop = 1;
            r2d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r2d_label);
            PdfPCell r2ok_label = new PdfPCell(new Phrase("", font_Cell));
            r2ok_label.BorderWidthLeft = 0;
            r2ok_label.BorderWidthRight = 1;
            r2ok_label.BorderWidthBottom = 0;
            r2ok_label.BorderWidthTop = 1;
            r2ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r2ok_label);
            PdfPCell r2nf_label = new PdfPCell(new Phrase("", font_Cell));
            r2nf_label.BorderWidthLeft = 0;
            r2nf_label.BorderWidthRight = 1;
            r2nf_label.BorderWidthBottom = 0;
            r2nf_label.BorderWidthTop = 1;
            r2nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r2nf_label);
            PdfPCell r2nc_label = new PdfPCell(new Phrase("", font_Cell));
            r2nc_label.BorderWidthLeft = 0;
            r2nc_label.BorderWidthRight = 1;
            r2nc_label.BorderWidthBottom = 0;
            r2nc_label.BorderWidthTop = 1;
            r2nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r2nc_label);
            PdfPCell r2obs_label = new PdfPCell(new Phrase("", font_Cell));
            r2obs_label.BorderWidthLeft = 0;
            r2obs_label.BorderWidthRight = 1;
            r2obs_label.BorderWidthBottom = 0;
            r2obs_label.BorderWidthTop = 1;
            r2obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r2obs_label);

            PdfPCell r1b_label = new PdfPCell(new Phrase("01", font_headCells));
            r1b_label.BorderWidthLeft = 1;
            r1b_label.BorderWidthRight = 1;
            r1b_label.BorderWidthBottom = 0;
            r1b_label.BorderWidthTop = 1;
            r1b_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1b_label);
            PdfPCell r1bd_label = new PdfPCell(new Phrase("ALARME DO VEÍCULO", font_Cell));
            r1bd_label.BorderWidthLeft = 0;
            r1bd_label.BorderWidthRight = 1;
            r1bd_label.BorderWidthBottom = 0;
            r1bd_label.BorderWidthTop = 1;
            r1bd_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1bd_label);
            PdfPCell r1bok_label = new PdfPCell(new Phrase("", font_Cell));
            r1bok_label.BorderWidthLeft = 0;
            r1bok_label.BorderWidthRight = 1;
            r1bok_label.BorderWidthBottom = 0;
            r1bok_label.BorderWidthTop = 1;
            r1bok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1bok_label);
            PdfPCell r1bnf_label = new PdfPCell(new Phrase("", font_Cell));
            r1bnf_label.BorderWidthLeft = 0;
            r1bnf_label.BorderWidthRight = 1;
            r1bnf_label.BorderWidthBottom = 0;
            r1bnf_label.BorderWidthTop = 1;
            r1bnf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1bnf_label);
            PdfPCell r1bnc_label = new PdfPCell(new Phrase("", font_Cell));
            r1bnc_label.BorderWidthLeft = 0;
            r1bnc_label.BorderWidthRight = 1;
            r1bnc_label.BorderWidthBottom = 0;
            r1bnc_label.BorderWidthTop = 1;
            r1bnc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1bnc_label);
            PdfPCell r1bobs_label = new PdfPCell(new Phrase("", font_Cell));
            r1bobs_label.BorderWidthLeft = 0;
            r1bobs_label.BorderWidthRight = 1;
            r1bobs_label.BorderWidthBottom = 0;
            r1bobs_label.BorderWidthTop = 1;
            r1bobs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r1bobs_label);

            PdfPCell r3_label = new PdfPCell(new Phrase("03", font_headCells));
            r3_label.BorderWidthLeft = 1;
            r3_label.BorderWidthRight = 1;
            r3_label.BorderWidthBottom = 0;
            r3_label.BorderWidthTop = 1;
            r3_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r3_label);
            PdfPCell r3d_label = new PdfPCell(new Phrase("BUZINA", font_Cell));
            r3d_label.BorderWidthLeft = 0;
            r3d_label.BorderWidthRight = 1;
            r3d_label.BorderWidthBottom = 0;
            r3d_label.BorderWidthTop = 1;
            r3d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r3d_label);
            PdfPCell r3ok_label = new PdfPCell(new Phrase("", font_Cell));
            r3ok_label.BorderWidthLeft = 0;
            r3ok_label.BorderWidthRight = 1;
            r3ok_label.BorderWidthBottom = 0;
            r3ok_label.BorderWidthTop = 1;
            r3ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r3ok_label);
            PdfPCell r3nf_label = new PdfPCell(new Phrase("", font_Cell));
            r3nf_label.BorderWidthLeft = 0;
            r3nf_label.BorderWidthRight = 1;
            r3nf_label.BorderWidthBottom = 0;
            r3nf_label.BorderWidthTop = 1;
            r3nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r3nf_label);
            PdfPCell r3nc_label = new PdfPCell(new Phrase("", font_Cell));
            r3nc_label.BorderWidthLeft = 0;
            r3nc_label.BorderWidthRight = 1;
            r3nc_label.BorderWidthBottom = 0;
            r3nc_label.BorderWidthTop = 1;
            r3nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r3nc_label);
            PdfPCell r3obs_label = new PdfPCell(new Phrase("", font_Cell));
            r3obs_label.BorderWidthLeft = 0;
            r3obs_label.BorderWidthRight = 1;
            r3obs_label.BorderWidthBottom = 0;
            r3obs_label.BorderWidthTop = 1;
            r3obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r3obs_label);

            PdfPCell r4_label = new PdfPCell(new Phrase("04", font_headCells));
            r4_label.BorderWidthLeft = 1;
            r4_label.BorderWidthRight = 1;
            r4_label.BorderWidthBottom = 0;
            r4_label.BorderWidthTop = 1;
            r4_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r4_label);
            PdfPCell r4d_label = new PdfPCell(new Phrase("FARÓIS", font_Cell));
            r4d_label.BorderWidthLeft = 0;
            r4d_label.BorderWidthRight = 1;
            r4d_label.BorderWidthBottom = 0;
            r4d_label.BorderWidthTop = 1;
            r4d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r4d_label);
            PdfPCell r4ok_label = new PdfPCell(new Phrase("", font_Cell));
            r4ok_label.BorderWidthLeft = 0;
            r4ok_label.BorderWidthRight = 1;
            r4ok_label.BorderWidthBottom = 0;
            r4ok_label.BorderWidthTop = 1;
            r4ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r4ok_label);
            PdfPCell r4nf_label = new PdfPCell(new Phrase("", font_Cell));
            r4nf_label.BorderWidthLeft = 0;
            r4nf_label.BorderWidthRight = 1;
            r4nf_label.BorderWidthBottom = 0;
            r4nf_label.BorderWidthTop = 1;
            r4nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r4nf_label);
            PdfPCell r4nc_label = new PdfPCell(new Phrase("", font_Cell));
            r4nc_label.BorderWidthLeft = 0;
            r4nc_label.BorderWidthRight = 1;
            r4nc_label.BorderWidthBottom = 0;
            r4nc_label.BorderWidthTop = 1;
            r4nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r4nc_label);
            PdfPCell r4obs_label = new PdfPCell(new Phrase("", font_Cell));
            r4obs_label.BorderWidthLeft = 0;
            r4obs_label.BorderWidthRight = 1;
            r4obs_label.BorderWidthBottom = 0;
            r4obs_label.BorderWidthTop = 1;
            r4obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r4obs_label);

            PdfPCell r5_label = new PdfPCell(new Phrase("05", font_headCells));
            r5_label.BorderWidthLeft = 1;
            r5_label.BorderWidthRight = 1;
            r5_label.BorderWidthBottom = 0;
            r5_label.BorderWidthTop = 1;
            r5_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r5_label);
            PdfPCell r5d_label = new PdfPCell(new Phrase("INDICADORES DE PAINEL", font_Cell));
            r5d_label.BorderWidthLeft = 0;
            r5d_label.BorderWidthRight = 1;
            r5d_label.BorderWidthBottom = 0;
            r5d_label.BorderWidthTop = 1;
            r5d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r5d_label);
            PdfPCell r5ok_label = new PdfPCell(new Phrase("", font_Cell));
            r5ok_label.BorderWidthLeft = 0;
            r5ok_label.BorderWidthRight = 1;
            r5ok_label.BorderWidthBottom = 0;
            r5ok_label.BorderWidthTop = 1;
            r5ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r5ok_label);
            PdfPCell r5nf_label = new PdfPCell(new Phrase("", font_Cell));
            r5nf_label.BorderWidthLeft = 0;
            r5nf_label.BorderWidthRight = 1;
            r5nf_label.BorderWidthBottom = 0;
            r5nf_label.BorderWidthTop = 1;
            r5nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r5nf_label);
            PdfPCell r5nc_label = new PdfPCell(new Phrase("", font_Cell));
            r5nc_label.BorderWidthLeft = 0;
            r5nc_label.BorderWidthRight = 1;
            r5nc_label.BorderWidthBottom = 0;
            r5nc_label.BorderWidthTop = 1;
            r5nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r5nc_label);
            PdfPCell r5obs_label = new PdfPCell(new Phrase("", font_Cell));
            r5obs_label.BorderWidthLeft = 0;
            r5obs_label.BorderWidthRight = 1;
            r5obs_label.BorderWidthBottom = 0;
            r5obs_label.BorderWidthTop = 1;
            r5obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r5obs_label);

            PdfPCell r6_label = new PdfPCell(new Phrase("06", font_headCells));
            r6_label.BorderWidthLeft = 1;
            r6_label.BorderWidthRight = 1;
            r6_label.BorderWidthBottom = 0;
            r6_label.BorderWidthTop = 1;
            r6_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r6_label);
            PdfPCell r6d_label = new PdfPCell(new Phrase("LANTERNAS DIANTEIRAS", font_Cell));
            r6d_label.BorderWidthLeft = 0;
            r6d_label.BorderWidthRight = 1;
            r6d_label.BorderWidthBottom = 0;
            r6d_label.BorderWidthTop = 1;
            r6d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r6d_label);
            PdfPCell r6ok_label = new PdfPCell(new Phrase("", font_Cell));
            r6ok_label.BorderWidthLeft = 0;
            r6ok_label.BorderWidthRight = 1;
            r6ok_label.BorderWidthBottom = 0;
            r6ok_label.BorderWidthTop = 1;
            r6ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r6ok_label);
            PdfPCell r6nf_label = new PdfPCell(new Phrase("", font_Cell));
            r6nf_label.BorderWidthLeft = 0;
            r6nf_label.BorderWidthRight = 1;
            r6nf_label.BorderWidthBottom = 0;
            r6nf_label.BorderWidthTop = 1;
            r6nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r6nf_label);
            PdfPCell r6nc_label = new PdfPCell(new Phrase("", font_Cell));
            r6nc_label.BorderWidthLeft = 0;
            r6nc_label.BorderWidthRight = 1;
            r6nc_label.BorderWidthBottom = 0;
            r6nc_label.BorderWidthTop = 1;
            r6nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r6nc_label);
            PdfPCell r6obs_label = new PdfPCell(new Phrase("", font_Cell));
            r6obs_label.BorderWidthLeft = 0;
            r6obs_label.BorderWidthRight = 1;
            r6obs_label.BorderWidthBottom = 0;
            r6obs_label.BorderWidthTop = 1;
            r6obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r6obs_label);

            PdfPCell r7_label = new PdfPCell(new Phrase("07", font_headCells));
            r7_label.BorderWidthLeft = 1;
            r7_label.BorderWidthRight = 1;
            r7_label.BorderWidthBottom = 0;
            r7_label.BorderWidthTop = 1;
            r7_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r7_label);
            PdfPCell r7d_label = new PdfPCell(new Phrase("LANTERNAS TRASEIRAS", font_Cell));
            r7d_label.BorderWidthLeft = 0;
            r7d_label.BorderWidthRight = 1;
            r7d_label.BorderWidthBottom = 0;
            r7d_label.BorderWidthTop = 1;
            r7d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r7d_label);
            PdfPCell r7ok_label = new PdfPCell(new Phrase("", font_Cell));
            r7ok_label.BorderWidthLeft = 0;
            r7ok_label.BorderWidthRight = 1;
            r7ok_label.BorderWidthBottom = 0;
            r7ok_label.BorderWidthTop = 1;
            r7ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r7ok_label);
            PdfPCell r7nf_label = new PdfPCell(new Phrase("", font_Cell));
            r7nf_label.BorderWidthLeft = 0;
            r7nf_label.BorderWidthRight = 1;
            r7nf_label.BorderWidthBottom = 0;
            r7nf_label.BorderWidthTop = 1;
            r7nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r7nf_label);
            PdfPCell r7nc_label = new PdfPCell(new Phrase("", font_Cell));
            r7nc_label.BorderWidthLeft = 0;
            r7nc_label.BorderWidthRight = 1;
            r7nc_label.BorderWidthBottom = 0;
            r7nc_label.BorderWidthTop = 1;
            r7nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r7nc_label);
            PdfPCell r7obs_label = new PdfPCell(new Phrase("", font_Cell));
            r7obs_label.BorderWidthLeft = 0;
            r7obs_label.BorderWidthRight = 1;
            r7obs_label.BorderWidthBottom = 0;
            r7obs_label.BorderWidthTop = 1;
            r7obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r7obs_label);

            PdfPCell r8_label = new PdfPCell(new Phrase("08", font_headCells));
            r8_label.BorderWidthLeft = 1;
            r8_label.BorderWidthRight = 1;
            r8_label.BorderWidthBottom = 0;
            r8_label.BorderWidthTop = 1;
            r8_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r8_label);
            PdfPCell r8d_label = new PdfPCell(new Phrase("LIMPADOR DE PARA-BRISA", font_Cell));
            r8d_label.BorderWidthLeft = 0;
            r8d_label.BorderWidthRight = 1;
            r8d_label.BorderWidthBottom = 0;
            r8d_label.BorderWidthTop = 1;
            r8d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r8d_label);
            PdfPCell r8ok_label = new PdfPCell(new Phrase("", font_Cell));
            r8ok_label.BorderWidthLeft = 0;
            r8ok_label.BorderWidthRight = 1;
            r8ok_label.BorderWidthBottom = 0;
            r8ok_label.BorderWidthTop = 1;
            r8ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r8ok_label);
            PdfPCell r8nf_label = new PdfPCell(new Phrase("", font_Cell));
            r8nf_label.BorderWidthLeft = 0;
            r8nf_label.BorderWidthRight = 1;
            r8nf_label.BorderWidthBottom = 0;
            r8nf_label.BorderWidthTop = 1;
            r8nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r8nf_label);
            PdfPCell r8nc_label = new PdfPCell(new Phrase("", font_Cell));
            r8nc_label.BorderWidthLeft = 0;
            r8nc_label.BorderWidthRight = 1;
            r8nc_label.BorderWidthBottom = 0;
            r8nc_label.BorderWidthTop = 1;
            r8nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r8nc_label);
            PdfPCell r8obs_label = new PdfPCell(new Phrase("", font_Cell));
            r8obs_label.BorderWidthLeft = 0;
            r8obs_label.BorderWidthRight = 1;
            r8obs_label.BorderWidthBottom = 0;
            r8obs_label.BorderWidthTop = 1;
            r8obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r8obs_label);

            PdfPCell r9_label = new PdfPCell(new Phrase("09", font_headCells));
            r9_label.BorderWidthLeft = 1;
            r9_label.BorderWidthRight = 1;
            r9_label.BorderWidthBottom = 0;
            r9_label.BorderWidthTop = 1;
            r9_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r9_label);
            PdfPCell r9d_label = new PdfPCell(new Phrase("LUZ DE FREIO", font_Cell));
            r9d_label.BorderWidthLeft = 0;
            r9d_label.BorderWidthRight = 1;
            r9d_label.BorderWidthBottom = 0;
            r9d_label.BorderWidthTop = 1;
            r9d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r9d_label);
            PdfPCell r9ok_label = new PdfPCell(new Phrase("", font_Cell));
            r9ok_label.BorderWidthLeft = 0;
            r9ok_label.BorderWidthRight = 1;
            r9ok_label.BorderWidthBottom = 0;
            r9ok_label.BorderWidthTop = 1;
            r9ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r9ok_label);
            PdfPCell r9nf_label = new PdfPCell(new Phrase("", font_Cell));
            r9nf_label.BorderWidthLeft = 0;
            r9nf_label.BorderWidthRight = 1;
            r9nf_label.BorderWidthBottom = 0;
            r9nf_label.BorderWidthTop = 1;
            r9nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r9nf_label);
            PdfPCell r9nc_label = new PdfPCell(new Phrase("", font_Cell));
            r9nc_label.BorderWidthLeft = 0;
            r9nc_label.BorderWidthRight = 1;
            r9nc_label.BorderWidthBottom = 0;
            r9nc_label.BorderWidthTop = 1;
            r9nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r9nc_label);
            PdfPCell r9obs_label = new PdfPCell(new Phrase("", font_Cell));
            r9obs_label.BorderWidthLeft = 0;
            r9obs_label.BorderWidthRight = 1;
            r9obs_label.BorderWidthBottom = 0;
            r9obs_label.BorderWidthTop = 1;
            r9obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r9obs_label);

            PdfPCell r10_label = new PdfPCell(new Phrase("10", font_headCells));
            r10_label.BorderWidthLeft = 1;
            r10_label.BorderWidthRight = 1;
            r10_label.BorderWidthBottom = 0;
            r10_label.BorderWidthTop = 1;
            r10_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r10_label);
            PdfPCell r10d_label = new PdfPCell(new Phrase("ALARME DO VEÍCULO", font_Cell));
            r10d_label.BorderWidthLeft = 0;
            r10d_label.BorderWidthRight = 1;
            r10d_label.BorderWidthBottom = 0;
            r10d_label.BorderWidthTop = 1;
            r10d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r10d_label);
            PdfPCell r10ok_label = new PdfPCell(new Phrase("", font_Cell));
            r10ok_label.BorderWidthLeft = 0;
            r10ok_label.BorderWidthRight = 1;
            r10ok_label.BorderWidthBottom = 0;
            r10ok_label.BorderWidthTop = 1;
            r10ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r10ok_label);
            PdfPCell r10nf_label = new PdfPCell(new Phrase("", font_Cell));
            r10nf_label.BorderWidthLeft = 0;
            r10nf_label.BorderWidthRight = 1;
            r10nf_label.BorderWidthBottom = 0;
            r10nf_label.BorderWidthTop = 1;
            r10nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r10nf_label);
            PdfPCell r10nc_label = new PdfPCell(new Phrase("", font_Cell));
            r10nc_label.BorderWidthLeft = 0;
            r10nc_label.BorderWidthRight = 1;
            r10nc_label.BorderWidthBottom = 0;
            r10nc_label.BorderWidthTop = 1;
            r10nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r10nc_label);
            PdfPCell r10obs_label = new PdfPCell(new Phrase("", font_Cell));
            r10obs_label.BorderWidthLeft = 0;
            r10obs_label.BorderWidthRight = 1;
            r10obs_label.BorderWidthBottom = 0;
            r10obs_label.BorderWidthTop = 1;
            r10obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r10obs_label);

            PdfPCell r11_label = new PdfPCell(new Phrase("11", font_headCells));
            r11_label.BorderWidthLeft = 1;
            r11_label.BorderWidthRight = 1;
            r11_label.BorderWidthBottom = 0;
            r11_label.BorderWidthTop = 1;
            r11_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r11_label);
            PdfPCell r11d_label = new PdfPCell(new Phrase("MOTO DE PARTIDA", font_Cell));
            r11d_label.BorderWidthLeft = 0;
            r11d_label.BorderWidthRight = 1;
            r11d_label.BorderWidthBottom = 0;
            r11d_label.BorderWidthTop = 1;
            r11d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r11d_label);
            PdfPCell r11ok_label = new PdfPCell(new Phrase("", font_Cell));
            r11ok_label.BorderWidthLeft = 0;
            r11ok_label.BorderWidthRight = 1;
            r11ok_label.BorderWidthBottom = 0;
            r11ok_label.BorderWidthTop = 1;
            r11ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r11ok_label);
            PdfPCell r11nf_label = new PdfPCell(new Phrase("", font_Cell));
            r11nf_label.BorderWidthLeft = 0;
            r11nf_label.BorderWidthRight = 1;
            r11nf_label.BorderWidthBottom = 0;
            r11nf_label.BorderWidthTop = 1;
            r11nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r11nf_label);
            PdfPCell r11nc_label = new PdfPCell(new Phrase("", font_Cell));
            r11nc_label.BorderWidthLeft = 0;
            r11nc_label.BorderWidthRight = 1;
            r11nc_label.BorderWidthBottom = 0;
            r11nc_label.BorderWidthTop = 1;
            r11nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r11nc_label);
            PdfPCell r11obs_label = new PdfPCell(new Phrase("", font_Cell));
            r11obs_label.BorderWidthLeft = 0;
            r11obs_label.BorderWidthRight = 1;
            r11obs_label.BorderWidthBottom = 0;
            r11obs_label.BorderWidthTop = 1;
            r11obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r11obs_label);

            PdfPCell r12_label = new PdfPCell(new Phrase("12", font_headCells));
            r12_label.BorderWidthLeft = 1;
            r12_label.BorderWidthRight = 1;
            r12_label.BorderWidthBottom = 0;
            r12_label.BorderWidthTop = 1;
            r12_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r12_label);
            PdfPCell r12d_label = new PdfPCell(new Phrase("PAINEL", font_Cell));
            r12d_label.BorderWidthLeft = 0;
            r12d_label.BorderWidthRight = 1;
            r12d_label.BorderWidthBottom = 0;
            r12d_label.BorderWidthTop = 1;
            r12d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r12d_label);
            PdfPCell r12ok_label = new PdfPCell(new Phrase("", font_Cell));
            r12ok_label.BorderWidthLeft = 0;
            r12ok_label.BorderWidthRight = 1;
            r12ok_label.BorderWidthBottom = 0;
            r12ok_label.BorderWidthTop = 1;
            r12ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r12ok_label);
            PdfPCell r12nf_label = new PdfPCell(new Phrase("", font_Cell));
            r12nf_label.BorderWidthLeft = 0;
            r12nf_label.BorderWidthRight = 1;
            r12nf_label.BorderWidthBottom = 0;
            r12nf_label.BorderWidthTop = 1;
            r12nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r12nf_label);
            PdfPCell r12nc_label = new PdfPCell(new Phrase("", font_Cell));
            r12nc_label.BorderWidthLeft = 0;
            r12nc_label.BorderWidthRight = 1;
            r12nc_label.BorderWidthBottom = 0;
            r12nc_label.BorderWidthTop = 1;
            r12nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r12nc_label);
            PdfPCell r12obs_label = new PdfPCell(new Phrase("", font_Cell));
            r12obs_label.BorderWidthLeft = 0;
            r12obs_label.BorderWidthRight = 1;
            r12obs_label.BorderWidthBottom = 0;
            r12obs_label.BorderWidthTop = 1;
            r12obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r12obs_label);

            PdfPCell r13_label = new PdfPCell(new Phrase("13", font_headCells));
            r13_label.BorderWidthLeft = 1;
            r13_label.BorderWidthRight = 1;
            r13_label.BorderWidthBottom = 0;
            r13_label.BorderWidthTop = 1;
            r13_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r13_label);
            PdfPCell r13d_label = new PdfPCell(new Phrase("SOM", font_Cell));
            r13d_label.BorderWidthLeft = 0;
            r13d_label.BorderWidthRight = 1;
            r13d_label.BorderWidthBottom = 0;
            r13d_label.BorderWidthTop = 1;
            r13d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r13d_label);
            PdfPCell r13ok_label = new PdfPCell(new Phrase("", font_Cell));
            r13ok_label.BorderWidthLeft = 0;
            r13ok_label.BorderWidthRight = 1;
            r13ok_label.BorderWidthBottom = 0;
            r13ok_label.BorderWidthTop = 1;
            r13ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r13ok_label);
            PdfPCell r13nf_label = new PdfPCell(new Phrase("", font_Cell));
            r13nf_label.BorderWidthLeft = 0;
            r13nf_label.BorderWidthRight = 1;
            r13nf_label.BorderWidthBottom = 0;
            r13nf_label.BorderWidthTop = 1;
            r13nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r13nf_label);
            PdfPCell r13nc_label = new PdfPCell(new Phrase("", font_Cell));
            r13nc_label.BorderWidthLeft = 0;
            r13nc_label.BorderWidthRight = 1;
            r13nc_label.BorderWidthBottom = 0;
            r13nc_label.BorderWidthTop = 1;
            r13nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r13nc_label);
            PdfPCell r13obs_label = new PdfPCell(new Phrase("", font_Cell));
            r13obs_label.BorderWidthLeft = 0;
            r13obs_label.BorderWidthRight = 1;
            r13obs_label.BorderWidthBottom = 0;
            r13obs_label.BorderWidthTop = 1;
            r13obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r13obs_label);

            PdfPCell r14_label = new PdfPCell(new Phrase("14", font_headCells));
            r14_label.BorderWidthLeft = 1;
            r14_label.BorderWidthRight = 1;
            r14_label.BorderWidthBottom = 0;
            r14_label.BorderWidthTop = 1;
            r14_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r14_label);
            PdfPCell r14d_label = new PdfPCell(new Phrase("TACÓGRAFO", font_Cell));
            r14d_label.BorderWidthLeft = 0;
            r14d_label.BorderWidthRight = 1;
            r14d_label.BorderWidthBottom = 0;
            r14d_label.BorderWidthTop = 1;
            r14d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r14d_label);
            PdfPCell r14ok_label = new PdfPCell(new Phrase("", font_Cell));
            r14ok_label.BorderWidthLeft = 0;
            r14ok_label.BorderWidthRight = 1;
            r14ok_label.BorderWidthBottom = 0;
            r14ok_label.BorderWidthTop = 1;
            r14ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r14ok_label);
            PdfPCell r14nf_label = new PdfPCell(new Phrase("", font_Cell));
            r14nf_label.BorderWidthLeft = 0;
            r14nf_label.BorderWidthRight = 1;
            r14nf_label.BorderWidthBottom = 0;
            r14nf_label.BorderWidthTop = 1;
            r14nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r14nf_label);
            PdfPCell r14nc_label = new PdfPCell(new Phrase("", font_Cell));
            r14nc_label.BorderWidthLeft = 0;
            r14nc_label.BorderWidthRight = 1;
            r14nc_label.BorderWidthBottom = 0;
            r14nc_label.BorderWidthTop = 1;
            r14nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r14nc_label);
            PdfPCell r14obs_label = new PdfPCell(new Phrase("", font_Cell));
            r14obs_label.BorderWidthLeft = 0;
            r14obs_label.BorderWidthRight = 1;
            r14obs_label.BorderWidthBottom = 0;
            r14obs_label.BorderWidthTop = 1;
            r14obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r14obs_label);

            // Only the last row draws bottom lines, which closes the checklist grid.
            PdfPCell r15_label = new PdfPCell(new Phrase("15", font_headCells));
            r15_label.BorderWidthLeft = 1;
            r15_label.BorderWidthRight = 1;
            r15_label.BorderWidthBottom = 1;
            r15_label.BorderWidthTop = 1;
            r15_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r15_label);
            PdfPCell r15d_label = new PdfPCell(new Phrase("VIDRO ELÉTRICO", font_Cell));
            r15d_label.BorderWidthLeft = 0;
            r15d_label.BorderWidthRight = 1;
            r15d_label.BorderWidthBottom = 1;
            r15d_label.BorderWidthTop = 1;
            r15d_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r15d_label);
            PdfPCell r15ok_label = new PdfPCell(new Phrase("", font_Cell));
            r15ok_label.BorderWidthLeft = 0;
            r15ok_label.BorderWidthRight = 1;
            r15ok_label.BorderWidthBottom = 1;
            r15ok_label.BorderWidthTop = 1;
            r15ok_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r15ok_label);
            PdfPCell r15nf_label = new PdfPCell(new Phrase("", font_Cell));
            r15nf_label.BorderWidthLeft = 0;
            r15nf_label.BorderWidthRight = 1;
            r15nf_label.BorderWidthBottom = 1;
            r15nf_label.BorderWidthTop = 1;
            r15nf_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r15nf_label);
            PdfPCell r15nc_label = new PdfPCell(new Phrase("", font_Cell));
            r15nc_label.BorderWidthLeft = 0;
            r15nc_label.BorderWidthRight = 1;
            r15nc_label.BorderWidthBottom = 1;
            r15nc_label.BorderWidthTop = 1;
            r15nc_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r15nc_label);
            PdfPCell r15obs_label = new PdfPCell(new Phrase("", font_Cell));
            r15obs_label.BorderWidthLeft = 0;
            r15obs_label.BorderWidthRight = 1;
            r15obs_label.BorderWidthBottom = 1;
            r15obs_label.BorderWidthTop = 1;
            r15obs_label.PaddingBottom = 5;
            orderCheckTable.AddCell(r15obs_label);

            // Fifteen rows of six cells plus the header row are written here as one table.
            doc.Add(orderCheckTable);

            // Legend table with three borderless columns of 165 each. They total 495 and are
            // scaled to the locked 500. It explains the meaning of the OK, NF and NC column
            // headings.
            PdfPTable table_descript = new PdfPTable(3) { TotalWidth = 500, LockedWidth = true };
            float[] types2 = { 165, 165, 165 };
            table_descript.SetWidths(types2);
            table_descript.HorizontalAlignment = 0;
            table_descript.SpacingBefore = 5;
            table_descript.SpacingAfter = 5;

            // Each legend cell is borderless, with the same 5-point bottom padding used across the
            // form.
            PdfPCell d1 = new PdfPCell(new Phrase("OK = FUNCIONA", font_Cell));
            d1.Border = 0;
            d1.PaddingBottom = 5;
            table_descript.AddCell(d1);
            PdfPCell d2 = new PdfPCell(new Phrase("NF = NÃO FUNCIONA", font_Cell));
            d2.Border = 0;
            d2.PaddingBottom = 5;
            table_descript.AddCell(d2);
            PdfPCell d3 = new PdfPCell(new Phrase("NC = NADA CONSTA", font_Cell));
            d3.Border = 0;
            d3.PaddingBottom = 5;
            table_descript.AddCell(d3);



            doc.Add(table_descript);

            // A single borderless 500-point column holds the declaration text. The text wraps
            // inside the cell, so its height follows its length.
            PdfPTable table_message = new PdfPTable(1) { TotalWidth = 500, LockedWidth = true };
            float[] types4 = { 500 };
            table_message.SetWidths(types4);
            table_message.HorizontalAlignment = 0;
            table_message.SpacingBefore = 5;
            table_message.SpacingAfter = 5;

            // The declaration is printed verbatim in normal 10-point type, starting with an
            // asterisk.
            PdfPCell de1 = new PdfPCell(new Phrase("* O CLIENTE NESTE ATO, OU QUEM LHE FAÇA AS VEZES AGINDO EM NOME DAQUELE, DECLARA PARA TODO E QUALQUER EFEITO QUE APÓS A INSTALAÇÃO ORA EFETIVA, O VEÍCULO ENCONTRA-SE EM IDÊNTICAS CONDIÇÕES AS QUAIS PREVIAMENTE FOI RECEBIDO PARA ESSE FIM.", font_Cell));
            de1.Border = 0;
            de1.PaddingBottom = 5;
            table_message.AddCell(de1);

            doc.Add(table_message);

            // Two columns of 150/350. Each row has a borderless bold label and a value cell that
            // draws only a bottom line, so the responsible's name and CPF appear over an
            // underline.
            PdfPTable table_responsible = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
            float[] types3 = { 150, 350 };
            table_responsible.SetWidths(types3);
            table_responsible.HorizontalAlignment = 0;
            table_responsible.SpacingBefore = 5;
            table_responsible.SpacingAfter = 5;

            PdfPCell name = new PdfPCell(new Phrase("NOME DO RESPONSÁVEL", font_headCells));
            name.Border = 0;
            name.PaddingBottom = 5;
            table_responsible.AddCell(name);
            // ResponsibleName and ResponsibleDocument come from the order. When they are empty,
            // the underline is still drawn for filling in.
            PdfPCell nameValue = new PdfPCell(new Phrase(orderService.ResponsibleName, font_Cell));
            nameValue.BorderWidthLeft = 0;
            nameValue.BorderWidthRight = 0;
            nameValue.BorderWidthBottom = 1;
            nameValue.BorderWidthTop = 0;
            nameValue.PaddingBottom = 5;
            table_responsible.AddCell(nameValue);

            PdfPCell docu = new PdfPCell(new Phrase("CPF DO RESPONSÁVEL", font_headCells));
            docu.Border = 0;
            docu.PaddingBottom = 5;
            table_responsible.AddCell(docu);
            PdfPCell docuValue = new PdfPCell(new Phrase(orderService.ResponsibleDocument, font_Cell));
            docuValue.BorderWidthLeft = 0;
            docuValue.BorderWidthRight = 0;
            docuValue.BorderWidthBottom = 1;
            docuValue.BorderWidthTop = 0;
            docuValue.PaddingBottom = 5;
            table_responsible.AddCell(docuValue);

            doc.Add(table_responsible);

            // Single-column block in which borderless titles alternate with fully boxed cells of
            // fixed 50-point height. FixedHeight keeps each box at 50 points whatever its content,
            // so a long observation does not make the box taller.
            PdfPTable table_installation_place = new PdfPTable(1) { TotalWidth = 500, LockedWidth = true };
            float[] types5 = { 500 };
            table_installation_place.SetWidths(types5);
            table_installation_place.HorizontalAlignment = 0;
            table_installation_place.SpacingBefore = 5;
            table_installation_place.SpacingAfter = 5;

            PdfPCell title_st5 = new PdfPCell(new Phrase("LOCAL DE INSTALAÇÃO DO EQUIPAMENTO NO VEÍCULO", font_headCells));
            title_st5.Border = 0;
            title_st5.PaddingBottom = 5;
            table_installation_place.AddCell(title_st5);
            // The installation-place box holds an empty phrase and is always printed blank.
            PdfPCell table_branco = new PdfPCell(new Phrase("", font_Cell));
            table_branco.BorderWidthLeft = 1;
            table_branco.BorderWidthRight = 1;
            table_branco.BorderWidthBottom = 1;
            table_branco.BorderWidthTop = 1;
            table_branco.PaddingBottom = 5;
            table_branco.FixedHeight = 50;
            table_installation_place.AddCell(table_branco);

            PdfPCell obs = new PdfPCell(new Phrase("OBSERVAÇÃO", font_headCells));
            obs.Border = 0;
            obs.PaddingBottom = 5;
            table_installation_place.AddCell(obs);
            // The observation box shows the order's Observation inside the same 50-point frame.
            PdfPCell obsValue = new PdfPCell(new Phrase(orderService.Observation, font_Cell));
            obsValue.BorderWidthLeft = 1;
            obsValue.BorderWidthRight = 1;
            obsValue.BorderWidthBottom = 1;
            obsValue.BorderWidthTop = 1;
            obsValue.PaddingBottom = 5;
            obsValue.FixedHeight = 50;
            table_installation_place.AddCell(obsValue);

            doc.Add(table_installation_place);

            // Label and underline pairs for the service date and time, the technician's name and
            // the technician's CPF. The underline cells contain empty phrases, so all three lines
            // print blank.
            PdfPTable table_date_time = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
            float[] types7 = { 150, 350 };
            table_date_time.SetWidths(types7);
            table_date_time.HorizontalAlignment = 0;
            table_date_time.SpacingBefore = 5;
            table_date_time.SpacingAfter = 5;

            // These value cells set no bottom padding, unlike the label cells, so each underline
            // sits directly under the row's text baseline area.
            PdfPCell title_date = new PdfPCell(new Phrase("DATA E HORA DO SERVIÇO", font_headCells));
            title_date.Border = 0;
            title_date.PaddingBottom = 5;
            table_date_time.AddCell(title_date);
            PdfPCell table_date = new PdfPCell(new Phrase("", font_Cell));
            table_date.BorderWidthLeft = 0;
            table_date.BorderWidthRight = 0;
            table_date.BorderWidthBottom = 1;
            table_date.BorderWidthTop = 0;
            table_date.Top = 1;
            table_date_time.AddCell(table_date);

            // Technician name line. It uses the same pattern of a borderless label beside a
            // bottom-bordered empty cell.
            PdfPCell title_tec = new PdfPCell(new Phrase("NOME DO TÉCNICO", font_headCells));
            title_tec.Border = 0;
            title_tec.PaddingBottom = 5;
            table_date_time.AddCell(title_tec);
            PdfPCell table_tec = new PdfPCell(new Phrase("", font_Cell));
            table_tec.BorderWidthLeft = 0;
            table_tec.BorderWidthRight = 0;
            table_tec.BorderWidthBottom = 1;
            table_tec.BorderWidthTop = 0;
            table_tec.Top = 2;

            table_date_time.AddCell(table_tec);

            // Technician CPF line, the last row of the form.
            PdfPCell title_dt = new PdfPCell(new Phrase("CPF DO TÉCNICO", font_headCells));
            title_dt.Border = 0;
            title_dt.PaddingBottom = 5;
            table_date_time.AddCell(title_dt);
            PdfPCell table_dt = new PdfPCell(new Phrase("", font_Cell));
            table_dt.BorderWidthLeft = 0;
            table_dt.BorderWidthRight = 0;
            table_dt.BorderWidthBottom = 1;
            table_dt.BorderWidthTop = 0;
            table_dt.Top = 3;

            table_date_time.AddCell(table_dt);

            doc.Add(table_date_time);


            // Same shutdown as ProductionOrder: keep ms open, close the document so the PDF is
            // completed, close the writer, and rewind so the caller reads from the first byte.
            writer.CloseStream = false;
            doc.Close();

            writer.Close();
            ms.Position = 0;

            return ms;
        }
    }
}
