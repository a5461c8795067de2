using _torveRen.Common.Enumerator;
using MongoDB.Bson;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// A device in short form, as the overview lists show it.
/// </summary>
public class DeviceOverview
{
    public ObjectId Id { get; set; }
    public ObjectId UserId { get; set; }
    public DateTime Date { get; set; }
    public string DeviceName { get; set; }
    public string DevicePlate { get; set; }
    public string SerialNumber { get; set; }
    public string ICCID { get; set; }
    public EnumManufacturer Manufacturer { get; set; }
    public int ID_Product { get; set; }
    public int Status { get; set; }
    public bool OnTest { get; set; }
    public bool ReadOnly { get; set; }
    public int? MaxTimeWithoutSignal { get; set; }
    public DateTime? LastSendAlertWhithoutSignal { get; set; }
}
