/*
 * Extension methods on lists of numbers that compute quartiles, sample standard deviations, bands
 * of one to three deviations around the mean, sorted copies and trimmed lists. The deviation-band
 * methods build on the standard-deviation overloads, and the decimal overloads convert to double
 * and reuse the double path. The quartile methods read the list at positional indexes, so the
 * caller must pass it already in ascending order, for example through OrderList.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Utilities;

public static class Statistics
{
    public static double GetLowerQuartile(this List<double> sample)
    {
        return GetQuartile(sample, 0.25);
    }

    public static double GetUpperQuartile(this List<double> sample)
    {
        return GetQuartile(sample, 0.75);
    }

    public static double GetInterQuartileRange(this List<double> sample)
    {
        return GetUpperQuartile(sample) - GetLowerQuartile(sample);
    }

    /// <summary>
    /// Uses position quartile*(count+1), counting from one; a whole position picks that element,
    /// otherwise it interpolates toward the next one. With 7 items and 0.25, the position is 2, so
    /// index 1 is returned; with 8 items it is 2.25, so the result is sample[1] plus
    /// 0.25*(sample[2]-sample[1]).
    /// </summary>
    private static double GetQuartile(this List<double> sample, double quartile)
    {
        // Lists of one or two values return the first element for every quartile, so their
        // interquartile range is 0.
        if (sample.Count() < 3) //if the list has fewer than three observations
        {
            return sample.ElementAt(0);
        }
        
        double result;
        
        var n = ( quartile * ( sample.Count() + 1 ));
        
        var remainder = n % 1;
        // Turns the one-based position into a zero-based index.
        n = Math.Floor(n) - 1;

        if (remainder.Equals(0))
        {
            result = sample.ElementAt((int)n);
        }
        else
        {
            var lower = sample.ElementAt((int)n);
            var interpolation = GetInterpolate(lower, sample.ElementAt((int)(n + 1)), remainder);
            result = lower + interpolation;
        }

        return result;
    }

    private static double GetInterpolate(double a, double b, double remainder)
    {
        return ( b - a ) * remainder;
    }
    
    /// <summary>
    /// Computes the sample deviation in a single pass, updating a running mean and a running sum of
    /// squared differences for each value.
    /// </summary>
    public static double GetStandardDeviation(this List<int> list)
    {
        double oldMean = 0;
        double oldSum  = 0;
        // Starts at 1 and is incremented once per value, so after k values it holds k+1 and
        // accumulator-2 is the k-1 divisor.
        var accumulator    = 1;
        var newMean    = 0.0;
        var newSum     = 0.0;
        foreach (var d in list)
        {
            oldMean = newMean;
            oldSum  = newSum;
            newMean = oldMean + (d - oldMean) / accumulator;
            newSum  = oldSum + (d - oldMean) * (d - newMean);
            accumulator++;
        }

        return Math.Sqrt(newSum / (accumulator - 2));
    }

    /// <summary>
    /// This function calculate the standard deviation from a List
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static double GetStandardDeviation(this List<double> list)
    {
        // Returns 0 when there are fewer than two values. Otherwise it divides by count-1: for
        // [2,4] the mean is 3, the squares sum to 2, and the result is sqrt(2), about 1.414.
        if (list.Count < 2)
            return 0;
        var avg = list.Average();
        double standardDeviation = 0;
        foreach (var d in list)
        {
             standardDeviation += (d - avg) * (d - avg);
        }
        return Math.Sqrt(standardDeviation / (list.Count - 1));
    }
    
    /// <summary>
    /// This function calculate the standard deviation from a List
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static decimal GetStandardDeviation(this List<decimal> list)
    {
        // Computes in double precision and casts back, so the result carries double rounding.
        return (decimal)GetStandardDeviation(list.Select(d => System.Convert.ToDouble(d)).ToList());
    }
    
    public static double GetDeviationLower1(this List<double> list)
    {
        // The empty check returns 0 before Average would throw. A single value has deviation 0, so
        // the band collapses to that value.
        if (list.Count > 0)
        {
            return list.Average() - list.GetStandardDeviation();
        }
        return 0;
    }
    
    public static double GetDeviationLower2(this List<double> list)
    {
        if (list.Count > 0)
        {
            return list.Average() - list.GetStandardDeviation() * 2;
        }
        return 0;
    }
    
    public static double GetDeviationLower3(this List<double> list)
    {
        if (list.Count > 0)
        {
            return list.Average() - list.GetStandardDeviation() * 3;
        }
        return 0;
    }
    
    public static double GetDeviationOuter1(this List<double> list)
    {
        if (list.Count > 0)
        {
            return list.Average() + list.GetStandardDeviation();
        }
        return 0;
    }
    
    public static double GetDeviationOuter2(this List<double> list)
    {
        if (list.Count > 0)
        {
            return list.Average() + list.GetStandardDeviation() * 2;
        }
        return 0;
    }
    
    public static decimal GetDeviationOuter2(this List<decimal> list)
    {
        if (list.Count > 0)
        {
            // Uses the decimal overloads of Average and GetStandardDeviation.
            return list.Average() + list.GetStandardDeviation() * 2;
        }
        return 0;
    }
    
    public static double GetDeviationOuter3(this List<double> list)
    {
        if (list.Count > 0)
        {
            return list.Average() + list.GetStandardDeviation() * 3;
        }
        return 0;
    }

    /// <summary>
    /// Returns a new sorted list and leaves the input as it was.
    /// </summary>
    public static List<double> OrderList(this List<double> list)
    {
        return list.OrderBy(d => d).ToList();
    }

    public static List<decimal> OrderList(this List<decimal> list)
    {
        return list.OrderBy(d => d).ToList();
    }

    /// <summary>
    /// Sorts and shrinks the list passed in, and returns that same instance rather than a copy.
    /// </summary>
    public static List<double> ClearOutSider(this List<double> list, double percent)
    {
        // Truncates the count: 10 items at 10% gives take=1, removing the smallest and largest
        // value; 5% of 10 gives 0 and removes nothing. Above 50%, the second RemoveRange has too
        // few items left and throws.
        int take = (int)((double)list.Count * (percent / 100.0));
        list.Sort();
        list.RemoveRange(0, take);
        list.RemoveRange(list.Count - take, take);
        return list;
    }
}
