/*
 * Holds the note's infNFe.infAdic and the separately supplied protNFe as dynamic values for the
 * footer.
 */
namespace Danzor.Print
{
    public class DanzorFooter
    {
        public dynamic infAdic { get; set; }

        public dynamic protNFe { get; set; }

        public DanzorFooter(dynamic nfe, dynamic protNFe)
        {
            infAdic = nfe.infNFe.infAdic;
            this.protNFe = protNFe;
        }
    }
}
