/*
 * Stores vehicle types in MongoDB through the base class helpers, checking and tidying each one
 * before it is written. Insert, InsertMany and Update run Validate first and then Normalize, so
 * stored keys are trimmed and lower-case and custom field text is trimmed. GetByKey and Exists
 * normalize the key they are given in the same way, so lookups match what was stored.
 * InitializeCollection upserts the built-in types by key and attaches default custom fields chosen
 * from each key. CreateIndexes adds a unique index on Key, so the database rejects a second
 * document with the same key.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class VehicleTypeProxy : MongoBaseNew<VehicleType>, IVehicleType
    {
        public VehicleTypeProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(VehicleType vehicleType)
        {
            // Validate must run first: it guarantees that Key, Name and each field's Name, Label
            // and Type are not blank, so the Trim calls in Normalize never see null.
            Validate(vehicleType);
            Normalize(vehicleType);
            MongoInsert(vehicleType);
        }

        public void InsertMany(List<VehicleType> vehicleTypes)
        {
            // A null or empty list returns without writing, while Insert throws on a null item.
            if (vehicleTypes is null || vehicleTypes.Count is 0)
                return;
            // Every item is validated before the single insert, so one invalid item throws and
            // nothing from the batch is written. Normalize changes the caller's objects in place.
            foreach (var vehicleType in vehicleTypes)
            {
                Validate(vehicleType);
                Normalize(vehicleType);
            }
            MongoInsert(vehicleTypes);
        }

        public void Update(VehicleType vehicleType)
        {
            Validate(vehicleType);
            // An update needs an existing id to target, so an empty ObjectId is rejected after the
            // content checks pass.
            if (vehicleType.Id == ObjectId.Empty)
                throw new ArgumentException("Invalid vehicle type id", nameof(vehicleType));
            Normalize(vehicleType);
            // Only Key, Name, Capabilities and CustomFields are overwritten; other stored fields
            // keep their values. A changed Key still has to be unique under the index from
            // CreateIndexes.
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, vehicleType.Id),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Key, vehicleType.Key),
                    mongoUpdate.Set(x => x.Name, vehicleType.Name),
                    mongoUpdate.Set(x => x.Capabilities, vehicleType.Capabilities),
                    mongoUpdate.Set(x => x.CustomFields, vehicleType.CustomFields)
                )
            );
        }

        public void UpdateCustomFields(string vehicleTypeId, List<VehicleCustomField> customFields)
        {
            if (!ObjectId.TryParse(vehicleTypeId, out var objId))
                throw new ArgumentException("Invalid ObjectId format", nameof(vehicleTypeId));

            // A null list passes both steps unchanged and is stored as an empty list, so passing
            // null clears the fields. Calculation sources are checked only against names inside
            // this list.
            ValidateCustomFields(customFields);
            NormalizeCustomFields(customFields);
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, objId),
                mongoUpdate.Set(x => x.CustomFields, customFields ?? [])
            );
        }

        public void InitializeCollection()
        {
            // Each built-in type is upserted by key, so running this again updates the existing
            // document instead of adding a duplicate.
            foreach (var vehicleType in VehicleTypeExtensions.GetAll().Select(x => x.ToVehicleType()))
            {
                // Default fields are chosen from the key as ToVehicleType returns it, before
                // trimming and lower-casing, and are set before Normalize so they are trimmed with
                // the rest.
                vehicleType.CustomFields = GetDefaultCustomFields(vehicleType.Key);
                Normalize(vehicleType);
                // SetOnInsert writes Key only when a new document is created. Name, Capabilities
                // and CustomFields are replaced on every run, so edits made to them on a built-in
                // type are lost the next time this runs.
                MongoUpdate(
                    mongoFilter.Eq(x => x.Key, vehicleType.Key),
                    mongoUpdate.Combine(
                        mongoUpdate.SetOnInsert(x => x.Key, vehicleType.Key),
                        mongoUpdate.Set(x => x.Name, vehicleType.Name),
                        mongoUpdate.Set(x => x.Capabilities, vehicleType.Capabilities),
                        mongoUpdate.Set(x => x.CustomFields, vehicleType.CustomFields)),
                    new UpdateOptions { IsUpsert = true });
            }
        }

        public VehicleType Get(string vehicleTypeId)
        {
            // A malformed id throws ArgumentException here instead of reaching the query.
            if (!ObjectId.TryParse(vehicleTypeId, out var objId))
                throw new ArgumentException("Invalid ObjectId format", nameof(vehicleTypeId));
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, objId));
        }

        public VehicleType GetByKey(string key)
        {
            // " Planter " becomes "planter" and matches the stored key. A null key stays null and
            // "   " becomes "", and both return null without a query.
            key = NormalizeKey(key);
            return string.IsNullOrEmpty(key) ? null : MongoFirstOrDefault(mongoFilter.Eq(x => x.Key, key));
        }

        public List<VehicleType> GetAll()
        {
            // Sorting by Name is part of the database query, not done in memory.
            return MongoList(mongoFilter.Empty, mongoSort.Ascending(x => x.Name));
        }

        public bool Exists(string key)
        {
            // Uses GetByKey, so it follows the same normalization, and a null or blank key gives
            // false.
            return GetByKey(key) is not null;
        }

        public void Delete(string vehicleTypeId)
        {
            if (!ObjectId.TryParse(vehicleTypeId, out var objId))
                throw new ArgumentException("Invalid ObjectId format", nameof(vehicleTypeId));
            // A malformed id throws before any delete is sent.
            MongoDelete(mongoFilter.Eq(x => x.Id, objId));
        }

        internal void CreateIndexes()
        {
            // Keys are stored lower-case, so "Planter" and "planter" count as the same key under
            // this unique index.
            MongoIndex(mongoIndexKeys.Ascending(x => x.Key), new CreateIndexOptions { Unique = true }, false);
        }

        private static List<VehicleCustomField> GetDefaultCustomFields(string key)
        {
            // Matching is exact and case-sensitive. Any key that is not listed gets an empty list,
            // and the two planter keys share one builder.
            return key switch
            {
                "self-propelled-spayer" or "tractor-sprayer" => BuildSprayerCustomFields(),
                "tractor-vinasse-applicator" => BuildVinasseApplicatorCustomFields(),
                "self-propelled-spreader" or "tractor-spreader" => BuildSpreaderCustomFields(),
                "grain-harvester" or "sugar-cane-harvester" or "corkwood-harvester" => BuildHarvesterCustomFields(),
                "tractor-sugarcane-planting" => BuildPlanterCustomFields(),
                "planter" => BuildPlanterCustomFields(),
                "tractor-subsoiler" => BuildSubsoilerCustomFields(),
                _ => []
            };
        }

        private static List<VehicleCustomField> BuildSprayerCustomFields()
        {
            // Every call builds new field objects, so types never share field instances.
            // ImplementLength is read-only and its calculation describes NumberOfSprayNozzles
            // times LineSpacing divided by 100. For example, 60 nozzles at 50 cm give 3000, and
            // 3000 divided by 100 is 30, the default. Both source fields are in this same list,
            // which ValidateCustomFields requires.
            return
            [
                NumberCustomField(
                    name: "ImplementLength",
                    label: "Largura da barra",
                    isRequired: true,
                    defaultValue: 30,
                    description: "Refere-se à largura total da estrutura do pulverizador, que carrega os bicos de pulverização",
                    isReadOnly: true,
                    calculation: MultiplyCalculation("NumberOfSprayNozzles", "LineSpacing", (decimal)100)),
                IntegerCustomField(
                    name: "NumberOfLines",
                    label: "Número de seções",
                    isRequired: true,
                    defaultValue: 9,
                    description: "Número de seções (comum conjunto de bicos de pulverização)"),
                NumberCustomField(
                    name: "ImplementCapacity",
                    label: "Capacidade do tanque",
                    isRequired: true,
                    defaultValue: null,
                    description: "Refere-se à capacidade de armazenamento do líquido a ser pulverizado"),
                NumberCustomField(
                    name: "LineSpacing",
                    label: "Espaçamento entre os bicos (cm)",
                    isRequired: false,
                    defaultValue: null,
                    description: "Informe em centímetros. Indica a distância entre cada bico de pulverização na barra do pulverizador"),
                IntegerCustomField(
                    name: "NumberOfSprayNozzles",
                    label: "Número de bicos",
                    isRequired: false,
                    defaultValue: null,
                    description: "Número de bicos de pulverização")
            ];
        }

        private static List<VehicleCustomField> BuildVinasseApplicatorCustomFields()
        {
            // Calls the sprayer builder each time, so the applicator gets its own copies of the
            // same field definitions.
            return BuildSprayerCustomFields();
        }

        private static List<VehicleCustomField> BuildSpreaderCustomFields()
        {
            return
            [
                NumberCustomField(
                    name: "ImplementLength",
                    label: "Largura de distribuição",
                    isRequired: true,
                    defaultValue: 30,
                    description: "Indica a largura total da área de distribuição do calcário. É importante para determinar a cobertura efetiva durante a aplicação"),
                IntegerCustomField(
                    name: "NumberOfLines",
                    label: "Número de discos",
                    isRequired: true,
                    defaultValue: 9,
                    description: "Indica o número de discos ou elementos de distribuição presentes na seção de distribuição do distribuidor de calcário"),
                NumberCustomField(
                    name: "ImplementCapacity",
                    label: "Capacidade do compartimento",
                    isRequired: true,
                    defaultValue: null,
                    description: "Refere-se à capacidade de armazenamento do calcário no compartimento do distribuidor. Geralmente expressa em toneladas ou quilogramas")
            ];
        }

        private static List<VehicleCustomField> BuildHarvesterCustomFields()
        {
            return
            [
                NumberCustomField(
                    name: "ImplementLength",
                    label: "Largura da plataforma",
                    isRequired: true,
                    defaultValue: 30,
                    description: "Indica a largura total da área de trabalho")
            ];
        }

        private static List<VehicleCustomField> BuildPlanterCustomFields()
        {
            return
            [
                NumberCustomField(
                    name: "ImplementLength",
                    label: "Largura da plataforma",
                    isRequired: true,
                    defaultValue: 30,
                    description: "Indica a largura total da área de trabalho"),
                IntegerCustomField(
                    name: "NumberOfLines",
                    label: "Número de linhas",
                    isRequired: true,
                    defaultValue: 9,
                    description: "Indica o número de linhas ou elementos de trabalho"),
                NumberCustomField(
                    name: "LineSpacing",
                    label: "Espaçamento de linhas",
                    isRequired: false,
                    defaultValue: null,
                    description: "Indica a distância entre cada esteira de trabalho")
            ];
        }

        private static List<VehicleCustomField> BuildSubsoilerCustomFields()
        {
            return
            [
                NumberCustomField(
                    name: "ImplementLength",
                    label: "Largura do implemento",
                    isRequired: true,
                    defaultValue: 30,
                    description: "Indica a largura total do implemento"),
                IntegerCustomField(
                    name: "NumberOfLines",
                    label: "Número de seções",
                    isRequired: true,
                    defaultValue: 9,
                    description: "Indica o número de seções de trabalho"),
                NumberCustomField(
                    name: "LineSpacing",
                    label: "Espaçamento entre as seções",
                    isRequired: false,
                    defaultValue: null,
                    description: "Indica a distância entre cada seção de trabalho")
            ];
        }

        /// <summary>
        /// Differs from IntegerCustomField only in setting Type to "decimal". DefaultValue is an
        /// object, and null means the field has no default.
        /// </summary>
        private static VehicleCustomField NumberCustomField(string name, string label, bool isRequired, object defaultValue, string description, bool isReadOnly = false, VehicleCustomFieldCalculation calculation = null)
        {
            return new VehicleCustomField
            {
                Name = name,
                Label = label,
                Type = "decimal",
                IsRequired = isRequired,
                DefaultValue = defaultValue,
                Description = description,
                IsReadOnly = isReadOnly,
                Calculation = calculation
            };
        }

        private static VehicleCustomField IntegerCustomField(string name, string label, bool isRequired, object defaultValue, string description, bool isReadOnly = false, VehicleCustomFieldCalculation calculation = null)
        {
            return new VehicleCustomField
            {
                Name = name,
                Label = label,
                Type = "integer",
                IsRequired = isRequired,
                DefaultValue = defaultValue,
                Description = description,
                IsReadOnly = isReadOnly,
                Calculation = calculation
            };
        }

        /// <summary>
        /// With the default divisor of 1 the product is left unchanged. With 100, a product of 3000
        /// becomes 30.
        /// </summary>
        private static VehicleCustomFieldCalculation MultiplyCalculation(string firstField, string secondField, decimal outputDivisor = 1)
        {
            return new VehicleCustomFieldCalculation
            {
                Type = "multiply",
                SourceFields = [firstField, secondField],
                OutputDivisor = outputDivisor
            };
        }

        private static void Validate(VehicleType vehicleType)
        {
            // Null is reported as ArgumentException, the same type as the other format errors,
            // rather than failing later with NullReferenceException.
            if (vehicleType is null)
                throw new ArgumentException("Invalid vehicle type format", nameof(vehicleType));
            if (string.IsNullOrWhiteSpace(vehicleType.Key))
                throw new ArgumentException("Invalid vehicle type key", nameof(vehicleType));
            if (string.IsNullOrWhiteSpace(vehicleType.Name))
                throw new ArgumentException("Invalid vehicle type name", nameof(vehicleType));
            ValidateCustomFields(vehicleType.CustomFields);
        }

        private static void ValidateCustomFields(List<VehicleCustomField> customFields)
        {
            if (customFields is null)
                return;
            // Names are gathered trimmed and without regard to case before the loop, so a
            // calculation may refer to a field that comes later in the list, and " linespacing "
            // matches "LineSpacing". Null or blank fields are left out here and then rejected by
            // the loop.
            var fieldNames = customFields
                .Where(x => x is not null && !string.IsNullOrWhiteSpace(x.Name))
                .Select(x => x.Name.Trim())
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (var field in customFields)
            {
                // A single bad field rejects the whole list.
                if (field is null || string.IsNullOrWhiteSpace(field.Name) || string.IsNullOrWhiteSpace(field.Label) || string.IsNullOrWhiteSpace(field.Type))
                    throw new ArgumentException("Invalid vehicle custom field format", nameof(customFields));
                if (field.Calculation is not null)
                {
                    // A calculation needs a non-blank type and at least one source, and every
                    // source must name a field in the same list. Type is only checked for being
                    // non-blank, so values other than "multiply" pass.
                    if (string.IsNullOrWhiteSpace(field.Calculation.Type) ||
                        field.Calculation.SourceFields is null ||
                        field.Calculation.SourceFields.Count == 0 ||
                        field.Calculation.SourceFields.Any(string.IsNullOrWhiteSpace) ||
                        field.Calculation.SourceFields.Any(x => !fieldNames.Contains(x.Trim())))
                    {
                        throw new ArgumentException("Invalid vehicle custom field calculation format", nameof(customFields));
                    }
                }
            }
        }

        private static void Normalize(VehicleType vehicleType)
        {
            // The key is trimmed and lower-cased, while the name is only trimmed, so its display
            // case is kept.
            vehicleType.Key = NormalizeKey(vehicleType.Key);
            vehicleType.Name = vehicleType.Name.Trim();
            NormalizeCustomFields(vehicleType.CustomFields);
        }

        private static void NormalizeCustomFields(List<VehicleCustomField> customFields)
        {
            if (customFields is null)
                return;
            // Null entries are skipped here, but on the paths through Validate or
            // ValidateCustomFields they have already caused a throw.
            foreach (var field in customFields.Where(x => x is not null))
            {
                field.Name = field.Name.Trim();
                field.Label = field.Label.Trim();
                field.Type = field.Type.Trim();
                field.Description = field.Description?.Trim();
                if (field.Calculation is not null)
                {
                    // The calculation type is lower-cased, but the field Type is only trimmed, so
                    // "Decimal" stays "Decimal".
                    field.Calculation.Type = field.Calculation.Type.Trim().ToLowerInvariant();
                    // Blank sources are dropped and the rest are trimmed but keep their case, so
                    // they match field names only case-insensitively, just as validation checked
                    // them.
                    field.Calculation.SourceFields = field.Calculation.SourceFields?
                        .Where(x => !string.IsNullOrWhiteSpace(x))
                        .Select(x => x.Trim())
                        .ToList();
                }
            }
        }

        private static string NormalizeKey(string key)
        {
            // Null stays null, so callers such as GetByKey must handle a null result.
            return key?.Trim().ToLowerInvariant();
        }
    }
}
