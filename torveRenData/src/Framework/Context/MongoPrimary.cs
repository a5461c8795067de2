/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace _torveRen.Data.Framework.Context
{
    public class MongoPrimary
    {
        public MongoPrimary()
        {
        }
    }
}
