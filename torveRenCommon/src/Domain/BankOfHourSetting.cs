/*
 * Bank-of-hours configuration: an on/off flag, a type from EnumBankOfHoursType and a value in
 * minutes.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class BankOfHourSetting
    {
        public bool Enabled { get; set; }
        public EnumBankOfHoursType Type { get; set; }
        [Description("Time in minutes")]
        public int Value { get; set; }
    }

}
