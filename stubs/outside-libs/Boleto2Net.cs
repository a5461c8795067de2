// Stand-in for the Boleto2Net package (bank slips; not served here): the types and members that
// Gateway/BoletoBradesco.cs calls. FormataCedente and ValidarDados check and normalise the data
// by the bank's field sizes and throw on what a slip cannot carry; no barcode or print is made.
namespace Boleto2Net;

public enum Bancos
{
    Bradesco = 237,
}

public enum TipoCarteira
{
    CarteiraCobrancaSimples,
}

public enum TipoFormaCadastramento
{
    ComRegistro,
}

public enum TipoImpressaoBoleto
{
    Empresa,
}

public enum TipoEspecieDocumento
{
    DM,
}

public class ContaBancaria
{
    public string Agencia { get; set; }
    public string DigitoAgencia { get; set; }
    public string Conta { get; set; }
    public string DigitoConta { get; set; }
    public string CarteiraPadrao { get; set; }
    public TipoCarteira TipoCarteiraPadrao { get; set; }
    public TipoFormaCadastramento TipoFormaCadastramento { get; set; }
    public TipoImpressaoBoleto TipoImpressaoBoleto { get; set; }
}

public class Cedente
{
    public ContaBancaria ContaBancaria { get; set; }
    public string CPFCNPJ { get; set; }
    public string Nome { get; set; }
    public bool MostrarCNPJnoBoleto { get; set; }
    public string Codigo { get; set; }
}

public class Endereco
{
    public string LogradouroEndereco { get; set; }
    public string Bairro { get; set; }
    public string Cidade { get; set; }
    public string UF { get; set; }
    public string CEP { get; set; }
}

public class Sacado
{
    public string Nome { get; set; }
    public string CPFCNPJ { get; set; }
    public string Observacoes { get; set; }
    public Endereco Endereco { get; set; }
}

public interface IBanco
{
    Cedente Cedente { get; set; }

    void FormataCedente();
}

public static class Banco
{
    public static IBanco Instancia(Bancos banco) => banco switch
    {
        Bancos.Bradesco => new BancoBradesco(),
        _ => throw new NotImplementedException($"Banco {banco} não implementado."),
    };

    /// <summary>
    /// Bradesco: agency of 4 digits, account of up to 7, wallet of 2, and a "nosso número" of up
    /// to 11 digits.
    /// </summary>
    private class BancoBradesco : IBanco
    {
        public Cedente Cedente { get; set; }

        public void FormataCedente()
        {
            var conta = Cedente?.ContaBancaria ?? throw new Exception("Cedente sem conta bancária.");
            conta.Agencia = Digits(conta.Agencia, 4, "Agência");
            conta.Conta = Digits(conta.Conta, 7, "Conta");
            conta.CarteiraPadrao = Digits(conta.CarteiraPadrao, 2, "Carteira");
            if (string.IsNullOrWhiteSpace(conta.DigitoAgencia) || string.IsNullOrWhiteSpace(conta.DigitoConta))
                throw new Exception("Dígito da agência ou da conta não informado.");
            if (string.IsNullOrWhiteSpace(Cedente.CPFCNPJ) || string.IsNullOrWhiteSpace(Cedente.Nome))
                throw new Exception("CPF/CNPJ ou nome do cedente não informado.");
        }
    }

    /// <summary>
    /// The value's digits, left-padded with zeros to length; throws when it has none or more.
    /// </summary>
    internal static string Digits(string value, int length, string field)
    {
        var digits = new string((value ?? "").Where(char.IsAsciiDigit).ToArray());
        if (digits.Length == 0 || digits.Length > length)
            throw new Exception($"{field} inválida: \"{value}\" (até {length} dígitos).");
        return digits.PadLeft(length, '0');
    }
}

public class Boleto
{
    public Boleto(IBanco banco)
    {
        Banco = banco;
    }

    public IBanco Banco { get; }
    public DateTime DataEmissao { get; set; }
    public DateTime DataVencimento { get; set; }
    public decimal ValorTitulo { get; set; }
    public string NossoNumero { get; set; }
    public string NumeroDocumento { get; set; }
    public TipoEspecieDocumento EspecieDocumento { get; set; }
    public DateTime DataMulta { get; set; }
    public decimal PercentualMulta { get; set; }
    public decimal ValorMulta { get; set; }
    public DateTime DataJuros { get; set; }
    public decimal PercentualJurosDia { get; set; }
    public decimal ValorJurosDia { get; set; }
    public Sacado Sacado { get; set; }
    public string MensagemInstrucoesCaixa { get; set; }

    /// <summary>
    /// Checks the slip before it is issued: a formatted assignee, a payer with name, document and
    /// address, a positive value, a due date not before issue, and a "nosso número" that fits the
    /// bank's 11 digits (padded here).
    /// </summary>
    public void ValidarDados()
    {
        if (Banco?.Cedente?.ContaBancaria == null)
            throw new Exception("Cedente não informado.");
        if (Sacado == null || string.IsNullOrWhiteSpace(Sacado.Nome) || string.IsNullOrWhiteSpace(Sacado.CPFCNPJ))
            throw new Exception("Nome e CPF/CNPJ do sacado são obrigatórios.");
        var documento = Sacado.CPFCNPJ.Count(char.IsAsciiDigit);
        if (documento != 11 && documento != 14)
            throw new Exception($"CPF/CNPJ do sacado inválido: {Sacado.CPFCNPJ}.");
        if (Sacado.Endereco == null || string.IsNullOrWhiteSpace(Sacado.Endereco.CEP) || string.IsNullOrWhiteSpace(Sacado.Endereco.UF))
            throw new Exception("CEP e UF do sacado são obrigatórios.");
        if (ValorTitulo <= 0)
            throw new Exception("Valor do título deve ser maior que zero.");
        if (DataVencimento.Date < DataEmissao.Date)
            throw new Exception("Data de vencimento anterior à emissão.");
        NossoNumero = Boleto2Net.Banco.Digits(NossoNumero, 11, "Nosso número");
    }
}

public class BoletoBancario
{
    public Boleto Boleto { get; set; }
    public bool MostrarCodigoCarteira { get; set; }
    public bool FormatoCarne { get; set; }
    public bool OcultarInstrucoes { get; set; }
}
