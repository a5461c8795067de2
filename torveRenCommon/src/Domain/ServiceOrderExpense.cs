using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Expense values for one service order, stored as whole integers and turned into text by
    /// Convert.ToMoney for display. The amounts are int and the flags are bool, so they are never
    /// null. BsonIgnoreIfNull therefore never drops them, and zero or false is always written.
    /// Total adds all five amounts whatever the PaidByClient flags say, so it is the full expense,
    /// not the part paid by either side. The sum is plain int addition and, in an unchecked
    /// context, wraps around instead of failing when it exceeds int.MaxValue.
    /// </summary>
    public class ServiceOrderExpense
    {
        /// <summary>
        /// Já foi pago?
        /// </summary>
        [BsonIgnoreIfNull]
        public bool Paid { get; set; }

        /// <summary>
        /// Prestação do serviço
        /// </summary>
        [BsonIgnoreIfNull]
        public int Service { get; set; }

        /// <summary>
        /// Prestação do serviço
        /// </summary>
        [BsonIgnore]
        public string ServiceFormatted => Utilities.Convert.ToMoney(Service, true);

        /// <summary>
        /// Prestação do serviço
        /// </summary>
        [BsonIgnoreIfNull]
        public bool ServicePaidByClient { get; set; }

        /// <summary>
        /// Pedágio
        /// </summary>
        [BsonIgnoreIfNull]
        public int Toll { get; set; }

        /// <summary>
        /// Pedágio
        /// </summary>
        [BsonIgnore]
        public string TollFormatted => Utilities.Convert.ToMoney(Toll, true);

        /// <summary>
        /// Pedágio
        /// </summary>
        [BsonIgnoreIfNull]
        public bool TollPaidByClient { get; set; }

        /// <summary>
        /// Deslocamento
        /// </summary>
        [BsonIgnoreIfNull]
        public int Displacement { get; set; }

        /// <summary>
        /// Deslocamento
        /// </summary>
        [BsonIgnore]
        public string DisplacementFormatted => Utilities.Convert.ToMoney(Displacement, true);

        /// <summary>
        /// Deslocamento
        /// </summary>
        [BsonIgnoreIfNull]
        public bool DisplacementPaidByClient { get; set; }

        /// <summary>
        /// Alimentação
        /// </summary>
        [BsonIgnoreIfNull]
        public int Food { get; set; }

        /// <summary>
        /// Alimentação
        /// </summary>
        [BsonIgnore]
        public string FoodFormatted => Utilities.Convert.ToMoney(Food, true);

        /// <summary>
        /// Alimentação
        /// </summary>
        [BsonIgnoreIfNull]
        public bool FoodPaidByClient { get; set; }

        /// <summary>
        /// Hospedagem
        /// </summary>
        [BsonIgnoreIfNull]
        public int Accommodation { get; set; }

        /// <summary>
        /// Hospedagem
        /// </summary>
        [BsonIgnore]
        public string AccommodationFormatted => Utilities.Convert.ToMoney(Accommodation, true);

        /// <summary>
        /// Hospedagem
        /// </summary>
        [BsonIgnoreIfNull]
        public bool AccommodationPaidByClient { get; set; }

        /// <summary>
        /// Total das despesas
        /// </summary>
        [BsonIgnore]
        public int Total { get => Service + Toll + Displacement + Food + Accommodation; }

        /// <summary>
        /// Total das despesas formatado
        /// </summary>
        [BsonIgnore]
        public string TotalFormatted => Utilities.Convert.ToMoney(Total, true);
    }
}
