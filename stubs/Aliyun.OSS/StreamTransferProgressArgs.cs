// Stand-in for the Aliyun OSS .NET SDK: progress of an upload.
using System;

namespace Aliyun.OSS
{
    public class StreamTransferProgressArgs : EventArgs
    {
        public StreamTransferProgressArgs(long incrementTransferred, long transferred, long total)
        {
            IncrementTransferred = incrementTransferred;
            TransferredBytes = transferred;
            TotalBytes = total;
        }

        public long IncrementTransferred { get; }
        public long TransferredBytes { get; }
        public long TotalBytes { get; }
        public int PercentDone => TotalBytes == 0 ? 100 : (int)(TransferredBytes * 100 / TotalBytes);
    }
}
