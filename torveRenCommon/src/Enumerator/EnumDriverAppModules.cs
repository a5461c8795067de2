/*
 * Driver app modules with Portuguese Description labels. No member sets a value, so they take 0 to
 * 15 by position, from JOURNEY to PASSENGER, and inserting or reordering members renumbers every
 * later one.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumDriverAppModules
    {
        [Description("Jornada")]
        JOURNEY,
        [Description("CheckList")]
        CHECKLIST,
        [Description("Visitas")]
        VISITS,
        [Description("Despesas")]
        EXPENSES,
        [Description("Entregas")]
        DELIVERIES,
        [Description("Espera")]
        WAITS,
        [Description("Descanso Tempo de Direção")]
        RESTS,
        [Description("Botão de Pânico")]
        PANIC,
        [Description("Manutenção")]
        MAINTENANCE,
        /// <summary>
        /// This label is the Portuguese word for scheduling, not the member name.
        /// </summary>
        [Description("Agendamento")]
        CARSHARING,
        [Description("Caminhão Comboio")]
        CONVOY,
        [Description("Eventos")]
        EVENTS,
        [Description("Pneus")]
        TYRES,
        [Description("Identificação")]
        IDENTIFICATION,
        [Description("Receitas")]
        REVENUE,
        [Description("Passageiros")]
        PASSENGER,
    }
}
