using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Pagamentos
    /// </summary>
    public class ServiceOrderPayment
    {
        /// <summary>
        /// O Id e a data onde é gerado a ordem de serviço
        /// </summary>
        [BsonRequired]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Ano onde se criou a ordem de serviço
        /// </summary>
        [BsonRequired]
        public int Year { get; set; }

        /// <summary>
        /// Numerador onde se criou a ordem de serviço
        /// </summary>
        [BsonRequired]
        public int Number { get; set; }

        /// <summary>
        /// Número da ordem de serviço formatado
        /// </summary>
        [BsonIgnore]
        public string NumberFormatted { get => $"{Year}{Number.ToString().PadLeft(5, '0')}"; }

        /// <summary>
        /// Arquivos do pagamento
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("KeyValueData<id, name>")]
        public List<KeyValueData<string, string>> Files { get; set; }

        /// <summary>
        /// Status: EM ANALISE, PAGAMENTO ENVIADO, ENVIAR PAGAMENTO
        /// Ou Cancelada
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumPaymentOrderStatus Status { get; set; }

        /// <summary>
        /// Descrição do status
        /// </summary>
        [BsonIgnore]
        public string StatusFormatted => Status.GetDescription();

        /// <summary>
        /// Hora local
        /// </summary>
        [BsonIgnore]
        public DateTime LocalStartTime { get => Id.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }

        /// <summary>
        /// Data prevista do pagamento UTC
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ExpectedPayment { get; set; }

        /// <summary>
        /// Data prevista do pagamento Local
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalExpectedPayment { get => ExpectedPayment?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }

        /// <summary>
        /// Data do envio do pagamento pelo o financeiro
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? PaidIn { get; set; }

        /// <summary>
        /// Data do envio do pagamento pelo o financeiro
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalPaidIn { get => PaidIn?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }


        /// <summary>
        /// Dia do pagamento
        /// </summary>
        [BsonIgnore]
        public bool PaymentDay { get => LocalExpectedPayment?.IsToday() ?? false; }


        /// <summary>
        /// Verifica se o pagamento está atrasado
        /// </summary>
        [BsonIgnore]
        public bool ExpiredPayment
        {
            // A payment counts as overdue only while PaidIn is empty and an expected date exists.
            // Once PaidIn is set, this is always false, whatever the expected date. With no
            // expected date it is also false, so a payment without a due date is never flagged.
            get
            {
                if (!PaidIn.HasValue && LocalExpectedPayment.HasValue)
                {
                    // The comparison uses the local expected date, not the stored UTC value, so
                    // the day boundary follows the configured time zone. For example, an expected
                    // payment at 01:00 UTC can fall on the previous local day.
                    return DateTimeUtil.IsTodayGraterThan(LocalExpectedPayment.Value);
                }

                // Either the payment was already sent or there is no expected date to compare
                // against.
                return false;
            }
        }
    }
}
