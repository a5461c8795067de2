/*
 * Models one device telemetry sample as a document that is stored in MongoDB and also serialized
 * to JSON. It carries a UTC timestamp, a required set of path points and many optional engine,
 * harvest, spray, seeding and section readings. Nullable readings are marked BsonIgnoreIfNull, so
 * absent values are left out of the stored document instead of being written as null. Members
 * marked BsonIgnore are never persisted and must be set or computed in memory, but Newtonsoft
 * still serializes them. Each Description attribute records the unit and the kind of value
 * (absolute, relative, average) a field holds.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace _torveRen.Common.Domain
{

    /// <summary>
    /// The debugger display evaluates LocalDateTime, so the time-zone conversion runs whenever an
    /// instance is shown in the debugger.
    /// </summary>
    [Serializable]
    [DebuggerDisplayAttribute("Status = {Status}, LocalDateTime={LocalDateTime}")]
    public class DeviceMetricTelemetryParameter
    {
        /// <summary>
        /// The timestamp is required in BSON and read back as UTC. JsonIgnore keeps it out of JSON,
        /// so JSON output carries only the converted LocalDateTime.
        /// </summary>
        [BsonRequired]
        [JsonIgnore]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Converts the UTC timestamp to one fixed zone on every read and stores nothing. A change
        /// to DateTime shows up here straight away.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime { get { return DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }

        /// <summary>
        /// Nothing in this class derives Hour from DateTime, and it is not persisted, so it holds
        /// only what the caller assigns.
        /// </summary>
        [BsonIgnore]
        public int Hour { get; set; }

        /// <summary>
        /// A lifted comparison with a null Rpm yields false, so this never returns null. A missing
        /// RPM reading reports the engine as off, just as an RPM of 0 does.
        /// </summary>
        [BsonIgnore]
        public bool? EngineOn { get { return Rpm > 0; } }


        [BsonIgnoreIfNull]
        public EnumPositionStatus? Status { get; set; }
        [BsonIgnore]
        public string StatusDescription
        {
            get
            {
                // Returns an empty string rather than null when there is no status, so callers can
                // print it directly. Otherwise the name comes from Mapping.
                if (!Status.HasValue)
                    return "";
                return Mapping.GetPositionStatusName(Status.Value);
            }
        }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE | KM/H | MEDIA")]
        public double? Speed { get; set; }

        [BsonIgnoreIfNull]
        [Description("RPM | MÉDIA")]
        public double? Rpm { get; set; }

        [BsonIgnoreIfNull]
        [Description("ODOMETRO ALSOLUTO | KM")]
        public double? Odometer { get; set; }

        [BsonIgnoreIfNull]
        [Description("ODOMETRO DESLOCAMENTO | KM")]
        public double? OdometerRelative { get; set; }

        /// <summary>
        /// Hourmeter and HourmeterWorked are both absolute minute counters that differ in update
        /// cadence, per their Descriptions. The two Relative fields hold elapsed minutes.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("HORIMETRO ABSOLUTO | MINUTOS | UPDATED EACH 6 MINUTE (pulverizadora) ")]
        public int? Hourmeter { get; set; }
        [BsonIgnoreIfNull]
        [Description("HORIMETRO DECORRIDO | MINUTOS")]
        public int? HourmeterRelative { get; set; }

        [BsonIgnoreIfNull]
        [Description("HORIMETRO ABSOLUTO | MINUTOS | UPDATED EVERY MINUTE (pulverizadora)")]
        public int? HourmeterWorked { get; set; }
        [BsonIgnoreIfNull]
        [Description("HORIMETRO DECORRIDO | MINUTOS")]
        public int? HourmeterWorkedRelative { get; set; }

        [BsonIgnoreIfNull]
        public int? AdBlueLvl { get; set; }

        [BsonIgnoreIfNull]
        [Description("DISTANCIA DESLOCAMENTO | KM")]
        public double? Distance { get; set; }

        /// <summary>
        /// Marked Obsolete. TimeElapsed below holds the same travel time as seconds in a double,
        /// which maps to a plain BSON number.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        [Description("TEMPO DESLOCAMENTO | SEGUNDOS")]
        public TimeSpan? TimeSpan { get; set; }

        [BsonIgnoreIfNull]
        [Description("NEW TimeSpan | TEMPO DESLOCAMENTO | SEGUNDOS ")]
        public double? TimeElapsed { get; set; }

        [BsonIgnoreIfNull]
        [Description("CONSUMO COMBUSTIVEL ABSOLUTO | LITROS")]
        public double? FuelConsumption { get; set; }

        [BsonIgnoreIfNull]
        public double? EngineTemperature { get; set; }

        [BsonIgnoreIfNull]
        [Description("CONSUMO COMBUSTIVEL CONSUMIDO | LITROS")]
        public double? FuelConsumptionRelative { get; set; }

        [BsonIgnoreIfNull]
        public double? FuelLevel { get; set; }

        [BsonIgnoreIfNull]
        public double? FuelLevel2 { get; set; }
        
        [BsonIgnoreIfNull]
        public double? OilPressure { get; set; }
        
        [BsonIgnoreIfNull]
        public double? OilTemperature { get; set; }
        [BsonIgnoreIfNull]
        public bool? OilTemperatureAvailable { get; set; }
        
        [BsonIgnoreIfNull]
        public double? RadiatorTemperature { get; set; }
        [BsonIgnoreIfNull]
        public bool? RadiatorTemperatureAvailable { get; set; }
        
        [BsonIgnoreIfNull]
        public double? Axis2Weight { get; set; }
        
        [BsonIgnoreIfNull]
        public double? Axis3Weight { get; set; }

        [BsonIgnoreIfNull]
        public bool? PedalBrake { get; set; }

        [BsonIgnoreIfNull]
        public bool? ParkingBrake { get; set; }

        [BsonIgnoreIfNull]
        public bool? MotorBrake { get; set; }

        [BsonIgnoreIfNull]
        public bool? AccelerationExceed { get; set; }

        [BsonIgnoreIfNull]
        public bool? DecelerationExceed { get; set; }

        [BsonIgnoreIfNull]
        public bool? CurveExceed { get; set; }
        
        [BsonIgnoreIfNull]
        public int? ElevatorStatus { get; set; }

        [BsonIgnoreIfNull]
        public double? PedalAccelerator { get; set; }

        [BsonIgnoreIfNull]
        [Description("POSIÇÃO DO PEDAL DE ACELERADOR | % | MEDIA")]
        public int? AceleratorPedalPositionAverage { get; set; }

        [BsonIgnoreIfNull]
        [Description("POSIÇÃO DO PEDAL DE ACELERADOR | % | MÁXIMA(TEMPO RELATIVO)")]
        public int? AceleratorPedalPositionMax { get; set; }

        [BsonIgnoreIfNull]
        public int? Torque { get; set; }

        #region Harvest

        /// <summary>
        /// Marked Obsolete in favour of the Absolute and Relative weight pair that follows.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        [Description("TOTAL COLHIDO | KILOGRAMAS POR HECTARE  | COLHEDORA)")]
        public double? WeightTotal { get; set; }

        [BsonIgnoreIfNull]
        [Description("TOTAL COLHIDO | ABSOLUTO | KILOGRAMAS | COLHEDORA")]
        public double? WeightTotalAbsolute { get; set; }

        [BsonIgnoreIfNull]
        [Description("TOTAL COLHIDO | KILOGRAMAS | COLHEDORA")]
        public double? WeightTotalRelative { get; set; }

        [BsonIgnoreIfNull]
        [Description("MEDIA COLHIDO | KILOGRAMAS POR HECTARE | COLHEDORA")]
        public double? WeightAverageArea { get; set; }

        /// <summary>
        /// The Description gives the percentage as (VALUE/251)*100, so a stored 125.5 reads as 50
        /// %.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("??? Percentage = (VALUE/251)*100 (harvest)")]
        public double? Loss { get; set; }

        #endregion

        #region Xml/Kml

        /// <summary>
        /// HashSet membership uses the element's own equality. DeviceMetricTelemetryPosition does
        /// not override Equals, so points with equal coordinates remain separate entries unless the
        /// set is built with DeviceMetricTelemetryPositionComparer.
        /// </summary>
        [BsonRequired]
        [Description("INTERVALO DE PONTOS | LATITUDE E LONGITUDE")]
        public HashSet<DeviceMetricTelemetryPosition> Path { get; set; }

        #endregion

        #region AgType

        [BsonIgnoreIfNull]
        [Description("UMIDADE | GRAUS CELSOS | COLHEDORA GRAOS")]
        public double? Humidity { get; set; }

        [BsonIgnoreIfNull]
        [Description("ALTURA PLATAFORMA | CENTIMETROS | COLHEDORA GRÃOS")]
        public double? PlatformHeight { get; set; }

        [BsonIgnoreIfNull]
        [Description("PRESSÃO CORTE BASE | PSI | COLHEDORA DE CANA")]
        public double? CuttingPressure { get; set; }

        [BsonIgnoreIfNull]
        [Description("VELOCIDADE DA ESTEIRA | | DISTRIBUIDOR DE FERTILIZANTE)")]
        public double? SpeedX { get; set; }

        [BsonIgnoreIfNull]
        [Description("RPM EXTRATOR | MEDIA | COLHEDORA DE CANA)")]
        public double? RpmExtractor { get; set; }

        [BsonIgnoreIfNull]
        [Description("TEMPERATURA HIDRAULICO | GRAUS CELSOS | COLHEDORA DE CANA")]
        public double? HydraulicTemperature { get; set; }

        [BsonIgnoreIfNull]
        [Description("VALOR PRESSÃO | PSI | PULVERIZADORA")]
        public double? SprayPressure { get; set; }

        [BsonIgnoreIfNull]
        [Description("TAXA | LITROS POR HECTARE | PULVERIZADORA")]
        public double? SprayFlow { get; set; }

        [BsonIgnoreIfNull]
        [Description("TAXA | LITROS POR MINUTO | PULVERIZADORA")]
        public double? SprayFlowRate { get; set; }

        [BsonIgnoreIfNull]
        [Description("VOLUME APLICADO | LITROS POR METRO QUADRADO | PULVERIZADORA | ABSOLUTE ")]
        public double? SprayTotal { get; set; }

        [BsonIgnoreIfNull]
        [Description("VOLUME APLICADO | LITROS POR METRO QUADRADO | PULVERIZADORA | RELATIVE")]
        public double? SprayTotalVolume { get; set; }

        /// <summary>
        /// This array has no BsonIgnoreIfNull, unlike the fields around it, so a null array is
        /// written to the document as an explicit null element.
        /// </summary>
        public bool[] SpraySections { get; set; }

        [BsonIgnoreIfNull]
        [Description("AREA RELATIVA TRABALHADA | METROS QUADRADOS")]
        public double? TotalArea { get; set; }

        /// <summary>
        /// Holds the active bars packed into one integer, shown in hex per its Description. The
        /// bool array above and the count below hold related section state in other forms.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("BARRA ATIVA | HEXADECIMAL | PULVERIZADORA")]
        public int? SpraySection { get; set; }
        
        [BsonIgnoreIfNull]
        [Description("QUANTIDADE DE BARRAS ATIVAS | PULVERIZADORA")]
        public int? SpraySectionsCount { get; set; }
        
        /// <summary>
        /// Each KeyValueData pair has an int key and a nullable value, so a single entry can lack a
        /// reading while the list itself is stored.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("SEMENTES POR METRO | RELATIVO | PLANTADEIRA")]
        public List<KeyValueData<int, double?>> Seed { get; set; }

        [BsonIgnoreIfNull]
        [Description("MEDIA SEMENTES POR METRO LINHA ATIVA | RELATIVO | PLANTADEIRA")]
        public double? SeedAverage { get; set; }
        
        [BsonIgnoreIfNull]
        [Description("MEDIA SEMENTES POR METRO LINHA ATIVA | RELATIVO | PLANTADEIRA")]
        public double? SeedRate { get; set; }

        /// <summary>
        /// The polygon is a list of rings of LatLngData points. Like the three weather fields after
        /// it, it is BsonIgnore and exists only in memory.
        /// </summary>
        [BsonIgnore]
        [Description("POLIGONO | LISTA DE LATITUDE E LONGITUDE")]
        public List<List<LatLngData>> Polygon { get; set; }

        [BsonIgnore]
        [Description("UMIDADE | PERCENTUAL")]
        public double? WeatherHumidity { get; set; }

        [BsonIgnore]
        [Description("TEMPERATURA | GRAUS CELSOS")]
        public double? WeatherTemperature { get; set; }

        [BsonIgnore]
        [Description("VELOCIDADE DO VENTO | KILOMETROS POR HORA")]
        public double? WeatherWind { get; set; }

        #endregion

        #region Resume

        /// <summary>
        /// The Description states the raw encoding as 1 °C per bit with a -40 °C offset. A raw byte
        /// of 100 therefore reads as 60 °C if the value is kept unconverted.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TEMPERATURA ADMISSÃO AR (1°C / bit, offset -40°C)(1 BYTE)")]
        public int? AirAdmissionTemperature { get; set; }

        [BsonIgnoreIfNull]
        [Description("CONSUMO INSTANTANEO | L/h")]
        public double? InstantFuel { get; set; }

        [BsonIgnoreIfNull]
        [Description("ALTITUDE | 1 M")]
        public double? Altitude { get; set; }

        #endregion

        #region AgMacros

        /// <summary>
        /// The area id and name are BsonIgnore, so they are lost on a round trip through the
        /// database and must be set again after loading.
        /// </summary>
        [BsonIgnore]
        public ObjectId? AreaId { get; set; }

        [BsonIgnore]
        public string AreaName { get; set; }

        /// <summary>
        /// Flag is a non-nullable enum and can never be null, so BsonIgnoreIfNull has no effect
        /// here and the flag is always stored.
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumTelemetryParameterFlag Flag { get; set; }

        #endregion

        #region AgMacros Semicolon

        [BsonIgnoreIfNull]
        public double? LeftBarWidth { get; set; }

        [BsonIgnoreIfNull]
        public double? RightBarWidth { get; set; }

        /// <summary>
        /// There are eleven separate section flags, one field each. Sections with no reading stay
        /// null and are omitted from the stored document.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? SectionOneActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? SectionTwoActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? SectionThreeActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? SectionFourActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? SectionFiveActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? SectionSixActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? SectionSevenActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? SectionEightActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? SectionNineActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? SectionTenActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? SectionElevenActive { get; set; }

        /// <summary>
        /// By default, BSON and JSON element names follow these property names exactly, including
        /// the lower-case first letter. Renaming a property therefore changes the stored field
        /// name.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? isOperating { get; set; }

        [BsonIgnoreIfNull]
        public bool? isMoving { get; set; }

        [BsonIgnoreIfNull]
        public bool? isIgnitionOn { get; set; }

        [BsonIgnoreIfNull]
        public bool? IsManeuvering { get; set; }

        [BsonIgnoreIfNull]
        public double? Pitch { get; set; }

        [BsonIgnoreIfNull]
        public int? EngineLoad { get; set; }


        [BsonIgnoreIfNull]
        public uint? RpmFromFertilizerSpreaderDisc { get; set; }


        [BsonIgnoreIfNull]
        public int? ActualWorkingWidth { get; set; }
        /// <summary>
        /// These four engine values are single-precision floats, unlike the double readings
        /// elsewhere in this class.
        /// </summary>
        [BsonIgnoreIfNull]
        public float? EngineTripFuelConsumed
        {
            get; set;
        }
        [BsonIgnoreIfNull]
        public float? EngineTotalFuelUsed
        {
            get; set;
        }
        [BsonIgnoreIfNull]
        public float? TotalEngineHours
        {
            get; set;
        }
        [BsonIgnoreIfNull]
        public float? FuelRate
        {
            get; set;
        }

        [BsonIgnoreIfNull]
        public double? ActualFertilizingApplicationRate { get; set; }

        #endregion
    }
}
