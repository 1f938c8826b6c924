/*
 * Wraps the file-management endpoints: registering an upload, deleting files, setting a file's
 * state, and getting download or preview URLs. Every call passes the token, so the headers from
 * BaseRequest.GetHeaderDic always include Authorization. Each method posts or gets a small
 * anonymous payload and unwraps a ResponseEntity envelope. RalvoriaClient.UploadFile relies on a
 * fixed order. It calls UploadFile first to obtain a file ID and storage path, moves the bytes
 * separately, and then calls UpdatedFile to record OK or FAIL. Failures of any kind are rethrown
 * as an Exception whose message carries the prefix "调用接口发生异常，".
 */
using Mibenia.Ralvoria.SDK.Nfx40.Common.Http;
using Mibenia.Ralvoria.SDK.Nfx40.Enums;
using Mibenia.Ralvoria.SDK.Nfx40.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Mibenia.Ralvoria.SDK.Nfx40.Impl
{
    /// <summary>
    /// 文件管理请求
    /// </summary>
    public sealed class FileManageRequest : BaseRequest, IFileManageRequest
    {
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="token">凭证</param>
        /// <param name="fileName">文件名</param>
        /// <param name="fileSize">文件大小</param>
        /// <returns>上传文件响应参数</returns>
        public GfxFileResqParam UploadFile(string apiHost, string appKey, string appSecret, string token, string fileName, int fileSize)
        {
            // The catch converts every error, including the blank-reply and bad-envelope
            // exceptions thrown inside, into one prefixed message. Callers therefore see a single
            // exception type and no inner exception.
            try
            {
                // Only metadata is sent here: the name and a size that the client passes in
                // kilobytes rounded up. The file content itself is not part of this request.
                var para = new
                {
                    FileName = fileName,
                    FileSize = fileSize
                };
                string url = $"{apiHost.Trim('/')}/v1.1/GfxFile/UploadFile";
                // Posted with the token header, so the server can tie the new file record to the
                // authenticated account.
                var resp = RequestMethod.HttpPost(url, GetHeaderDic(appKey, appSecret, token), para);
                if (string.IsNullOrWhiteSpace(resp))
                    throw new Exception("请求失败");
                var result = JsonConvert.DeserializeObject<ResponseEntity<GfxFileResqParam>>(resp);
                // The returned FileId and OssPath are both used by the client. The ID is reported
                // back through UpdatedFile, and the path is the storage key the bytes are uploaded
                // to.
                if (result != null && result.code == System.Net.HttpStatusCode.OK)
                    return result.data;
                throw new Exception(result?.msg ?? "请求失败");
            }
            catch (Exception ex)
            {
                throw new Exception("调用接口发生异常，" + ex.Message);
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="token">凭证</param>
        /// <param name="fileIds">文件ID列表</param>
        /// <returns>成功与否</returns>
        public bool DeletedFile(string apiHost, string appKey, string appSecret, string token, List<string> fileIds)
        {
            try
            {
                var para = new
                {
                    FileIds = fileIds
                };
                string url = $"{apiHost.Trim('/')}/v1.1/GfxFile/DeletedFile";
                var resp = RequestMethod.HttpPost(url, GetHeaderDic(appKey, appSecret, token), para);
                if (string.IsNullOrWhiteSpace(resp))
                    throw new Exception("请求失败");
                var result = JsonConvert.DeserializeObject<ResponseEntity<bool>>(resp);
                // Deletion counts as successful only when the envelope is OK and its data is true.
                // A false data value is turned into an exception carrying the server's msg.
                if (result != null && result.code == System.Net.HttpStatusCode.OK && result.data)
                    return true;
                throw new Exception(result?.msg ?? "请求失败");
            }
            catch (Exception ex)
            {
                throw new Exception("调用接口发生异常，" + ex.Message);
            }
        }
        /// <summary>
        /// 更新文件状态
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="token">凭证</param>
        /// <param name="fileId">文件ID</param>
        /// <param name="state">文件状态</param>
        /// <returns>成功与否</returns>
        public bool UpdatedFile(string apiHost, string appKey, string appSecret, string token, string fileId, FileState state)
        {
            try
            {
                // The FileState enum value is serialized as part of the payload. The client sends
                // OK after a finished transfer and FAIL after a failed one.
                var para = new
                {
                    FileId = fileId,
                    State = state
                };
                string url = $"{apiHost.Trim('/')}/v1.1/GfxFile/UpdatedFile";
                var resp = RequestMethod.HttpPost(url, GetHeaderDic(appKey, appSecret, token), para);
                if (string.IsNullOrWhiteSpace(resp))
                    throw new Exception("请求失败");
                var result = JsonConvert.DeserializeObject<ResponseEntity<bool>>(resp);
                if (result != null && result.code == System.Net.HttpStatusCode.OK && result.data)
                    return true;
                throw new Exception(result?.msg ?? "请求失败");
            }
            catch (Exception ex)
            {
                throw new Exception("调用接口发生异常，" + ex.Message);
            }
        }
        /// <summary>
        /// 获取下载地址
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="token">凭证</param>
        /// <param name="fileIds">文件ID列表</param>
        /// <returns>文件地址列表</returns>
        public List<GfxFileUrlResqParam> DownloadUrl(string apiHost, string appKey, string appSecret, string token, List<string> fileIds)
        {
            try
            {
                var para = new
                {
                    FileIds = fileIds
                };
                string url = $"{apiHost.Trim('/')}/v1.1/GfxFile/DownloadUrl";
                // The ID list is sent with HttpGet, so RequestMethod decides how a list is encoded
                // onto the query. Whatever IDs the caller passes, including blank ones, are sent
                // unchanged.
                var resp = RequestMethod.HttpGet(url, GetHeaderDic(appKey, appSecret, token), para);
                if (string.IsNullOrWhiteSpace(resp))
                    throw new Exception("请求失败");
                var result = JsonConvert.DeserializeObject<ResponseEntity<List<GfxFileUrlResqParam>>>(resp);
                // The list is returned as deserialized. It may be null or shorter than the
                // request, and each GfxFileUrlResqParam carries its own Msg field.
                if (result != null && result.code == System.Net.HttpStatusCode.OK)
                    return result.data;
                throw new Exception(result?.msg ?? "请求失败");
            }
            catch (Exception ex)
            {
                throw new Exception("调用接口发生异常，" + ex.Message);
            }
        }
        /// <summary>
        /// 获取预览地址
        /// </summary>
        /// <param name="apiHost">接口主机</param>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="token">凭证</param>
        /// <param name="fileIds">文件ID列表</param>
        /// <returns>文件地址列表</returns>
        public List<GfxFileUrlResqParam> PreviewUrl(string apiHost, string appKey, string appSecret, string token, List<string> fileIds)
        {
            try
            {
                var para = new
                {
                    FileIds = fileIds
                };
                // Same request shape and envelope as DownloadUrl; only the endpoint path differs.
                string url = $"{apiHost.Trim('/')}/v1.1/GfxFile/PreviewUrl";
                var resp = RequestMethod.HttpGet(url, GetHeaderDic(appKey, appSecret, token), para);
                if (string.IsNullOrWhiteSpace(resp))
                    throw new Exception("请求失败");
                var result = JsonConvert.DeserializeObject<ResponseEntity<List<GfxFileUrlResqParam>>>(resp);
                if (result != null && result.code == System.Net.HttpStatusCode.OK)
                    return result.data;
                // With no parsable envelope the generic text is used. Otherwise the server's msg
                // is wrapped by the catch below.
                throw new Exception(result?.msg ?? "请求失败");
            }
            catch (Exception ex)
            {
                throw new Exception("调用接口发生异常，" + ex.Message);
            }
        }
    }
}
