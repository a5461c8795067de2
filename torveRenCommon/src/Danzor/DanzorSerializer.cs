/*
 * Reads an XML stream into a DanzorDynamicXml and returns its NFe or protNFe member as a dynamic
 * value for callers to navigate.
 */
using System.IO;

namespace Danzor
{
    internal class DanzorSerializer
    {
        public static dynamic DeserializerNFe(Stream streamFile)
        {
            dynamic r = new DanzorDynamicXml(streamFile);
            return r.NFe;
        }

        public static dynamic DeserializerProtNFe(Stream streamFile)
        {
            dynamic r = new DanzorDynamicXml(streamFile);
            return r.protNFe;
        }
    }
}
