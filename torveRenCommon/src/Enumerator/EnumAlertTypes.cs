/*
 * Alert kinds, each with a Portuguese Description attribute that System.ComponentModel readers can
 * show as a label. Values 0 to 9 run in sequence, while the last two members jump to 100 and 101.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumAlertTypes
    {
        [Description("Reset de Alertas")] Reset = 0,
        [Description("Alerta de Rotação do Motor (RPM)")] Rpm = 1,
        [Description("Alerta de Velocidade")] Speed = 2,
        [Description("Alerta de Torque ou Carga do Motor")] EngineLoad = 3,
        [Description("Temperatura Máxima do Motor")] EngineCoolantTemperature = 4,
        [Description("Temperatura Máxima do Óleo do Motor")] EngineOilTemperature = 5,
        [Description("Alerta de Inclinação (Pitch)")] Pitch = 6,
        [Description("Temperatura do Ar de Admissão")] IntakeAirTemperature = 7,
        [Description("Pressão do Óleo do Motor")] EngineOilPressure = 8,
        [Description("Alerta de Deslocamento da Máquina")] Dislocating = 9,
        /// <summary>
        /// Values jump to 100 here, which leaves 10 to 99 unused between the two groups, so a
        /// member added to the first group does not clash.
        /// </summary>
        [Description("Alerta de Entrada ou Saída de Área Geográfica Específica")] Fence = 100,
        [Description("Alerta de Limite de Cota Mensal Atingida")] MonthlyQuotaReached = 101
        
    }
}
