/*
 * A phone number with an integer type code.
 */
using _torveRen.Common.Data.Device;

namespace _torveRen.Common.Data.General
{
    public class TelephoneData
    {
        public int Type { get; set; }
        public string Number { get; set; }
    }
}
