using System.Dynamic;
using System.Xml.Linq;
using _torveRen.Common.Xml;
using Xunit;

namespace _torveRen.Tests;

public class XmlTests
{
    static readonly XElement Nfe = XElement.Parse(
        "<nfe versao='4.00' emitida='true' serie='x1'><ide><nNF>123</nNF><vNF>10.50</vNF><dhEmi>2024-03-01T10:00:00</dhEmi></ide>" +
        "<det nItem='1'><prod>Soja</prod></det><det nItem='2'><prod>Milho</prod></det></nfe>");

    [Fact]
    public void Readers_take_invariant_values_and_fall_back_or_throw_as_documented()
    {
        var ide = Nfe.Element("ide")!;
        Assert.Equal("123", ide.GetElementValue("nNF"));
        Assert.Equal(10.5, ide.GetDouble("vNF"));
        Assert.Equal(123, ide.GetInt("nNF"));
        Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 0), ide.GetDateTime("dhEmi"));
        Assert.Equal("", ide.ElementValue("cNF"));
        Assert.Equal(0, ide.GetInt("cNF"));
        Assert.Throws<Exception>(() => ide.GetElementValue("cNF"));
        Assert.Equal("Soja", new XDocument(Nfe).GetElementValue("prod"));

        Assert.Equal(4.0, Nfe.AttrDouble("versao"));
        Assert.True(Nfe.AttrBool("emitida"));
        Assert.Equal(0, Nfe.AttrInt("serie"));
        Assert.Equal("x1", Nfe.AttrString("serie"));
        Assert.False(Nfe.HasAttr("modelo"));
        Assert.Equal(DateTime.MinValue, Nfe.AttrDateTime("modelo"));

        Assert.True(XmlParser.IsWellFormed(Nfe.ToString()));
        Assert.False(XmlParser.IsWellFormed("<nfe><ide></nfe>"));
    }

    [Fact]
    public void XmlToDynamic_turns_repeated_children_into_a_list_and_keeps_attributes_of_single_nodes()
    {
        dynamic root = new ExpandoObject();
        XmlToDynamic.Parse(root, XElement.Parse("<pedido id='7'><cliente>Ana</cliente><itens><item>Soja</item><item>Milho</item></itens></pedido>"));

        Assert.Equal("7", root.pedido.id);
        Assert.Equal("Ana", root.pedido.cliente);
        Assert.Equal(new List<dynamic> { "Soja", "Milho" }, root.pedido.itens.item);

        // A repeated first child beside children of other names: each name keeps its own entry, and the attributes stay.
        XmlToDynamic.Parse(root, XElement.Parse("<nota serie='1'><item>Soja</item><item>Milho</item><total>20</total></nota>"));
        Assert.Equal(("1", "20"), ((string)root.nota.serie, (string)root.nota.total));
        Assert.Equal(new List<dynamic> { "Soja", "Milho" }, root.nota.item);
    }
}
