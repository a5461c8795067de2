using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// A position in short form, as the trip and sensor reports read it.
/// </summary>
public class DeviceGpsSimpleData
{
    public string Id { get; set; }
    public string DeviceId { get; set; }
    public DateTime CreationTime { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double Speed { get; set; }
    public int Rpm { get; set; }
    public double Odometer { get; set; }
    public int Ignition { get; set; }
    public bool Edn2 { get; set; }
    public bool Edn3 { get; set; }
    public string IButton { get; set; }
    public long TrCode { get; set; }
    public string DriverId { get; set; }
    public DeviceGeoFence DeviceGeoFence { get; set; }
    public DevicePointOfInterest DevicePointOfInterest { get; set; }
    public LocationNew Location { get; set; }

    public bool IgnitionOn => Ignition == EnumEventType.ON.ToInt();

    public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime);

    public string Address => Location?.FullAddress ?? string.Empty;

    public string PointOfInterest => Presentation.DataDisplayFormat.EncodeLocationContext(DevicePointOfInterest, DeviceGeoFence, false);

    /// <summary>
    /// A point of interest or fence a trip starts from.
    /// </summary>
    public class NewDevicePointAndGeoOfInterest
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
