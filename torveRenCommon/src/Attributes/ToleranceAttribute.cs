/*
 * Attribute holding a tolerance in milliseconds, which can be changed after construction.
 */
namespace _torveRen.Common.Attributes
{
    public class ToleranceAttribute : System.Attribute
    {
        public ToleranceAttribute(int milliseconds)
        {
            Milliseconds = milliseconds;
        }
        public int Milliseconds { get; set; }
    }
}
