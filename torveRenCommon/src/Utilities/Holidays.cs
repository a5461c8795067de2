/*
 * Builds this year's list of Brazilian public holidays, optionally adding the Londrina municipal
 * ones, sorted by date. The year comes from DateTimeUtil.Now each time a list is requested.
 * Fixed-date holidays are set to noon local time and passed through ToUtc with the South America
 * standard time zone value. The movable feasts come from FeriadosMoveis for the same year. GetAll
 * merges the national and municipal lists and sorts again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;

namespace _torveRen.Common.Utilities
{
    public static class Holidays
    {
        private static List<Holiday> GetNational()
        {
            var now = DateTimeUtil.Now.Year;
            var holidays = new List<Holiday>
            {
                new Holiday { Name = "Confraternização Universal", Description = "Início do ano civil", Date = new DateTime(now, 1, 1).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) },
                new Holiday { Name = "Tiradentes", Description = "Em homenagem ao mártir da Inconfidência Mineira", Date = new DateTime(now, 4, 21).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) },
                new Holiday { Name = "Dia do Trabalhador", Description = "Homenagem a todos os trabalhadores", Date = new DateTime(now, 5, 1).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) },
                new Holiday { Name = "Independência", Description = "Proclamação da Independência em relação a Portugal", Date = new DateTime(now, 9, 7).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) },
                new Holiday { Name = "Nossa Senhora Aparecida", Description = "Padroeira do Brasil", Date = new DateTime(now, 10, 12).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) },
                new Holiday { Name = "Finados", Description = "Dia de memória aos mortos", Date = new DateTime(now, 11, 2).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) },
                new Holiday { Name = "Proclamação da República", Description = "Transformação do Império em República", Date = new DateTime(now, 11, 15).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) },
                new Holiday { Name = "Natal", Description = "Celebração tradicional natalina", Date = new DateTime(now, 12, 25).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) }
            };
            // These four entries have no Description and take their dates as FeriadosMoveis
            // provides them, with no noon adjustment applied here.
            var longListHolidays = new FeriadosMoveis(now);
            holidays.Add(new Holiday { Name = "Terça-feira de Carnaval", Date = longListHolidays.TercaCarnaval });
            holidays.Add(new Holiday { Name = "Sexta-feira Santa", Date = longListHolidays.SextaPaixao });
            holidays.Add(new Holiday { Name = "Páscoa", Date = longListHolidays.Pascoa });
            holidays.Add(new Holiday { Name = "Corpus Christi", Date = longListHolidays.CorpusChristi });
            return holidays.OrderBy(x => x.Date).ToList();
        }
        
        private static List<Holiday> GetLondrina()
        {
            var now = DateTimeUtil.Now.Year;
            var holidays = new List<Holiday>
            {
                new Holiday { Name = "Sagrado Coração de Jesus – Padroeiro da Cidade", Date = new DateTime(now, 6, 3).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) },
                new Holiday { Name = "Dia do Funcionário Público Municipal", Date = new DateTime(now, 10, 28).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME), OptionalHoliday = true },
                new Holiday { Name = "Aniversário da Cidade de Londrina", Date = new DateTime(now, 12, 10).AddHours(12).ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) },
            };
            return holidays.OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// The merged list is sorted again because appending the municipal list breaks the date
        /// order; entries with the same date are both kept.
        /// </summary>
        public static List<Holiday> GetAll(bool includeLondrina = true)
        {
            var holidays = GetNational();
            if(includeLondrina)
                holidays.AddRange(GetLondrina());
            return holidays.OrderBy(x => x.Date).ToList();
        }
    }
}
