namespace _torveRen.Common.Domain;

using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System.ComponentModel;
using System.Collections.Generic;

/// <summary>
/// Modelo de dados de Contrato.
/// </summary>
public class Contract
{

    /// <summary>
    /// Identificador único do contrato.
    /// </summary>
    [BsonId]
    public ObjectId Id { get; set; }

    /// <summary>
    /// Gets or sets the file id.
    /// </summary>
    [Description("Contract signed by user")]
    [BsonIgnoreIfNull]
    public ObjectId? FileId { get; set; }

    /// <summary>
    /// Company id.
    /// </summary>
    [BsonRequired]
    public ObjectId CompanyId { get; set; }

    /// <summary>
    /// Gets or sets the user id.
    /// </summary>
    [BsonRequired]
    public ObjectId UserId { get; set; }

    /// <summary>
    /// Gets or sets the client branch id.
    /// </summary>
    [BsonIgnoreIfNull]
    public ObjectId? BranchId { get; set; }

    /// <summary>
    /// Gets or sets the name of the client branch.
    /// </summary>
    [BsonIgnoreIfNull]
    public string BranchName { get; set; }

    /// <summary>
    /// Gets or sets the name of the user.
    /// </summary>
    [BsonIgnoreIfNull]
    public string UserName { get; set; }

    /// <summary>
    /// Gets or sets the not responsable.
    /// </summary>
    [BsonIgnore]
    public bool? NotResponsable { get; set; }

    /// <summary>
    /// Creator de registro do contrato.
    /// </summary>   
    [BsonIgnoreIfNull]
    public ObjectId? CreatorId { get; set; }

    /// <summary>
    /// Gets or sets the name of the creator.
    /// </summary>
    [BsonIgnoreIfNull]
    public string CreatorName { get; set; }

    /// <summary>
    /// Gets or sets the updater of registo do contrato.
    /// </summary>   
    [BsonIgnoreIfNull]
    public ObjectId? UpdaterId { get; set; }

    /// <summary>
    /// Gets or sets the name of the updater.
    /// </summary>
    [BsonIgnoreIfNull]
    public string UpdaterName { get; set; }

    /// <summary>
    /// Gets or sets the time line.
    /// </summary>
    [BsonIgnoreIfNull]
    public List<ContractTimeLine> TimeLine { get; set; }

    /// <summary>
    /// Gets or sets the contract year.
    /// </summary>
    [BsonRequired]
    public int Year { get; set; }

    /// <summary>
    /// Gets or sets the contract number.
    /// </summary>
    [BsonRequired]
    public int Number { get; set; }

    /// <summary>
    /// Gets the number formatted.
    /// </summary>
    [BsonIgnore]
    public string NumberFormatted
    {
        // Builds the display number as year, then the sequence padded to at least three digits,
        // then a letter for the contract family. For example Year 2019, Number 7 and type SERVICE
        // give "2019007S"; a number above 999 is not truncated, so 2019 and 1234 give "20191234".
        get
        {
            string contractType;
            // Reads the Type property rather than the field, so legacy records without a stored
            // type still get a suffix through the fallback rules there.
            switch (this.Type)
            {
                case EnumContractType.LENDING:
                case EnumContractType.LENDING_MONITORING:
                case EnumContractType.LENDING_MOVIDA:
                    contractType = "C";
                    break;

                case EnumContractType.SERVICE:
                    contractType = "S";
                    break;
                case EnumContractType.TEST:
                    contractType = "T";
                    break;
                    
                // Purchase contracts take no suffix, so their number is just year plus padded
                // sequence.
                case EnumContractType.PURCHASE:
                case EnumContractType.PURCHASE_MOBILE_SATELITAL:
                    contractType = "";
                    break;
                    
                // Any type not listed here throws, so adding an enum value requires a case here or
                // every read of NumberFormatted fails for that contract.
                default:
                    throw new Exception("Contract Type not found: " + this.Type);
            }

            return Year + Number.ToString().PadLeft(3, '0') + contractType;
        }
    }


    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonRepresentation(BsonType.Int32)]
    public EnumContractType Type
    {
        get
        {
            // When no type is stored, the field holds the enum default, and the obsolete flags
            // decide the result. If the enum's default member is itself a real type, a contract
            // explicitly set to it also goes through these fallbacks.
            if (this.type == default)
            {
                // The obsolete IsLending flag wins when present: true maps to LENDING, false to
                // PURCHASE.
                if (IsLending.HasValue)
                {
                    return IsLending.Value ? EnumContractType.LENDING : EnumContractType.PURCHASE;
                }

                // With neither flag present the contract is treated as PURCHASE. If IsNewStyle is
                // present, the stored default value is returned unchanged.
                if (!IsNewStyle.HasValue)
                {
                    return EnumContractType.PURCHASE;
                }
            }

            return this.type;
        }
        set
        {
            this.type = value;
        }
    }

    /// <summary>
    /// Gets or sets the type formatted.
    /// </summary>
    [BsonIgnore]
    public string TypeFormatted
    {
        get
        {
            // Unlike NumberFormatted, an unknown type yields a placeholder label here instead of
            // throwing.
            switch (this.Type)
            {
                case EnumContractType.LENDING: return "Comodato";
                case EnumContractType.LENDING_MONITORING: return "Comodato com Monitoramento";
                case EnumContractType.LENDING_MOVIDA: return "Comodato (Galraren)";
                case EnumContractType.PURCHASE: return "Compra";
                case EnumContractType.PURCHASE_MOBILE_SATELITAL: return "Compra potátil satelital";
                case EnumContractType.SERVICE: return "Serviço";
                case EnumContractType.TEST: return "Teste";
                default: return "Tipo não encontrado!";
            }
        }
    }

    /// <summary>
    /// Gets or sets the status.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonRepresentation(BsonType.Int32)]
    public EnumContractStatus Status { get; set; }

    /// <summary>
    /// Gets or sets the status name.
    /// </summary>
    [BsonIgnore]
    public string StatusName
    {
        get
        {
            // An unlisted status throws, so every new EnumContractStatus value must be added here
            // or reading StatusName fails.
            switch (this.Status)
            {
                case EnumContractStatus.ARCHIVED:
                    return "Arquivado";

                case EnumContractStatus.DELETED:
                    return "Deletado";

                case EnumContractStatus.AWAITING_BILL:
                    return "Aguardando cobrança";

                case EnumContractStatus.ACTIVE:
                    return "Ativo";

                case EnumContractStatus.AWAITING_SIGNATURE:
                    return "Aguardando assinatura";

                case EnumContractStatus.AWAITING_SIGNATURE_REVIEW:
                    return "Revisão da assinatura";

                case EnumContractStatus.CREATE_SERVICE_ORDER:
                    return "Gerar ordem de serviço";

                case EnumContractStatus.TESTING:
                    return "Em teste";

                default:
                    throw new Exception($"Status.{this.Status} type not found!");
            }
        }
    }


    /// <summary>
    /// HTML do contrato.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Content { get; set; }

    /// <summary>
    /// Gets or sets the terms.
    /// </summary>
    [BsonIgnoreIfNull]

    public List<ContractTerm> Terms { get; set; }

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
        get
        {
            // CreationTime is stored as UTC, and this converts it to the fixed zone used for
            // display.
            return this.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        }
    }



    /// <summary>
    /// Gets the contract verion.
    /// </summary>
    [BsonIgnore]
    public string Version
    {
        get
        {
            // The cut-off is compared against the UTC creation time. Contracts created before 10
            // July 2018 report "1.0" and all later ones "2.0". The value is computed, so it always
            // follows CreationTime.
            return this.CreationTime < new DateTime(2018, 7, 10) ? "1.0" : "2.0";
        }
    }

    /// <summary>
    /// Gets the extension.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public string Extension { get; set; }

    /// <summary>
    /// Gets or sets the is new style.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public bool? IsNewStyle { get; set; }

    /// <summary>
    /// Gets or sets the is cancelled.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public bool? IsCancelled { get; set; }

    /// <summary>
    /// Gets or sets the is lending.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public bool? IsLending { get; set; }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    [BsonIgnore]
    private EnumContractType type;

}
