/*
 * Maps an iccd number to a carrier label by its first thirteen digits, and maps a SIM card status
 * to a Portuguese label.
 */
using _torveRen.Common.Enumerator;
using System.Linq;
using static _torveRen.Common.Text.Text;

namespace _torveRen.Common.Utilities;

public static class ProviderTelecom
{
    /// <summary>
    /// Non-digits are stripped first. Fewer than six digits returns the not-found text. Six to
    /// thirteen digits leave initials empty, which matches no case, so the result is an empty
    /// string. Longer inputs are matched on their 13-digit prefix, and an unknown prefix is
    /// returned unchanged as the label.
    /// </summary>
    public static string GetName(string iccd)
    {
        iccd = Text.Text.OnlyNumbers(iccd);

        if (string.IsNullOrEmpty(iccd) || iccd.Length < 6)
        {
            return "Não encontrado";
        }

        var initials = "";

        if (iccd.Length > 13)
        {
            initials = iccd.Substring(0, 13);
        }

        // One prefix splits into two labels by testing the whole digit string, not only the
        // prefix, against the ChipsOnlink list.
        return initials switch
        {
            "8955064210700" or "8955064232900" => "VIVO",
            "8955070000000" => "TERAPAR",
            "8955320200000" => "ALGAR",
            "8944538523012" or "8944538523013" or "8944538523014" or "8944538523015" or "8944538523016" or "8944538523017" or "8944538523018" or "8944538523019" or "8955170000200" or "8955170000201" or "8955170000202" or "8955170000203" or "8955170000204" or "8955170000205" or "8955170000206" or "8955170000207" or "8955170000208" or "8955170220423" => "ESEYE",
            "8955180500000" => ChipsOnlink.GetAllVodafone.Contains(iccd) ? "VODAFONE(Onlink)" : "VODAFONE",
            "8955180500002" => "VODAFONE+",
            "8955180800000" => "CONNECT 4.0",
            "8955180540057" => "ARQIA BANDA LARGA",
            "8955180800001" or "8955180820052" or "8955180800052" or "8955180820090" => "CONNECT TRIPLE",
            "8935103196100" or "8935103196101" => "OPTIMUS",
            "8970199180724" or "8970199191211" => "BEELINE",
            "8955053419002" or "8955053215003" or "8955053711001" or "8955053212003" or
            "8955053411003" or "8955053418003" or "895505341" or "895505321" or "8955053211003" or
            "8955053710000" or "8955053715000" or "8955053112003" or "8955053412004" or
            "8955053415004" or "8955053712000" or "8955053115002" => "CLARO",
            _ => initials,
        };
    }

    /// <summary>
    /// Any status without a case, including values outside the four listed, maps to an empty
    /// string.
    /// </summary>
    public static string GetEnumStatusName(EnumSimcardStatus status)
    {
        return status switch
        {
            EnumSimcardStatus.ACTIVE => "Ativo",
            EnumSimcardStatus.CANCELLED => "Cancelado",
            EnumSimcardStatus.SCREENING => "Triagem",
            EnumSimcardStatus.SUSPENSION => "Suspenso",
            _ => "",
        };
    }
}
