/*
 * Holds a fixed catalog of 22 vehicle types, built once on first use, and maps each type's key to
 * an EnumFipeSubType category, an EVehicleTypeBehavior and a working verb. Build checks that
 * names, keys and capability combinations are all distinct, GetAll exposes the cached set, and the
 * lookup helpers filter it by key or by category. The three switch mappings compare keys exactly
 * and case-sensitively, so a type added to Build needs matching arms there or it falls to NONE or
 * the default verb.
 */
using _torveRen.Common.Enumerator;
using System;
using System.Collections.Generic;
using System.Linq;
using static _torveRen.Common.Domain.VehicleType;

namespace _torveRen.Common.Domain
{
    public static class VehicleTypeExtensions
    {
        /// <summary>
        /// Lazy with only a factory runs Build at most once, even under concurrent first access. If
        /// Build throws on a duplicate, that exception is cached and rethrown by every later GetAll
        /// call.
        /// </summary>
        private static readonly Lazy<HashSet<VehicleType.Type>> _all =
            new Lazy<HashSet<VehicleType.Type>>(Build);

        /// <summary>
        /// Returns the cached set itself rather than a copy, so all callers share one instance.
        /// </summary>
        public static IEnumerable<VehicleType.Type> GetAll() => _all.Value;

        /// <summary>
        /// Builds a fresh VehicleType from the catalog entry, copying Key, Name and Capabilities
        /// and starting with an empty CustomFields list; a null type gives null rather than an
        /// exception.
        /// </summary>
        public static VehicleType ToVehicleType(this VehicleType.Type type)
        {
            if (type == null) return null;

            return new VehicleType
            {
                Key = type.Key,
                Name = type.Name,
                Capabilities = type.Capabilities,
                CustomFields = new List<VehicleCustomField>()
            };
        }

        /// <summary>
        /// Returns catalog types whose Key matches any entry of keys, ignoring case. Results come
        /// in catalog order rather than keys order, so duplicates in keys do not duplicate results.
        /// The Where is deferred, so the keys list is read when the result is enumerated, not when
        /// this method returns.
        /// </summary>
        public static IEnumerable<VehicleType.Type> GetByKeys(List<string> keys)
        {
            if ((keys?.Count ?? 0) == 0) return Enumerable.Empty<VehicleType.Type>();
            return GetAll().Where(x => keys.Contains(x.Key, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// For each requested subtype, in request order, takes the first catalog type whose
        /// category matches. Several keys share a category, so TRATOR yields only one of the eight
        /// tractor types that map to it, not all of them. Subtypes no type maps to, such as NONE,
        /// are dropped, and a subtype listed twice yields the same type twice.
        /// </summary>
        public static IEnumerable<VehicleType.Type> GetBySubTypes(List<EnumFipeSubType> subTypes)
        {
            if (subTypes == null || subTypes.Count == 0)
                return Enumerable.Empty<VehicleType.Type>();

            var allTypes = GetAll();
            // The result is materialized with ToList, unlike GetByKeys, so later changes to
            // subTypes do not affect it.
            return subTypes
                .Select(t => allTypes.FirstOrDefault(x => x.GetCategory() == t))
                .Where(x => x != null)
                .ToList();
        }

        /// <summary>
        /// Returns null when no catalog type maps to subType, which includes NONE because every
        /// catalog key has an explicit arm in GetCategory.
        /// </summary>
        public static VehicleType.Type GetBySubType(this EnumFipeSubType subType)
        {
            return GetAll()
                .FirstOrDefault(x => x.GetCategory() == subType);
        }

        public static IEnumerable<string> GetKeysBySubTypes(List<EnumFipeSubType> subTypes)
        {
            return GetBySubTypes(subTypes).Select(x => x.Key);
        }

        /// <summary>
        /// Ignores its argument and returns the same group for every type, null included.
        /// </summary>
        public static EnumFipeType GetGroup(this VehicleType.Type type)
        {
            return EnumFipeType.MAQUINA_AGRICOLA;
        }

        /// <summary>
        /// A null type or an unknown key falls to NONE. Several keys collapse into broad
        /// categories: for example "loader-sugar-cane" and "self-propelled-grader" both give TRUCK,
        /// while "tractor-sprayer" gives PULVERIZADOR and "self-propelled-spayer" gives
        /// PULVERIZADOR_AUTOPROPELIDO.
        /// </summary>
        public static EnumFipeSubType GetCategory(this VehicleType.Type type)
        {
            return type?.Key switch
            {
                // Colhedora de Cana
                "sugar-cane-harvester" => EnumFipeSubType.COLHEDORA_CANA,

                // Colhedora de Grãos
                "grain-harvester" => EnumFipeSubType.COLHEDORA_GRAOS,

                // Trator 
                "tractor"                 => EnumFipeSubType.TRATOR,
                "tractor-haulout-wagon"   => EnumFipeSubType.TRATOR,
                "tractor-harrow"          => EnumFipeSubType.TRATOR,
                "tractor-moldboard-plow"  => EnumFipeSubType.TRATOR,
                "tractor-sugarcane-planting" => EnumFipeSubType.PLANTADEIRA,
                "tractor-subsoiler"       => EnumFipeSubType.SUBSOLADOR,
                "tractor-spreader"        => EnumFipeSubType.TRATOR,
                "tractor-mower"           => EnumFipeSubType.TRATOR,
                "tractor-furrower"        => EnumFipeSubType.TRATOR,
                "tractor-sprayer"         => EnumFipeSubType.PULVERIZADOR,
                "tractor-vinasse-applicator" => EnumFipeSubType.TRATOR,

                // Caminhão
                "truck"                 => EnumFipeSubType.TRUCK,
                "truck-haulout-wagon"   => EnumFipeSubType.TRUCK,
                "truck-cane-hauler"     => EnumFipeSubType.TRUCK,

                // Carregadeira
                "loader-sugar-cane" => EnumFipeSubType.TRUCK,

                // Máquinas Auxiliares
                "self-propelled-spayer"    => EnumFipeSubType.PULVERIZADOR_AUTOPROPELIDO,
                "self-propelled-spreader"  => EnumFipeSubType.DISTRIBUIDOR,
                "self-propelled-grader"    => EnumFipeSubType.TRUCK,
                "self-propelled-backhoe"   => EnumFipeSubType.ESCAVADEIRA,
                "self-propelled-shovel"    => EnumFipeSubType.PA_CARREGADEIRA,

                _ => EnumFipeSubType.NONE
            };
        }

        /// <summary>
        /// Maps the same keys, arm for arm, to same-named members of EVehicleTypeBehavior as
        /// GetCategory does, so the two switches must be edited together to stay consistent.
        /// </summary>
        public static EVehicleTypeBehavior GetBehavior(this VehicleType.Type type)
        {
            return type?.Key switch
            {
                // Colhedora de Cana
                "sugar-cane-harvester" => EVehicleTypeBehavior.COLHEDORA_CANA,

                // Colhedora de Grãos
                "grain-harvester" => EVehicleTypeBehavior.COLHEDORA_GRAOS,

                // Trator 
                "tractor"                    => EVehicleTypeBehavior.TRATOR,
                "tractor-haulout-wagon"      => EVehicleTypeBehavior.TRATOR,
                "tractor-harrow"             => EVehicleTypeBehavior.TRATOR,
                "tractor-moldboard-plow"     => EVehicleTypeBehavior.TRATOR,
                "tractor-sugarcane-planting" => EVehicleTypeBehavior.PLANTADEIRA,
                "tractor-subsoiler"          => EVehicleTypeBehavior.SUBSOLADOR,
                "tractor-spreader"           => EVehicleTypeBehavior.TRATOR,
                "tractor-mower"              => EVehicleTypeBehavior.TRATOR,
                "tractor-furrower"           => EVehicleTypeBehavior.TRATOR,
                "tractor-sprayer"            => EVehicleTypeBehavior.PULVERIZADOR,
                "tractor-vinasse-applicator" => EVehicleTypeBehavior.TRATOR,

                // Caminhão
                "truck"                => EVehicleTypeBehavior.TRUCK,
                "truck-haulout-wagon"  => EVehicleTypeBehavior.TRUCK,
                "truck-cane-hauler"    => EVehicleTypeBehavior.TRUCK,

                // Carregadeira
                "loader-sugar-cane" => EVehicleTypeBehavior.TRUCK,

                // Máquinas Auxiliares
                "self-propelled-spayer"    => EVehicleTypeBehavior.PULVERIZADOR_AUTOPROPELIDO,
                "self-propelled-spreader"  => EVehicleTypeBehavior.DISTRIBUIDOR,
                "self-propelled-grader"    => EVehicleTypeBehavior.TRUCK,
                "self-propelled-backhoe"   => EVehicleTypeBehavior.ESCAVADEIRA,
                "self-propelled-shovel"    => EVehicleTypeBehavior.PA_CARREGADEIRA,

                _ => EVehicleTypeBehavior.NONE
            };
        }

        /// <summary>
        /// Seven keys have a specific verb; every other key, an unknown one or a null type gets
        /// "Trabalhando".
        /// </summary>
        public static string GetWorkingVerb(this VehicleType.Type type)
        {
            return type?.Key switch
            {
                "grain-harvester" => "Colhendo",
                "self-propelled-shovel" => "Carregando",
                "self-propelled-spayer" => "Aplicando",
                "tractor-sprayer" => "Aplicando",
                "self-propelled-spreader" => "Aplicando",
                "tractor-subsoiler" => "Subsolando",
                "sugar-cane-harvester" => "Colhendo",
                _ => "Trabalhando"
            };
        }

        /// <summary>
        /// Registers every catalog entry through the local Add. Add throws
        /// InvalidOperationException at the first repeated Name or Key (ignoring case) or at a
        /// repeated exact Capability combination. Because capabilities are flag combinations, two
        /// types may share a flag but not the whole set, so Tractor|Sprayer and
        /// Sprayer|SelfPropelled coexist.
        /// </summary>
        private static HashSet<VehicleType.Type> Build()
        {
            var all = new HashSet<VehicleType.Type>();

            var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var usedKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var usedCaps = new HashSet<Capability>();

            void Add(VehicleType.Type t)
            {
                // The checks run in this order and stop at the first failure, so the message names
                // only one conflicting value even if an entry clashes on several.
                if (!usedNames.Add(t.Name)) throw new InvalidOperationException($"Name duplicada: '{t.Name}'.");
                if (!usedKeys.Add(t.Key)) throw new InvalidOperationException($"Key duplicada: '{t.Key}'.");
                if (!usedCaps.Add(t.Capabilities)) throw new InvalidOperationException($"Capabilities duplicadas: '{t.Capabilities}'.");
                all.Add(t);
            }

            // Colhedora de cana/grãos
            Add(new VehicleType.Type { Name = "Colhedora de Cana", Key = "sugar-cane-harvester", Capabilities = Capability.Harvester | Capability.SugarCane });
            Add(new VehicleType.Type { Name = "Colhedora de Grãos", Key = "grain-harvester", Capabilities = Capability.Harvester | Capability.Grain });

            // Trator
            Add(new VehicleType.Type { Name = "Trator", Key = "tractor", Capabilities = Capability.Tractor });
            Add(new VehicleType.Type { Name = "Trator Transbordo", Key = "tractor-haulout-wagon", Capabilities = Capability.Tractor | Capability.HaulOutWagon });
            Add(new VehicleType.Type { Name = "Trator Aradora / Niveladora", Key = "tractor-harrow", Capabilities = Capability.Tractor | Capability.Harrow });
            Add(new VehicleType.Type { Name = "Trator Arado Aiveca", Key = "tractor-moldboard-plow", Capabilities = Capability.Tractor | Capability.MoldboardPlow });
            Add(new VehicleType.Type { Name = "Trator Plantio de Cana", Key = "tractor-sugarcane-planting", Capabilities = Capability.Tractor | Capability.SugarCane | Capability.Planting });
            Add(new VehicleType.Type { Name = "Trator Subsolador", Key = "tractor-subsoiler", Capabilities = Capability.Tractor | Capability.Subsoiler });
            Add(new VehicleType.Type { Name = "Trator Distribuidor / Adubadora", Key = "tractor-spreader", Capabilities = Capability.Tractor | Capability.Spreader });
            Add(new VehicleType.Type { Name = "Trator Roçadeira", Key = "tractor-mower", Capabilities = Capability.Tractor | Capability.Mower });
            Add(new VehicleType.Type { Name = "Trator Sulcador", Key = "tractor-furrower", Capabilities = Capability.Tractor | Capability.Furrower });
            Add(new VehicleType.Type { Name = "Trator Pulverizador", Key = "tractor-sprayer", Capabilities = Capability.Tractor | Capability.Sprayer });
            Add(new VehicleType.Type { Name = "Trator Aplicador de Vinhaça", Key = "tractor-vinasse-applicator", Capabilities = Capability.Tractor | Capability.VinasseApplicator });

            // Caminhão
            Add(new VehicleType.Type { Name = "Caminhão", Key = "truck", Capabilities = Capability.Truck });
            Add(new VehicleType.Type { Name = "Caminhão Transbordo", Key = "truck-haulout-wagon", Capabilities = Capability.Truck | Capability.HaulOutWagon });
            Add(new VehicleType.Type { Name = "Caminhão Canavieiro", Key = "truck-cane-hauler", Capabilities = Capability.Truck | Capability.CaneHauler });

            // Carregadeira
            Add(new VehicleType.Type { Name = "Carregadeira de Cana", Key = "loader-sugar-cane", Capabilities = Capability.Loader | Capability.SugarCane });

            // Máquinas Auxiliares
            Add(new VehicleType.Type { Name = "Pulverizador Autopropelido", Key = "self-propelled-spayer", Capabilities = Capability.Sprayer | Capability.SelfPropelled });
            Add(new VehicleType.Type { Name = "Distribuidor Autopropelido",  Key = "self-propelled-spreader", Capabilities = Capability.Spreader | Capability.SelfPropelled });
            Add(new VehicleType.Type { Name = "Motoniveladora", Key = "self-propelled-grader", Capabilities = Capability.Grader | Capability.SelfPropelled });
            Add(new VehicleType.Type { Name = "Retroescavadeira", Key = "self-propelled-backhoe", Capabilities = Capability.Backhoe | Capability.SelfPropelled });
            Add(new VehicleType.Type { Name = "Pá Carregadeira", Key = "self-propelled-shovel", Capabilities = Capability.Shovel | Capability.SelfPropelled });

            // Sorts by Name with the default string comparer before copying into a new set, which
            // is what _all caches; the validation sets are discarded here.
            return all.OrderBy(x => x.Name).ToHashSet();
        }
    }
}
