/*
 * Makes sure a directory exists at the given path. It first asserts read, write, append and
 * path-discovery file permission for that path, then creates the directory if it is missing.
 */
using System.IO;
using System.IO.Compression;
using System.Security.Permissions;

namespace _torveRen.Common.Utilities
{
    public static class DirectoryManager
    {

        public static bool Create(string path)
        {
            new FileIOPermission(
           FileIOPermissionAccess.Read
           | FileIOPermissionAccess.Write
           | FileIOPermissionAccess.Append
           | FileIOPermissionAccess.PathDiscovery, path).Assert();

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                return true;
            }

            // Returns true whether the directory was just created or already existed.
            return true;
        }

    }
}
