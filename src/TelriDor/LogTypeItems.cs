namespace TelriDor
{
    public enum LogTypeItems
    {
        /// <summary>
        /// Empty is 0 and is therefore this enum's default value.
        /// </summary>
        Empty = 0,
        /// <summary>
        /// 单据批量删除界面删除操作日志
        /// </summary>
        BillBatchDelete = 32,//操作日志·删除
    }

}
