namespace _torveRen.Common.Enumerator;

public static class EnumHelper<T> where T : struct, Enum
{
    /// <summary>
    /// The [Description] text of the member, else the member name.
    /// </summary>
    public static string ToString(T value)
    {
        return value.GetDescription();
    }

    public static string ToString(int value)
    {
        return ToString((T)Enum.ToObject(typeof(T), value));
    }

    public static IEnumerable<T> GetValues()
    {
        return Enum.GetValues<T>();
    }
}
