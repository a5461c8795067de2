namespace _torveRen.Common.Utilities
{
    public static class StringFunctions
    {
        /// <summary>
        /// The string with the character at index replaced by character; an index outside the
        /// string throws IndexOutOfRangeException.
        /// </summary>
        public static string ChangeCharacter(string value, int index, char character)
        {
            var chars = value.ToCharArray();
            chars[index] = character;
            return new string(chars);
        }

        /// <summary>
        /// True when the list holds the value (ordinal comparison).
        /// </summary>
        public static bool In(this string value, IEnumerable<string> list) => list.Contains(value);
    }
}
