/*
 * Maps the nested JSON of a record with amount, receipts and related entities onto typed classes
 * for Newtonsoft.Json. OnFlyDtoData is the root. Its expenditure type, user and Rdv each arrive
 * inside an object whose only key is "data", so each of these comes as a pair of a wrapper class
 * and a data class. PermissionsDto is shared by the root and by RdvData. Each JsonProperty
 * attribute fixes the camelCase key, so renaming a C# property leaves the wire format unchanged.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain;

public class OnFlyDtoData
{
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("description")]
    public string? Description { get; set; }

    /// <summary>
    /// DateTime cannot hold null, so a JSON null here makes Newtonsoft.Json throw during
    /// conversion, while an absent key leaves DateTime.MinValue. The same holds for every other
    /// non-nullable DateTime, bool or long member in these classes.
    /// </summary>
    [JsonProperty("date")]
    public DateTime Date { get; set; }

    /// <summary>
    /// Nullable, so a missing amount stays null and can be told apart from an amount of 0.
    /// </summary>
    [JsonProperty("amount")]
    public int? Amount { get; set; }

    [JsonProperty("isReimbursable")]
    public bool IsReimbursable { get; set; }

    /// <summary>
    /// Null when the key is absent or null, and an empty list for [], so callers need to handle
    /// both.
    /// </summary>
    [JsonProperty("receipts")]
    public List<string>? Receipts { get; set; }

    /// <summary>
    /// RdvId holds the bare key and Rdv below carries the wrapped record. Nothing in this class
    /// keeps the two in step.
    /// </summary>
    [JsonProperty("rdvId")]
    public int? RdvId { get; set; }

    [JsonProperty("isValid")]
    public bool IsValid { get; set; }

    [JsonProperty("userId")]
    public int? UserId { get; set; }

    [JsonProperty("expenditureTypeId")]
    public int? ExpenditureTypeId { get; set; }

    [JsonProperty("permissions")]
    public PermissionsDto? Permissions { get; set; }

    [JsonProperty("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("updatedAt")]
    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// Wrapped in a "data" envelope. The fields are reached through ExpenditureType.Data, which is
    /// null when the envelope is null or missing.
    /// </summary>
    [JsonProperty("expenditureType")]
    public ExpenditureType? ExpenditureType { get; set; }

    [JsonProperty("user")]
    public OnFlyUserDto? User { get; set; }

    [JsonProperty("rdv")]
    public Rdv? Rdv { get; set; }

    /// <summary>
    /// Holds a list of entries, each pairing a free-form value with the id and label of the field
    /// it fills.
    /// </summary>
    [JsonProperty("fieldsUsed")]
    public FieldsUsedDto? FieldsUsed { get; set; }
}

public class ExpenditureType
{
    [JsonProperty("data")]
    public ExpenditureTypeData? Data { get; set; }
}

public class ExpenditureTypeData
{
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("icon")]
    public string? Icon { get; set; }

    [JsonProperty("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("updatedAt")]
    public DateTime UpdatedAt { get; set; }
}

public class OnFlyUserDto
{
    [JsonProperty("data")]
    public OnFlyUserData? Data { get; set; }
}

public class OnFlyUserData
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

    [JsonProperty("groupId")]
    public int? GroupId { get; set; }

    [JsonProperty("permission")]
    public string? Permission { get; set; }

    [JsonProperty("birthday")]
    public DateTime Birthday { get; set; }

    /// <summary>
    /// Typed as object, so Newtonsoft.Json stores whatever token arrives: a JObject or JArray for
    /// structured values, or a primitive such as string, long or bool. Callers must check the
    /// runtime type, and the same applies to KeyPix and IntegrationMetadata.
    /// </summary>
    [JsonProperty("typeKey")]
    public object? TypeKey { get; set; }

    [JsonProperty("keyPix")]
    public object? KeyPix { get; set; }

    [JsonProperty("acceptedTermLgpd")]
    public bool? AcceptedTermLgpd { get; set; }

    [JsonProperty("costCenterId")]
    public int? CostCenterId { get; set; }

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
}

public class Rdv
{
    [JsonProperty("data")]
    public RdvData? Data { get; set; }
}

public class RdvData
{
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("protocol")]
    public string? Protocol { get; set; }

    [JsonProperty("motive")]
    public string? Motive { get; set; }

    [JsonProperty("ownerId")]
    public int? OwnerId { get; set; }

    [JsonProperty("hasAnnexes")]
    public bool? HasAnnexes { get; set; }

    /// <summary>
    /// Element type object accepts ids of any JSON shape, unlike ExpendituresId below, which is
    /// List&lt;int&gt; and needs each element to convert to an int.
    /// </summary>
    [JsonProperty("advancePaymentsId")]
    public List<object>? AdvancePaymentsId { get; set; }

    [JsonProperty("advanceAmount")]
    public int? AdvanceAmount { get; set; }

    [JsonProperty("reimbursableAmount")]
    public int? ReimbursableAmount { get; set; }

    [JsonProperty("totalAmount")]
    public int? TotalAmount { get; set; }

    /// <summary>
    /// Kept as the raw integer code. No mapping to a named status exists in this class.
    /// </summary>
    [JsonProperty("status")]
    public int? Status { get; set; }

    [JsonProperty("expendituresId")]
    public List<int>? ExpendituresId { get; set; }

    [JsonProperty("flyOrdersId")]
    public List<object>? FlyOrdersId { get; set; }

    [JsonProperty("hotelOrdersId")]
    public List<object>? HotelOrdersId { get; set; }

    [JsonProperty("autoOrdersId")]
    public List<object>? AutoOrdersId { get; set; }

    [JsonProperty("costCenterId")]
    public int? CostCenterId { get; set; }

    [JsonProperty("tagsIds")]
    public List<object>? TagsIds { get; set; }

    [JsonProperty("permissions")]
    public PermissionsDto? Permissions { get; set; }

    [JsonProperty("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("updatedAt")]
    public DateTime UpdatedAt { get; set; }
}

/// <summary>
/// Each flag is nullable, so an absent or null key stays null and is not read as false.
/// </summary>
public class PermissionsDto
{
    [JsonProperty("show")]
    public bool? Show { get; set; }

    [JsonProperty("edit")]
    public bool? Edit { get; set; }

    [JsonProperty("delete")]
    public bool? Delete { get; set; }

    [JsonProperty("sendToApproval")]
    public bool? SendToApproval { get; set; }

    [JsonProperty("archive")]
    public bool? Archive { get; set; }
}

/// <summary>
/// Declared without an initializer, so Data stays null when the "data" key is absent and must be
/// checked before iterating.
/// </summary>
public class FieldsUsedDto
{
    [JsonProperty("data")]
    public List<FieldsUsedData> Data { get; set; }
}

public class FieldsUsedData
{
    /// <summary>
    /// Value is object, so it takes any JSON token. The field's label is reached through
    /// Field.Data.Label.
    /// </summary>
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("value")]
    public object? Value { get; set; }

    [JsonProperty("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("updatedAt")]
    public DateTime UpdatedAt { get; set; }

    [JsonProperty("field")]
    public FieldDetails Field { get; set; }
}

public class FieldDetails
{
    [JsonProperty("data")]
    public FieldData Data { get; set; }
}

public class FieldData
{
    /// <summary>
    /// Non-nullable long: an absent id leaves 0, and a JSON null fails conversion.
    /// </summary>
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("label")]
    public string Label { get; set; }
}
