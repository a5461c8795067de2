/*
 * Adds an eager ForEach that runs an action on every item, then returns the same sequence.
 */
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Extension;

public static class EnumerableExtensions
{
    public static IEnumerable<T> ForEach<T>(this IEnumerable<T> data, Action<T> act)
    {
        foreach (var b in data)
        {
            act(b);
        }
        // A lazy source is enumerated again if the caller iterates the returned sequence.
        return data;
    }
}
