/*
 * Builds a one-sheet billing description workbook and returns it as a MemoryStream. Description
 * writes a bold title, then customer label/value rows that take data from the bill's branch when
 * one is set and from the client otherwise. It follows with a table or a free-text block chosen by
 * bill type, the total, a dated place line and a signature line. One running rowIndex tracks
 * positions, so each block starts where the previous one ended. Only after every row is written
 * does it call InsertLogo from ExcelBase, which shifts the whole sheet down one row to make room
 * for the logo.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection.Metadata;
using _torveRen.Common.Text;

namespace _torveRen.Common.Excel
{
    /// <summary>
    /// Generates the billing description workbook.
    /// </summary>
    public class Billing : ExcelBase
    {
        public Billing()
        {
        }

        #region reports

        /// <summary>
        /// The three phone objects may be null, and their cells then stay empty; clientAddress is
        /// read whenever the bill has no branch. CopyTo leaves the returned stream's position at
        /// its end, so a reader must rewind it first.
        /// </summary>
        public static MemoryStream Description(
            Company company,
            Bill bill,
            User client,
            UserAddress clientAddress,
            UserTelephone clienteMobile,
            UserTelephone clientLandline,
            UserTelephone clientWorkline,
            List<DeviceMessageNewSingle> positions
        )
        {
            // Created outside the using block so it survives disposal of the package and can be
            // returned.
            MemoryStream stream = new MemoryStream();

            using (ExcelPackage excel = new ExcelPackage())
            {
                //INSERE UMA PLANILHA COM A DESCRIÇÃO DO FATURAMENTO
                ExcelWorksheet sheet = excel.Workbook.Worksheets.Add($"Descrição do faturamento número {bill.Code}");

                // Rows are 1-based, as in EPPlus cells. Trace: title on row 1, skip to 3, then
                // name 3, document 4, address 5, mobile 6, residential 7, commercial 8 and e-mail
                // 9, which puts the bill-type section header on row 11.
                int rowIndex = 1;

                //INSERE UM TÍTULO
                sheet.Cells[rowIndex, 1].Value = $"Descrição do faturamento número {bill.Code}";
                // Merges the title over columns 1 to 8, the same width as the item table. The
                // literal row 1 matches rowIndex only because the title is the first row.
                sheet.Cells[rowIndex, 1, 1, 8].Merge = true;
                sheet.Cells[rowIndex, 1, 1, 8].Style.Font.Bold = true;
                sheet.Cells[rowIndex, 1, 1, 8].Style.Font.Size = 16;
                rowIndex += 2;

                //INSERE UMA LINHA PARA A EMPRESA
                sheet.Cells[rowIndex, 1].Value = client.IsCompany ? "Razão Social: " : "Nome: ";
                sheet.Cells[rowIndex, 1].Style.Font.Bold = true;
                // Each label spans columns 1 and 2, so every value starts in column 3.
                sheet.Cells[rowIndex, 1, rowIndex, 2].Merge = true;
                // When the bill has a branch, the branch's data replaces the client's here and in
                // the following rows. The labels still follow client.IsCompany.
                sheet.Cells[rowIndex, 3].Value = bill.Branch != null ? bill.Branch.Name : client.Name;
                rowIndex++;
                
                //INSERE UMA LINHA PARA O DOCUMENTO
                sheet.Cells[rowIndex, 1].Value = client.IsCompany ? "CNPJ: " : "CPF: ";
                sheet.Cells[rowIndex, 1].Style.Font.Bold = true;
                sheet.Cells[rowIndex, 1, rowIndex, 2].Merge = true;
                sheet.Cells[rowIndex, 3].Value = bill.Branch != null ? bill.Branch.Document : client.DocumentFormatted;
                rowIndex++;

                //INSERE UMA LINHA PARA O ENDEREÇO
                sheet.Cells[rowIndex, 1].Value = "Endereço";
                sheet.Cells[rowIndex, 1].Style.Font.Bold = true;
                sheet.Cells[rowIndex, 1, rowIndex, 2].Merge = true;
                sheet.Cells[rowIndex, 3].Value = bill.Branch != null ? bill.Branch.FullAddress : clientAddress.FullAddress;
                rowIndex++;

                //INSERE UMA LINHA PARA O TELEFONE CELULAR
                sheet.Cells[rowIndex, 1].Value = "Tel. Celular";
                sheet.Cells[rowIndex, 1].Style.Font.Bold = true;
                sheet.Cells[rowIndex, 1, rowIndex, 2].Merge = true;
                // With a branch, the mobile and residential rows stay blank. The branch gives only
                // a landline, which goes into the commercial row.
                sheet.Cells[rowIndex, 3].Value = bill.Branch != null ? string.Empty : clienteMobile?.Number;
                rowIndex++;

                //INSERE UMA LINHA PARA O TELEFONE RESIDENCIAL
                sheet.Cells[rowIndex, 1].Value = "Tel. Residencial";
                sheet.Cells[rowIndex, 1].Style.Font.Bold = true;
                sheet.Cells[rowIndex, 1, rowIndex, 2].Merge = true;
                sheet.Cells[rowIndex, 3].Value = bill.Branch != null ? string.Empty : clientLandline?.Number;
                rowIndex++;

                //INSERE UMA LINHA PARA O TELEFONE COMERCIAL
                sheet.Cells[rowIndex, 1].Value = "Tel. Comercial";
                sheet.Cells[rowIndex, 1].Style.Font.Bold = true;
                sheet.Cells[rowIndex, 1, rowIndex, 2].Merge = true;
                sheet.Cells[rowIndex, 3].Value = bill.Branch != null ? bill.Branch.Landline : clientWorkline?.Number;
                rowIndex++;

                //INSERE UMA LINHA PARA O E-MAIL
                sheet.Cells[rowIndex, 1].Value = "E-mail";
                sheet.Cells[rowIndex, 1].Style.Font.Bold = true;
                sheet.Cells[rowIndex, 1, rowIndex, 2].Merge = true;
                sheet.Cells[rowIndex, 3].Value = bill.Branch != null ? bill.Branch.Email : client.Email;
                // Only the e-mail value is merged over columns 3 to 8; the other values occupy
                // column 3 alone.
                sheet.Cells[rowIndex, 3, rowIndex, 8].Merge = true;
                // Leaves one blank row before the bill-type section.
                rowIndex += 2;

                // Item number for column 1, counted from 1 in bill.Devices order.
                int pos = 1;
                
                // Tracking and the four product/service types produce the same eight-column table,
                // one row per bill device. Any other type gets a single merged block holding
                // bill.Description.
                switch (bill.Type)
                {
                    case EnumBillType.TRACKING_SERVICE:
                        sheet.Cells[rowIndex, 1].Value = "Nº";
                        sheet.Cells[rowIndex, 2].Value = "FROTA";
                        sheet.Cells[rowIndex, 3].Value = "SERIAL";
                        sheet.Cells[rowIndex, 4].Value = "VENCIMENTO";
                        sheet.Cells[rowIndex, 5].Value = "VALOR";
                        sheet.Cells[rowIndex, 6].Value = "DESCRIÇÃO";
                        sheet.Cells[rowIndex, 7].Value = "ÚLTIMA POSIÇÃO";
                        sheet.Cells[rowIndex, 8].Value = "ÚLTIMO ENDEREÇO";

                        // Styles the eight header cells as white text on a solid black fill.
                        using (ExcelRange header = sheet.Cells[rowIndex, 1, rowIndex, 8])
                        {
                            header.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            header.Style.Fill.BackgroundColor.SetColor(Color.Black);
                            header.Style.Font.Color.SetColor(Color.White);
                        }

                        rowIndex++;

                        foreach (BillDevice device in bill.Devices)
                        {
                            // Takes the first position whose DeviceId equals the linked device's
                            // ID. With no match, position is null and the null-conditional reads
                            // leave the last-position date and address cells empty.
                            DeviceMessageNewSingle position = positions.FirstOrDefault(x => x.DeviceId == device?.Device?.ID);

                            sheet.Cells[rowIndex, 1].Value = pos;
                            // Shows the plate of a linked device, otherwise the bill device's own
                            // Fleet text.
                            sheet.Cells[rowIndex, 2].Value = device.Device != null ? device.Device.Plate : device.Fleet;
                            sheet.Cells[rowIndex, 3].Value = device.Serial;
                            // Every row repeats the bill's single due date as day/month/year.
                            sheet.Cells[rowIndex, 4].Value = bill.LocalDueTime.ToString("dd/MM/yyyy");
                            sheet.Cells[rowIndex, 5].Value = device.ValueFormatted;
                            sheet.Cells[rowIndex, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                            // Only tracking bills fall back to the monthly-fee label for a null
                            // description.
                            sheet.Cells[rowIndex, 6].Value = device.Description ?? "Mensalidade";
                            sheet.Cells[rowIndex, 7].Value = position?.LocalPositionDateTime.ToString("dd/MM/yyyy");
                            sheet.Cells[rowIndex, 8].Value = position?.Location.FullAddress;

                            rowIndex++;
                            pos++;
                        }

                        // AutoFit runs after the rows are filled so column widths reflect the
                        // data.
                        for (int i = 1; i <= 8; i++)
                        {
                            sheet.Column(i).AutoFit();
                        }

                        break;
                    case EnumBillType.PRODUCTS:
                    case EnumBillType.OTHER_SERVICE:
                    case EnumBillType.FINE_PAYMENT:
                    case EnumBillType.SAAS_PAYMENT:

                        sheet.Cells[rowIndex, 1].Value = "Nº";
                        sheet.Cells[rowIndex, 2].Value = "FROTA";
                        sheet.Cells[rowIndex, 3].Value = "SERIAL";
                        sheet.Cells[rowIndex, 4].Value = "VENCIMENTO";
                        sheet.Cells[rowIndex, 5].Value = "VALOR";
                        sheet.Cells[rowIndex, 6].Value = "DESCRIÇÃO";
                        sheet.Cells[rowIndex, 7].Value = "ÚLTIMA POSIÇÃO";
                        sheet.Cells[rowIndex, 8].Value = "ÚLTIMO ENDEREÇO";

                        using (ExcelRange header = sheet.Cells[rowIndex, 1, rowIndex, 8])
                        {
                            header.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            header.Style.Fill.BackgroundColor.SetColor(Color.Black);
                            header.Style.Font.Color.SetColor(Color.White);
                        }

                        rowIndex++;

                        foreach (BillDevice device in bill.Devices)
                        {
                            DeviceMessageNewSingle position = positions.FirstOrDefault(x => x.DeviceId == device?.Device?.ID);

                            sheet.Cells[rowIndex, 1].Value = pos;
                            sheet.Cells[rowIndex, 2].Value = device.Device != null ? device.Device.Plate : device.Fleet;
                            sheet.Cells[rowIndex, 3].Value = device.Serial;
                            sheet.Cells[rowIndex, 4].Value = bill.LocalDueTime.ToString("dd/MM/yyyy");
                            sheet.Cells[rowIndex, 5].Value = device.ValueFormatted;
                            sheet.Cells[rowIndex, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                            // Unlike the tracking branch, a null Description leaves this cell
                            // empty.
                            sheet.Cells[rowIndex, 6].Value = device.Description;
                            sheet.Cells[rowIndex, 7].Value = position?.LocalPositionDateTime.ToString("dd/MM/yyyy");
                            sheet.Cells[rowIndex, 8].Value = position?.Location.FullAddress;

                            rowIndex++;
                            pos++;
                        }

                        for (int i = 1; i <= 8; i++)
                        {
                            sheet.Column(i).AutoFit();
                        }
                        break;
                        
                    default:
                        sheet.Cells[rowIndex, 1].Value = "DESCRIÇÃO DA FATURA";
                        // The header is a single merged cell spanning the same eight columns as
                        // the table variant.
                        sheet.Cells[rowIndex, 1, rowIndex, 8].Merge = true;
                        using (ExcelRange header = sheet.Cells[rowIndex, 1, rowIndex, 8])
                        {
                            header.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            header.Style.Fill.BackgroundColor.SetColor(Color.Black);
                            header.Style.Font.Color.SetColor(Color.White);
                        }
                        rowIndex++;
                        // The free-text description fills one merged row, and rowIndex then moves
                        // just below it.
                        sheet.Cells[rowIndex, 1].Value = bill.Description;
                        sheet.Cells[rowIndex, 1, rowIndex, 8].Merge = true;
                        rowIndex++;
                        break;
                }
                // Leaves one blank row before the total. Example: a tracking bill with 3 devices
                // has its header on row 11 and items on rows 12 to 14, so rowIndex goes from 15 to
                // 16 here.
                rowIndex++;
                sheet.Cells[rowIndex, 1].Value = "Valor Total:";
                sheet.Cells[rowIndex, 1].Style.Font.Bold = true;
                sheet.Cells[rowIndex, 1, rowIndex, 2].Merge = true;
                // The total comes from bill.ValueFormatted, not from summing the device values
                // above.
                sheet.Cells[rowIndex, 3].Value = bill.ValueFormatted;
                rowIndex += 2;

                // Day number, pt-BR month name capitalised through Captalize, and year, each read
                // from DateTimeUtil.Now separately. Four rows are then skipped to leave space for
                // a signature.
                sheet.Cells[rowIndex, 1].Value = $"Londrina (PR), {DateTimeUtil.Now.Day} de {DateTimeUtil.Now.ToString("MMMM", System.Globalization.CultureInfo.GetCultureInfo("pt-BR")).Captalize()} de {DateTimeUtil.Now.Year}";
                rowIndex += 4;

                // Signature line, with the company name in bold on the next row.
                sheet.Cells[rowIndex, 1].Value = "____________________________________________";
                rowIndex += 1;
                sheet.Cells[rowIndex, 1].Value = "TORVEREN TECNOLOGIA LTDA";
                sheet.Cells[rowIndex, 1].Style.Font.Bold = true;

                // Must run after all rows are written, because it inserts a new row 1 and pushes
                // everything down by one. It also downloads the logo, so a failed download throws
                // here before anything is saved.
                InsertLogo(company, sheet);

                // Save fills the package's internal stream. Rewinding it to 0 lets CopyTo copy the
                // whole workbook instead of nothing.
                excel.Save();
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(stream);
            }
            return stream;
        }
        #endregion
    }
}
