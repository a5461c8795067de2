/*
 * Maps a JSON list of employees, wrapped in a "data" array, onto typed objects for
 * Newtonsoft.Json. EmployeesData repeats most user fields of OnFlyUserData but has no groupId,
 * acceptedTermLgpd or costCenterId, and adds a document. That document sits inside its own "data"
 * envelope, and its DocumentData carries a number, a label and a nested type object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain;

public class EmployeesDto
{
    /// <summary>
    /// Null when the key is absent and empty for [], so callers should handle both.
    /// </summary>
    [JsonProperty("data")]
    public List<EmployeesData>? Data { get; set; }
}

public class EmployeesData
{
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("username")]
    public string? Username { get; set; }

    [JsonProperty("email")]
    public string? Email { get; set; }

    [JsonProperty("avatar")]
    public string? Avatar { get; set; }

    [JsonProperty("role")]
    public string? Role { get; set; }

    [JsonProperty("firstLogin")]
    public bool? FirstLogin { get; set; }

    [JsonProperty("permission")]
    public string? Permission { get; set; }

    /// <summary>
    /// Non-nullable: an absent birthday comes out as DateTime.MinValue rather than null, so it
    /// cannot be told apart from a real minimum date.
    /// </summary>
    [JsonProperty("birthday")]
    public DateTime Birthday { get; set; }

    [JsonProperty("typeKey")]
    public object? TypeKey { get; set; }

    [JsonProperty("keyPix")]
    public object? KeyPix { get; set; }

    [JsonProperty("hasPhysicalBlueCard")]
    public bool? HasPhysicalBlueCard { get; set; }

    [JsonProperty("hasLoginRestriction")]
    public bool? HasLoginRestriction { get; set; }

    [JsonProperty("integrationMetadata")]
    public object? IntegrationMetadata { get; set; }

    [JsonProperty("onVacation")]
    public bool? OnVacation { get; set; }

    [JsonProperty("hasApp")]
    public bool? HasApp { get; set; }

    [JsonProperty("hasPin")]
    public bool? HasPin { get; set; }

    [JsonProperty("language")]
    public string? Language { get; set; }

    [JsonProperty("active")]
    public bool? Active { get; set; }

    [JsonProperty("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("updatedAt")]
    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// Reached through Document.Data, which is null when either level is null or missing.
    /// </summary>
    [JsonProperty("document")]
    public DocumentDto? Document { get; set; }
}

public class DocumentDto
{
    [JsonProperty("data")]
    public DocumentData? Data { get; set; }
}

public class DocumentData
{
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("number")]
    public string? Number { get; set; }

    [JsonProperty("label")]
    public string? Label { get; set; }

    /// <summary>
    /// An object with its own id and label, not a plain string. The type's text is found at
    /// Type.Label.
    /// </summary>
    [JsonProperty("type")]
    public OnFlyDocumentType? Type { get; set; }

    [JsonProperty("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("updatedAt")]
    public DateTime UpdatedAt { get; set; }
}

public class OnFlyDocumentType
{
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("label")]
    public string? Label { get; set; }

    [JsonProperty("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("updatedAt")]
    public DateTime UpdatedAt { get; set; }
}
