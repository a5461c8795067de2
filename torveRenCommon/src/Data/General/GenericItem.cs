/*
 * Pairs a display text with a string value.
 */
namespace _torveRen.Common.Data.General
{
    public class GenericItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
