/*
 * Turns a lambda that picks a member of T into a display label: the member name comes from
 * MemberExtractor.GetMemberName, and T's public property of that name supplies its
 * DescriptionAttribute text instead when it has one.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using _torveRen.Common.Linq;

namespace _torveRen.Common.Extension
{
    static class PropertyInfo
    {
        public static string GetDescription<T>(Expression<Func<T, Object>> prop)
        {
            // get type
            var type = typeof(T);

            // get member
            var memberName = MemberExtractor.GetMemberName(prop);

            // get property
            if (memberName != null)
            {
                var property = type.GetProperty(memberName);
                if (property != null)
                {
                    if (Attribute.GetCustomAttribute(property, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                        memberName = attribute.Description;
                }
            }

            // Falls back to the plain member name, or null when none could be extracted.
            return memberName;
        }
    }
}
