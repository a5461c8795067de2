/*
 * Describes one point of a device's temperature report and derives display text from its raw
 * fields. EventType drives both the enum name and a fixed Portuguese label, and some labels embed
 * this point's Speed or Rpm. LocalCreationTime converts the stored time to a fixed time zone.
 * Address builds a short location line from the attached LocationNew. None of the derived members
 * are stored, so they are recomputed on every read.
 */
using System;
using System.Text;
using MongoDB.Bson;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Data.Device
{
    public class DeviceReportTempratureData
    {
        /// <summary>
        /// Id of the underlying GPS record as an ObjectId; the DTO counterpart carries it as a
        /// string.
        /// </summary>
        public ObjectId GpsId { get; set; }
        public double Speed { get; set; }
        public int Rpm { get; set; }
        public double Odometer { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double PowerSupply { get; set; }
        public double Temperature1 { get; set; }
        public double Temperature2 { get; set; }
        public EnumEventLogType EventType { get; set; }
        /// <summary>
        /// Yields the enum member name, such as "SPEED_EXCEED"; Enum.GetName returns null for a
        /// numeric value that has no named member.
        /// </summary>
        public string EventsTypeFormatted => Enum.GetName(typeof(EnumEventLogType), EventType);

        /// <summary>
        /// Maps each listed event type to a fixed Portuguese label, chosen purely by EventType.
        /// </summary>
        public string TypeName
        {
            get
            {
                switch (EventType)
                {
                    case EnumEventLogType.AREA_IN:
                        return "Dentro da área de controle";
                    case EnumEventLogType.AREA_OUT:
                        return "Fora da área de controle";
                    case EnumEventLogType.ROUTE_IN:
                        return "Dentro da rota (leadtime)";
                    case EnumEventLogType.ROUTE_OUT:
                        return "Fora da rota (leadtime)";
                    case EnumEventLogType.MAX_TIME_INSIDE_AREA_EXCEED:
                        return "Tempo máximo dentro da área excedido";
                    case EnumEventLogType.IDLING_TIME:
                        return "Tempo máximo com o motor ocioso excedido";
                    case EnumEventLogType.SPEED_EXCEED:
                        // Interpolates this point's own Speed, so a point with Speed 95.5 shows
                        // '95.5' inside the quotes, formatted by the current culture.
                        return $"Velocidade máxima '{Speed}' excedida";
                    case EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED:
                        return "Tempo máximo dirigindo ininterruptamente excedido";
                    case EnumEventLogType.DRIVER_NOT_AUTHENTICATED:
                        return "Motorista não identificado";
                    case EnumEventLogType.DRIVER_NOT_IDENTIFIED:
                        return "Motorista não cadastrado";
                    case EnumEventLogType.RPM_MOVING_EXCEED:
                        // Both RPM cases interpolate this point's Rpm the same way;
                        // SPEED_RPM_EXCEED below embeds both Speed and Rpm.
                        return $"Rpm máximo '{Rpm}' em movimento excedido";
                    case EnumEventLogType.RPM_STOPPED_EXCEED:
                        return $"Rpm máximo '{Rpm}' parado excedido";
                    case EnumEventLogType.SPEED_RPM_EXCEED:
                        return $"Ponto neutro em movimento detectado, Velocidade '{Speed}' | Rpm '{Rpm}'";
                    case EnumEventLogType.BATTERY_DISCONNECTED:
                        return "Bateria desconectada";
                    case EnumEventLogType.MOVING_OUTSIDE_ALLOWED_PERIOD:
                        return "Ligado fora do horário permitido";
                    case EnumEventLogType.INPUT:
                        return "Entrada acionada";
                    case EnumEventLogType.MAX_TEMPERATURE_EXCEED:
                        return "Temperatura máxima atingida";
                    case EnumEventLogType.MIN_TEMPERATURE_EXCEED:
                        return "Temperatura mínima atingida";
                    case EnumEventLogType.WITHOUT_SIGNAL:
                        return "Veículo sem sinal";
                    case EnumEventLogType.WITHOUT_SIGNAL_RETURN:
                        return "Veículo voltou a ter sinal";
                    case EnumEventLogType.ENG_MAX_TEMPERATURE_EXCEED:
                        return "Temperatura máxima do motor atingida";
                    case EnumEventLogType.ENG_MAX_TEMPERATURE_NORMAL:
                        return "Temperatura do motor retornou à faixa desejada";
                    case EnumEventLogType.RPM_NORMAL:
                        return "RPM retornou à faixa desejada";
                    case EnumEventLogType.CAN_FAIL_ALERT:
                        return "Alerta identificado na Rede CAN";
                    case EnumEventLogType.NO_SEAT_BELT:
                        return "Dirigindo sem cinto de segurança";
                    case EnumEventLogType.PANIC:
                        return "Botão de pânico acionado";
                    case EnumEventLogType.OFF_DURING_WORKING_PERIOD:
                        return "Desligado dentro do período de trabalho";
                    case EnumEventLogType.FUEL_LEVEL_DROP:
                        return "Queda de nível do tanque";
                    case EnumEventLogType.LOW_ADBLUE_LVL:
                        return "Nível do tanque de arla baixo";
                    case EnumEventLogType.LOW_FUEL_LVL:
                        return "Nível do tanque baixo";
                    case EnumEventLogType.KICKDOWN:
                        return "Kickdown";
                    case EnumEventLogType.SUPPLY:
                        return "Abastecimento";
                    case EnumEventLogType.DRIVERS_LICENSE_EXPIRED:
                        return "CNH vencida";
                    // An event type with no case here yields an empty label rather than an
                    // exception.
                    default:
                        return "";
                }
            }
        }

        public bool EngineRunning { get; set; }
        public int Ignition { get; set; }
        /// <summary>
        /// True only when the stored Ignition integer equals the integer form of EnumEventType.ON;
        /// every other value reads as off.
        /// </summary>
        public bool IgnitionOn => Ignition == EnumEventType.ON.ToInt();
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Converted through DateTimeUtil to the E_SOUTH_AMERICA_STANDARD_TIME zone on each read;
        /// there is no setter, so only CreationTime is assigned.
        /// </summary>
        public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        public LocationNew Location { get; set; }
        public string Address
        {
            get
            {
                var formattedLocations = new StringBuilder();

                // A missing location, or one with Submitted set, yields the fixed Portuguese
                // placeholder instead of a partial address.
                if (Location == null || Location.Submitted)
                    return "Endereço não disponível no momento";

                // Only the first non-empty value among City, State2 and State3 is used, followed
                // by " - ".
                if (!string.IsNullOrEmpty(Location.City))
                {
                    formattedLocations.Append(Location.City + " - ");
                }
                else if (!string.IsNullOrEmpty(Location.State2))
                {
                    formattedLocations.Append(Location.State2 + " - ");
                }
                else if (!string.IsNullOrEmpty(Location.State3))
                {
                    formattedLocations.Append(Location.State3 + " - ");
                }

                // State, Street and StreetNumber are each appended in that order, with a trailing
                // ", ", when present.
                if (!string.IsNullOrEmpty(Location.State))
                {
                    formattedLocations.Append(Location.State + ", ");
                }

                if (!string.IsNullOrEmpty(Location.Street))
                {
                    formattedLocations.Append(Location.Street + ", ");
                }

                if (!string.IsNullOrEmpty(Location.StreetNumber))
                {
                    formattedLocations.Append(Location.StreetNumber + ", ");
                }

                // Trims trailing commas and spaces: City "A" with State "B" gives "A - B", City
                // "A" alone gives "A -", and an empty location gives an empty string.
                return formattedLocations.ToString().TrimEnd(' ', ',');
            }
        }
    }
}
