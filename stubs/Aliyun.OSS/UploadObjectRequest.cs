// Stand-in for the Aliyun OSS .NET SDK: an object to upload, from a file or a stream.
using System;
using System.IO;

namespace Aliyun.OSS
{
    public class UploadObjectRequest
    {
        public UploadObjectRequest(string bucketName, string key, string uploadFile)
        {
            BucketName = bucketName;
            Key = key;
            UploadFile = uploadFile;
        }

        public UploadObjectRequest(string bucketName, string key, Stream uploadStream)
        {
            BucketName = bucketName;
            Key = key;
            UploadStream = uploadStream;
        }

        public string BucketName { get; }
        public string Key { get; }
        public string UploadFile { get; }
        public Stream UploadStream { get; }
        /// <summary>
        /// These three settings are stored only; this stub's OssClient never reads them.
        /// </summary>
        public long PartSize { get; set; }
        public int ParallelThreadCount { get; set; }
        public string CheckpointDir { get; set; }
        public EventHandler<StreamTransferProgressArgs> StreamTransferProgress { get; set; }
    }
}
