/*
 * Maps one element of the JSON array that ValeCard.GetTransactions deserializes. That call uses
 * NullValueHandling.Ignore, so a JSON null in a non-nullable field such as hodometro or valorTotal
 * is skipped and leaves 0 instead of failing, while nullable numeroFrota and quantidade stay null.
 * The transaction date is kept as received text and parsed only on demand.
 */
using System;
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway
{
    public class ValeCardTransactionData
    {
        [JsonProperty("id")]
        public int ValeCardID { get; set; }

        [JsonProperty("data")]
        public string DataTransacao { get; set; }

        /// <summary>
        /// Parsed on every read with DateTime.Parse under the current culture, so the same text can
        /// give different results on machines with different cultures, and a null or unreadable
        /// value throws.
        /// </summary>
        public DateTime DateTimeTransacao => DateTime.Parse(DataTransacao);

        [JsonProperty("motorista")]
        public string Motorista { get; set; }

        [JsonProperty("numeroFrota")]
        public int? NumeroFrota { get; set; }

        [JsonProperty("placa")]
        public string Placa { get; set; }
        
        [JsonProperty("modelo")]
        public string ModeloVeiculo { get; set; }

        /// <summary>
        /// Odometer and identifiers are int; a value beyond Int32 range makes deserialization fail.
        /// </summary>
        [JsonProperty("hodometro")]
        public int Hodometro { get; set; }

        [JsonProperty("nomeFantasia")]
        public string NomeFantasia { get; set; }

        [JsonProperty("estado")]
        public string UF { get; set; }

        [JsonProperty("cidade")]
        public string Cidade { get; set; }

        [JsonProperty("endereco")]
        public string Endereco { get; set; }

        [JsonProperty("bairro")]
        public string Bairro { get; set; }

        [JsonProperty("telefone")]
        public string Telefone { get; set; }

        [JsonProperty("produto")]
        public string DescricaoProduto { get; set; }

        /// <summary>
        /// Nullable, so an absent quantity is distinguishable from zero.
        /// </summary>
        [JsonProperty("quantidade")]
        public double? QuantidadeConsumida { get; set; }

        /// <summary>
        /// Unit price, total, credit limit and balance are double, not decimal, so sums may show
        /// binary rounding.
        /// </summary>
        [JsonProperty("valorUnitario")]
        public double ValorUnitario { get; set; }

        [JsonProperty("valorTotal")]
        public double ValorTotal { get; set; }

        [JsonProperty("limiteCredito")]
        public double LimiteCredito { get; set; }

        [JsonProperty("saldoAtual")]
        public double SaldoAtual { get; set; }

        [JsonProperty("distancia")]
        public double DistanciaPercorrida { get; set; }

        [JsonProperty("consumo")]
        public double ConsumoVeiculo { get; set; }

        [JsonProperty("unidade")]
        public string UnidadeMedidaConsumo { get; set; }

        [JsonProperty("reaisPorKm")]
        public double ReaisPorKm { get; set; }

        [JsonProperty("filialVeiculo")]
        public string FilialVeiculo { get; set; }

        [JsonProperty("centroResultadoVeiculo")]
        public string CentroResultadoVeiculo { get; set; }

        [JsonProperty("numeroCartao")]
        public string NumeroCartao { get; set; }

        [JsonProperty("responsavel")]
        public string ResponsavelPorVeiculo { get; set; }

        [JsonProperty("tipoFrota")]
        public string TipoFrota { get; set; }

        [JsonProperty("cnpj")]
        public string CNPJ { get; set; }

        [JsonProperty("tipoServico")]
        public string TipoServico { get; set; }

        [JsonProperty("cpfMotorista")]
        public string CPFMotorista { get; set; }

        [JsonProperty("produtoId")]
        public int ProdutoID { get; set; }

        /// <summary>
        /// Declared int, unlike the text-typed terminal and card codes.
        /// </summary>
        [JsonProperty("nsuTransacao")]
        public int NSUTransacao { get; set; }

        [JsonProperty("centroDeCusto")]
        public string CentroCusto { get; set; }
        
        [JsonProperty("codigoTerminal")]
        public string CodigoTerminal { get; set; }
    }
}
