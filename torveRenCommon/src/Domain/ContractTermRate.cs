namespace _torveRen.Common.Domain;

using System;

using MongoDB.Bson.Serialization.Attributes;

/// <summary>
/// Detalhes do termo de serviço de taxas do contrato de aluguéis.
/// </summary>
public class ContractTermRate
{
    /// <summary>
    /// Gets or sets the value of the reinstallation.
    /// </summary>
    [BsonRequired]
    public int ReinstallationValue { get; set; }

    /// <summary>
    /// Gets or sets the reinstallation value formatted.
    /// </summary>
    [BsonIgnore]
    public string ReinstallationValueFormatted
    {
        get
        {
            // The fee is kept as an integer and rendered through the shared money helper. The
            // other fees in this class follow the same rule.
            return Utilities.Convert.ToMoney(this.ReinstallationValue, true);
        }
    }

    /// <summary>
    /// Gets or sets the value of the uninstall.
    /// </summary>
    [BsonRequired]
    public int UninstallValue { get; set; }

    /// <summary>
    /// Gets or sets the uninstall value formatted.
    /// </summary>
    [BsonIgnore]
    public string UninstallValueFormatted
    {
        get
        {
            // Uses the same money formatting as ReinstallationValue.
            return Utilities.Convert.ToMoney(this.UninstallValue, true);
        }
    }

    /// <summary>
    /// Gets or sets the value of the maintenance.
    /// </summary>
    [BsonRequired]
    public int MaintenanceValue { get; set; }

    /// <summary>
    /// Gets or sets the maintenance value formatted.
    /// </summary>
    [BsonIgnore]
    public string MaintenanceValueFormatted
    {
        get
        {
            // Uses the same money formatting as ReinstallationValue.
            return Utilities.Convert.ToMoney(this.MaintenanceValue, true);
        }
    }

 
}
