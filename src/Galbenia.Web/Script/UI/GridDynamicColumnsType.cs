namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 动态表格数据类型
    /// </summary>
    public enum GridDynamicColumnsType
    {
        /// <summary>
        /// String类型
        /// </summary>
        TextColumn = 0,
        /// <summary>
        /// Number类型
        /// </summary>
        NumberColumn =1,
        /// <summary>
        /// Date类型
        /// </summary>
        DateColumn = 2,
        /// <summary>
        /// DateTime类型
        /// </summary>
        DateTimeColumn = 3
    }
}
