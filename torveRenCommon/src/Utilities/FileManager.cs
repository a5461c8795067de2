/*
 * Wraps file reads, writes, moves and deletes, and downloads over HTTP, behind static helpers that
 * report failure through their return values instead of throwing. Each file method first asserts a
 * FileIOPermission with full access for the paths it touches, then makes one System.IO call inside
 * a try block. On any exception the method returns false, an empty string or null, so callers
 * cannot tell a missing file from other errors. The two download methods are the exception: one
 * rethrows and the other lets errors propagate. GetMimeType is a pure lookup and keeps no shared
 * state.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Drawing;
using System.Net;
using System;
using System.Text;

namespace _torveRen.Common.Utilities
{
    public static class FileManager
    {
        /// <summary>
        /// Returns true only if File.Move completes; a missing source, an existing target or a
        /// denied path all return false.
        /// </summary>
        public static Boolean Move(string from, string to)
        {
            try
            { 
                // Permission is asserted for both the source and the target path before the move.
                FileIOPermission f2 = new FileIOPermission(FileIOPermissionAccess.AllAccess, @from);
                f2.Assert();
                FileIOPermission f3 = new FileIOPermission(FileIOPermissionAccess.AllAccess, to);
                f3.Assert();
                File.Move(from, to);
                return true;
            }
            catch (Exception err)
            {
                return false;
            }
        }
        /// <summary>
        /// Creates the file or overwrites it, and WriteLine appends a line terminator after the
        /// content.
        /// </summary>
        public static Boolean Write(string content, string path)
        {
            try
            {
                FileIOPermission f2 = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
                f2.Assert();
                using (StreamWriter outputFile = new StreamWriter(path))
                    outputFile.WriteLine(content);
                return true;
            }
            catch (Exception err)
            {
                return false;
            }
        }

        public static Boolean Write(MemoryStream stream, string path)
        {
            try
            {
                FileIOPermission f2 = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
                f2.Assert();
                // ToArray copies the whole buffer whatever the stream's current Position, so bytes
                // before the position are written too.
                File.WriteAllBytes(path, stream.ToArray());
                return true;
            }
            catch (Exception err)
            {
                return false;
            }
        }

        public static Boolean Write(byte[] buffer, string path)
        {
            try
            {
                FileIOPermission f2 = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
                f2.Assert();
                // A null buffer writes an empty file rather than failing.
                File.WriteAllBytes(path, buffer ?? new byte[0]);
                return true;
            }
            catch (Exception err)
            {
                return false;
            }
        }

        /// <summary>
        /// A failed read returns string.Empty, the same as reading an empty file.
        /// </summary>
        public static string Read(string path)
        {
            try
            {
                FileIOPermission f2 = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
                f2.Assert();
                StringBuilder content = new StringBuilder();
                using (StreamReader outputFile = new StreamReader(path))
                    content.Append(outputFile.ReadToEnd());
                return content.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// The file is copied fully into memory so its handle is closed before the caller gets the
        /// stream; null means the open or copy failed.
        /// </summary>
        public static Stream ReadToStream(string path)
        {
            try
            {
                FileIOPermission f2 = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
                f2.Assert();
                MemoryStream buffer = new MemoryStream();
                using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    fileStream.CopyTo(buffer);
                    // Rewinds the copy so the caller reads from the first byte instead of from the
                    // end left by CopyTo.
                    buffer.Position = 0;
                    return buffer;
                };
            }
            catch
            {
                return null;
            }
        }
        public static List<string> Lines(string path)
        {
            try
            {
                FileIOPermission f2 = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
                f2.Assert();
                // ToList reads every line before returning, so the file is not held open; failure
                // returns null, not an empty list.
                return File.ReadLines(path, Encoding.UTF8).ToList<string>();
            }
            catch
            {
                return null;
            }
        }
        public static Boolean Exists(string path)
        {
            try
            {
                FileIOPermission f2 = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
                f2.Assert();
                // False covers both a missing file and any exception raised while checking.
                return File.Exists(path);
            }
            catch (Exception err)
            {
                return false;
            }
        }

        /// <summary>
        /// A path that does not exist still returns true, so deleting twice succeeds both times.
        /// </summary>
        public static Boolean Delete(string path)
        {
            try
            {
                FileIOPermission f2 = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
                f2.Assert();
                if (File.Exists(path))
                    File.Delete(path);
                return true;
            }
            catch (Exception err)
            {
                return false;
            }
        }

        public static Boolean WriteLog(string content, string path)
        {
            try
            {
                FileIOPermission f2 = new FileIOPermission(FileIOPermissionAccess.AllAccess, path);
                f2.Assert();
                // AppendText creates the file if it is missing and otherwise adds to the end.
                using (StreamWriter outputFile = File.AppendText(path))
                {
                    // Argument {1} is the timestamp and {0} the content, so each line is the
                    // day/month/year time with four fractional-second digits, then a space, then
                    // the text.
                    outputFile.WriteLine("{1:dd/MM/yyyy HH:mm:ss.ffff} {0}", content, DateTimeUtil.Now);
                    outputFile.Flush();
                    outputFile.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string GetMimeType(string extension)
        {
            // The table is rebuilt on every call, and its keys include the leading dot.
            var mimeTypes = new Dictionary<string, string>();
            mimeTypes.Add(".bmp", "image/bmp");
            mimeTypes.Add(".gif", "image/gif");
            mimeTypes.Add(".jpeg", "image/jpeg");
            mimeTypes.Add(".jpg", "image/jpeg");
            mimeTypes.Add(".png", "image/png");
            mimeTypes.Add(".tif", "image/tiff");
            mimeTypes.Add(".tiff", "image/tiff");
            mimeTypes.Add(".svg", "image/svg+xml");
            mimeTypes.Add(".doc", "application/msword");
            mimeTypes.Add(".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            mimeTypes.Add(".pdf", "application/pdf");
            mimeTypes.Add(".ppt", "application/vnd.ms-powerpoint");
            mimeTypes.Add(".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
            mimeTypes.Add(".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            mimeTypes.Add(".xls", "application/vnd.ms-excel");
            mimeTypes.Add(".csv", "text/csv");
            mimeTypes.Add(".xml", "text/xml");
            mimeTypes.Add(".txt", "text/plain");
            mimeTypes.Add(".zip", "application/zip");
            mimeTypes.Add(".ogg", "application/ogg");
            mimeTypes.Add(".mp3", "audio/mpeg");
            mimeTypes.Add(".wma", "audio/x-ms-wma");
            mimeTypes.Add(".wav", "audio/x-wav");
            mimeTypes.Add(".wmv", "audio/x-ms-wmv");
            mimeTypes.Add(".swf", "application/x-shockwave-flash");
            mimeTypes.Add(".avi", "video/avi");
            mimeTypes.Add(".mp4", "video/mp4");
            mimeTypes.Add(".mpeg", "video/mpeg");
            mimeTypes.Add(".mpg", "video/mpeg");
            mimeTypes.Add(".qt", "video/quicktime");

            // Keys are matched with the default case-sensitive comparer: ".jpg" maps to
            // image/jpeg, while ".JPG" or "jpg" falls through to application/unknown, and a null
            // extension makes ContainsKey throw.
            if (mimeTypes.ContainsKey(extension))
                return mimeTypes[extension];
            return "application/unknown";
        }

        public static Image DownloadImage(string url)
        {
            Image img;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.AllowWriteStreamBuffering = true;
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1)";
                request.Referer = "http://www.google.com/";
                // Timeout is in milliseconds, so the request waits at most 20 seconds for a
                // response.
                request.Timeout = 20000;

                using (var response = request.GetResponse())
                {
                    using (var stream = response.GetResponseStream())
                    {
                        var memory = new MemoryStream();
                        stream.CopyTo(memory);
                        // The body is copied into a MemoryStream and rewound before decoding, and
                        // that stream is not disposed because Image.FromStream needs it open for
                        // the image's lifetime.
                        memory.Position = 0;
                        img = Image.FromStream(memory);
                        stream.Close();
                    }

                    response.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception that carries only the original
                // message.
                throw new Exception(ex.Message);
            }
            return img;
        }

        /// <summary>
        /// No try block is used here, so network and HTTP errors reach the caller, and the bytes
        /// come from Convert.ToArray on the response stream.
        /// </summary>
        public static byte[] Download(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.AllowWriteStreamBuffering = true;
            using (WebResponse responseStream = request.GetResponse())
            {
                using (var stream = responseStream.GetResponseStream())
                {
                    return _torveRen.Common.Utilities.Convert.ToArray(stream);
                }
            }
        }
    }
}
