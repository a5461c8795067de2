/*
 * Describes one license of a device as stored in MongoDB: the device and serial number it covers,
 * who requested it, its type, payment mode, dates, expiry flag and the list of notices sent about
 * it. The TypeName, PayModeName and IsExpiredLicenseFormatted properties map those values to
 * Portuguese display labels on each read and are not stored.
 */
using System.Text.Json.Serialization;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceLicenses
{
    [BsonId]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId _id { get; set; }

    [BsonRequired]
    public ObjectId DeviceId { get; set; }

    [BsonRequired]
    public string SerialNumber { get; set; }

    [BsonRequired]
    public ObjectId? RequestUserId { get; set; }

    public DateTime? RequestDate { get; set; }

    public DateTime? ActivatedDate { get; set; }

    [BsonRequired]
    public EnumLicenseType Type { get; set; }

    [BsonIgnore]
    public string TypeName
    {
        get
        {
            // Any EnumLicenseType value without a case here throws, so adding a license type
            // requires adding its label too.
            switch (Type)
            {
                case EnumLicenseType.ANNUAL:
                    return "Anual";
                case EnumLicenseType.MONTHLY:
                    return "Mensal";
                case EnumLicenseType.TEST:
                    return "Teste";
                default:
                    throw new Exception("EnumLicenseType not found: " + Type.ToString());
            }
        }
    }

    [BsonRequired]
    public EnumPaymentMode PayMode { get; set; }

    [BsonIgnore]
    public string PayModeName
    {
        get
        {
            // As with TypeName, a payment mode with no case throws instead of returning a default
            // label.
            switch (PayMode)
            {
                case EnumPaymentMode.Tef:
                    return "Tef";
                case EnumPaymentMode.Ticket:
                    return "Ticket";
                case EnumPaymentMode.KuhnTransfer:
                    return "Transferência via Rendavio";
                default:
                    throw new Exception("EnumPaymentMode not found: " + PayMode.ToString());
            }
        }
    }

    public DateTime? DueDate { get; set; }

    [BsonRequired]
    public bool IsExpiredLicense { get; set; }
    [BsonIgnore]
    public string IsExpiredLicenseFormatted
    {
        get
        {
            // Only the stored IsExpiredLicense flag decides the label; DueDate is not consulted.
            return (IsExpiredLicense) ? "Licença expirada" : "Licença ativa";
        }
    }

    [BsonRequired]
    public DateTime? PayDay { get; set; }

    public List<DeviceLicensesNotifyHistory>? NotifyHistory { get; set; }

}
