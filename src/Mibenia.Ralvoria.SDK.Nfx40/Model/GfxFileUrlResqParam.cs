using System;

namespace Mibenia.Ralvoria.SDK.Nfx40.Model
{
    /// <summary>
    /// 文件uRL响应参数
    /// </summary>
    [Serializable]
    public class GfxFileUrlResqParam
    {
        /// <summary>
        /// 文件ID
        /// </summary>
        public string FileId { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件URL地址
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 反馈信息
        /// </summary>
        public string Msg { get; set; }
    }
}
