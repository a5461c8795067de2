/*
 * Two enums: kinds of email restriction, and journey report items whose Description attributes
 * hold Portuguese display labels.
 */
namespace _torveRen.Common.Domain
{
    public enum EnumEmailRestrictionType
    {
        BOUNCE,
        COMPLAINT,
        AUTOMATIC_RESPONSE
    }

    /// <summary>
    /// Members have no explicit values, so each number is its declaration position, starting at 0;
    /// inserting a member shifts every later number.
    /// </summary>
    public enum EnumJourneyReport
    {
        [System.ComponentModel.Description("Descanso Tempo de Direção")]
        REST,  //descanso tempo de direcao
        [System.ComponentModel.Description("Refeição")]
        MEAL,  //refeicao 

        [System.ComponentModel.Description("Interjornada")]
        INTERJOURNEY,   //interjornada
        [System.ComponentModel.Description("Ad. Noturno")]
        ADDNIGHT,  //adicional noturno
        [System.ComponentModel.Description("H. Dispensa")]
        TIMEOFF,  //horario de dispensa  

        [System.ComponentModel.Description("H.E 50%")]
        TOTALEXTRAFIFTY,  //Total HE 50%
        [System.ComponentModel.Description("H.E 100%")]
        TOTALEXTRAHUNDRED,  //Total HE 100%
    }
}
