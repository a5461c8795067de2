/*
 * Binds the JSON keys codigo and safra to two string properties.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway;

public class IntegradaSafra
{
    [JsonProperty("codigo")]
    public string Codigo { get; set; }

    [JsonProperty("safra")]
    public string Safra { get; set; }
}
