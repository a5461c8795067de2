/*
 * Lists the alert and event kinds that vehicles and drivers can raise, each with a display text in
 * a System.ComponentModel Description attribute. Every member has an explicit value, and the
 * values run without gaps from 0 to 89. Reordering lines therefore changes no number, a new member
 * needs the next free value, 90, and reusing a number would make two names alias the same value.
 * Several conditions have a separate member for their return to normal, declared with its own
 * value rather than next to the condition.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumEventLogType
    {
        /// <summary>
        /// NONE is 0, the value of an unset field of this type, and shows as a single dash.
        /// </summary>
        [Description("-")]
        NONE = 0,
        /// <summary>
        /// AREA_IN and AREA_OUT form a pair at 1 and 2; ROUTE_IN and ROUTE_OUT repeat the pattern
        /// for routes at 24 and 25.
        /// </summary>
        [Description("Dentro da área de controle")]
        AREA_IN = 1,
        [Description("Fora da área de controle")]
        AREA_OUT = 2,
        [Description("Tempo máximo dentro da área excedido")]
        MAX_TIME_INSIDE_AREA_EXCEED = 3,
        [Description("Velocidade máxima excedida")]
        SPEED_EXCEED = 4,
        [Description("Rpm máximo em movimento excedido")]
        RPM_MOVING_EXCEED = 5,
        [Description("Rpm máximo parado excedido")]
        RPM_STOPPED_EXCEED = 6,
        /// <summary>
        /// The display text for value 7 reads neutral gear while moving, while NEUTRAL_POINT (46)
        /// carries plain neutral gear.
        /// </summary>
        [Description("Ponto neutro em movimento")]
        SPEED_RPM_EXCEED = 7,
        [Description("Tempo máximo com o motor ocioso excedido")]
        IDLING_TIME = 8,
        /// <summary>
        /// MOVEMENT (9) is shown as moving with the ignition off, and value 10 as switched on
        /// outside the permitted hours.
        /// </summary>
        [Description("Movendo com ignição desligada")]
        MOVEMENT = 9,
        [Description("Ligado fora do horário permitido")]
        MOVING_OUTSIDE_ALLOWED_PERIOD = 10,
        [Description("Bateria desconectada")]
        BATTERY_DISCONNECTED = 11,
        [Description("Entrada acionada")]
        INPUT = 12,
        [Description("Temperatura mínima atingida")]
        MIN_TEMPERATURE_EXCEED = 13,
        [Description("Temperatura máxima atingida")]
        MAX_TEMPERATURE_EXCEED = 14,
        [Description("Aceleração")]
        ACCELERATION_EXCEED = 15,
        [Description("Curva")]
        CURVE_EXCEED = 16,
        [Description("Freada")]
        DECELERATION_EXCEED = 17,
        [Description("Bateria Baixa")]
        LOW_BATTERY = 18,
        /// <summary>
        /// Its display text is an English identifier rather than a Portuguese sentence, as are the
        /// texts for 26 to 29, 38, 42 and 48.
        /// </summary>
        [Description("TemperatureNormalized")]
        TEMPERATURE_NORMALIZED = 19,
        [Description("Tempo máximo parado fora de área de controle")]
        MAX_TIME_STOPPED_OUTSIDE_AREA_EXCEED = 20,
        [Description("Possível Jammer/Queda brusca de sinal")]
        JAMMER = 21,
        /// <summary>
        /// Going by the display texts, 22 is a driver who is not registered and 23 is driving with
        /// no driver identification at all.
        /// </summary>
        [Description("Motorista não cadastrado")]
        DRIVER_NOT_IDENTIFIED = 22,
        [Description("Sem identificação do Motorista")]
        DRIVER_NOT_AUTHENTICATED = 23,
        [Description("Dentro da rota (LeadTime)")]
        ROUTE_IN = 24,
        [Description("Fora da rota (LeadTime)")]
        ROUTE_OUT = 25,
        [Description("Shutdown")]
        SHUTDOWN = 26,
        [Description("MagnetConnected")]
        MAGNET_CONNECTED = 27,
        [Description("MagnetDisconnected")]
        MAGNET_DISCONNECTED = 28,
        [Description("SpeedExceedDebounce")]
        SPEED_EXCEED_DEBOUNCE = 29,
        /// <summary>
        /// NORMAL_SPEED_RETURN (30) is shown as the return to normal speed after SPEED_EXCEED (4).
        /// Values 31 and 32 pair loss and recovery of signal, and JAMMER_OFF (33) shows the signal
        /// restored after JAMMER (21).
        /// </summary>
        [Description("Retorno a velocidade normal")]
        NORMAL_SPEED_RETURN = 30,
        [Description("Veículo perdeu o sinal (Tempo configurável por veículo)")]
        WITHOUT_SIGNAL = 31,
        [Description("Veículo voltou a ter sinal")]
        WITHOUT_SIGNAL_RETURN = 32,
        [Description("Sinal reestabelecido")]
        JAMMER_OFF = 33,
        /// <summary>
        /// Values 34 and 35 pair engine temperature above its maximum with its return to range.
        /// RPM_NORMAL (37) is shown as engine RPM back in range.
        /// </summary>
        [Description("Temperatura máxima do motor foi atingida")]
        ENG_MAX_TEMPERATURE_EXCEED = 34,
        [Description("Temperatura do motor retornou à faixa desejada")]
        ENG_MAX_TEMPERATURE_NORMAL = 35,
        [Description("Motor em utilização")]
        ENG_UP_TIME = 36,
        [Description("RPM do motor retornou à faixa desejada")]
        RPM_NORMAL = 37,
        [Description("PackageOpen")]
        PACKAGE_OPEN = 38,
        [Description("Tempo máximo de direção ininterrupta excedido")]
        MAX_DRIVING_TIME_EXCEEDED = 39,
        [Description("Alerta identificado na Rede CAN")]
        CAN_FAIL_ALERT = 40,
        [Description("Cerca Eletrônica de Área de Distribuição")]
        GEOFENCE_DISTRIBUTION_AREA = 41,
        /// <summary>
        /// IGNITION_OFF (42) has its counterpart, IGNITION_ON, much further down at 71.
        /// </summary>
        [Description("IgnitionOff")]
        IGNITION_OFF = 42,
        [Description("Nível do tanque baixo")]
        LOW_FUEL_LVL = 43,
        [Description("Nível do tanque de Arla baixo")]
        LOW_ADBLUE_LVL = 44,
        [Description("Abastecimento")]
        SUPPLY = 45,
        [Description("Ponto neutro")]
        NEUTRAL_POINT = 46,
        [Description("Motor desligado antes do tempo")]
        ENGINE_OFF_TOLERANCE_AFTER_STOP = 47,
        [Description("Kickdown")]
        KICKDOWN = 48,
        [Description("Botão de pânico acionado")]
        PANIC = 49,
        [Description("Dirigindo sem cinto de segurança")]
        NO_SEAT_BELT = 50,
        [Description("Desligado dentro do período de trabalho")]
        OFF_DURING_WORKING_PERIOD = 51,
        [Description("Queda de nível de tanque")]
        FUEL_LEVEL_DROP = 52,
        [Description("CNH vencida")]
        DRIVERS_LICENSE_EXPIRED = 53,
        [Description("Velocidade máxima da via excedida")]        
        ROAD_SPEED_EXCEED = 54,
        /// <summary>
        /// The three critical variants keep the order acceleration, curve, braking of
        /// ACCELERATION_EXCEED, CURVE_EXCEED and DECELERATION_EXCEED and sit exactly 40 above them:
        /// 15, 16 and 17 become 55, 56 and 57.
        /// </summary>
        [Description("Aceleração critica")]
        CRITIC_ACCELERATION_EXCEED = 55,
        [Description("Curva critica")]
        CRITIC_CURVE_EXCEED = 56,
        [Description("Freada critica")]
        CRITIC_DECELERATION_EXCEED = 57,
        [Description("Bateria interna baixa")]
        BATTERY_INTERNAL_LOW = 58,
        [Description("Fora de área após jornada de trabalho")]
        AREA_OUTSIDE_ALLOWED_PERIOD = 59,
        [Description("Uso de cigarro")]
        CIGARETTE = 60,
        [Description("Fadiga leve")]
        SOMNOLENCE_LIGHT = 61,
        [Description("Fadiga pesada")]
        SOMNOLENCE_DEEP = 62,
        [Description("Distração")]
        NOT_LOOKING_FORWARD = 63,
        [Description("Falha de reconhecimento")]
        FACE_DEVIATION = 64,
        [Description("Uso de celular")]
        CELLPHONE = 65,        
        [Description("Colisão frontal")]
        FORWARD_COLLISION = 66,
        [Description("Veículo saiu da pista")]
        LANE_DEPARTURE = 67,
        [Description("Veículo está muito próximo do veículo da frente")]
        VEHICLE_TOO_CLOSE = 68,
        [Description("Veículo colidiu com pedestre")]
        PEDESTRIAN_COLLISION = 69,
        [Description("Veículo está mudando de pista frequentemente")]
        FREQUENT_LANE_CHANGE = 70,
        [Description("Ignição ligada")]
        IGNITION_ON = 71,
        [Description("Tomada de força acionada em área não permitida")]
        PTO_SENSOR_TRIGGERED = 72,
        [Description("Solicitação de vídeo")]
        VIDEO_REQUEST = 73,
        [Description("Km faltantes para finalizar rota e gerar notificação")]
        KM_TO_FINISH_ROUTE = 74,
        [Description("Manutenção gerada por motorista")]
        DRIVER_GENERATED_MAINTENANCE = 75,
        [Description("Abastecimento com incoerência")]
        INCONSISTENT_FUEL_EXPENSE = 76,
        [Description("Manutenção programada")]
        SCHEDULED_MAINTENANCE = 77,
        [Description("Trava de baú ativada")]
        DOOR_SENSOR_TRIGGERED = 78,
        /// <summary>
        /// RPM_EXCEEDED (79) is shown as maximum RPM exceeded whether stopped or not. It sits
        /// alongside the separate moving and stopped members 5 and 6 and the inside-area variant
        /// 86.
        /// </summary>
        [Description("Rpm máximo excedido (parado ou não)")]
        RPM_EXCEEDED = 79,
        [Description("Torque máximo excedido")]
        LOAD_EXCEEDED = 80,
        [Description("Temperatura máxima do líquido de arrefecimento do motor foi atingida")]
        ENG_COOL_MAX_TEMP_EXCEEDED = 81,
        [Description("Temperatura máxima do óleo do motor foi atingida")]
        ENG_OIL_MAX_TEMP_EXCEEDED = 82,
        [Description("Reserva de carona de veículo realizada")]
        CARSHARING_PASSENGER_RESERVED = 83,
        [Description("Reserva de carona de veículo cancelada/finalizada")]
        CARSHARING_PASSENGER_FINISHED = 84,
        [Description("Reserva de veículo realizada por motorista")]
        CARSHARING_DRIVER_RESERVED = 85,
        [Description("Rpm máximo excedido dentro de área de controle")]
        RPM_MAX_EXCEED_INSIDE_AREA = 86,
        [Description("Documento próximo de data de vencimento")]
        DOCUMENT_NEARING_DUE_DATE = 87,
        [Description("Entregas realizadas fora de ordem")]
        LEADTIME_OUT_OF_ORDER = 88,
        [Description("Alarme do EBS")]
        EBS = 89
    }
}
