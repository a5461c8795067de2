/*
 * Get takes no argument. The two update methods store ObjectIds, the same type that
 * IJimiGps.GetNewPositions and IJimiAlarm.GetNewAlarms accept.
 */
using _torveRen.Common.Domain;
using MongoDB.Bson;

namespace _torveRen.Data.Interfaces.Jimi;

public interface IJimiInfo
{
    JimiInfo Get();
    void Insert(JimiInfo jimiInfo);
    void UpdateLastPositionInsertionId(ObjectId lastPositionInsertionId);
    void UpdateLastAlarmInsertionId(ObjectId lastAlarmInsertionId);
}
