/*
 * Holds one address split into parts, plus a status code and exception text that Json.NET skips,
 * and builds a single display line from whichever parts are filled.
 */
using System.Text;
using Newtonsoft.Json;

namespace _torveRen.Common.Data.General;

public class AddressData
{
    /// <summary>
    /// JsonIgnore keeps Status and Exception out of any JSON that Json.NET writes or reads.
    /// </summary>
    [JsonIgnore]
    [System.ComponentModel.Description("Status Code")]
    public string Status { get; set; }

    [JsonIgnore]
    [System.ComponentModel.Description("Exception")]
    public string Exception { get; set; }

    public string StreetNumber { get; set; }
    public string Street { get; set; }
    public string City { get; set; }
    public string County { get; set; }
    public string State { get; set; }
    public string State2 { get; set; }
    public string State3 { get; set; }
    public string Postcode { get; set; }
    public string Country { get; set; }
    public PointData Point { get; set; }

    /// <summary>
    /// Appends the non-empty parts in the order Street, StreetNumber, City, State, State2, State3,
    /// Postcode, each followed by ", ", then trims trailing commas and spaces. County, Country and
    /// Point are left out. Example: Street "Main", StreetNumber "12" and City "Lima" give "Main,
    /// 12, Lima". If every part is empty, the result is an empty string.
    /// </summary>
    public string FullAddress
    {
        get
        {
            StringBuilder address = new();

            if (!string.IsNullOrEmpty(Street))
                address.Append(Street + ", ");

            if (!string.IsNullOrEmpty(StreetNumber))
                address.Append(StreetNumber + ", ");

            if (!string.IsNullOrEmpty(City))
                address.Append(City + ", ");

            if (!string.IsNullOrEmpty(State))
                address.Append(State + ", ");

            if (!string.IsNullOrEmpty(State2))
                address.Append(State2 + ", ");

            if (!string.IsNullOrEmpty(State3))
                address.Append(State3 + ", ");

            if (!string.IsNullOrEmpty(Postcode))
                address.Append(Postcode + ", ");
            return address.ToString().TrimEnd(',', ' ');
        }
    }
}
