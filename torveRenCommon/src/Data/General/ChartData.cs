/*
 * One dated chart point carrying a value and a net value.
 */
using System;

namespace _torveRen.Common.Data.General;

public class ChartData
{
    public DateTime Date { get; set; }
    public int Value { get; set; }
    public int NetValue { get; set; }
}
