namespace _torveRen.Common.Domain;

using System;
using System.Collections.Generic;

using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

/// <summary>
/// Ordem de serviço do termo de serviço do contrato de aluguéis.
/// </summary>
public class ContractServiceOrder
{
    /// <summary>
    /// Gets or sets the external id.
    /// </summary>
    [BsonRequired]
    public long ID { get; set; }

    /// <summary>
    /// Gets the ID string.
    /// </summary>
    [BsonIgnore]
    public string ID_String { get { return this.ID.ToString(); } }

    /// <summary>
    /// Gets or sets the external file id.
    /// </summary>
    [BsonRequired]
    public ObjectId ID_File { get; set; }

    /// <summary>
    /// Gets the file id string.
    /// </summary>
    [BsonIgnore]
    public string ID_File_String { get { return this.ID_File.ToString(); } }

    /// <summary>
    /// Gets or sets the name of the device.
    /// </summary>
    [BsonRequired]
    public string DeviceName { get; set; }

    /// <summary>
    /// Gets or sets the number.
    /// </summary>
    [BsonRequired]
    public int Number { get; set; }

    /// <summary>
    /// Gets or sets the extension.
    /// </summary>
    [BsonRequired]
    public string Extension { get; set; }

    #region Productitems

    /// <summary>
    /// Gets or sets the product items.
    /// </summary>
    /// <remarks>
    /// Ids dos produtos enviados na ordem de serviço. “id.unico”,”id.modelo”,”deviceId”
    /// </remarks>
    [BsonRequired]
    public List<string> ProductItems { get; set; }

    #endregion

    #region Status

    /// <summary>
    /// Gets or sets the status.
    /// </summary>
    [BsonRequired]
    public int Status { get; set; }

    #endregion

    #region Type

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    [BsonRequired]
    public int Type { get; set; }

    #endregion

    /// <summary>
    /// Gets or sets the sate of creation.
    /// </summary>
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    /// <summary>
    /// Gets or sets the local sate of creation.
    /// </summary>
    [BsonIgnore]
    public DateTime LocalCreationTime
    {
        // Converts the stored UTC creation time into the fixed display zone so it matches the
        // other contract records.
        get
        {
            return this.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        }
    }

    /// <summary>
    /// Gets the name formatted.
    /// </summary>
    [BsonIgnore]
    public string NameFormatted
    {
        get
        {
            // Produces, for example, "Ordem de Serviço nº 12 (abc) - Device (05/03/2021 14:30)".
            // The date uses the local time, with day first and a 24-hour clock.
            return string.Format(
                "Ordem de Serviço nº {0} ({1}) - {2} ({3})",
                this.Number,
                this.Extension,
                this.DeviceName,
                this.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
        }
    }

}
