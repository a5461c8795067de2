/*
 * JimiGetAlarm parses each AlarmMsg string into JimiAlarm using JimiApi's settings. Properties
 * therefore bind to camel-case keys such as gateTime and msgClass, and dates are read as
 * yyyy-MM-dd HH:mm:ss.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Gateway;

public class JimiAlarmMessage
{
    /// <summary>
    /// Nullable, so a missing or null value stays null rather than 0.
    /// </summary>
    public int? AlarmSerialNo { get; set; }
    public DateTime AlarmTime { get; set; }
    public int AlertType { get; set; }
    public string DeviceImei { get; set; }
    public double GpsSpeed { get; set; }
    public double Lat { get; set; }
    public double Lng { get; set; }
    public int? StorageFaultChannel { get; set; }
    
#pragma warning disable CS8632
    public string? AlarmLabel { get; set; }
#pragma warning restore CS8632
}

public class JimiAlarm
{
    public DateTime GateTime { get; set; }
    public string Imei { get; set; }
    public JimiAlarmMessage Msg { get; set; }
    public int MsgClass { get; set; }
    public string Type { get; set; }
}
