/*
 * Axle index where each value equals the axle's ordinal, from FIRST (1) through NINTH (9). NONE
 * (0) marks no axle and is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumTyreAxle
    {
        NONE    = 0,
        FIRST   = 1,
        SECOND  = 2,
        THIRD   = 3,
        FOURTH  = 4,
        FIFTH   = 5,
        SIXTH   = 6,
        SEVENTH = 7,
        EIGHTH  = 8,
        NINTH   = 9
    }
}
