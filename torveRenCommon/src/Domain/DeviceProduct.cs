using System;
using System.Globalization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

/// <summary>
/// Prices of the three device plans. Every value is an integer count of centavos.
/// </summary>
public class DeviceProduct
{
    [BsonId]
    public ObjectId ID { get; set; }

    /// <summary>
    /// Not BsonIgnore, so this string copy of ID is stored as well.
    /// </summary>
    public string ID_String => ID.ToString();

    /// <summary>
    /// Device Type
    /// </summary>
    [BsonRequired]
    public int DeviceType { get; set; }

    /// <summary>
    /// Device Product Name
    /// </summary>
    [BsonIgnore]
    public string ProductName { get { return "Auto"; } }

    /// <summary>
    /// Custo do Equipamento em Centavos
    /// </summary>
    [BsonRequired]
    public int Plan1Equipment { get; set; }

    /// <summary>
    /// Custo do Equipamento em Centavos
    /// </summary>
    [BsonRequired]
    public int Plan2Equipment { get; set; }

    /// <summary>
    /// Custo do Equipamento em Centavos
    /// </summary>
    [BsonRequired]
    public int Plan3Equipment { get; set; }

    /// <summary>
    /// Custo do Equipamento em Centavos
    /// </summary>
    [BsonIgnore]
    public string Plan1EquipmentFormatted {
        get
        {
            // Divides by 100 as a decimal to keep cents exact, then formats with the pt-BR
            // currency format: 12990 gives "R$ 129,90". The same rule holds for the getters below.
            return ((decimal)this.Plan1Equipment / new decimal(100)).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        }
    }

    /// <summary>
    /// Custo do Equipamento em Centavos
    /// </summary>
    [BsonIgnore]
    public string Plan2EquipmentFormatted
    {
        get
        {
            return ((decimal)this.Plan2Equipment / new decimal(100)).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        }
    }

    /// <summary>
    /// Custo do Equipamento em Centavos
    /// </summary>
    [BsonIgnore]
    public string Plan3EquipmentFormatted
    {
        get
        {
            return ((decimal)this.Plan3Equipment / new decimal(100)).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        }
    }

    /// <summary>
    /// Custo de Monitoramento Mensal em Centavos
    /// </summary>
    [BsonRequired]
    public int Plan1Monthly { get; set; }

    /// <summary>
    /// Custo de Monitoramento Mensal em Centavos
    /// </summary>
    [BsonRequired]
    public int Plan2Monthly { get; set; }

    /// <summary>
    /// Custo de Monitoramento Mensal em Centavos
    /// </summary>
    [BsonRequired]
    public int Plan3Monthly { get; set; }

    /// <summary>
    /// Custo de Monitoramento Mensal em Centavos
    /// </summary>
    [BsonIgnore]
    public string Plan1MonthlyFormatted
    {
        get
        {
            // Monthly fee in the same centavos scale: 4990 gives "R$ 49,90".
            return ((decimal)this.Plan1Monthly / new decimal(100)).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        }
    }

    /// <summary>
    /// Custo de Monitoramento Mensal em Centavos
    /// </summary>
    [BsonIgnore]
    public string Plan2MonthlyFormatted
    {
        get
        {
            return ((decimal)this.Plan2Monthly / new decimal(100)).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        }
    }

    /// <summary>
    /// Custo de Monitoramento Mensal em Centavos
    /// </summary>
    [BsonIgnore]
    public string Plan3MonthlyFormatted
    {
        get
        {
            return ((decimal)this.Plan3Monthly / new decimal(100)).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        }
    }

    /// <summary>
    /// Time that this register was updated
    /// TimeZone is Utc
    /// </summary>
    [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime UpdateTime { get; set; }

    [BsonIgnore]
    public DateTime LocalUpdateTime
    {
        get
        {
            // Converts the stored UTC UpdateTime with the default zone of ToLocal.
            return UpdateTime.ToLocal();
        }
    }
}
