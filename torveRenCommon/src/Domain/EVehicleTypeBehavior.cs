/*
 * Lists vehicle behavior kinds, each with display text in its Description attribute. The values
 * are explicit and non-contiguous, so casting an integer that is not listed yields an unnamed enum
 * value.
 */
using System.ComponentModel;

namespace _torveRen.Common.Domain;

public enum EVehicleTypeBehavior
{
    [Description("")]
    NONE = 0,
    
    [Description("Truck")]
    TRUCK = 2,
    
    [Description("Colhedora de Grãos")]
    COLHEDORA_GRAOS = 7,
    
    [Description("Colhedora de Cana")]
    COLHEDORA_CANA = 8,
    
    [Description("Trator")]
    TRATOR = 9,
    
    [Description("Pulverizador")]
    PULVERIZADOR = 12,
    
    [Description("Distribuidor")]
    DISTRIBUIDOR = 15,
    
    [Description("Plantadeira")]
    PLANTADEIRA = 28,
    
    [Description("Escavadeira")]
    ESCAVADEIRA = 31,
    
    [Description("Subsolador")]
    SUBSOLADOR = 34,
    
    [Description("Pulverizador Autopropelido")]
    PULVERIZADOR_AUTOPROPELIDO = 75,
    
    [Description("Pá Carregadeira")]
    PA_CARREGADEIRA = 99,
}
