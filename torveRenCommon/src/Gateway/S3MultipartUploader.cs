/*
 * Drives one S3 multipart upload. The caller creates an instance and calls InitiateAsync to get
 * the upload id. It then sends each chunk with UploadPartAsync, and finishes with CompleteAsync to
 * join the parts or AbortAsync to drop them. The upload id and the list of part ETags live in the
 * instance, so every call for one object must go through the same instance. All requests target
 * the same folder/key object, made public-read at initiation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using _torveRen.Setup.Configuration.Sections;

namespace _torveRen.Common.Gateway
{
    public class S3MultipartUploader
    {
        private AmazonS3Client _s3Client;
        private string _bucket;
        private string _key;
        private string _folder;
        private string _uploadId;
        private List<PartETag> _partETags = new List<PartETag>();
        private CancellationToken _cancellationToken;

        public S3MultipartUploader(string bucket, string key, string folder, CancellationToken cancellationToken = default)
        {
            // Credentials come from the shared S3 settings, and the client is fixed to the US East
            // 1 region.
            var credentials = new BasicAWSCredentials(AwsS3Settings.AccessKey, AwsS3Settings.SecreteKey);
            _s3Client = new AmazonS3Client(credentials, RegionEndpoint.USEast1);

            _bucket = bucket;
            // Key and folder are lowercased and stripped of every slash, so folder 'Docs/2'
            // becomes 'docs2', and the object key always has exactly one separator.
            _key = key.ToLower().Replace("/", string.Empty);
            _folder = folder.ToLower().Replace("/", string.Empty);
            _cancellationToken = cancellationToken;
        }

        public async Task<string> InitiateAsync()
        {
            var request = new InitiateMultipartUploadRequest
            {
                BucketName = _bucket,
                Key = _folder + "/" + _key,
                CannedACL = S3CannedACL.PublicRead
            };

            var response = await _s3Client.InitiateMultipartUploadAsync(request, _cancellationToken);
            // Kept for UploadPartAsync, CompleteAsync and AbortAsync; it stays null until this
            // call succeeds.
            _uploadId = response.UploadId;
            return _uploadId;
        }

        /// <summary>
        /// Tries at most maxRetry times. With the default of 3, a failure waits 1 s, a second
        /// failure waits 2 s, and the third failure is rethrown. A maxRetry of zero or less sends
        /// nothing and returns. A cancelled token makes Task.Delay throw, which ends the retries
        /// early.
        /// </summary>
        public async Task UploadPartAsync(byte[] data, int partNumber, int maxRetry = 3)
        {
            if (_cancellationToken.IsCancellationRequested)
                throw new OperationCanceledException("Upload cancelado.");

            int retry = 0;
            while (retry < maxRetry)
            {
                try
                {
                    // A new stream is made for each attempt, so every retry reads the data from
                    // the start.
                    using (var stream = new MemoryStream(data))
                    {
                        var uploadRequest = new UploadPartRequest
                        {
                            BucketName = _bucket,
                            Key = _folder + "/" + _key,
                            UploadId = _uploadId,
                            PartNumber = partNumber,
                            PartSize = data.Length,
                            InputStream = stream
                        };

                        var retorno = await _s3Client.UploadPartAsync(uploadRequest, _cancellationToken);
                        // Only successful parts are recorded, and CompleteAsync sends this list in
                        // the order it was collected.
                        _partETags.Add(new PartETag(partNumber, retorno.ETag));
                        break;
                    }
                }
                catch (Exception)
                {
                    retry++;
                    if (retry >= maxRetry)
                        throw;
                    await Task.Delay(1000 * retry, _cancellationToken);
                }
            }
        }

        /// <summary>
        /// Returns the location of the assembled object as reported by S3.
        /// </summary>
        public async Task<string> CompleteAsync()
        {
            var request = new CompleteMultipartUploadRequest
            {
                BucketName = _bucket,
                Key = _folder + "/" + _key,
                UploadId = _uploadId,
                PartETags = _partETags
            };

            var response = await _s3Client.CompleteMultipartUploadAsync(request, _cancellationToken);
            return response.Location;
        }

        public async Task AbortAsync()
        {
            // Nothing to abort when InitiateAsync never ran or did not return an id.
            if (string.IsNullOrEmpty(_uploadId))
                return;

            var request = new AbortMultipartUploadRequest
            {
                BucketName = _bucket,
                Key = _folder + "/" + _key,
                UploadId = _uploadId
            };

            await _s3Client.AbortMultipartUploadAsync(request, _cancellationToken);
        }
    }
}
