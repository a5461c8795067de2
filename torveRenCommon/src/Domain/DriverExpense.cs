using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class DriverExpense
    {
        #region DataBase
        [BsonId]
        public ObjectId                         Id              { get; set; }
        [BsonRequired]
        public ObjectId                         UserId          { get; set; }
        [BsonRequired]
        public ObjectId                         BranchId        { get; set; }       //Filial
        [BsonIgnoreIfNull]
        public String                           BranchName      { get; set; }
        [BsonRequired]
        public ObjectId                         DriverId        { get; set; }
        [BsonIgnore]
        public String                           DriverName      { get; set; }
        [BsonRequired]
        public ObjectId                         DeviceId        { get; set; }
        [BsonIgnore]
        public String                           DeviceName      { get; set; }
        /// <summary>
        /// Each entry is one payment line of the expense, and the list must be present because the
        /// field is required.
        /// </summary>
        [BsonRequired]
        public List<DriverExpenseValue>         Value           { get; set; }       //Tipo de pagamento dado ao motorista
        [BsonRequired, BsonRepresentation(BsonType.Int32)]
        public EnumDriverExpenseStatus          Status          { get; set; }
        [BsonIgnoreIfNull]
        public List<String>                     Alerts          { get; set; }       //Lista com alertas
        /// <summary>
        /// This is not stored, and nothing in this class keeps it in step with the Alerts list.
        /// </summary>
        [BsonIgnore]
        public String                           AlertsQuantity  { get; set; }       //Quantidade de alertas
        [BsonIgnoreIfNull]
        public String                           Observation     { get; set; }       //Informação extra
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime                         CreationTime    { get; set; }
        #endregion DataBase

        #region Auxiliates
        /// <summary>
        /// The conversion always uses the same fixed zone whatever the branch, since CreationTime
        /// is stored as UTC.
        /// </summary>
        [BsonIgnore]
        public DateTime                         LocalCreationTime => DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        #endregion Auxiliates
    }

    public class DriverExpenseValue
    {
        [BsonIgnoreIfNull] public String  Code            { get; set; }       //Código de identificação da despesa

        [BsonRequired] public Boolean     IsCredit        { get; set; }       //È crédito(true) ou debito(false)
        
        [BsonIgnoreIfNull] public String  DeviceId        { get; set; }       //Quando for diferente do Driver
        [BsonIgnoreIfNull] public String  DeviceName      { get; set; }       //Quando for diferente do Driver
        [BsonIgnoreIfNull] public String  Truckload        { get; set; }       //Quando for diferente do Driver

        [BsonIgnoreIfNull] public String  Numeration      { get; set; }       //Número de recibo (caso o pagamento seja feito em espécie)

        /// <summary>
        /// A non-nullable Boolean is never null, so false is always written even when the value was
        /// never set.
        /// </summary>
        [BsonIgnoreIfNull] public Boolean Debited         { get; set; }       //Foi debitado nas horas de viagem (true) ou foi a parte

        [BsonRequired] public DriverExpenseValueExpense  Expense            { get; set; }       //Configuração de pagamento

        [BsonIgnoreIfNull] public List<DriverExpenseValueArea> Areas        { get; set; }       //Áreas (em params) conquistadas pelo motorista

        [BsonIgnoreIfNull] public String                  Description       { get; set; }

        /// <summary>
        /// An unset DateTime is stored as DateTime.MinValue because BsonIgnoreIfNull cannot skip a
        /// value type.
        /// </summary>
        [BsonIgnoreIfNull] [BsonDateTimeOptions(Kind = DateTimeKind.Utc)] public  DateTime  DateTime { get; set; }

        /// <summary>
        /// JsonIgnore keeps the derived local time out of JSON, so only the UTC value travels.
        /// </summary>
        [BsonIgnore] [JsonIgnore] public DateTime LocalDateTime => DateTimeUtil.ToLocal(DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnoreIfNull] [BsonDateTimeOptions(Kind = DateTimeKind.Utc)] public  DateTime  DateTimeUntil { get; set; }

        [BsonIgnore] [JsonIgnore] public DateTime LocalDateTimeUntil => DateTimeUtil.ToLocal(DateTimeUntil, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }

    public class DriverExpenseValueExpense
    {
        /// <summary>
        /// This holds the expense type id as text, not as an ObjectId, so lookups must convert it.
        /// </summary>
        [BsonRequired] public String DriverExpenseId        { get; set; }   //_id do despesa
        [BsonRequired] public String Name                   { get; set; }
        /// <summary>
        /// The Value, time and Quantity fields are always written, with 0 when unset.
        /// </summary>
        [BsonIgnoreIfNull] public Int32 Value               { get; set; }       //Subtotal (caso seja por tempo ou quantidade, por exemplo), mas valor no total

        [BsonIgnoreIfNull] public Int32 StartTime           { get; set; }
        [BsonIgnoreIfNull] public Int32 EndTime             { get; set; }
        [BsonIgnoreIfNull] public Int32 Quantity            { get; set; }
        
        /// <summary>
        /// The screen-only text fields are never saved and must be refilled after every load.
        /// </summary>
        [BsonIgnore] public String Subtotal                 { get; set; }       //Utilizado para popular tela
        [BsonIgnore] public String Total                    { get; set; }       //Utilizado para popular tela
    }

    public class DriverExpenseValueArea
    {
        [BsonIgnoreIfNull] public String    AreaId          { get; set; }       //Opcional , especificar caso aja várias áreas na operação
        [BsonIgnoreIfNull] public String    AreaName        { get; set; }       //Opcional , especificar caso aja várias áreas na operação
        
        [BsonIgnoreIfNull][System.ComponentModel.Description("Time in seconds")]
        public Int32     TimeIn            { get; set; }       //Segundos dentro da área
        /// <summary>
        /// TimeIn is in seconds, so 5400 formats as one hour thirty minutes.
        /// </summary>
        [BsonIgnore] public String  TimeInFormatted             =>  DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TimeIn),false,false,false,false,false);

        [BsonIgnoreIfNull][BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime?   DateTime            { get; set; }
        /// <summary>
        /// Null stays null here, so a missing entry time never shows up as a converted MinValue.
        /// </summary>
        [BsonIgnore] public DateTime? LocalDateTime             {
            get {
                var dateTime = DateTime;
                if (dateTime == null)
                    return null;

                return DateTimeUtil.ToLocal(dateTime.GetValueOrDefault(), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            } }
    }
}
