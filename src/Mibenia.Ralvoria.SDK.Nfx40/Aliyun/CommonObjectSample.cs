/*
 * Uploads local files or streams to Alibaba Cloud OSS in two ways. UploadMultipart does a manual
 * multipart upload: it starts an upload session, UploadParts sends the file in 50MB slices, and
 * CompleteUploadPart commits the collected part ETags under the session's UploadId. The two
 * ResumableUploadObject overloads hand the work to the SDK's resumable upload instead, using 8MB
 * parts, five threads and a checkpoint folder from GetCheckpointDir. They report average speed and
 * percent done through one callback, and success or failure through two others.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using Aliyun.OSS.Model;
using Mibenia.Ralvoria.SDK.Nfx40.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace Mibenia.Ralvoria.SDK.Nfx40.Aliyun 
{
    /// <summary>
    /// Holds no state: each public call builds its own OssClient from the credentials it is given.
    /// </summary>
    public static class CommonObjectSample
    {
        /// <summary>
        /// 分片上传
        /// </summary>
        public static void UploadMultipart(string endpoint, string bucketName, string accessKeyId, string accessKeySecret, string securityToken, string fileOssPath, string fileLocalPath)
        {
            // Example: a 120MB file gives two full 50MB parts plus a 20MB remainder, so
            // UploadParts sends 3 parts.
            int partSize = 50 * 1024 * 1024; // Set partSize to 50MB.
            OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret, securityToken);
            InitiateMultipartUploadRequest initRequest = new InitiateMultipartUploadRequest(bucketName, fileOssPath);
            // The UploadId returned here ties every later part upload and the final completion to
            // the same session, so this call must come first.
            InitiateMultipartUploadResult initResult = client.InitiateMultipartUpload(initRequest);
            // 分享式上传文件
            List<PartETag> partETags = UploadParts(client, bucketName, fileOssPath, fileLocalPath, initResult.UploadId, partSize);
            // 完成分享式上传
            CompleteMultipartUploadResult completeResult = CompleteUploadPart(client, bucketName, fileOssPath, initResult.UploadId, partETags);
        }

        /// <summary>
        /// 断点续传对象
        /// </summary>
        public static void ResumableUploadObject(string endpoint, string bucketName, string accessKeyId, string accessKeySecret, string securityToken
            , string fileOssPath, string fileLocalPath, Action completedCallBack, Action<string> failedCallBack, Action<Tuple<int, int>> processCallBack, OssStsAction getOssStsCallBack = null)
        {
            // beginTime stays fixed while the progress lambda captures it. The reported speed is
            // therefore the average since the start, not the current rate; for example, 16MB after
            // 4 seconds gives 4,194,304 B/s.
            DateTime currentTime = DateTime.Now;
            DateTime beginTime = DateTime.Now;
            try
            {
                OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret, securityToken);
                UploadObjectRequest request = new UploadObjectRequest(bucketName, fileOssPath, fileLocalPath)
                {
                    PartSize = 8 * 1024 * 1024,
                    ParallelThreadCount = 5,
                    CheckpointDir = GetCheckpointDir(),
                    StreamTransferProgress = (sender, args) => //记录流改变
                    {
                        currentTime = DateTime.Now;
                        var speed = (int)Math.Ceiling(args.TransferredBytes / (currentTime - beginTime).TotalSeconds);
                        var percent = args.PercentDone;
                        processCallBack(new Tuple<int, int>(speed, percent)); //speed:B/s,percent:%
                    }
                };
                // Blocks until the whole object is uploaded. The checkpoint file lets a later call
                // with the same request resume from the parts already recorded.
                var result = client.ResumableUploadObject(request);
                var requestId = result.RequestId;
                // A result with an empty ETag is reported as a failure carrying the RequestId, not
                // as a completion.
                if (result.ETag.Length < 1)
                    failedCallBack("文件上传失败，请重试[RequestId=" + requestId + "]");
                else
                    completedCallBack();
            }
            catch (OssException ex)
            {
                failedCallBack(String.Format("Failed with error code: {0}; Error info: {1}. \\tRequestID:{2}\\tHostID:{3}",
                ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId));
            }
            catch (Exception ex)
            {
                failedCallBack(ex.Message);
            }
        }

        /// <summary>
        /// 断点续传对象
        /// </summary>
        public static void ResumableUploadObject(string endpoint, string bucketName, string accessKeyId, string accessKeySecret, string securityToken
            , string fileOssPath, Stream fileStream, Action completedCallBack, Action<string> failedCallBack, Action<Tuple<int, int>> processCallBack, OssStsAction getOssStsCallBack = null)
        {
            DateTime currentTime = DateTime.Now;
            DateTime beginTime = DateTime.Now;
            try
            {
                OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret, securityToken);
                // Same flow as the path overload, but the SDK reads the parts from the given
                // stream instead of opening a file.
                UploadObjectRequest request = new UploadObjectRequest(bucketName, fileOssPath, fileStream)
                {
                    PartSize = 8 * 1024 * 1024,
                    ParallelThreadCount = 5,
                    CheckpointDir = GetCheckpointDir(),
                    StreamTransferProgress = (sender, args) => //记录流改变
                    {
                        currentTime = DateTime.Now;
                        var speed = (int)Math.Ceiling(args.TransferredBytes / (currentTime - beginTime).TotalSeconds);
                        var percent = args.PercentDone;
                        processCallBack(new Tuple<int, int>(speed, percent)); //speed:B/s,percent:%
                    }
                };
                var result = client.ResumableUploadObject(request);
                var requestId = result.RequestId;
                if (result.ETag.Length < 1)
                    failedCallBack("文件上传失败，请重试[RequestId=" + requestId + "]");
                else
                    completedCallBack();
            }
            catch (OssException ex)
            {
                failedCallBack(String.Format("Failed with error code: {0}; Error info: {1}. \\tRequestID:{2}\\tHostID:{3}",
                ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId));
            }
            catch (Exception ex)
            {
                failedCallBack(ex.Message);
            }
        }


        #region 分片上传
        private static List<PartETag> UploadParts(OssClient client, string bucketName, string objectName, string fileToUpload, string uploadId, int partSize)
        {
            FileInfo fi = new FileInfo(fileToUpload);
            var fileSize = fi.Length;
            // Ceiling division: the partial last slice adds one part.
            long partCount = fileSize / partSize;
            if (fileSize % partSize != 0)
            {
                partCount++;
            }

            List<PartETag> partETags = new List<PartETag>();
            using (FileStream fs = File.Open(fileToUpload, FileMode.Open))
            {
                for (int i = 0; i < partCount; i++)
                {
                    // The cast to long keeps offsets correct past 2GB; as an int, 50MB times 43
                    // would already overflow.
                    long skipBytes = (long)partSize * i;
                    fs.Seek(skipBytes, SeekOrigin.Begin);
                    // Every part is partSize bytes except the last, which takes whatever remains.
                    long size = (partSize < fileSize - skipBytes) ? partSize : (fileSize - skipBytes);

                    UploadPartRequest uploadPartRequest = new UploadPartRequest(bucketName, objectName, uploadId)
                    {
                        InputStream = fs,
                        PartSize = size,
                        PartNumber = i + 1
                    };

                    // Parts go up one at a time in file order, and PartNumber is 1-based as OSS
                    // expects.
                    UploadPartResult uploadPartResult = client.UploadPart(uploadPartRequest);
                    partETags.Add(uploadPartResult.PartETag);
                    Console.WriteLine("finish {0}/{1}", partETags.Count, partCount);
                }
            }

            return partETags;
        }

        private static CompleteMultipartUploadResult CompleteUploadPart(OssClient client, string bucketName, string objectName, string uploadId, List<PartETag> partETags)
        {
            var completeMultipartUploadRequest = new CompleteMultipartUploadRequest(bucketName, objectName, uploadId);
            // Copies the ETags in upload order, so each part number matches its slice of the file.
            foreach (var partETag in partETags)
            {
                completeMultipartUploadRequest.PartETags.Add(partETag);
            }
            return client.CompleteMultipartUpload(completeMultipartUploadRequest);
        }
        #endregion
        
        
        #region 断点续传相关方法：检测并获取相关文件夹路径
        private static string GetCheckpointDir()
        {
            try
            {
                // All resumable uploads share this folder under the application's base directory;
                // it is created on first use.
                var sdkPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CheckpointDir");
                if (!Directory.Exists(sdkPath))
                    Directory.CreateDirectory(sdkPath);
                return sdkPath;
            }
            catch (Exception ex)
            {
                // Wrapping the error as OssException sends a folder failure to the OssException
                // handler of ResumableUploadObject, since this runs inside its try.
                throw new OssException("创建CheckpointDir失败：" + ex.Message);
            }
        }
        #endregion

        #region OssStsAction
        /// <summary>
        /// 获取新的临时授权委托
        /// </summary>
        public delegate OssSTSResqParam OssStsAction();
        #endregion
    }
}
