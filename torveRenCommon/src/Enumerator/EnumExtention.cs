using System.ComponentModel;
using System.Reflection;

namespace _torveRen.Common.Enumerator;

public static class EnumExtention
{
    public static int ToInt(this Enum value)
    {
        return Convert.ToInt32(value);
    }

    public static long ToLong(this Enum value)
    {
        return Convert.ToInt64(value);
    }

    /// <summary>
    /// The [Description] text of the member, else the member name.
    /// </summary>
    public static string GetDescription(this Enum value)
    {
        var name = value.ToString();
        var field = value.GetType().GetField(name);
        return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
    }

    /// <summary>
    /// The milliseconds of the member's [Tolerance], else 0.
    /// </summary>
    public static int GetTolerance(this Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        return field?.GetCustomAttribute<_torveRen.Common.Attributes.ToleranceAttribute>()?.Milliseconds ?? 0;
    }

    /// <summary>
    /// True when the value has the flag set, or (list form) any one of the flags.
    /// </summary>
    public static bool ContainsFlag(this Enum value, Enum flag)
    {
        return value.HasFlag(flag);
    }

    public static bool ContainsFlag(this Enum value, List<Enum> flags)
    {
        return flags.Any(value.HasFlag);
    }

    /// <summary>
    /// True when the value is one of values.
    /// </summary>
    public static bool BelongTo(this Enum value, List<Enum> values)
    {
        return values.Contains(value);
    }
}
