/*
 * Response types for JimiApi's history queries, bound through JimiApi's camel-case settings. Each
 * JimiRoot type carries Code, Msg and, except JimiRootOffline, a Data list. For alarms, other
 * positions and temperature, each Data item holds a JSON string that JimiApi parses a second time
 * into JimiAlarm, JimiOtherTrack or JimiTemDetail. Track and heartbeat items are read in the first
 * pass.
 */
namespace _torveRen.Common.Gateway;

public class JimiAlarmData
{
    /// <summary>
    /// Holds JSON text rather than an object, and JimiGetAlarm parses it again into JimiAlarm.
    /// </summary>
    public string AlarmMsg { get; set; }
}

public class JimiRootAlarm
{
    public int Code { get; set; }

    public string Msg { get; set; }

    public List<JimiAlarmData> Data { get; set; }
}

/// <summary>
/// JimiGetLatestHeartBeat adds each item to a dictionary keyed by DeviceImei with Add, so an IMEI
/// that appears twice in Data throws.
/// </summary>
public class JimiHB
{
    public DateTime GateTime { get; set; }

    public string DeviceImei { get; set; }
}

public class JimiRootHB
{
    public int Code { get; set; }

    public string Msg { get; set; }

    public List<JimiHB> Data { get; set; }
}

public class JimiTrack
{
    public string DeviceImei { get; set; }

    public double Lat { get; set; }

    public double Lng { get; set; }

    public DateTime GpsTime { get; set; }

    public int Direction { get; set; }

    public double GpsSpeed { get; set; }

    public int PostType { get; set; }
    
    public int PostMethod { get; set; }
    
    public int Distance { get; set; }
    
    public int Altitude { get; set; }
    
    public int Acc { get; set; }
    
    public int SatelliteNum { get; set; }
    
    public int GpsMode { get; set; }
    
    public DateTime GateTime { get; set; }
    
    public int Status { get; set; }
}

/// <summary>
/// JimiGetTrackByTime returns Data exactly as parsed, so a response without data yields null
/// instead of an empty list.
/// </summary>
public class JimiRootTrack
{
    public int Code { get; set; }

    public string Msg { get; set; }

    public List<JimiTrack> Data { get; set; }
}

public class JimiLbsJson
{
    public int Mnc { get; set; }
    
    public List<string> CellList { get; set; }

    public int Mcc { get; set; }
}

public class JimiOtherTrack
{
    public string DeviceImei { get; set; }

    public DateTime GateTime { get; set; }
    
    public DateTime GpsTime { get; set; }
    
    public JimiLbsJson LbsJson { get; set; }
    
    /// <summary>
    /// This is a string here, unlike the int PostType on JimiTrack.
    /// </summary>
    public string PostType { get; set; }
}

public class JimiOtherPosMsg
{
    public string OtherPosMsg { get; set; }
}

public class JimiRootOtherTrack
{
    public int Code { get; set; }

    public string Msg { get; set; }

    public List<JimiOtherPosMsg> Data { get; set; }
}

public class JimiTemDetail
{
    public string DeviceImei { get; set; }

    public DateTime GateTime { get; set; }
    
    public float Hum { get; set; }
    
    public int PathNum { get; set; }

    public float Tem { get; set; }
}

public class JimiTemMsg
{
    public string TemMsg { get; set; }
}

public class JimiRootTem
{
    public int Code { get; set; }

    public string Msg { get; set; }

    public List<JimiTemMsg> Data { get; set; }
}

public class JimiRootOffline
{
    public int Code { get; set; }

    public string Msg { get; set; }
}
