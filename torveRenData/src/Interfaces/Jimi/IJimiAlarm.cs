/*
 * Reads alarm_his_c450 records by id, by IMEI with an optional end time, or by an ObjectId.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Jimi;

public interface IJimiAlarm
{
    alarm_his_c450 Get(string id);
    List<alarm_his_c450> GetByDeviceImei(string imei, DateTime start, DateTime? end = null);
    List<alarm_his_c450> GetNewAlarms(MongoDB.Bson.ObjectId objectId);
}
