// Stand-in for the Aliyun OSS .NET SDK: the upload id of a started multipart upload.
namespace Aliyun.OSS
{
    public class InitiateMultipartUploadResult
    {
        public string UploadId { get; set; }
        public string RequestId { get; set; }
    }
}
