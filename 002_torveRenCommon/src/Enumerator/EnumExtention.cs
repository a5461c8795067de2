using System.ComponentModel;
using System.Reflection;

namespace _torveRen.Common.Enumerator;

public static class EnumExtention
{
    public static int ToInt(this Enum value)
    {
        return Convert.ToInt32(value);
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
}
