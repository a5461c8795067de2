/*
 * Turns the program's enum values into Portuguese display names, unit labels, field names, hex
 * colour strings and related enum values. Two static tables live for the type's lifetime and are
 * only read. One maps single CAN-information flags to telemetry Information values, for
 * TelemetryMapping; the other is an ordered list of sub-type/type pairs, for GetDeviceType and
 * GetAllSubTypeByFipeType. The other tables are built as new dictionaries on every call, and each
 * Get or extension method looks up one of them. These lookups handle a value missing from their
 * table in different ways: some throw, some return an empty string, "[Não Mapeado]" or the enum
 * member's own name, and the two position-status lookups log an error and return an empty string.
 */
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Log;

namespace _torveRen.Common.Utilities;

/// <summary>
/// Static, so the methods declared with `this` can be called as extension methods on their enums.
/// No method writes to any shared state, so no call order is needed.
/// </summary>
public static class Mapping
{
    /// <summary>
    /// Each key is one CAN-information flag, and several flags share one target: TOIL and THDR give
    /// EngineOilTemperature, PVPP and PVPK give ApplicationPressure, PVVZ, PVFX and PVFR give
    /// ApplicationFlowRate, PVAT and GRAT give WorkedArea, GPS and ALT give Gps, TRQE and TRBP give
    /// EngineLoad, VPWR and PWR give BatteryVoltage, and NFL and LFL give FuelLevelOne. Flags with
    /// no key here, such as TCAB, RAIN, SEED or BPOSH, add nothing in TelemetryMapping.
    /// </summary>
    private static readonly Dictionary<EnumCanInformation, Information> canInformationMapping =
        new()
        {
            { EnumCanInformation.ODO, Information.Odometer },
            { EnumCanInformation.HMTR, Information.EngineHourmeter },
            { EnumCanInformation.V, Information.Speed },
            { EnumCanInformation.RPM, Information.Rpm },
            { EnumCanInformation.TFL, Information.EngineTotalFuelUsed },
            { EnumCanInformation.NFL, Information.FuelLevelOne },
            { EnumCanInformation.POIL, Information.EngineOilPressure },
            { EnumCanInformation.TOIL, Information.EngineOilTemperature },
            { EnumCanInformation.THDR, Information.EngineOilTemperature },
            { EnumCanInformation.TENG, Information.EngineCoolantTemperature },
            { EnumCanInformation.APOSH, Information.GasPedalPosition },
            { EnumCanInformation.TAMB, Information.AmbientAirTemperature },
            { EnumCanInformation.LAMP, Information.Headlights },
            { EnumCanInformation.VPWR, Information.BatteryVoltage },
            { EnumCanInformation.WRKH, Information.ImplementHourmeter },
            { EnumCanInformation.ERRCD, Information.DiagnosticMessage },
            { EnumCanInformation.PCUT, Information.CuttingPressure },
            { EnumCanInformation.HCUT, Information.CuttingHeight },
            { EnumCanInformation.RPMX, Information.SlicerRpm },
            { EnumCanInformation.PVPP, Information.ApplicationPressure },
            { EnumCanInformation.PVPK, Information.ApplicationPressure },
            { EnumCanInformation.PVVZ, Information.ApplicationFlowRate },
            { EnumCanInformation.PVVT, Information.ApplicationTotalVolume },
            { EnumCanInformation.PVAT, Information.WorkedArea },
            { EnumCanInformation.GPS, Information.Gps },
            { EnumCanInformation.PVSC, Information.Sections },
            { EnumCanInformation.GRAT, Information.WorkedArea },
            { EnumCanInformation.TRQE, Information.EngineLoad },
            { EnumCanInformation.PWR, Information.BatteryVoltage },
            { EnumCanInformation.IFL, Information.EngineFuelRate },
            { EnumCanInformation.ALT, Information.Gps },
            { EnumCanInformation.PVFX, Information.ApplicationFlowRate },
            { EnumCanInformation.TRBP, Information.EngineLoad },
            { EnumCanInformation.BMTR, Information.EngineBrake },
            { EnumCanInformation.PBRK, Information.ParkingBrake },
            { EnumCanInformation.LFL, Information.FuelLevelOne },
            { EnumCanInformation.PVFR, Information.ApplicationFlowRate },
            { EnumCanInformation.FTAR, Information.ApplicationRate },
            { EnumCanInformation.TAAD, Information.IntakeAirTemperature },
            { EnumCanInformation.ADBLUE, Information.AdBlueLevel }
        };

    /// <summary>
    /// The order of this list decides what GetDeviceType returns. Ten sub-types, the six
    /// CARRETA_*_EIXOS entries, RODOTREM, BITREM, CARRETA_LS and DOLLY, appear first under CARRETA
    /// and again under IMPLEMENTO, so a lookup by sub-type finds CARRETA. A filter by type lists
    /// them under both types. CAMINHOES has 8 entries, CARRETA 11 and IMPLEMENTO 12.
    /// </summary>
    private static readonly List<(EnumFipeSubType, EnumFipeType)> Mappings = new List<(EnumFipeSubType, EnumFipeType)>
    {
        (EnumFipeSubType.TOCO, EnumFipeType.CAMINHOES),
        (EnumFipeSubType.TRUCK_TERCEIRO_EIXO, EnumFipeType.CAMINHOES),
        (EnumFipeSubType.TRUCK_QUARTO_EIXO, EnumFipeType.CAMINHOES),
        (EnumFipeSubType.TRUCK_NONO_EIXO, EnumFipeType.CAMINHOES),
        (EnumFipeSubType.COMBUSTIVEL, EnumFipeType.CAMINHOES),
        (EnumFipeSubType.CANAVIEIRO, EnumFipeType.CAMINHOES),
        (EnumFipeSubType.COMBOIO, EnumFipeType.CAMINHOES),
        (EnumFipeSubType.TRUCK6X4, EnumFipeType.CAMINHOES),
        (EnumFipeSubType.CARRETA_DOIS_EIXOS, EnumFipeType.CARRETA),
        (EnumFipeSubType.CARRETA_TRES_EIXOS, EnumFipeType.CARRETA),
        (EnumFipeSubType.CARRETA_QUATRO_EIXOS, EnumFipeType.CARRETA),
        (EnumFipeSubType.CARRETA_CINCO_EIXOS, EnumFipeType.CARRETA),
        (EnumFipeSubType.CARRETA_SEIS_EIXOS, EnumFipeType.CARRETA),
        (EnumFipeSubType.CARRETA_SETE_EIXOS, EnumFipeType.CARRETA),
        (EnumFipeSubType.RODOTREM, EnumFipeType.CARRETA),
        (EnumFipeSubType.BITREM, EnumFipeType.CARRETA),
        (EnumFipeSubType.CARRETA_LS, EnumFipeType.CARRETA),
        (EnumFipeSubType.DOLLY, EnumFipeType.CARRETA),
        (EnumFipeSubType.CARRETA_QUARTO_EIXO, EnumFipeType.CARRETA),
        (EnumFipeSubType.COLHEDORA_CANA, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.COLHEDORA_GRAOS, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.COLHEDORA_MEIOSE, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.DISTRIBUIDOR, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.EMPILHADEIRA, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.ESCAVADEIRA, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.MOTONIVELADORA, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.PLANTADEIRA, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.PULVERIZADOR, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.SUBSOLADOR, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.TRATOR, EnumFipeType.MAQUINA_AGRICOLA),
        (EnumFipeSubType.MICROONIBUS, EnumFipeType.ONIBUS),
        (EnumFipeSubType.COSTAL, EnumFipeType.EQUIPAMENTOS),
        (EnumFipeSubType.TORRE_ILUMINACAO, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.SMART_CALDA, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.CARRETA_DOIS_EIXOS, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.CARRETA_TRES_EIXOS, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.CARRETA_QUATRO_EIXOS, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.CARRETA_CINCO_EIXOS, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.CARRETA_SEIS_EIXOS, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.CARRETA_SETE_EIXOS, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.RODOTREM, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.BITREM, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.CARRETA_LS, EnumFipeType.IMPLEMENTO),
        (EnumFipeSubType.DOLLY, EnumFipeType.IMPLEMENTO)
    };

    /// <summary>
    /// Builds a new one-entry dictionary on each call, so a caller may change the returned instance
    /// without affecting later calls. Banks other than EnumBank.SICREDI are absent, so indexing the
    /// result with them throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<EnumBank, int> KobanaBankAccountsIds()
    {
        return new Dictionary<EnumBank, int>
        {
            { EnumBank.SICREDI, 9974 }
        };
    }

    /// <summary>
    /// Splits a combined flags value into its set flags and maps each one through
    /// canInformationMapping. The HashSet removes duplicates: for ODO|RPM|TOIL|THDR the result is
    /// {Odometer, Rpm, EngineOilTemperature}, three items from four flags. An input of zero, or one
    /// whose set flags all lack a table entry, yields an empty set.
    /// </summary>
    public static HashSet<Information> TelemetryMapping(EnumCanInformation canInformation)
    {
        // The flags are collected before any mapping is done, so the second loop only sees enum
        // members whose bits are all present in the input.
        var canInformationList = new List<EnumCanInformation>();
        // HasFlag with a zero-valued member is true for any input, so the zero check keeps such a
        // member out of the list. A member that spans several bits is included only when all of
        // its bits are set in canInformation.
        foreach (EnumCanInformation value in Enum.GetValues(typeof(EnumCanInformation)))
            if (canInformation.HasFlag(value) && (long)value != 0)
                canInformationList.Add(value);

        // A new set is built on every call, so the caller owns it.
        var result = new HashSet<Information>();
        // ContainsKey skips flags with no telemetry equivalent rather than letting the indexer
        // throw KeyNotFoundException.
        foreach (var item in canInformationList)
            if (canInformationMapping.ContainsKey(item))
                result.Add(canInformationMapping[item]);
        return result;
    }

    /// <summary>
    /// Maps each crop type to its Portuguese display name. A new dictionary is built on every call,
    /// so edits a caller makes to it are not seen anywhere else.
    /// </summary>
    public static Dictionary<EnumCropType, string> CropList()
    {
        return new Dictionary<EnumCropType, string>
        {
            { EnumCropType.CORN, "Milho" },
            { EnumCropType.SOY, "Soja" },
            { EnumCropType.WHEAT, "Trigo" },
            { EnumCropType.SUGAR_CANE, "Cana de Açucar" },
            { EnumCropType.BEAN, "Feijão" },
            { EnumCropType.SEED_CORN, "Semente de Milho" },
            { EnumCropType.SEED_SOYBEAN, "Semente de Soja" },
            { EnumCropType.SEED_BEAN, "Semente de Feijão" },
            { EnumCropType.COTTON, "Algodão" },
            { EnumCropType.BLACK_OATS, "Aveia Preta" },
            { EnumCropType.WHITE_OATS, "Aveia Branca" },
            { EnumCropType.BRACHIARIA, "Brachiaria" },
            { EnumCropType.CROTALARIA, "Crotalaria" },
            { EnumCropType.WATERMELON, "Melancia" },
            { EnumCropType.SORGHUM, "Sorgo" }
        };
    }

    /// <summary>
    /// Builds CropList twice on success, once for the check and once for the read. A crop type
    /// without an entry throws a plain Exception whose message starts with "EnumCropType.", rather
    /// than KeyNotFoundException.
    /// </summary>
    public static string GetCropName(EnumCropType cropType)
    {
        // Throws instead of returning a fallback, so adding a member to EnumCropType without
        // adding it to CropList makes this call fail for that member.
        if (!CropList().ContainsKey(cropType)) throw new Exception($"EnumCropType.{cropType} name not found.");

        return CropList()[cropType];
    }

    /// <summary>
    /// Maps soil nutrient types to their Portuguese names. PH keeps its own code as the name.
    /// </summary>
    public static Dictionary<EnumSoilNutritionType, string> NutritionList()
    {
        return new Dictionary<EnumSoilNutritionType, string>
        {
            { EnumSoilNutritionType.ALUMINUM, "Alumínio" },
            { EnumSoilNutritionType.BORON, "Bóro" },
            { EnumSoilNutritionType.CALCIUM, "Cálcio" },
            { EnumSoilNutritionType.MAGNESIUM, "Magnésio" },
            { EnumSoilNutritionType.PH, "PH" },
            { EnumSoilNutritionType.PHOSPHORUS, "Fósforo" },
            { EnumSoilNutritionType.PHOSPHORUS_MEHLICH, "Fósforo Mehlich" },
            { EnumSoilNutritionType.POTASSIUM, "Potássio" }
        };
    }

    /// <summary>
    /// Same check-then-read pattern as GetCropName. The exception message here starts with
    /// "NutritionList." and not with the enum type's name, which matters when searching logs.
    /// </summary>
    public static string GetNutritionName(EnumSoilNutritionType nutritionType)
    {
        if (!NutritionList().ContainsKey(nutritionType))
            throw new Exception($"NutritionList.{nutritionType} name not found.");

        return NutritionList()[nutritionType];
    }

    /// <summary>
    /// Three prescription states with their Portuguese labels, built as a new dictionary on every
    /// call.
    /// </summary>
    public static Dictionary<EnumPrescriptionStatus, string> PrescriptionStatusList()
    {
        return new Dictionary<EnumPrescriptionStatus, string>
        {
            { EnumPrescriptionStatus.OPEN, "Aberto" },
            { EnumPrescriptionStatus.CLOSED, "Fechado" },
            { EnumPrescriptionStatus.CANCELED, "Cancelado" }
        };
    }

    /// <summary>
    /// Throws a plain Exception for any status beyond the three listed. The message names the enum
    /// type, EnumPrescriptionStatus.
    /// </summary>
    public static string GetPrescriptionStatusName(EnumPrescriptionStatus prescriptionStatus)
    {
        if (!PrescriptionStatusList().ContainsKey(prescriptionStatus))
            throw new Exception($"EnumPrescriptionStatus.{prescriptionStatus} name not found.");

        return PrescriptionStatusList()[prescriptionStatus];
    }

    /// <summary>
    /// Maps prescription types to the name of the field operation each one stands for in
    /// Portuguese.
    /// </summary>
    public static Dictionary<EnumPrescriptionType, string> PrescriptionTypeList()
    {
        return new Dictionary<EnumPrescriptionType, string>
        {
            { EnumPrescriptionType.SPRAY, "Pulverização" },
            { EnumPrescriptionType.SEED, "Plantio" },
            { EnumPrescriptionType.HARVEST, "Colheita" },
            { EnumPrescriptionType.PREPARE, "Manejo" }
        };
    }

    /// <summary>
    /// The message of the exception thrown for an unlisted type starts with
    /// "PrescriptionTypeList.".
    /// </summary>
    public static string GetPrescriptionTypeName(EnumPrescriptionType prescriptionType)
    {
        if (!PrescriptionTypeList().ContainsKey(prescriptionType))
            throw new Exception($"PrescriptionTypeList.{prescriptionType} name not found.");

        return PrescriptionTypeList()[prescriptionType];
    }

    /// <summary>
    /// Three droplet sizes with Portuguese labels. MEDIUM is written without an accent, exactly as
    /// shown.
    /// </summary>
    public static Dictionary<EnumDropSize, string> DropSizeList()
    {
        return new Dictionary<EnumDropSize, string>
        {
            { EnumDropSize.FINE, "Fina" },
            { EnumDropSize.MEDIUM, "Media" },
            { EnumDropSize.LARGE, "Grossa" }
        };
    }

    /// <summary>
    /// An unlisted drop size throws a plain Exception with a message that starts with
    /// "DropSizeList.".
    /// </summary>
    public static string GetDropSizeName(EnumDropSize dropSize)
    {
        if (!DropSizeList().ContainsKey(dropSize)) throw new Exception($"DropSizeList.{dropSize} name not found.");

        return DropSizeList()[dropSize];
    }

    /// <summary>
    /// Eight product categories, including a catch-all OTHERS that has its own label, "Outros".
    /// </summary>
    public static Dictionary<EnumProductCategory, string> ProductCategoryList()
    {
        return new Dictionary<EnumProductCategory, string>
        {
            { EnumProductCategory.ACARICIDES, "Acaricida" },
            { EnumProductCategory.ADJUVANTS, "Adjuvante" },
            { EnumProductCategory.FERTILIZERS, "Fertilizante" },
            { EnumProductCategory.FUNGICIDES, "Fungicida" },
            { EnumProductCategory.HERBICIDES, "Herbicida" },
            { EnumProductCategory.INOCULANTS, "Inoculante" },
            { EnumProductCategory.INSECTICIDES, "Inseticida" },
            { EnumProductCategory.OTHERS, "Outros" }
        };
    }

    /// <summary>
    /// OTHERS resolves like any other member. Only a value with no entry at all reaches the throw.
    /// </summary>
    public static string GetProductCategoryName(EnumProductCategory productCategory)
    {
        if (!ProductCategoryList().ContainsKey(productCategory))
            throw new Exception($"ProductCategoryList.{productCategory} name not found.");

        return ProductCategoryList()[productCategory];
    }

    /// <summary>
    /// Short unit abbreviations for the four measures. LITERS gives "lt", which is not the "l" used
    /// by the CAN-information unit tables.
    /// </summary>
    public static Dictionary<EnumUnitMeasure, string> UnitMeasureList()
    {
        return new Dictionary<EnumUnitMeasure, string>
        {
            { EnumUnitMeasure.LITERS, "lt" },
            { EnumUnitMeasure.KILOS, "kg" },
            { EnumUnitMeasure.GRAMS, "g" },
            { EnumUnitMeasure.MILLILITER, "ml" }
        };
    }

    /// <summary>
    /// Throws for an unmapped unit, so callers that want a blank label must catch the exception or
    /// check UnitMeasureList first.
    /// </summary>
    public static string GetUnitMeasureName(EnumUnitMeasure unitMeasure)
    {
        if (!UnitMeasureList().ContainsKey(unitMeasure)) throw new Exception($"UnitMeasureList.{unitMeasure} name not found.");

        return UnitMeasureList()[unitMeasure];
    }

    /// <summary>
    /// Activity labels, among them INDIFFERENT with its own name.
    /// </summary>
    public static Dictionary<EnumMacroActivity, string> MacroActivityList()
    {
        return new Dictionary<EnumMacroActivity, string>
        {
            { EnumMacroActivity.INDIFFERENT, "Indiferente" },
            { EnumMacroActivity.STOPPED, "Parado" },
            { EnumMacroActivity.IN_MOTION, "Em movimento" }
        };
    }

    /// <summary>
    /// The exception message starts with "MacroActivityList.".
    /// </summary>
    public static string GetMacroActivityName(EnumMacroActivity activity)
    {
        if (!MacroActivityList().ContainsKey(activity))
            throw new Exception($"MacroActivityList.{activity} name not found.");

        return MacroActivityList()[activity];
    }

    /// <summary>
    /// Two working states, IS_WORKING and NOT_WORKING, with Portuguese labels.
    /// </summary>
    public static Dictionary<EnumMacroMeasure, string> MacroMeasureList()
    {
        return new Dictionary<EnumMacroMeasure, string>
        {
            { EnumMacroMeasure.NOT_WORKING, "Não trabalhando" },
            { EnumMacroMeasure.IS_WORKING, "Trabalhando" }
        };
    }

    /// <summary>
    /// Reads MacroMeasureList even though the method says "Condition". It throws for any
    /// EnumMacroMeasure other than the two listed.
    /// </summary>
    public static string GetMacroConditionName(EnumMacroMeasure measure)
    {
        if (!MacroMeasureList().ContainsKey(measure))
            throw new Exception($"MacroMeasureList.{measure} name not found.");

        return MacroMeasureList()[measure];
    }

    /// <summary>
    /// Picks the spreader or default name table from isSpreader, then reads it once with
    /// TryGetValue. A value with no key returns "[Não Mapeado]" and never throws. For example, PVFR
    /// gives "Vazão de Pulverização" by default and "[Não Mapeado]" with isSpreader true, and
    /// ADBLUE gives "[Não Mapeado]" either way.
    /// </summary>
    public static string GetName(this EnumCanInformation canInformation, bool isSpreader = false)
    {
        if (CanInformationNameList(isSpreader).TryGetValue(canInformation, out var name)) return name;

        return "[Não Mapeado]";
    }

    /// <summary>
    /// The two variants hold the same keys and names with two exceptions. RPMX is "Rotação do
    /// disco" for spreaders and "Rotação do extrator" otherwise, and PVFR appears only in the
    /// default table. A change to a shared name has to be made in both branches.
    /// </summary>
    public static Dictionary<EnumCanInformation, string> CanInformationNameList(bool isSpreader = false)
    {
        // Spreader branch: it has no PVFR key, so GetName and any caller indexing this dictionary
        // see PVFR as missing.
        if(isSpreader)
        return new Dictionary<EnumCanInformation, string>
        {
            { EnumCanInformation.NONE, "Sem informação" },
            { EnumCanInformation.ODO, "Odômetro" },
            { EnumCanInformation.HMTR, "Horímetro motor" },
            { EnumCanInformation.V, "Velocidade" },
            { EnumCanInformation.RPM, "RPM" },
            { EnumCanInformation.TFL, "Combustível" },
            { EnumCanInformation.NFL, "Nível do combustível" },
            { EnumCanInformation.POIL, "Pressão do óleo do motor" },
            { EnumCanInformation.TOIL, "Temperatura do óleo hidráulico" },
            { EnumCanInformation.TENG, "Temperatura de água do motor" },
            { EnumCanInformation.PBRK, "Freio de mão" },
            { EnumCanInformation.BPOSH, "Posição máxima do pedal de freio" },
            { EnumCanInformation.APOSH, "Posição máxima do pedal do acelerador" },
            { EnumCanInformation.TCAB, "Temperatura da cabine" },
            { EnumCanInformation.TAMB, "Temperatura ambiente" },
            { EnumCanInformation.LAMP, "Lampada" },
            { EnumCanInformation.RAIN, "Chuva" },
            { EnumCanInformation.DOOR, "Porta" },
            { EnumCanInformation.AXN2, "Peso segundo eixo" },
            { EnumCanInformation.AXN3, "Peso terceiro eixo" },
            { EnumCanInformation.GEAR, "Embreagem" },
            { EnumCanInformation.BNGL, "Ponto neutro" },
            { EnumCanInformation.VPWR, "Energia" },
            { EnumCanInformation.WRKH, "Horimetro trabalho" },
            { EnumCanInformation.KGPD, "Produtividade" },
            { EnumCanInformation.PDLS, "Perda colheita" },
            { EnumCanInformation.PLHT, "Altura da plataforma" },
            { EnumCanInformation.ERRCD, "Código de erro" },
            { EnumCanInformation.GRHM, "Umidade" },
            { EnumCanInformation.PCUT, "Pressão do corte" },
            { EnumCanInformation.HCUT, "Altura do corte" },
            { EnumCanInformation.RPMX, "Rotação do disco" },
            { EnumCanInformation.PVPP, "Pressão da pulverização" },
            { EnumCanInformation.PVPK, "Pressão da pulverização" },
            { EnumCanInformation.PVVZ, "Taxa da aplicação" },
            { EnumCanInformation.PVVT, "Volume aplicado" },
            { EnumCanInformation.PVAT, "Area total" },
            { EnumCanInformation.GPS, "Localização" },
            { EnumCanInformation.THDR, "Temperatura do óleo hidraulico" },
            { EnumCanInformation.PVSC, "PVSC" },
            { EnumCanInformation.GRAT, "GRAT" },
            { EnumCanInformation.SEED, "Sementes" },
            { EnumCanInformation.TRQE, "Torque do motor" },
            { EnumCanInformation.PVFX, "Fluxometro" },
            { EnumCanInformation.WGHT, "WGHT" },
            { EnumCanInformation.TPWR, "TPWR" },
            { EnumCanInformation.SLPX, "SLPX" },
            { EnumCanInformation.SLPY, "SLPY" },
            { EnumCanInformation.PWR, "PWR" },
            { EnumCanInformation.FREQ, "FREQ" },
            { EnumCanInformation.SNSR, "SNSR" },
            { EnumCanInformation.TRBP, "Pressão do turbo" },
            { EnumCanInformation.CHRG, "Carga da bateria" },
            { EnumCanInformation.ACPC, "Aceleração" },
            { EnumCanInformation.ACNC, "Desaceleração" },
            { EnumCanInformation.IFL, "Consumo Instantâneo" },
            { EnumCanInformation.TAAD, "Temperatura do ar de admissão" },
            { EnumCanInformation.BMTR, "Freio motor" },
            { EnumCanInformation.SEEDX, "Velocidade Esteira" },
            { EnumCanInformation.LFL, "Nível de Combustível" },
            { EnumCanInformation.ALT, "Altitude" },
            { EnumCanInformation.FTAR, "Taxa atual de aplicação de fertilização" }
        };

        // Default branch, returned whenever isSpreader is false, which is also the parameter's
        // default value.
        return new Dictionary<EnumCanInformation, string>
        {
            { EnumCanInformation.NONE, "Sem informação"},
            { EnumCanInformation.ODO, "Odômetro" },
            { EnumCanInformation.HMTR, "Horímetro motor" },
            { EnumCanInformation.V, "Velocidade" },
            { EnumCanInformation.RPM, "RPM" },
            { EnumCanInformation.TFL, "Combustível" },
            { EnumCanInformation.NFL, "Nível do combustível" },
            { EnumCanInformation.POIL, "Pressão do óleo do motor" },
            { EnumCanInformation.TOIL, "Temperatura do óleo hidráulico" },
            { EnumCanInformation.TENG, "Temperatura de água do motor" },
            { EnumCanInformation.PBRK, "Freio de mão" },
            { EnumCanInformation.BPOSH, "Posição máxima do pedal de freio" },
            { EnumCanInformation.APOSH, "Posição máxima do pedal do acelerador" },
            { EnumCanInformation.TCAB, "Temperatura da cabine" },
            { EnumCanInformation.TAMB, "Temperatura ambiente" },
            { EnumCanInformation.LAMP, "Lampada" },
            { EnumCanInformation.RAIN, "Chuva" },
            { EnumCanInformation.DOOR, "Porta" },
            { EnumCanInformation.AXN2, "Peso segundo eixo" },
            { EnumCanInformation.AXN3, "Peso terceiro eixo" },
            { EnumCanInformation.GEAR, "Embreagem" },
            { EnumCanInformation.BNGL, "Ponto neutro" },
            { EnumCanInformation.VPWR, "Energia" },
            { EnumCanInformation.WRKH, "Horimetro trabalho" },
            { EnumCanInformation.KGPD, "Produtividade" },
            { EnumCanInformation.PDLS, "Perda colheita" },
            { EnumCanInformation.PLHT, "Altura da plataforma" },
            { EnumCanInformation.ERRCD, "Código de erro" },
            { EnumCanInformation.GRHM, "Umidade" },
            { EnumCanInformation.PCUT, "Pressão do corte" },
            { EnumCanInformation.HCUT, "Altura do corte" },
            { EnumCanInformation.RPMX, "Rotação do extrator" },
            { EnumCanInformation.PVPP, "Pressão da pulverização" },
            { EnumCanInformation.PVPK, "Pressão da pulverização" },
            { EnumCanInformation.PVVZ, "Taxa da aplicação" },
            { EnumCanInformation.PVVT, "Volume aplicado" },
            { EnumCanInformation.PVAT, "Area total" },
            { EnumCanInformation.GPS, "Localização" },
            { EnumCanInformation.THDR, "Temperatura do óleo hidraulico" },
            { EnumCanInformation.PVSC, "PVSC" },
            { EnumCanInformation.GRAT, "GRAT" },
            { EnumCanInformation.SEED, "Sementes" },
            { EnumCanInformation.TRQE, "Torque do motor" },
            { EnumCanInformation.PVFX, "Fluxometro" },
            { EnumCanInformation.WGHT, "WGHT" },
            { EnumCanInformation.TPWR, "TPWR" },
            { EnumCanInformation.SLPX, "SLPX" },
            { EnumCanInformation.SLPY, "SLPY" },
            { EnumCanInformation.PWR, "PWR" },
            { EnumCanInformation.FREQ, "FREQ" },
            { EnumCanInformation.SNSR, "SNSR" },
            { EnumCanInformation.TRBP, "Pressão do turbo" },
            { EnumCanInformation.CHRG, "Carga da bateria" },
            { EnumCanInformation.ACPC, "Aceleração" },
            { EnumCanInformation.ACNC, "Desaceleração" },
            { EnumCanInformation.IFL, "Consumo Instantâneo" },
            { EnumCanInformation.TAAD, "Temperatura do ar de admissão" },
            { EnumCanInformation.BMTR, "Freio motor" },
            { EnumCanInformation.SEEDX, "Velocidade Esteira" },
            { EnumCanInformation.LFL, "Nível de Combustível" },
            { EnumCanInformation.PVFR, "Vazão de Pulverização" },
            { EnumCanInformation.ALT, "Altitude" },
            { EnumCanInformation.FTAR, "Taxa atual de aplicação de fertilização" }
        };
    }

    /// <summary>
    /// None maps to an empty string, so callers get "" for None but "[Não Mapeado]" for a value
    /// with no key at all.
    /// </summary>
    public static string GetName(this EnumCanInfoExt1 canInformation)
    {
        if (CanInfoExt1NameList().TryGetValue(canInformation, out var name)) return name;

        return "[Não Mapeado]";
    }

    /// <summary>
    /// A new three-entry dictionary on every call. Only None, Pitch and EngineLoad have names.
    /// </summary>
    public static Dictionary<EnumCanInfoExt1, string> CanInfoExt1NameList()
    {
        return new Dictionary<EnumCanInfoExt1, string>
        {
            { EnumCanInfoExt1.None, string.Empty },
            { EnumCanInfoExt1.Pitch, "Pitch" },
            { EnumCanInfoExt1.EngineLoad, "Carga do motor" }
        };
    }

    /// <summary>
    /// Picks the unit table from isSpreader and returns "" for a missing key. A flag with no entry
    /// and a flag listed with "" therefore look the same to the caller: BMTR, LFL and ADBLUE have
    /// no entry and return "", just as PBRK does.
    /// </summary>
    public static string GetUnit(this EnumCanInformation canInformation, bool isSpreader = false)
    {
        if (CanInformationUnitList(isSpreader).TryGetValue(canInformation, out var unit)) return unit;

        return string.Empty;
    }

    /// <summary>
    /// The two unit variants differ only at PVVZ, which is "kg/ha" for spreaders and "l/ha"
    /// otherwise. Neither variant has BMTR or LFL, although both appear in the name tables.
    /// </summary>
    public static Dictionary<EnumCanInformation, string> CanInformationUnitList(bool isSpreader = false)
    {
        // Spreader branch, chosen only when isSpreader is true.
        if(isSpreader)
            return new Dictionary<EnumCanInformation, string>
            {
                { EnumCanInformation.NONE, "" },
                { EnumCanInformation.ODO, "km" },
                { EnumCanInformation.HMTR, "min" },
                { EnumCanInformation.V, "km/h" },
                { EnumCanInformation.RPM, "rpm" },
                { EnumCanInformation.TFL, "l" },
                { EnumCanInformation.NFL, "l" },
                { EnumCanInformation.POIL, "kpa" },
                { EnumCanInformation.TOIL, "°C" },
                { EnumCanInformation.TENG, "°C" },
                { EnumCanInformation.PBRK, "" },
                { EnumCanInformation.BPOSH, "%" },
                { EnumCanInformation.APOSH, "%" },
                { EnumCanInformation.TCAB, "" },
                { EnumCanInformation.TAMB, "" },
                { EnumCanInformation.LAMP, "" },
                { EnumCanInformation.RAIN, "" },
                { EnumCanInformation.DOOR, "" },
                { EnumCanInformation.AXN2, "kg" },
                { EnumCanInformation.AXN3, "kg" },
                { EnumCanInformation.GEAR, "" },
                { EnumCanInformation.BNGL, "" },
                { EnumCanInformation.VPWR, "" },
                { EnumCanInformation.WRKH, "h" },
                { EnumCanInformation.KGPD, "kg/ha" },
                { EnumCanInformation.PDLS, "" },
                { EnumCanInformation.PLHT, "cm" },
                { EnumCanInformation.ERRCD, "" },
                { EnumCanInformation.GRHM, "°C" },
                { EnumCanInformation.PCUT, "psi" },
                { EnumCanInformation.HCUT, "cm" },
                { EnumCanInformation.RPMX, "rpm" },
                { EnumCanInformation.PVPP, "" },
                { EnumCanInformation.PVPK, "" },
                { EnumCanInformation.PVVZ, "kg/ha" },
                { EnumCanInformation.PVVT, "l" },
                { EnumCanInformation.PVAT, "ha" },
                { EnumCanInformation.GPS, "Latitude e longitude" },
                { EnumCanInformation.THDR, "°C" },
                { EnumCanInformation.PVSC, "" },
                { EnumCanInformation.GRAT, "" },
                { EnumCanInformation.SEED, "média sementes/m" },
                { EnumCanInformation.TRQE, "%" },
                { EnumCanInformation.PVFX, "pulsos/l" },
                { EnumCanInformation.WGHT, "" },
                { EnumCanInformation.TPWR, "" },
                { EnumCanInformation.SLPX, "" },
                { EnumCanInformation.SLPY, "" },
                { EnumCanInformation.PWR, "" },
                { EnumCanInformation.FREQ, "" },
                { EnumCanInformation.SNSR, "" },
                { EnumCanInformation.TRBP, "" },
                { EnumCanInformation.CHRG, "" },
                { EnumCanInformation.ACPC, "" },
                { EnumCanInformation.ACNC, "" },
                { EnumCanInformation.IFL, "l/h" },
                { EnumCanInformation.TAAD, "°C" },
                { EnumCanInformation.SEEDX, "mm/s" },
                { EnumCanInformation.PVFR, "l/min" },
                { EnumCanInformation.ALT, "m" },
                { EnumCanInformation.FTAR, "kg/ha" }
            };

        // Default branch, used for every call without isSpreader set.
        return new Dictionary<EnumCanInformation, string>
        {
            { EnumCanInformation.NONE, "" },
            { EnumCanInformation.ODO, "km" },
            { EnumCanInformation.HMTR, "min" },
            { EnumCanInformation.V, "km/h" },
            { EnumCanInformation.RPM, "rpm" },
            { EnumCanInformation.TFL, "l" },
            { EnumCanInformation.NFL, "l" },
            { EnumCanInformation.POIL, "kpa" },
            { EnumCanInformation.TOIL, "°C" },
            { EnumCanInformation.TENG, "°C" },
            { EnumCanInformation.PBRK, "" },
            { EnumCanInformation.BPOSH, "%" },
            { EnumCanInformation.APOSH, "%" },
            { EnumCanInformation.TCAB, "" },
            { EnumCanInformation.TAMB, "" },
            { EnumCanInformation.LAMP, "" },
            { EnumCanInformation.RAIN, "" },
            { EnumCanInformation.DOOR, "" },
            { EnumCanInformation.AXN2, "kg" },
            { EnumCanInformation.AXN3, "kg" },
            { EnumCanInformation.GEAR, "" },
            { EnumCanInformation.BNGL, "" },
            { EnumCanInformation.VPWR, "" },
            { EnumCanInformation.WRKH, "h" },
            { EnumCanInformation.KGPD, "kg/ha" },
            { EnumCanInformation.PDLS, "" },
            { EnumCanInformation.PLHT, "cm" },
            { EnumCanInformation.ERRCD, "" },
            { EnumCanInformation.GRHM, "°C" },
            { EnumCanInformation.PCUT, "psi" },
            { EnumCanInformation.HCUT, "cm" },
            { EnumCanInformation.RPMX, "rpm" },
            { EnumCanInformation.PVPP, "" },
            { EnumCanInformation.PVPK, "" },
            { EnumCanInformation.PVVZ, "l/ha" },
            { EnumCanInformation.PVVT, "l" },
            { EnumCanInformation.PVAT, "ha" },
            { EnumCanInformation.GPS, "Latitude e longitude" },
            { EnumCanInformation.THDR, "°C" },
            { EnumCanInformation.PVSC, "" },
            { EnumCanInformation.GRAT, "" },
            { EnumCanInformation.SEED, "média sementes/m" },
            { EnumCanInformation.TRQE, "%" },
            { EnumCanInformation.PVFX, "pulsos/l" },
            { EnumCanInformation.WGHT, "" },
            { EnumCanInformation.TPWR, "" },
            { EnumCanInformation.SLPX, "" },
            { EnumCanInformation.SLPY, "" },
            { EnumCanInformation.PWR, "" },
            { EnumCanInformation.FREQ, "" },
            { EnumCanInformation.SNSR, "" },
            { EnumCanInformation.TRBP, "" },
            { EnumCanInformation.CHRG, "" },
            { EnumCanInformation.ACPC, "" },
            { EnumCanInformation.ACNC, "" },
            { EnumCanInformation.IFL, "l/h" },
            { EnumCanInformation.TAAD, "°C" },
            { EnumCanInformation.SEEDX, "mm/s" },
            { EnumCanInformation.PVFR, "l/min" },
            { EnumCanInformation.ALT, "m" },
            { EnumCanInformation.FTAR, "kg/ha" }
        };
    }

    /// <summary>
    /// Same fallback as the CAN-information GetUnit: a value with no key gives an empty string, the
    /// same as None.
    /// </summary>
    public static string GetUnit(this EnumCanInfoExt1 canInformation)
    {
        if (CanInfoExt1UnitList().TryGetValue(canInformation, out var unit)) return unit;

        return string.Empty;
    }

    /// <summary>
    /// Unit labels for the three extended values. Pitch uses a degree-style sign and EngineLoad a
    /// percent sign.
    /// </summary>
    public static Dictionary<EnumCanInfoExt1, string> CanInfoExt1UnitList()
    {
        return new Dictionary<EnumCanInfoExt1, string>
        {
            { EnumCanInfoExt1.None, string.Empty },
            { EnumCanInfoExt1.Pitch, "º" },
            { EnumCanInfoExt1.EngineLoad, "%" }
        };
    }

    /// <summary>
    /// A flag with no key falls back to the enum member's own name, so BMTR returns "BMTR", PVFR
    /// returns "PVFR" and ADBLUE returns "ADBLUE". Mapped flags return the field name from the
    /// table.
    /// </summary>
    public static string GetField(this EnumCanInformation canInformation)
    {
        if (CanInformationFieldList().TryGetValue(canInformation, out var unit)) return unit;

        return canInformation.ToString();
    }

    /// <summary>
    /// Field names are not unique: NFL and LFL both give "FuelLevel". Going from a field name back
    /// to a flag is therefore ambiguous. NONE gives an empty string, not its member name.
    /// </summary>
    public static Dictionary<EnumCanInformation, string> CanInformationFieldList()
    {
        return new Dictionary<EnumCanInformation, string>
        {
            { EnumCanInformation.NONE, "" },
            { EnumCanInformation.ODO, "Odometer" },
            { EnumCanInformation.HMTR, "Hourmeter" },
            { EnumCanInformation.V, "Speed" },
            { EnumCanInformation.RPM, "Rpm" },
            { EnumCanInformation.TFL, "FuelTotal" },
            { EnumCanInformation.NFL, "FuelLevel" },
            { EnumCanInformation.POIL, "OilPressure" },
            { EnumCanInformation.TOIL, "OilTemperature" },
            { EnumCanInformation.TENG, "RadiatorTemperature" },
            { EnumCanInformation.PBRK, "ParkingBreak" },
            { EnumCanInformation.BPOSH, "BreakPedalPositionMax" },
            { EnumCanInformation.APOSH, "AcceleratorPedalPositionMax" },
            { EnumCanInformation.TCAB, "CabinTemperature" },
            { EnumCanInformation.TAMB, "AmbientTemperature" },
            { EnumCanInformation.LAMP, "Lamp" },
            { EnumCanInformation.RAIN, "Rain" },
            { EnumCanInformation.DOOR, "Door" },
            { EnumCanInformation.AXN2, "Axis2" },
            { EnumCanInformation.AXN3, "Axis3" },
            { EnumCanInformation.GEAR, "Gear" },
            { EnumCanInformation.BNGL, "NeutralPoint" },
            { EnumCanInformation.VPWR, "Power" },
            { EnumCanInformation.WRKH, "HourmeterWorked" },
            { EnumCanInformation.KGPD, "TotalWeightHarvested" },
            { EnumCanInformation.PDLS, "GrainLoss" },
            { EnumCanInformation.PLHT, "PlatformHeight" },
            { EnumCanInformation.ERRCD, "ErrorCode" },
            { EnumCanInformation.GRHM, "GrainMoisture" },
            { EnumCanInformation.PCUT, "CutPressure" },
            { EnumCanInformation.HCUT, "CutHeight" },
            { EnumCanInformation.RPMX, "ExtractorRpm" },
            { EnumCanInformation.PVPP, "SprayPressure" },
            { EnumCanInformation.PVPK, "SprayPressureK" },
            { EnumCanInformation.PVVZ, "SprayFlow" },
            { EnumCanInformation.PVVT, "SprayTotalVolume" },
            { EnumCanInformation.PVAT, "TotalArea" },
            { EnumCanInformation.GPS, "Gps" },
            { EnumCanInformation.THDR, "HydraulicTemperature" },
            { EnumCanInformation.PVSC, "PVSC" },
            { EnumCanInformation.GRAT, "GRAT" },
            { EnumCanInformation.SEED, "Seed" },
            { EnumCanInformation.TRQE, "Torque" },
            { EnumCanInformation.PVFX, "Fluxometro" },
            { EnumCanInformation.WGHT, "WGHT" },
            { EnumCanInformation.TPWR, "TPWR" },
            { EnumCanInformation.SLPX, "SLPX" },
            { EnumCanInformation.SLPY, "SLPY" },
            { EnumCanInformation.PWR, "PWR" },
            { EnumCanInformation.FREQ, "FREQ" },
            { EnumCanInformation.SNSR, "SNSR" },
            { EnumCanInformation.TRBP, "TurboPressure" },
            { EnumCanInformation.CHRG, "BatteryCharge" },
            { EnumCanInformation.ACPC, "TotalAbruptAcceleration" },
            { EnumCanInformation.ACNC, "TotalAbruptDeceleration" },
            { EnumCanInformation.IFL, "InstantFuel" },
            { EnumCanInformation.TAAD, "IntakeAirTemperature" },
            { EnumCanInformation.SEEDX, "SpeedX" },
            { EnumCanInformation.LFL, "FuelLevel" },
            { EnumCanInformation.ALT, "Altitude" },
            { EnumCanInformation.FTAR, "Taxa atual de aplicação de fertilização" }
        };
    }

    /// <summary>
    /// The six position states with Portuguese labels. PositionStatusColorList assigns colours to
    /// the same six keys.
    /// </summary>
    public static Dictionary<EnumPositionStatus, string> PositionStatusList()
    {
        return new Dictionary<EnumPositionStatus, string>
        {
            { EnumPositionStatus.STOPPED_OFF, "Desligado" },
            { EnumPositionStatus.STOPPED, "Motor ocioso" },
            { EnumPositionStatus.DISPLACEMENT, "Deslocamento" },
            { EnumPositionStatus.MANEUVER, "Manobra" },
            { EnumPositionStatus.OPERATION, "Trabalho" },
            { EnumPositionStatus.SYRUP_SUPPLY, "Abastecimento" }
        };
    }

    /// <summary>
    /// Unlike the throwing lookups, a status with no entry does not stop the caller. It is reported
    /// through Logger and then becomes an empty label.
    /// </summary>
    public static string GetPositionStatusName(this EnumPositionStatus positionStatus)
    {
        // Builds PositionStatusList twice when the status is found, once here and once for the
        // read on the return line.
        if (!PositionStatusList().ContainsKey(positionStatus))
        {
            // Logged at ERROR level under the ALIVE application tag, with the status named in the
            // message.
            Logger.CaptureMessage($"EnumPositionStatus.{positionStatus} name not found.", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            // Returning "" lets a caller keep rendering a row even when a status has no label.
            return "";
        }

        // Reached only after the key check, so this indexer cannot throw.
        return PositionStatusList()[positionStatus];
    }

    /// <summary>
    /// Only the exact, case-sensitive company string "Rendavio" selects the first palette; any
    /// other value, including null, gets the second. In the first palette DISPLACEMENT and
    /// SYRUP_SUPPLY share one colour.
    /// </summary>
    public static Dictionary<EnumPositionStatus, string> PositionStatusColorList(string company)
    {
        // A new dictionary is filled on every call and returned to the caller, who may change it
        // freely. In each branch the six Add calls use six distinct keys; adding one key twice
        // would throw ArgumentException.
        var positionStatusColors = new Dictionary<EnumPositionStatus, string>();
        // String equality here is ordinal, so a different casing or surrounding spaces select the
        // else palette.
        if (company == "Rendavio")
        {
            positionStatusColors.Add(EnumPositionStatus.STOPPED_OFF, "#800080");
            positionStatusColors.Add(EnumPositionStatus.STOPPED, "#B7352A");
            positionStatusColors.Add(EnumPositionStatus.DISPLACEMENT, "#195085");
            positionStatusColors.Add(EnumPositionStatus.MANEUVER, "#E9882C");
            positionStatusColors.Add(EnumPositionStatus.OPERATION, "#177539");
            positionStatusColors.Add(EnumPositionStatus.SYRUP_SUPPLY, "#195085");
        }
        else
        {
            positionStatusColors.Add(EnumPositionStatus.STOPPED_OFF, "#b4265e");
            positionStatusColors.Add(EnumPositionStatus.STOPPED, "#e74c3c");
            positionStatusColors.Add(EnumPositionStatus.DISPLACEMENT, "#5bc0de");
            positionStatusColors.Add(EnumPositionStatus.MANEUVER, "#e67e22");
            positionStatusColors.Add(EnumPositionStatus.OPERATION, "#2ecc71");
            positionStatusColors.Add(EnumPositionStatus.SYRUP_SUPPLY, "#2980b9");
        }

        return positionStatusColors;
    }

    /// <summary>
    /// The default company argument matches the string that selects the first palette, so a call
    /// without a company gets the first palette. Passing null explicitly gets the second. For
    /// example, OPERATION.GetPositionStatusColor() returns "#177539", while
    /// OPERATION.GetPositionStatusColor("x") returns "#2ecc71".
    /// </summary>
    public static string GetPositionStatusColor(this EnumPositionStatus positionStatus, string company = "Rendavio")
    {
        // Builds the palette once for the check and again for the read. A status with no entry is
        // logged with a "name not found" message, the same wording GetPositionStatusName uses.
        if (!PositionStatusColorList(company).ContainsKey(positionStatus))
        {
            Logger.CaptureMessage($"EnumPositionStatus.{positionStatus} name not found.", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            // An empty colour string is returned instead of throwing, so callers must handle "" as
            // a missing colour.
            return "";
        }

        return PositionStatusColorList(company)[positionStatus];
    }

    /// <summary>
    /// Only GENERAL_STATISTIC has a name, "Performance".
    /// </summary>
    public static Dictionary<EnumModelScheduleReport, string> ModelScheduleReportList()
    {
        return new Dictionary<EnumModelScheduleReport, string>
        {
            { EnumModelScheduleReport.GENERAL_STATISTIC, "Performance" }
        };
    }

    /// <summary>
    /// Any other EnumModelScheduleReport value throws a plain Exception, so a new report model
    /// needs an entry in ModelScheduleReportList before it is named here.
    /// </summary>
    public static string GetModelScheduleReportName(this EnumModelScheduleReport modelScheduleReport)
    {
        if (!ModelScheduleReportList().ContainsKey(modelScheduleReport))
            throw new Exception($"ModelScheduleReportList.{modelScheduleReport} name not found.");

        return ModelScheduleReportList()[modelScheduleReport];
    }

    /// <summary>
    /// Portuguese names for the three report periodicities. ReportPeriodicityENList holds the
    /// English names for the same keys.
    /// </summary>
    public static Dictionary<EnumReportPeriodicity, string> ReportPeriodicityList()
    {
        return new Dictionary<EnumReportPeriodicity, string>
        {
            { EnumReportPeriodicity.DAILY, "Diário" },
            { EnumReportPeriodicity.WEEKLY, "Semanal" },
            { EnumReportPeriodicity.MONTHLY, "Mensal" }
        };
    }

    /// <summary>
    /// Keeps the same three keys as ReportPeriodicityList, so GetName and GetNameEN succeed or fail
    /// for the same values.
    /// </summary>
    public static Dictionary<EnumReportPeriodicity, string> ReportPeriodicityENList()
    {
        return new Dictionary<EnumReportPeriodicity, string>
        {
            { EnumReportPeriodicity.DAILY, "Daily" },
            { EnumReportPeriodicity.WEEKLY, "Weekly" },
            { EnumReportPeriodicity.MONTHLY, "Monthly" }
        };
    }

    /// <summary>
    /// Portuguese name lookup. An unlisted periodicity throws rather than falling back to the
    /// member's own name.
    /// </summary>
    public static string GetName(this EnumReportPeriodicity reportPeriodicity)
    {
        if (!ReportPeriodicityList().ContainsKey(reportPeriodicity))
            throw new Exception($"ReportPeriodicityList.{reportPeriodicity} name not found.");

        return ReportPeriodicityList()[reportPeriodicity];
    }

    /// <summary>
    /// English counterpart of GetName. For example, WEEKLY gives "Weekly" here and "Semanal" from
    /// GetName.
    /// </summary>
    public static string GetNameEN(this EnumReportPeriodicity reportPeriodicity)
    {
        if (!ReportPeriodicityENList().ContainsKey(reportPeriodicity))
            throw new Exception($"ReportPeriodicityENList.{reportPeriodicity} name not found.");

        return ReportPeriodicityENList()[reportPeriodicity];
    }

    /// <summary>
    /// Labels for the two ways a maintenance value can be given, an increment or an exact value.
    /// </summary>
    public static Dictionary<EnumMaintenanceValueType, string> MaintenanceValueTypeList()
    {
        return new Dictionary<EnumMaintenanceValueType, string>
        {
            { EnumMaintenanceValueType.INCREMENT, "Incremento" },
            { EnumMaintenanceValueType.EXACT_VALUE, "Valor exato" }
        };
    }

    /// <summary>
    /// The exception message starts with "MaintenanceTypeNameList.", which is the name of a
    /// different dictionary in this class, so the message text does not point to the table that was
    /// read.
    /// </summary>
    public static string GetMaintenanceValueTypeName(this EnumMaintenanceValueType value)
    {
        if (!MaintenanceValueTypeList().ContainsKey(value))
            throw new Exception($"MaintenanceTypeNameList.{value} name not found.");

        return MaintenanceValueTypeList()[value];
    }

    /// <summary>
    /// Unit labels for each preventive-maintenance type. DATE is counted in months ("Meses"), and
    /// HOURMETER_INDUSTRIAL's label contains two spaces.
    /// </summary>
    public static Dictionary<EnumMaintenancePreventiveType, string> MaintenanceTypeUnitList()
    {
        return new Dictionary<EnumMaintenancePreventiveType, string>
        {
            { EnumMaintenancePreventiveType.DATE, "Meses" },
            { EnumMaintenancePreventiveType.KM, "Km" },
            { EnumMaintenancePreventiveType.HOURMETER_ENGINE, "Hrs" },
            { EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL, "Hrs  industrial" }
        };
    }

    /// <summary>
    /// Returns an empty string for a type with no entry instead of throwing, unlike the other unit
    /// lookup, GetUnitMeasureName.
    /// </summary>
    public static string GetMaintenanceTypeUnit(this EnumMaintenancePreventiveType maintenanceType)
    {
        if (!MaintenanceTypeUnitList().ContainsKey(maintenanceType)) return string.Empty;

        return MaintenanceTypeUnitList()[maintenanceType];
    }

    /// <summary>
    /// Display names for the same four preventive types listed in MaintenanceTypeUnitList.
    /// </summary>
    public static Dictionary<EnumMaintenancePreventiveType, string> MaintenanceTypeNameList()
    {
        return new Dictionary<EnumMaintenancePreventiveType, string>
        {
            { EnumMaintenancePreventiveType.DATE, "Data" },
            { EnumMaintenancePreventiveType.KM, "Kilometragem" },
            { EnumMaintenancePreventiveType.HOURMETER_ENGINE, "Horímetro motor" },
            { EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL, "Horímetro industrial" }
        };
    }

    /// <summary>
    /// Missing types give an empty string. Callers cannot tell an unmapped type from a blank name,
    /// though no listed name is blank.
    /// </summary>
    public static string GetName(this EnumMaintenancePreventiveType maintenanceType)
    {
        if (!MaintenanceTypeNameList().ContainsKey(maintenanceType)) return string.Empty;

        return MaintenanceTypeNameList()[maintenanceType];
    }

    /// <summary>
    /// Returns the type of the first pair in Mappings whose sub-type matches, or null when none
    /// matches. BITREM gives CARRETA, not IMPLEMENTO, because its CARRETA pair comes first.
    /// TORRE_ILUMINACAO gives IMPLEMENTO.
    /// </summary>
    public static EnumFipeType? GetDeviceType(this EnumFipeSubType deviceSubType)
    {
        // FirstOrDefault walks the list in declaration order. When nothing matches, it yields the
        // default tuple, whose two members are the zero values of their enums.
        var mapping = Mappings.FirstOrDefault(x => x.Item1 == deviceSubType);
        // Turns the default tuple into null. A real pair whose two members were both the zero
        // values would compare equal to it and also return null.
        if (mapping == default((EnumFipeSubType, EnumFipeType))) return null;
        // Only a match reaches this line, so the nullable return carries a value here.
        return mapping.Item2;
    }

    /// <summary>
    /// With no type, returns the sub-type list from EnumHelper. With a type, returns only that
    /// type's sub-types from Mappings, in table order. For example, IMPLEMENTO gives 12 items
    /// starting with TORRE_ILUMINACAO and SMART_CALDA, and a type with no pairs gives an empty
    /// list.
    /// </summary>
    public static List<EnumFipeSubType> GetAllSubTypeByFipeType(EnumFipeType? type = null)
    {
        // This full list is built even when a type is given, and is then replaced by the filtered
        // list.
        var result = EnumHelper<EnumFipeSubType>.GetValues().ToList();
        // Lifted comparison on the nullable: w.Item2 == type is true only when type has a value
        // equal to Item2. No sub-type appears twice under one type, so the filtered list has no
        // duplicates.
        if (type != null)
            result = Mappings.Where(w => w.Item2 == type).Select(s => s.Item1).ToList();

        return result;
    }

    /// <summary>
    /// Portuguese labels for the five device states. DELETED is shown as "Inativo", which means
    /// inactive.
    /// </summary>
    public static Dictionary<EnumDeviceStatus, string> DeviceStatusList()
    {
        return new Dictionary<EnumDeviceStatus, string>
        {
            { EnumDeviceStatus.ACTIVE, "Ativo" },
            { EnumDeviceStatus.DELETED, "Inativo" },
            { EnumDeviceStatus.NO_DEVICE, "Sem rastreador" },
            { EnumDeviceStatus.SWAPPED, "Permutado" },
            { EnumDeviceStatus.STOCK, "Estoque" }
        };
    }

    /// <summary>
    /// A status with no entry falls back to its enum member name rather than throwing or returning
    /// "".
    /// </summary>
    public static string GetName(this EnumDeviceStatus value)
    {
        if (!DeviceStatusList().ContainsKey(value)) return value.ToString();

        return DeviceStatusList()[value];
    }

    /// <summary>
    /// NONE maps to an empty string, so a fuel type of NONE shows as blank. An unmapped member
    /// shows its own name instead.
    /// </summary>
    public static Dictionary<EnumFuelType, string> FuelTypeList()
    {
        return new Dictionary<EnumFuelType, string>
        {
            { EnumFuelType.GASOLINA, "Gasolina" },
            { EnumFuelType.ETANOL, "Etanol" },
            { EnumFuelType.FLEX, "Flex" },
            { EnumFuelType.BATTERY, "Bateria" },
            { EnumFuelType.HIBRID, "Híbrido" },
            { EnumFuelType.DIESEL, "Diesel" },
            { EnumFuelType.GNV, "Gnv" },
            { EnumFuelType.NONE, "" }
        };
    }

    /// <summary>
    /// Missing keys return fuelType.ToString(), which is the member name, or the number for a value
    /// outside the enum.
    /// </summary>
    public static string GetFuelTypeName(this EnumFuelType fuelType)
    {
        if (!FuelTypeList().ContainsKey(fuelType)) return fuelType.ToString();

        return FuelTypeList()[fuelType];
    }

    /// <summary>
    /// Three license types with Portuguese labels, built as a new dictionary on every call.
    /// </summary>
    public static Dictionary<EnumLicenseType, string> LicenseTypeList()
    {
        return new Dictionary<EnumLicenseType, string>
        {
            { EnumLicenseType.ANNUAL, "Anual" },
            { EnumLicenseType.MONTHLY, "Mensal" },
            { EnumLicenseType.TEST, "Teste" }
        };
    }

    /// <summary>
    /// Falls back to the enum member name for any license type without a label, so it never throws.
    /// </summary>
    public static string GetName(this EnumLicenseType licenseType)
    {
        if (!LicenseTypeList().ContainsKey(licenseType)) return licenseType.ToString();

        return LicenseTypeList()[licenseType];
    }

    /// <summary>
    /// Human-readable language names in Portuguese. RU_RU is shown as "Russo", and LanguageListCode
    /// holds the culture codes for the same two keys.
    /// </summary>
    public static Dictionary<EnumLanguage, string> LanguageList()
    {
        return new Dictionary<EnumLanguage, string>
        {
            { EnumLanguage.PT_BR, "Português - Brasil" },
            { EnumLanguage.RU_RU, "Russo" }
        };
    }

    /// <summary>
    /// An unlisted language returns its enum member name, for example the raw identifier of a newly
    /// added member.
    /// </summary>
    public static string GetName(this EnumLanguage language)
    {
        if (!LanguageList().ContainsKey(language)) return language.ToString();

        return LanguageList()[language];
    }

    /// <summary>
    /// Culture codes in language-region form such as pt-BR, for the same two keys as LanguageList.
    /// </summary>
    public static Dictionary<EnumLanguage, string> LanguageListCode()
    {
        return new Dictionary<EnumLanguage, string>
        {
            { EnumLanguage.PT_BR, "pt-BR" },
            { EnumLanguage.RU_RU, "ru-RU" }
        };
    }

    /// <summary>
    /// A language with no code returns its enum member name, which uses an underscore and upper
    /// case (for example "XX_YY") instead of the hyphenated form of the mapped codes, so callers
    /// that parse the result as a culture name may fail on it.
    /// </summary>
    public static string GetCode(this EnumLanguage language)
    {
        // Builds LanguageListCode once here and again on the return line when the key is found.
        if (!LanguageListCode().ContainsKey(language)) return language.ToString();

        return LanguageListCode()[language];
    }
}
