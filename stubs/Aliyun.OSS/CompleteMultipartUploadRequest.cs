// Stand-in for the Aliyun OSS .NET SDK: completes a multipart upload from its parts.
using Aliyun.OSS.Model;
using System.Collections.Generic;

namespace Aliyun.OSS
{
    public class CompleteMultipartUploadRequest
    {
        public CompleteMultipartUploadRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
        }

        public string BucketName { get; }
        public string Key { get; }
        public string UploadId { get; }
        public IList<PartETag> PartETags { get; } = new List<PartETag>();
    }
}
