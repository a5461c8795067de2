/*
 * Binds three camelCase JSON keys to a producer code, a name and a group code.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway;

public class IntegradaProdutorGrupo
{
    /// <summary>
    /// This is a long here, while IntegradaPerimetro holds CodigoProdutor as an int.
    /// </summary>
    [JsonProperty("codigoProdutor")]
    public long CodigoProdutor { get; set; }

    [JsonProperty("nomeProdutor")]
    public string NomeProdutor { get; set; }

    [JsonProperty("codigoGrupoProdutor")]
    public long CodigoGrupoProdutor { get; set; }   
}
