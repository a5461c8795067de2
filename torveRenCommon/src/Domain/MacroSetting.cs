/*
 * Macro timing tolerances, stopped and in motion, in seconds as their descriptions state. Both are
 * nullable and left out when unset.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class MacroSetting
    {
        [BsonIgnoreIfNull]
        [Description("Tolerância de tempo parado | segundos ")]
        public int? StoppedTolerance { get; set; }
        [BsonIgnoreIfNull]
        [Description("Tolerância de tempo em movimento | segundos ")]
        public int? InMotionTolerance { get; set; }
    }
}
