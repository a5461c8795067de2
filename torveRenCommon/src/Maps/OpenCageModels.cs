/*
 * Defines the classes that Newtonsoft.Json fills from an OpenCage geocoding reply: a response
 * holding status, count and results, where each result carries components, geometry, confidence
 * and optional road annotations. Two computed properties, ignored for JSON, turn the raw data into
 * values for the application. FirstAddress maps the most confident result to an AddressData, and
 * FullAddress joins the non-empty address parts into one line.
 */
using _torveRen.Common.Data.General;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Maps
{
    public class GeocoderResponse
    {
        [JsonProperty("results")]
        public Location[] Results { get; set; }
        [JsonProperty("status")]
        public RequestStatus Status { get; set; }
        [JsonProperty("total_results")]
        public int TotalResults { get; set; }
        [JsonIgnore]
        public AddressData FirstAddress
        {
            get
            {
                // OrderByDescending is a stable sort, so among results with equal Confidence the
                // earliest one in the reply wins; a null or empty Results gives a null
                // FirstAddress.
                var firstAddressWithResults = Results?.OrderByDescending(x => x.Confidence).FirstOrDefault();
                // Street is taken from Road, and StreetNumber from Number, which is read from
                // house_number.
                return firstAddressWithResults == null ? null : new AddressData()
                {
                    City = firstAddressWithResults.Components.City!,
                    Country = firstAddressWithResults.Components.Country!,
                    County = firstAddressWithResults.Components.County!,
                    Point = firstAddressWithResults.Geometry.Point,
                    Postcode = firstAddressWithResults.Components.Postcode!,
                    State = firstAddressWithResults.Components.State!,
                    Street = firstAddressWithResults.Components.Road!,
                    StreetNumber = firstAddressWithResults.Components.Number!
                };
            }
        }
    }

    public class Location
    {
        [JsonProperty("annotations")]
        public Annotations Annotations { get; set; }
        [JsonProperty("formatted")]
        public string Formatted { get; set; }
        /// <summary>
        /// FirstAddress compares this value to pick the best result.
        /// </summary>
        [JsonProperty("confidence")]
        public int Confidence { get; set; }
        [JsonProperty("components")]
        public AddressComponent Components { get; set; }
        [JsonProperty("geometry")]
        public Geometry Geometry { get; set; }
    }

    public class Annotations
    {
        /// <summary>
        /// Filled only when the reply includes annotations; Get in OpenCage requests
        /// no_annotations=1 by default.
        /// </summary>
        [JsonProperty("RoadInfo")]
        public RoadInfo RoadInfo { get; set; }
    }

    public class Geometry
    {
        [JsonProperty("lat")]
        public double Latitude { get; set; }
        [JsonProperty("lng")]
        public double Longitude { get; set; }
        /// <summary>
        /// Builds a new PointData on each read from the current latitude and longitude.
        /// </summary>
        [JsonIgnore]
        public PointData Point => new()
        {
            Latitude = this.Latitude,
            Longitude = this.Longitude
        };
    }

    public class RoadInfo
    {
        [JsonProperty("drive_on")]
        public string DriveOn { get; set; }
        [JsonProperty("road")]
        public string Road { get; set; }
        [JsonProperty("road_type")]
        public string? RoadType { get; set; }
        /// <summary>
        /// These values are nullable, so an absent value deserializes as null rather than 0.
        /// </summary>
        [JsonProperty("maxspeed")]
        public int? MaxSpeed { get; set; }
        [JsonProperty("lanes")]
        public int? Lanes { get; set; }
        [JsonProperty("surface")]
        public string Surface { get; set; }
    }

    /// <summary>
    /// OpenCage's error handling also builds this class locally, where Code may be an HTTP status,
    /// a WebExceptionStatus value or 0.
    /// </summary>
    public class RequestStatus
    {
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("code")]
        public int Code { get; set; }
    }

    /// <summary>
    /// Every field is nullable, so parts missing from a reply stay null.
    /// </summary>
    public class AddressComponent
    {
        [JsonProperty("_type")]
        public string? Type { get; set; }
        [JsonProperty("road_type")]
        public string? RoadType { get; set; }
        [JsonProperty("Country")]
        public string? Country { get; set; }
        [JsonProperty("StateDistrict")]
        public string? StateDistrict { get; set; }
        [JsonProperty("CountryCode")]
        public string? CountryCode { get; set; }
        [JsonProperty("State")]
        public string? State { get; set; }
        [JsonProperty("Suburb")]
        public string? Suburb { get; set; }
        [JsonProperty("City")]
        public string? City { get; set; }
        [JsonProperty("city_district")]
        public string? CityDistrict { get; set; }
        [JsonProperty("village")]
        public string? Village { get; set; }
        [JsonProperty("town")]
        public string? Town { get; set; }
        [JsonProperty("BusStop")]
        public string? BusStop { get; set; }
        [JsonProperty("County")]
        public string? County { get; set; }
        [JsonProperty("Road")]
        public string? Road { get; set; }
        [JsonProperty("house_number")]
        public string? Number { get; set; }
        [JsonProperty("Postcode")]
        public string? Postcode { get; set; }
        [JsonIgnore]
        public string? FullAddress
        {
            get
            {
                // Parts are added in the order number, road, locality, state, postcode, and null
                // or empty ones are skipped.
                List<string> fullAddressList = new List<string>();
                if (!string.IsNullOrEmpty(Number))
                    fullAddressList.Add(Number);
                if (!string.IsNullOrEmpty(Road))
                    fullAddressList.Add(Road);
                // Only the first non-empty value of City, Town, Village and CityDistrict is used
                // as the locality.
                if (!string.IsNullOrEmpty(City))
                    fullAddressList.Add(City);
                else if (!string.IsNullOrEmpty(Town))
                    fullAddressList.Add(Town);
                else if (!string.IsNullOrEmpty(Village))
                    fullAddressList.Add(Village);
                else if (!string.IsNullOrEmpty(CityDistrict))
                    fullAddressList.Add(CityDistrict);
                if (!string.IsNullOrEmpty(State))
                    fullAddressList.Add(State);
                if (!string.IsNullOrEmpty(Postcode))
                    fullAddressList.Add(Postcode);
                // For example, Number 12, Road Main St, an empty City, Town Ely, no State and
                // Postcode CB7 give "12, Main St, Ely, CB7"; with no parts the result is an empty
                // string, not null.
                return string.Join(", ", fullAddressList);
            }
        }
    }
}
