/*
 * Builds a printable Bradesco bank slip for one bill, using Boleto2Net. It fills the collecting
 * account and payee from BoletoBradescoSettings. It takes the payer's name, document and address
 * from the user, or from the bill's branch when one is found, and the state code from the states
 * list. It then sets the amount, late fee and daily interest, adds teller instructions and
 * validates the slip before wrapping it for printing.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Text;
using _torveRen.Setup.Configuration.Sections;
using Boleto2Net;
using MongoDB.Bson;
using System.Text;

namespace _torveRen.Common.Gateway
{
    public static class BoletoBradesco
    {
        public static BoletoBancario Get(User user, List<Branch> branches, UserTelephone telephone, UserAddress address, Bill bill, IList<StateData> states, bool loadAsInstallment = false)
        {
            ContaBancaria contaBancaria = new()
            {
                Agencia = BoletoBradescoSettings.Agencia,
                DigitoAgencia = BoletoBradescoSettings.AgenciaDigito,
                Conta = BoletoBradescoSettings.ContaCorrente,
                DigitoConta = BoletoBradescoSettings.ContaCorrenteDigito,
                CarteiraPadrao = BoletoBradescoSettings.Carteira,
                TipoCarteiraPadrao = TipoCarteira.CarteiraCobrancaSimples,
                TipoFormaCadastramento = TipoFormaCadastramento.ComRegistro,
                TipoImpressaoBoleto = TipoImpressaoBoleto.Empresa
            };
            
            // FormataCedente is called after Cedente is assigned and before any Boleto is built on
            // this bank, so the slip is created from the payee as set here.
            IBanco banco = Banco.Instancia(Bancos.Bradesco);
            banco.Cedente = new Cedente
            {
                ContaBancaria = contaBancaria,
                CPFCNPJ = BoletoBradescoSettings.CNPJ,
                Nome = BoletoBradescoSettings.Nome,
                MostrarCNPJnoBoleto = true,
                Codigo = BoletoBradescoSettings.CodigoEscritural
            };
            banco.FormataCedente();

            // Each payer text field is passed through OnlyNumbersAnLetters with a set of accented
            // characters to keep. The postcode is passed an empty set.
            var clientName = Text.Text.OnlyNumbersAnLetters(user.Name, " ãÃáÁàÀéÉíÍóÓúÚçÇ");
            var document = user.Document;

            var postcode = Text.Text.OnlyNumbersAnLetters(address.Postcode, "");
            var city = Text.Text.OnlyNumbersAnLetters(address.City, " ãÃáÁàÀéÉíÍóÓúÚçÇ");
            var street = Text.Text.OnlyNumbersAnLetters(address.Street, " ãÃáÁàÀéÉíÍóÓúÚçÇ");
            var county = Text.Text.OnlyNumbersAnLetters(address.County, " ãÃáÁàÀéÉíÍóÓúÚçÇ");
            // "PR" stays as the state code only when no entry in states matches the chosen state
            // name.
            var uf = "PR";
            // State names match without regard to case.
            var userState = states.FirstOrDefault(x => x.Name.ToLower() == address.State.ToLower());
            // Branch data replaces all user-derived payer fields at once, and only when the bill
            // names a branch that exists in branches. Otherwise the user's data is kept.
            if (bill.BranchId != ObjectId.Empty)
            {
                var branch = branches.FirstOrDefault(x => x.ID == bill.BranchId);
                if (branch != null)
                {
                    clientName = Text.Text.OnlyNumbersAnLetters(branch.Name, " ãÃáÁàÀéÉíÍóÓúÚçÇ");
                    document = branch.Document;

                    postcode = Text.Text.OnlyNumbersAnLetters(branch.Postcode, "");
                    city = Text.Text.OnlyNumbersAnLetters(branch.City, " ãÃáÁàÀéÉíÍóÓúÚçÇ");
                    street = Text.Text.OnlyNumbersAnLetters(branch.Street, " ãÃáÁàÀéÉíÍóÓúÚçÇ");
                    county = Text.Text.OnlyNumbersAnLetters(branch.County, " ãÃáÁàÀéÉíÍóÓúÚçÇ");
                    userState = states.FirstOrDefault(x => x.Name.ToLower() == branch.State.ToLower());
                }
            }

            if (userState != null)
            {
                uf = userState.Code;
            }

            // NetValue is held in cents. For example, 15000 becomes 150.00.
            Decimal value = (decimal)bill.NetValue / 100;
            // For a value of 150.00 the fee is 3.00 (2%) and daily interest is 0.045 (0.03% of the
            // value). Code 42 is written as "00042" in both number fields.
            Boleto boleto = new(banco)
            {
                DataVencimento = bill.LocalDueTime,
                ValorTitulo = value,
                NossoNumero = bill.Code.ToString("D5"),
                NumeroDocumento = bill.Code.ToString("D5"),
                EspecieDocumento = TipoEspecieDocumento.DM,
                DataEmissao = bill.LocalCreationTime,

                DataMulta = bill.LocalDueTime,
                PercentualMulta = 2,
                ValorMulta = value * (decimal).02,

                DataJuros = bill.LocalDueTime,
                PercentualJurosDia = (decimal).03,
                ValorJurosDia = value * (decimal).0003,

                Sacado = new Sacado { Nome = clientName,  CPFCNPJ = document, Observacoes = telephone.Number, Endereco = new Endereco { Bairro = county, CEP = postcode, Cidade = city, LogradouroEndereco = street, UF = uf } }
            };

            StringBuilder instrucoes = new StringBuilder();
            // Each instruction line is added only when its amount is positive. For a zero-value
            // bill the teller message stays empty.
            if (boleto.ValorMulta > 0) instrucoes.AppendLine($"Cobrar multa de {boleto.ValorMulta:R$ ##,##0.00} após o vencimento. ");
            if (boleto.ValorJurosDia > 0) instrucoes.AppendLine($"Cobrar juros de {boleto.ValorJurosDia:R$ ##,##0.00} por dia de atraso. ");
            boleto.MensagemInstrucoesCaixa = instrucoes.ToString();
            boleto.ValidarDados();

            return new BoletoBancario { Boleto = boleto, MostrarCodigoCarteira = true, FormatoCarne = loadAsInstallment, OcultarInstrucoes = true };
        }
    }
}
