/*
 * Defines a flat record of machine and vehicle telemetry readings that is stored as a MongoDB
 * document. Every stored property is nullable and carries BsonIgnoreIfNull, so a reading that was
 * not reported is left out of the written document, and a document without that field reads back
 * as null. The Description attributes record the unit and the kind of each value: instantaneous,
 * average, maximum or counter. The class converts none of those units. Its one computed member
 * derives a local timestamp from the stored UTC creation time.
 */
namespace _torveRen.Common.Domain
{
    using _torveRen.Common.Data.General;
    using _torveRen.Common.Utilities;

    using MongoDB.Bson;
    using MongoDB.Bson.Serialization;
    using MongoDB.Bson.Serialization.Attributes;

    using System;
    using System.Collections.Generic;
    using System.Runtime.Versioning;
    using System.ComponentModel;

    /// <summary>
    /// Holds only data and has no methods. Readings are grouped in regions by channel, and the
    /// property names become the BSON field names, so renaming a property changes which stored
    /// field it reads and writes.
    /// </summary>
    [System.Serializable]
    public class TdiData
    {
        #region Properties e Atributos TDI

        #region TDI1
        /// <summary>
        /// The value is in whole meters. An int tops out at 2,147,483,647 m, which is about 2.1
        /// million km.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("ODÔMETRO TOTAL ABSOLUTO | METROS, INSTANTÂNEO")]
        public int? Odometer { get; set; }

        /// <summary>
        /// The value is in minutes. An int holds at most 2,147,483,647 minutes, which is roughly
        /// 35.8 million hours.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("HORÍMETRO TOTAL ABSOLUTO | MINUTOS | INSTANTÂNEO")]
        public int? Hourmeter { get; set; }
        #endregion

        #region TDI2
        /// <summary>
        /// The instantaneous reading is in km/h, while the two properties below hold an average and
        /// a maximum over an interval.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("VELOCIDADE | KM/H | INSTANTÂNEO")]
        public double? Speed { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE REGISTRADA PELO TACÓGRAFO | KM/H | MÉDIA")]
        public double? SpeedAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE REGISTRADA PELO TACÓGRAFO | KM/H | MÁXIMA")]
        public double? SpeedMax { get; set; }
        #endregion

        #region TDI3
        /// <summary>
        /// Stored as a whole number of revolutions per minute, unlike Speed, which is a double.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("VELOCIDADE DE ROTAÇÃO DO MOTOR | RPM | INSTANTÂNEO")]
        public int? Rpm { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE DE ROTAÇÃO DO MOTOR | RPM | MÉDIA")]
        public int? RpmAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE DE ROTAÇÃO DO MOTOR | RPM | MÁXIMA")]
        public int? RpmMax { get; set; }
        #endregion


        #region TDI4
        /// <summary>
        /// The description gives the unit as tenths of a liter. A stored 12345 would then mean
        /// 1234.5 liters, because no scaling is applied here.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("COMBUSTÍVEL TOTAL USADO DURANTE A VIDA DO VEÍCULO | DÉCIMOS DE LITRO | INSTANTÂNEO")]
        public double? FuelTotal { get; set; }
        #endregion

        #region TDI5
        /// <summary>
        /// The value is a percentage of the tank. FuelLevel2 below has the identical description.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("VOLUME DE COMBUSTÍVEL NO TANQUE | PORCENTAGEM | INSTANTÂNEO")]
        public int? FuelLevel { get; set; }

        [BsonIgnoreIfNull]
        [Description("VOLUME DE COMBUSTÍVEL NO TANQUE | PORCENTAGEM | INSTANTÂNEO")]
        public int? FuelLevel2 { get; set; }
        #endregion

        #region TDI7

        /// <summary>
        /// The description gives a raw scale of 0.01 L/h per bit over 2 bytes. A raw 1500 would be
        /// 15 L/h. Nothing in this class applies that scale.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("CONSUMO INSTANTANEO ( (0,01 L/h) /bit)(2 BYTES)")]
        public double? InstantFuel { get; set; }
        #endregion

        #region TDI8
        /// <summary>
        /// The description gives 1 °C per bit with a -40 °C offset, so a raw 100 would mean 60 °C.
        /// No offset is applied here.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TEMPERATURA ADMISSÃO AR (1°C / bit, offset -40°C)(1 BYTE)")]
        public int? AirAdmissionTemperature { get; set; }
        #endregion

        #region TDI9

        /// <summary>
        /// The value is in kPa. Per the description, dividing by 100 gives bar, so 350 would be 3.5
        /// bar.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("PRESSÃO DO ÓLEO NO SISTEMA DE LUBRIFICACAO DO MOTOR DADO PELA BOMBA DE ÓLEO | KPA (PARA BAR DIVIDIR POR 100) | INSTANTÂNEO")]
        public int? OilPressure { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO DO ÓLEO NO SISTEMA DE LUBRIFICACAO DO MOTOR DADO PELA BOMBA DE ÓLEO | KPA (PARA BAR DIVIDIR POR 100) | MÉDIA")]
        public int? OilPressureAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO DO ÓLEO NO SISTEMA DE LUBRIFICACAO DO MOTOR DADO PELA BOMBA DE ÓLEO | KPA (PARA BAR DIVIDIR POR 100) | MÁXIMA")]
        public int? OilPressureMax { get; set; }

        #endregion

        #region TDI10

        /// <summary>
        /// The instantaneous oil temperature is a double, while its average and maximum below are
        /// ints. Comparing them therefore mixes numeric types.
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
        #endregion

        #region TDI13

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO LÍQUIDO DE ARREFECIMENTO DO MOTOR | °C | INSTANTÂNEO")]
        public int? RadiatorTemperature { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO LÍQUIDO DE ARREFECIMENTO DO MOTOR | °C | MÉDIA")]
        public int? RadiatorTemperatureAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO LÍQUIDO DE ARREFECIMENTO DO MOTOR | °C | MÁXIMA")]
        public int? RadiatorTemperatureMax { get; set; }
        #endregion

        #region TDI16

        /// <summary>
        /// The parking brake channel is kept here as a numeric counter and a time percentage. The
        /// tachograph section holds a separate boolean ParkingBreak flag.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("STATUS DO FREIO DE ESTACIONAMENTO | NUMERICO | CONTADOR")]
        public int? ParkingBreakCount { get; set; }

        /// <summary>
        /// The value is the share of time the brake was applied, as a percentage.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("STATUS DO FREIO DE ESTACIONAMENTO | % | PORCENTAGEM DE TEMPO ACIONADO")]
        public int? ParkingBreakTime { get; set; }

        /// <summary>
        /// The value is the maximum brake pedal position, given as a percentage relative to time.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("POSIÇÃO DO PEDAL DE FREIO | % | MÁXIMA(TEMPO RELATIVO)")]
        public int? BreakPedalPositionMax { get; set; }
        #endregion

        #region TDI17

        [BsonIgnoreIfNull]
        [Description("POSIÇÃO DO PEDAL DE ACELERADOR | % | MEDIA")]
        public int? AceleratorPedalPositionAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("POSIÇÃO DO PEDAL DE ACELERADOR | % | MÁXIMA(TEMPO RELATIVO)")]
        public int? AceleratorPedalPositionMax { get; set; }
        #endregion

        #region TDI18

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO AR NO INTERIOR DA CABINE DO MOTORISTA | °C | INSTANTÂNEO")]
        public double? CabinTemperature { get; set; }
        #endregion

        #region TDI19

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO AR NO EXTERIOR DO VEÍCULO | °C | INSTANTÂNEO")]
        public double? AmbientTemperature { get; set; }
        #endregion

        #region TDI20

        /// <summary>
        /// The value is a status code, not a flag. Per the description, 0 is off, 1 is half, 2 is
        /// low and 3 is high. No range is enforced.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("STATUS DAS LUZES FRONTAIS DO VEÍCULO | STATUS (0=DESLIGADA, 1=MEIA, 2=BAIXA, 3=ALTA)")]
        public int? Lamp { get; set; }
        #endregion

        #region TDI21

        /// <summary>
        /// The value is an int flag, where 0 is off and 1 is on. RainCount and RainTime below hold
        /// a count and a percentage for the same wiper channel.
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
        #endregion

        #region TDI22

        [BsonIgnoreIfNull]
        [Description("STATUS DO ELEVADOR")]
        public int? ElevatorStatus { get; set; }
        #endregion

        #region TDI23

        /// <summary>
        /// The value is an int where 1 means open. DoorClosed in the tachograph section uses the
        /// opposite sense, where true means closed.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("STATUS DAS PORTAS DO VEÍCULO | STATUS (0=FECHADAS, 1=ABERTAS)")]
        public int? Door { get; set; }
        #endregion

        #region TDI24

        /// <summary>
        /// The value is an approximate weight. The description gives no unit.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("PESO APROXIMADO DO SEGUNDO EIXO")]
        public double? Axis2 { get; set; }
        #endregion

        #region TDI25

        [BsonIgnoreIfNull]
        [Description("PESO APROXIMADO DO TERCEIRO EIXO")]
        public double? Axis3 { get; set; }
        #endregion

        #region TDI26

        /// <summary>
        /// Kept as text rather than a number, so any gear label the source sends is stored as
        /// given.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("MARCHA ATUAL")]
        public string Gear { get; set; }
        #endregion

        #region TDI27

        /// <summary>
        /// The value is the time spent coasting in neutral, in seconds.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TEMPO EM BANGUELA | SEGUNDOS")]
        public int? NeutralPoint { get; set; }
        #endregion

        #region TDI28

        [BsonIgnoreIfNull]
        [Description("PRESSÃO DO TURBO | KPA")]
        public int? TurboPressure { get; set; }
        #endregion

        #region TDI29

        [BsonIgnoreIfNull]
        [Description("CARGA DA BATERIA (EMPILHADEIRA ELETRICA) | %")]
        public int? BatteryCharge { get; set; }
        #endregion

        #region TDI30E31

        #region TDI30
        /// <summary>
        /// The value is a count of events. TotalAbruptDeceleration below is the matching count for
        /// braking.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Nº DE ACELERAÇÃO")]
        public int? TotalAbruptAcceleration { get; set; }
        #endregion

        #region TDI31
        [BsonIgnoreIfNull]
        [Description("Nº DE FRENAGEM")]
        public int? TotalAbruptDeceleration { get; set; }

        #endregion

        #endregion

        #region TDI32
        /// <summary>
        /// The value is the battery voltage, and PowerTemperature below is the battery temperature.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TENSÃO DA BATERIA")]
        public double? Power { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DA BATERIA")]
        public double? PowerTemperature { get; set; }
        #endregion

        #region TDI34

        [BsonIgnoreIfNull]
        [Description("HORÍMETRO DE TRABALHO ABSOLUTO | MINUTOS")]
        public int? HourmeterWorked { get; set; }
        #endregion

        #region TDI300

        /// <summary>
        /// The value is the absolute harvested weight in whole kilograms.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("PESO TOTAL COLHIDO ABSOLUTO | KG")]
        public int? TotalWeightHarvested { get; set; }
        #endregion

        #region TDI301
        [BsonIgnoreIfNull]
        [Description("UMIDADE DO GRÃO | %")]
        public double? GrainMoisture { get; set; }
        #endregion

        #region TDI302
        /// <summary>
        /// The value is a raw sensor number. The description maps its ranges to colored bands, but
        /// the property does not check or convert them.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("SENSOR DE PERDA | 0-92 FAIXA AMARELA, 93-251 FAIXA VERDE, 162-251 FAIXA VERMELHA")]
        public int? GrainLoss { get; set; }

        [BsonIgnoreIfNull]
        [Description("SENSOR DE PERDA | 0-92 FAIXA AMARELA, 93-251 FAIXA VERDE, 162-251 FAIXA VERMELHA")]
        public int? GrainLossAverage { get; set; }
        #endregion

        #region TDI303
        [BsonIgnoreIfNull]
        [Description("ALTURA DA PLATAFORMA DIANTEIRA | CENTIMETROS")]
        public double? PlatformHeight { get; set; }

        [BsonIgnoreIfNull]
        [Description("ALTURA DA PLATAFORMA DIANTEIRA | CENTIMETROS")]
        public double? PlatformHeightAverage { get; set; }
        #endregion

        #region TDI 35
        /// <summary>
        /// Fault codes are stored as one string, with no parsing.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("CÓDIGOS DE FALHA")]
        public string ErrorCode { get; set; }
        #endregion

        #region TDIT36
        /// <summary>
        /// The value is the hydraulic cut pressure. The description gives no unit.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("PRESSÃO HIDRÁULICA DO CORTE | PCUT | INSTANTÂNEO")]
        public double? CutPressure { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO HIDRÁULICA DO CORTE | PCUT | MÉDIA")]
        public double? CutPressureAverage { get; set; }
        #endregion

        #region TDIT38
        /// <summary>
        /// Obsolete only flags uses in code. The property is still serialized whenever it holds a
        /// value.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("ALTURA DO CORTE DE BASE | METROS | HCUT | INSTANTÂNEO")]
        [Obsolete]
        public double? CutHeight { get; set; }

        [BsonIgnoreIfNull]
        [Description("ALTURA DO CORTE DE BASE | HCUT | MÉDIA")]
        [Obsolete]
        public double? CutHeightAverage { get; set; }
        #endregion

        #region TDI309
        /// <summary>
        /// The value is the conveyor speed in mm/s.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("VELOCIDADE DA ESTEIRA | MM/S | ")]
        public double? SpeedX { get; set; }
        #endregion

        #region TDI310
        [BsonIgnoreIfNull]
        [Description("ROTAÇÃO DO EXTRATOR | RPMX | INSTANTÂNEO")]
        public double? ExtractorRpm { get; set; }

        [BsonIgnoreIfNull]
        [Description("ROTAÇÃO DO EXTRATOR | RPMX | MÉDIA")]
        public double? ExtractorRpmAverage { get; set; }
        #endregion

        #region TDIT39

        [BsonIgnoreIfNull]
        [Obsolete]
        [Description("TEMPERATURA DO HIDRAULICO| THDR| INSTANTÂNEO")]
        public int? HydraulicTemperature { get; set; }
        #endregion

        #region TDIT40

        [BsonIgnoreIfNull]
        [Obsolete]
        [Description("TEMPERATURA DO HIDRAULICO| THDR| MEDIA")]
        public int? HydraulicTemperatureAverage { get; set; }
        #endregion

        #region TDIT41

        /// <summary>
        /// Unlike the two properties above it, this one is not marked Obsolete, despite its name.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO HIDRAULICO| THDR| MAXIMA")]
        public int? HydraulicTemperatureAverageMax { get; set; }
        #endregion

        #region TDI315
        [BsonIgnoreIfNull]
        [Description("PRESSÃO DE PULVERIZAÇÃO")]
        public double? SprayPressure { get; set; }

        /// <summary>
        /// The four unit-specific spray pressure properties carry Obsolete messages that point to
        /// the unit-less SprayPressure above. They are still written when non-null.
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
        #endregion

        #region TDI316
        /// <summary>
        /// The value is the section cut state, stored as an int.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("SECTION CUT")]
        public int? SpraySection { get; set; }
        #endregion

        #region TDI317
        /// <summary>
        /// The value is in liters per minute. SprayFlowAverage below is marked for removal.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("VAZÃO DE PULVERIZAÇÃO | LITROS/MINUTO | PVVZ")]
        public double? SprayFlow { get; set; }

        [BsonIgnoreIfNull]
        [Description("VAZÃO DE PULVERIZAÇÃO | LITROS/MINUTO | PVVZ")]
        [Obsolete("Remove")]
        public double? SprayFlowAverage { get; set; }
        #endregion

        #region TDI318
        [BsonIgnoreIfNull]
        [Description("VOLUME TOTAL DE PULVERIZAÇÃO | LITROS | PVVT")]
        public double? SprayTotalVolume { get; set; }
        #endregion

        #region TDI319
        /// <summary>
        /// The unit is hundredths of a hectare, so a stored 250 would be 2.5 hectares. The
        /// description marks the value as relative.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("ÁREA TOTAL DE PULVERIZAÇÃO | CENTÉSIMO DE HECTÁRE | PVAT | RELATIVO")]
        public double? TotalArea { get; set; }
        #endregion

        #region TDI320
        //Seed
        //Seed Data Type
        [BsonIgnoreIfNull]
        [Description("THE KEY IS THE ROW NUMBER AND THE VALUE IS THE TOTAL SEEDS")]
        public List<KeyValueData<int, int>> Seed { get; set; }
        #endregion

        #region TDI322
        /// <summary>
        /// The value is seeds per second, sampled from one row. It is stored as a double.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("SEED PER SECOND | 1 ROW SAMPLE | INTEGER")]
        public double? SeedFreq { get; set; }
        #endregion

        #region TDI323
        /// <summary>
        /// The value is seeds per meter, sampled from one row, and the description gives two
        /// decimals.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("SEED PER METER | 1 ROW SAMPLE | 2 DECIMAL")]
        public double? SeedAvg { get; set; }
        #endregion

        #region Fork Lift
        /// <summary>
        /// The description calls this a generic value. The two slope values below are described the
        /// same way.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Generic value, for exemplo for fork-lift")]
        public double? Weight { get; set; }

        [BsonIgnoreIfNull]
        [Description("Generic value, for exemplo for fork-lift")]
        public double? SlopeX { get; set; }
        [BsonIgnoreIfNull]
        [Description("Generic value, for exemplo for fork-lift")]
        public double? SlopeY { get; set; }
        /// <summary>
        /// This property has no description, so no unit is recorded.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? Torque { get; set; }

        #endregion

        #region Remove?
        /// <summary>
        /// The properties in this region have no descriptions, so no unit is recorded for any of
        /// them.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? AdBlueLvl { get; set; }
        [BsonIgnoreIfNull]
        public double? Latitude { get; set; }
        [BsonIgnoreIfNull]
        public double? Longitude { get; set; }
        /// <summary>
        /// Obsolete points readers to TotalArea. The property is still serialized when it holds a
        /// value.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete("REMOVER substituted to TotalArea")]
        public double? SprayTotalArea { get; set; }
        /// <summary>
        /// Being a nullable byte, the value can only be from 0 to 255.
        /// </summary>
        [BsonIgnoreIfNull]
        public byte? Frequency { get; set; }

        /// <summary>
        /// BsonIgnoreIfNull drops only a null list. An empty list is not null, so it is still
        /// written as an empty array.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<byte> Sensors { get; set; }
        #endregion

        #endregion

        #region Tachograph properties

        /// <summary>
        /// BsonDateTimeOptions with Utc kind makes a read back return a UTC DateTime. BSON dates
        /// keep millisecond precision, so sub-millisecond ticks are lost on a round trip.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Used by Norvelix")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? CreationTime { get; set; }

        /// <summary>
        /// BsonIgnore keeps this computed value out of storage. It is recomputed on every get from
        /// CreationTime, so it is null exactly when CreationTime is null. Otherwise it is the
        /// result of DateTimeUtil.ToLocal for the South America standard time enum member.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalCreationTime => CreationTime.HasValue ? DateTimeUtil.ToLocal(CreationTime.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) : null;

        /// <summary>
        /// The accumulated consumption is an int in km/L, which drops any fraction. The
        /// instantaneous value below is a double.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("CONSUMO DE COMBUSTÍVEL | KM/L, ACUMULADO")]
        public int? FuelConsumption { get; set; }

        [BsonIgnoreIfNull]
        [Description("CONSUMO DE COMBUSTÍVEL | KM/L, INSTANTÂNEO")]
        public double? InstantFuelConsumption { get; set; }

        /// <summary>
        /// The value is the engine temperature in °C. It is separate from the radiator and oil
        /// temperatures above.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TEMPERATURA DO MOTOR | °C, INSTANTÂNEO")]
        public int? EngineTemperature { set; get; }

        /// <summary>
        /// The description speaks of 0 and 1, but the property is a bool. False and true take those
        /// roles, and null means the reading was not reported.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("FREIO | STATUS (0 - NÃO PRESSIONADO 1 - PRESSIONADO)")]
        public bool? Brake { get; set; }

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
        /// True means the door is closed. This is the reverse of the int Door property, where 1
        /// means open.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("PORTA FECHADA | STATUS (0 - ABERTA 1 - FECHADA)")]
        public bool? DoorClosed { get; set; }

        /// <summary>
        /// True means the door is locked, and false means unlocked.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("PORTA TRANCADA | STATUS (0 - DESTRANCADA 1 - TRANCADA)")]
        public bool? DoorLocked { get; set; }

        /// <summary>
        /// The value is a plain on or off flag. The int Lamp property above keeps the four-level
        /// beam code.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("FARÓIS | STATUS (0 - APAGADO 1 - ACESO)")]
        public bool? Headlights { get; set; }

        /// <summary>
        /// The value is a bool flag for an acceleration threshold being exceeded. It has no
        /// description, so its threshold and units are not recorded.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? AccelerationExceed { get; set; }

        [BsonIgnoreIfNull]
        public bool? DecelerationExceed { get; set; }

        /// <summary>
        /// As with the acceleration and deceleration flags above it, null means the event state was
        /// not reported.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? CurveExceed { get; set; }

        /// <summary>
        /// True means the engine is running, per the 0 and 1 description.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("MOTOR LIGADO | STATUS (0 - DESLIGADO 1 - LIGADO)")]
        public bool? EngineOn { get; set; }

        /// <summary>
        /// True means the machine is moving. The description reuses the off and on wording.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("MOVENDO | STATUS (0 - DESLIGADO 1 - LIGADO)")]
        public bool? Moving { get; set; }

        #endregion
    }

}
