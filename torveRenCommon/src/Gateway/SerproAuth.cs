/*
 * Holds an OAuth token reply. ValidUntil is excluded from JSON and is set by the caller from
 * ExpiresIn, which is counted in seconds.
 */
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Gateway;

public class SerproAuth
{
    [JsonProperty("scope")]
    public string? Scope { get; set; }

    [JsonProperty("token_type")]
    public string? TokenType { get; set; }

    [JsonProperty("expires_in")]
    public int ExpiresIn { get; set; }

    [JsonProperty("access_token")]
    public string? AccessToken { get; set; }

    [JsonIgnore]
    public DateTime ValidUntil { get; set; }
}
