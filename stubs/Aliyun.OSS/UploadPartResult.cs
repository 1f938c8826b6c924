// Stand-in for the Aliyun OSS .NET SDK: the ETag of an uploaded part.
using Aliyun.OSS.Model;

namespace Aliyun.OSS
{
    public class UploadPartResult
    {
        public PartETag PartETag { get; set; }
    }
}
