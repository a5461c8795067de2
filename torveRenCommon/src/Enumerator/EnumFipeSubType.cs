using System.ComponentModel;

namespace _torveRen.Common.Enumerator
{
    public enum EnumFipeSubType
    {
        /// <summary>
        /// NONE is 0 and so is the value of an unset field of this type.
        /// </summary>
        [Description("")]
        NONE = 0,
        [Description("Toco")]
        TOCO = 1,
        /// <summary>
        /// Truck variants are scattered by value: TRUCK 2, TRUCK_QUARTO_EIXO 3, TRUCK_TERCEIRO_EIXO
        /// 26, TRUCK_NONO_EIXO 27 and TRUCK6X4 41. Sorting by number therefore does not group them.
        /// </summary>
        [Description("Truck")]
        TRUCK = 2,
        [Description("Truck 4° Eixo")]
        TRUCK_QUARTO_EIXO = 3,
        /// <summary>
        /// Trailer axle counts are split too: two and three axles sit at 4 and 5, four axles at 33
        /// and again as CARRETA_QUARTO_EIXO at 45, and five to seven axles at 35 to 37.
        /// </summary>
        [Description("Carreta 2 Eixos")]
        CARRETA_DOIS_EIXOS = 4,
        [Description("Carreta 3 Eixos")]
        CARRETA_TRES_EIXOS = 5,
        [Description("Dolly")]
        DOLLY = 6,
        /// <summary>
        /// COLHEDORA_GRAOS (7), COLHEDORA_CANA (8) and COLHEDORA_MEIOSE (44) use underscores, while
        /// the crop-specific harvesters from 85 to 98 are written without them.
        /// </summary>
        [Description("Colhedora de Grãos")]
        COLHEDORA_GRAOS = 7,
        [Description("Colhedora de Cana")]
        COLHEDORA_CANA = 8,
        [Description("Trator")]
        TRATOR = 9,
        [Description("Comboio")]
        COMBOIO = 10,
        [Description("Canavieiro")]
        CANAVIEIRO = 11,
        [Description("Pulverizador")]
        PULVERIZADOR = 12,
        [Description("Combustível")]
        COMBUSTIVEL = 13,
        [Description("Empilhadeira")]
        EMPILHADEIRA = 14,
        [Description("Distribuidor")]
        DISTRIBUIDOR = 15,
        /// <summary>
        /// Numbering resumes at 26 after DISTRIBUIDOR (15).
        /// </summary>
        [Description("Truck 3° Eixo")]
        TRUCK_TERCEIRO_EIXO = 26,
        [Description("Truck 9° Eixo")]
        TRUCK_NONO_EIXO = 27,
        [Description("Plantadeira")]
        PLANTADEIRA = 28,        
        [Description("Micro ônibus")]
        MICROONIBUS = 29,
        [Description("Motoniveladora")]
        MOTONIVELADORA = 30,
        [Description("Escavadeira")]
        ESCAVADEIRA = 31,
        [Description("Costal")]
        COSTAL = 32,
        [Description("Carreta 4 Eixos")]
        CARRETA_QUATRO_EIXOS = 33,
        /// <summary>
        /// SUBSOLADOR (34) is the plain entry; SUBSOLADOR_ADUBADOR (53) in the implements group is
        /// a separate value.
        /// </summary>
        [Description("Subsolador")]
        SUBSOLADOR = 34,
        [Description("Carreta 5 Eixos")]
        CARRETA_CINCO_EIXOS = 35,
        [Description("Carreta 6 Eixos")]
        CARRETA_SEIS_EIXOS = 36,
        [Description("Carreta 7 Eixos")]
        CARRETA_SETE_EIXOS = 37,
        [Description("Rodotrem")]
        RODOTREM = 38,
        [Description("Bitrem")]
        BITREM = 39,
        [Description("Carreta Ls")]
        CARRETA_LS = 40,
        [Description("Truck 6x4")]
        TRUCK6X4 = 41,
        [Description("Torre de iluminação")]
        TORRE_ILUMINACAO = 42,
        [Description("Reboque Smart Calda")]
        SMART_CALDA = 43,
        [Description("Colhedora de Meiose")]
        COLHEDORA_MEIOSE = 44,
        [Description("Carreta quarto eixo")]
        CARRETA_QUARTO_EIXO = 45,

        //Implementos
        [Description("Arado")]
        ARADO = 46,
        [Description("Arado Fixo")]
        ARADO_FIXO = 47,
        [Description("Arado Reversível")]
        ARADO_REVERSIVEL = 48,
        [Description("Arado Discos")]
        ARADO_DE_DISCOS = 49,
        [Description("Arado Aivecas")]
        ARADO_DE_AIVECAS = 50,
        [Description("Grade Aradora")]
        GRADE_ARADORA = 51,
        [Description("Grade Niveladora")]
        GRADE_NIVELADORA = 52,
        [Description("Subsolador Adubador")]
        SUBSOLADOR_ADUBADOR = 53,
        [Description("Escarificador")]
        ESCARIFICADOR = 54,
        [Description("Roçadeira")]
        ROCADEIRA = 55,
        [Description("Plaina Niveladora")]
        PLAINA_NIVELADORA = 56,
        [Description("Rolo Compactador Agrícola")]
        ROLO_COMPACTADOR_AGRICOLA = 57,

        //Plantadeira/Semeadora
        [Description("Plantadeira Convencional")]
        PLANTADEIRA_CONVENCIONAL = 58,
        [Description("Plantadeira Direta")]
        PLANTADEIRA_DIRETA = 59,
        [Description("Plantadeira Adubadora")]
        PLANTADEIRA_ADUBADORA = 60,
        [Description("Semeadora")]
        SEMEADORA = 61,
        [Description("Semeadora Mecânica")]
        SEMEADORA_MECANICA = 62,
        [Description("Semeadora Pneumática")]
        SEMEADORA_PNEUMATICA = 63,
        [Description("Semeadora Combinada")]
        SEMEADORA_COMBINADA = 64,
        [Description("Transplantadora Mudas")]
        TRANSPLANTADORA_DE_MUDAS = 65,

        //Adubador/Fertilizadora
        [Description("Adubadora")]
        ADUBADORA = 66,
        [Description("Distribuidor Fertilizantes")]
        DISTRIBUIDOR_DE_FERTILIZANTES = 67,
        [Description("Fertilizadora Líquida")]
        FERTILIZADORA_LIQUIDA = 68,
        [Description("Sulcador")]
        SULCADOR = 69,
        [Description("Adubadora Arrasto")]
        ADUBADORA_DE_ARRASTO = 70,
        [Description("Adubadora Montada")]
        ADUBADORA_MONTADA = 71,

        //Distribuidor/Fertilizadora
        [Description("Distribuidor Calcário")]
        DISTRIBUIDOR_DE_CALCARIO = 72,
        [Description("Distribuidor Esterco")]
        DISTRIBUIDOR_DE_ESTERCO = 73,

        //Pulverizador
        [Description("Pulverizador Barras")]
        PULVERIZADOR_DE_BARRAS = 74,
        /// <summary>
        /// The sprayer family spans 74 to 80 here, separate from the general PULVERIZADOR at 12.
        /// </summary>
        [Description("Pulverizador Autopropelido")]
        PULVERIZADOR_AUTOPROPELIDO = 75,
        [Description("Pulverizador Arrasto")]
        PULVERIZADOR_DE_ARRASTO = 76,
        [Description("Pulverizador Montado")]
        PULVERIZADOR_MONTADO = 77,
        [Description("Pulverizador Turbo Atomizador")]
        PULVERIZADOR_TURBO_ATOMIZADOR = 78,
        [Description("Atomizador Agrícola")]
        ATOMIZADOR_AGRICOLA = 79,
        [Description("Drone Agrícola Pulverizador")]
        DRONE_AGRICOLA_PULVERIZADOR = 80,

        //Irrigação
        [Description("Pivô Central")]
        PIVOCENTRAL = 81,
        /// <summary>
        /// From the irrigation group on, most multi-word names run together without underscores,
        /// and PA_CARREGADEIRA (99) goes back to them. Enum.Parse needs the exact spelling of each
        /// name.
        /// </summary>
        [Description("Aspersor Agrícola")]
        ASPERSORAGRICOLA = 82,
        [Description("Irrigador de Arrasto")]
        IRRIGADORDEARRASTO = 83,
        [Description("Sistema de Gotejamento")]
        SISTEMADEGOTEJAMENTO = 84,

        //Colhedora
        [Description("Colhedora de Milho")]
        COLHEDORADEMILHO = 85,
        [Description("Colhedora de Soja")]
        COLHEDORADESOJA = 86,
        [Description("Colhedora de Trigo")]
        COLHEDORADETRIGO = 87,
        [Description("Colhedora de Arroz")]
        COLHEDORADEARROZ = 88,
        /// <summary>
        /// COLHEDORADEALGODAO takes 90 right after COLHEDORADEARROZ at 88, so 89 names no member.
        /// </summary>
        [Description("Colhedora de Algodão")]
        COLHEDORADEALGODAO = 90,
        [Description("Colhedora de Batata")]
        COLHEDORADEBATATA = 91,
        [Description("Colhedora de Café")]
        COLHEDORADECAFE = 92,
        [Description("Colhedora de Laranja")]
        COLHEDORADELARANJA = 93,
        [Description("Colhedora de Frutas Cítricas")]
        COLHEDORADEFRUTASCRITICAS = 94,

        /// <summary>
        /// These entries continue without a group comment up to PA_CARREGADEIRA at 99, the last
        /// regular value.
        /// </summary>
        [Description("Colhedora de Forragem")]
        COLHEDORADEFORRAGEM = 95,
        [Description("Ensiladeira")]
        ENSILADEIRA = 96,
        [Description("Picadora de Forragem")]
        PICADORADEFORRAGEM = 97,
        [Description("Colhedora de Feijão")]
        COLHEDORADEFEIJAO = 98,
        [Description("Pá Carregadeira")]
        PA_CARREGADEIRA = 99,

        [Description("Todos")]
        TODOS = 999
    }
}
