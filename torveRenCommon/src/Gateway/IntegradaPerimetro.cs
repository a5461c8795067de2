/*
 * Flat record that binds one latitude/longitude point and the keys it is grouped by to camelCase
 * JSON names through Newtonsoft attributes.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway;

public class IntegradaPerimetro
{
    [JsonProperty("safra")]
    public string Safra { get; set; }

    [JsonProperty("codigoProdutor")]
    public int CodigoProdutor { get; set; }

    [JsonProperty("matriculaImovel")]
    public int MatriculaImovel { get; set; }

    [JsonProperty("codigoLote")]
    public string CodigoLote { get; set; }

    [JsonProperty("descricaoLote")]
    public string DescricaoLote { get; set; }
    
    [JsonProperty("ordemPonto")]
    public int OrdemPonto { get; set; }

    /// <summary>
    /// Latitude and Longitude are plain doubles with no range check, so any number in the JSON is
    /// accepted.
    /// </summary>
    [JsonProperty("latitude")]
    public double Latitude { get; set; }

    [JsonProperty("longitude")]
    public double Longitude { get; set; }

    [JsonProperty("pontoCentral")]
    public bool PontoCentral { get; set; }
}
