/*
 * Supplies a fixed catalogue of Brazilian bank codes and names. Get builds a fresh set of BankData
 * objects on every call and returns it as a new list ordered by name, so a caller can change the
 * list it receives without affecting later results. Codes are strings, not numbers. Most have
 * three digits with leading zeros, but some start with a letter, some carry a check digit after a
 * hyphen, and one has only two digits, so they have to be compared as text. BankData trims both
 * values when it is built and cannot be changed afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Utilities
{
    /// <summary>
    /// Code = CodigoBanco
    /// </summary>
    public static class Banks
    {
        /// <summary>
        /// Returns one BankData for each entry written below, including entries that share a code.
        /// For example, 237 is both Banco Bradesco and Next, 290 is both PagBank and Pagseguro, and
        /// 085 is both cooperatives, so a lookup by code can match more than one bank.
        /// </summary>
        public static List<BankData> Get()
        {
            // BankData overrides neither Equals nor GetHashCode, so the HashSet compares entries
            // by reference and keeps every one; it removes no duplicates by code or by name.
            // OrderBy then sorts by Name with the default string comparer, which is
            // culture-sensitive, so accented names such as Caixa Econômica Federal are placed by
            // the current culture's rules.
            return new HashSet<BankData>
            {
                new BankData("001", "Banco do Brasil"),
                new BankData("033", "Banco Santander (Brasil)"),
                new BankData("104", "Caixa Econômica Federal"),
                new BankData("237", "Banco Bradesco"),
                new BankData("341", "Banco Itaú"),
                new BankData("356", "Banco Real  (antigo)"),
                new BankData("389", "Banco Mercantil do Brasil"),
                new BankData("399", "HSBC Bank Brasil"),
                new BankData("422", "Banco Safra"),
                new BankData("453", "Banco Rural"),
                new BankData("633", "Banco Rendimento"),
                new BankData("652", "Itaú Unibanco Holding"),
                new BankData("745", "Banco Citibank"),
                new BankData("246", "Banco ABC Brasil"),
                new BankData("025", "Banco Alfa"),
                new BankData("641", "Banco Alvorada"),
                new BankData("029", "Banco Banerj"),
                new BankData("038", "Banco Banestado"),
                new BankData("000", "Banco Bankpar"),
                new BankData("740", "Banco Barclays"),
                new BankData("107", "Banco BBM"),
                new BankData("031", "Banco Beg"),
                new BankData("096", "Banco BM&F de Serviços de Liquidação e Custódia S.A"),
                new BankData("318", "Banco BMG"),
                new BankData("752", "Banco BNP Paribas Brasil"),
                new BankData("248", "Banco Boavista Interatlântico"),
                new BankData("036", "Banco Bradesco BBI"),
                new BankData("204", "Banco Bradesco Cartões"),
                new BankData("225", "Banco Brascan"),
                new BankData("044", "Banco BVA"),
                new BankData("263", "Banco Cacique"),
                new BankData("473", "Banco Caixa Geral"),
                new BankData("222", "Banco Calyon Brasil"),
                new BankData("040", "Banco Cargill"),
                new BankData("M08", "Banco Citicard"),
                new BankData("M19", "Banco CNH Capital"),
                new BankData("215", "Banco Comercial e de Investimento Sudameris"),
                new BankData("756", "Banco Cooperativo do Brasil S.A. (BANCOOB – SICOOB)"),
                new BankData("748", "Banco Cooperativo Sicredi"),
                new BankData("505", "Banco Credit Suisse (Brasil)"),
                new BankData("229", "Banco Cruzeiro do Sul"),
                new BankData("003", "Banco da Amazônia"),
                new BankData("083-3", "Baco da China Brasil"),
                new BankData("707", "Banco Daycoval"),
                new BankData("M06", "Banco de Lage Landen Brasil"),
                new BankData("024", "Banco de Pernambuco"),
                new BankData("456", "Banco de Tokyo-Mitsubishi UFJ Brasil"),
                new BankData("214", "Banco Dibens"),
                new BankData("047", "Banco do Estado de Sergipe"),
                new BankData("037", "Banco do Estado do Pará"),
                new BankData("041", "Banco do Estado do Rio Grande do Sul"),
                new BankData("004", "Banco do Nordeste do Brasil"),
                new BankData("265", "Banco Fator"),
                new BankData("M03", "Banco Fiat"),
                new BankData("224", "Banco Fibra"),
                new BankData("626", "Banco Ficsa"),
                new BankData("394", "Banco Finasa BMC"),
                new BankData("M18", "Banco Ford"),
                new BankData("233", "Banco GE Capital"),
                new BankData("734", "Banco Gerdau"),
                new BankData("M07", "Banco GMAC"),
                new BankData("612", "Banco Guanabara"),
                new BankData("M22", "Banco Honda"),
                new BankData("063", "Banco Ibi  Banco Múltiplo"),
                new BankData("M11", "Banco IBM"),
                new BankData("604", "Banco Industrial do Brasil"),
                new BankData("320", "Banco Industrial e Comercial"),
                new BankData("653", "Banco Indusval"),
                new BankData("630", "Banco Intercap"),
                new BankData("249", "Banco Investcred Unibanco"),
                new BankData("184", "Banco Itaú BBA"),
                new BankData("479", "Banco ItaúBank S.A"),
                new BankData("M09", "Banco Itaucred Financiamentos"),
                new BankData("376", "Banco J. P. Morgan"),
                new BankData("074", "Banco J. Safra"),
                new BankData("217", "Banco John Deere"),
                new BankData("065", "Banco Lemon"),
                new BankData("600", "Banco Luso Brasileiro"),
                new BankData("755", "Banco Merrill Lynch de Investimentos"),
                new BankData("746", "Banco Modal"),
                new BankData("151", "Banco Nossa Caixa"),
                new BankData("045", "Banco Opportunity"),
                new BankData("623", "Banco Panamericano"),
                new BankData("611", "Banco Paulista"),
                new BankData("643", "Banco Pine"),
                new BankData("638", "Banco Prosper"),
                new BankData("747", "Banco Rabobank International Brasil"),
                new BankData("M16", "Banco Rodobens"),
                new BankData("072", "Banco Rural Mais"),
                new BankData("250", "Banco Schahin"),
                new BankData("749", "Banco Simples"),
                new BankData("366", "Banco Société Générale Brasil"),
                new BankData("637", "Banco Sofisa"),
                new BankData("464", "Banco Sumitomo Mitsui Brasileiro"),
                new BankData("082-5", "Banco Topázio"),
                new BankData("M20", "Banco Toyota do Brasil"),
                new BankData("634", "Banco Triângulo"),
                new BankData("208", "Banco UBS Pactual"),
                new BankData("M14", "Banco Volkswagen"),
                new BankData("655", "Banco Votorantim"),
                new BankData("610", "Banco VR"),
                new BankData("370", "Banco WestLB do Brasil"),
                new BankData("021", "BANESTES - Banco do Estado do Espírito Santo"),
                new BankData("719", "Banif-Banco Internacional do Funchal (Brasil)"),
                new BankData("073", "BB Banco Popular do Brasil"),
                new BankData("078", "BES Investimento do Brasil -Banco de Investimento"),
                new BankData("069", "BPN Brasil Banco Múltiplo"),
                new BankData("070", "BRB"),
                new BankData("477", "Citibank N.A."),
                new BankData("081-7", "Concórdia Banco"),
                new BankData("133", "Banco Cresol"),
                new BankData("487", "Deutsche Bank"),
                new BankData("751", "Dresdner Bank Brasil"),
                new BankData("062", "Hipercard Banco Múltiplo"),
                new BankData("492", "ING Bank N.V."),
                new BankData("488", "JPMorgan Chase Bank"),
                new BankData("409", "UNIBANCO"),
                new BankData("230", "Unicard Banco Múltiplo"),
                new BankData("260", "Nubank"),
                new BankData("077", "Banco Inter"),
                new BankData("735", "Neon"),
                new BankData("121", "Agibank"),
                new BankData("336", "C6 Bank"),
                new BankData("290", "PagBank"),
                new BankData("237", "Next"),
                new BankData("212", "Banco Original"),
                new BankData("323", "Mercado Pago"),
                new BankData("280", "meupag!"),
                new BankData("290", "Pagseguro"),
                new BankData("396", "Hub Pagamentos"),
                new BankData("335", "Banco Digio"),
                new BankData("093", "Polocred (Pinbank)"),
                new BankData("218", "BS2"),
                new BankData("654", "Banco Digi+"),
                new BankData("340", "Superdigital"),
                new BankData("450", "Fitbank"),
                new BankData("401", "iugu"),
                new BankData("380", "PicPay"),
                new BankData("125", "Banco Genial"),
                new BankData("197", "Stone Pagamentos"),
                new BankData("403", "Cora SCD"),
                new BankData("99", "UNIPRIME CENTRAL"), 
                new BankData("085", "Cooperativa Central de Crédito – Ailos"),
                new BankData("348", "Banco XP S.A"),
                new BankData("461", "Banco Asaas I.P S.A"),
                new BankData("085", "Cooperativa de credito Viacredi") 
            }.OrderBy(x => x.Name).ToList();
        }
    }

    /// <summary>
    /// Holds one bank as an immutable pair of code and name. Equality is by reference, so two
    /// instances with the same code and name are still distinct in sets and comparisons.
    /// </summary>
    public class BankData
    {
        /// <summary>
        /// Both arguments must be non-null, because Trim is called on each directly; a null code or
        /// name throws NullReferenceException before the object is built.
        /// </summary>
        public BankData(string code, string name)
        {
            // Trim removes only leading and trailing white space. A code such as " 001 " becomes
            // "001" and a hyphenated code like 083-3 stays whole, and inner double spaces in
            // names, as in Banco Real  (antigo), are kept.
            Code = code.Trim();                        
            Name = name.Trim();
        }        

        /// <summary>
        /// Get-only with no setter, so the trimmed code set in the constructor stays fixed for the
        /// object's life. It is text and keeps its leading zeros, for example 001 rather than 1.
        /// </summary>
        public string Code { get; }
        /// <summary>
        /// Also fixed after construction; Get sorts its result by this value.
        /// </summary>
        public string Name { get; }
    }
}
