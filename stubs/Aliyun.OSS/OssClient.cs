// Stand-in for the Aliyun OSS .NET SDK (object storage client), which no package registry here serves.
// Only the members that 027_MibeniaRalvoriaSDKNfx40 calls; requests go path-style to {endpoint}/{bucket}/{key},
// with the STS token in the x-oss-security-token header and no request signing.
using Aliyun.OSS.Common;
using Aliyun.OSS.Model;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly string endpoint;
        private readonly string accessKeyId;
        private readonly string securityToken;

        /// <summary>
        /// accessKeySecret is dropped, so no request is signed, whereas the real OSS SDK signs each
        /// request with it.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            this.endpoint = endpoint.Contains("://") ? endpoint.TrimEnd('/') : "http://" + endpoint.TrimEnd('/');
            this.accessKeyId = accessKeyId;
            this.securityToken = securityToken;
        }

        public InitiateMultipartUploadResult InitiateMultipartUpload(InitiateMultipartUploadRequest request)
        {
            var body = Send(HttpMethod.Post, request.BucketName, request.Key, "?uploads", null, out _, out string requestId);
            return new InitiateMultipartUploadResult { UploadId = Regex.Match(body, "<UploadId>(.*?)</UploadId>").Groups[1].Value, RequestId = requestId };
        }

        public UploadPartResult UploadPart(UploadPartRequest request)
        {
            byte[] buffer = new byte[request.PartSize];
            int read = 0, n;
            while (read < buffer.Length && (n = request.InputStream.Read(buffer, read, buffer.Length - read)) > 0)
                read += n;
            Send(HttpMethod.Put, request.BucketName, request.Key, $"?partNumber={request.PartNumber}&uploadId={Uri.EscapeDataString(request.UploadId)}",
                new ByteArrayContent(buffer, 0, read), out string etag, out _);
            return new UploadPartResult { PartETag = new PartETag(request.PartNumber, etag) };
        }

        public CompleteMultipartUploadResult CompleteMultipartUpload(CompleteMultipartUploadRequest request)
        {
            string xml = "<CompleteMultipartUpload>" + string.Concat(request.PartETags.Select(p => $"<Part><PartNumber>{p.PartNumber}</PartNumber><ETag>{p.ETag}</ETag></Part>")) + "</CompleteMultipartUpload>";
            Send(HttpMethod.Post, request.BucketName, request.Key, $"?uploadId={Uri.EscapeDataString(request.UploadId)}", new StringContent(xml), out string etag, out string requestId);
            return new CompleteMultipartUploadResult { ETag = etag, RequestId = requestId };
        }

        /// <summary>
        /// Uploads the whole file or stream in one PUT and reports the progress once it is sent.
        /// </summary>
        public ResumableUploadResult ResumableUploadObject(UploadObjectRequest request)
        {
            // The real SDK uploads in parts, can resume from a checkpoint and reports progress as
            // parts finish; this stub never uses PartSize, ParallelThreadCount or CheckpointDir.
            Stream stream = request.UploadStream ?? File.OpenRead(request.UploadFile);
            try
            {
                long length = stream.Length - stream.Position;
                Send(HttpMethod.Put, request.BucketName, request.Key, string.Empty, new StreamContent(stream), out string etag, out string requestId);
                request.StreamTransferProgress?.Invoke(this, new StreamTransferProgressArgs(length, length, length));
                return new ResumableUploadResult { ETag = etag ?? string.Empty, RequestId = requestId };
            }
            finally
            {
                if (request.UploadStream == null)
                    stream.Dispose();
            }
        }

        private string Send(HttpMethod method, string bucketName, string key, string query, HttpContent content, out string etag, out string requestId)
        {
            // The real SDK by default puts the bucket in the host name, but this stub puts it in
            // the path.
            using (var message = new HttpRequestMessage(method, $"{endpoint}/{bucketName}/{key.TrimStart('/')}{query}") { Content = content })
            {
                message.Headers.TryAddWithoutValidation("x-oss-access-key-id", accessKeyId);
                if (!string.IsNullOrEmpty(securityToken))
                    message.Headers.TryAddWithoutValidation("x-oss-security-token", securityToken);
                using (var response = http.SendAsync(message).GetAwaiter().GetResult())
                {
                    requestId = response.Headers.TryGetValues("x-oss-request-id", out var ids) ? ids.First() : string.Empty;
                    etag = response.Headers.ETag?.Tag?.Trim('"');
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                        throw new OssException(body) { ErrorCode = ((int)response.StatusCode).ToString(), RequestId = requestId, HostId = message.RequestUri.Host };
                    return body;
                }
            }
        }
    }
}
