namespace _torveRen.Common.Domain;

using System;
using System.Collections.Generic;

using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

using _torveRen.Common.Enumerator;

/// <summary>
/// Detalhes da solução do termo de serviço de renovação do contrato de aluguéis.
/// </summary>
public class ContractTermSolution
{
    /// <summary>
    /// Gets or sets the quantity.
    /// </summary>
    [BsonRequired]
    public int Quantity { get; set; }

    /// <summary>
    /// Gets or sets the solution.
    /// </summary>
    [BsonRequired]
    public ProductSolution Solution { get; set; }

    /// <summary>
    /// Gets or sets the optional.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonRepresentation(BsonType.Int32)]
    public List<EnumProductOptional> Optional { get; set; }

    /// <summary>
    /// Gets or sets the optional formatted.
    /// </summary>
    [BsonIgnore]
    public string OptionalFormatted
    {
        get
        {
            // An absent or empty Optional list yields an empty string.
            var optional = new List<string>();

            if (this.Optional != null && this.Optional.Count > 0)
            {
                foreach (var option in this.Optional)
                {
                    // Each option is mapped to its display name in list order. An unmapped option
                    // throws, so a new EnumProductOptional value needs a case here.
                    switch (option)
                    {
                        case EnumProductOptional.LORA:
                            optional.Add("LoRa");
                            break;

                        case EnumProductOptional.RAIN_SENSOR:
                            optional.Add("Sensor de Chuva");
                            break;

                        default:
                            throw new Exception("Value not found: " + option);
                    }
                }
            }

            // Joins the names with commas, for example "LoRa, Sensor de Chuva".
            return string.Join(", ", optional);
        }
    }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    [BsonRequired]
    public int Value { get; set; }

    /// <summary>
    /// Gets the value formatted.
    /// </summary>
    [BsonIgnore]
    public string ValueFormatted
    {
        get
        {
            // The amount is stored as an integer and formatted for display by the shared money
            // helper.
            return Utilities.Convert.ToMoney(this.Value, true);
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
            // Uses the same integer storage and money formatting as Value.
            return Utilities.Convert.ToMoney(this.MonthlyValue, true);
        }
    }

    /// <summary>
    /// Gets or sets the validity.
    /// </summary>
    [BsonRequired]
    public int Validity { get; set; }
}
