/*
 * Driving-event categories with implicit values counting from 0, so SPEED_EXCEED0 is 0 and
 * MAX_DRIVING_TIME_EXCEEDED is 18. Inserting a member renumbers everything after it.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumEventScoringType
    {
        SPEED_EXCEED0,
        SPEED_EXCEED10,
        SPEED_EXCEED20,
        SPEED_EXCEED50,
        IDLING_TIME_EXCEED,
        MOVING_OUTSIDE_ALLOWED_PERIOD,
        RPM_STOPPED_EXCEED,
        RPM_MOVING_EXCEED,
        ACCELERATION_EXCEED,
        CURVE_EXCEED,
        DECELERATION_EXCEED,
        ACCELERATION_EXCEED_DANGEROUS,
        CURVE_EXCEED_DANGEROUS,
        DECELERATION_EXCEED_DANGEROUS,
        SPEED_ROAD_EXCEED10,
        SPEED_ROAD_EXCEED20,
        SPEED_ROAD_EXCEED50,
        SPEED_EXCEED_ALL,
        MAX_DRIVING_TIME_EXCEEDED
    }
}
