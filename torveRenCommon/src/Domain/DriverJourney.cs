/*
 * Defines the stored record of one driver journey event and the small history entry attached to
 * it, mapped to MongoDB documents through the Bson attributes. Type holds an int that TypeImage
 * and TypeDescription cast to EnumDriverJourneyType to pick an HTML icon and a display label.
 * Properties marked BsonIgnore are never stored; they are either computed on each read or filled
 * in memory by callers. Stored times are written as UTC, and the Local* properties convert them to
 * E_SOUTH_AMERICA_STANDARD_TIME on each access through the ToLocal extension.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;
using JourneyResources = _torveRen.Resources.Tracking.Reports.Journey;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// One event in a driver's journey, such as a trip, meal or leave period starting or ending,
    /// identified by the enum value stored in Type.
    /// </summary>
    public class DriverJourney
    {
        /// <summary>
        /// Document key for the event; ID_String is derived from it.
        /// </summary>
        [BsonId]
        public ObjectId ID { get; set; }

        /// <summary>
        /// Computed on each read from ID and never stored, so changing ID also changes this string.
        /// </summary>
        [BsonIgnore]
        public string ID_String
        {
            get
            {
                return ID.ToString();
            }
        }

        /// <summary>
        /// Not stored in the document, so it is empty unless code sets it after loading.
        /// </summary>
        [BsonIgnore]
        public string Name { get; set; }

        /// <summary>
        /// Required on deserialization; a stored document missing this element fails to load.
        /// </summary>
        [BsonRequired]
        [System.ComponentModel.Description("Id do motorista")]
        public ObjectId ID_User { get; set; }

        /// <summary>
        /// Nullable, so the element is left out of the document when no value is set.
        /// </summary>
        [BsonIgnoreIfNull]
        [System.ComponentModel.Description("Id do usuário")]
        public ObjectId? UserId { get; set; }

        /// <summary>
        /// Required like ID_User, so every stored event must carry a device id.
        /// </summary>
        [BsonRequired]
        public ObjectId ID_Device { get; set; }

        [BsonIgnoreIfNull]
        public string UserUpdate { get; set; }

        /// <summary>
        /// Stored as a plain int; the display properties cast it to EnumDriverJourneyType, and a
        /// number with no matching case gets the default branch in each switch.
        /// </summary>
        [BsonRequired]
        public int Type { get; set; }

        /// <summary>
        /// A bool can never be null, so BsonIgnoreIfNull never omits this or the other plain bool
        /// flags below, and false is written as well.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool IsNewGateway { get; set; }

        [BsonIgnoreIfNull]
        public bool IsFromRfidIdentifier { get; set; }

        [BsonIgnoreIfNull]
        public bool HumanChanged { get; set; }

        /// <summary>
        /// Left out of the document while null; each entry records who made a change, a description
        /// of it and when it happened in UTC.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<JourneyEventHistory> History { get; set; }
        
        [BsonIgnoreIfNull]
        public bool Journey { get; set; }
        
        [BsonIgnoreIfNull]
        public bool Meal { get; set; }
        
        [BsonIgnoreIfNull]
        public bool Rest { get; set; }
        
        [BsonIgnoreIfNull]
        public bool Stop { get; set; }
        
        [BsonIgnoreIfNull]
        public bool Reserve { get; set; }
        
        [BsonIgnoreIfNull]
        public bool Shunt { get; set; }
        
        [BsonIgnoreIfNull]
        public bool Aux1 { get; set; }
        
        [BsonIgnoreIfNull]
        public bool Aux2 { get; set; }
        
        [BsonIgnoreIfNull]
        public bool IsDeleted { get; set; }
        
        /// <summary>
        /// Nullable unlike the other flags, so null leaves the element out and stays distinct from
        /// a stored false.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? AlwaysHundredPercent { get; set; }

        /// <summary>
        /// Held only in memory; neither this nor IsAutomaticMeal is written to or read from the
        /// document.
        /// </summary>
        [BsonIgnore]
        public bool IsGS601 { get; set; }

        [BsonIgnore]
        public bool IsAutomaticMeal { get; set; }

        /// <summary>
        /// Returns an HTML img tag for the event type; the START and END of each kind share one
        /// icon, and many leave kinds share the same star.png image.
        /// </summary>
        [BsonIgnore]
        public string TypeImage
        {
            get
            {
                // The cast does not check that Type is a defined enum value; undefined numbers
                // reach the default branch.
                switch ((EnumDriverJourneyType)Type)
                {
                    case EnumDriverJourneyType.START_TRIP:
                    case EnumDriverJourneyType.END_TRIP:
                        return "<img src='/static/images/journey/trip.png' />";
                    case EnumDriverJourneyType.START_MEAL:
                    case EnumDriverJourneyType.END_MEAL:
                        return "<img src='/static/images/journey/meal.png' />";
                    case EnumDriverJourneyType.START_REST:
                    case EnumDriverJourneyType.END_REST:
                        return "<img src='/static/images/journey/rest.png' />";
                    case EnumDriverJourneyType.START_WAIT:
                    case EnumDriverJourneyType.END_WAIT:
                        return "<img src='/static/images/journey/wait.png' />";
                    case EnumDriverJourneyType.START_SHUNT:
                    case EnumDriverJourneyType.END_SHUNT:
                        return "<img src='/static/images/journey/shunt.png' />";
                    case EnumDriverJourneyType.START_DIRECTION:
                    case EnumDriverJourneyType.END_DIRECTION:
                        return "<img src='/static/images/journey/steering-wheel.png' />";
                    case EnumDriverJourneyType.START_VACATION:
                    case EnumDriverJourneyType.END_VACATION:
                        return "<img src='/static/images/journey/holiday.png' />";
                    case EnumDriverJourneyType.START_HOSPITAL:
                    case EnumDriverJourneyType.END_HOSPITAL:
                        return "<img src='/static/images/journey/hospital.png' />";
                    case EnumDriverJourneyType.START_FAULT:
                    case EnumDriverJourneyType.END_FAULT:
                        return "<img src='/static/images/journey/fault.png' />";
                    case EnumDriverJourneyType.START_LUTE:
                    case EnumDriverJourneyType.END_LUTE:
                        return "<img src='/static/images/journey/cross.png' />";
                    case EnumDriverJourneyType.START_NURSERY:
                    case EnumDriverJourneyType.END_NURSERY:
                        return "<img src='/static/images/journey/nursery.png' />";
                    case EnumDriverJourneyType.START_COMPENSATION:
                    case EnumDriverJourneyType.END_COMPENSATION:
                        return "<img src='/static/images/journey/balance.png' />";
                    case EnumDriverJourneyType.START_WEDDING:
                    case EnumDriverJourneyType.END_WEDDING:
                        // From here, most leave and absence kinds return the same star.png markup,
                        // so the icon alone does not tell these types apart.
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_ACCREDITED:
                    case EnumDriverJourneyType.END_ACCREDITED:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_NIGHT_ACCREDITED:
                    case EnumDriverJourneyType.END_NIGHT_ACCREDITED:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_WORK_ACCIDENT:
                    case EnumDriverJourneyType.END_WORK_ACCIDENT:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_NIGHT_WORK_ACCIDENT:
                    case EnumDriverJourneyType.END_NIGHT_WORK_ACCIDENT:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_DELAY:
                    case EnumDriverJourneyType.END_DELAY:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_COURT_HEARING:
                    case EnumDriverJourneyType.END_COURT_HEARING:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_FIRED:
                    case EnumDriverJourneyType.END_FIRED:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_SUSPENSION:
                    case EnumDriverJourneyType.END_SUSPENSION:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_ELECTORAL_SERVICE:
                    case EnumDriverJourneyType.END_ELECTORAL_SERVICE:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_COURSE:
                    case EnumDriverJourneyType.END_COURSE:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_DISEASE_AID:
                    case EnumDriverJourneyType.END_DISEASE_AID:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_NIGHT_DISEASE_AID:
                    case EnumDriverJourneyType.END_NIGHT_DISEASE_AID:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_DEATH:
                    case EnumDriverJourneyType.END_DEATH:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_JUSTIFIED_INTEGRAL_ABSENCE:
                    case EnumDriverJourneyType.END_JUSTIFIED_INTEGRAL_ABSENCE:
                        return "<img src='/static/images/picol/star.png' />";
                    case EnumDriverJourneyType.START_NIGHT_NURSERY:
                    case EnumDriverJourneyType.END_NIGHT_NURSERY:
                        return "<img src='/static/images/picol/star.png' />";
                    // COMPENSATED reuses the balance.png icon of COMPENSATION, so both kinds show
                    // the same image.
                    case EnumDriverJourneyType.START_COMPENSATED:
                    case EnumDriverJourneyType.END_COMPENSATED:
                        return "<img src='/static/images/journey/balance.png' />";
                    case EnumDriverJourneyType.START_HOLIDAY:
                    case EnumDriverJourneyType.END_HOLIDAY:
                        return "<img src='/static/images/picol/star.png' />";
                    // Types with no case here, including REPOUSE, give an empty string, so no
                    // image is rendered for them.
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the display label for Type: for example, a Type equal to START_MEAL gives
        /// JourneyResources.MealStarted, and an unlisted number gives the dash placeholder.
        /// </summary>
        [BsonIgnore]
        public string TypeDescription
        {
            get
            {
                switch ((EnumDriverJourneyType)Type)
                {
                    // Trip, meal, wait, shunt, direction and rest have separate started and
                    // finished labels, while the other kinds share one label for both ends.
                    case EnumDriverJourneyType.START_TRIP:
                        return JourneyResources.TripStarted;
                    case EnumDriverJourneyType.END_TRIP:
                        return JourneyResources.TripFinished;
                    case EnumDriverJourneyType.START_MEAL:
                        return JourneyResources.MealStarted;
                    case EnumDriverJourneyType.END_MEAL:
                        return JourneyResources.MealFinished;
                    case EnumDriverJourneyType.START_WAIT:
                        return JourneyResources.WaitStarted;
                    case EnumDriverJourneyType.END_WAIT:
                        return JourneyResources.WaitFinished;
                    case EnumDriverJourneyType.START_SHUNT:
                        return JourneyResources.ShuntStarted;
                    case EnumDriverJourneyType.END_SHUNT:
                        return JourneyResources.ShuntFinished;
                    case EnumDriverJourneyType.START_DIRECTION:
                        return JourneyResources.DirectionStarted;
                    case EnumDriverJourneyType.END_DIRECTION:
                        return JourneyResources.DirectionFinished;
                    // From HOLIDAY on, the START and END cases fall through together, so both
                    // edges of the period show the same text.
                    case EnumDriverJourneyType.START_HOLIDAY:
                    case EnumDriverJourneyType.END_HOLIDAY:
                        return JourneyResources.Holiday;
                    case EnumDriverJourneyType.START_HOSPITAL:
                    case EnumDriverJourneyType.END_HOSPITAL:
                        return JourneyResources.Hospital;
                    case EnumDriverJourneyType.START_FAULT:
                    case EnumDriverJourneyType.END_FAULT:
                        return JourneyResources.Fault;
                    case EnumDriverJourneyType.START_LUTE:
                    case EnumDriverJourneyType.END_LUTE:
                        return JourneyResources.Lute;
                    case EnumDriverJourneyType.START_NURSERY:
                    case EnumDriverJourneyType.END_NURSERY:
                        return JourneyResources.Nursery;
                    // Some labels are literal strings rather than JourneyResources lookups, so
                    // they do not change with the resource culture.
                    case EnumDriverJourneyType.START_NIGHT_NURSERY:
                    case EnumDriverJourneyType.END_NIGHT_NURSERY:
                        return "Licença Paternidade Noturna";
                    case EnumDriverJourneyType.START_COMPENSATION:
                    case EnumDriverJourneyType.END_COMPENSATION:
                        return JourneyResources.Compensation;
                    // REPOUSE has a label here but no case in TypeImage, so it shows text with an
                    // empty icon.
                    case EnumDriverJourneyType.START_REPOUSE:
                    case EnumDriverJourneyType.END_REPOUSE:
                        return JourneyResources.Repouse;
                    case EnumDriverJourneyType.START_WEDDING:
                    case EnumDriverJourneyType.END_WEDDING:
                        return JourneyResources.Wedding;
                    case EnumDriverJourneyType.START_ACCREDITED:
                    case EnumDriverJourneyType.END_ACCREDITED:
                        return "Abonado";
                    case EnumDriverJourneyType.START_NIGHT_ACCREDITED:
                    case EnumDriverJourneyType.END_NIGHT_ACCREDITED:
                        return "Abonado Noturno";
                    case EnumDriverJourneyType.START_WORK_ACCIDENT:
                    case EnumDriverJourneyType.END_WORK_ACCIDENT:
                        return "Acidente de Trabalho";
                    case EnumDriverJourneyType.START_NIGHT_WORK_ACCIDENT:
                    case EnumDriverJourneyType.END_NIGHT_WORK_ACCIDENT:
                        return "Acidente de Trabalho Noturno";
                    case EnumDriverJourneyType.START_DELAY:
                    case EnumDriverJourneyType.END_DELAY:
                        return "Atraso";
                    case EnumDriverJourneyType.START_COURT_HEARING:
                    case EnumDriverJourneyType.END_COURT_HEARING:
                        return "Audiência";
                    case EnumDriverJourneyType.START_FIRED:
                    case EnumDriverJourneyType.END_FIRED:
                        return "Demitido";
                    case EnumDriverJourneyType.START_SUSPENSION:
                    case EnumDriverJourneyType.END_SUSPENSION:
                        return "Suspensão";
                    case EnumDriverJourneyType.START_DEATH:
                    case EnumDriverJourneyType.END_DEATH:
                        return "Falecimento";
                    case EnumDriverJourneyType.START_ELECTORAL_SERVICE:
                    case EnumDriverJourneyType.END_ELECTORAL_SERVICE:
                        return "Compensação Serviço Eleitoral";
                    case EnumDriverJourneyType.START_COURSE:
                    case EnumDriverJourneyType.END_COURSE:
                        return "Curso";
                    case EnumDriverJourneyType.START_DISEASE_AID:
                    case EnumDriverJourneyType.END_DISEASE_AID:
                        return "Auxílio Doença";
                    case EnumDriverJourneyType.START_NIGHT_DISEASE_AID:
                    case EnumDriverJourneyType.END_NIGHT_DISEASE_AID:
                        return "Auxílio Doença Noturno";
                    case EnumDriverJourneyType.START_JUSTIFIED_INTEGRAL_ABSENCE:
                    case EnumDriverJourneyType.END_JUSTIFIED_INTEGRAL_ABSENCE:
                        return "Falta Integral Justificada";
                    case EnumDriverJourneyType.START_COMPENSATED:
                    case EnumDriverJourneyType.END_COMPENSATED:
                        return "Compensado";
                    case EnumDriverJourneyType.START_REST:
                        return "Descanso Tempo de Direção iniciado";
                    case EnumDriverJourneyType.END_REST:
                        return "Descanso Tempo de Direção finalizado";
                    // Reached for any unlisted type, VACATION among them, which has an icon in
                    // TypeImage but no label here.
                    default:
                        return "----------------------";
                }
            }
        }

        /// <summary>
        /// Left out of the document when null.
        /// </summary>
        [BsonIgnoreIfNull]
        public LocationNew Location { get; set; }

        /// <summary>
        /// Sempre em UTC
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastSummaryCheck { get; set; }

        /// <summary>
        /// Null stays null through the null-conditional operator; otherwise the UTC value is
        /// converted on each read.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalLastSummaryCheck => LastSummaryCheck?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// Nullable and omitted when null, and read back with Kind set to UTC like the other stored
        /// times.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? OriginalCreationTime { get; set; }

        /// <summary>
        /// Sempre em UTC
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Recomputed on every access from CreationTime, so it always follows the stored UTC value.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }

    /// <summary>
    /// One audit entry in DriverJourney.History; every field is required, so a stored entry missing
    /// any of them fails to deserialize.
    /// </summary>
    public class JourneyEventHistory
    {
        [BsonRequired]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        public string UserName { get; set; }
        
        [BsonRequired]
        public string Description { get; set; }
        
        /// <summary>
        /// Sempre em UTC
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Converts the stored UTC DateTime on each read and is never persisted.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime => DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
