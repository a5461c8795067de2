/*
 * Holds the implement and positioning readings of one device message: application rates with their
 * setpoints, flow and pressure, working width and length, per-section on/off states, heading,
 * pitch, altitude and coordinates. Every field is nullable and is left out of the stored document
 * when null.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class DeviceMessageCanTwo
    {
        /// <summary>
        /// Each actual rate has a matching setpoint field below; nothing here compares them or
        /// checks that both are present.
        /// </summary>
        [BsonIgnoreIfNull]
        public float? ActualSprayingApplicationRate { get; set; }

        [BsonIgnoreIfNull]
        [Description("TAXA ATUAL DE APLICAÇÃO DE FERTILIZANTE | KG/HA")]        //  ACTUAL FERTILIZING APPLICATION RATE | KG/HA    // ActualFertilizingRate from xirgo lib if exist.
        public float? ActualFertilizingApplicationRate { get; set; }

        [BsonIgnoreIfNull]
        public float? SprayingFlowRate { get; set; }

        [BsonIgnoreIfNull]
        public float? SetpointSprayingApplicationRate { get; set; }

        [BsonIgnoreIfNull]
        public float? SetpointFertilizingApplicationRate { get; set; }

        /// <summary>
        /// Width and length are ints. The Description gives width in millimetres, so a stored width
        /// of 12000 means 12 metres.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("LARGURA DO TRABALHO | MM")]                           // LARGURA DO TRABALHO | MM
        public int? ActualWorkingWidth { get; set; }

        [BsonIgnoreIfNull]
        public int? ActualWorkingLength { get; set; }

        [BsonIgnoreIfNull]
        [Description("ROTAÇÃO DO DISCO | RPM")]
        public uint? RpmFromFertilizerSpreaderDisc { get; set; }            // ROTAÇÃO DO DISCO | RPM

        [BsonIgnoreIfNull]
        public float? ActualPressure { get; set; }

        [BsonIgnoreIfNull]
        public float? SetpointPressure { get; set; }

        /// <summary>
        /// This single long sits beside the eleven numbered section flags and the right and left
        /// flags below. This class does not derive either one from the other, so the code that
        /// fills the message must set both.
        /// </summary>
        [BsonIgnoreIfNull]
        public long? ActualCondensedSectionsWorkState { get; set; }

        [BsonIgnoreIfNull]
        public float? YawCompassBearing { get; set; }

        /// <summary>
        /// This Speed is separate from the Speed on DeviceMessageCanOne; nothing links the two
        /// values.
        /// </summary>
        [BsonIgnoreIfNull]
        public float? Speed { get; set; }

        [BsonIgnoreIfNull]
        public float? Pitch { get; set; }

        [BsonIgnoreIfNull]
        public float? Altitude { get; set; }

        [BsonIgnoreIfNull]
        public float? ActualPercentageApplicationRate { get; set; }

        [BsonIgnoreIfNull]
        public float? SetpointPercentageApplicationRate { get; set; }

        /// <summary>
        /// Latitude and Longitude are doubles, unlike the float fields around them, which keeps the
        /// precision coordinates need. Each is nullable on its own, so a position needs both
        /// checked.
        /// </summary>
        [BsonIgnoreIfNull]
        public double? Latitude { get; set; }

        [BsonIgnoreIfNull]
        public double? Longitude { get; set; }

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

        [BsonIgnoreIfNull]
        public bool? RightSectionActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? LeftSectionActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? WorkingStateFromCanBus { get; set; }

        [BsonIgnoreIfNull]
        public bool? PrescriptionSystemInAutoStatusFlag { get; set; }

        [BsonIgnoreIfNull]
        public uint? FlowmeterInstantaneousFreq { get; set; }

        [BsonIgnoreIfNull]
        public uint? FlowmeterAverageFreq { get; set; }

        [BsonIgnoreIfNull]
        public uint? UltrassonicDistance { get; set; }

        [BsonIgnoreIfNull]
        public uint? UltrassonicTemperature { get; set; }

        [BsonIgnoreIfNull]
        public uint? HarvesterSlicerRpm { get; set; }
    }
}
