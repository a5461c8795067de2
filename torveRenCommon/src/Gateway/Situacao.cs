/*
 * The code-and-description status pair nested in the person lookup reply.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway;

public class Situacao
{
    [JsonProperty("codigo")]
    public string Codigo { get; set; }

    [JsonProperty("descricao")]
    public string Descricao { get; set; }
}
