/*
 * Holds one reading of vehicle and machine telemetry as a flat set of optional values, with
 * road-vehicle, harvester, sprayer, planter and forklift fields side by side in one class. Apart
 * from one computed property it has no behavior: each value is an auto-property that other code
 * sets, and the MongoDB BSON serializer maps it to a document element. Every stored member carries
 * BsonIgnoreIfNull, so a value that was not reported stays null and is left out of the document
 * rather than written as zero. The Description attributes hold a Portuguese label, unit and
 * aggregation (instant, average, maximum), and nothing in the class enforces them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Data.General;
using _torveRen.Common.Utilities;

using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Serializable only serves runtime serializers that look for it; the BSON attributes on the
    /// members drive the MongoDB mapping.
    /// </summary>
    [Serializable]
    public class DeviceCanBus
    {
        /// <summary>
        /// Null and zero differ here: null means no odometer was reported and BsonIgnoreIfNull
        /// drops the element, while 0 is written as a real reading.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("ODÔMETRO TOTAL ABSOLUTO | KM, INSTANTÂNEO")]
        public double? Odometer { get; set; }

        /// <summary>
        /// Counted in minutes per its description, so 90 reads as 1.5 hours; as an int it holds
        /// whole minutes only.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("HORÍMETRO TOTAL ABSOLUTO | MINUTOS | INSTANTÂNEO")]
        public int? Hourmeter { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE | KM/H | INSTANTÂNEO")]
        public double? Speed { get; set; }

        /// <summary>
        /// Instant, average and maximum forms of a reading are separate nullable properties, here
        /// and for rpm, oil pressure, oil temperature and coolant temperature, so each can be
        /// present or absent on its own.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("VELOCIDADE REGISTRADA PELO TACÓGRAFO | KM/H | MÉDIA")]
        public double? SpeedAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE REGISTRADA PELO TACÓGRAFO | KM/H | MÁXIMA")]
        public double? SpeedMax { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE DE ROTAÇÃO DO MOTOR | RPM | INSTANTÂNEO")]
        public int? Rpm { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE DE ROTAÇÃO DO MOTOR | RPM | MÉDIA")]
        public int? RpmAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE DE ROTAÇÃO DO MOTOR | RPM | MÁXIMA")]
        public int? RpmMax { get; set; }

        /// <summary>
        /// Tenths of a litre per its description: a stored 12345 stands for 1234.5 L.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("COMBUSTÍVEL TOTAL USADO DURANTE A VIDA DO VEÍCULO | DÉCIMOS DE LITRO | INSTANTÂNEO")]
        public double? FuelTotal { get; set; }

        [BsonIgnoreIfNull]
        [Description("VOLUME DE COMBUSTÍVEL NO TANQUE | PORCENTAGEM | INSTANTÂNEO")]
        public int? FuelLevel { get; set; }

        /// <summary>
        /// FuelLevel2 has the same label as FuelLevel, so the description alone does not tell the
        /// two apart.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("VOLUME DE COMBUSTÍVEL NO TANQUE | PORCENTAGEM | INSTANTÂNEO")]
        public int? FuelLevel2 { get; set; }

        /// <summary>
        /// The description gives the raw encoding of two bytes at 0.01 L/h per bit, so a raw count
        /// of 1500 reads as 15 L/h.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("CONSUMO INSTANTANEO ( (0,01 L/h) /bit)(2 BYTES)")]
        public double? InstantFuel { get; set; }

        /// <summary>
        /// Raw byte at 1 °C per bit with a -40 °C offset: raw 100 reads 60 °C and raw 0 reads -40
        /// °C.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TEMPERATURA ADMISSÃO AR (1°C / bit, offset -40°C)(1 BYTE)")]
        public int? AirAdmissionTemperature { get; set; }

        /// <summary>
        /// Kilopascals, divided by 100 for bar per its description: 350 reads as 3.5 bar.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("PRESSÃO DO ÓLEO NO SISTEMA DE LUBRIFICACAO DO MOTOR DADO PELA BOMBA DE ÓLEO " +
                     "| KPA (PARA BAR DIVIDIR POR 100) | INSTANTÂNEO")]
        public int? OilPressure { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO DO ÓLEO NO SISTEMA DE LUBRIFICACAO DO MOTOR DADO PELA BOMBA DE ÓLEO " +
                     "| KPA (PARA BAR DIVIDIR POR 100) | MÉDIA")]
        public int? OilPressureAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO DO ÓLEO NO SISTEMA DE LUBRIFICACAO DO MOTOR DADO PELA BOMBA DE ÓLEO " +
                     "| KPA (PARA BAR DIVIDIR POR 100) | MÁXIMA")]
        public int? OilPressureMax { get; set; }

        /// <summary>
        /// The instant oil temperature is a double, but its average and maximum below are int, so
        /// the aggregates carry no fractional part.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO ÓLEO LUBRIFICANTE DO MOTOR | °C | INSTANTÂNEO")]
        public double? OilTemperature { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO ÓLEO LUBRIFICANTE DO MOTOR | °C | MÉDIA")]
        public int? OilTemperatureAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO ÓLEO LUBRIFICANTE DO MOTOR | °C | MÁXIMA")]
        public int? OilTemperatureMax { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO LÍQUIDO DE ARREFECIMENTO DO MOTOR | °C | INSTANTÂNEO")]
        public int? RadiatorTemperature { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO LÍQUIDO DE ARREFECIMENTO DO MOTOR | °C | MÉDIA")]
        public int? RadiatorTemperatureAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO LÍQUIDO DE ARREFECIMENTO DO MOTOR | °C | MÁXIMA")]
        public int? RadiatorTemperatureMax { get; set; }

        /// <summary>
        /// A counter, unlike the bool ParkingBreak further down, which holds the current state.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("STATUS DO FREIO DE ESTACIONAMENTO | NUMERICO | CONTADOR")]
        public int? ParkingBreakCount { get; set; }

        /// <summary>
        /// Share of time the parking brake was applied, as a whole percentage.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("STATUS DO FREIO DE ESTACIONAMENTO | % | PORCENTAGEM DE TEMPO ACIONADO")]
        public int? ParkingBreakTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("POSIÇÃO DO PEDAL DE FREIO | % | MÁXIMA(TEMPO RELATIVO)")]
        public int? BreakPedalPositionMax { get; set; }

        [BsonIgnoreIfNull]
        [Description("POSIÇÃO DO PEDAL DE ACELERADOR | % | MEDIA")]
        public int? AceleratorPedalPositionAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("POSIÇÃO DO PEDAL DE ACELERADOR | % | MÁXIMA(TEMPO RELATIVO)")]
        public int? AceleratorPedalPositionMax { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO AR NO INTERIOR DA CABINE DO MOTORISTA | °C | INSTANTÂNEO")]
        public double? CabinTemperature { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO AR NO EXTERIOR DO VEÍCULO | °C | INSTANTÂNEO")]
        public double? AmbientTemperature { get; set; }

        /// <summary>
        /// A coded state rather than a bool: 0 off, 1 half, 2 low, 3 high per its description;
        /// Headlights further down is a separate on/off bool.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("STATUS DAS LUZES FRONTAIS DO VEÍCULO | STATUS (0=DESLIGADA, 1=MEIA, 2=BAIXA, 3=ALTA)")]
        public int? Lamp { get; set; }

        /// <summary>
        /// Wiper state as 0 off and 1 on per its description; RainCount and RainTime share the
        /// wiper label, and WindShieldWipers further down is a bool with a matching label.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("STATUS DO LIMPADOR DE PARA-BRISA | STATUS (0=DESLIGADO, 1=LIGADO)")]
        public int? Rain { get; set; }

        [BsonIgnoreIfNull]
        [Description("STATUS DO LIMPADOR DE PARA-BRISA")]
        public int? RainCount { get; set; }

        [BsonIgnoreIfNull]
        [Description("STATUS DO LIMPADOR DE PARA-BRISA | %")]
        public double? RainTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("STATUS DO ELEVADOR")]
        public int? ElevatorStatus { get; set; }

        /// <summary>
        /// Opposite sense from DoorClosed below: here 1 means open, while DoorClosed true means
        /// closed.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("STATUS DAS PORTAS DO VEÍCULO | STATUS (0=FECHADAS, 1=ABERTAS)")]
        public int? Door { get; set; }

        [BsonIgnoreIfNull]
        [Description("PESO APROXIMADO DO SEGUNDO EIXO")]
        public double? Axis2 { get; set; }

        [BsonIgnoreIfNull]
        [Description("PESO APROXIMADO DO TERCEIRO EIXO")]
        public double? Axis3 { get; set; }

        /// <summary>
        /// A string, so BsonIgnoreIfNull omits only null; an empty string is still written.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("MARCHA ATUAL")]
        public string Gear { get; set; }

        /// <summary>
        /// Time in neutral, counted in whole seconds.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TEMPO EM BANGUELA | SEGUNDOS")]
        public int? NeutralPoint { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO DO TURBO | KPA")]
        public int? TurboPressure { get; set; }

        [BsonIgnoreIfNull]
        [Description("CARGA DA BATERIA (EMPILHADEIRA ELETRICA) | %")]
        public int? BatteryCharge { get; set; }

        [BsonIgnoreIfNull]
        [Description("Nº DE ACELERAÇÃO BRUTA")]
        public int? TotalAbruptAcceleration { get; set; }

        [BsonIgnoreIfNull]
        [Description("Nº DE FRENAGEM BRUTA")]
        public int? TotalAbruptDeceleration { get; set; }

        [BsonIgnoreIfNull]
        [Description("TENSÃO DA BATERIA")]
        public double? Power { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DA BATERIA")]
        public double? PowerTemperature { get; set; }

        /// <summary>
        /// Working minutes, kept apart from the total Hourmeter; both count minutes, so 120 is two
        /// hours.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("HORÍMETRO DE TRABALHO ABSOLUTO | MINUTOS")]
        public int? HourmeterWorked { get; set; }

        /// <summary>
        /// Whole kilograms, as an int.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("PESO TOTAL COLHIDO ABSOLUTO | KG")]
        public int? TotalWeightHarvested { get; set; }

        [BsonIgnoreIfNull]
        [Description("UMIDADE DO GRÃO | %")]
        public double? GrainMoisture { get; set; }

        [BsonIgnoreIfNull]
        [Description("SENSOR DE PERDA | 0-92 FAIXA AMARELA, 93-251 FAIXA VERDE, 162-251 FAIXA VERMELHA")]
        public int? GrainLoss { get; set; }

        [BsonIgnoreIfNull]
        [Description("SENSOR DE PERDA | 0-92 FAIXA AMARELA, 93-251 FAIXA VERDE, 162-251 FAIXA VERMELHA")]
        public int? GrainLossAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("ALTURA DA PLATAFORMA DIANTEIRA | CENTIMETROS")]
        public double? PlatformHeight { get; set; }

        [BsonIgnoreIfNull]
        [Description("ALTURA DA PLATAFORMA DIANTEIRA | CENTIMETROS")]
        public double? PlatformHeightAverage { get; set; }

        /// <summary>
        /// Fault codes are held as one string; this class neither splits nor parses them, and an
        /// empty string is still written.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("CÓDIGOS DE FALHA")]
        public string ErrorCode { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO HIDRÁULICA DO CORTE | PCUT | INSTANTÂNEO")]
        public double? CutPressure { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO HIDRÁULICA DO CORTE | PCUT | MÉDIA")]
        public double? CutPressureAverage { get; set; }

        /// <summary>
        /// Obsolete only flags code that refers to the property; it is still serialized and read
        /// like any other member.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("ALTURA DO CORTE DE BASE | METROS | HCUT | INSTANTÂNEO")]
        [Obsolete]
        public double? CutHeight { get; set; }

        [BsonIgnoreIfNull]
        [Description("ALTURA DO CORTE DE BASE | HCUT | MÉDIA")]
        [Obsolete]
        public double? CutHeightAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE DA ESTEIRA | MM/S | ")]
        public double? SpeedX { get; set; }

        [BsonIgnoreIfNull]
        [Description("ROTAÇÃO DO EXTRATOR | RPMX | INSTANTÂNEO")]
        public double? ExtractorRpm { get; set; }

        [BsonIgnoreIfNull]
        [Description("ROTAÇÃO DO EXTRATOR | RPMX | MÉDIA")]
        public double? ExtractorRpmAverage { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        [Description("TEMPERATURA DO HIDRAULICO| THDR| INSTANTÂNEO")]
        public int? HydraulicTemperature { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        [Description("TEMPERATURA DO HIDRAULICO| THDR| MEDIA")]
        public int? HydraulicTemperatureAverage { get; set; }

        /// <summary>
        /// Unlike the two hydraulic temperature properties above, this one is not marked Obsolete.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO HIDRAULICO| THDR| MAXIMA")]
        public int? HydraulicTemperatureAverageMax { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO DE PULVERIZAÇÃO")]
        public double? SprayPressure { get; set; }

        /// <summary>
        /// The Obsolete message points to SprayPressure, but the psi and kPa properties remain
        /// separate members, so nothing here copies their values into SprayPressure.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("PRESSÃO DE PULVERIZAÇÃO (PSI) | ATIVA PARA A MARCA JACTO | PVPP")]
        [Obsolete("Rename to SprayPressure")]
        public double? SprayPressurePsi { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO DE PULVERIZAÇÃO (PSI) | ATIVA PARA A MARCA JACTO | PVPP")]
        [Obsolete("Rename to SprayPressure")]
        public double? SprayPressurePsiAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO DE PULVERIZAÇÃO (KPA) | ATIVA PARA A MARCA JOHN DEERE | PVPK")]
        [Obsolete("Rename to SprayPressure")]
        public double? SprayPressureKpa { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO DE PULVERIZAÇÃO (KPA) | ATIVA PARA A MARCA JOHN DEERE | PVPK")]
        [Obsolete("Rename to SprayPressure")]
        public double? SprayPressureKpaAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("SECTION CUT")]
        public int? SpraySection { get; set; }

        [BsonIgnoreIfNull]
        [Description("VAZÃO DE PULVERIZAÇÃO | LITROS/MINUTO | PVVZ")]
        public double? SprayFlow { get; set; }

        /// <summary>
        /// Marked Obsolete with the message Remove; SprayFlowRate below carries the same flow
        /// label.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("VAZÃO DE PULVERIZAÇÃO | LITROS/MINUTO | PVVZ")]
        [Obsolete("Remove")]
        public double? SprayFlowAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("VOLUME TOTAL DE PULVERIZAÇÃO | LITROS | PVVT")]
        public double? SprayTotalVolume { get; set; }

        [Obsolete]
        [BsonIgnoreIfNull]
        [Description("TAXA DE APLICAÇÃO")]
        public double? SprayRate { get; set; }

        [BsonIgnoreIfNull]
        [Description("VAZÃO DE PULVERIZAÇÃO | LITROS/MINUTO | PVVZ")]
        public double? SprayFlowRate { get; set; }

        [BsonIgnoreIfNull]
        [Description("LINHA 1 DE PULVERIZAÇÃO")]
        public int? SprayLine1 { get; set; }

        [BsonIgnoreIfNull]
        [Description("LINHA 2 DE PULVERIZAÇÃO")]
        public int? SprayLine2 { get; set; }

        /// <summary>
        /// Hundredths of a hectare: 250 stands for 2.5 ha. SprayTotalArea further down is marked
        /// Obsolete in favor of this property.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("ÁREA TOTAL DE PULVERIZAÇÃO | CENTÉSIMO DE HECTÁRE | PVAT | RELATIVO")]
        public double? TotalArea { get; set; }

        /// <summary>
        /// One entry per planter row, keyed by row number with the row's seed total as the value,
        /// per the description. BsonIgnoreIfNull omits the list only when it is null; an empty list
        /// is still written as an empty array.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("THE KEY IS THE ROW NUMBER AND THE VALUE IS THE TOTAL SEEDS")]
        public List<KeyValueData<int, int>> Seed { get; set; }


        /// <summary>
        /// Seeds per second and seeds per metre below are both taken from a single-row sample, per
        /// their descriptions.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("SEED PER SECOND | 1 ROW SAMPLE | INTEGER")]
        public double? SeedFreq { get; set; }

        [BsonIgnoreIfNull]
        [Description("SEED PER METER | 1 ROW SAMPLE | 2 DECIMAL")]
        public double? SeedAvg { get; set; }

        /// <summary>
        /// Weight, SlopeX and SlopeY are described only as generic values, for example for a
        /// forklift.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Generic value, for exemplo for fork-lift")]
        public double? Weight { get; set; }

        [BsonIgnoreIfNull]
        [Description("Generic value, for exemplo for fork-lift")]
        public double? SlopeX { get; set; }

        /// <summary>
        /// Generic value, for exemplo for fork-lift
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Generic value, for exemplo for fork-lift")]
        public double? SlopeY { get; set; }

        /// <summary>
        /// From here on, several members have no Description, so their units and scales are not
        /// recorded in this class.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? Torque { get; set; }

        [BsonIgnoreIfNull]
        public int? AdBlueLvl { get; set; }

        /// <summary>
        /// Position and heading are plain doubles with no Description attribute, so this class does
        /// not fix a unit or datum for them.
        /// </summary>
        [BsonIgnoreIfNull]
        public double? Latitude { get; set; }

        [BsonIgnoreIfNull]
        public double? Altitude { get; set; }

        [BsonIgnoreIfNull]
        public double? Longitude { get; set; }

        [BsonIgnoreIfNull]
        public double? YawCompassBearing { get; set; }

        /// <summary>
        /// These application-rate, width and pressure values are float rather than double, unlike
        /// the older spray properties above.
        /// </summary>
        [BsonIgnoreIfNull]
        public float? ActualSprayingApplicationRate { get; set; }

        [BsonIgnoreIfNull]
        public float? SetpointSprayingApplicationRate { get; set; }

        [BsonIgnoreIfNull]
        public float? ActualWorkingWidth { get; set; }

        [BsonIgnoreIfNull]
        public float? ActualPressure { get; set; }

        [BsonIgnoreIfNull]
        public float? SetpointPressure { get; set; }

        [BsonIgnoreIfNull]
        public float? ActualCondensedSectionsWorkState { get; set; }

        [BsonIgnoreIfNull]
        public double? Pitch { get; set; }

        [BsonIgnoreIfNull]
        public float? BoxerSpeed { get; set; }
        /// <summary>
        /// Marked Obsolete in favor of TotalArea; it is still stored when set.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete("REMOVER substituted to TotalArea")]
        public double? SprayTotalArea { get; set; }
        /// <summary>
        /// A byte, so only values from 0 to 255 fit.
        /// </summary>
        [BsonIgnoreIfNull]
        public byte? Frequency { get; set; }
        /// <summary>
        /// As with Seed, an empty list is still written; only null is omitted.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<byte> Sensors { get; set; }
        /// <summary>
        /// BsonDateTimeOptions with Kind Utc makes the driver return this value as a UTC DateTime
        /// when it is read, so any local-time view has to come from LocalCreationTime.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Used by Norvelix")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? CreationTime { get; set; }

        /// <summary>
        /// Computed on every read from CreationTime and never stored, because of BsonIgnore. The
        /// null-conditional call yields null when CreationTime is null and otherwise converts
        /// through the ToLocal extension with the zone member E_SOUTH_AMERICA_STANDARD_TIME. It has
        /// no setter, so it can't be assigned or filled on deserialization.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalCreationTime
        {
            get
            {
                return CreationTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        /// <summary>
        /// Accumulated km/l kept as an int, so only whole values fit, whereas
        /// InstantFuelConsumption below is a double.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("CONSUMO DE COMBUSTÍVEL | KM/L, ACUMULADO")]
        public int? FuelConsumption { get; set; }

        [BsonIgnoreIfNull]
        [Description("CONSUMO DE COMBUSTÍVEL | KM/L, INSTANTÂNEO")]
        public double? InstantFuelConsumption { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO MOTOR | °C, INSTANTÂNEO")]
        public int? EngineTemperature { get; set; }

        /// <summary>
        /// The bool status fields from here down map the description's 0 to false and 1 to true;
        /// null still means not reported, and the element is then omitted.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("FREIO | STATUS (0 - NÃO PRESSIONADO 1 - PRESSIONADO)")]
        public bool? Brake { get; set; }

        /// <summary>
        /// The current parking brake state; ParkingBreakCount and ParkingBreakTime above hold the
        /// counter and the time share.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("FREIO DE ESTACIONAMENTO | STATUS (0 - DESATIVADO 1 - ATIVDADO)")]
        public bool? ParkingBreak { get; set; }

        [BsonIgnoreIfNull]
        [Description("FREIO MOTOR | STATUS (0 - DESATIVADO 1 - ATIVADO)")]
        public bool? MotorBrake { get; set; }

        [BsonIgnoreIfNull]
        [Description("LIMPADOR DE PARABRISA | STATUS (0 - DESATIVADO 1 - ATIVADO)")]
        public bool? WindShieldWipers { get; set; }

        [BsonIgnoreIfNull]
        [Description("CINTO DE SEGURANÇA | STATUS (0 - DESATIVADO 1 - ATIVADO)")]
        public bool? SeatBealt { get; set; }

        /// <summary>
        /// True means closed, the reverse of the int Door above, where 1 means open.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("PORTA FECHADA | STATUS (0 - ABERTA 1 - FECHADA)")]
        public bool? DoorClosed { get; set; }

        [BsonIgnoreIfNull]
        [Description("PORTA TRANCADA | STATUS (0 - DESTRANCADA 1 - TRANCADA)")]
        public bool? DoorLocked { get; set; }

        [BsonIgnoreIfNull]
        [Description("FARÓIS | STATUS (0 - APAGADO 1 - ACESO)")]
        public bool? Headlights { get; set; }

        [BsonIgnoreIfNull]
        [Description("AR CONDICIONADO | STATUS (0 - DESLIGADO 1 - LIGADO)")]
        public bool? AirConditioner { get; set; }

        /// <summary>
        /// The three exceed flags have no Description, so the thresholds behind them are not
        /// recorded in this class.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? AccelerationExceed { get; set; }

        [BsonIgnoreIfNull]
        public bool? DecelerationExceed { get; set; }

        [BsonIgnoreIfNull]
        public bool? CurveExceed { get; set; }

        /// <summary>
        /// Engine running state as a bool, with no link in this class to Rpm or Hourmeter.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("MOTOR LIGADO | STATUS (0 - DESLIGADO 1 - LIGADO)")]
        public bool? EngineOn { get; set; }

        [BsonIgnoreIfNull]
        [Description("MOVENDO | STATUS (0 - DESLIGADO 1 - LIGADO)")]
        public bool? Moving { get; set; }

        [BsonIgnoreIfNull]
        public float? IntakeMainfoldTemperature { get; set; }

        [BsonIgnoreIfNull]
        public float? AirInletTemperature { get; set; }

        [BsonIgnoreIfNull]
        public float? BoxerRPM { get; set; }

        [BsonIgnoreIfNull]
        public float? BoxerFuelInstant { get; set; }

        [BsonIgnoreIfNull]
        public float? EngineTripFuelConsumed { get; set; }

        /// <summary>
        /// A separate float from Power above, which carries the battery-voltage label; each is
        /// stored under its own element.
        /// </summary>
        [BsonIgnoreIfNull]
        public float? BatteryVoltage { get; set; }

        [BsonIgnoreIfNull]
        public float? BoxerFuelUsed { get; set; }

        [BsonIgnoreIfNull]
        public float? BoxerTotalEngineHours { get; set; }

        /// <summary>
        /// The red stop lamp and amber warning lamp are plain on/off flags, and this class does not
        /// link them to ErrorCode.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? RedStopLampStatus { get; set; }

        [BsonIgnoreIfNull]
        public bool? AmberWarningLampStatus { get; set; }

        /// <summary>
        /// A whole-number value with no Description, so its meaning is not recorded in this class.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? AlertMessages { get; set; }
    }
}
