/*
 * Holds Newtonsoft.Json shapes for a paged API reply, each property bound to a snake_case JSON key
 * through JsonProperty. BrobotDto<T> is the envelope with status, data, errors and Meta paging
 * counters. TicketData and BrobotDocument describe records that can be carried as its data, and a
 * ticket lists its documents.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Domain;

public class BrobotDto<T>
{
    [JsonProperty("status")] public string Status { get; set; }

    /// <summary>
    /// Typed by the caller's T, so one envelope class can carry different payloads.
    /// </summary>
    [JsonProperty("data")] public T Data { get; set; }

    /// <summary>
    /// Typed as object, so any JSON shape under errors is accepted and left for the caller to
    /// inspect.
    /// </summary>
    [JsonProperty("errors")] public object Errors { get; set; }

    [JsonProperty("meta")] public Meta Meta { get; set; }
}

public class TicketData
{
    [JsonProperty("id")] public int Id { get; set; }

    /// <summary>
    /// Nullable, so an absent or null value_cents stays null instead of becoming 0.
    /// </summary>
    [JsonProperty("value_cents")] public int? ValueCents { get; set; }

    [JsonProperty("points")] public int? Points { get; set; }

    [JsonProperty("account_id")] public string AccountId { get; set; }

    [JsonProperty("ait")] public string Ait { get; set; }

    [JsonProperty("plate")] public string Plate { get; set; }

    [JsonProperty("renavam")] public string Renavam { get; set; }

    [JsonProperty("status")] public string Status { get; set; }

    [JsonProperty("cnpj")] public string Cnpj { get; set; }

    [JsonProperty("situation")] public string Situation { get; set; }

    [JsonProperty("code")] public string Code { get; set; }

    [JsonProperty("description")] public string Description { get; set; }

    [JsonProperty("local")] public string Local { get; set; }

    [JsonProperty("ticket_class")] public string TicketClass { get; set; }

    [JsonProperty("ticket_subclass")] public string TicketSubclass { get; set; }

    [JsonProperty("uf")] public string Uf { get; set; }

    [JsonProperty("city_code")] public string CityCode { get; set; }

    [JsonProperty("issuing_authority")] public string IssuingAuthority { get; set; }

    [JsonProperty("formatted_issuing_authority")]
    public string FormattedIssuingAuthority { get; set; }

    /// <summary>
    /// Deadlines and expiry are kept as the raw JSON strings, unlike the occurred, paid, created
    /// and updated times, which are parsed into DateTime.
    /// </summary>
    [JsonProperty("appeal_deadline")] public string AppealDeadline { get; set; }

    [JsonProperty("indication_deadline")] public string IndicationDeadline { get; set; }

    [JsonProperty("expired_at")] public string ExpiredAt { get; set; }

    /// <summary>
    /// The JSON key boleto_due_date is bound to TicketDueDate, so searching by property name will
    /// not find the wire key.
    /// </summary>
    [JsonProperty("boleto_due_date")] public string TicketDueDate { get; set; }

    /// <summary>
    /// Non-nullable, so a null occurred_at makes Newtonsoft.Json raise an error, while a missing
    /// key leaves default(DateTime).
    /// </summary>
    [JsonProperty("occurred_at")] public DateTime OccurredAt { get; set; }

    /// <summary>
    /// Nullable, so a null paid_at deserializes to null.
    /// </summary>
    [JsonProperty("paid_at")] public DateTime? PaidAt { get; set; }

    [JsonProperty("consulted_authorities")]
    public List<string> ConsultedAuthorities { get; set; }

    [JsonProperty("created_at")] public DateTime CreatedAt { get; set; }

    [JsonProperty("updated_at")] public DateTime UpdatedAt { get; set; }

    [JsonProperty("barcode_digits")] public string BarcodeDigits { get; set; }

    [JsonProperty("documents")] public List<BrobotDocument> Documents { get; set; }
}

public class Meta
{
    [JsonProperty("total_count")] public int TotalCount { get; set; }

    [JsonProperty("count")] public int Count { get; set; }

    [JsonProperty("total_pages")] public int TotalPages { get; set; }

    [JsonProperty("current_page")] public int CurrentPage { get; set; }

    /// <summary>
    /// PrevPage is object while NextPage is int?, so a previous-page value is kept in whatever form
    /// the JSON gives it.
    /// </summary>
    [JsonProperty("prev_page")] public object PrevPage { get; set; }

    [JsonProperty("next_page")] public int? NextPage { get; set; }

    /// <summary>
    /// Held as a string, so a numeric per_page must be parsed before arithmetic.
    /// </summary>
    [JsonProperty("per_page")] public string PerPage { get; set; }
}

public class BrobotDocument
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("account_id")] public string AccountId { get; set; }

    [JsonProperty("kind")] public string Kind { get; set; }

    [JsonProperty("filename")] public string Filename { get; set; }

    [JsonProperty("detail")] public object Detail { get; set; }

    [JsonProperty("artifact_id")] public int ArtifactId { get; set; }

    [JsonProperty("owner_type")] public string OwnerType { get; set; }

    [JsonProperty("owner_id")] public int OwnerId { get; set; }

    [JsonProperty("created_at")] public DateTime CreatedAt { get; set; }

    [JsonProperty("updated_at")] public DateTime UpdatedAt { get; set; }
}
