// Stand-in for the Aliyun OSS .NET SDK: the result of an object upload.
namespace Aliyun.OSS
{
    public class ResumableUploadResult
    {
        public string ETag { get; set; }
        public string RequestId { get; set; }
    }
}
