using System;

namespace _torveRen.Common.Enumerator
{
    /// <summary>
    /// Each member is one bit of a 64-bit mask, so flags combine with |, &amp; and +. Adding with +
    /// is only right while the operands share no bits.
    /// </summary>
    [Flags] //Enumeracion CAN com bits, que permite o uso de campos "Or" e "And" ou "+" etc.
    public enum EnumCanInformation : long
    {
        NONE  = 0,
        ODO = 1,      // Odometer
        HMTR = 2,      // Hourmeter
        V  = 4,      // Velocity
        RPM = 8,      // Engine RPM
        TFL = 16,     // Total Fuel Used
        NFL = 32,     // Net Fuel Used
        POIL = 64,     // Engine Oil Pressure
        TOIL = 128,    // Engine Oil Temperature
        TENG = 256,    // Engine Coolant Temperature
        PBRK = 512,    // Brake Pressure
        BPOSH = 1024,   // Brake Pedal Position
        APOSH = 2048,   // Accelerator Pedal Postion
        TCAB = 4096,   // Cabin Temperature
        TAMB = 8192,   // Ambient Air Temperature
        LAMP = 16384,  // Ambient Luminance
        RAIN = 32768,  // Raining Detected
        DOOR = 65536,  // Door Open
        AXN2 = 131072,   // Axial Number 2
        AXN3 = 262144,  // Axial Number 3
        GEAR = 524288,  // Engaged Gear
        BNGL = 1048576,  // Buzzer
        VPWR = 2097152,  // Voltage Power
        WRKH = 4194304,   // Work Hours
        KGPD = 8388608,   // Kilograms per day
        PDLS = 16777216,  // Pedals
        PLHT = 33554432,   // Platform Height
        ERRCD= 67108864,  // Can Errors code
        GRHM = 134217728, // GrainHarvester = Monitor de colheita 
        PCUT = 268435456, // High Cut Position
        HCUT = 536870912, // Platform Cut Position
        RPMX = 1073741824, // engine speed rpm value x 10
        /// <summary>
        /// From here on the values exceed int range, which is why the underlying type is long; keep
        /// a long for them.
        /// </summary>
        PVPP = 2147483648,  // Platform Speed
        PVPK = 4294967296, // Package FrameXF4
        PVVZ = 8589934592,  // Vehicle Speed
        PVVT = 17179869184, // Static Speed
        PVAT = 34359738368, // Hookup Type
        /// <summary>
        /// Shifting 1L, not 1, matters: 1 &lt;&lt; 37 on an int wraps the shift count to 5 and
        /// gives 32.
        /// </summary>
        GPS = 1L << 37,      // 137438953472
        THDR = 1L << 38,     // 274877906944
        PVSC = 1L << 39,     // 549755813888
        GRAT = 1L << 40,     // 1099511627776
        SEED = 1L << 41,
        TRQE = 1L << 42,
        PVFX = 1L << 43,
        WGHT = 1L << 44,
        TPWR = 1L << 45,
        SLPX = 1L << 46,  
        SLPY = 1L << 47,
        PWR = 1L << 48,
        FREQ = 1L << 49,
        SNSR = 1L << 50,  
        TRBP = 1L << 51,  
        CHRG = 1L << 52,
        ACPC = 1L << 53,
        ACNC = 1L << 54,
        IFL = 1L << 55,
        TAAD = 1L << 56,
        BMTR = 1L << 57,
        SEEDX = 1L << 58,
        LFL = 1L << 59,
        ALT = 1L << 60,
        PVFR = 1L << 61,
        /// <summary>
        /// Bit 62 is the last positive bit; 1L &lt;&lt; 63 would make the value negative.
        /// </summary>
        FTAR = 1L << 62,

        //Funcionalidades especiais
        ADBLUE = HMTR + ODO,
        AWW  = V + ODO,
        ETFC = V + ODO + HMTR

    }
}
