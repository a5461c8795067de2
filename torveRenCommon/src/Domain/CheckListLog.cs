/*
 * A stored record of a checklist's settings, pointing back to its checklist through CheckListId
 * and noting who updated it and when. Most BsonIgnore properties turn stored values into
 * Portuguese display text: labels for the periodicity type and the day of week, "Sim"/"Não" for
 * flags, and an empty string for a zero periodicity. UpdateDate is shown through the host
 * machine's time zone, while the other domain classes use a fixed zone enum.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class CheckListLog
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public List<string>? GroupsId { get; set; }

        [BsonIgnoreIfNull]
        public List<CheckListItem> Items { get; set; }

        [BsonIgnoreIfNull]
        public int Periodicity { get; set; }

        /// <summary>
        /// Any enum value without an arm falls to the discard and shows as an empty string, so a
        /// new periodicity type needs its own label here.
        /// </summary>
        [BsonIgnore]
        public string PeriodicityTypeFormatted => PeriodicityType switch
        {
            EnumChecklistPeriodicityType.DAILY => "Por Dia",
            EnumChecklistPeriodicityType.WEEKLY => "Por Semana",
            EnumChecklistPeriodicityType.MONTHLY => "Por Mês",
            EnumChecklistPeriodicityType.AFTER_DONE => "Após Finalização",
            EnumChecklistPeriodicityType.DAILY_BY_DRIVER => "Por Dia por motorista",
            _ => "",
        };

        [BsonIgnore]
        public string NameFormatted => Name.ToUpper();

        [BsonIgnore]
        public List<string>? GroupsName { get; set; }

        /// <summary>
        /// Periodicity 7 gives "7"; 0 gives "", so a zero count shows blank rather than "0".
        /// </summary>
        [BsonIgnore]
        public string PeriodicityFormatted { get { return Periodicity != 0 ? $"{Periodicity}" : ""; } }

        [BsonIgnoreIfNull]
        public bool PhotoIsRequired { get; set; }

        [BsonIgnoreIfNull]
        public bool OdometerIsRequired { get; set; }

        [BsonIgnore]
        public string OdometerFormatted => OdometerIsRequired ? "Sim" : "Não";

        [BsonIgnoreIfNull]
        public bool CanHaveMultiChecklist { get; set; }
        [BsonIgnoreIfNull]
        public bool BoolDeletedOldChecklist { get; set; }

        [BsonIgnore]
        public string MultiChecklistFormatted => CanHaveMultiChecklist ? "Sim" : "Não";

        [BsonIgnoreIfNull]
        public bool BoolAutomaticCompletion { get; set; }

        [BsonIgnore]
        public string BoolAutomaticCompletionFormatted => BoolAutomaticCompletion ? "Sim" : "Não";

        [BsonIgnoreIfNull]
        public EnumChecklistPeriodicityType PeriodicityType { get; set; }

        [BsonIgnoreIfNull]
        public DayOfWeek? DayOfWeek { get; set; }

        /// <summary>
        /// A null DayOfWeek matches no named day and falls to the discard, giving "".
        /// </summary>
        [BsonIgnore]
        public string DayOfWeekFomatted => DayOfWeek switch
        {
            System.DayOfWeek.Monday => "Segunda",
            System.DayOfWeek.Tuesday => "Terça",
            System.DayOfWeek.Wednesday => "Quarta",
            System.DayOfWeek.Thursday => "Quinta",
            System.DayOfWeek.Friday => "Sexta",
            System.DayOfWeek.Saturday => "Sabado",
            System.DayOfWeek.Sunday => "Domingo",
            _ => ""
        };

        [BsonIgnoreIfNull]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// ObjectId is a struct and never null, so this field is always written despite
        /// BsonIgnoreIfNull.
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId CheckListId { get; set; }

        [BsonIgnore]
        public string? UserName { get; set; }

        [BsonIgnoreIfNull]
        public string? UpdateUser { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? UpdateDate { get; set; }

        /// <summary>
        /// DateTime.ToLocalTime converts with the host machine's zone and treats an Unspecified
        /// kind as UTC; a null UpdateDate stays null through ?.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalUpdateDate => UpdateDate?.ToLocalTime();
    }
}
