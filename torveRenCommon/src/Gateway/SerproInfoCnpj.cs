/*
 * Mirrors the JSON of a company registration lookup for Newtonsoft.Json. SerproInfoCnpj is the
 * root, with nested activity codes, legal nature, address, phones, partners and simplified-tax
 * periods. Content is reused for every code-and-description pair. Dates are parsed with the format
 * set by the caller, and fields that are absent or null in the reply keep their default values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace _torveRen.Common.Gateway;

public class SerproInfoCnpj
{
    [JsonProperty("ni")]
    public string Ni { get; set; }

    /// <summary>
    /// This property is non-nullable, so a reply without this date leaves DateTime.MinValue here
    /// instead of null, and the same holds for DataSituacaoEspecial.
    /// </summary>
    [JsonProperty("dataAbertura")]
    public DateTime DataAbertura { get; set; }

    [JsonProperty("nomeEmpresarial")]
    public string NomeEmpresarial { get; set; }

    [JsonProperty("nomeFantasia")]
    public string NomeFantasia { get; set; }

    [JsonProperty("cnaePrincipal")]
    public Content CnaePrincipal { get; set; }

    [JsonProperty("cnaeSecundarias")]
    public List<Content> CnaeSecundarias { get; set; }

    [JsonProperty("naturezaJuridica")]
    public Content NaturezaJuridica { get; set; }

    [JsonProperty("endereco")]
    public EnderecoSerpro Endereco { get; set; }

    [JsonProperty("municipioJurisdicao")]
    public Content MunicipioJurisdicao { get; set; }

    [JsonProperty("dataSituacaoEspecial")]
    public DateTime DataSituacaoEspecial { get; set; }

    [JsonProperty("tipoEstabelecimento")]
    public string TipoEstabelecimento { get; set; }

    [JsonProperty("correioEletronico")]
    public string CorreioEletronico { get; set; }

    /// <summary>
    /// Read as a whole number and then divided by 100 in GetCnpjInfo, so callers see the value with
    /// its last two digits removed.
    /// </summary>
    [JsonProperty("capitalSocial")]
    public long CapitalSocial { get; set; }

    [JsonProperty("porte")]
    public string Porte { get; set; }

    [JsonProperty("informacoesAdicionais")]
    public InformacoesAdicionais InformacoesAdicionais { get; set; }

    [JsonProperty("telefones")]
    public List<Telefone> Telefones { get; set; }

    [JsonProperty("socios")]
    public List<Socio> Socios { get; set; }
}

/// <summary>
/// Has both a Cnpj and a Cpf field plus an optional legal representative; which of them are filled
/// depends on the reply.
/// </summary>
public class Socio
{
    [JsonProperty("tipoSocio")]
    public string TipoSocio { get; set; }

    [JsonProperty("cnpj")]
    public string Cnpj { get; set; }

    [JsonProperty("cpf")]
    public string Cpf { get; set; }

    [JsonProperty("nome")]
    public string Nome { get; set; }

    [JsonProperty("qualificacao")]
    public string Qualificacao { get; set; }

    [JsonProperty("dataInclusao")]
    public DateTime DataInclusao { get; set; }

    [JsonProperty("pais")]
    public Content Pais { get; set; }

    [JsonProperty("representanteLegal")]
    public RepresentanteLegal RepresentanteLegal { get; set; }
}

public class RepresentanteLegal
{
    [JsonProperty("cpf")]
    public string Cpf { get; set; }

    [JsonProperty("nome")]
    public string Nome { get; set; }

    [JsonProperty("qualificacao")]
    public string Qualificacao { get; set; }
}

/// <summary>
/// Start and end stay raw strings, so the configured date format does not apply to them.
/// </summary>
public class PeriodoSimples
{
    [JsonProperty("dataInicio")]
    public string DataInicio { get; set; }

    [JsonProperty("dataFim")]
    public string DataFim { get; set; }
}

/// <summary>
/// The option flags are kept as strings, exactly as the reply sends them.
/// </summary>
public class InformacoesAdicionais
{
    [JsonProperty("optanteSimples")]
    public string OptanteSimples { get; set; }

    [JsonProperty("optanteMei")]
    public string OptanteMei { get; set; }

    [JsonProperty("listaPeriodosSimples")]
    public List<PeriodoSimples> ListaPeriodosSimples { get; set; }
}

public class Telefone
{
    [JsonProperty("ddd")]
    public string Ddd { get; set; }

    [JsonProperty("numero")]
    public string Numero { get; set; }
}

/// <summary>
/// Municipality and country reuse Content, so each carries a code and a description instead of
/// plain text.
/// </summary>
public class EnderecoSerpro
{
    [JsonProperty("logradouro")]
    public string Logradouro { get; set; }

    [JsonProperty("tipoLogradouro")]
    public string TipoLogradouro { get; set; }

    [JsonProperty("numero")]
    public string Numero { get; set; }

    [JsonProperty("complemento")]
    public string Complemento { get; set; }

    [JsonProperty("cep")]
    public string Cep { get; set; }

    [JsonProperty("bairro")]
    public string Bairro { get; set; }

    [JsonProperty("municipio")]
    public Content Municipio { get; set; }

    [JsonProperty("uf")]
    public string Uf { get; set; }

    [JsonProperty("pais")]
    public Content Pais { get; set; }
}

/// <summary>
/// The code-and-description pair shared by activities, legal nature, jurisdiction, municipalities
/// and countries.
/// </summary>
public class Content
{
    [JsonProperty("codigo")]
    public string Codigo { get; set; }

    [JsonProperty("descricao")]
    public string Descricao { get; set; }
}
