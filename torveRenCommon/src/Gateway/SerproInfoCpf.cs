/*
 * Mirrors a person lookup reply. Obito is nullable, so a reply without a death date keeps null,
 * while Nascimento falls back to DateTime.MinValue when missing.
 */
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Gateway;

public class SerproInfoCpf
{
    [JsonProperty("ni")]
    public string? Ni { get; set; }

    [JsonProperty("nascimento")]
    public DateTime Nascimento { get; set; }

    [JsonProperty("obito")]
    public DateTime? Obito { get; set; }

    [JsonProperty("nome")]
    public string? Nome { get; set; }

    [JsonProperty("situacao")]
    public Situacao? Situacao { get; set; }
}
