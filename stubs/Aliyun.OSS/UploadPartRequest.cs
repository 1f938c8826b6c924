// Stand-in for the Aliyun OSS .NET SDK: one part of a multipart upload, read from InputStream.
using System.IO;

namespace Aliyun.OSS
{
    public class UploadPartRequest
    {
        public UploadPartRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
        }

        public string BucketName { get; }
        public string Key { get; }
        public string UploadId { get; }
        public Stream InputStream { get; set; }
        public long PartSize { get; set; }
        public int PartNumber { get; set; }
    }
}
