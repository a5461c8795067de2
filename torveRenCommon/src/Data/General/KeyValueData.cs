/*
 * A generic mutable pair holding a key of type T and a value of type U.
 */
namespace _torveRen.Common.Data.General
{
    public class KeyValueData<T,U>
    {
        public T Key { get; set; }
        public U Value { get; set; }
    }
}
