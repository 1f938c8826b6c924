namespace TelriDor.VelraLia.Dto {

    /// <summary>
    /// API返回码
    /// </summary>
    public enum ApiCode {

        /// <summary>
        /// 错误
        /// </summary>
        Error = 0,

        /// <summary>
        /// 成功
        /// </summary>
        Success = 1,
    }
}
