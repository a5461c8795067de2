/*
 * Wraps an HTTP status code and, in the generic form, a list of results.
 */
using System.Net;

namespace _torveRen.Common.Domain;

public class BrobotResponse
{
    public HttpStatusCode StatusCode { get; set; }
}

public class BrobotResponse<T> : BrobotResponse
{
    public List<T> Data { get; set; } = null!;
}
