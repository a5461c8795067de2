namespace _torveRen.Common.Domain;

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

using _torveRen.Common.Utilities;
using _torveRen.Common.Enumerator;

/// <summary>
/// Termo de contrato.
/// </summary>
public class ContractTerm
{

    /// <summary>
    /// Gets or sets the file code.
    /// </summary>
    /// <remarks>
    ///     Código utilizado para gerenciar o arquivo do contrato pelo _torveRen.File.Server. O código também
    /// corresponde ao id do contrato.
    /// </remarks>
    [BsonRequired]
    public long Code { get; set; }

    /// <summary>
    /// Gets or sets the number.
    /// </summary>
    [BsonRequired]
    public int Number { get; set; }

    /// <summary>
    /// Gets or sets the file id.
    /// </summary>
    [Description("Contract term signed by user")]
    [BsonIgnoreIfNull]
    public ObjectId? FileId { get; set; }

    /// <summary>
    /// Gets or sets the creator id.
    /// </summary>
    [BsonIgnoreIfNull]
    public ObjectId? CreatorId { get; set; }

    /// <summary>
    /// Gets or sets the name of the creator.
    /// </summary>
    [BsonIgnoreIfNull]
    public string CreatorName { get; set; }

    /// <summary>
    /// Gets or sets the updater id.
    /// </summary>
    [BsonIgnoreIfNull]
    public ObjectId? UpdaterId { get; set; }

    /// <summary>
    /// Gets or sets the time line.
    /// </summary>
    [BsonIgnoreIfNull]
    public List<ContractTimeLine> TimeLine { get; set; }

    /// <summary>
    /// Gets or sets the name of the updater.
    /// </summary>
    [BsonIgnoreIfNull]
    public string UpdaterName { get; set; }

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
        // The label comes from the enum description, unlike Contract.StatusName, which uses a
        // hand-written switch.
        get { return EnumExtention.GetDescription(this.Status); }
    }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonRepresentation(BsonType.Int32)]
    public EnumContractTermType Type { get; set; }

    /// <summary>
    /// Gets or sets the type name.
    /// </summary>
    [BsonIgnore]
    public string TypeName
    {
        get { return EnumExtention.GetDescription(this.Type); }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="Domain.ContractTerm"/> is stagnant.
    /// </summary>
    [BsonIgnore]
    public bool Stagnant
    {
        get
        {
            // Only the listed statuses have a time limit. Any other status keeps zero days and is
            // never stagnant.
            int days = 0;
            switch (this.Status)
            {
                case EnumContractStatus.CREATE_SERVICE_ORDER:
                    days = 2;
                    break;

                case EnumContractStatus.AWAITING_SIGNATURE:
                    days = 15;
                    break;

                case EnumContractStatus.AWAITING_SIGNATURE_REVIEW:
                    days = 2;
                    break;

                case EnumContractStatus.AWAITING_BILL:
                    days = 2;
                    break;

                case EnumContractStatus.TESTING:
                    // A test period is allowed 30 days before the term counts as stalled.
                    days = 30; // Tempo de teste
                    break;
            }

            if (days == 0)
            {
                return false;
            }

            // The clock starts at the latest timeline entry when one exists, otherwise at
            // creation. For example, a term awaiting signature with its last entry on the 1st
            // becomes stagnant after the 16th.
            var time = this.CreationTime;
            if (this.TimeLine != null && this.TimeLine.Any())
            {
                // Sorts by date rather than trusting list order, so out-of-order timeline entries
                // still give the latest event.
                time = this.TimeLine.OrderByDescending(x => x.DateTime).First().DateTime;
            }
            // The comparison is against UTC now, so timeline dates must also be UTC for the limit
            // to hold.
            return time.AddDays(days) < DateTimeUtil.UtcNow;
        }
    }

    /// <summary>
    /// Gets or sets the type of the bill.
    /// </summary>
    /// <value>The type of the bill.</value>
    [BsonIgnoreIfNull]
    [BsonRepresentation(BsonType.Int32)]
    public EnumContractTermBillType BillType { get; set; }

    /// <summary>
    /// Gets or sets the type of the bill name.
    /// </summary>
    /// <value>The type of the bill name.</value>
    [BsonIgnore]
    public string BillTypeName
    {
        get
        {
            return EnumExtention.GetDescription(this.BillType);
        }
    }

    /// <summary>
    /// Gets or sets the name of the complement.
    /// </summary>
    [BsonIgnoreIfNull]
    public string ComplementName { get; set; }

    /// <summary>
    /// Gets or sets the solution.
    /// </summary>
    [BsonIgnoreIfNull]
    public ContractTermSolution Solution { get; set; }

    /// <summary>
    /// Gets or sets the reratification.
    /// </summary>
    [BsonIgnoreIfNull]
    public ContractTermReratification Reratification { get; set; }

    /// <summary>
    /// Gets or sets the rate.
    /// </summary>
    [BsonIgnoreIfNull]
    public ContractTermRate Rate { get; set; }

    /// <summary>
    /// Gets or sets the service orders.
    /// </summary>
    [BsonIgnoreIfNull]
    public List<string> ServicesOrder { get; set; }

    /// <summary>
    /// Gets or sets the installment.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
    public List<DateTime> Installment { get; set; }

    /// <summary>
    /// Gets or sets the billing emails.
    /// </summary>
    [BsonIgnoreIfNull]
    public List<string> BillingEmails { get; set; }

    /// <summary>
    /// Gets or sets the bills identifier.
    /// </summary>
    [BsonIgnoreIfNull]
    public List<string> BillsId { get; set; }

    /// <summary>
    /// Gets or sets the vehicles.
    /// </summary>
    [BsonIgnoreIfNull]
    public List<ContractTermVehicle> Vehicles { get; set; }

    /// <summary>
    /// Gets or sets the payment day.
    /// </summary>
    [BsonIgnoreIfNull]
    public int? PaymentDay { get; set; }

    /// <summary>
    /// Gets or sets the observation.
    /// </summary>
    [BsonIgnoreIfNull]
    public string Observation { get; set; }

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
            return this.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        }
    }

    /// <summary>
    /// Gets or sets the uploader.
    /// </summary>
    [BsonIgnoreIfNull]
    public string UploaderName { get; set; }

    /// <summary>
    /// Gets or sets the sate of upload.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? UploadTime { get; set; }

    /// <summary>
    /// Gets or sets the local sate of upload.
    /// </summary>
    [BsonIgnore]
    public DateTime? LocalUploadTime
    {
        get
        {
            // A missing upload time stays null instead of converting a default date.
            return this.UploadTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        }
    }

    /// <summary>
    /// Gets the version.
    /// </summary>
    [BsonIgnore]
    public string Version
    {
        get
        {
            // The version follows which details are present. A solution means "3.0", a non-empty
            // obsolete Services list means "2.0", and anything else means "1.0". Solution is
            // checked first, so it takes precedence.
            if (this.Solution != null) return "3.0";
            if (this.Services != null && this.Services.Count > 0) return "2.0";
            return "1.0";
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is saaS.
    /// </summary>
    [BsonIgnore]
    public bool IsSaaS
    {
        get
        {
            // This is false when the solution or its product solution is missing, so a null check
            // is not needed by callers.
            return this.Solution?.Solution?.Type == SolutionType.SAAS;
        }
    }

    /// <summary>
    /// Gets or sets the bill observation.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public string BillObservation { get; set; }

    /// <summary>
    /// Gets or sets the products.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public List<ContractTermProduct> Products { get; set; }

    /// <summary>
    /// Gets or sets the services.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public List<ContractTermService> Services { get; set; }

    /// <summary>
    /// Gets or sets the service orders.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public List<ContractServiceOrder> ServiceOrders { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is delivery term.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public bool? IsDeliveryTerm { get; set; }

    /// <summary>
    /// Gets or sets the number of products.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public int? NumberOfProducts { get; set; }

    /// <summary>
    /// Gets or sets the value of the product.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public int? ProductValue { get; set; }

    /// <summary>
    /// Gets or sets the value of the service.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public int? ServiceValue { get; set; }

    /// <summary>
    /// Gets or sets the service months.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public int? ServiceMonths { get; set; }

    /// <summary>
    /// Gets the extension.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public string Extension { get; set; }

    /// <summary>
    /// Gets or sets the is rescission.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public bool? IsRescission { get; set; }

    /// <summary>
    /// Gets or sets the is cancelled.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public bool? IsCancelled { get; set; }

    /// <summary>
    /// Gets or sets the bill updater id.
    /// </summary>
    [Obsolete]
    [BsonIgnoreIfNull]
    public ObjectId? BillUpdaterId { get; set; }
}
