/*
 * Status values with Portuguese names, numbered 0 to 3 in order. COTACAO is 0 and is the default.
 */
namespace _torveRen.Common.Enumerator
{
    public enum EnumUsebensStatus
    {
        COTACAO   = 0,
        PROPOSTA  = 1,
        VENDA     = 2,
        DELETADO  = 3         
    }
}
