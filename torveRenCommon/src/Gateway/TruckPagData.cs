/*
 * Shapes the JSON returned by TruckPag.GetTransactions: a header with the filter window and record
 * count, plus a list of transactions. That method deserializes with NullValueHandling.Ignore and
 * date format yyyy-MM-dd HH:mm:ss under the invariant culture. DateTime fields must therefore
 * arrive in that form, and a JSON null in a non-nullable field such as Hodometro or Valor is
 * skipped, leaving 0.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace _torveRen.Common.Gateway
{
    public class TruckPagData
    {
        /// <summary>
        /// JSON keys are Portuguese; only these two wrapper properties carry English C# names.
        /// </summary>
        [JsonProperty("Cabecalho")]
        public TruckPagHeaderData Header { get; set; }

        [JsonProperty("Transacoes")]
        public List<TruckPagTransactionData> Transactions { get; set; }
    }

    public class TruckPagHeaderData
    {
        /// <summary>
        /// Header dates are nullable, so a missing or null value reads as null rather than a
        /// default DateTime.
        /// </summary>
        [JsonProperty("DataPrimeira")]
        public DateTime? DataPrimeira { get; set; }
        [JsonProperty("DataUltima")]
        public DateTime? DataUltima { get; set; }
        [JsonProperty("DtInicioFiltro")]
        public DateTime? DtInicioFiltro { get; set; }
        [JsonProperty("DtFimFiltro")]
        public DateTime? DtFimFiltro { get; set; }
        /// <summary>
        /// This is whatever count the service reports; nothing here checks it against Transactions.
        /// </summary>
        [JsonProperty("QtdeRegistros")]
        public int QtdeRegistros { get; set; }
    }

    public class TruckPagTransactionData
    {
        [JsonProperty("Transacao")]
        public int Transacao { get; set; }

        /// <summary>
        /// Kept as the raw integer sent; GetTransactions only chooses whether to request every
        /// transaction via todas=S.
        /// </summary>
        [JsonProperty("TransacaoEstornada")]
        public int TransacaoEstornada { get; set; }

        /// <summary>
        /// Non-nullable, so a missing date leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("DataTransacao")]
        public DateTime DataTransacao { get; set; }

        [JsonProperty("Hodometro")]
        public int Hodometro { get; set; }

        [JsonProperty("Valor")]
        public double Valor { get; set; }

        /// <summary>
        /// Litragem, CodCombustivel and the tank and pump codes are nullable, so their absence
        /// stays distinguishable from zero.
        /// </summary>
        [JsonProperty("Litragem")]
        public double? Litragem { get; set; }

        [JsonProperty("CodCombustivel")]
        public int? CodCombustivel { get; set; }

        [JsonProperty("NomeCombustivel")]
        public string NomeCombustivel { get; set; }

        [JsonProperty("Servico")]
        public string Servico { get; set; }

        [JsonProperty("TipoAbastecimento")]
        public string TipoAbastecimento { get; set; }

        [JsonProperty("CodigoTanque")]
        public int? CodigoTanque { get; set; }

        [JsonProperty("NomeTanque")]
        public string NomeTanque { get; set; }

        [JsonProperty("CodigoBomba")]
        public int? CodigoBomba { get; set; }

        [JsonProperty("NomeBomba")]
        public string NomeBomba { get; set; }

        [JsonProperty("RazaoSocialPosto")]
        public string RazaoSocialPosto { get; set; }

        [JsonProperty("NomeFantasiaPosto")]
        public string NomeFantasiaPosto { get; set; }

        [JsonProperty("CNPJPosto")]
        public string CNPJPosto { get; set; }

        [JsonProperty("CidadePosto")]
        public string CidadePosto { get; set; }

        [JsonProperty("UFPosto")]
        public string UFPosto { get; set; }

        [JsonProperty("CartaoMascarado")]
        public string CartaoMascarado { get; set; }

        [JsonProperty("Motorista")]
        public string Motorista { get; set; }

        [JsonProperty("MatriculaMotorista")]
        public string MatriculaMotorista { get; set; }

        [JsonProperty("CPFMotorista")]
        public string CPFMotorista { get; set; }

        [JsonProperty("Placa")]
        public string Placa { get; set; }

        [JsonProperty("ModeloVeiculo")]
        public string ModeloVeiculo { get; set; }

        [JsonProperty("AnoVeiculo")]
        public int AnoVeiculo { get; set; }

        [JsonProperty("MatriculaVeiculo")]
        public string MatriculaVeiculo { get; set; }

        [JsonProperty("MarcaVeiculo")]
        public string MarcaVeiculo { get; set; }

        [JsonProperty("CorVeiculo")]
        public string CorVeiculo { get; set; }

        [JsonProperty("CNPJCliente")]
        public string CNPJCliente { get; set; }

        /// <summary>
        /// Kept as text, not a number.
        /// </summary>
        [JsonProperty("MediaFabrica")]
        public string MediaFabrica { get; set; }
    }
}
