/*
 * Selects one printed page's slice of the note's infNFe.det items.
 */
using System.Collections.Generic;
using System.Linq;

namespace Danzor.Print
{
        public class DanzorBody
        {
            public dynamic nfe { get; set; }

            public dynamic det { get; set; }

            public DanzorBody(dynamic nfe, int page, int size)
            {
                this.nfe = nfe;
                // The constructor takes a one-based page, while GetDetItens works with a
                // zero-based index.
                GetDetItens(page - 1);
            }

            private void GetDetItens(int page)
            {
                var detIList = nfe.infNFe.det as List<DanzorDynamicXml>;

                // With a page size of 10, index 2 skips 20 items and takes up to 10; a page past
                // the end yields no items.
                var skip = page * DanzorPrintManager.MAX_ITEM_PER_PAGE;
                det = detIList.Skip(skip).Take(DanzorPrintManager.MAX_ITEM_PER_PAGE);
            }
        }
    
}
