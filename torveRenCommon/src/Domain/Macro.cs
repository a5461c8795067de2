/*
 * Macro is a user-owned, named group of MacroItem entries with an optional icon. Each item has a
 * code and a name plus optional conditions for ignition, activity, measure, a delay, a device
 * subtype and a journey button. An unset optional condition is left out of the stored document.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class Macro
    {
        /// <summary>
        /// Id and UserId both use ObjectIdConverter so Json.NET can read and write them.
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        [Description("Group Name")]
        public string Name { get; set; }


        [BsonIgnoreIfNull]
        [Description("Icon fontawesome")]
        public string? Icon { get; set; }

        /// <summary>
        /// Deserialization fails when the stored document has no Items element, but an empty list
        /// is accepted.
        /// </summary>
        [BsonRequired]
        public List<MacroItem> Items { get; set; }
    }


    public class MacroItem
    {
        [BsonRequired]
        public int Code { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        /// <summary>
        /// This is a plain int rather than an enum, so values outside the three described codes
        /// pass through unchanged.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("0=Indiferente, 1=Ligado, 2=Desligado")]
        public int? Ignition { get; set; }

        [BsonIgnoreIfNull]
        [Description("0=Indiferente, 1=Parado, 2=Em movimento")]
        public EnumMacroActivity? Activity { get; set; }

        [BsonIgnoreIfNull]
        [Description("0=Não trabalhando, 1=Trabalhando")]
        public EnumMacroMeasure? Measure { get; set; }

        [BsonIgnoreIfNull]
        [Description("Temporiador em minutos")]
        public int? Delayer { get; set; }

        [BsonIgnoreIfNull]
        public EnumFipeSubType? DeviceSubType { get; set; }

        [BsonIgnoreIfNull]
        public JourneyToMacro? JourneyButton { get; set; }
    }
}
