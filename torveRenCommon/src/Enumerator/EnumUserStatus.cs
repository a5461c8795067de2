/*
 * User account states with Portuguese labels. The values 0 to 8 run in order, while UNAVAILABLE
 * stands apart at 99, so a range check over 0 to 8 leaves it out. NOT_VERIFIED is 0, so an account
 * whose status was never set reads as unverified.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumUserStatus
    {
        [Description("Não Verificado")]
        NOT_VERIFIED    = 0,
        [Description("Ativo")]
        ACTIVE          = 1,
        [Description("Deletado")]
        DELETED         = 2,
        [Description("Bloqueado")]
        BLOCKED         = 3,
        [Description("Jurídico")]
        JUDICIAL         = 4,
        [Description("Retorno Jurídico")]
        JUDICIAL_RETURN    = 5,
        [Description("Não Encontrado")]
        NOT_FOUND = 6,
        [Description("Em Teste")]
        ON_TRIAL = 7,
        [Description("Ilimitado")]
        UNLIMITED = 8,
        [Description("Indisponível")]
        UNAVAILABLE     = 99
    }
}
