/*
 * Lists the journey, rest and leave events that can be recorded for a driver, each with a
 * Portuguese display text in a System.ComponentModel Description attribute that reflection-based
 * code can read back. Only NONE has an explicit value. Every other member takes the previous value
 * plus one, so its number depends on its position, and inserting or reordering lines renumbers
 * everything after that point. Apart from NONE and BACKUP, members come in START_/END_ pairs
 * declared next to each other, so each END_ value is its START_ value plus one.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Enumerator com os tipos de jornadas/eventos válidos para o motorista
    /// </summary>
    public enum EnumDriverJourneyType
    {
        /// <summary>
        /// Pinned to -1 so that the implicit numbering of the members below starts at zero:
        /// START_TRIP is 0, END_TRIP is 1 and START_MEAL is 2.
        /// </summary>
        [Description("Nenhum")]
        NONE = -1,
        [Description("Jornada iniciada")]
        START_TRIP,
        [Description("Jornada finalizada")]
        END_TRIP,
        [Description("Refeição iniciada")]
        START_MEAL,
        [Description("Refeição finalizada")]
        END_MEAL,
        [Description("Espera iniciada")]
        START_WAIT,
        [Description("Espera finalizada")]
        END_WAIT,
        [Description("Inicio repouso")]
        START_REST,
        [Description("Descanso Tempo de Direção iniciado")]
        END_REST,
        /// <summary>
        /// BACKUP (8) is the only unpaired member after NONE. It shifts every later pair by one, so
        /// from here on START_ values are odd, for example START_SHUNT 9 and END_SHUNT 10, whereas
        /// the pairs above start on even values.
        /// </summary>
        [Description("Descanso Tempo de Direção finalizado")]
        BACKUP,
        [Description("Manobra iniciada")]
        START_SHUNT,
        [Description("Manobra finalizada")]
        END_SHUNT,
        [Description("Início das Férias")]
        START_VACATION,
        [Description("Fim das Férias")]
        END_VACATION,
        [Description("Inicio atestado médico")]
        START_HOSPITAL,
        [Description("Fim atestado médico")]
        END_HOSPITAL,
        [Description("Direção iniciada")]
        START_DIRECTION,
        [Description("Direção finalizada")]
        END_DIRECTION,
        [Description("Inicio falta")]
        START_FAULT,
        [Description("Fim falta")]
        END_FAULT,
        [Description("Inicio atestado luto")]
        START_LUTE,
        [Description("Fim atestado luto")]
        END_LUTE,
        [Description("Inicio atestado paternidade/maternidade")]
        START_NURSERY,
        [Description("Fim da Creche")]
        END_NURSERY,
        [Description("Fim atestado paternidade/maternidade")]
        START_COMPENSATION,
        [Description("Inicio compensação")]
        END_COMPENSATION,
        /// <summary>
        /// START_REPOUSE takes value 25 and shows the same text as START_REST (6), so the display
        /// text alone does not tell which of the two was stored.
        /// </summary>
        [Description("Inicio repouso")]
        START_REPOUSE,
        [Description("Fim repouso")]
        END_REPOUSE,
        [Description("Início da Entrega")]
        START_DELIVERY,
        [Description("Fim da Entrega")]
        END_DELIVERY,
        [Description("Início do intervalo de casamento")]
        START_WEDDING,
        [Description("Fim do intervalo de casamento")]
        END_WEDDING,
        [Description("Início abonado")]
        START_ACCREDITED,
        [Description("Fim abonado")]
        END_ACCREDITED,
        [Description("Início do Abonado Noturno")]
        START_NIGHT_ACCREDITED,
        [Description("Fim do Abonado Noturno")]
        END_NIGHT_ACCREDITED,
        [Description("Acidente de Trabalho Noturno")]
        START_WORK_ACCIDENT,
        [Description("Fim do Acidente de Trabalho")]
        END_WORK_ACCIDENT,
        [Description("Início Acidente de Trabalho Noturno")]
        START_NIGHT_WORK_ACCIDENT,
        [Description("Fim Acidente de Trabalho Noturno")]
        END_NIGHT_WORK_ACCIDENT,
        [Description("Início Atraso")]
        START_DELAY,
        [Description("Fim Atraso")]
        END_DELAY,
        [Description("Início Audiência")]
        START_COURT_HEARING,
        [Description("Fim Audiência")]
        END_COURT_HEARING,
        [Description("Início do Desligamento")]
        START_FIRED,
        [Description("Fim do Desligamento")]
        END_FIRED,
        [Description("Início da Suspensão")]
        START_SUSPENSION,
        [Description("Fim da Suspensão")]
        END_SUSPENSION,
        /// <summary>
        /// Both electoral service members, 47 and 48, share one display text, as do START_DEATH and
        /// END_DEATH (55 and 56). Only the numeric value tells start from end.
        /// </summary>
        [Description("Compensação Serviço Eleitoral")]
        START_ELECTORAL_SERVICE,
        [Description("Compensação Serviço Eleitoral")]
        END_ELECTORAL_SERVICE,
        [Description("Início do Curso")]
        START_COURSE,
        [Description("Fim do Curso")]
        END_COURSE,
        [Description("Início do Auxílio Doença")]
        START_DISEASE_AID,
        [Description("Fim do Auxílio Doença")]
        END_DISEASE_AID,
        [Description("Início do Auxílio Doença Noturno")]
        START_NIGHT_DISEASE_AID,
        [Description("Fim do Auxílio Doença Noturno")]
        END_NIGHT_DISEASE_AID,
        [Description("Falecimento")]
        START_DEATH,
        [Description("Falecimento")]
        END_DEATH,
        [Description("Início da Falta Integral Justificada")]
        START_JUSTIFIED_INTEGRAL_ABSENCE,
        [Description("Fim da Falta Integral Justificada")]
        END_JUSTIFIED_INTEGRAL_ABSENCE,
        [Description("Inicio Licença Paternidade Noturna")]
        START_NIGHT_NURSERY,
        [Description("Fim Licença Paternidade Noturna")]
        END_NIGHT_NURSERY,
        [Description("Inicio da Compensação")]
        START_COMPENSATED,
        [Description("Fim da Compensação")]
        END_COMPENSATED,
        /// <summary>
        /// START_HOLIDAY (63) and END_HOLIDAY (64) close the list. A member appended after them
        /// takes 65 without moving any existing value.
        /// </summary>
        [Description("Inicio feríado")]
        START_HOLIDAY,
        [Description("Fim feríado")]
        END_HOLIDAY,
    }
}
