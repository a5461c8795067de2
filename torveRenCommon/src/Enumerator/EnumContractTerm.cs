/*
 * Two byte-backed enums for contract terms: how a term is billed, and whether it is a new
 * installation, an upgrade or a downgrade. Both carry Portuguese Description labels, and their
 * zero defaults are CASH and Normal.
 */
using System.ComponentModel;

namespace _torveRen.Common.Enumerator;

public enum EnumContractTermBillType : byte
{
    [Description("À vista")]
    CASH = 0,
    
    [Description("À prazo")]
    INSTALLMENT = 1,
    
    [Description("Será gerada toda segunda-feia após a instalação")]
    NEXT_MONDAY = 2,
    
    [Description("20 dias fora do mês")]
    DFM_20 = 3
}

public enum EnumContractTermType : byte
{
    [Description("Nova instalação")]
    Normal = 0,
        
    [Description("Upgrade")]
    Upgrade = 1,
        
    [Description("Downgrade")]
    Downgrade = 2
}
