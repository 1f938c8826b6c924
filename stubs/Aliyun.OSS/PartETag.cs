// Stand-in for the Aliyun OSS .NET SDK: one uploaded part of a multipart upload.
namespace Aliyun.OSS.Model
{
    public class PartETag
    {
        public PartETag(int partNumber, string eTag)
        {
            PartNumber = partNumber;
            ETag = eTag;
        }

        public int PartNumber { get; }
        public string ETag { get; }
    }
}
