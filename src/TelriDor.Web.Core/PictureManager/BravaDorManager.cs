using System.Collections.Generic;
using System.IO;
using Galbenia.Configuration;
using Mibenia.Ralvoria.SDK.Nfx40;
using Mibenia.Ralvoria.SDK.Nfx40.Model;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// The cloud picture store as the picture manager uses it: a login token for the account of
    /// the user settings, then uploads, deletions and preview URLs through the store's client.
    /// Each method reports a failure through msg, as the client does. The store's address and
    /// the application key are the settings TelriDor.Picture.CloudApiHost, CloudAppKey and
    /// CloudAppSecret.
    /// </summary>
    public class BravaDorManager
    {
        private readonly RalvoriaClient client;

        public BravaDorManager()
        {
            client = RalvoriaClient.InitClient(
                AppSettings.GetString("TelriDor.Picture.CloudApiHost", ""),
                AppSettings.GetString("TelriDor.Picture.CloudAppKey", ""),
                AppSettings.GetString("TelriDor.Picture.CloudAppSecret", ""));
        }

        /// <summary>
        /// The access token of the account; empty when the login fails.
        /// </summary>
        public string GetToken(BravaDorAccount account, out string msg)
        {
            var token = client.GetToken(account?.CloudAccount, account?.CloudAccountPwd, out msg);
            if (token == null && string.IsNullOrEmpty(msg))
                msg = "获取凭证失败";
            return token?.Access_Token ?? string.Empty;
        }

        /// <summary>
        /// Uploads one file and returns its file id in the store.
        /// </summary>
        public string UploadFile(string token, string fileName, Stream fileStream, out string msg)
        {
            return client.UploadFile(token, fileName, fileStream, out msg);
        }

        public bool DeletedFile(string token, List<string> fileIds, out string msg)
        {
            return client.DeletedFile(token, fileIds, out msg);
        }

        public List<GfxFileUrlResqParam> PreviewUrl(string token, List<string> fileIds, out string msg)
        {
            return client.PreviewUrl(token, fileIds, out msg) ?? new List<GfxFileUrlResqParam>();
        }
    }
}
