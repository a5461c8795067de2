/*
 * Reply shapes for instructions sent through JimiGeneralCommand. The explicit JSON names start
 * with an underscore, which camel-casing leaves unchanged, so keys such as _code and _serverFlagId
 * bind as written under JimiApi's settings.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway;

public class JimiInstructionResponse
{
    [JsonProperty("code")]
    public int Code { get; set; }
    [JsonProperty("msg")]
    public string Msg { get; set; }
    [JsonProperty("data")]
    public JimiInstructionResponseData Data{ get; set; }
}

public class JimiInstructionResponseData
{
    /// <summary>
    /// This Code is a string, while the outer JimiInstructionResponse.Code is an int.
    /// </summary>
    [JsonProperty("_code")]
    public string Code { get; set; }
    [JsonProperty("_imei")]
    public string Imei { get; set; }
    [JsonProperty("_content")]
    public string Content { get; set; }
    [JsonProperty("_msg")]
    public string Message { get; set; }
    /// <summary>
    /// Read back as a string, although JimiGeneralCommand sends serverFlagId built from an int.
    /// </summary>
    [JsonProperty("_serverFlagId")]
    public string ServerFlagId { get; set; }
}

public class JimiInstructionData
{
    [JsonProperty("_language")]
    public string Language { get; set; }
    [JsonProperty("_proNo")]
    public string ProNo { get; set; }
    [JsonProperty("_code")]
    public string Code { get; set; }
    // normallns, 
    [JsonProperty("_type")]
    public string Type { get; set; }
    [JsonProperty("_imei")]
    public string Imei { get; set; }
    [JsonProperty("_content")]
    public string Content { get; set; }
    [JsonProperty("_route_client_time")]
    public string RouteClientTime { get; set; }
    [JsonProperty("_msg")]
    public string Message { get; set; }
    [JsonProperty("_serverFlagId")]
    public string ServerFlagId { get; set; }
}
