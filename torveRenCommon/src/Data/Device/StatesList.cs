/*
 * Converts between Brazilian state names and their two-letter UF codes using a fixed in-memory
 * table, and defines small state and state-count holders. Both lookups scan the same list with a
 * case-insensitive comparison. They return an empty string, never null, when nothing matches.
 */
namespace _torveRen.Common.Data.Device
{
    public static class StatesList
    {
        /// <summary>
        /// 27 entries, the 26 states plus the Distrito Federal, each with a unique UF and name, so
        /// the first match is the only match.
        /// </summary>
        private static readonly List<SimpleState> simpleStates = new List<SimpleState>
        {
            new SimpleState
            {
                UF = "AC", StateName = "Acre"
            },
            new SimpleState
            {
                UF = "AL", StateName = "Alagoas"
            },
            new SimpleState
            {
                UF = "AP", StateName = "Amapá"
            },
            new SimpleState
            {
                UF = "AM", StateName = "Amazonas"
            },
            new SimpleState
            {
                UF = "BA", StateName = "Bahia"
            },
            new SimpleState
            {
                UF = "CE", StateName = "Ceará"
            },
            new SimpleState
            {
                UF = "DF", StateName = "Distrito Federal"
            },
            new SimpleState
            {
                UF = "ES", StateName = "Espírito Santo"
            },
            new SimpleState
            {
                UF = "GO", StateName = "Goiás"
            },
            new SimpleState
            {
                UF = "MA", StateName = "Maranhão"
            },
            new SimpleState
            {
                UF = "MT", StateName = "Mato Grosso"
            },
            new SimpleState
            {
                UF = "MS", StateName = "Mato Grosso do Sul"
            },

            new SimpleState
            {
                UF = "MG", StateName = "Minas Gerais"
            },
            new SimpleState
            {
                UF = "PA", StateName = "Pará"
            },
            new SimpleState
            {
                UF = "PB", StateName = "Paraíba"
            },
            new SimpleState
            {
                UF = "PR", StateName = "Paraná"
            },

            new SimpleState
            {
                UF = "PE", StateName = "Pernambuco"
            },

            new SimpleState
            {
                UF = "PI", StateName = "Piauí"
            },

            new SimpleState
            {
                UF = "RJ", StateName = "Rio de Janeiro"
            },

            new SimpleState
            {
                UF = "RN", StateName = "Rio Grande do Norte"
            },

            new SimpleState
            {
                UF = "RS", StateName = "Rio Grande do Sul"
            },

            new SimpleState
            {
                UF = "RO", StateName = "Rondônia"
            },

            new SimpleState
            {
                UF = "RR", StateName = "Roraima"
            },

            new SimpleState
            {
                UF = "SC", StateName = "Santa Catarina"
            },
            new SimpleState
            {
                UF = "SP", StateName = "São Paulo"
            },
            new SimpleState
            {
                UF = "SE", StateName = "Sergipe"
            },
            new SimpleState
            {
                UF = "TO", StateName = "Tocantins"
            }
        };

        /// <summary>
        /// Lowercases both sides, so "são paulo" gives "SP", but accents must match: "Sao Paulo"
        /// finds nothing and returns "". A null name never matches, because every entry has a name,
        /// so it also returns "". ToLower uses the current culture.
        /// </summary>
        public static string GetStateUf(string stateName)
        {
            return simpleStates.FirstOrDefault(x => x.StateName?.ToLower() == stateName?.ToLower())?.UF ?? "";
        }
        /// <summary>
        /// Same matching on the code side, so "rj" gives "Rio de Janeiro" and an unknown code gives
        /// "".
        /// </summary>
        public static string GetStateName(string uf)
        {
            return simpleStates.FirstOrDefault(x => x.UF?.ToLower() == uf?.ToLower())?.StateName ?? "";
        }
    }

    public class SimpleState
    {
        public string StateName { get; set; }
        public string UF { get; set; }
    }

    /// <summary>
    /// Pairs a UF code with an integer value.
    /// </summary>
    public class SimpleStateCount
    {
        public string UF { get; set; }
        public int Value { get; set; }
    }
}
