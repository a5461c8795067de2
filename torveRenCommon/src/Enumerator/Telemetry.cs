/*
 * Collects the telemetry enumerations as types nested in Telemetry, so other code names them as
 * Telemetry.Vehicle, Telemetry.TransmissionReason and so on. Most of them take implicit values
 * counted from zero in declaration order, so moving or inserting a member renumbers every member
 * after it. Information, Accelerometer and the later part of TransmissionReason fix their numbers
 * explicitly instead. Display text, mostly Portuguese, sits in Description attributes from
 * System.ComponentModel and is read through reflection. Several enums, and a few single members,
 * carry no such attribute at all.
 */
namespace _torveRen.Common.Enumerator;

using System.ComponentModel;

/// <summary>
/// Only a container: it declares no fields, properties or methods, so an instance would hold
/// nothing, and each nested enum is public so it can be reached through this class name.
/// </summary>
public class Telemetry
{
    /// <summary>
    /// Backed by short with no explicit values, so the 26 members run from 0 for the first line to
    /// 25 for the last. A number saved from this enum maps back to the same model only while this
    /// order is kept, so new models go at the end. There are no Description attributes, so any
    /// display text comes from the member names themselves.
    /// </summary>
    public enum Vehicle : short
    {
        /// <summary>
        /// Value 0, which is also default(Vehicle), so an unset Vehicle field reads as this first
        /// model rather than as a missing value.
        /// </summary>
        FIAT_STRADA,

        FIAT_ARGO,

        FIAT_DOBLO,

        FIAT_UNO,

        FIAT_FIORINO,

        FIAT_DUCATO,

        CHEVROLET_SPIN,

        CHEVROLET_S10,

        PEUGEOT_EXPERT,

        MITSUBISHI_L200,

        TOYOTA_HILUX,

        NISSAN_FRONTIER,

        VOLKSWAGEN_SAVEIRO,

        VOLKSWAGEN_GOL,

        VOLKSWAGEN_AMAROK,

        VOLKSWAGEN_CONSTELLATION,

        RENAULT_DUSTER,

        RENAULT_OROCH,

        SCANIA_R440,

        SCANIA_R460,

        SCANIA_R500,

        MERCEDES_ATEGO,

        MERCEDES_SPRINTER,

        MERCEDES_AXOR,

        MERCEDES_ACCELO,

        /// <summary>
        /// Last member, value 25; a model appended after it would get 26.
        /// </summary>
        JEEP_RENEGADE
    };

    /// <summary>
    /// A short backing type holds every value used here, up to 170. Each member's Description
    /// attribute carries the Portuguese text shown to users, read through System.ComponentModel.
    /// </summary>
    public enum TransmissionReason : short
    {
        /// <summary>
        /// Set to 0 explicitly, and 0 is also the enum default, so an unset reason shows the
        /// unknown-reason text. The implicit numbering of the members below counts up from here.
        /// </summary>
        [Description("MOTIVO DESCONHECIDO")]
        NONE = 0,

        /// <summary>
        /// Implicit value 1, and each later member without an initializer adds one. For example,
        /// IGNITION_OFF is 2, POSITION_TIME_MOVING is 3 and MAX_SPEED_EXCEEDED is 5.
        /// </summary>
        [Description("IGNIÇÃO LIGADA")]
        IGNITION_ON,

        [Description("IGNIÇÃO DESLIGADA")]
        IGNITION_OFF,

        [Description("POSICIONAMENTO POR TEMPO")]
        POSITION_TIME_MOVING,

        [Description("POSICIONAMENTO EM MODO SLEEP")]
        POSITION_TIME_SLEEP,

        [Description("VELOCIDADE MÁXIMA EXCEDIDA")]
        MAX_SPEED_EXCEEDED,

        [Description("RETORNO A VELOCIDADE NORMAL")]
        NORMAL_SPEED_RETURN,

        [Description("VELOCIDADE MÁXIMA NA CHUVA EXCEDIDA")]
        MAX_SPEED_RAIN_EXCEEDED,

        [Description("RETORNO A VELOCIDADE NORMAL NA CHUVA")]
        NORMAL_SPEED_RAIN_RETURN,

        [Description("RPM MÁXIMO EXCEDIDO")]
        MAX_RPM_EXCEEDED,

        [Description("RETORNO AO RPM NORMAL")]
        NORMAL_RPM_RETURN,

        /// <summary>
        /// Value 11. It shares the text ACELERAÇÃO with CRITICAL_ACCELERATION at 87, so the
        /// description alone cannot tell which one a value came from. The same holds for
        /// HARSH_BRAKING at 12 against CRITICAL_BRAKING at 88, and SHARP_CURVE at 13 against
        /// CRITICAL_CURVE at 89.
        /// </summary>
        [Description("ACELERAÇÃO")]
        HARSH_ACCELERATION,

        [Description("FRENAGEM")]
        HARSH_BRAKING,

        [Description("CURVA")]
        SHARP_CURVE,

        [Description("COLISÃO")]
        BUMP,

        [Description("BATIDA")]
        CRASH,

        [Description("RECONSTRUÇÃO DE ROTA")]
        ROUTE_RECONSTRUCTION,

        [Description("PÂNICO LIGADO")]
        PANIC_ON,

        [Description("PÂNICO DESLIGADO")]
        PANIC_OFF,

        [Description("JAMMING LIGADO")]
        JAMMING_ON,

        [Description("JAMMING DESLIGADO")]
        JAMMING_OFF,

        [Description("REQUISIÇÃO DE POSIÇÃO")]
        POSITION_REQUESTED,

        [Description("FALHA NA ALIMENTAÇÃO EXTERNA")]
        EXTERNAL_POWER_FAIL,

        [Description("ALIMENTAÇÃO EXTERNA OK")]
        EXTERNAL_POWER_OK,

        /// <summary>
        /// Values 25 to 28 cover driver and passenger identification. LOGIN_DRIVER is 25,
        /// LOGOUT_DRIVER 26, TIMEOUT_DRIVER 27 and LOGIN_PASSENGER 28, counted on from NONE.
        /// </summary>
        [Description("IDENTIFICAÇÃO DO MOTORISTA")]
        LOGIN_DRIVER,

        [Description("LOGOUT DO MOTORISTA")]
        LOGOUT_DRIVER,

        [Description("TIMEOUT DE IDENTIFICAÇÃO DO MOTORISTA")]
        TIMEOUT_DRIVER,

        [Description("IDENTIFICAÇÃO DO PASSAGEIRO")]
        LOGIN_PASSENGER,

        [Description("TEMPERATURA DO SENSOR")]
        TEMPERATURE_SENSOR,

        [Description("MACRO")]
        MACRO,

        [Description("INÍCIO DE JORNADA")]
        JOURNEY_START,

        [Description("FIM DE JORNADA")]
        JOURNEY_END,

        [Description("INÍCIO DE REFEIÇÃO")]
        MEAL_START,

        [Description("FIM DE REFEIÇÃO")]
        MEAL_END,

        [Description("INÍCIO DE ESPERA")]
        WAIT_START,

        [Description("FIM DE ESPERA")]
        WAIT_END,

        [Description("INÍCIO DE MANOBRA")]
        MANEUVER_START,

        [Description("FIM DE MANOBRA")]
        MANEUVER_END,

        [Description("INÍCIO DE DESCANSO TEMPO DE DIREÇÃO")]
        REST_START,

        [Description("FIM DE DESCANSO TEMPO DE DIREÇÃO")]
        REST_END,

        [Description("FADIGA LEVE")]
        SOMNOLENCE_LIGHT,

        [Description("FADIGA PESADA")]
        SOMNOLENCE_DEEP,

        [Description("DISTRAÇÃO")]
        NOT_LOOKING_FORWARD,

        [Description("FALHA DE RECONHECIMENTO")]
        FACE_DEVIATION,

        [Description("USO DE CIGARRO")]
        CIGARETTE,

        [Description("USO DE CELULAR")]
        CELLPHONE,

        /// <summary>
        /// Value 46, and its description is identical to that of START_EXCEED_SPEED at 90. Turning
        /// this text back into a member would therefore find two candidates.
        /// </summary>
        [Description("INICIO DE VELOCIDADE EXCEDIDA")]
        MAX_SPEED_EXCEEDED_EA,

        [Description("INICIO DE MOTOR OCIOSO")]
        START_IDLING,

        [Description("MOVENDO")]
        STOP_TO_MOVING,

        [Description("PARADO")]
        MOVING_TO_STOP,

        [Description("FIM DE MOTOR OCIOSO")]
        STOP_IDLING,

        [Description("TOLERANCIA DE MOTOR OCIOSO")]
        TOLERANCE_IDLING,

        [Description("EQUIPAMENTO DESLIGADO")]
        DEVICE_POWER_OFF,

        [Description("EQUIPAMENTO LIGADO")]
        DEVICE_POWER_ON,

        [Description("POSICIONAMENTO EM MODO JAMMER")]
        POSITION_TIME_JAMMER,

        [Description("POSICIONAMENTO EM MODO PANICO")]
        POSITION_TIME_PANIC,

        [Description("POSICIONAMENTO POR BATERIA INTERNA")]
        POSITION_TIME_BATTERY,

        [Description("POSICIONAMENTO POR ACELEROMETRO")]
        POSITION_TIME_ACCELEROMETER,

        [Description("PACOTE LORA")]
        LORA_DATA,

        [Description("TEMPERATURA ALTA")]
        HIGH_TEMPERATURE,

        [Description("MUDANÇA DE DIREÇÃO")]
        DIRECTION_CHANGED,

        [Description("POSICIONAMENTO POR DISTANCIA")]
        DISTANCE_THRESHOLD,

        [Description("FALHA DE BATERIA")]
        BATTERY_FAIL,

        [Description("BATERIA OK")]
        BATTERY_OK,

        [Description("BATERIA BAIXA")]
        BATTERY_LOW,

        [Description("SAÍDA 1 MAXIO ALTERADA")]
        MAXIO_OUTPUT_1,

        [Description("SAÍDA 2 MAXIO ALTERADA")]
        MAXIO_OUTPUT_2,

        [Description("SAÍDA 1 ALTERADA")]
        OUTPUT_1,

        [Description("SAÍDA 2 ALTERADA")]
        OUTPUT_2,

        [Description("TDI/TCOM")]
        TDI,

        [Description("TEMPO MÁXIMO EM PONTO NEUTRO EXCEDIDO")]
        SPEED_ON_NEUTRAL_EXCESS,

        [Description("FIM DE TEMPO EM PONTO NEUTRO")]
        NORMAL_SPEED_ON_NEUTRAL_RETURN,

        [Description("TEMPO DE MOTOR OCIOSO EXCEDIDO")]
        STOPPED_EXCESS_EA,

        [Description("")]
        TOWING_START,

        [Description("")]
        TOWING_STOP,

        [Description("MOTORISTA NÃO IDENTIFICADO")]
        DRIVER_NOT_IDENTIFIED,

        [Description("MOTORISTA NÃO CADASTRADO")]
        DRIVER_NOT_AUTHENTICATED,

        /// <summary>
        /// Value 77, with the same text as NORMAL_SPEED_RETURN at 6. Like the other shared
        /// descriptions, a text-to-value lookup cannot tell the two apart.
        /// </summary>
        [Description("RETORNO A VELOCIDADE NORMAL")]
        NORMAL_SPEED_RETURN_EA,

        [Description("COMANDO SERIAL CONFIRMADO")]
        SERIAL_COMMAND,

        [Description("GPS FIXO")]
        GPS_FIX,

        [Description("GPS PERDIDO")]
        GPS_LOST,

        [Description("TEMPERATURA MÁXIMA DO MOTOR EXCEDIDA")]
        ENGINE_TEMPERATURE_EXCEEDED,

        [Description("RETORNO A TEMPERATURA NORMAL DO MOTOR")]
        NORMAL_ENGINE_TEMPERATURE_RETURN,

        [Description("DIAGNOSTICO CAN BUS")]
        DIAGNOSTICS,

        [Description("ISCA VIOLADO")]
        PACKAGE_OPEN,

        [Description("TEMPERATURA DO SENSOR EXCEDIDA")]
        BOX_TEMPERATURE_EXCEEDED,

        [Description("IMOBILIZADOR DESATIVADO")]
        IMMOBILIZER,

        /// <summary>
        /// CRITICAL_ACCELERATION, CRITICAL_BRAKING and CRITICAL_CURVE are 87, 88 and 89 here. The
        /// Accelerometer enum below has members with the same names but the values 560, -560 and
        /// 600. Casting a number from one enum to the other therefore does not carry the meaning
        /// across; only the names match.
        /// </summary>
        [Description("ACELERAÇÃO")]
        CRITICAL_ACCELERATION,

        [Description("FRENAGEM")]
        CRITICAL_BRAKING,

        [Description("CURVA")]
        CRITICAL_CURVE,

        [Description("INICIO DE VELOCIDADE EXCEDIDA")]
        START_EXCEED_SPEED,

        /// <summary>
        /// Value 90 falls on START_EXCEED_SPEED just above, so this member is 91, and the two
        /// tolerance members after it are 92 and 93.
        /// </summary>
        [Description("")]
        EVENT_FREE,

        [Description("TOLERANCIA DE VELOCIDADE EXCEDIDA")]
        TOLERANCE_SPEED_EXCEED,

        [Description("RETORNO DE TOLERANCIA DE VELOCIDADE EXCEDIDA")]
        TOLERANCE_SPEED_NORMAL,

        [Description("DENTRO DA AREA EMBARCADA")]
        EMBEDDED_AREA_IN,

        [Description("FORA DA AREA EMBARCADA")]
        EMBEDDED_AREA_OUT,

        [Description("POSICIONAMENTO POR VIA")]
        POSITION_BY_ROAD,

        [Description("BLOQUEADO POR PERIODO PERMITIDO")]
        BLOCKED_BY_PERIOD,

        [Description("DESBLOQUEADO POR PERIODO PERMITIDO")]
        UNBLOKED_BY_PERIOD,

        [Description("LEITURA DE FW CORRETA")]
        CORRECT_FW_TEST,

        [Description("TIMEOUT LEITURA DE FW")]
        TIMEOUT_FW_TEST,

        [Description("LEITURA DO CARTÃO CORRETA")]
        CORRECT_ID_TEST,

        [Description("LEITURA DO CARTÃO INCORRETA")]
        INCORRECT_ID_TEST,

        [Description("TIMEOUT DE LEITURA")]
        TIMEOUT_ID_TEST,

        [Description("FALHA NO TESTE")]
        FAIL_ID_TEST,

        [Description("TESTE FINALIZADO")]
        FINISHED_ID_TEST,

        [Description("POSICIONAMENTO EM VELOCIDADE EXCEDIDA")]
        POSITION_SPEED_EXCEED,

        [Description("NIVEL DE TANQUE BAIXO")]
        LOW_FUEL_LVL,

        [Description("NIVEL DE ARLA BAIXO")]
        LOW_ADBLUE_LVL,

        [Description("ABASTECIMENTO")]
        SUPPLY,

        [Description("PONTO NEUTRO")]
        NEUTRAL_POINT_EXCEED,

        [Description("RETORNO DE PONTO NEUTRO")]
        NEUTRAL_POINT_RETURN,

        [Description("MOTOR DESLIGADO APÓS PARAR")]
        ENGINE_OFF_TOLERANCE_AFTER_STOP,

        [Description("KICKDOWN")]
        KICKDOWN,

        [Description("")]
        TEMPERATURE_MAX_1,

        [Description("")]
        TEMPERATURE_MAX_2,

        [Description("")]
        TEMPERATURE_MIN_1,

        [Description("")]
        TEMPERATURE_MIN_2,

        [Description("VEÍCULO SAIU DA PISTA")]
        LANE_DEPARTURE,

        [Description("VEÍCULO ESTÁ MUITO PRÓXIMO DO VEÍCULO DA FRENTE")]
        VEHICLE_TOO_CLOSE,

        [Description("VEÍCULO COLIDIU COM PEDESTRE")]
        PEDESTRIAN_COLLISION,

        [Description("VEÍCULO ESTÁ MUDANDO DE PISTA FREQUENTEMENTE")]
        FREQUENT_LANE_CHANGE,

        [Description("COLISÃO FRONTAL")]
        FORWARD_COLLISION,

        [Description("CARTÃO DE MEMÓRIA REMOVIDO")]
        SD_CARD_REMOVED,

        [Description("CARTÃO DE MEMÓRIA INSERIDO")]
        SD_CARD_MOUNTED,

        /// <summary>
        /// Last implicitly numbered member, value 125. A member inserted anywhere above shifts this
        /// and every later implicit value up by one. Appending members here would fill 126 to 149,
        /// and the 25th would land on 150 beside the next explicit member; C# accepts such a
        /// duplicate without an error.
        /// </summary>
        [Description("QUEDA DE NIVEL DE TANQUE")]
        FUEL_LVL_DROP,

        /// <summary>
        /// Numbering restarts explicitly at 150, leaving 126 to 149 unused. From here on each value
        /// is written out, so these numbers stay fixed even if members above are added or moved.
        /// </summary>
        [Description("ECU INICIANDO")]
        XIRGO_AWAKENING_EVENT = 150,

        [Description("ECU PRONTA PARA ADORMECER")]
        XIRGO_READY_TO_SLEEP_EVENT = 151,

        [Description("MÁQUINA PARADA COM A IGNIÇÃO LIGADA")]
        MACHINE_IN_IDLE_EVENT = 152,

        [Description("MÁQUINA ESTÁ SE DESLOCANDO")]
        MACHINE_DISLOCATING_EVENT = 153,

        [Description("MÁQUINA ESTÁ SENDO DESLOCADA/TRANSPORTADA")]
        MACHINE_BEING_DISLOCATED_EVENT = 154,

        [Description("MÁQUINA ESTÁ TRABALHANDO")]
        MACHINE_WORKING_EVENT = 155,

        [Description("MÁQUINA APENAS EM MEIA CHAVE")]
        MACHINE_ACCESSORY_KEY_EVENT = 156,

        [Description("MÁQUINA FOI DESLIGADA")]
        MACHINE_TURNED_OFF = 157,

        /// <summary>
        /// 158 and 159 are skipped, so this member starts again at 160. Every value up to 170 is
        /// then used in turn.
        /// </summary>
        [Description("ECU ENVIOU PACOTES OFFLINE P/ BRIDGE")]
        XIRGO_READY_SINC_MEMO_PACKS_EVENT = 160,

        [Description("ECU RECONECTANDO A REDE")]
        GALILEO_HEAD_PACK_EVENT = 161,

        [Description("MODO DEBUG ATIVO")]
        DEBUG_MODE_ACTIVE = 162,

        [Description("ALERTA IDENTIFICADO NA REDE CAN")]
        CAN_ALERT = 163,

        [Description("ALERTA REDSTOP IDENTIFICADO NA REDE CAN")]
        CAN_ALERT_STOP = 164,

        [Description("MÁQUINA COM CHAVE AUXILIAR LIGADA")]
        MACHINE_AUXILIARY_KEY_ON_EVENT = 165,

        [Description("POSIÇÃO ACEITA PELO SERVIÇO DE POSIÇÃO, MAS REJEITADA PELA PLATAFORMA GTM")]
        POSITION_ACCEPTED_BY_POSITION_SERVICE_BUT_REJECTED_BY_GTM_PLATFORM = 166,

        [Description("FALHA NO PROCESSAMENTO DA POSIÇÃO")]
        POSITION_PROCESSING_FAILURE = 167,

        [Description("POSIÇÃO FORA DA ÁREA DE COBERTURA")]
        POSITION_OUTSIDE_COVERAGE_AREA = 168,

        [Description("POSIÇÃO AINDA NÃO PRONTA")]
        POSITION_NOT_YET_READY = 169,

        /// <summary>
        /// Highest value in the enum; all members from 150 on are written out, so none of them
        /// moves when the implicit part above changes.
        /// </summary>
        [Description("POSIÇÃO ACEITA")]
        POSITION_ACCEPTED = 170
    };

    /// <summary>
    /// Backed by int and given explicit values only, so the number of each member is its content
    /// and reordering the lines changes nothing. There are no Description attributes here.
    /// </summary>
    public enum Accelerometer
    {
        CRITICAL_ACCELERATION = 560,
        CRITICAL_CURVE = 600,
        /// <summary>
        /// The same magnitude as CRITICAL_ACCELERATION with the opposite sign. An int-backed enum
        /// holds negative values directly, so this compares below the other two.
        /// </summary>
        CRITICAL_BRAKING = -560
    };

    /// <summary>
    /// Every member has an explicit value from 0 to 90 with no gaps or repeats, so reordering lines
    /// leaves the numbers unchanged. A new member needs its own unused number, such as 91; reusing
    /// one would make two names share a value.
    /// </summary>
    public enum Information
    {
        /// <summary>
        /// The display text is just Yaw, shorter than the member name, so text shown from the
        /// attribute differs from the identifier.
        /// </summary>
        [Description("Yaw")]
        YawCompassBearing = 0,
        /// <summary>
        /// Pitch and the Gps member after it are the only members of this enum without a
        /// Description attribute. Code reading the attribute finds none for values 1 and 2.
        /// </summary>
        Pitch = 1,
        Gps = 2,
        [Description("Velocidade")]
        Speed = 3,
        [Description("Rpm")]
        Rpm = 4,
        [Description("Odômetro")]
        Odometer = 5,
        [Description("Torque do motor")]
        EngineLoad = 6,
        [Description("Pressão do coletor de ar de admissão")]
        IntakeManifoldAbsolutePressure = 7,
        [Description("Temperatura do coletor de ar de admissão")]
        IntakeManifoldTemperature = 8,
        [Description("Vazão do ar de admissão")]
        IntakeAirFlow = 9,
        [Description("Temperatura do ar de admissão")]
        IntakeAirTemperature = 10,
        [Description("Temperatura do fluído de transmissão")]
        TransmissionFluidTemperature = 11,
        [Description("Temperatura ambiente")]
        AmbientAirTemperature = 12,
        [Description("Pressão barométrica")]
        BarometricPressure = 13,
        [Description("Pressão do turbo")]
        EngineTurboPressure = 14,
        [Description("Pressão do óleo")]
        EngineOilPressure = 15,
        [Description("Temperatura do Óleo")]
        EngineOilTemperature = 16,
        [Description("Temperatura do Motor")]
        EngineCoolantTemperature = 17,
        [Description("Tensão do sensor Temperatura do arrefecimento")]
        EngineCoolantTemperatureSensorVoltage = 18,
        [Description("Posição do pedal do acelerador")]
        GasPedalPosition = 19,
        [Description("Consumo instantâneo")]
        EngineFuelRate = 20,
        [Description("Consumo total")]
        EngineTotalFuelUsed = 21,
        [Description("Consumo total na viagem")]
        EngineTripFuelConsumed = 22,
        [Description("Nível do tanque arla")]
        AdBlueLevel = 23,
        /// <summary>
        /// FuelLevelOne at 24 and FuelLevelTwo at 25 are separate entries, and the second differs
        /// in its description only by the trailing 2.
        /// </summary>
        [Description("Nível de combustível")]
        FuelLevelOne = 24,
        [Description("Nível de combustível 2")]
        FuelLevelTwo = 25,
        [Description("Tensão da bateria")]
        BatteryVoltage = 26,
        [Description("Horímetro")]
        EngineHourmeter = 27,
        [Description("Horímetro elevador")]
        ElevatorHourmeter = 28,
        [Description("Horímetro trabalho")]
        ImplementHourmeter = 29,
        [Description("Pessão do coletor do turbo")]
        AirCollectorTurboPressure = 30,
        [Description("Restrição do filtro de ar")]
        AirFilterRestriction = 31,
        [Description("Seções")]
        Sections = 32,
        [Description("Área trabalhada")]
        WorkedArea = 33,
        [Description("Taxa de aplicação")]
        ApplicationRate = 34,
        [Description("Alvo taxa de aplicação")]
        SetPointApplicationRate = 35,
        [Description("Porcentagem taxa de aplicação")]
        PercentageApplicationRate = 36,
        [Description("Alvo porcentagem taxa de aplicação")]
        SetPointPercentageApplicationRate = 37,
        [Description("Pressão da aplicação")]
        ApplicationPressure = 38,
        [Description("Alvo pressão da aplicação")]
        SetPointApplicationPressure = 39,
        [Description("Vazão de aplicação")]
        ApplicationFlowRate = 40,
        [Description("Volume total aplicado")]
        ApplicationTotalVolume = 41,
        [Description("Volume restante no tanque")]
        ActualApplicationTankVolume = 42,
        [Description("Performance de trabalho")]
        WorkedAreaPerformance = 43,
        [Description("Largura de trabalho")]
        WorkingWidth = 44,
        [Description("Comprimento de trabalho")]
        WorkingLength = 45,
        [Description("Frequência instantânia do fluxômetro")]
        FlowmeterInstantaneousFreq = 46,
        [Description("Frequência média do fluxômetro")]
        FlowmeterAverageFreq = 47,
        [Description("Pressão de corte")]
        CuttingPressure = 48,
        [Description("Altura de corte")]
        CuttingHeight = 49,
        [Description("Rotação do picador")]
        SlicerRpm = 50,
        [Description("Rotação do espalhador")]
        SpreaderRpm = 51,
        [Description("Rotação do elevador")]
        ElevatorRpm = 52,
        [Description("Rotação do exaustor primário")]
        PrimeExaustRpm = 53,
        [Description("Código de erro DM1")]
        DiagnosticMessage = 54,
        [Description("Lâmpada")]
        Headlights = 55,
        [Description("Freio motor")]
        EngineBrake = 56,
        [Description("Freio de mão")]
        ParkingBrake = 57,
        [Description("Distância do ultrassonico")]
        UltrassonicDistanceTwo = 58,
        /// <summary>
        /// Values 59 to 67 form the seeding group, from SeedRate through SeedCve.
        /// </summary>
        [Description("Taxa de Semeadura")]
        SeedRate = 59,
        [Description("População de sementes")]
        SeedPopulation = 60,
        [Description("Singulação de sementes")]
        SeedSingulation = 61,
        [Description("Pulos de sementes")]
        SeedSkips = 62,
        [Description("Múltiplos de sementes")]
        SeedDoubles = 63,
        [Description("Qualidade de plantio")]
        SeedQuality = 64,
        [Description("Densidade de sementes")]
        SeedDensity = 65,
        [Description("Espaçamento entre sementes")]
        SeedSpacing = 66,
        [Description("Velocidade de emergência de sementes")]
        SeedCve = 67,
        /// <summary>
        /// Values 68 to 77 form the harvesting group, which ends with the three opening
        /// measurements for the sieves and concave.
        /// </summary>
        [Description("Produção")]
        HarvestingYield = 68,
        [Description("Desempenho total")]
        HarvestingPerformance = 69,
        [Description("Desempenho da área")]
        HarvestingAreaPerformance = 70,
        [Description("Umidade do grão")]
        GrainMoisture = 71,
        [Description("Elevação da plataforma")]
        HarvesterPlatformElevation = 72,
        [Description("Total de kg colhidos")]
        TotalHarvestedWeight = 73,
        [Description("Kg colhidos por polígono")]
        ActualHarvestedWeight = 74,
        [Description("Abertura de peneira superior")]
        HarvesterTopSieveOpening = 75,
        [Description("Abertura de peneira inferior")]
        HarvesterLowerSieveOpening = 76,
        [Description("Abertura do côncavo")]
        HarvesterConcaveOpening = 77,
        [Description("Pressão - Vácuo")]
        VacuumPressure = 78,
        [Description("Rpm da esteira")]
        MatRpm = 79,
        [Description("Volume no reservatório")]
        ActualApplicationVesselWeight = 80,
        [Description("Pressão Injetor")]
        InjectorPressure = 81,
        [Description("Temp. Óleo Hidráulico")]
        HydraulicOilTemperature = 82,
        [Description("Altura da Plataforma")]
        PlatformElevationPercent = 83,
        [Description("Inclinação Lateral (Tilt)")]
        Tilt = 84,
        [Description("Pressão do Picador")]
        ChopperPressure = 85,
        [Description("Nível do Óleo Hidráulico")]
        HydraulicOilLevel = 86,
        [Description("Temperatura da Caixa de Bombas")]
        PumpBoxTemperature = 87,
        [Description("Grau de Reversão de Sentido")]
        ReverseDriveDegree = 88,
        [Description("Pressão do motor hidrostático lado A (Ma)")]
        MaPressure = 89,
        [Description("Pressão do motor hidrostático lado B (Mb)")]
        MbPressure = 90
    };

    /// <summary>
    /// Implicit int values in declaration order: IGNITION is 0, BUTTON 1 and SENSOR 2, also with no
    /// Description attributes.
    /// </summary>
    public enum Input
    {
        IGNITION,
        BUTTON,
        SENSOR
    };

    /// <summary>
    /// BUZZER is 0 and BLOCKER is 1, taken from declaration order, so a new output added above
    /// BLOCKER would change BLOCKER's value.
    /// </summary>
    public enum Output
    {
        BUZZER,
        BLOCKER
    };

    /// <summary>
    /// Values 0 to 7 in declaration order, from GSM at 0 to LTE_CAT_NB1 at 7. Each Description
    /// gives the display form of the member name.
    /// </summary>
    public enum Network
    {
        [Description("GSM")]
        GSM,

        [Description("LORA")]
        LORA,

        [Description("WIFI")]
        WIFI,

        [Description("BLE")]
        BLE,

        [Description("SAT")]
        SAT,

        /// <summary>
        /// A C# identifier cannot start with a digit, so the member name carries a leading
        /// underscore. Its Description supplies 4G as the display text, and its value is 5.
        /// </summary>
        [Description("4G")]
        _4G,

        /// <summary>
        /// Value 6; the Description replaces the underscores with spaces. LTE_CAT_NB1 below follows
        /// the same pattern at 7.
        /// </summary>
        [Description("LTE CAT M1")]
        LTE_CAT_M1,

        [Description("LTE CAT NB1")]
        LTE_CAT_NB1
    };

    /// <summary>
    /// SERVER is 0 and HUB is 1. Their Descriptions give mixed-case text for the upper-case member
    /// names.
    /// </summary>
    public enum Path
    {
        [Description("Server")]
        SERVER,
        [Description("Hub")]
        HUB
    };
}
