/*
 * Adds one file to a zip-format package, creating the package if it does not exist. The file is
 * stored uncompressed under its bare file name, and any entry with that name is replaced.
 */
using System;
using System.IO;
using System.IO.Packaging;

namespace _torveRen.Common.Utilities
{
    public static class ZipManager
    {
        /// <summary>
        /// Upper bound of the copy buffer. Smaller files get a buffer exactly their size.
        /// </summary>
        private const long BufferSize = 4096;

        public static void AddFile(string zipPath, string filePath)
        {
            using (Package package = System.IO.Packaging.Package.Open(zipPath, FileMode.OpenOrCreate))
            {
                // Only the file name is used, so files with the same name from different folders
                // overwrite each other in the package.
                Uri partUri = PackUriHelper.CreatePartUri(new Uri(".\\" + System.IO.Path.GetFileName(filePath), UriKind.Relative));

                // The existing part is removed first because CreatePart throws when the part URI
                // is already present.
                if (package.PartExists(partUri))
                {
                    package.DeletePart(partUri);
                }

                System.IO.Packaging.PackagePart packagePart = package.CreatePart(partUri, "", CompressionOption.NotCompressed);

                using (FileStream sourceFile = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (Stream destinationFile = packagePart.GetStream())
                    {
                        CopyStream(sourceFile, destinationFile);
                    }
                }
            }
        }

        private static void CopyStream(FileStream inputStream, Stream outputStream)
        {
            // A zero-length file yields a zero-length buffer. Read then returns 0, the loop ends
            // at once and the entry is left empty.
            var buffer = new byte[inputStream.Length < BufferSize ? inputStream.Length : BufferSize];
            int byteCount;
            while ((byteCount = inputStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                outputStream.Write(buffer, 0, byteCount);
            }
        }
    }
}
