/*
 * Picks a random member of the sequence initial, initial+sumWith, … up to final, or 0 when initial
 * exceeds final; sumWith must be positive.
 */
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Utilities;
public static class RandomManager
{
    public static int Get(int initial, int final, int sumWith)
    {
        var list = new List<int>();
        for (; initial <= final; initial = initial + sumWith)
        {
            list.Add(initial);
        }
        return list.OrderBy(x => System.Guid.NewGuid()).FirstOrDefault();
    }
}
