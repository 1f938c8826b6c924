using System;

namespace Mibenia.Ralvoria.SDK.Nfx40.Model
{
    /// <summary>
    /// GCS文件上传首次响应参数
    /// </summary>
    [Serializable]
    public class GfxFileResqParam
    {
        /// <summary>
        /// 文件ID
        /// </summary>
        public string FileId { get; set; }
        /// <summary>
        /// 存储路径
        /// </summary>
        public string OssPath { get; set; }
    }
}
