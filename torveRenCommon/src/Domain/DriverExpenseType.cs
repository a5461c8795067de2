using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    public class DriverExpenseType
    {
        #region DataBase
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public ObjectId BranchId { get; set; }              //Filial
        [BsonIgnore]
        public String BranchName { get; set; }
        [BsonRequired]
        public String Name { get; set; }                    //Nome ou descrição, por exemplo: "Diária", "Tempo Espera", etc...
        /// <summary>
        /// Value is stored in cents, so 2000 is shown as R$ 20,00 after dividing by 100.
        /// </summary>
        [BsonIgnoreIfNull]
        public Int64 Value { get; set; }                      //Moeda local, por exemplo R$ 20,00
        /// <summary>
        /// The pt-BR culture is fixed, so the currency symbol and separators do not follow the
        /// machine culture.
        /// </summary>
        [BsonIgnore]
        public String ValueFormatted => (Value / 100M).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat);
        [BsonRequired]
        public Period Period { get; set; }                  //Período(DIÁRIO, MENSAL), se o valor é padrão para um tipo de período, por exemplo R$ 20,00 de diária
        [BsonRequired]
        public Boolean IsActive { get; set; }
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        #endregion DataBase

        #region Auxiliates
        /// <summary>
        /// BsonRequired on a get-only computed property has no role in reading, so this value is
        /// rebuilt from CreationTime each time.
        /// </summary>
        [BsonRequired]
        public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        #endregion Auxiliates
    }
}
