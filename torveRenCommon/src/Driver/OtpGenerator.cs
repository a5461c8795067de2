/*
 * Builds a short code from a driver id and that driver's name, enrolment and password. The code is
 * an offset driver id in base 36, padded to at least three characters, followed by a three-digit
 * checksum of the other fields.
 */
using System.Text;

namespace _torveRen.Common.Driver
{
    public static class OtpGenerator
    {
        public static string Generate(int driverId, string name, string enrolment, string password)
        {
            // Example: driverId 5 gives 2053, which is 1·1296 + 21·36 + 1, so the prefix is "1L1".
            // Any value of 46656 or more yields more than three characters.
            var partialId = Base36Encode(driverId + 2048);

            var checksum = CalculateChecksum($"{name}|{enrolment}|{password}");

            // D3 zero-pads the checksum (0 to 999), so the code always ends in exactly three
            // digits.
            return $"{partialId}{checksum:D3}";
        }

        private static long CalculateChecksum(string input)
        {
            var bytes = Encoding.UTF8.GetBytes(input);

            var crc32 = Crc32(bytes);

            return EuclideanMod(crc32, 1000);
        }

        private static long Crc32(byte[] bytes)
        {
            const long polynomial = 0xEDB88320;
            long crc = 0xFFFFFFFF;

            foreach (var b in bytes)
            {
                crc ^= b;

                for (int i = 0; i < 8; i++)
                {
                    // Standard reflected CRC-32 step. -(crc & 1) is either 0 or all ones, which
                    // selects whether the polynomial is XORed in.
                    crc = (crc >> 1) ^ (polynomial & -(crc & 1));
                }
            }

            // The crc stays within 32 bits during the loop, so ~ on a 64-bit long also sets the
            // upper bits and always returns a negative number. This is why the caller applies
            // EuclideanMod.
            return ~crc;
        }
        private static string Base36Encode(int value)
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string result = "";

            while (value > 0)
            {
                result = chars[value % 36] + result;
                value /= 36;
            }

            // A zero or negative input leaves result empty and returns "000".
            return result.PadLeft(3, '0');
        }
        /// <summary>
        /// Reverses Base36Encode. Each character shifts the total by one base-36 digit, so leading
        /// zeros add nothing.
        /// </summary>
        private static int Base36Decode(string input)
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            int result = 0;

            foreach (var c in input)
            {
                result = result * 36 + chars.IndexOf(c);
            }

            return result;
        }
        /// <summary>
        /// Maps any value, including negatives, into 0 to modulus−1. For example, -7 gives ((-7 %
        /// 1000) + 1000) % 1000 = 993.
        /// </summary>
        private static long EuclideanMod(long value, int modulus)
        {
            return ((value % modulus) + modulus) % modulus;
        }
    }
}
