using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.Options;
using MongoDB.Bson.Serialization.Serializers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;

namespace _torveRen.Common.Domain
{
    public class TcuManagement
    {
        /// <summary>
        /// <para>Id da configuração de aquisição</para>
        /// </summary> 
        [BsonId()]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        /// <summary>
        ///  <para>IMEI obrigatório</para>
        /// </summary>
        [BsonRequired()]
        [Description("Imei da Tcu")]
        public long Imei { get; set; }

        /// <summary>
        ///  <para>Data da aquisição obrigatória</para>
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [BsonRequired()]
        [Description("Data da aquisição da Tcu pela Norvelix")]
        public DateTime AcquisitionDateTime { get; set; }

        /// <summary>
        ///  <para>Propriedade company da aquisição obrigatória</para>
        /// </summary>
        [BsonRequired()]
        [Description("CompanyId do aquisitor da Tcu - Inicialmente será a Norvelix")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Ownership { get; set; }

        /// <summary>
        ///  <para>Status da gerencia da TCU</para>
        /// </summary>
        [BsonRequired()]
        [Description("Status da Tcu")]
        public EnumTcuManagementStatus Status { get; set; }
        /// <summary>
        /// <para>Configurações alertas</para> 
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("Configurações de alerta")]
        [BsonSerializer(typeof(AlertSettingsSerializer))]
        public Dictionary<EnumAlertTypes, AlertSetting> Alerts { get; set; }

        /// <summary>
        /// <para>Configurações de apontamentos</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("Configurações de apontamentos")]
        public NotationSettings NotationSettings { get; set; }

        /// <summary>
        /// <para>Data da venda da aquisição</para>
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [BsonIgnoreIfNull()]
        [Description("Data e horário da venda da Tcu pela Norvelix")]
        public DateTime? OwnershipTransferDateTime { get; set; }

        /// <summary>
        /// <para>ICCID da sim card presente na Tcu</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("ICCID do Sim Card presente na Tcu")]
        public string Iccid { get; set; }

        /// <summary>
        /// <para>Data da instalação da TCU em uma máquina</para>
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [BsonIgnoreIfNull()]
        [Description("Data e horário da instalação da Tcu em uma máquina")]
        public DateTime? InstallationDateTime { get; set; }

        /// <summary>
        /// <para>Id inserido na instalação da TCU em uma máquina</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("DeviceId da máquina onde a Tcu se encontra")]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? DeviceId { get; set; }

        /// <summary>
        /// <para>Fabricante do dispositivo de DeviceId</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("Manufacturer do device onde a Tcu se encontra")]
        public int? DeviceManufacturer { get; set; }

        /// <summary>
        /// <para>LicenseKey ativada da TCU</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("Número-Chave da última licença vinculada à Tcu")]
        public string LastLicenseKey { get; set; }

        /// <summary>
        /// <para>Data do bloqueio da TCU</para>
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [BsonIgnoreIfNull()]
        [Description("Data e horário do bloqueio da Tcu - bloqueio relacionado com licença")]
        public DateTime? BlockDateTime { get; set; }

        /// <summary>
        /// <para>Eh PoC</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("O dispositivo está sendo usado em uma PoC?")]
        public bool IsBeingUsedAsPoC { get; set; }

        /// <summary>
        /// <para>Nº Nota Fiscal</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("Número da nota fiscal associada")]
        public string InvoiceNumber { get; set; }
        
        /// <summary>
        /// <para>Nº Nota Fiscal de Venda</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("Número da nota fiscal de venda associada")]
        public string InvoiceSaleNumber { get; set; }

        /// <summary>
        ///  <para>Observação TCU Danificada</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("Observação TCU Danificada")]
        public string ReasonDamage { get; set; }
        
        /// <summary>
        /// <para>Eh reativação?</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("O dispositivo está em processo de reativação?")]
        public bool InReactivationProcess { get; set; }
        
        /// <summary>
        /// <para>Historico de Solicitações</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        public List<TCURequest> RequestHistory { get; set; }
    }

    /// <summary>
    /// Stores the alerts as a document keyed by the alert type's name (a document's keys are text).
    /// </summary>
    public class AlertSettingsSerializer : DictionaryInterfaceImplementerSerializer<Dictionary<EnumAlertTypes, AlertSetting>, EnumAlertTypes, AlertSetting>
    {
        public AlertSettingsSerializer() : base(DictionaryRepresentation.Document, new EnumSerializer<EnumAlertTypes>(BsonType.String), BsonSerializer.LookupSerializer<AlertSetting>()) { }
    }

    public class AlertSetting
    {
        /// <summary>
        /// <para>Valor máximo</para>
        /// </summary>
        [BsonRequired()]
        [Description("Valor máximo para o alerta")]
        public int MaxValue { get; set; }

        /// <summary>
        /// <para>Valor mínimo</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("Valor mínimo para o alerta")]
        public int? MinValue { get; set; }

        /// <summary>
        /// <para>Temporizador</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [Description("Tempo para gerar alerta")]
        public int? Timer { get; set; }

        /// <summary>
        /// <para>Alerta de cabine</para>
        /// </summary>
        [BsonRequired()]
        [Description("Alerta de cabine habilitado para o alerta")]
        public bool IsCabinAlertEnabled { get; set; }
    }
    public class NotationSettings
    {
        /// <summary>
        /// <para>Apontamentos habilitados</para>
        /// </summary>
        [BsonRequired()]
        [Description("Apontamentos habilitado")]
        public bool isNotationEnabled { get; set; }

        /// <summary>
        /// <para>Tempo para ativar Buzzer quando com desconexão</para>
        /// </summary>
        [BsonRequired()]
        [Description("Tempo em minutos para ativar buzzer após desconexão")]
        public int TimerDisconnected { get; set; }

        /// <summary>
        /// <para>Tempo para ativar Buzzer quando máquina Parada sem apontamento</para>
        /// </summary>
        [BsonRequired()]
        [Description("Tempo em minutos para ativar buzzer após parada sem apontamento ")]
        public int TimerAfterStop { get; set; }
    }

    public class TCURequest
    {
        /// <summary>
        /// <para>Automatic - Fake ObjectId</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId RequesterId { get; set; }

        /// <summary>
        /// <para>Horário da solicitação</para>
        /// </summary>
        [BsonIgnoreIfNull()]
        public DateTime? RequestDateTime { get; set; }

    }
}
