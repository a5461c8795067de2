using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain{
    /// <summary>
    /// Single measured item of a lubricant or supply entry. Value is a non-nullable double, so it
    /// is always stored and defaults to 0. ItemType is an enum, so it is always stored too.
    /// ConvoySupply.Amount finds its diesel readings by ItemType.
    /// </summary>
    public class ConvoyItem{
        /// <summary>
        /// Obtém ou define o valor
        /// </summary>
        [BsonIgnoreIfNull]
        public double Value { get; set; }

        /// <summary>
        /// Obtém ou define a uri da imagem
        /// </summary>
        [BsonIgnoreIfNull]
        public string ImageUri { get; set; }

        /// <summary>
        /// Obtém ou define se possui problema
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? HasProblem { get; set; }

        /// <summary>
        /// Obtém ou define o tipo de item de comboio
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumConvoyItemType ItemType { get; set; }
    }
}
