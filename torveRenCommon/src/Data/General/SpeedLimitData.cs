/*
 * Pairs a place identifier with an integer speed value.
 */
namespace _torveRen.Common.Data.General;

public class SpeedLimitData
{
    public string PlaceId { get; set; }
    public int Speed { get; set; }
}
