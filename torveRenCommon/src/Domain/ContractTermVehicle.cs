namespace _torveRen.Common.Domain;

using System;
using MongoDB.Bson.Serialization.Attributes;

/// <summary>
/// Veiculo que pertencem ao termo que pode ser de renovação ou recolhimento, ou nenhum dos dois ex: Instalação. 
/// </summary>
public class ContractTermVehicle
{
    /// <summary>
    /// Gets or sets the device identifier external id.
    /// </summary>
    [BsonIgnoreIfNull]
    public string DeviceId { get; set; }

    /// <summary>
    /// Gets or sets the order identifier.
    /// </summary>
    [BsonIgnoreIfNull]
    public string OrderId { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the plate.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Plate { get; set; }

    /// <summary>
    /// Gets or sets the chassi.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Chassi { get; set; }

    /// <summary>
    /// Gets or sets the renavam.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Renavam { get; set; }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Type { get; set; }

    /// <summary>
    /// Gets or sets the brand.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Brand { get; set; }

    /// <summary>
    /// Gets or sets the model.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Model { get; set; }

    /// <summary>
    /// Gets or sets the color.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Color { get; set; }

    /// <summary>
    /// Gets or sets the year.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Year { get; set; }

    /// <summary>
    /// Gets or sets the fuel capacity.
    /// </summary>
    [BsonIgnoreIfNull]
    public string FuelCapacity { get; set; }

    /// <summary>
    /// Gets or sets the type of the fuel.
    /// </summary>
    [BsonIgnoreIfNull]
    public string FuelType { get; set; }

    /// <summary>
    /// Gets or sets the uf.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Uf { get; set; }

    /// <summary>
    /// Gets or sets the CNPJ.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Cnpj { get; set; }

    /// <summary>
    /// Gets or sets the status of the vehicle.
    /// </summary>
    [BsonIgnore]
    public string VehicleStatus { get; set; }

    /// <summary>
    /// Gets or sets the status of the service order.
    /// </summary>
    [BsonIgnore]
    public string ServiceOrderStatus { get; set; }
}
