/*
 * Lookup kinds numbered 1 to 3: CPF, CNPJ or BEARER. The value 0 matches none.
 */
namespace _torveRen.Common.Gateway
{
    public enum TipoConsulta
    {
        CPF = 1,
        CNPJ = 2,
        BEARER = 3,
    }
}
