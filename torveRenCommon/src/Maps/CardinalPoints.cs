/*
 * Compass directions, with the four main points first and then the four intercardinal points (0 to
 * 7). A struct pairs one direction with a low and a high bound.
 */
namespace _torveRen.Common.Maps
{
    public enum CardinalPoints
    {
        N  = 0,
        E  = 1,
        W  = 2,
        S  = 3,
        NE = 4,
        NW = 5,
        SE = 6,
        SW = 7
    }
    /// <summary>
    /// A value type, so assignment copies all three fields. Its default is N with both bounds at 0.
    /// </summary>
    public struct CardinalRanges
    {
        public CardinalPoints cardinalPoints;
        public double lowRange;
        public double highRange;
    }
}
