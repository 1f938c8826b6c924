/*
 * Offers one client instance that turns the request classes into result-and-message calls for
 * applications. InitClient creates the instance once and stores the host, key and secret that
 * every later call reuses. Each public method validates its input, calls OpenRequest,
 * AccountRequest or FileManageRequest, and catches every exception. A failure becomes false, null
 * or an empty string, with the reason returned in msg and written through LogFileHelper. Uploads
 * run in a fixed sequence: register the file, fetch temporary storage credentials, transfer
 * through CommonObjectSample.ResumableUploadObject, then report OK or FAIL back to the server. The
 * file probe goes through kernel32, which ties the path overload to Windows.
 */
using Mibenia.Ralvoria.SDK.Nfx40.Aliyun;
using Mibenia.Ralvoria.SDK.Nfx40.Common;
using Mibenia.Ralvoria.SDK.Nfx40.Enums;
using Mibenia.Ralvoria.SDK.Nfx40.Impl;
using Mibenia.Ralvoria.SDK.Nfx40.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Mibenia.Ralvoria.SDK.Nfx40
{
    /// <summary>
    /// GCS客户端
    /// </summary>
    public sealed class RalvoriaClient
    {
        /// <summary>
        /// 私有化构造方法
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        private RalvoriaClient(string apiHost, string appKey, string appSecret)
        {
            // These are set only here and are readonly, so an instance can never switch hosts or
            // credentials after creation.
            ApiHost = apiHost;
            AppKey = appKey;
            AppSecret = appSecret;
            // The request objects hold no state of their own and are created once per client, then
            // shared by all calls.
            openRequest = new OpenRequest();
            accountRequest = new AccountRequest();
            fileManageRequest = new FileManageRequest();
        }
        /// <summary>
        /// 接口主机
        /// </summary>
        private readonly string ApiHost;
        /// <summary>
        /// 应用管理颁发的AppKey
        /// </summary>
        private readonly string AppKey;
        /// <summary>
        /// 应用管理颁发的AppSecret
        /// </summary>
        private readonly string AppSecret;
        /// <summary>
        /// 读写方式打开文件
        /// </summary>
        private const int OF_READWRITE = 2;
        /// <summary>
        /// 不限制共享
        /// </summary>
        private const int OF_SHARE_DENY_NONE = 64;
        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="lpPathName">文件路径</param>
        /// <param name="iReadWrite">打开方式</param>
        /// <returns>文件句柄</returns>
        [DllImport("kernel32.dll", EntryPoint = "_lopen")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);
        /// <summary>
        /// 关闭句柄
        /// </summary>
        /// <param name="hObject">句柄</param>
        /// <returns>成功与否</returns>
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
        public static extern bool CloseHandle(IntPtr hObject);
        /// <summary>
        /// 开放接口请求
        /// </summary>
        private IOpenRequest openRequest = null;
        /// <summary>
        /// 账号接口请求
        /// </summary>
        private IAccountRequest accountRequest = null;
        /// <summary>
        /// 文件管理请求
        /// </summary>
        private IFileManageRequest fileManageRequest = null;
        /// <summary>
        /// 打开文件失败的句柄
        /// </summary>
        private readonly IntPtr HFILE_ERROR = new IntPtr(-1);
        /// <summary>
        /// 创建客户端锁
        /// </summary>
        private static readonly object lockObj = new object();
        /// <summary>
        /// 客户端实例
        /// </summary>
        private static RalvoriaClient ralvoriaClient = null;
        /// <summary>
        /// 初始化GCS客户端
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <returns>GCS客户端</returns>
        public static RalvoriaClient InitClient(string apiHost, string appKey, string appSecret)
        {
            // The lock keeps two threads that call at the same moment from each building an
            // instance, so at most one instance is ever created.
            lock (lockObj)
            {
                // Only the first call's arguments are used. A later call with a different host,
                // key or secret silently gets back the original instance.
                if (ralvoriaClient == null)
                    ralvoriaClient = new RalvoriaClient(apiHost, appKey, appSecret);
                return ralvoriaClient;
            }
        }
        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="mobileNum">手机号码</param>
        /// <param name="msg">反馈信息</param>
        /// <returns>成功与否</returns>
        public bool SendValidCode(string mobileNum, out string msg)
        {
            // msg starts empty so success paths return "" rather than leaving the out parameter
            // unassigned.
            msg = string.Empty;
            try
            {
                // The number is checked locally with RegexCheck before any network call, so a
                // malformed number never reaches the server.
                if (!RegexCheck.CheckMobileNum(mobileNum))
                    throw new Exception("手机号码不合法");
                if (!openRequest.SendValidCode(ApiHost, AppKey, AppSecret, mobileNum))
                    throw new Exception("发送验证码失败");
                return true;
            }
            catch (Exception ex)
            {
                // Both the local validation messages and the prefixed messages from the request
                // layer end up here. The text is returned to the caller and also logged.
                msg = ex.Message;
                LogFileHelper.WriteLog("发送验证码异常", msg);
                return false;
            }
        }

        /// <summary>
        /// 注册账号
        /// </summary>
        /// <param name="mobileNum">手机号码</param>
        /// <param name="pwd">密码</param>
        /// <param name="chkCode">验证码</param>
        /// <param name="msg">反馈信息</param>
        /// <returns>成功与否</returns>
        public bool Register(string mobileNum, string pwd, string chkCode, out string msg)
        {
            msg = string.Empty;
            try
            {
                if (!RegexCheck.CheckMobileNum(mobileNum))
                    throw new Exception("手机号码不合法");
                // Lengths under 6 are rejected, so 6 characters is the shortest password accepted.
                // A whitespace-only password is rejected too.
                if (string.IsNullOrWhiteSpace(pwd) || pwd.Length < 6)
                    throw new Exception("密码必须大于6位");
                if (string.IsNullOrWhiteSpace(chkCode))
                    throw new Exception("验证码必填");
                // The request layer throws rather than returning false, so this check only backs
                // up the normal path. The argument order passed on is number, code, then password.
                if (!accountRequest.Register(ApiHost, AppKey, AppSecret, mobileNum, chkCode, pwd))
                    throw new Exception("注册账号失败");
                return true;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                LogFileHelper.WriteLog("注册账号异常", msg);
                return false;
            }
        }

        /// <summary>
        /// 获取当前用户凭证
        /// </summary>
        /// <param name="loginName">登录账号</param>
        /// <param name="pwd">密码</param>
        /// <param name="msg">反馈信息</param>
        /// <returns>获取验证Token响应参数</returns>
        public TokenRespParam GetToken(string loginName, string pwd, out string msg)
        {
            msg = string.Empty;
            try
            {
                // Only blank input is rejected locally. Wrong credentials are detected by the
                // server and arrive as an exception.
                if (string.IsNullOrWhiteSpace(loginName) || string.IsNullOrWhiteSpace(pwd))
                    throw new Exception("账号密码错误");
                var result = accountRequest.BuildToken(ApiHost, AppKey, AppSecret, loginName, pwd);
                return result;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                LogFileHelper.WriteLog("获取凭证异常", msg);
                // null means failure, and the reason is in msg.
                return null;
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="token">凭证</param>
        /// <param name="filePath">文件路径</param>
        /// <param name="msg">反馈信息</param>
        /// <returns>上传成功后的文件ID</returns>
        public string UploadFile(string token, string filePath, out string msg)
        {
            msg = string.Empty;
            string fileId = string.Empty;
            // The handle starts at zero so the finally below always has a value to pass to
            // CloseHandle.
            IntPtr hLogFile = IntPtr.Zero;
            try
            {
                // A missing path, or one naming a directory, fails here before any server call, so
                // no file record is created.
                if (!File.Exists(filePath))
                    throw new Exception("文件路径不合法");
                try
                {
                    // Opening the file read/write with no share restriction (2 | 64 = 66) detects
                    // a file locked by another process. HFILE_ERROR (-1) is reported as "文件被占用".
                    hLogFile = _lopen(filePath, OF_READWRITE | OF_SHARE_DENY_NONE);
                    if (hLogFile == HFILE_ERROR) throw new Exception("文件被占用");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The probe handle is closed straight away. The file is not held open during
                    // the upload, and the uploader reopens it by path.
                    CloseHandle(hLogFile);
                }
                FileInfo fi = new FileInfo(filePath);
                string fname = fi.Name;
                // The size is sent in kilobytes, rounded up. For example, 1500 bytes gives 1.46,
                // which rounds to 2; 1024 bytes gives 1; an empty file gives 0.
                int fsize = (int)Math.Ceiling(fi.Length / 1024.0);
                // The full absolute path is what the uploader receives, even when the caller
                // passed a relative one.
                filePath = fi.FullName;

                // This creates the server-side file record first, and fileId is captured right
                // away. From this point on, any failure marks that record FAIL in the catch below.
                var file = fileManageRequest.UploadFile(ApiHost, AppKey, AppSecret, token, fname, fsize);
                fileId = file.FileId;
                // These temporary credentials come from the account's host endpoint and supply the
                // endpoint, bucket and keys the transfer uses.
                var sts = accountRequest.GetHostSTS(ApiHost, AppKey, AppSecret, token);
                // The bytes go to file.OssPath. The first callback reports the file as OK, and the
                // second reports FAIL and throws with the text it receives. The null last argument
                // is passed to the uploader unchanged.
                CommonObjectSample.ResumableUploadObject(sts.EndPoint, sts.BucketName, sts.AccessKeyId, sts.AccessKeySecret, sts.SecurityToken, file.OssPath, filePath,
                () =>
                {
                    var handler = fileManageRequest.UpdatedFile(ApiHost, AppKey, AppSecret, token, fileId, FileState.OK);
                },
                   (args) =>
                   {
                       var handler = fileManageRequest.UpdatedFile(ApiHost, AppKey, AppSecret, token, fileId, FileState.FAIL);
                       throw new Exception(args);
                   }, (args) =>
                   {
                       // The progress callback receives a total and current pair; here the values
                       // are only read.
                       var total = args.Item1;
                       var curr = args.Item2;
                   }, null);
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                LogFileHelper.WriteLog("上传文件异常", msg);
                // When a record was already created, it is marked FAIL on any error. A failure of
                // that report is only logged, so it never hides the original message in msg.
                if (!string.IsNullOrWhiteSpace(fileId))
                {
                    try
                    {
                        var handler = fileManageRequest.UpdatedFile(ApiHost, AppKey, AppSecret, token, fileId, FileState.FAIL);
                    }
                    catch (Exception updateEx)
                    {
                        LogFileHelper.WriteLog("上传文件异常", updateEx.Message);
                    }
                    // Clearing fileId lets the caller treat an empty return as failure, even after
                    // a record was created.
                    fileId = string.Empty;
                }
            }
            // On success this is the server's file ID; on any failure it is an empty string, with
            // the reason in msg.
            return fileId;
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="token">凭证</param>
        /// <param name="fileName">文件名</param>
        /// <param name="fileStream">文件流</param>
        /// <param name="msg">反馈信息</param>
        /// <returns>文件ID</returns>
        public string UploadFile(string token, string fileName, Stream fileStream, out string msg)
        {
            msg = string.Empty;
            string fileId = string.Empty;
            try
            {
                // The stream's Length must be readable, which a non-seekable stream does not
                // allow. In that case, or with a null stream, the error lands in the catch before
                // any file record is created.
                int fsize = (int)Math.Ceiling(fileStream.Length / 1024.0);
                var file = fileManageRequest.UploadFile(ApiHost, AppKey, AppSecret, token, fileName, fsize);
                fileId = file.FileId;
                var sts = accountRequest.GetHostSTS(ApiHost, AppKey, AppSecret, token);
                // The stream is handed over as it is, at whatever position the caller left it, and
                // the same OK and FAIL callbacks apply as in the path overload.
                CommonObjectSample.ResumableUploadObject(sts.EndPoint, sts.BucketName, sts.AccessKeyId, sts.AccessKeySecret, sts.SecurityToken, file.OssPath, fileStream,
                () =>
                {
                    var handler = fileManageRequest.UpdatedFile(ApiHost, AppKey, AppSecret, token, fileId, FileState.OK);
                },
                   (args) =>
                   {
                       var handler = fileManageRequest.UpdatedFile(ApiHost, AppKey, AppSecret, token, fileId, FileState.FAIL);
                       throw new Exception(args);
                   }, (args) =>
                   {
                       var total = args.Item1;
                       var curr = args.Item2;
                   }, null);
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                LogFileHelper.WriteLog("上传文件异常", msg);
                // The same cleanup as the path overload: a record already created is marked FAIL,
                // and the method returns an empty string.
                if (!string.IsNullOrWhiteSpace(fileId))
                {
                    try
                    {
                        var handler = fileManageRequest.UpdatedFile(ApiHost, AppKey, AppSecret, token, fileId, FileState.FAIL);
                    }
                    catch (Exception updateEx)
                    {
                        LogFileHelper.WriteLog("上传文件异常", updateEx.Message);
                    }
                    fileId = string.Empty;
                }
            }
            return fileId;
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="token">凭证</param>
        /// <param name="fileIds">文件ID列表</param>
        /// <param name="msg">反馈信息</param>
        /// <returns>成功与否</returns>
        public bool DeletedFile(string token, List<string> fileIds, out string msg)
        {
            msg = string.Empty;
            try
            {
                // The list is rejected only when it is null or every entry is blank. For example,
                // ["", " "] fails here, while ["", "a"] passes and is sent in full, blank entry
                // included.
                if ((fileIds == null) || !fileIds.Any(p => !string.IsNullOrWhiteSpace(p)))
                    throw new Exception("待删除文件不存在");
                if (!fileManageRequest.DeletedFile(ApiHost, AppKey, AppSecret, token, fileIds))
                    throw new Exception("删除文件失败");
                return true;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                LogFileHelper.WriteLog("删除文件异常", msg);
                return false;
            }
        }
        /// <summary>
        /// 获取下载地址
        /// </summary>
        /// <param name="token">凭证</param>
        /// <param name="fileIds">文件ID列表</param>
        /// <param name="msg">反馈信息</param>
        /// <returns>文件地址列表</returns>
        public List<GfxFileUrlResqParam> DownloadUrl(string token, List<string> fileIds, out string msg)
        {
            msg = string.Empty;
            try
            {
                // The same non-blank rule as DeletedFile applies. Failure returns null instead of
                // throwing.
                if ((fileIds == null) || !fileIds.Any(p => !string.IsNullOrWhiteSpace(p)))
                    throw new Exception("待下载文件不存在");
                var urls = fileManageRequest.DownloadUrl(ApiHost, AppKey, AppSecret, token, fileIds);
                return urls;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                LogFileHelper.WriteLog("获取文件URL异常", msg);
                return null;
            }
        }
        /// <summary>
        /// 获取预览地址
        /// </summary>
        /// <param name="token">凭证</param>
        /// <param name="fileIds">文件ID列表</param>
        /// <param name="msg">反馈信息</param>
        /// <returns>文件地址列表</returns>
        public List<GfxFileUrlResqParam> PreviewUrl(string token, List<string> fileIds, out string msg)
        {
            msg = string.Empty;
            try
            {
                // The same validation as DownloadUrl, including the message text. Only the
                // endpoint called differs.
                if ((fileIds == null) || !fileIds.Any(p => !string.IsNullOrWhiteSpace(p)))
                    throw new Exception("待下载文件不存在");
                var urls = fileManageRequest.PreviewUrl(ApiHost, AppKey, AppSecret, token, fileIds);
                return urls;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                LogFileHelper.WriteLog("获取文件URL异常", msg);
                return null;
            }
        }
    }
}
