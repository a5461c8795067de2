/*
 * Defines the MongoDB document for a service order: stored fields carry Bson mapping attributes,
 * and many BsonIgnore getters turn those fields into display text, local times, durations and row
 * colours. The getters build on one another: StatusFormatted uses ScheduleStatus, which reads
 * Status, ProductionOrder, the three confirmation flags and ExpectedStartTime; Sla and
 * SlaFormatted combine the creation time, EndTime and SlaStops; RowColor chooses a reference date
 * from Status. Values marked BsonIgnore, such as Manufacturer, ICCID, DriverId_Product,
 * UserClassification and Bank, are never stored, so the caller must fill them before the getters
 * that read them. Every conversion to local time here uses E_SOUTH_AMERICA_STANDARD_TIME.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.Serializers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class ServiceOrder
    {
        /// <summary>
        /// Besides identifying the document, the ObjectId carries a creation timestamp.
        /// LocalCreationTime and Sla fall back to it when CreationTime is null.
        /// </summary>
        [BsonId] // Id to MongoDB
        public ObjectId Id { get; set; }

        /// <summary>
        /// Essas são os dados antigos de observações
        /// Não são mais usados
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        [Description("Todas as observações pelo, instalador, suporte, financeiro, etc...")]
        public List<ServiceOrderObservation> Observations { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId? TicketId { get; set; }

        [BsonIgnoreIfNull]
        [Description("Arquivo do checklist manual")]
        public ObjectId? FileId { get; set; }

        [BsonIgnoreIfNull]
        [Description("Arquivo do checklist manual")]
        public string FileName { get; set; }

        [BsonIgnoreIfNull]
        [Description("The Id of service order of reinstalation")]
        public ObjectId? MasterId { get; set; }

        [BsonIgnoreIfNull]
        public ServiceOrderContract Contract { get; set; }

        [BsonIgnoreIfNull]
        public ServiceOrderProduction ProductionOrder { get; set; }

        [BsonIgnoreIfNull]
        public ServiceOrderPayment PaymentOrder { get; set; }

        /// <summary>
        /// Objeto que esta sendo atendido na ordem de serviço
        /// </summary>
        [BsonRequired] // Required so It wont save empty values
        [Description("Nome do veículo")]
        public string DeviceName { get; set; }

        /// <summary>
        /// BsonRequired makes deserialization fail when this element is missing from a stored
        /// document. The same applies to the other BsonRequired members.
        /// </summary>
        [BsonRequired]
        [Description("Id do veículo")]
        public ObjectId DeviceId { get; set; }

        /// <summary>
        /// Cliente (pessoa) que recebera a ordem de serviço
        /// </summary>
        [BsonRequired] // Required so It wont save empty values
        [Description("Name do usuário")]
        public string UserName { get; set; }

        [BsonRequired]
        [Description("Id do usuário")]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// Not persisted, so it holds its default until the caller sets it;
        /// UserClassificationString reads only this value.
        /// </summary>
        [BsonIgnore]
        [BsonRepresentation(BsonType.Int32)]
        public EnumUserClassification UserClassification { get; set; }

        /// <summary>
        /// Maps A, B and C to their letters; any other enum value yields "--".
        /// </summary>
        [BsonIgnore]
        public string UserClassificationString
        {
            get
            {
                switch (UserClassification)
                {
                    case EnumUserClassification.A: return "A";
                    case EnumUserClassification.B: return "B";
                    case EnumUserClassification.C: return "C";
                    default: return "--";
                }
            }
        }

        /// <summary>
        /// Not stored; it lives only on the in-memory object.
        /// </summary>
        [BsonIgnore]
        public bool UserBillHasPaymentMethod { get; set; }

        /// <summary>
        /// Empresa dona da ordem de serviço
        /// </summary>
        [BsonRequired] // Required so It wont save empty values
        [Description("Id do empresa")]
        public ObjectId CompanyId { get; set; }

        /// <summary>
        /// Quem esta responsável pelo agendamento do serviço
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Id do colaborador responsável pelo agendamento")]
        public ObjectId? AssignedToId { get; set; }

        [BsonIgnoreIfNull]
        [Description("Nome do colaborador responsável pelo agendamento")]
        public string AssignedToName { get; set; }

        /// <summary>
        /// Quem esta responsável pelo teste do rastreador
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Id do colaborador responsável pelo teste")]
        public ObjectId? TesterId { get; set; }

        [BsonIgnoreIfNull]
        [Description("Nome do colaborador responsável pelo teste")]
        public string TesterName { get; set; }

        [BsonRequired]
        [Description("Nome de quem criou a ordem")]
        public string CreatorName { get; set; }

        [BsonRequired]
        [Description("Id de quem criou")]
        public ObjectId CreatorId { get; set; }

        /// <summary>
        /// Técnico que vai instalar
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Nome do instalador")]
        public string InstallerName { get; set; }

        [BsonIgnoreIfNull]
        [Description("Id do instalador")]
        public ObjectId? InstallerId { get; set; }

        [BsonIgnoreIfNull]
        [Description("Nome do último instalador selecionado")]
        public string LastInstallerName { get; set; }

        [BsonIgnoreIfNull]
        [Description("Id do último instalador selecionado")]
        public ObjectId? LastInstallerId { get; set; }

        /// <summary>
        /// Year and Number are both required and together form the displayed order code in
        /// NumberFormatted.
        /// </summary>
        [BsonRequired] // Required so It wont save empty values
        [Description("Ano da ordem de serviço")]
        public int Year { get; set; }

        [BsonRequired] // Required so It wont save empty values
        [Description("Nº da ordem de serviço")]
        public int Number { get; set; }

        /// <summary>
        /// Year is written in full and Number is left-padded with zeros to five characters. For
        /// example, Year 123 and Number 45 give "12300045". PadLeft never truncates, so a six-digit
        /// Number stays six digits long.
        /// </summary>
        [BsonIgnore]
        public string NumberFormatted
        {
            get { return $"{Year}{Number.ToString().PadLeft(5, '0')}"; }
        }

        [BsonRequired] // Required so It wont save empty values
        [BsonRepresentation(BsonType.Int32)]
        public EnumServiceOrderType Type { get; set; }

        /// <summary>
        /// Combines the type label with a suffix taken from the DoCancel and Unproductive flags; a
        /// null flag counts as false.
        /// </summary>
        [BsonIgnore]
        public string TypeFormatted
        {
            get
            {
                string extra = string.Empty;

                // The cancel suffix is added only while the order is not already CANCELLED, so a
                // cancelled order does not repeat the word.
                if (Status != EnumServiceOrderStatus.CANCELLED && (DoCancel ?? false))
                {
                    extra = " - Cancelada";
                }

                // This check runs after the cancel check, so when both flags are true the result
                // ends in " - Improdutiva".
                if (Status != EnumServiceOrderStatus.UNPRODUCTIVE && (Unproductive ?? false))
                {
                    extra = " - Improdutiva";
                }

                switch (Type)
                {
                    case EnumServiceOrderType.INSTALL_REINSTALLATION:
                        return "Instalação(reinstalação)" + extra;
                    case EnumServiceOrderType.UNINSTALL_REINSTALLATION:
                        return "Desinstalação(reinstalação)" + extra;
                    case EnumServiceOrderType.UNINSTALL_COMPETITOR:
                        return "Desinstalação (concorrente)" + extra;
                    case EnumServiceOrderType.NEW_INSTALL:
                        return "Nova Instalação" + extra;
                    case EnumServiceOrderType.UNINSTALL:
                        return "Desinstalação" + extra;
                    case EnumServiceOrderType.MAINTENANCE:
                        return "Manutenção" + extra;
                    case EnumServiceOrderType.UPGRADE:
                        return "Upgrade" + extra;
                    case EnumServiceOrderType.DOWNGRADE:
                        return "Downgrade" + extra;
                    // An unknown type returns the fallback text without any suffix.
                    default:
                        return "Tipo não encontrado";
                }
            }
        }

        /// <summary>
        /// Motivo (apenas em manutenções)
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumServiceOrderMaintenanceReason? MaintenanceReason { get; set; }

        /// <summary>
        /// Returns an empty string when no reason is set; UninstallReasonFormatted returns null in
        /// the same case.
        /// </summary>
        [BsonIgnore]
        public string MaintenanceReasonFormatted
        {
            get
            {
                if (!MaintenanceReason.HasValue) return string.Empty;
                return MaintenanceReason.Value.GetDescription();
            }
        }

        /// <summary>
        /// Still mapped; BsonIgnoreIfNull leaves it out of the document whenever it is null.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public List<EnumServiceOrderMaintenanceReason> MaintenanceReasons { get; set; }

        [BsonIgnore]
        public string MaintenanceReasonsFormatted
        {
            // A null list gives an empty string. Otherwise the descriptions are joined with ", "
            // in list order.
            get { return string.Join(", ", MaintenanceReasons?.Select(x => x.GetDescription()) ?? new List<string>()); }
        }

        /// <summary>
        /// Quais produtos vão ser utilizados em uma instalação com o mesmo id 
        /// do chassi/número série, driverId_Product
        /// </summary>
        [BsonIgnoreIfNull]
        public List<ObjectId> UsedProductsIds { get; set; }

        /// <summary>
        /// Motivo da desinstalação(apenas em desinstalações)
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.Int32)]
        public EnumServiceOrderUninstallReason? UninstallReason { get; set; }

        /// <summary>
        /// Returns null, not an empty string, when no uninstall reason is set, so callers must
        /// handle null.
        /// </summary>
        [BsonIgnore]
        public string UninstallReasonFormatted
        {
            get
            {
                if (!UninstallReason.HasValue) return null;
                return UninstallReason.GetDescription();
            }
        }

        /// <summary>
        /// Status atual do serviço, controlado pelo helper
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.Int32)]
        public EnumServiceOrderStatus Status { get; set; }

        /// <summary>
        /// Derived only and not stored. The checks run in order and the first match wins: a
        /// non-SCHEDULED order gives null; a production order in transit gives IN_TRANSIT; all
        /// three confirmations give CONFIRMED; a missing or past start time gives AWAITING;
        /// otherwise SCHEDULED.
        /// </summary>
        [BsonIgnore]
        [BsonRepresentation(BsonType.Int32)]
        public EnumServiceOrderScheduleStatus? ScheduleStatus
        {
            get
            {
                if (Status != EnumServiceOrderStatus.SCHEDULED) return null;
                if (ProductionOrder?.Status == EnumProductOrderStatus.IN_TRANSIT) return EnumServiceOrderScheduleStatus.IN_TRANSIT;
                if (ClientConfirmed && InstallerConfirmed && InstallerConfirmed2) return EnumServiceOrderScheduleStatus.CONFIRMED;
                // The comparison is strict. A start time equal to the current UTC time is not
                // AWAITING, while Expired already counts it.
                if (ExpectedStartTime == null || ExpectedStartTime < DateTimeUtil.UtcNow) return EnumServiceOrderScheduleStatus.AWAITING;

                // Caso nenhum dos anteriores
                return EnumServiceOrderScheduleStatus.SCHEDULED;
            }
        }

        /// <summary>
        /// For scheduled orders the finer ScheduleStatus replaces the plain status. ScheduleStatus
        /// is never null on that branch.
        /// </summary>
        [BsonIgnore]
        public string StatusFormatted
        {
            get
            {
                string status;

                if (Status == EnumServiceOrderStatus.SCHEDULED)
                {
                    status = ScheduleStatus.GetDescription();
                }
                else
                {
                    status = Status.GetDescription();
                }

                return status;
            }
        }

        [BsonIgnoreIfNull]
        public List<string> Attachments { get; set; }

        /// <summary>
        /// Keep false until the technical process stage
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Need to continue the workflow")]
        public bool? DoCancel { get; set; }

        /// <summary>
        /// Keep false until the technical process stage
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Need to continue the workflow")]
        public bool? Unproductive { get; set; }

        /// <summary>
        /// Observação geral
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Observação geral")]
        public string Observation { get; set; }

        [BsonIgnoreIfNull]
        [Description("Endereço/lat,long da instalação")]
        public string Address { get; set; }

        [BsonIgnoreIfNull]
        [Description("Endereço/lat, long do técnico")]
        public string InstallerAddress { get; set; }

        /// <summary>
        /// Data esperada para começar o serviço
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [Description("Data esperada do serviço")]
        public DateTime? ExpectedStartTime { get; set; }

        /// <summary>
        /// Stays null when ExpectedStartTime is null; otherwise the UTC value is converted to the
        /// fixed local zone.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalExpectedStartTime
        {
            get
            {
                return ExpectedStartTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnoreIfNull]
        [Description("Motivo do adiamendo do serviço")]
        [Obsolete]
        public string ExpectedStartTimeUpdateReason { get; set; }

        /// <summary>
        /// Replaces the free-text reason above it with an enum; only this property feeds
        /// ExpectedStartTimeUpdateReasonsFormatted.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Motivo do adiamendo do serviço")]
        public EnumServiceOrderReschedulingReasons? ExpectedStartTimeUpdateReasons { get; set; }

        /// <summary>
        /// Returns an empty string when no rescheduling reason is set.
        /// </summary>
        public string ExpectedStartTimeUpdateReasonsFormatted
        {
            get
            {
                if (!ExpectedStartTimeUpdateReasons.HasValue) return string.Empty;
                return ExpectedStartTimeUpdateReasons.GetDescription();
            }
        }

        /// <summary>
        /// Stored in UTC. When it is null, the creation timestamp embedded in Id is used instead.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? CreationTime { get; set; }

        /// <summary>
        /// Starts from the Id timestamp and overrides it with CreationTime when that is set, then
        /// converts to the fixed local zone. The result is never null.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get
            {
                var creationTime = Id.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                if (CreationTime.HasValue) creationTime = CreationTime.Value.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                return creationTime;
            }
        }

        /// <summary>
        /// Data/Hora quando o status for atualizado para "Iniciado"
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [Description("Data início do serviço")]
        public DateTime? StartTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalStartTime
        {
            get
            {
                return StartTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        /// <summary>
        /// Data/Hora quando o status for atualizado para "Concluido"
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [Description("Data fim do serviço")]
        public DateTime? EndTime { get; set; }

        [BsonIgnore]
        public DateTime? LocalEndTime
        {
            get
            {
                return EndTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        /// <summary>
        /// True once the expected start is at or before the current UTC time; false when no start
        /// time is set. Status is not checked.
        /// </summary>
        [BsonIgnore]
        public bool Expired
        {
            get
            {
                var nowTime = ExpectedStartTime;

                if (!nowTime.HasValue) return false;

                return nowTime.Value <= DateTimeUtil.UtcNow;
            }
        }

        /// <summary>
        /// Sla does not read this field; it uses only the closed intervals in SlaStops.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [Description("Data pausa do Sla")]
        public DateTime? StartSlaStop { get; set; }

        /// <summary>
        /// Each entry is a closed pause whose length Sla subtracts from the total.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<SlaStop> SlaStops { get; set; }

        /// <summary>
        /// Measures from CreationTime, or the Id timestamp, up to EndTime, then removes every
        /// pause. Example: created 08:00, ended 17:00, pauses 10:00 to 11:00 and 14:00 to 14:30
        /// give 9h minus 1h30, which is 7h30. While EndTime is null the lifted subtraction stays
        /// null, so the result is null.
        /// </summary>
        [BsonIgnore]
        public TimeSpan? Sla
        {
            get
            {
                var startTime = Id.CreationTime;
                if (CreationTime.HasValue) startTime = CreationTime.Value;
                TimeSpan? time = EndTime?.Subtract(startTime);
                // A null list counts as no pauses. A pause whose End is before its Start adds time
                // instead of removing it.
                foreach (var sla in SlaStops ?? new List<SlaStop>()) time = time - sla.End.Subtract(sla.Start);
                return time;
            }
        }

        /// <summary>
        /// Shows "-" while the order has no EndTime; otherwise the span is formatted by
        /// DateTimeUtil.
        /// </summary>
        [BsonIgnore]
        public string SlaFormatted
        {
            get
            {
                if (!Sla.HasValue) return "-";
                return DateTimeUtil.GetFormattedTimeSpan(Sla.Value);
            }
        }

        /// <summary>
        /// Picks a reference date from Status, compares its calendar day with today and returns a
        /// CSS class name. Statuses not listed, or a missing date, give an empty string.
        /// </summary>
        [BsonIgnore]
        public string RowColor
        {
            get
            {
                DateTime? refenceDate = null;
                DateTime now = DateTimeUtil.Now.Date;

                switch (Status)
                {
                    case EnumServiceOrderStatus.NEW_REQUEST:
                        // A new request with no expected start falls back to the local creation
                        // date, so it always has a reference date.
                        refenceDate = (ExpectedStartTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) ?? LocalCreationTime).Date;
                        break;

                    case EnumServiceOrderStatus.TEST_STARTED:
                    case EnumServiceOrderStatus.SCHEDULED:
                    case EnumServiceOrderStatus.IN_PRODUCTION:
                        refenceDate = ExpectedStartTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).Date;
                        break;

                    case EnumServiceOrderStatus.REVIEW_STOCK:
                    case EnumServiceOrderStatus.REVIEW_SUPPORT:
                    case EnumServiceOrderStatus.INVOICING:
                        // Review and invoicing stages are measured from the completion date, not
                        // the planned start.
                        refenceDate = EndTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).Date;
                        break;
                    default:
                        break;
                }

                if (refenceDate != null)
                {
                    // Both sides are whole dates, so the difference is a whole number of days.
                    double diffInDays = now.Subtract(refenceDate.Value).TotalDays;

                    // Today gives green and any past date gives red. One to five days ahead gives
                    // blue; for example, three days ahead is -3. Six or more days ahead falls
                    // through to the empty default.
                    if (diffInDays == 0) return "green-row";
                    if (diffInDays > 0) return "red-row";
                    if (diffInDays >= -5 && diffInDays < 0) return "blue-row";
                }

                // Branco padrão
                return string.Empty;
            }
        }

        [BsonIgnoreIfNull]
        [Description("CPF/CNPJ do responsável pelo veículo")]
        public string ResponsibleDocument { get; set; }

        [BsonIgnoreIfNull]
        [Description("Nome do responsável pelo veículo")]
        public string ResponsibleName { get; set; }

        [BsonIgnoreIfNull]
        [Description("Assinatura do responsável pelo veículo")]
        public string ResponsibleSignature { get; set; }

        [BsonIgnoreIfNull]
        [Description("Dados do responsável pelo agendamento")]
        public string ResponsibleObservation { get; set; }

        /// <summary>
        /// A bool is never null, so BsonIgnoreIfNull has no effect here and the flag is always
        /// written. ScheduleStatus needs this flag and both installer flags true to report
        /// CONFIRMED.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool ClientConfirmed { get; set; }

        [BsonIgnoreIfNull]
        public bool InstallerConfirmed { get; set; }

        [BsonIgnoreIfNull]
        public bool InstallerConfirmed2 { get; set; }

        /// <summary>
        /// Do não usar mais isso
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Valor que será cobrado do serviço")]
        [Obsolete]
        public int? ServiceValue { get; set; }

        /// <summary>
        /// Do não usar mais isso
        /// </summary>
        [BsonIgnore]
        [Obsolete]
        public string ServiceValueFormatted
        {
            get
            {
                if (!ServiceValue.HasValue) return string.Empty;
                // The stored int is passed to Convert.ToMoney as it is; CommissionValueFormatted
                // passes an extra false argument to the same helper.
                return _torveRen.Common.Utilities.Convert.ToMoney(ServiceValue.Value);
            }
        }

        /// <summary>
        /// Produtos que estavam no veículo antes de começar essa O.S
        /// </summary>
        [BsonIgnoreIfNull]
        public ServiceOrderCurrentProducts CurrentProducts { get; set; }

        /// <summary>
        /// Apenas para mostrar na table
        /// </summary>
        [BsonIgnore]
        public string CurrentProductsFormatted
        {
            // Only the accessories text is collected, so the list holds at most one entry, and an
            // empty or null text yields "".
            get
            {
                var arr = new List<string>();
                if (CurrentProducts == null) return "";

                if (!string.IsNullOrEmpty(CurrentProducts.AccessoriesFormatted)) arr.Add(CurrentProducts.AccessoriesFormatted);

                return string.Join(", ", arr.OrderBy(x => x));
            }
        }

        [BsonIgnoreIfNull]
        public List<ServiceOrderTimeLine> TimeLine { get; set; }

        [BsonIgnoreIfNull]
        public ServiceOrderExpense Expense { get; set; }

        /// <summary>
        /// Local da instalação do protetor (capo,porta mala,painel) (Opcional em caso de protetor)
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Local da instalação do rastreador")]
        public string Spot { get; set; }

        /// <summary>
        /// Holds the checked items as key/value string pairs.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Checklist de todos os items analisados")]
        public List<KeyValueData<string, string>> Checklist { get; set; }

        [BsonIgnoreIfNull]
        public ServiceOrderLocation Location { get; set; }

        /// <summary>
        /// Not persisted; it is only carried on the in-memory object.
        /// </summary>
        [BsonIgnore]
        public string Bank { get; set; }

        /// <summary>
        /// Do não usar mais isso
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        [Description("Valor de comissão do instalador")]
        public int? CommissionValue { get; set; }

        /// <summary>
        /// Do não usar mais isso
        /// </summary>
        [BsonIgnore]
        [Obsolete]
        public string CommissionValueFormatted
        {
            get
            {
                if (!CommissionValue.HasValue) return string.Empty;
                return _torveRen.Common.Utilities.Convert.ToMoney(CommissionValue.Value, false);
            }
        }

        /// <summary>
        /// Do não usar mais isso
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Se o equipamento deve ser retornar para o estoque")]
        [Obsolete]
        public bool? DoReturnToStock { get; set; }

        /// <summary>
        /// Do não usar mais isso
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public ObjectId? ContractId { get; set; }

        /// <summary>
        /// Do não usar mais isso
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public string ContractNumber { get; set; }

        /// <summary>
        /// Do não usar mais isso
        /// Essa lista agora deve ficar no protocolo
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        [Description("Produtos a serem instalados")]
        public List<KeyValueData<string, string>> Products { get; set; }

        /// <summary>
        /// Still mapped and written only when set; nothing in this class reads it.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [Description("Data de atualização do status da ordem de serviço")]
        [Obsolete]
        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// Keep false until the revision process stage
        /// </summary>
        [BsonIgnoreIfNull]
        public bool DiagnosticReview { get; set; }

        /// <summary>
        /// Stored beside DiagnosticReview; the class itself does not check that the two agree.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<EnumServiceOrderFinishWarningsReasons> DiagnosticReviewReasons { get; set; }

        /// <summary>
        /// Fabricante do produto utilizado em uma instalação, como ele depende do 
        /// chassi/número série, driverId_Product, não faz sentido ter isso salvo 
        /// direto na O.S mas facilita fazer buscas filtradas
        /// </summary>
        [BsonIgnore]
        public int Manufacturer { get; set; }

        /// <summary>
        /// Manufacturer is a plain int that is not stored. EnumHelper looks it up against
        /// EnumManufacturer, so the name is only meaningful after the caller sets it.
        /// </summary>
        [BsonIgnore]
        public string ManufacturerName
        {
            get { return EnumHelper<EnumManufacturer>.ToString(Manufacturer); }
        }

        /// <summary>
        /// Essa variável foi criada para facilitar os relatórios
        /// quando precisa do número de série do produto
        /// </summary>
        [BsonIgnore]
        [BsonSerializer(typeof(BsonStringNumericSerializer))]
        public string DriverId_Product { get; set; }
        /// <summary>
        /// Not persisted; ProviderName derives the carrier from it, so it must be filled before
        /// that getter is read.
        /// </summary>
        [BsonIgnore]
        public string ICCID { get; set; }

        [BsonIgnore]
        public string ProviderName
        {
            get { return ProviderTelecom.GetName(ICCID); }
        }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? ReviewStockDate { get; set; }

        /// <summary>
        /// Stays null when ReviewStockDate is unset; otherwise it is converted to the same fixed
        /// zone as the other local dates.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalReviewStockDate
        {
            get
            {
                return ReviewStockDate?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnoreIfNull]
        public List<ServiceOrderComment> Comments { get; set; }

        /// <summary>
        /// One paused interval of the SLA clock. Both ends are required values stored as UTC, and
        /// Sla subtracts End minus Start.
        /// </summary>
        public class SlaStop
        {
            [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime Start { get; set; }

            [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime End { get; set; }
        }
    }
}
