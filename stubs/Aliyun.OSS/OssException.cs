// Stand-in for the Aliyun OSS .NET SDK: the error a storage call raises.
using System;

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public OssException(string message) : base(message)
        {
        }

        public string ErrorCode { get; set; }
        public string RequestId { get; set; }
        public string HostId { get; set; }
    }
}
