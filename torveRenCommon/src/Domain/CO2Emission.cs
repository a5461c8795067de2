using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

/// <summary>
/// Each fixed factor is divided by km per litre to get a per-unit CO2 value. E.g. diesel at 3.45
/// and 10 km/l gives 0.345.
/// </summary>
public class CO2Emission {
    [BsonIgnore]
    public double Co2Diesel => 3.45;

    [BsonIgnore]
    public double Co2Gasoline => 2.25;

    [BsonIgnore]
    public double Co2Etanol => 0.65; //0,65 toneladas de CO2

    [BsonIgnore] public double Co2Flex => 1.45; //Flex equivale à 1,45 toneladas de CO2

    /// <summary>
    /// A zero or negative km/l returns 0, so the division never runs into infinity.
    /// </summary>
    [BsonIgnore]
    public double FlexValuePerLiter => KilometersPerLiter <= 0 ? 0 : Co2Flex / KilometersPerLiter;

    [BsonIgnore]
    public double EtanolValuePerLiter => KilometersPerLiter <= 0 ? 0 : Co2Etanol / KilometersPerLiter;

    [BsonIgnore]
    public double DieselValuePerLiter => KilometersPerLiter <= 0 ? 0 : Co2Diesel / KilometersPerLiter;

    [BsonIgnore]
    public double GasolineValuePerLiter => KilometersPerLiter <= 0 ? 0 : Co2Gasoline / KilometersPerLiter;

    /// <summary>
    /// Ethanol, gasoline, diesel and flex map to their values; any other fuel type gives 0.
    /// </summary>
    [BsonIgnore]
    public double ValuePerLiter => FuelType switch {
    EnumFuelType.ETANOL => EtanolValuePerLiter,
    EnumFuelType.GASOLINA => GasolineValuePerLiter,
    EnumFuelType.DIESEL => DieselValuePerLiter,
    EnumFuelType.FLEX => FlexValuePerLiter,
    _ => 0
    };

    /// <summary>
    ///     Quilometros por litro do carro em relação ao Combustivel do veiculo
    /// </summary>
    [BsonIgnoreIfNull]
    public double KilometersPerLiter { get; set; }

    [BsonIgnoreIfNull]
    public EnumFuelType FuelType { get; set; }
}
