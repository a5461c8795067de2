using System.Linq.Expressions;

namespace _torveRen.Common.Linq;

public static class MemberExtractor
{
    /// <summary>
    /// The name of the member a selector such as x => x.Name reads; a boxing conversion to object
    /// is looked through. Null when the body is no member access.
    /// </summary>
    public static string GetMemberName<T, TR>(this Expression<Func<T, TR>> expression)
    {
        var body = expression.Body;
        if (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            body = unary.Operand;

        return (body as MemberExpression)?.Member.Name;
    }
}
