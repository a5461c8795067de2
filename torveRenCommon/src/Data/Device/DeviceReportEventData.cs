/*
 * Carries one device event for report output: device and driver identity, ignition, speed, rpm,
 * event type and time, plus an optional point-of-interest and geofence. The two area objects are
 * kept out of JSON by [JsonIgnore], so serialized output carries only their names through the
 * computed Area property. The event type is carried both as the enum value and as the computed
 * Portuguese label TypeName. Both computed properties are read-only and are rebuilt from the
 * current field values on every read, so they reflect whatever was set last.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace _torveRen.Common.Data.Device
{
    /// <summary>
    /// Plain mutable holder with no constructor logic. Reference fields stay null and numbers zero
    /// until a caller sets them, and both computed properties tolerate the null area objects.
    /// </summary>
    public class DeviceReportEventData
    {
        public string Id { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string DriverId { get; set; }
        public string DriverName { get; set; }
        public bool IgnitionOn { get; set; }
        /// <summary>
        /// Also read by TypeName, whose speed-related labels embed this value, so it must be set
        /// before TypeName is read or the label shows 0.
        /// </summary>
        public double Speed { get; set; }
        /// <summary>
        /// Embedded by TypeName in the rpm-related labels, so it must be set before TypeName is
        /// read.
        /// </summary>
        public int Rpm { get; set; }
        public EnumEventLogType Type { get; set; }

        /// <summary>
        /// Excluded from JSON; only its Name reaches serialized output, through Area.
        /// </summary>
        [JsonIgnore]
        public DevicePointOfInterest DevicePointOfInterest { get; set; }

        [JsonIgnore]
        public DeviceGeoFence DeviceGeoFence { get; set; }

        /// <summary>
        /// Joins the area names with ", ": the point-of-interest name first, then the geofence
        /// name, skipping any object that is null. For example, point "Depot" and geofence "Zone A"
        /// give "Depot, Zone A". With neither set the result is an empty string, not null.
        /// </summary>
        public string Area
        {
            get
            {
                List<string> areas = new List<string>();

                if (DevicePointOfInterest != null)
                    areas.Add(DevicePointOfInterest.Name);

                if (DeviceGeoFence != null)
                    areas.Add(DeviceGeoFence.Name);

                return string.Join(", ", areas);
            }
        }

        public string TypeName
        {
            get
            {
                // Maps each listed event type to a fixed Portuguese label. Any value without a
                // case reaches the default branch and yields an empty string rather than throwing.
                switch (Type)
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
                    // Interpolates Speed using the current culture's number format, so 92.5 may
                    // render as '92.5' or '92,5' depending on the thread culture.
                    case EnumEventLogType.SPEED_EXCEED:
                        return $"Velocidade máxima '{Speed}' excedida";
                    case EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED:
                        return "Tempo máximo dirigindo ininterruptamente excedido";
                    case EnumEventLogType.DRIVER_NOT_AUTHENTICATED:
                        return "Motorista não identificado";
                    case EnumEventLogType.DRIVER_NOT_IDENTIFIED:
                        return "Motorista não cadastrado";
                    case EnumEventLogType.RPM_MOVING_EXCEED:
                        return $"Rpm máximo '{Rpm}' em movimento excedido";
                    case EnumEventLogType.RPM_STOPPED_EXCEED:
                        return $"Rpm máximo '{Rpm}' parado excedido";
                    // The only label that uses both readings; for example, Speed 40 and Rpm 800
                    // produce "... Velocidade '40' | Rpm '800'".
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
                    case EnumEventLogType.ROAD_SPEED_EXCEED:
                        return "Velocidade máxima da via excedida";
                    case EnumEventLogType.CRITIC_ACCELERATION_EXCEED:
                        return "Aceleração critica";
                    case EnumEventLogType.CRITIC_CURVE_EXCEED:
                        return "Curva critica";
                    case EnumEventLogType.CRITIC_DECELERATION_EXCEED:
                        return "Freada critica";
                    case EnumEventLogType.BATTERY_INTERNAL_LOW:
                        return "Bateria interna baixa";
                    case EnumEventLogType.AREA_OUTSIDE_ALLOWED_PERIOD:
                        return "Fora da Área após o fim da jornada de trabalho";
                    case EnumEventLogType.SOMNOLENCE_LIGHT:
                        return "Fadiga leve";
                    case EnumEventLogType.SOMNOLENCE_DEEP:
                        return "Fadiga pesada";
                    case EnumEventLogType.FACE_DEVIATION:
                        return "Falha de reconhecimento";
                    case EnumEventLogType.NOT_LOOKING_FORWARD:
                        return "Distração";
                    case EnumEventLogType.CIGARETTE:
                        return "Uso de cigarro";
                    case EnumEventLogType.CELLPHONE:
                        return "Uso de celular";
                    case EnumEventLogType.FORWARD_COLLISION:
                        return "Colisão frontal";
                    case EnumEventLogType.VEHICLE_TOO_CLOSE:
                        return "Veículo da frente muito próximo";
                    case EnumEventLogType.FREQUENT_LANE_CHANGE:
                        return "Troca de pista frequente";
                    case EnumEventLogType.PEDESTRIAN_COLLISION:
                        return "Colisão com pedestre";
                    case EnumEventLogType.LANE_DEPARTURE:
                        return "Saída da pista";
                    default: return "";
                }

            }
        }


        /// <summary>
        /// Event time as set by the caller; unlike the history and speed/rpm types, no local-time
        /// conversion is offered here.
        /// </summary>
        public DateTime DateTime { get; set; }
    }
}
