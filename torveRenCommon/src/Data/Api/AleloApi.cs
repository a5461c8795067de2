/*
 * Turns one already-split CSV row of fleet card transaction data into a typed record whose
 * property names mirror the source columns. The constructor reads the columns strictly by
 * position. It converts the transaction timestamp to UTC, turns two numeric columns into rounded
 * doubles and copies every other column as raw text. The data annotation attributes describe the
 * expected shape for validation, and Approved derives one flag from two of the text columns.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Data.Api
{
    public class AleloApi
    {
        /// <summary>
        /// Requires at least 40 entries, indices 0 to 39, in the fixed column order below; a
        /// shorter array throws IndexOutOfRangeException before the object exists. Entries are
        /// assigned without trimming, so any surrounding spaces in the row stay in the text
        /// properties.
        /// </summary>
        public AleloApi(string[] splitCsv)
        {
            NU_CNPJ_FLIAL_CONTR = splitCsv[0];
            PREVIOUS_NU_CNPJ_FLIAL_CONTR = splitCsv[1];
            NU_CONTR = splitCsv[2];
            NM_FLIAL = splitCsv[3];
            NU_CNPJ_FLIAL = splitCsv[4];
            CD_BASE = splitCsv[5];
            NM_BASE = splitCsv[6];
            DS_STTUS_TRANS_AJUST_KM = splitCsv[7];
            DS_TRANS = splitCsv[8];
            NM_EC = splitCsv[9];
            NU_CNPJ_ESTBL_COML = splitCsv[10];
            NM_MNCPO_ESTBL_COML = splitCsv[11];
            SGL_EST_ESTBL_COML = splitCsv[12];
            NM_BANDE_EC = splitCsv[13];
            // The date text is parsed by ConvertDate and taken with .Value, so if ConvertDate
            // yields null this throws InvalidOperationException. The parsed clock time is treated
            // as South America Standard Time and shifted to UTC.
            DT_TRANS = DateTimeUtil.ToUtc(DateTimeUtil.ConvertDate(splitCsv[14]).Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            CD_AUTRZ = splitCsv[15];
            VR_TRANS = splitCsv[16];
            DS_TPO_MCRIA = splitCsv[17];
            DS_MCRIA = splitCsv[18];
            // A decimal comma is swapped for a dot so the invariant-culture parse accepts both
            // styles, and the value is then rounded to two places: "1,236" becomes "1.236", then
            // 1.236, then 1.24. Text that is not a number throws FormatException.
            QT_MCRIA_UND_MCRIA = Math.Round(double.Parse(splitCsv[19].Contains(",") ? splitCsv[19].Replace(',', '.') : splitCsv[19], CultureInfo.InvariantCulture), 2);
            NU_PLACA = splitCsv[20];
            NM_MOD_VEIC = splitCsv[21];
            NU_CPF_MTRTA = splitCsv[22];
            NM_MTRTA = splitCsv[23];
            CD_MATR_MTRTA = splitCsv[24];
            TPO_CATAO = splitCsv[25];
            NU_CATAO = splitCsv[26];
            DS_PRFIL_CATAO = splitCsv[27];
            CD_CTRO_CUSTO = splitCsv[28];
            NU_HODMT = splitCsv[29];
            NU_HODMT_ANTER = splitCsv[30];
            NU_HORMT = splitCsv[31];
            NU_HORMT_ANTER = splitCsv[32];
            NU_KM_PCRDO = splitCsv[33];
            // Same comma-to-dot parse and two-place rounding as the quantity column, so "8,5"
            // gives 8.5; the neighbouring numeric-looking columns stay as text.
            NU_MEDIA_EFETV = Math.Round(double.Parse(splitCsv[34].Contains(",") ? splitCsv[34].Replace(',', '.') : splitCsv[34], CultureInfo.InvariantCulture), 2);
            NU_MEDIA_PDRAO = splitCsv[35];
            VR_CUSTO_KM_PCRDO = splitCsv[36];
            PC_TOLRC_RENDM = splitCsv[37];
            PC_DSVIO_AFRDO_TRANS = splitCsv[38];
            VR_UNTAR_MCRIA = splitCsv[39];
        }

        /// <summary>
        /// These Required and StringLength attributes only take effect when something runs data
        /// annotation validation over the object; the constructor assigns whatever the row holds,
        /// even values longer than these limits.
        /// </summary>
        [Required]
        [StringLength(14)]
        public string NU_CNPJ_FLIAL_CONTR { get; set; }
        
        [Required]
        [StringLength(14)]
        public string PREVIOUS_NU_CNPJ_FLIAL_CONTR { get; set; }

        [Required]
        [StringLength(20)]
        public string NU_CONTR { get; set; }

        [Required]
        [StringLength(35)]
        public string NM_FLIAL { get; set; }

        [Required]
        [StringLength(14)]
        public string NU_CNPJ_FLIAL { get; set; }

        [Required]
        [StringLength(20)]
        public string CD_BASE { get; set; }

        [Required]
        [StringLength(35)]
        public string NM_BASE { get; set; }

        [Required]
        [StringLength(50)]
        public string DS_STTUS_TRANS_AJUST_KM { get; set; }

        [Required]
        [StringLength(30)]
        public string DS_TRANS { get; set; }

        [Required]
        [StringLength(50)]
        public string NM_EC { get; set; }

        [Required]
        [StringLength(17)]
        public string NU_CNPJ_ESTBL_COML { get; set; }

        [Required]
        [StringLength(28)]
        public string NM_MNCPO_ESTBL_COML { get; set; }

        [Required]
        [StringLength(2)]
        public string SGL_EST_ESTBL_COML { get; set; }

        [Required]
        [StringLength(60)]
        public string NM_BANDE_EC { get; set; }

        [Required]
        [StringLength(19)]
        public DateTime DT_TRANS { get; set; }

        [Required]
        [StringLength(6)]
        public string CD_AUTRZ { get; set; }

        [Required]
        [StringLength(18)]
        public string VR_TRANS { get; set; }

        [Required]
        [StringLength(60)]
        public string DS_TPO_MCRIA { get; set; }

        [Required]
        [StringLength(60)]
        public string DS_MCRIA { get; set; }

        [Required]
        [StringLength(9)]
        public double QT_MCRIA_UND_MCRIA { get; set; }

        [Required]
        [StringLength(7)]
        public string NU_PLACA { get; set; }

        [Required]
        [StringLength(60)]
        public string NM_MOD_VEIC { get; set; }

        [Required]
        [StringLength(11)]
        public string NU_CPF_MTRTA { get; set; }

        [Required]
        [StringLength(40)]
        public string NM_MTRTA { get; set; }

        [Required]
        [StringLength(30)]
        public string CD_MATR_MTRTA { get; set; }

        [Required]
        [StringLength(20)]
        public string TPO_CATAO { get; set; }

        [Required]
        [StringLength(16)]
        public string NU_CATAO { get; set; }

        [Required]
        [StringLength(30)]
        public string DS_PRFIL_CATAO { get; set; }

        [Required]
        [StringLength(20)]
        public string CD_CTRO_CUSTO { get; set; }

        [Required]
        [StringLength(12)]
        public string NU_HODMT { get; set; }

        [Required]
        [StringLength(12)]
        public string NU_HODMT_ANTER { get; set; }

        [Required]
        [StringLength(12)]
        public string NU_HORMT { get; set; }

        [Required]
        [StringLength(12)]
        public string NU_HORMT_ANTER { get; set; }

        [Required]
        [StringLength(12)]
        public string NU_KM_PCRDO { get; set; }

        [Required]
        [StringLength(12)]
        public double NU_MEDIA_EFETV { get; set; }

        [Required]
        [StringLength(12)]
        public string NU_MEDIA_PDRAO { get; set; }

        [Required]
        [StringLength(12)]
        public string VR_CUSTO_KM_PCRDO { get; set; }

        [Required]
        [StringLength(12)]
        public string PC_TOLRC_RENDM { get; set; }

        [Required]
        [StringLength(12)]
        public string PC_DSVIO_AFRDO_TRANS { get; set; }

        [Required]
        [StringLength(12)]
        public string VR_UNTAR_MCRIA { get; set; }
        
        /// <summary>
        /// True only for an exact, case-sensitive match of both texts, so "aprovada" or a value
        /// with trailing spaces from the row yields false.
        /// </summary>
        public bool Approved => DS_STTUS_TRANS_AJUST_KM == "Aprovada" && DS_TRANS == "Compra";
    }
}
