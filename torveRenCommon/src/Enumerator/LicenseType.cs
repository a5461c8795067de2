/*
 * License durations with Portuguese labels. The numbers do not follow length: OneYear to
 * ThreeYears are 1 to 3, then SixMonths is 4, TwoMonths 5 and OneMonth 6, and ThreeMonths through
 * ElevenMonths are 7 to 14. Comparing by value therefore does not order by duration. Renovation is
 * 0, so it is the default.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum LicenseType
    {
        [Description("Licença de Renovação")]
        Renovation = 0,

        [Description("Licença de um ano")]
        OneYear = 1,

        [Description("Licença de dois anos")]
        TwoYears = 2,

        [Description("Licença de três anos")]
        ThreeYears = 3,

        [Description("Licença de seis meses")]
        SixMonths = 4,

        [Description("Licença de dois meses")]
        TwoMonths = 5,

        [Description("Licença de um mês")]
        OneMonth = 6,

        [Description("Licença de três meses")]
        ThreeMonths = 7,

        [Description("Licença de quatro meses")]
        FourMonths = 8,

        [Description("Licença de cinco meses")]
        FiveMonths = 9,

        [Description("Licença de sete meses")]
        SevenMonths = 10,

        [Description("Licença de oito meses")]
        EighthMonths = 11,

        [Description("Licença de nove meses")]
        NineMonths = 12,

        [Description("Licença de dez meses")]
        TenMonths = 13,

        [Description("Licença de onze meses")]
        ElevenMonths = 14
    }
}
