/*
 * Defines vehicle types with a key, a name, a set of capability flags and optional custom fields,
 * and gives each member Portuguese [Description] text. The nested Type class carries only Key,
 * Name and Capabilities, so other documents such as VehicleInfo can embed a type without its Id or
 * custom fields.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class VehicleType
    {
        [JsonConverter(typeof(ObjectIdConverter))]
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        [Description("Chave do tipo de veículo, usado principalmente nos ícones")]
        public string Key { get; set; }
        [BsonRequired]
        [Description("Nome do tipo de veículo")]
        public string Name { get; set; }
        [BsonRequired]
        [Description("Caracteristicas do tipo de veículo")]
        public Capability Capabilities { get; set; }
        [BsonIgnoreIfNull]
        [Description("Campos configuráveis para preenchimento de dados do veículo")]
        public List<VehicleCustomField> CustomFields { get; set; }

        /// <summary>
        /// Mirrors Key, Name and Capabilities of the outer class with the same descriptions and
        /// required rules.
        /// </summary>
        public class Type
        {
            [BsonRequired]
            [Description("Chave do tipo de veículo, usado principalmente nos ícones")]
            public string Key { get; set; }
            [BsonRequired]
            [Description("Nome do tipo de veículo")]
            public string Name { get; set; }
            [BsonRequired]
            [Description("Caracteristicas do tipo de veículo")]
            public Capability Capabilities { get; set; }
        }

        /// <summary>
        /// Each member is a distinct bit, so one type can combine several: Tractor | Grain = 1 +
        /// 2048 = 2049, and a test uses HasFlag or a bitwise AND. None is 0 and means no
        /// capability. The highest bit, 1 &lt;&lt; 20 = 1048576, fits in the 32-bit int. A new
        /// member needs an unused bit, and changing an existing member's bit would change the
        /// meaning of combinations already saved as numbers.
        /// </summary>
        [Flags]
        public enum Capability
        {
            [Description("Nenhum")]
            None = 0,
            [Description("Trator")]
            Tractor = 1 << 0,
            [Description("Caminhão")]
            Truck = 1 << 1,
            [Description("Colhedora")]
            Harvester = 1 << 2,
            [Description("Carregadeira")]
            Loader = 1 << 3,
            [Description("Pulverizador")]
            Sprayer = 1 << 4,
            [Description("Distribuidor / Adubadora")]
            Spreader = 1 << 5,
            [Description("Motoniveladora")]
            Grader = 1 << 6,
            [Description("Retroescavadeira")]
            Backhoe = 1 << 7,
            [Description("Pá mecânica")]
            Shovel = 1 << 8,
            [Description("Transbordo")]
            HaulOutWagon = 1 << 9,
            [Description("Cana-de-açúcar")]
            SugarCane = 1 << 10,
            [Description("Grãos")]
            Grain = 1 << 11,
            [Description("Autopropelido")]
            SelfPropelled = 1 << 12,
            [Description("Aradora / Niveladora")]
            Harrow = 1 << 13,
            [Description("Arado Aiveca")]
            MoldboardPlow = 1 << 14,
            [Description("Plantio")]
            Planting = 1 << 15,
            [Description("Subsolador")]
            Subsoiler = 1 << 16,
            [Description("Roçadeira")]
            Mower = 1 << 17,
            [Description("Sulcador")]
            Furrower = 1 << 18,
            [Description("Canavieiro")]
            CaneHauler = 1 << 19,
            [Description("Aplicador de Vinhaça")]
            VinasseApplicator = 1 << 20,
        }
    }
}
