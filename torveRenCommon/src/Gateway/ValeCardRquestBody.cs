/*
 * Builds the body that ValeCard.GetTransactions posts: the contract code, a window from one month
 * before now through today, and the fixed type TODAS, all computed whenever it is serialized.
 */
using _torveRen.Common.Utilities;
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway
{
    public class ValeCardRquestBody
    {
        [JsonProperty("contratoCliente")]
        public string ContratoCliente { get; set; }
        
        [JsonProperty("dataInicial")]
        public string DataInicial
        {
            get
            {
                // AddMonths clamps the day to the last day of a shorter month.
                var date = DateTimeUtil.Now;
                date = date.AddMonths(-1);
                return date.ToString("yyyy-MM-dd");
            }
        }

        [JsonProperty("dataFinal")]
        public string DataFinal => DateTimeUtil.Now.ToString("yyyy-MM-dd");

        [JsonProperty("tipotransacao")]
        public string TipoTransacao => "TODAS";
    }
}
