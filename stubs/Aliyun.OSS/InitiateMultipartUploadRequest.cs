// Stand-in for the Aliyun OSS .NET SDK: starts a multipart upload.
namespace Aliyun.OSS
{
    public class InitiateMultipartUploadRequest
    {
        public InitiateMultipartUploadRequest(string bucketName, string key)
        {
            BucketName = bucketName;
            Key = key;
        }

        public string BucketName { get; }
        public string Key { get; }
    }
}
