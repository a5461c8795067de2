using System;

namespace _torveRen.Common.Utilities
{
    /// <summary>
    /// The Brazilian holidays that move with Easter in the given year, as plain dates (midnight,
    /// no time zone). Easter comes from the Gregorian computus (Meeus/Jones/Butcher).
    /// </summary>
    public class FeriadosMoveis
    {
        public DateTime Pascoa { get; }
        public DateTime TercaCarnaval { get; }
        public DateTime SextaPaixao { get; }
        public DateTime CorpusChristi { get; }

        public FeriadosMoveis(int year)
        {
            int a = year % 19;
            int b = year / 100;
            int c = year % 100;
            int d = b / 4;
            int e = b % 4;
            int f = (b + 8) / 25;
            int g = (b - f + 1) / 3;
            int h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4;
            int k = c % 4;
            int l = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            int month = (h + l - 7 * m + 114) / 31;
            int day = (h + l - 7 * m + 114) % 31 + 1;

            Pascoa = new DateTime(year, month, day);
            TercaCarnaval = Pascoa.AddDays(-47);
            SextaPaixao = Pascoa.AddDays(-2);
            CorpusChristi = Pascoa.AddDays(60);
        }
    }
}
