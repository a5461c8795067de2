/*
 * Mirrors a paginated JSON payload for Newtonsoft.Json: a list of data items plus a meta block.
 * Its pagination object maps snake_case keys such as per_page onto the properties below.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Domain;

public class OnFlyDto
{
    [JsonProperty("data")]
    public List<OnFlyDtoData> Data { get; set; }

    [JsonProperty("meta")]
    public OnFlyDtoMeta Meta { get; set; }
}

public class OnFlyDtoMeta
{
    [JsonProperty("pagination")]
    public OnFlyPagination Pagination { get; set; }
}

public class OnFlyPagination
{
    [JsonProperty("total")]
    public int Total { get; set; }

    [JsonProperty("count")]
    public int Count { get; set; }

    [JsonProperty("per_page")]
    public int PerPage { get; set; }

    [JsonProperty("current_page")]
    public int CurrentPage { get; set; }

    [JsonProperty("total_pages")]
    public int TotalPages { get; set; }
}
