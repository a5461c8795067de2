/*
 * Holds Newtonsoft.Json shapes for company and vehicle records, where a vehicle carries a
 * BrobotServices block of per-service entries. Company and vehicle fields are all nullable, so
 * keys missing from the JSON simply stay null.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Domain;

/// <summary>
/// Company record: ids come as integers, while registration numbers and codes come as strings.
/// </summary>
public class BrobotCompanyInfo
{
    /// <summary>
    /// An integer here, while TicketData and BrobotDocument take account_id as a string.
    /// </summary>
    [JsonProperty("account_id")]
    public int? AccountId { get; set; }

    [JsonProperty("certificate_expiring_at")]
    public DateTime? CertificateExpiringAt { get; set; }

    [JsonProperty("city_code")]
    public string? CityCode { get; set; }

    [JsonProperty("cnpj")]
    public string? CNPJ { get; set; }

    [JsonProperty("company_id")]
    public int? CompanyId { get; set; }

    [JsonProperty("contract")]
    public string? Contract { get; set; }

    [JsonProperty("created_at")]
    public DateTime? CreatedAt { get; set; }

    [JsonProperty("created_by")]
    public string? CreatedBy { get; set; }

    [JsonProperty("email")]
    public string? Email { get; set; }

    [JsonProperty("id")]
    public int? Id { get; set; }

    [JsonProperty("ie")]
    public string? IE { get; set; }

    [JsonProperty("im")]
    public string? IM { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("phone")]
    public string? Phone { get; set; }

    [JsonProperty("type")]
    public string? Type { get; set; }

    [JsonProperty("uf")]
    public string? UF { get; set; }

    [JsonProperty("updated_at")]
    public DateTime? UpdatedAt { get; set; }
}

/// <summary>
/// Vehicle record as the API returns it, with identifiers, audit fields, the services block and
/// fleet details.
/// </summary>
public class BrobotVehicleInfo
{
    [JsonProperty("id")]
    public int? Id { get; set; }

    [JsonProperty("cnpj")]
    public string? CNPJ { get; set; }

    [JsonProperty("plate")]
    public string? Plate { get; set; }

    [JsonProperty("chassi")]
    public string? Chassi { get; set; }

    [JsonProperty("renavam")]
    public string? Renavam { get; set; }

    [JsonProperty("city_code")]
    public string? CityCode { get; set; }

    [JsonProperty("uf")]
    public string? UF { get; set; }

    [JsonProperty("security_code")]
    public string? SecurityCode { get; set; }

    [JsonProperty("updated_by")]
    public string? UpdatedBy { get; set; }

    [JsonProperty("created_by")]
    public string? CreatedBy { get; set; }

    /// <summary>
    /// A nested object keyed by service name; BrobotServices defines which keys are read.
    /// </summary>
    [JsonProperty("services")]
    public BrobotServices? Services { get; set; }

    [JsonProperty("account_id")]
    public int? AccountId { get; set; }

    [JsonProperty("created_at")]
    public DateTime? CreatedAt { get; set; }

    [JsonProperty("updated_at")]
    public DateTime? UpdatedAt { get; set; }

    [JsonProperty("application")]
    public string? Application { get; set; }

    [JsonProperty("brand")]
    public string? Brand { get; set; }

    [JsonProperty("driver")]
    public string? Driver { get; set; }

    [JsonProperty("fleet_code")]
    public string? FleetCode { get; set; }

    [JsonProperty("kind")]
    public string? Kind { get; set; }

    [JsonProperty("model")]
    public string? Model { get; set; }
}

/// <summary>
/// Maps four service keys. Only autos_dnit uses BrobotServiceWithCredential and so also reads
/// credential_id; the other three use the type named Service.
/// </summary>
public class BrobotServices
{
    [JsonProperty("autos_prf")]
    public Service? AutosPrf { get; set; }

    [JsonProperty("autos_dnit")]
    public BrobotServiceWithCredential? AutosDnit { get; set; }

    [JsonProperty("autos_detran_ms")]
    public Service? AutosDetranMs { get; set; }

    [JsonProperty("autos_inmetro_cronotacografo")]
    public Service? AutosInmetroCronotacografo { get; set; }
}

/// <summary>
/// Base shape for a service entry, holding just the enable flag, which is false when the key is
/// absent.
/// </summary>
public class BrobotService
{
    [JsonProperty("enable")]
    public bool Enable { get; set; }
}

/// <summary>
/// Adds an optional credential_id on top of enable; it is null when the JSON gives none.
/// </summary>
public class BrobotServiceWithCredential : BrobotService
{
    [JsonProperty("credential_id")]
    public int? CredentialId { get; set; }
}
