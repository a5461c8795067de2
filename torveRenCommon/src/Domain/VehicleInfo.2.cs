/*
 * Defines the fixed catalogue of vehicle types and the per-company vehicle record that embeds one
 * of them. VehicleType.GetAll rebuilds the catalogue on every call. Build creates each Type and
 * passes it to Register, together with the sets of names, keys and capability combinations seen so
 * far. Register throws InvalidOperationException when a Name or Key repeats, ignoring case, or
 * when a Capabilities combination repeats exactly. A duplicate added to Build therefore makes
 * every GetAll call fail. Capability is a Flags enum with one bit per trait, and every registered
 * type has a distinct bit combination.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using static _torveRen.Common.Domain.VehicleType;

namespace _torveRen.Common.Domain
{
    public class VehicleInfo
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonRequired()]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId CompanyId { get; set; }

        [BsonRequired()]
        public string Brand { get; set; }

        [BsonRequired()]
        public string Model { get; set; }

        /// <summary>
        /// There is no using System directive, so Type here is VehicleType.Type, reached through
        /// the using static directive. The whole object, with Key, Name and Capabilities, is
        /// embedded in the document rather than referenced.
        /// </summary>
        [BsonRequired()]
        public Type Type { get; set; }
    }

    public static class VehicleType
    {
        /// <summary>
        /// Each call runs Build again and returns a new set, so callers can change their copy
        /// without affecting others. Every call repeats all the duplicate checks.
        /// </summary>
        public static HashSet<Type> GetAll()
        {
            return Build();
        }

        /* ========= Registro ========= */

        private static HashSet<Type> Build()
        {
            // Type does not override Equals, so this set compares entries by reference. Duplicates
            // are caught only by the three tracking sets below.
            var all = new HashSet<Type>();
            // OrdinalIgnoreCase makes "Trator" and "trator" collide, so names and keys must differ
            // by more than letter case.
            var usedNames = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            var usedKeys = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            // Enum equality compares the exact bit pattern: Tractor alone (1) and Tractor |
            // Sprayer (17) are different entries, but two types both set to Tractor alone would
            // collide.
            var usedCaps = new HashSet<Capability>();

            // Harvester | SugarCane is 4 | 1024 = 1028. The grain harvester below uses 4 | 2048 =
            // 2052, so the two combinations do not clash.
            Register(
                new Type
                {
                    Name = "Colhedora de Cana",
                    Key = "sugar-cane-harvester",
                    Capabilities = Capability.Harvester | Capability.SugarCane
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Colhedora de Grãos",
                    Key = "grain-harvester",
                    Capabilities = Capability.Harvester | Capability.Grain
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);


            Register(
                new Type
                {
                    Name = "Trator",
                    Key = "tractor",
                    Capabilities = Capability.Tractor
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Trator Transbordo",
                    Key = "tractor-haulout-wagon",
                    Capabilities = Capability.Tractor | Capability.HaulOutWagon
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Trator Aradora / Niveladora",
                    Key = "tractor-harrow",
                    Capabilities = Capability.Tractor | Capability.Harrow
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Trator Arado Aiveca",
                    Key = "tractor-moldboard-plow",
                    Capabilities = Capability.Tractor | Capability.MoldboardPlow
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            // Three flags combine here: Tractor | SugarCane | Planting = 1 + 1024 + 32768 = 33793,
            // distinct from every other registration.
            Register(
                new Type
                {
                    Name = "Trator Plantio de Cana",
                    Key = "tractor-sugarcane-planting",
                    Capabilities = Capability.Tractor | Capability.SugarCane | Capability.Planting
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Trator Subsolador",
                    Key = "tractor-subsoiler",
                    Capabilities = Capability.Tractor | Capability.Subsoiler
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Trator Distribuidor / Adubadora",
                    Key = "tractor-spreader",
                    Capabilities = Capability.Tractor | Capability.Spreader
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Trator Roçadeira",
                    Key = "tractor-mower",
                    Capabilities = Capability.Tractor | Capability.Mower
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Trator Sulcador",
                    Key = "tractor-furrower",
                    Capabilities = Capability.Tractor | Capability.Furrower
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Trator Pulverizador",
                    Key = "tractor-sprayer",
                    Capabilities = Capability.Tractor | Capability.Sprayer
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Trator Aplicador de Vinhaça",
                    Key = "tractor-vinasse-applicator",
                    Capabilities = Capability.Tractor | Capability.VinasseApplicator
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Caminhão",
                    Key = "truck",
                    Capabilities = Capability.Truck
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Caminhão Transbordo",
                    Key = "truck-haulout-wagon",
                    Capabilities = Capability.Truck | Capability.HaulOutWagon
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Caminhão Canavieiro",
                    Key = "truck-cane-hauler",
                    Capabilities = Capability.Truck | Capability.CaneHauler
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            // Loader | SugarCane = 8 + 1024 = 1032. This shares the SugarCane bit with the
            // harvester and the planting tractor but differs from both as a whole combination.
            Register(
                new Type
                {
                    Name = "Carregadeira de Cana",
                    Key = "loader-sugar-cane",
                    Capabilities = Capability.Loader | Capability.SugarCane
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            // Sprayer | SelfPropelled = 16 + 4096 = 4112, which differs from the Tractor | Sprayer
            // value of 17 because the tractor bit is absent.
            Register(
                new Type
                {
                    Name = "Pulverizador Autopropelido",
                    Key = "self-propelled-spayer",
                    Capabilities = Capability.Sprayer | Capability.SelfPropelled
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Distribuidor Autopropelido",
                    Key = "self-propelled-spreader",
                    Capabilities = Capability.Spreader | Capability.SelfPropelled
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Motoniveladora",
                    Key = "self-propelled-grader",
                    Capabilities = Capability.Grader | Capability.SelfPropelled
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Retroescavadeira",
                    Key = "self-propelled-backhoe",
                    Capabilities = Capability.Backhoe | Capability.SelfPropelled
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            Register(
                new Type
                {
                    Name = "Pá Carregadeira",
                    Key = "self-propelled-shovel",
                    Capabilities = Capability.Shovel | Capability.SelfPropelled
                },
                ref all, ref usedNames, ref usedKeys, ref usedCaps);

            // Entries are sorted by Name with the default culture-sensitive string comparison,
            // then copied into the new set that is returned.
            return all.OrderBy(x => x.Name).ToHashSet();
        }

        /// <summary>
        /// Each check uses HashSet.Add returning false for a value already present, so recording a
        /// value and testing it happen in one step. The checks run in the order name, key,
        /// capabilities. A failure throws before t reaches all, and the exception aborts Build, so
        /// the partly updated sets are discarded with it.
        /// </summary>
        private static void Register(
            Type t,
            ref HashSet<Type> all,
            ref HashSet<string> usedNames,
            ref HashSet<string> usedKeys,
            ref HashSet<Capability> usedCaps)
        {
            if (!usedNames.Add(t.Name))
                throw new System.InvalidOperationException($"Name duplicada: '{t.Name}'.");
            if (!usedKeys.Add(t.Key))
                throw new System.InvalidOperationException($"Key duplicada: '{t.Key}'.");
            if (!usedCaps.Add(t.Capabilities))
                throw new System.InvalidOperationException($"Capabilities duplicadas: '{t.Capabilities}'.");

            all.Add(t);
        }

        public class Type
        {
            [BsonRequired()]
            [Description("Chave do tipo de veículo, usado principalmente nos ícones")]
            public string Key { get; set; }

            [BsonRequired()]
            [Description("Nome do tipo de veículo")]
            public string Name { get; set; }

            [BsonRequired()]
            [Description("Caracteristicas do tipo de veículo")]
            public Capability Capabilities { get; set; }
        }

        /// <summary>
        /// Each member from Tractor to VinasseApplicator takes its own single bit, from 1 &lt;&lt;
        /// 0 to 1 &lt;&lt; 20, so OR-ing members never overlaps. A new member needs an unused bit
        /// (the next is 1 &lt;&lt; 21), or combinations become ambiguous and the duplicate check in
        /// Register stops telling them apart.
        /// </summary>
        [System.Flags]
        public enum Capability
        {
            [Description("Nenhum")] None = 0,

            // Tração/uso central
            [Description("Trator")] Tractor = 1 << 0,
            [Description("Caminhão")] Truck = 1 << 1,
            [Description("Colhedora")] Harvester = 1 << 2,

            // Operações mecânicas
            [Description("Carregadeira")] Loader = 1 << 3,
            [Description("Pulverizador")] Sprayer = 1 << 4,
            [Description("Distribuidor / Adubadora")] Spreader = 1 << 5,

            [Description("Motoniveladora")] Grader = 1 << 6,
            [Description("Retroescavadeira")] Backhoe = 1 << 7,
            [Description("Pá mecânica")] Shovel = 1 << 8,

            // Aplicação/complementos
            [Description("Transbordo")] HaulOutWagon = 1 << 9,
            [Description("Cana-de-açúcar")] SugarCane = 1 << 10,
            [Description("Grãos")] Grain = 1 << 11,
            [Description("Autopropelido")] SelfPropelled = 1 << 12,
            [Description("Aradora / Niveladora")] Harrow = 1 << 13,
            [Description("Arado Aiveca")] MoldboardPlow = 1 << 14,
            [Description("Plantio")] Planting = 1 << 15,
            [Description("Subsolador")] Subsoiler = 1 << 16,
            [Description("Roçadeira")] Mower = 1 << 17,
            [Description("Sulcador")] Furrower = 1 << 18,
            [Description("Canavieiro")] CaneHauler = 1 << 19,
            [Description("Aplicador de Vinhaça")] VinasseApplicator = 1 << 20,
        }
    }
}
