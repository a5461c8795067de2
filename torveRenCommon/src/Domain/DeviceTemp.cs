/*
 * Models a tracked device as a MongoDB document that is also serialized to JSON through
 * Newtonsoft, with its ObjectId fields passed through ObjectIdConverter. Stored data such as
 * serial number, status, vehicle type and drivers feed read-only display properties marked
 * BsonIgnore. These build the display name, the type text and a driver HTML fragment on each read.
 * Manufacturer falls back to a default through its private backing field.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using _torveRen.Resources.Tracking.Live;
using static _torveRen.Common.Enumerator.EnumExtention;

namespace _torveRen.Common.Domain;

public class DeviceTemp
{
    #region Private Fields

    /// <summary>
    /// Zero means unset; the Manufacturer getter replaces it with QUANTA's value.
    /// </summary>
    private int manufacturer;

    #endregion

    #region Public Properties

    [BsonId]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId ID { get; set; }

    [BsonRequired]
    public ObjectId DeviceId { get; set; }

    [BsonRequired]
    public int ID_Product { get; set; }

    [BsonRequired]
    public string SerialNumber { get; set; }

    [BsonIgnoreIfNull]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId? ID_User { get; set; }

    [BsonIgnoreIfNull]
    public string Name { get; set; }

    [BsonIgnoreIfNull]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId? VehicleInfoId { get; set; }

    [BsonRequired]
    public int Status { get; set; }

    [BsonIgnore]
    public string NameFormatted
    {
        // Example: Name "Truck", SerialNumber "123" and a DELETED status give "Truck (123)
        // (Deletado)"; with no Name the result is "123 (123)"; with neither Name nor SerialNumber
        // it is null, or " (Deletado)" when deleted.
        get
        {
            var str = Name;
            if (string.IsNullOrEmpty(str))
                str = SerialNumber;

            if (!string.IsNullOrEmpty(SerialNumber))
                str += " (" + SerialNumber + ")";

            if (Status == EnumDeviceStatus.DELETED.ToInt())
                str += " (Deletado)";

            return str;
        }
    }

    [BsonIgnoreIfNull]
    public string Model { get; set; }

    [BsonIgnoreIfNull]
    public string Brand { get; set; }

    [BsonIgnoreIfNull]
    [BsonRepresentation(BsonType.Int32)]
    public EnumFipeType Type { get; set; }

    [BsonIgnore]
    public string TypeString => Type.ToString();

    [BsonIgnore]
    public string FormatedTypeString => Type.GetDescription();

    [BsonIgnoreIfNull]
    [BsonRepresentation(BsonType.Int32)]
    public EnumFipeSubType SubType { get; set; }

    [BsonIgnoreIfNull]
    public int YearModel { get; set; }

    [BsonIgnoreIfNull]
    public Dictionary<string, string> SubUserdId { get; set; }

    [BsonIgnoreIfNull]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId? CompanyId { get; set; }

    [BsonIgnoreIfNull]
    public int Manufacturer
    {
        get
        {
            // Because the getter substitutes QUANTA for zero, a document saved with an unset
            // manufacturer is written with QUANTA's value, and a stored 0 also reads back as
            // QUANTA.
            if (manufacturer == 0)
                return EnumManufacturer.QUANTA.ToInt();

            return manufacturer;
        }
        set => manufacturer = value;
    }

    [BsonIgnoreIfNull]
    public List<DeviceDriver> Drivers { get; set; }

    /// <summary>
    /// Empty when there are no drivers or when a MAXTRACK device has iButton enabled. Otherwise it
    /// is a span whose data-id lists the driver ids joined by commas, for example 'a,b', wrapped
    /// around the DevicesList.Loading resource text.
    /// </summary>
    [BsonIgnore]
    public string DriversName =>
        Drivers == null || Drivers.Count == 0 ||
        (EnumManufacturer.MAXTRACK.ToInt() == Manufacturer && iButtonEnabled)
            ? ""
            : $"<span class='device-driver-list' data-id='{string.Join(",", Drivers.Select(x => x.DriverId))}'>{DevicesList.Loading}</span>";

    [BsonIgnoreIfNull]
    public bool iButtonEnabled { get; set; }

    [BsonIgnoreIfNull]
    public uint ShortId { get; set; }

    #endregion
}
