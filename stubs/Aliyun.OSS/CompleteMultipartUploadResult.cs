// Stand-in for the Aliyun OSS .NET SDK: the result of a completed multipart upload.
namespace Aliyun.OSS
{
    public class CompleteMultipartUploadResult
    {
        public string ETag { get; set; }
        public string RequestId { get; set; }
    }
}
