/*
 * Maps a bank record to MongoDB, storing its bank type as a 32-bit integer, deriving a display
 * name from that type, and keeping sending counters with a UTC last-sending time exposed as a
 * local date.
 */
using System;
using System.ComponentModel;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class Bank
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        [BsonRepresentation(BsonType.Int32)]
        public EnumBank Type { get; set; }

        [BsonIgnore]
        public string Name
        {
            get
            {
                // Each listed bank gets a fixed label; a stored integer with no matching case
                // throws when Name is read.
                switch(Type)
                {
                    case EnumBank.BANCO_DO_BRASIL:
                        return "Banco do Brasil";
                    case EnumBank.BRADESCO:
                        return "Bradesco";
                    case EnumBank.SICREDI:
                        return "Sicredi";
                    case EnumBank.NBC:
                        return "NBC";
                    case EnumBank.SICOOB:
                        return "Sicoob";
                    case EnumBank.CAIXA:
                        return "Caixa";
                    case EnumBank.NONE:
                        return "Nenhum";
                    default:
                        throw new Exception("EnumBank not found: " + this.Type.ToString());
                }
            }
        }

        [BsonIgnoreIfNull]
        public int BulkNumber { get; set; }

        [Description("Number of today's sending")]
        [BsonIgnoreIfNull]
        public int NumberOfSends { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime LastSendingTime { get; set; }

        /// <summary>
        /// Converts to local time and drops the time of day, so a send near the UTC day boundary
        /// can land on a different local date, depending on the zone offset.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalLastSendingTime => LastSendingTime.ToLocal().Date;
    }
}
