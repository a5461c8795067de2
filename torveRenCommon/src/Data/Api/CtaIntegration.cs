/*
 * Builds route and delivery-stop records from split CSV rows, trimming every column, stripping
 * leading zeros from the numeric and code columns, and returning null for the header row.
 */
namespace _torveRen.Common.Data.Api
{
    public class CtaIntegration
    {
        public string CODIGO_PONTO_INTERESSE { get; set; }
        public string AreaId { get; set; }
        public string MAPA { get; set; }
        public string FANTASIA { get; set; }
        public string ROTA { get; set; }
        public string PLACA { get; set; }
        public double VOLUME { get; set; }
        public double PESO { get; set; }
        public double VALOR { get; set; }
        public string ENDERECO { get; set; }
        public string LATITUDE { get; set; }
        public string LONGITUDE { get; set; }

        /// <summary>
        /// Expects at least 11 columns in positional order; fewer throws IndexOutOfRangeException.
        /// </summary>
        public static CtaIntegration TransformSplitCsvToCtaIntegration(string[] splitCsv)
        {
            // The header row is recognised by the column title in position 6, and the null result
            // means callers must skip it rather than use it.
            if (splitCsv[6] == "CODIGO_PONTO_INTERESSE")
                return null;

            // Stripping leading zeros can leave an empty string: "000" becomes "" and maps to 0
            // below, while "00012" becomes "12". The later double.Parse uses the current culture.
            var stringVolume = splitCsv[3].Trim().TrimStart('0');
            var stringPeso = splitCsv[4].Trim().TrimStart('0');
            var stringValor = splitCsv[5].Trim().TrimStart('0');

            return new CtaIntegration()
            {
                ROTA = splitCsv[0].Trim(),
                MAPA = splitCsv[1].Trim(),
                PLACA = splitCsv[2].Trim(),
                VOLUME = string.IsNullOrEmpty(stringVolume) ? 0 : double.Parse(stringVolume),
                PESO = string.IsNullOrEmpty(stringPeso) ? 0 : double.Parse(stringPeso),
                VALOR = string.IsNullOrEmpty(stringValor) ? 0 : double.Parse(stringValor),
                CODIGO_PONTO_INTERESSE = splitCsv[6].Trim().TrimStart('0'),
                FANTASIA = splitCsv[7].Trim(),
                ENDERECO = splitCsv[8].Trim().Replace(",,", ","),
                LATITUDE = splitCsv[9].Trim(),
                LONGITUDE = splitCsv[10].Trim()
            };
        }
    }
}
