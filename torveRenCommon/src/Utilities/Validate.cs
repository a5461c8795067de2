/*
 * Format and check-digit validators for common input. They cover e-mail, the Brazilian vehicle
 * registration number (RENAVAM) and VIN, card numbers by the Luhn sum, coordinates, hex and
 * numeric text, Mongo ids, plates and CNPJ. Each method is independent and returns a bool. Several
 * of them throw on null input instead of returning false.
 */
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using MongoDB.Bson;

namespace _torveRen.Common.Utilities
{
    public static class Validate
    {
        public static bool IsEmail(string value)
        {
            // Accepts a top-level part of only 2–4 letters, so a six-letter ending such as
            // ".museum" fails. After a bracketed numeric host it accepts 1–3 digits. A null value
            // throws from Regex.IsMatch.
            var regex = new Regex("^([a-zA-Z0-9_\\-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([a-zA-Z0-9\\-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$");
            return regex.IsMatch(value);
        }

        public static bool IsRenavam(string renavam)
        {
            // Trim runs before the emptiness check, so a null argument throws instead of returning
            // false.
            if (string.IsNullOrEmpty(renavam.Trim()))
                return false;

            var d = new int[11];
            var renavamWithoutNonNumericChars = Regex.Replace(renavam, "[^0-9]", string.Empty);

            // Rejects input with no digits, the sequence 123456789 and any run of one repeated
            // digit, such as 11111111111.
            if (string.IsNullOrEmpty(renavamWithoutNonNumericChars) ||
                renavamWithoutNonNumericChars == "123456789" ||
                (new string(renavamWithoutNonNumericChars[0], renavamWithoutNonNumericChars.Length) == renavamWithoutNonNumericChars))
            {
                return false;
            }

            // Shorter numbers are left-padded with zeros to 11 digits. A longer number stays
            // longer, and only its first 11 digits are read below. More than 18 or 19 digits
            // overflow Int64 and throw.
            renavamWithoutNonNumericChars = System.Convert.ToInt64(renavamWithoutNonNumericChars).ToString("00000000000");

            var dv = 0;
            for (var i = 0; i < 11; i++)
            {
                d[i] = System.Convert.ToInt32(renavamWithoutNonNumericChars.Substring(i, 1));
            }

            // The first ten digits are weighted 3,2,9,8,7,6,5,4,3,2. The sum times 10 mod 11 is
            // the check digit, with 10 mapped to 0. For example, "19" pads to 00000000019, gives a
            // sum of 1×2=2 and then 20 mod 11 = 9, which matches the last digit, so it is valid.
            for (var i = 0; i < 10; i++)
            {
                dv += d[i] * System.Convert.ToInt32("3298765432".Substring(i, 1));
            }

            dv = (dv * 10) % 11;
            dv = (dv != 10) ? dv : 0;

            return (dv == d[10]);
        }

        public static bool IsChassi(string chassi)
        {
            // A null argument throws here. Only the length and the patterns below are checked, and
            // no check digit is computed.
            chassi = chassi.Trim();

            if (chassi.Length != 17)
                return false;

            // Não deve iniciar por 0
            if (Regex.IsMatch(chassi, @"^0"))
                return false;

            // Não deve conter espaços
            if (Regex.IsMatch(chassi, " "))
                return false;

            // Não deve conter mais de 4 repetições de um caractere
            if (Regex.IsMatch(chassi, @"^.{4,}([0-9A-Z])\1{5,}"))
                return false;

            // Não deve conter os caracteres I O Q (Resolução 36 18/07/2018. DETRAN. DESI)
            if (Regex.IsMatch(chassi, @"[iIoOqQ]"))
                return false;

            // Não deve conter menos de 6 digitos numericos no fim da string
            if (!Regex.IsMatch(chassi, @"[0-9]{6}$"))
                return false;

            return true;
        }

        public static bool IsCreditCard(string number)
        {
            // Adding j + DELTAS[j] equals the digit sum of 2j, for example 7 → 14 → 5. This is the
            // Luhn doubling step. Only digit characters are expected.
            int[] DELTAS = new int[] { 0, 1, 2, 3, 4, -4, -3, -2, -1, 0 };
            int checksum = 0;
            char[] chars = number.ToCharArray();
            for (int i = chars.Length - 1; i > -1; i--)
            {
                int j = ((int)chars[i]) - 48;
                checksum += j;
                // The condition holds at the second, fourth and later digits counted from the
                // right. For example, "18" gives 8 plus the doubled 1 (2), which is 10, so it is
                // valid.
                if (((i - chars.Length) % 2) == 0)
                    checksum += DELTAS[j];
            }

            return (checksum % 10) == 0;
        }

        /// <summary>
        /// The bounds are inclusive, so ±90 and ±180 pass. A value of exactly 0 on either axis is
        /// rejected.
        /// </summary>
        public static bool IsLatLngValid(double latitude, double longitude)
        {
            if (latitude > 90)
                return false;

            if (latitude < -90)
                return false;

            if (longitude > 180)
                return false;

            if (longitude < -180)
                return false;

            // map wave is egals zero
            if (latitude == 0)
                return false;

            // map wave is egals zero
            if (longitude == 0)
                return false;

            return true;
        }

        public static bool IsHexadecimal(string value)
        {
            // An empty string returns true. A null string throws.
            foreach (var character in value)
            {
                if (!((character >= '0' && character <= '9') || (character >= 'a' && character <= 'f') || (character >= 'A' && character <= 'F')))
                    return false;
            }
            return true;
        }

        public static bool IsNumeric(object expression)
        {
            // Any text containing "e" is rejected, so both exponent forms such as "1e5" and words
            // fail before parsing.
            if (expression == null || expression.ToString().ToLower().Contains("e"))
                return false;

            double number;
            // Invariant culture with NumberStyles.Any, so "1,000.5", a leading currency sign or
            // parentheses still parse.
            return double.TryParse(System.Convert.ToString(expression, CultureInfo.InvariantCulture), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out number);
        }

        public static bool IsValidObjectId(object expression)
        {
            if (expression == null)
                return false;

            // Only compares text with ObjectId.Empty. Any other non-null value passes, whether or
            // not it is a well-formed id.
            return $"{expression}" != ObjectId.Empty.ToString();
        }

        /// <summary>
        /// A Brazilian plate, written with or without separators: the Mercosul form (ABC1D23) or
        /// the older one it replaced letter for digit (ABC1234); null is not a plate.
        /// </summary>
        public static bool IsMercosulPlate(string plate)
        {
            return plate != null && Regex.IsMatch(Text.Text.OnlyNumbersAnLetters(plate).ToUpperInvariant(), "^[A-Z]{3}[0-9][A-Z0-9][0-9]{2}$");
        }

        /// <summary>
        /// A Brazilian company document (CNPJ), with or without punctuation: 14 digits whose last
        /// two are the check digits of the first twelve; null is not one.
        /// </summary>
        public static bool IsCnpj(string document)
        {
            var digits = document == null ? "" : Text.Text.OnlyNumbers(document, "");
            // A value with all digits the same, such as 00000000000000, passes the check-digit
            // arithmetic, so it is rejected here first.
            if (digits.Length != 14 || digits.Distinct().Count() == 1)
                return false;

            // The weights cycle 2 to 9 from the rightmost counted digit. For 12 digits they run
            // 5,4,3,2,9,8,7,6,5,4,3,2. A remainder below 2 gives check digit 0, and otherwise the
            // digit is 11 minus the remainder.
            int CheckDigit(int length)
            {
                var sum = 0;
                for (var i = 0; i < length; i++)
                    sum += (digits[i] - '0') * ((length - i - 1) % 8 + 2);
                var rest = sum % 11;
                return rest < 2 ? 0 : 11 - rest;
            }

            // The second check digit is computed over 13 digits, so it includes the first check
            // digit.
            return CheckDigit(12) == digits[12] - '0' && CheckDigit(13) == digits[13] - '0';
        }
    }
}
