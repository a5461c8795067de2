/*
 * Opens an embedded image resource by file name, returning null when the assembly has no such
 * resource.
 */
using System.IO;

namespace _torveRen.Common.Utilities;
public static class ResourceManager
{
    public static Stream Get(string fileName)
    {
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        var resource = "_torveRen.Common.Resources.Images." + fileName;
        return assembly.GetManifestResourceStream(resource);
    }
}
