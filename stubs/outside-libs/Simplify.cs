// Stand-in for the Simplify.NET package (not served here): the point type that
// Utilities/Convert.ToListPointData reads.
namespace Simplify.NET;

public class Point
{
    public double X { get; set; }
    public double Y { get; set; }
}
