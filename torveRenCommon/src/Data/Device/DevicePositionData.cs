using _torveRen.Common.Domain;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// The position of a device at a time, taken from one message.
/// </summary>
public class DevicePositionData
{
    public string Id { get; set; }
    public string DeviceId { get; set; }
    public DateTime PositionDateTime { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double? Odometer { get; set; }
    public double? Hourmeter { get; set; }

    /// <summary>
    /// Takes the position of the message; false (and nothing taken) when it has none.
    /// </summary>
    public bool Load(DeviceMessageNew message)
    {
        if (message?.Gps == null)
            return false;

        Id = message.Id.ToString();
        DeviceId = message.DeviceId.ToString();
        PositionDateTime = message.PositionDateTime;
        Latitude = message.Gps.Latitude;
        Longitude = message.Gps.Longitude;
        Odometer = message.Gps.Odometer;
        Hourmeter = message.Gps.Hourmeter;
        return true;
    }

    public bool IsHourmeterLoaded() => Hourmeter.HasValue;
}
