/*
 * Holds one device's totals of acceleration, braking and curve events, each split into normal and
 * critical counts. It is a flat summary row with plain settable integers and no logic, and
 * DeviceId is a string here, not an ObjectId.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
namespace _torveRen.Common.Domain;

public class DeviceEventLogAgrouped
{
    public DeviceEventLogAgrouped()
    {
    }
    
    public string DeviceName { get; set; }

    public string DeviceId { get; set; }
    
    public int AccelerationExceedNormalTotal { get; set; }
    
    public int DecelerationExceedNormalTotal { get; set; }
    
    public int CurveExceedNormalTotal { get; set; }
    
    public int AccelerationExceedCriticalTotal { get; set; }

    public int DecelerationExceedCriticalTotal { get; set; }

    public int CurveExceedCriticalTotal { get; set; }
    
}
