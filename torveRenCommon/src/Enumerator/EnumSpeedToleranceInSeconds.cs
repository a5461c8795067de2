namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Speed tolerances whose value equals the number of seconds, so (int)_15 is 15. The names
    /// start with an underscore because C# identifiers cannot begin with a digit.
    /// </summary>
    public enum EnumSpeedToleranceInSeconds
    {
        _0 = 0,
        _5 = 5,
        _10 = 10,
        _15 = 15,
        _20 = 20,
        _30 = 30
    }
}
