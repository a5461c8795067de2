using System;
using _torveRen.Common.Data.General;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Localidades
    /// </summary>
    public class ServiceOrderLocation
    {
        /// <summary>
        /// Endereço do instalador
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public string InstallerAddress { get; set; }

        /// <summary>
        /// Ponto do instalador
        /// </summary>
        [BsonIgnoreIfNull]
        public PointData InstallerPoint { get; set; }

        /// <summary>
        /// Endereço do produto
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public string DeviceAddress { get; set; }

        /// <summary>
        /// Ponto do produto
        /// </summary>
        [BsonIgnoreIfNull]
        public PointData DevicePoint { get; set; }

        /// <summary>
        /// Distancia total da rota em KM
        /// </summary>
        [BsonIgnoreIfNull]
        [System.ComponentModel.Description("In KM")]
        public double Distance { get; set; }

        /// <summary>
        /// Duração da rota em minutos
        /// </summary>
        [BsonIgnoreIfNull]
        [System.ComponentModel.Description("In minutes")]
        public int Duration { get; set; }
    }
}
