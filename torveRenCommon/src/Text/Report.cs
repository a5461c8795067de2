using System.Collections.Generic;
using System.IO;
using System.Linq;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Text
{
    /// <summary>
    /// Each export returns a stream rewound to position 0. The writers are not disposed, because
    /// disposing them would close the returned stream.
    /// </summary>
    public class Report
    {
        #region Visits
        /// <summary>
        /// Gera um relatório de visitas.
        /// </summary>
        /// <param name="visits">Lista de visitas a serem exibidas no relatório.</param>
        /// <returns>Retorna um arquivo CSV contendo no relatório.</returns>
        public static MemoryStream Visits(List<dynamic> visits, bool showByArea)
        {
            MemoryStream ms = new MemoryStream();
            StreamWriter w = new StreamWriter(ms);

            // Fields are separated by semicolons. The per-area layout reads indexes 0–2, and the
            // other layout reads 0 and 2–5, skipping index 1.
            w.WriteLine(showByArea ? "#Nome;Nº de Visitas;Tempo Total" : "#Nome;Entrada;Saída;Visita;Distância");

            foreach (var visit in visits)
                w.WriteLine(showByArea ? $"{visit[0]};{visit[1]};{visit[2]}" : $"{visit[0]};{visit[2]};{visit[3]};{visit[4]};{visit[5]}");

            w.Flush();
            ms.Position = 0;

            return ms;
        }
        #endregion

        #region Journey
        /// <summary>
        /// Gera um relatório de jornada compatível com o sistema alternus.
        /// </summary>
        /// <returns>Retorna um MemoryStream contendo no relatório.</returns>
        public static MemoryStream Journey(Domain.Driver driver, Branch branch, List<DriverJourneyDataNew> journey)
        {
            MemoryStream ms = new MemoryStream();
            StreamWriter w = new StreamWriter(ms);

            // With no branch, the code "00001" is used.
            var branchCode = branch != null ? branch.Code : "00001";

            w.WriteLine("#Identificação Filial(4) Número do Relógio(6) Data e Hora(12) Número do PIS(12)");

            // Per non-fault item, lines are written as start, then each meal interval's start and
            // end, then end. Each line is the branch code, a clock number of six zeros,
            // ddMMyyyyHHmm and the enrolment left-padded with zeros to 12. Enrolment must be
            // non-null, and longer values are not cut.
            foreach (var item in journey)
            {
                if (item.IsFault) continue;

                w.WriteLine($"{branchCode}000000{item.StartTrip:ddMMyyyyHHmm}{driver.Enrolment.PadLeft(12,'0')}");

                if (item.MealIntervals != null)
                {
                    foreach (var interval in item.MealIntervals)
                    {
                        w.WriteLine($"{branchCode}000000{interval.Start:ddMMyyyyHHmm}{driver.Enrolment.PadLeft(12, '0')}");
                        w.WriteLine($"{branchCode}000000{interval.End:ddMMyyyyHHmm}{driver.Enrolment.PadLeft(12, '0')}");
                    }
                }
                w.WriteLine($"{branchCode}000000{item.EndTrip:ddMMyyyyHHmm}{driver.Enrolment.PadLeft(12, '0')}");
            }
            w.Flush();
            ms.Position = 0;

            return ms;
        }
        #endregion

        #region Journey Integration WK
        /// <summary>
        /// Gera um relatório de jornada para integração com a Folha WK.
        /// </summary>
        /// <returns>Retorna um MemoryStream contendo no relatório.</returns>
        public static MemoryStream JourneyIntegrationWK(Domain.Driver driver, Branch branch, List<DriverJourneyDataNew> journey)
        {
            MemoryStream ms = new MemoryStream();
            StreamWriter w = new StreamWriter(ms);

            // This assigns to the caller's Driver object. With no PIS, each line holds only the
            // 12-digit timestamp.
            driver.PIS = driver.PIS ?? "";

            foreach (var item in journey)
            {
                if (item.IsFault) continue;

                w.WriteLine($"{item.StartTrip:ddMMyyyyHHmm}{driver.PIS}");

                if (item.MealIntervals != null)
                {
                    foreach (var interval in item.MealIntervals)
                    {
                        w.WriteLine($"{interval.Start:ddMMyyyyHHmm}{driver.PIS}");
                        w.WriteLine($"{interval.End:ddMMyyyyHHmm}{driver.PIS}");
                    }
                }
                w.WriteLine($"{item.EndTrip:ddMMyyyyHHmm}{driver.PIS}");
            }
            w.Flush();
            ms.Position = 0;

            return ms;
        }
        #endregion

        #region Journey AFD
        /// <summary>
        /// Gera o relatório de jornada no formato AFD
        /// </summary>
        public static MemoryStream JourneyAFD(Domain.Driver driver, Branch branch, List<DriverJourneyDataNew> journey)
        {
            MemoryStream ms = new MemoryStream();
            StreamWriter w = new StreamWriter(ms);

            driver.PIS = driver.PIS ?? "";

            // branch and its Name must be non-null, and journey must be non-empty. The header
            // dates come from the first and last items even when those are faults. Names longer
            // than 150 characters are not cut.
            string header = string.Format(
                            "{0}1{1}{2}{3}{4}{5}{6}{7}{8}"
                            , "000000000" // NSR do Header
                            , "1"
                            , Text.OnlyNumbers(branch.Document, "") // Documento do Empregador
                            , "000000000000"
                            , branch.Name.PadRight(150) //Nome do Empregador
                            , "00001000010000001"
                            , journey.First().StartTrip.ToString("ddMMyyyy") // Data Inicial dos Registros
                            , journey.Last().EndTrip.ToString("ddMMyyyy") // Data Final dos Registros
                            , DateTimeUtil.Now.ToString("ddMMyyyyHHmm")); // Data e Hora da Geração do Arquivo


            w.WriteLine(header);
            int counter = 0;
            // nsr numbers every type-3 line consecutively from 1, as nine zero-padded digits. The
            // trailer uses the fixed 999999999 instead.
            int nsr = 0;
            foreach (var item in journey)
            {
                if (item.IsFault) continue;
                nsr++;
                string type3Row = string.Format(
                    "{0}3{1}{2}"
                    , nsr.ToString().PadLeft(9, '0') //NSR do Registro
                    , item.StartTrip.ToString("ddMMyyyyHHmm") // Data e Hora da Marcação
                    , driver.PIS.PadLeft(12, '0')); // PIS do Colaborador

                w.WriteLine(type3Row);
                // counter adds 2 per non-fault item here and 2 per meal interval below. It is
                // written into the trailer as the type-3 total, so one item with one interval
                // gives 000000004.
                counter = counter + 2;

                if (item.MealIntervals != null)
                {

                    foreach (var interval in item.MealIntervals)
                    {
                        nsr++;
                        string type3RowMealIntervalStart = string.Format(
                                                "{0}3{1}{2}"
                                                , nsr.ToString().PadLeft(9, '0') //NSR do Registro
                                                , interval.Start.ToString("ddMMyyyyHHmm") // Data e Hora da Marcação
                                                , driver.PIS.PadLeft(12, '0')); // PIS

                        w.WriteLine(type3RowMealIntervalStart);
                        nsr++;
                        string type3RowMealIntervalEnd = string.Format(
                                                                    "{0}3{1}{2}"
                                                                    , nsr.ToString().PadLeft(9, '0') // NSR do Registro
                                                                    , interval.End.ToString("ddMMyyyyHHmm") // Data e Hora da Marcação
                                                                    , driver.PIS.PadLeft(12, '0')); // PIS

                        w.WriteLine(type3RowMealIntervalEnd);
                        counter = counter + 2;
                    }
                }

                nsr++;
                string type3RowEnd = string.Format(
                    "{0}3{1}{2}"
                    , nsr.ToString().PadLeft(9, '0') // NSR do Registro
                    , item.EndTrip.ToString("ddMMyyyyHHmm") // Data e Hora da Marcação
                    , driver.PIS.PadLeft(12, '0')); // PIS

                w.WriteLine(type3RowEnd);
            }

            string type9RowFooter = string.Format(
                                "{0}{1}{2}{3}{4}{5}"
                                , "999999999" //NSR da Trailler
                                , "000000000"
                                , counter.ToString().PadLeft(9, '0') // Total de Registros Tipo 3
                                , "000000000"
                                , "000000000"
                                , "0000000009");

            w.WriteLine(type9RowFooter);
            w.Flush();
            ms.Position = 0;

            return ms;
        }
        #endregion
    }
}
