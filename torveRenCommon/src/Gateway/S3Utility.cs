/*
 * Uploads, deletes and links objects in S3. Keys are built from a folder and a file name, both
 * passed through GetTag and lowercased, with the file's own extension kept. The bucket defaults to
 * the general bucket from settings when none is given. Upload returns the public URL and path of
 * the new public-read object, Delete removes an object, and DownloadLink signs a time-limited URL.
 * All three must build the same key from the same inputs to reach one object.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using _torveRen.Common.Text;
using _torveRen.Setup.Configuration.Sections;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;

namespace _torveRen.Common.Gateway
{
    public class S3Utility
    {
        private readonly TransferUtility utility;
        private readonly AmazonS3Client client;

        public S3Utility()
        {
            var credentials = new BasicAWSCredentials(AwsS3Settings.AccessKey, AwsS3Settings.SecreteKey);
            client = new AmazonS3Client(credentials, RegionEndpoint.USEast1);
            utility = new TransferUtility(client);
        }

        public S3UtilityData Upload(string folder, string fullName, Stream stream, string bucketName = null, bool keepFolderStructure = false)
        {
            // Checks only the name and stream; an empty or null folder simply puts the object at
            // the bucket root.
            if (string.IsNullOrEmpty(fullName) || stream == null)
                throw new Exception("Fullname or Stream not valid!");

            if (string.IsNullOrEmpty(bucketName))
                bucketName = AwsS3Settings.GeneralBucket;

            string extension = Path.GetExtension(fullName);
            // With keepFolderStructure, each '/' segment goes through GetTag on its own, and
            // segments that come out null or empty are dropped, so no empty path level appears.
            // Otherwise the whole folder string goes through GetTag at once.
            if (keepFolderStructure)
            {
                folder = string.Join("/", folder
                    .Split('/')
                    .Select(segment => segment.GetTag()?.ToLower())
                    .Where(segment => !string.IsNullOrEmpty(segment)));
            }
            else
            {
                folder = folder.GetTag()?.ToLower();
            }
            // Only the base name goes through GetTag and is lowercased; the extension is appended
            // as given, so 'Report.PDF' keeps '.PDF'.
            fullName = Path.GetFileNameWithoutExtension(fullName).GetTag().ToLower() + extension;
            
            if (!string.IsNullOrEmpty(folder))
                fullName = folder + "/" + fullName;

            var request = new TransferUtilityUploadRequest
            {
                BucketName = bucketName,
                InputStream = stream,
                Key = fullName,
                CannedACL = S3CannedACL.PublicRead
            };

            // Synchronous call that blocks until TransferUtility finishes the upload.
            utility.Upload(request);

            string path = "/" + fullName;
            // Virtual-hosted style URL built from the bucket name and key, not read back from S3.
            string url = "https://" + bucketName + ".s3.amazonaws.com" + path;

            return new S3UtilityData
            {
                Url = url,
                Path = path
            };
        }

        public async Task Delete(string folder, string fullName, string bucketName = null)
        {
            if (string.IsNullOrEmpty(fullName))
                throw new Exception("Fullname not valid!");

            if (string.IsNullOrEmpty(bucketName))
                bucketName = AwsS3Settings.GeneralBucket;

            string extension = Path.GetExtension(fullName);
            // The key is built as in Upload without keepFolderStructure, so an object stored with
            // per-segment folders is found here only if both ways of building the folder give the
            // same result.
            folder = folder.GetTag()?.ToLower();
            fullName = Path.GetFileNameWithoutExtension(fullName).GetTag().ToLower() + extension;

            string key;
            if (!string.IsNullOrEmpty(folder))
                key = folder + "/" + fullName;
            else
                key = fullName;

            await client.DeleteObjectAsync(bucketName, key);
        }

        /// <summary>
        /// Produces a pre-signed GET URL that is valid until the current UTC time plus expiration.
        /// Signing happens locally, so a link is returned even when no object has that key.
        /// </summary>
        public string DownloadLink(string folder, string fullName, TimeSpan expiration, string bucketName = null)
        {
            if (string.IsNullOrEmpty(fullName))
                throw new Exception("Fullname not valid!");

            if (string.IsNullOrEmpty(bucketName))
                bucketName = AwsS3Settings.GeneralBucket;

            string extension = Path.GetExtension(fullName);
            folder = folder.GetTag()?.ToLower();
            fullName = Path.GetFileNameWithoutExtension(fullName).GetTag().ToLower() + extension;

            string key;
            if (!string.IsNullOrEmpty(folder))
                key = folder + "/" + fullName;
            else
                key = fullName;

            var request = new GetPreSignedUrlRequest
            {
                BucketName = bucketName,
                Key = key,
                Expires = DateTime.UtcNow.Add(expiration)
            };

            return client.GetPreSignedURL(request);
        }

        /// <summary>
        /// Result of Upload: Path is the object key with a leading slash, and Url is the public
        /// HTTPS address built from the bucket and that path.
        /// </summary>
        public class S3UtilityData
        {
            public string Path { get; set; }
            public string Url { get; set; }
        }
    }
}
