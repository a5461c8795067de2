/*
 * Produces random passwords, filler text, letters and time-based codes and numbers. Random choices
 * come from RandomNumberGenerator through GetRandomBool and GetRandomLetter. The codes and numbers
 * are derived from DateTimeUtil.Now.Ticks, and ProtocolNumber builds on UniqueNumber(int).
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Text
{
    public static class Generator
    {
        #region New Password
        /// <summary>
        /// Gera uma senha.
        /// </summary>
        public static string GetNewPassword(int length, bool onlyNumber = false)
        {
            var sb = new StringBuilder();

            // With onlyNumber set, every position is a digit. Otherwise a coin flip picks a letter
            // or a digit, and a second flip uppercases the letter. A length of zero or less
            // returns an empty string.
            for (var i = 0; i < length; i++)
                if (!onlyNumber && GetRandomBool())
                {
                    var letter = GetRandomLetter();

                    if (GetRandomBool()) letter = letter.ToUpper();

                    sb.Append(letter);
                }
                else
                {
                    sb.Append(RandomNumberGenerator.GetInt32(10));
                }
            return sb.ToString();
        }
        #endregion

        #region Lorem Ipsum
        /// <summary>
        /// Retorna um texto Lorem Ipsum repetido por um determinado 
        /// numero de vezes especificado por paragraphs.
        /// </summary>
        public static string LoremIpsum(int paragraphs)
        {
            const string lorem = "Lorem ipsum dolor sit amet, consectetur adipisicing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum.";
            // Paragraphs are separated by Environment.NewLine with no trailing newline. A count of
            // zero gives an empty string, and a negative count makes Enumerable.Repeat throw.
            return string.Join(Environment.NewLine, Enumerable.Repeat(lorem, paragraphs));
        }
        #endregion

        public static string GetLetter(int position)
        {
            // Offsets from 'a', so 0 gives "a" and 25 gives "z". Other positions yield characters
            // outside a–z.
            return ((char)(System.Convert.ToInt32('a') + position)).ToString();
        }

        public static string GetUniqueCode()
        {
            long i;
            var guid = Guid.NewGuid();

            // Multiplies (byte + 1) over the 16 GUID bytes, then subtracts the current ticks and
            // prints the difference in hex.
            i = guid.ToByteArray().Aggregate(1L, (current, b) => current * (b + 1));
            return $"{i - DateTimeUtil.Now.Ticks:x}";
        }

        /// <summary>
        /// Gera um número único de 9 dígitos.
        /// </summary>
        public static long UniqueNumber()
        {
            // Ticks / 10 counts microseconds, and % 1000000000 keeps the last nine digits. Parsing
            // drops the zeros that d9 adds, so the result lies between 0 and 999999999.
            return long.Parse($"{DateTimeUtil.Now.Ticks / 10 % 1000000000:d9}");
        }

        /// <summary>
        /// Gera um número de protocolo para inclusão de dados a uma determinada transmissão.
        /// </summary>
        public static string ProtocolNumber()
        {
            // Eight date digits followed by the seven from UniqueNumber(7), giving fifteen
            // characters.
            return $"{DateTimeUtil.Now:yyyyMMdd}{UniqueNumber(7)}";
        }

        /// <summary>
        /// Gera um número único com quantidade de dígitos parametrizado pelo parametro length.
        /// </summary>
        public static long UniqueNumber(int length)
        {
            var number = long.Parse($"{DateTimeUtil.Now.Ticks / 10 % 1000000000:d9}");
            var numberStr = number.ToString();

            // Truncates to the first length digits or left-pads with '9'. For length 7, 12345
            // becomes 9912345 and 123456789 becomes 1234567.
            if (numberStr.Length > length)
                numberStr = numberStr.Substring(0, length);
            else if (numberStr.Length < length)
                numberStr = numberStr.PadLeft(length, '9');

            return long.Parse(numberStr);
        }

        private static bool GetRandomBool()
        {
            return RandomNumberGenerator.GetInt32(2) == 0;
        }

        private static string GetRandomLetter()
        {
            return GetLetter(RandomNumberGenerator.GetInt32(26));
        }
    }
}
