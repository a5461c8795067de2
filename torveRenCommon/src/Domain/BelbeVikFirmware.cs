/*
 * Holds a firmware version as two bytes, main and sub.
 */
namespace _torveRen.Common.Domain
{
    public class BelbeVikFirmware
    {
        public byte MainVersion { get; set; }

        public byte SubVersion { get; set; }
    }
}
