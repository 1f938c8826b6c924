namespace JalviTec.DogClient.Utils
{
    /// <summary>
    /// 机器识别号与数据库唯一值信息
    /// </summary>
    internal class IdentifierInfo
    {
        /// <summary>
        /// 机器识别号
        /// </summary>
        internal string? UUID { get; set; }

        /// <summary>
        /// 数据库唯一值
        /// </summary>
        internal string? DBGuid { get; set; }
    }
}
