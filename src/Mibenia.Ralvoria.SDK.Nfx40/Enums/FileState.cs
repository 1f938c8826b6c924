namespace Mibenia.Ralvoria.SDK.Nfx40.Enums
{
    /// <summary>
    /// 文件状态
    /// </summary>
    public enum FileState
    {
        /// <summary>
        /// 上传成功
        /// </summary>
        OK = 1,
        /// <summary>
        /// 上传失败
        /// </summary>
        FAIL = 2
    }
}
