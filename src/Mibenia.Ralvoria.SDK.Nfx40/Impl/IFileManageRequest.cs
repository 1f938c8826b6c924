/*
 * Declares the file calls against the remote host. Each call passes host, key, secret and a token,
 * so a token from IAccountRequest.BuildToken must be obtained first.
 */
using Mibenia.Ralvoria.SDK.Nfx40.Enums;
using Mibenia.Ralvoria.SDK.Nfx40.Model;
using System.Collections.Generic;

namespace Mibenia.Ralvoria.SDK.Nfx40.Impl
{
    /// <summary>
    /// 文件管理请求
    /// </summary>
    public interface IFileManageRequest
    {
        GfxFileResqParam UploadFile(string apiHost, string appKey, string appSecret, string token, string fileName, int fileSize);
        /// <summary>
        /// Takes a list of ids so several files are removed in one call.
        /// </summary>
        bool DeletedFile(string apiHost, string appKey, string appSecret, string token, List<string> fileIds);
        bool UpdatedFile(string apiHost, string appKey, string appSecret, string token, string fileId, FileState state);
        /// <summary>
        /// Returns one URL entry per requested file id.
        /// </summary>
        List<GfxFileUrlResqParam> DownloadUrl(string apiHost, string appKey, string appSecret, string token, List<string> fileIds);
        List<GfxFileUrlResqParam> PreviewUrl(string apiHost, string appKey, string appSecret, string token, List<string> fileIds);
    }
}
