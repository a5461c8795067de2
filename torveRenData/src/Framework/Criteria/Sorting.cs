using System.Linq.Expressions;

namespace _torveRen.Data.Framework.Criteria;

/// <summary>
/// The member a result is ordered by, and the direction.
/// </summary>
public class Sorting<T>
{
    public Sorting(Expression<Func<T, object>> key, EnumSortOrder order)
    {
        Key = key;
        Order = order;
    }

    public Expression<Func<T, object>> Key { get; }
    public EnumSortOrder Order { get; }
}

public static class CriteriaExtensions
{
    public static IQueryable<T> Sort<T>(this IQueryable<T> source, Sorting<T> sorting)
    {
        return sorting.Order == EnumSortOrder.DESC ? source.OrderByDescending(sorting.Key) : source.OrderBy(sorting.Key);
    }

    public static IQueryable<T> Page<T>(this IQueryable<T> source, Paging paging)
    {
        return source.Skip((paging.PageIndex - 1) * paging.PageSize).Take(paging.PageSize);
    }
}
