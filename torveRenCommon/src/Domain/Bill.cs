using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Resources.General.Bills;
using _torveRen.Setup.Configuration.Sections;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Customer bill. Money amounts are ints in centavos, e.g. Value 12345 is R$ 123,45.
    /// </summary>
    public class Bill
    {
        #region Properties

        /// <summary>
        ///Identificar do usuário será gerado automaticamente 
        /// </summary>
        [BsonId]
        public ObjectId ID { get; set; }

        /// <summary>
        /// ID da matriz ou filial que fez este boleto
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId BranchId { get; set; }

        /// <summary>
        /// ID do ultimo updater que atualizou o boleto.
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId UpdaterId { get; set; }

        /// <summary>
        /// Invoice: Nota Fiscal Eletronica
        /// </summary>
        [Obsolete]
        [BsonIgnoreIfNull]
        public ObjectId? InvoiceId { get; set; }

        /// <summary>
        /// Bool and int properties are never null, so BsonIgnoreIfNull always stores them.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool IsTest { get; set; }

        /// <summary>
        /// Identificar do Banco (Ver EnumBank):
        /// Banco do Brasil = 0,
        /// Bradesco = 6,
        /// Sicredi = 2,
        /// Sicoob = 3,
        /// Nenhum = 99
        /// </summary>
        [BsonIgnoreIfNull]
        public int Bank { get; set; }

        /// <summary>
        /// Api Kobana : boolean para dizer se é para emitir PDF do boleto no banco ou interno da api . Default é interno
        /// </summary>
        [BsonIgnoreIfNull]
        public bool BankEmission { get; set; }

        /// <summary>
        /// Api Kobana : Id do boleto gerado na base da Api Kobana
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Id do boleto gerado na base da Api Kobana")]
        public int? KobanaId { get; set; }

        /// <summary>
        /// Nome do banco do Boleto.
        /// </summary>
        [BsonIgnore]
        public string BankName
        {
            get
            {
                // Bank is kept as an int, so the cases compare it with the enum cast to int; NBC
                // has no case here and throws, as does any unlisted number.
                switch (this.Bank)
                {
                    case (int)EnumBank.BANCO_DO_BRASIL:
                        return "Banco do Brasil";
                    case (int)EnumBank.BRADESCO:
                        return "Bradesco";
                    case (int)EnumBank.SICREDI:
                        return "Sicredi";
                    case (int)EnumBank.SICOOB:
                        return "Sicoob";
                    case (int)EnumBank.CAIXA:
                        return "Caixa";
                    case (int)EnumBank.NONE:
                        return "Nenhum";
                    default:
                        throw new Exception("EnumBank not found: " + this.Bank.ToString());
                }
            }
        }

        /// <summary>
        /// Identificador da N.F que esta na fatura.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<ObjectId> InvoicesId { get; set; }

        /// <summary>
        /// Nome da N.F que esta na fatura.
        /// </summary>
        [BsonIgnore]
        public string InvoicesName { get; set; }

        /// <summary>
        /// Identificar do usuário será gerado automaticamente
        /// </summary>
        [BsonRequired]
        public ObjectId ID_User { get; set; }

        /// <summary>
        /// IDs of plans
        /// </summary>
        [BsonRequired]
        [Description("Plans IDs")]
        public List<ObjectId> Plans { get; set; }

        /// <summary>
        /// Codigo da fatura será gerado automaticamente.
        /// </summary>
        [BsonRequired]
        public long Code { get; set; }

        /// <summary>
        /// Valor total da fatura.
        /// </summary>
        [BsonRequired]
        public int Value { get; set; }

        /// <summary>
        /// Valor líquido (final), descontados os valores de retenção e descontos
        /// </summary>
        [BsonIgnore]
        public int NetValue
        {
            get
            {
                // A null DiscountValue counts as 0.
                int valueRetention = 0, valueDiscount = DiscountValue ?? 0;

                // Retention is the sum of RetentionValue over all BillInvoices; a null list counts
                // as no retention.
                if (BillInvoices != null)
                {
                    foreach (var invoice in BillInvoices)
                    {
                        valueRetention += invoice.RetentionValue;
                    }
                }

				// No lower bound is applied, so the result can be negative. Example: Value 10000,
				// retentions 1500, discount 500 gives 8000 (R$ 80,00).
				return Value - valueRetention - valueDiscount;
			}
        }

        /// <summary>
        /// List with InvoiceId, PlanId, UnitaryValue, Quantity and TotalValue
        /// </summary>
        [BsonIgnoreIfNull]
        public List<BillInvoice> BillInvoices { get; set; }

        /// <summary>
        /// Valor total formatado da fatura.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted
        {
            get
            {
                // Centavos are divided by 100 in decimal, so no binary rounding happens, then
                // formatted as pt-BR currency, e.g. 12345 becomes "R$ 123,45".
                return (System.Convert.ToDecimal(this.Value) / 100).ToString("C", System.Globalization.CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }

        /// <summary>
        /// Valor total formatado num formato de moeda.
        /// </summary>
        [BsonIgnore]
        public string NetValueFormatted
        {
            get
            {
                return (System.Convert.ToDecimal(NetValue) / 100).ToString("C", System.Globalization.CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }

        /// <summary>
        /// Valor total formatado da fatura.
        /// </summary>
        [BsonIgnore]
        public string ValueMoneyFormatted
        {
            get
            {
                // Strips the "R$" symbol and trims spaces, leaving the number in pt-BR format,
                // e.g. "123,45".
                return ValueFormatted.Replace("R$", string.Empty).Trim();
            }
        }

        /// <summary>
        /// Valor total formatado num formato de moeda.
        /// </summary>
        [BsonIgnore]
        public string NetValueMoneyFormatted
        {
            get
            {
                return NetValueFormatted.Replace("R$", string.Empty).Trim();
            }
        }

        /// <summary>
        /// Valor total recebido pelo cliente.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? PaidValue { get; set; }

        /// <summary>
        /// Valor total da fatura.
        /// </summary>
        [BsonIgnore]
        public string PaidValueFormatted
        {
            get
            {
                // A null PaidValue is shown as R$ 0,00.
                return (System.Convert.ToDecimal(this.PaidValue ?? 0) / 100).ToString("C", System.Globalization.CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }

        /// <summary>
        /// Valor total formatado num formato de moeda
        /// </summary>
        [BsonIgnore]
        public string PaidValueMoneyFormatted
        {
            get
            {
                return PaidValueFormatted.Replace("R$", string.Empty).Trim();
            }
        }

        /// <summary>
        /// Valor do desconto da fatura.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? DiscountValue { get; set; }

        /// <summary>
        /// Valor do desconto formatado da fatura.
        /// </summary>
        [BsonIgnore]
        public string DiscountValueFormatted
        {
            get
            {
                // A null DiscountValue is shown as R$ 0,00.
                return (System.Convert.ToDecimal(this.DiscountValue ?? 0) / 100).ToString("C", System.Globalization.CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
            }
        }


        /// <summary>
        /// Valor total do desconto formatado num formato de moeda
        /// </summary>
        [BsonIgnore]
        public string DiscountValueMoneyFormatted
        {
            get
            {
                return DiscountValueFormatted.Replace("R$", string.Empty).Trim();
            }
        }

        /// <summary>
        /// Valor total da fatura NFSe.
        /// </summary>
        [Obsolete]
        [BsonIgnoreIfNull]
        public int ValueNfse { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumBillType Type { get; set; }

        [BsonIgnore]
        public string TypeString
        {
            get
            {
                // Every EnumBillType needs a label; an unlisted value makes the getter throw. The
                // installation and maintenance labels start with a space.
                switch (Type)
                {
                    case EnumBillType.TRACKING_SERVICE:
                        return "Serviços de Rastreamento (Mensalidade)";
                    case EnumBillType.OTHER:
                        return "Outros";
                    case EnumBillType.PRODUCTS:
                        return "Produtos";
                    case EnumBillType.OTHER_SERVICE:
                        return "Serviços (Instalação/Manutenção)";
                    case EnumBillType.INSTALATION_SERVICE:
                        return " Serviços (Instalação)";
                    case EnumBillType.MAINTENANCE_SERVICE:
                        return " Serviços (Manutenção)";
                    case EnumBillType.DEBT_PAYMENT:
                        return "Cobrança de Dívida";
                    case EnumBillType.UNINSTALATION_SERVICE:
                        return "Serviços de desinstalação com cancelamento";
                    case EnumBillType.DEVICE_PAYMENT:
                        return "Cobrança equipamento";
					case EnumBillType.FINE_PAYMENT:
						return "Cobrança multa (cancelamento)";
					case EnumBillType.UPGRADE_SERVICE:
                        return "Serviços de Upgrade";
                    case EnumBillType.DOWNGRADE_SERVICE:
                        return "Serviços Downgrade";
                    case EnumBillType.INSTALATION_REINSTALATION_SERVICE:
                        return "Serviços Instalação (reinstalação) ";
                    case EnumBillType.UNINSTALATION__REINSTALATION_SERVICE:
                        return "Serviços de desinstalação com (reinstalação)";
                    case EnumBillType.TRAFFIC_FINE_PAYMENT:
                        return "Cobrança módulo multa";
                    case EnumBillType.SAAS_PAYMENT:
                        return "Cobrança módulo SaaS";
                    case EnumBillType.DEVELOPMENT_PAYMENT:
                        return "Cobrança desenvolvimento";
                    default:
                        throw new Exception("EnumBillType not found: " + Type.ToString());
                }
            }
        }

        /// <summary>
        /// Tipo do pagamento da fatura.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumBillPaymentType PaymentType { get; set; }

        /// <summary>
        /// Número de dias máximo para poder pagar o boleto, após isso o pagamento é retido.
        /// </summary>
        [BsonIgnoreIfNull]
        public int MaxDaysToPay { get; set; }

        /// <summary>
        /// Diz se o boleto já foi registrado.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool IsRegistered { get; set; }

        /// <summary>
        /// Diz se já foi feito algum desconto no boleto, portanto se for uma renercação, não aplicar desconto novamente.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public bool IsDiscounted { get; set; }

        /// <summary>
        /// Campo para dizer se é para enviar para cartório
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Campo para dizer se é para enviar para cartório")]
        public bool DoIncludeProtestInformation { get; set; }

        /// <summary>
        /// Campo para dizer o numeros de dias para cartório
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Campo para dizer o numeros de dias para cartório")]
        public int NumberOfDaysToProtest { get; set; }

        [BsonIgnore]
        public string PaymentTypeString
        {
            get
            {
                // An unlisted payment type makes the getter throw.
                switch (this.PaymentType)
                {
                    case EnumBillPaymentType.BILLET:
                        return "Boleto Bancário";
                    case EnumBillPaymentType.CREDIT_CARD:
                        return "Cartão de Crédito";
                    case EnumBillPaymentType.MONEY:
                        return "Dinheiro";
                    case EnumBillPaymentType.DEPOSIT:
                        return "Depósito Bancário";
                    default:
                        throw new Exception("EnumBillPaymentType not found: " + PaymentType.ToString());
                }
            }
        }

        /// <summary>
        /// Diz se o boleto já foi gerado na API do banco.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool IsBilletAlreadyRegistered { get; set; }

        /// <summary>
        /// Diz se é para parar para parar o envio de e-mails.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool DoNotSend { get; set; }

        /// <summary>
        /// Contador do número de envios, será usado para cobranças automáticas.
        /// </summary>
        [BsonIgnoreIfNull]
        public int NumberSentEmails { get; set; }

        /// <summary>
        /// Contador do número de SMS's , será usado para cobranças automáticas.
        /// </summary>
        [BsonIgnoreIfNull]
        public int NumberSentSms { get; set; }

        /// <summary>
        /// Campos para dizer se pode realizar em múltiplas vezes.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool AllowInstallments { get; set; }

        /// <summary>
        /// Campos para dizer quantas parcelas.
        /// </summary>
        [BsonIgnoreIfNull]
        public int NumberOfInstallments { get; set; }

        /// <summary>
        /// Desconto aplicado na fatura.
        /// </summary>
        [BsonRequired]
        public double Discount { get; set; }

        [BsonRequired]
        public int PaymentCurrency { get; set; }

        [BsonRequired]
        public string Description { get; set; }

        /// <summary>
        /// Status 
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.Int32)]
        public EnumBillStatus Status { get; set; }

        /// <summary>
        /// Status da NFSe. Quando umas NFe é emintida, enviada. Existe uma etapa adicional para NFSe, que é Listar e depois Impimir
        /// </summary>
        [Obsolete]
        [BsonIgnoreIfNull]
        public int StatusNfse { get; set; }

        [BsonIgnoreIfNull]
        public string BillingWalletCode { get; set; }

        [BsonIgnore]
        public string BillingWalletCodeFormatted
        {
            get
            {
                // Banco do Brasil returns its wallet only once the bill is registered; Bradesco
                // returns its wallet whatever the registration state; any other bank gets an empty
                // string.
                if (IsRegistered && this.Bank == EnumBank.BANCO_DO_BRASIL.ToInt())
                {
                    return BoletoBancoBrasilSettings.Carteira17019;
                }
                else if (this.Bank == EnumBank.BRADESCO.ToInt())
                {
                    return BoletoBradescoSettings.Carteira;
                }
                return string.Empty;
            }
        }

        [BsonIgnoreIfNull]
        [Description("Descrição de operações")]
        public List<BillOperation> Operations { get; set; }

        [BsonIgnoreIfNull]
        public Dictionary<string, string> Billing { get; set; }

        [BsonIgnoreIfNull]
        public List<BillDevice> Devices { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public bool IsBulkConfirmed { get; set; }

        [BsonIgnoreIfNull]
        public List<BillHistory> History { get; set; }

        [BsonIgnore]
        public string StatusString
        {
            get
            {
                // Labels come from resources; an unlisted status makes the getter throw.
                switch (this.Status)
                {
                    case EnumBillStatus.ACCEPTED:
                        return Resources.General.Bills.Index.Accepted;
                    case EnumBillStatus.CANCELLED:
                        return Resources.General.Bills.Index.Cancelled;
                    case EnumBillStatus.PENDING:
                        return Resources.General.Bills.Index.Pending;
                    case EnumBillStatus.SUBMITTED:
                        return Resources.General.Bills.Index.Submitted;
                    case EnumBillStatus.AWAITING_BULK_SENDING:
                        return Resources.General.Bills.Index.AwaitingBulkSending;
                    case EnumBillStatus.AWAITING_BULK_RETURN:
                        return Resources.General.Bills.Index.AwaitingBulkReturn;
                    case EnumBillStatus.AWAITING_INVOICE:
                        return Resources.General.Bills.Index.AwaitingInvoice;
                    default:
                        throw new Exception("EnumBillStatus not found: " + this.Status.ToString());
                }
            }
        }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DueTime { get; set; }

        [BsonIgnore]
        public DateTime LocalDueTime => DueTime.ToLocal();

        /// <summary>
        /// Campo que será usado para dizer a data de referência da fatura, reservada em caso de reativação
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ReferTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalReferTime
        {
            get
            {
                DateTime? dt = ReferTime;
                return dt == null ? dt : dt.GetValueOrDefault().ToLocal();
            }
        }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? PaidTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? CancellationTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalPaidTime
        {
            get
            {
                DateTime? dt = PaidTime;
                return dt == null ? dt : dt.GetValueOrDefault().ToLocal();
            }
        }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal();

        /// <summary>
        /// Diz se o usuário possui alguma restrição. A restrição é pelo campo User.Restriction
        /// </summary>
        [BsonIgnore]
        public bool HasRestriction { get; set; }

        /// <summary>
        /// True from the day after the due date, going by local calendar days.
        /// </summary>
        [BsonIgnore]
        public bool HasExpired => NumberExpiredDays > 0;

        /// <summary>
        /// True only when the bill is more than five days overdue.
        /// </summary>
        [BsonIgnore]
        public bool DoShowPopup => NumberExpiredDays > 5;

        /// <summary>
        /// Número de dias que o boleto está vencido.
        /// </summary>
        [BsonIgnore]
        public int NumberExpiredDays
        {
            get
            {
                DateTime dateHour = DateTimeUtil.UtcNow.ToLocal();
                DateTime dueTime = this.LocalDueTime;

                // Now is moved to 23:59:59 and the due date to midnight, so the cast to int drops
                // the fraction and counts whole local calendar days. Example: due on the 10th,
                // today the 12th gives 2; due today gives 0; a future due date gives a negative
                // number.
                dateHour = new DateTime(dateHour.Year, dateHour.Month, dateHour.Day, 23, 59, 59);
                dueTime = new DateTime(dueTime.Year, dueTime.Month, dueTime.Day);

                return (int)dateHour.Subtract(dueTime).TotalDays;
            }
        }

        /// <summary>
        /// O Usuário assumido pela consulta do documento pela QueryService
        /// </summary>
        [BsonIgnore]
        public User User { get; set; }

        /// <summary>
        /// O Branch assumido pela consulta do documento pela QueryService
        /// </summary>
        [BsonIgnore]
        public Branch Branch { get; set; }

        [BsonIgnore]
        public string Version
        {            
            get
            {
                // Without history the bill is at version 1.0; each history entry adds one, e.g. 2
                // entries give "3.0".
                if (History is null)
                {
                    return "1.0";
                }
                else
                {
                    return $"{History.Count + 1}.0";
                }
            }
        }

        #endregion
    }
}
