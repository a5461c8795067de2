namespace _torveRen.Common.Domain;

using System;

using MongoDB.Bson.Serialization.Attributes;

/// <summary>
/// Detalhes da renovação do termo de serviço de renovação do contrato de aluguéis.
/// </summary>
public class ContractTermReratification
{
    /// <summary>
    /// Gets or sets the value of the Installation.
    /// </summary>
    [BsonRequired]
    public int InstallationValue { get; set; }

    /// <summary>
    /// Gets or sets the Installation value formatted.
    /// </summary>
    [BsonIgnore]
    public string InstallationValueFormatted
    {
        get
        {
            // All amounts in this class are integers. Each is formatted by the shared money helper
            // with the same flag, so the values render consistently.
            return Utilities.Convert.ToMoney(this.InstallationValue, true);
        }
    }

    /// <summary>
    /// Gets or sets the value of the Uninstall.
    /// </summary>
    [BsonRequired]
    public int UninstallValue { get; set; }

    /// <summary>
    /// Gets or sets the Uninstall value formatted.
    /// </summary>
    [BsonIgnore]
    public string UninstallValueFormatted
    {
        get
        {
            // Uses the same money formatting as InstallationValue.
            return Utilities.Convert.ToMoney(this.UninstallValue, true);
        }
    }

    /// <summary>
    /// Gets or sets the value of the Maintenance.
    /// </summary>
    [BsonRequired]
    public int MaintenanceValue { get; set; }

    /// <summary>
    /// Gets or sets the Maintenance value formatted.
    /// </summary>
    [BsonIgnore]
    public string MaintenanceValueFormatted
    {
        get
        {
            // Uses the same money formatting as InstallationValue.
            return Utilities.Convert.ToMoney(this.MaintenanceValue, true);
        }
    }

    /// <summary>
    /// Gets or sets the value of the Monthly.
    /// </summary>
    [BsonRequired]
    public int MonthlyValue { get; set; }

    /// <summary>
    /// Gets or sets the Monthly value formatted.
    /// </summary>
    [BsonIgnore]
    public string MonthlyValueFormatted
    {
        get
        {
            // Uses the same money formatting as InstallationValue.
            return Utilities.Convert.ToMoney(this.MonthlyValue, true);
        }
    }

    /// <summary>
    /// Gets or sets the validity.
    /// </summary>
    [BsonRequired]
    public int Validity { get; set; }

    /// <summary>
    /// Gets or sets the observation.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Observation { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to rerrate not expired vehicles.
    /// </summary>
    [BsonRequired]
    public bool IncludeNotExpired { get; set; }
}
