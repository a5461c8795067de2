namespace _torveRen.Common.Utilities;

/// <summary>
/// Static unit and rate helpers. The decimal overloads hold the arithmetic, and each double
/// overload casts to decimal and back, so doubles outside decimal range or NaN throw
/// OverflowException.
/// </summary>
public static class Calculator
{
    #region Decimal

    /// <summary>
    /// Calcula a velocidade em metros por segundo
    /// </summary>
    /// <param name="velocity">Velocidade</param>
    /// <returns>Velocidade em metros por segundo</returns>
    public static double MeterPerSecond(this double velocity) => (double)MeterPerSecond((decimal)velocity);

    /// <summary>
    /// Calcula a velocidade em metros por segundo
    /// </summary>
    /// <param name="velocity">Velocidade</param>
    /// <returns>Velocidade em metros por segundo</returns>
    public static decimal MeterPerSecond(this decimal velocity) => velocity / 3.6m;

    /// <summary>
    /// Calcula a semente por metro quadrado
    /// </summary>
    /// <param name="seeds">Sementes</param>
    /// <param name="speed">Velocidade do operação</param>
    /// <param name="sec">Segundos por minuto</param>
    /// <returns>Semente por metro quadrado</returns>
    public static double SeedPerSecondToSeedPerMeter(this double seeds, double speed, double sec = 1) => (double)SeedPerSecondToSeedPerMeter((decimal)seeds, (decimal)speed, (decimal)sec);

    /// <summary>
    /// Calcula a semente por metro quadrado
    /// </summary>
    /// <param name="seeds">Sementes</param>
    /// <param name="speed">Velocidade do operação</param>
    /// <param name="sec">Segundos por minuto</param>
    /// <returns>Semente por metro quadrado</returns>
    public static decimal SeedPerSecondToSeedPerMeter(this decimal seeds, decimal speed, decimal sec) => seeds / speed.MeterPerSecond() / sec;

    /// <summary>
    /// Calcula o kilograma por segundo
    /// </summary>
    /// <param name="kilogram">Kilograma</param>
    /// <param name="period">Periodo de tempo</param>
    /// <returns>Kilograma por segundo</returns>
    /// <remarks>Uma hora o periodo precisa ser 3600</remarks>
    public static double KilogramPerSecond(double kilogram, int period) => (double)KilogramPerSecond((decimal)kilogram, period);

    /// <summary>
    /// Calcula o kilograma por segundo
    /// </summary>
    /// <param name="kilogram">Kilograma</param>
    /// <param name="period">Periodo de tempo segundo</param>
    /// <returns>Kilograma por segundo</returns>
    /// <remarks>Uma hora o periodo precisa ser 3600</remarks>
    public static decimal KilogramPerSecond(decimal kilogram, int period) => kilogram / period;

    /// <summary>
    /// Calcula o kilograma por metro
    /// </summary>
    /// <param name="velocity">Velocidade</param>
    /// <param name="weight">Peso</param>
    /// <param name="period">Periodo de tempo</param>
    /// <param name="barSize">Barra em metros</param>
    /// <returns>Kilograma por metro</returns>
    public static double KilogramPerMeter(double velocity, double weight, int period, double barSize) => (double)KilogramPerMeter((decimal)velocity, (decimal)weight, period, (decimal)barSize);

    /// <summary>
    /// Calcula o kilograma por metro
    /// </summary>
    /// <param name="velocity">Velocidade</param>
    /// <param name="weight">Peso</param>
    /// <param name="period">Periodo de tempo</param>
    /// <param name="barSize">Barra em metros</param>
    /// <returns>Kilograma por metro</returns>
    public static decimal KilogramPerMeter(decimal velocity, decimal weight, int period, decimal barSize)
    {
        // Area covered per second: km/h becomes m/s, times the bar width in metres. Example: 18
        // km/h is 5 m/s, and with a 10 m bar that is 50 m²/s.
        var mps = velocity.MeterPerSecond() * barSize;
        // With period 3600 a weight given per hour becomes per second. A period of zero throws
        // DivideByZeroException.
        var kps = KilogramPerSecond(weight, period);

        // kg/s divided by m²/s gives kg per square metre, despite the method name. Example: 360 kg
        // over 3600 s is 0.1 kg/s, and 0.1 / 50 = 0.002 kg/m². A zero velocity or bar width throws
        // DivideByZeroException.
        return kps / mps;
    }

    /// <summary>
    /// Calcula o kilograma por hectare
    /// </summary>
    /// <param name="velocity">Velocidade</param>
    /// <param name="weight">Peso</param>
    /// <param name="period">Periodo de tempo</param>
    /// <param name="barSize">Barra em metros</param>
    /// <returns>Kilograma por hectare</returns>
    public static double KilogramPerHa(double velocity, double weight, int period, double barSize) => (double)KilogramPerHa((decimal)velocity, (decimal)weight, period, (decimal)barSize);

    /// <summary>
    /// Calcula o kilograma por hectare
    /// </summary>
    /// <param name="velocity">Velocidade</param>
    /// <param name="weight">Peso</param>
    /// <param name="period">Periodo de tempo</param>
    /// <param name="barSize">Barra em metros</param>
    /// <returns>Kilograma por hectare</returns>
    public static decimal KilogramPerHa(decimal velocity, decimal weight, int period, decimal barSize)
    {
        // 10000 square metres per hectare, so 0.002 kg/m² becomes 20 kg/ha.
        return KilogramPerMeter(velocity, weight, period, barSize) * 10000M;
    }

    /// <summary>
    /// Calcula a saca por alqueire
    /// </summary>
    /// <param name="velocity">Velocidade</param>
    /// <param name="weight">Peso</param>
    /// <param name="period">Periodo de tempo</param>
    /// <param name="barSize">Barra em metros</param>
    /// <returns>Sacas por alqueire</returns>
    public static double BagPerBushel(double velocity, double weight, int period, double barSize) => (double)BagPerBushel((decimal)velocity, (decimal)weight, period, (decimal)barSize);

    /// <summary>
    /// Calcula a saca por alqueire
    /// </summary>
    /// <param name="velocity">Velocidade</param>
    /// <param name="weight">Peso</param>
    /// <param name="period">Periodo de tempo</param>
    /// <param name="barSize">Barra em metros</param>
    /// <returns>Sacas por alqueire</returns>
    public static decimal BagPerBushel(decimal velocity, decimal weight, int period, decimal barSize)
    {
        // Kilograms per hectare are divided by 60 to give bags, then multiplied by 2.42 hectares
        // per alqueire. Example: 600 kg/ha gives 10 bags/ha, which is 24.2 bags per alqueire.
        return KilogramPerHa(velocity, weight, period, barSize) / 60M * 2.42m;
    }

    #endregion Decimal

    #region Units

    /// <summary>
    /// Converte metro quadrado em hectare
    /// </summary>
    /// <param name="value">Metro quadrado</param>
    /// <returns>Hectare</returns>
    public static double? SquareMeterToHectare(this double? value) => value == null ? null : SquareMeterToHectare((double)value);

    /// <summary>
    /// Converte metro quadrado em hectare
    /// </summary>
    /// <param name="value">Metro quadrado</param>
    /// <returns>Hectare</returns>
    public static double SquareMeterToHectare(this double value) => value / (double)10000;

    /// <summary>
    /// Converte kilometro hora em metros por minuto
    /// </summary>
    /// <param name="value">Kilometro hora</param>
    /// <returns>Metros por minuto</returns>
    public static double? KilometerHourToMeterMinute(this double? value) => value / (double)0.06;

    /// <summary>
    /// Converte kilometro hora em metros por segundo
    /// </summary>
    /// <param name="value">Kilometro hora</param>
    /// <returns>Metros por segundo</returns>
    public static double? KilometerHourToMeterSecond(this double? value) => value == null ? null : KilometerHourToMeterSecond((double)value);

    /// <summary>
    /// Converte kilometro hora em metros por segundo
    /// </summary>
    /// <param name="value">Kilometro hora</param>
    /// <returns>Metros por segundo</returns>
    public static double KilometerHourToMeterSecond(this double value) => value / (double)3.6;

    /// <summary>
    /// Converte litro por hectare em litro por metro quadrado
    /// </summary>
    /// <param name="value">Litro por hectare</param>
    /// <returns>Litro por metro quadrado</returns>
    public static double? LiterHectareToLiterSquareMeter(this double? value) => value / (double)10000; /* / 1e+4 = 10^4 */

    /// <summary>
    /// Converte litro por metro quadrado em litro por hectare
    /// </summary>
    /// <param name="value">Litro por metro quadrado</param>
    /// <returns>Litro por hectare</returns>
    public static double? LiterSquareMeterToLiterHectare(this double? value) => value * (double)10000; /* * 1e+4 = 10^4 */

    /// <summary>
    /// Converte double para string com ponto (.)
    /// </summary>
    /// <param name="value">Double</param>
    /// <returns>String com ponto</returns>
    public static string ToStringNumber(this double? value) => value == null ? "" : value.ToString().Replace(",", ".");

    /// <summary>
    /// Converte double para string com ponto (.)
    /// </summary>
    /// <param name="value">Double</param>
    /// <returns>String com ponto</returns>
    public static string ToStringNumber(this double value) => value.ToString().Replace(",", ".");

    /// <summary>
    /// Quebra arredondando o decimal a partir de determinado q casa decimal 
    /// </summary>
    /// <param name="value">Value double</param>
    /// <param name="digits">Quantidade decimal</param>
    /// <returns>Double arredondado</returns>
    public static double Round(this double value, int digits) => Math.Round(value, digits);

    /// <summary>
    /// Quebra arredondando o decimal a partir de determinado q casa decimal 
    /// </summary>
    /// <param name="value">Value double</param>
    /// <param name="digits">Quantidade decimal</param>
    /// <returns>Double arredondado</returns>
    public static double? Round(this double? value, int digits) => value == null ? null : Math.Round((double)value, digits);
    #endregion Units

    #region Max

    /// <summary>
    /// Encontra valor maximo, quando vazio retorna 0;
    /// </summary>
    /// <param name="values">Lista</param>
    /// <returns>Valor ou 0</returns>
    public static double MaxZero(this List<double> values) => values.Count > 0 ? values.Max() : 0D;

    /// <summary>
    /// Encontra valor maximo, quando vazio retorna 0;
    /// </summary>
    /// <param name="values">Lista</param>
    /// <returns>Valor</returns>
    public static double MaxZero(this IEnumerable<double> values) => values.Any() ? values.Max() : 0D;

    /// <summary>
    /// Encontra valor maximo, quando vazio retorna 0;
    /// </summary>
    /// <param name="values">Lista</param>
    /// <returns>Valor ou 0</returns>
    public static double MaxZero(this IEnumerable<double?> values) => values.Any() ? (values.Max() ?? 0D) : 0D;

    /// <summary>
    /// Encontra valor maximo, quando vazio retorna 0;
    /// </summary>
    /// <param name="values">Lista</param>
    /// <returns>Valor ou 0</returns>
    public static decimal MaxZero(this List<decimal> values) => values.Count > 0 ? values.Max() : 0;

    /// <summary>
    /// Encontra valor maximo, quando vazio retorna 0;
    /// </summary>
    /// <param name="values">Lista</param>
    /// <returns>Valor ou 0</returns>
    public static int MaxZero(this List<int> values) => values.Count > 0 ? values.Max() : 0;

    /// <summary>
    /// Encontra valor maximo, quando vazio retorna 0;
    /// </summary>
    /// <param name="values">Lista</param>
    /// <returns>Valor ou 0</returns>
    public static long MaxZero(this List<long> values) => values.Count > 0 ? values.Max() : 0;
    #endregion Max

    #region Corte de Barra

    /// <summary>
    /// Identifica o corte de barra de acordo com o evento 
    /// </summary>
    /// <param name="device">Device</param>
    /// <param name="eventTag">Evento do equipamento</param>
    /// <param name="section">bitmask section</param>
    /// <param name="barWidth">Tamanho da barra em milimetro</param>
    /// <returns></returns>
    public static List<double> SpraySectionBar(Domain.Device device, Enumerator.EnumBelbeVikEvent? eventTag, int? section, double barWidth)
    {
        // A known profile returns before SpraySectionsMode or the event tag are looked at, so for
        // these devices the profile decides the section layout.
        if (device.IsXirgo && device.XirgoProfile != null)
        {
            // Profiles not listed here fall through to the section-count and event-tag rules
            // below.
            switch (device.XirgoProfile)
            {
                case Enumerator.EnumXirgoProfile.KUHN_PULV_BOXER_H:
                case Enumerator.EnumXirgoProfile.KUHN_PULV_FIGHTER:
                case Enumerator.EnumXirgoProfile.KUHN_PULV_STRONGER:
                case Enumerator.EnumXirgoProfile.KUHN_PULV_BOXER_M:
                    return CalculateSpraySectionsWith8(section, barWidth);
                case Enumerator.EnumXirgoProfile.KUHN_DISTR_ACCURA:
                    return CalculateSpraySectionsWith2(section, barWidth);
            }
        }

        // If SpraySectionsMode is not an integer, int.Parse throws. That exception is swallowed
        // here and the event-tag rules are used instead.
        try
        {
            if (!string.IsNullOrEmpty(device.SpraySectionsMode))
            {
                // SpraySectionsMode holds the total number of sections, split evenly between the
                // two sides.
                var (right, left) = IdentifySpraySections(int.Parse(device.SpraySectionsMode), section, barWidth);
                // The result always holds two entries, right first and then left. Every branch
                // below keeps that order.
                return [right, left];
            }
        }
        catch (Exception) { }

        #region Obsoleto
        // With no profile, no section mode and no event tag, the 8-section layout is used.
        if (eventTag != null)
        {
            switch (eventTag)
            {
                // 2 sections
                case Enumerator.EnumBelbeVikEvent.EVNT_ACCURA_FT01:
                case Enumerator.EnumBelbeVikEvent.EVNT_ACCURA_FT02:
                    return CalculateSpraySectionsWith2(section, barWidth);

                // 8 sections
                case Enumerator.EnumBelbeVikEvent.EVNT_PLV_FT_01:
                    return CalculateSpraySectionsWith8(section, barWidth);

                // 9 sections
                case Enumerator.EnumBelbeVikEvent.EVNT_KUHN_FT01:
                case Enumerator.EnumBelbeVikEvent.EVNT_PLV_FT08:
                case Enumerator.EnumBelbeVikEvent.EVNT_PLV_FT_02:
                    return CalculateSpraySectionsWith9(section, barWidth);

                // 7 sections
                case Enumerator.EnumBelbeVikEvent.EVNT_PLV_FT_04:
                    return CalculateSpraySectionsWith7(section, barWidth);
                default:
                    // valor padrão que tinha antes
                    return CalculateSpraySectionsWith8(section, barWidth);
            }
        }
        return CalculateSpraySectionsWith8(section, barWidth);
        #endregion
    }

    /// <summary>
    /// Returns the open width of each side in metres. The low countSections/2 bits belong to the
    /// right side and the next bits to the left side. Counting from bit 0, the first set bit of a
    /// side marks how many outer sections are closed on that side.
    /// </summary>
    public static (double right, double left) IdentifySpraySections(int countSections, int? section, double barWidth)
    {
        // Example: with 8 sections, max is 255, meaning every bit is set and all sections are
        // open.
        var max = (int)Math.Pow(2, countSections) - 1;
        // A null section mask is treated as fully open.
        var bitSection = section ?? max;
        // With an odd count, the middle section is dropped by the integer division.
        var countSectionPerSide = countSections / 2;
        // barWidth is in millimetres, so each section is half the bar divided by the sections per
        // side. Example: 24000 mm with 8 sections gives 3 m per section.
        var barSize = barWidth / 1000 / 2 / countSectionPerSide;
        if (bitSection == max)
        {
            return (barSize * countSectionPerSide, barSize * countSectionPerSide);
        }
        var firstBitActiveRight = default(int?);
        var firstBitActiveLeft = default(int?);
        for (var i = 0; i < countSectionPerSide; i++)
        {
            if (!firstBitActiveRight.HasValue && (bitSection & (int)Math.Pow(2, i)) > 0)
            {
                firstBitActiveRight = i;
            }
            if (!firstBitActiveLeft.HasValue && (bitSection >> countSectionPerSide & (int)Math.Pow(2, i)) > 0)
            {
                firstBitActiveLeft = i;
            }
            if (firstBitActiveRight.HasValue && firstBitActiveLeft.HasValue)
            {
                break;
            }
        }
        // A side with no set bit gets countSectionPerSide here, which reports that side as
        // closed.
        var countRight = firstBitActiveRight ?? countSectionPerSide;
        var countLeft = firstBitActiveLeft ?? countSectionPerSide;
        // Example: with 8 sections and mask 0b00110100, the right side first sets bit 2, so it is
        // 2 sections or 6 m. The left side is bits 4-7 shifted down and first sets bit 0, so it is
        // 4 sections or 12 m.
        return (barSize * (countSectionPerSide - countRight), barSize * (countSectionPerSide - countLeft));
    }

    /// <summary>
    /// Bits 0-3 belong to the right side and bits 4-7 to the left side, and the flag tested first
    /// wins. Bit 0 on the right or bit 7 on the left alone counts as that whole side being open.
    /// </summary>
    private static List<double> CalculateSpraySectionsWith8(int? section, double barWidth)
    {
        // todas as secoes abertas
        var actualFlagAll = section == null || (section & 255) == 255; // 11111111

        var actualFlagRight1 = section != null && (section.Value & 8) == 8; // 00001000      1
        var actualFlagRight2 = section != null && (section.Value & 4) == 4; // 00000100      1
        var actualFlagRight3 = section != null && (section.Value & 2) == 2; // 00000010      1
        var actualFlagRight4 = section != null && (section.Value & 1) == 1; // 00000001      1
        var actualFlagLeft1 = section != null && (section.Value & 16) == 16; // 00010000      1
        var actualFlagLeft2 = section != null && (section.Value & 32) == 32; // 00100000      1
        var actualFlagLeft3 = section != null && (section.Value & 64) == 64; // 01000000      1
        var actualFlagLeft4 = section != null && (section.Value & 128) == 128; //10000000      1

        double right, left;
        var spray = 4;
        // Each side has 4 sections, so each section is barWidth/8 in metres. Example: 24000 mm
        // gives 3 m.
        var barSize = barWidth / 1000 / 2 / spray;
        var result = new List<double>();
        if (actualFlagAll)
        {
            result.Add(barSize * spray);
            result.Add(barSize * spray);
            return result;
        }
        if (actualFlagRight4)
        {
            right = barSize * 4.0;
        }
        else if (actualFlagRight3)
        {
            right = barSize * 3.0;
        }
        else if (actualFlagRight2)
        {
            right = barSize * 2.0;
        }
        else if (actualFlagRight1)
        {
            right = barSize;
        }
        else
        {
            right = 0;
        }

        if (actualFlagLeft4)
        {
            left = barSize * 4.0;
        }
        else if (actualFlagLeft3)
        {
            left = barSize * 3.0;
        }
        else if (actualFlagLeft2)
        {
            left = barSize * 2.0;
        }
        else if (actualFlagLeft1)
        {
            left = barSize;
        }
        else
        {
            left = 0;
        }

        result.Add(right);
        result.Add(left);

        return result;
    }

    /// <summary>
    /// Nine sections with a shared middle bit. Bit 0 (S1) gives the full right side and bit 8 (S9)
    /// gives the full left side. S5 alone leaves half a section on each side.
    /// </summary>
    private static List<double> CalculateSpraySectionsWith9(int? section, double barWidth)
    {
        // todas as secoes abertas
        var actualFlagAll = section == null || (section.Value & 511) == 511; // 111111111
        var actualCouplingS1 = section != null && (section.Value & 1) == 1;
        var actualCouplingS2 = section != null && (section.Value & 2) == 2;
        var actualCouplingS3 = section != null && (section.Value & 4) == 4;
        var actualCouplingS4 = section != null && (section.Value & 8) == 8;
        var actualCouplingS5 = section != null && (section.Value & 16) == 16;
        var actualCouplingS6 = section != null && (section.Value & 32) == 32;
        var actualCouplingS7 = section != null && (section.Value & 64) == 64;
        var actualCouplingS8 = section != null && (section.Value & 128) == 128;
        var actualCouplingS9 = section != null && (section.Value & 256) == 256;

        double right, left;
        var spray = 4.5;
        // The bar is divided into 9 equal sections, and each side covers 4.5 of them.
        var barSize = barWidth / 1000 / (spray * 2);
        var result = new List<double>();
        if (actualFlagAll)
        {
            result.Add(barSize * spray);
            result.Add(barSize * spray);
            return result;
        }
        if (actualCouplingS1)
        {
            right = barSize * 4.5;
        }
        else if (actualCouplingS2)
        {
            right = barSize * 3.5;
        }
        else if (actualCouplingS3)
        {
            right = barSize * 2.5;
        }
        else if (actualCouplingS4)
        {
            right = barSize * 1.5;
        }
        else if (actualCouplingS5)
        {
            right = barSize * 0.5;
        }
        else
        {
            right = 0;
        }

        if (actualCouplingS9)
        {
            left = barSize * 4.5;
        }
        else if (actualCouplingS8)
        {
            left = barSize * 3.5;
        }
        else if (actualCouplingS7)
        {
            left = barSize * 2.5;
        }
        else if (actualCouplingS6)
        {
            left = barSize * 1.5;
        }
        else if (actualCouplingS5)
        {
            left = barSize * 0.5;
        }
        else
        {
            left = 0;
        }

        result.Add(right);
        result.Add(left);

        return result;
    }

    /// <summary>
    /// Seven sections with the flags on alternating bits. The right side uses bits 8, 10, 12 and
    /// 14, and the left side uses bits 0, 2 and 4. The half-section middle is tested through bit 8
    /// for both sides.
    /// </summary>
    private static List<double> CalculateSpraySectionsWith7(int? section, double barWidth)
    {
        // todas as secoes abertas
        var actualFlagAll = section == null || (section & 255) == 255; // 11111111

        var actualFlagRight1 = section != null && (section.Value & 16384) == 16384; // 0100000000000000    1
        var actualFlagRight2 = section != null && (section.Value & 4096) == 4096; // 0001000000000000      1
        var actualFlagRight3 = section != null && (section.Value & 1024) == 1024; // 0000010000000000      1
        var actualFlagRight4 = section != null && (section.Value & 256) == 256; //  0000000100000000      1
        var actualFlagLeft1 = section != null && (section.Value & 1) == 1; //        0000000000000001      1
        var actualFlagLeft2 = section != null && (section.Value & 4) == 4; //        0000000000000100      1
        var actualFlagLeft3 = section != null && (section.Value & 16) == 16; //      0000000000010000      1

        double right, left;
        var spray = 3.5;
        // The bar is divided into 7 equal sections, and each side covers 3.5 of them.
        var barSize = barWidth / 1000 / (spray * 2);
        var result = new List<double>();
        if (actualFlagAll)
        {
            result.Add(barSize * spray);
            result.Add(barSize * spray);
            return result;
        }
        if (actualFlagRight1)
        {
            right = barSize * 3.5;
        }
        else if (actualFlagRight2)
        {
            right = barSize * 2.5;
        }
        else if (actualFlagRight3)
        {
            right = barSize * 1.5;
        }
        else if (actualFlagRight4)
        {
            right = barSize * 0.5;
        }
        else
        {
            right = 0;
        }

        if (actualFlagLeft3)
        {
            left = barSize * 3.5;
        }
        else if (actualFlagLeft2)
        {
            left = barSize * 2.5;
        }
        else if (actualFlagLeft1)
        {
            left = barSize * 1.5;
        }
        else if (actualFlagRight4)
        {
            left = barSize * 0.5;
        }
        else
        {
            left = 0;
        }

        result.Add(right);
        result.Add(left);
        return result;
    }

    /// <summary>
    /// Two sections: bit 2 opens the right side and bit 0 opens the left. A null mask leaves both
    /// sides at 0, unlike the other layouts, where null means fully open.
    /// </summary>
    private static List<double> CalculateSpraySectionsWith2(int? section, double barWidth)
    {
        var actualCouplingR = section != null && (section.Value & 4) == 4;
        var actualCouplingL = section != null && (section.Value & 1) == 1;
        var right = 0.0;
        var left = 0.0;

        var spray = 2;
        // Each side is one of the 2 sections, so an open side reports half the bar width.
        var barSize = barWidth / 1000 / spray;
        var result = new List<double>();
        if (actualCouplingR)
        {
            right = barSize;
        }
        if (actualCouplingL)
        {
            left = barSize;
        }

        result.Add(right);
        result.Add(left);
        return result;
    }
    #endregion Corte de Barra

    #region Sum Absolutes
    public static double GetSumOfAbsolutes(this List<double> list, int? min = null, int? max = null) => (double)list.ConvertAll(System.Convert.ToDecimal).GetSumOfAbsolutes(min, max);

    /// <summary>
    /// Retorna a soma de todas as diferenças positivas e desconsidera as diferenças negativas.
    /// Isso irá refletir sempre a área de consumo líquida, ignorando as operações em áreas inválidas.    
    /// </summary>
    /// <date>01-06-2020</date>
    /// <param name="list">Lista de volume</param>
    /// <param name="min">min de mostragem da desvio padrão</param>
    /// <param name="max">Max de mostragem da desvio padrão</param>
    /// <returns>Soma dos volumes</returns>
    public static decimal GetSumOfAbsolutes(this List<decimal> list, int? min = null, int? max = null)
    {
        var sum = (decimal)0;
        // Values outside one standard deviation of the mean are dropped before the increases are
        // summed. min and max are not used. An empty list throws at Average.
        var sd = Statistics.GetStandardDeviation(list);
        var mean = list.Average();
        var standardDeviationMax = mean + (sd * 1);
        var standardDeviationMin = mean - (sd * 1);
        var listModified = new List<decimal>();
        for (var i = 0; i < list.Count; i++)
        {
            if (list[i] >= standardDeviationMin && list[i] <= standardDeviationMax)
            {
                listModified.Add(list[i]);
            }
        }
        // Only rises between consecutive kept values are added, and drops are ignored. Example:
        // 10, 12, 11, 15 gives 2 + 4 = 6.
        for (var i = 1; i < listModified.Count; i++)
        {
            var actual = listModified[i];
            var previous = listModified[i - 1];

            if (actual > previous)
            {
                var result = actual - previous;
                sum += result;
            }
        }
        return sum;
    }

    public static double GetSumOfAbsolutes(this List<double> list, bool excludeNegative = true, bool excludeStandardDeviation = false) => (double)list.ConvertAll(System.Convert.ToDecimal).GetSumOfAbsolutes(excludeNegative, excludeStandardDeviation);

    /// <summary>
    /// Retorna a soma de todas as diferenças positivas e desconsidera as diferenças negativas.
    /// Isso irá refletir sempre a área de consumo líquida, ignorando as operações em áreas inválidas.    
    /// </summary>
    /// <date>01-06-2020</date>
    /// <param name="list">Lista de volume</param>
    /// <param name="excludeNegative">Desconsiderar a negatividade</param>
    /// <param name="excludeStandardDeviation">Remove os 2 desvios padrões</param>
    /// <returns>Soma dos volumes</returns>
    public static decimal GetSumOfAbsolutes(this List<decimal> list, bool excludeNegative = true, bool excludeStandardDeviation = false)
    {
        var sum = (decimal)0;

        // When this is false, outliers are kept and every value is compared as given.
        if (excludeStandardDeviation)
        {
            var sd = Statistics.GetStandardDeviation(list);
            var mean = list.Average();
            var standardDeviationMax = mean + (sd * 1);
            var standardDeviationMin = mean - (sd * 1);
            var listModified = new List<decimal>();
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i] >= standardDeviationMin && list[i] <= standardDeviationMax)
                {
                    listModified.Add(list[i]);
                }
            }
            // Filtering keeps the original order, so consecutive pairs are taken from the values
            // that remain.
            list = listModified;
        }

        for (var i = 1; i < list.Count; i++)
        {
            var actual = list[i];
            var previous = list[i - 1];

            if (actual > previous)
            {
                var result = actual - previous;

                // This branch only runs when actual > previous, so result is already positive here
                // and the check never changes it.
                if (excludeNegative && result < 0)
                {
                    result = 0;
                }
                sum += result;
            }
        }
        return sum;
    }

    /// <summary>
    /// Item1 is the value and Item2 its weight. Example: (10, 1) and (20, 3) give 70 / 4 = 17.5.
    /// </summary>
    public static double GetWeightedAverage(this List<Tuple<double, double>> list)
    {
        var sum = list.Sum(x => x.Item1 * x.Item2);

        var weightedSum = list.Sum(x => x.Item2);

        // An empty list or weights that sum to zero throw instead of returning NaN.
        if (weightedSum != 0)
        {
            return sum / weightedSum;
        }
        else
        {
            throw new DivideByZeroException("Your message here");
        }
    }
    #endregion Sum Absolutes
}
