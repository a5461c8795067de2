/*
 * Computes a one-byte XOR checksum over a string and returns it as two uppercase hexadecimal
 * characters.
 */
namespace _torveRen.Common.Utilities
{
    public static class BelbeVik
    {
        public static string GetXor(string value)
        {
            char calc = '\0';
            foreach (char c in value)
            {
                calc ^= c;
            }

            // For "AB", 0x41 ^ 0x42 = 0x03, so the high nibble 0 becomes '0' and the low nibble 3
            // becomes '3', giving "03". Nibbles 10 to 15 add 0x37 and become 'A' to 'F'.
            char first = (char)((calc & 0xF0) / 0x10);
            if (first >= 0 && first <= 9)
                first += (char)0x30;
            else
                first += (char)0x37;

            char Second = (char)(calc & 0x0F);
            if (Second >= 0 && Second <= 9)
                Second += (char)0x30;
            else
                Second += (char)0x37;

            value = StringFunctions.ChangeCharacter(value, 0, System.Convert.ToChar(first));
            return StringFunctions.ChangeCharacter(value, 1, System.Convert.ToChar(Second)).Substring(0, 2);
        }
    }
}
