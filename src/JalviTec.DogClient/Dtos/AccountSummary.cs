namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    /// 账套统计信息
    /// </summary>
    internal class AccountSummary
    {
        /// <summary>
        /// 账套总数
        /// </summary>
        public int SumCount { get; set; } = 999;

        /// <summary>
        /// 可用账套数量
        /// </summary>
        public int ActiveCount { get; set; } = 999;


        /// <summary>
        /// 账套删除总数
        /// </summary>
        public int InactiveCount { get; set; } = 999;
    }
}
