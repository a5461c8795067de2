/*
 * Guards string and list arguments: each check throws ArgumentException when a bound is broken and
 * returns nothing otherwise. The e-mail and optional checks reuse Check, so their limits follow
 * the same inclusive bounds.
 */
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Utilities
{
    /// <summary>
    /// The class is responsible to assert the parameters if they are within the desired minimum and maximum length.
    /// </summary>
    public static class Asserter
    {
        /// <summary>
        /// A count equal to minLength passes, so with the default of 1 only an empty list throws.
        /// </summary>
        public static void CheckList<U>(List<U> list, int minLength = 1)
        {
            if (list.Count < minLength)
                throw new ArgumentException($"The minimun length of the list is {minLength}");
        }
        
        public static void Check(string value, int minLength = 1, int maxLength = 50)
        {
            if (value == null)
            {
                throw new ArgumentException("The parameter cannot be null");
            }

            int length = value.Length;
            
            if (length < minLength)
            {
                throw new ArgumentException($"The parameter is {length} chars long while the minimum length is {minLength}");
            }
            
            if (length > maxLength)
            {
                throw new ArgumentException($"The parameter is {length} chars long while the maximum length is {maxLength}");
            }
        }
        
        public static void CheckIfNotNullOrEmpty(string value, int minLength = 1, int maxLength = 50)
        {
            // Null and empty values pass without any check, so minLength only applies to text that
            // was actually given.
            if (string.IsNullOrEmpty(value)) return;
            Check(value, minLength, maxLength);
        }
        
        public static void CheckEmail(string value)
        {
            // Length is checked first, so a value outside 5 to 150 chars fails before format
            // validation runs.
            Check(value, minLength: 5, maxLength: 150);
            bool isEmailValid = Validate.IsEmail(value);
            if (!isEmailValid) throw new ArgumentException($"The email address {value} is not valid");
        }
    }
}
