namespace TelriDor
{
    /// <summary>
    /// 枚举类型描述符map的排序方式
    /// </summary>
    public enum EnumDescriptionSortType
    {
        /// <summary>
        /// 默认排序
        /// </summary>
        Default = 0,
        /// <summary>
        /// 显示文本排序
        /// </summary>
        DisplayText = 1,
        /// <summary>
        /// 排序号排序
        /// </summary>
        Rank = 2,
    }
}
