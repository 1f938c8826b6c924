namespace TelriDor.Web.Logger.BasOperateLog
{
    #region 基础资料 操作类型
    /// <summary>
    /// 基础资料 操作类型
    /// </summary>
    public enum BasOperateLogType
    {
        /// <summary>
        /// 空操作
        /// </summary>
        Null = 0,
        // 库存属性
        /// <summary>
        /// 库存属性添加
        /// </summary>
        StockAdd=1,
        /// <summary>
        /// 库存属性修改
        /// </summary>
        StockModify = 2,
        /// <summary>
        /// 库存属性批次号使用
        /// </summary>
        StockBatchUse = 3,
        /// <summary>
        /// 库存属性批次号作废
        /// </summary>
        StockBatchCancle=4,
        // 仓库 (BasOperationLogHandler.RecordStockLog); numbers not shown by the project
        /// <summary>
        /// 仓库状态修改
        /// </summary>
        状态修改 = 5,
        /// <summary>
        /// 仓库基础数据修改
        /// </summary>
        基础数据修改 = 6,
        /// <summary>
        /// 仓库改为允许负库存
        /// </summary>
        负库存修改 = 7,
        // StockAppService's names: a saved warehouse logs its base data; the negative-stock switch logs the
        // warehouses it allows (Start) or no longer allows (Stop) to go below zero
        Add = 基础数据修改,
        Edit = 基础数据修改,
        Start = 负库存修改,
        Stop = 8, // numbers not shown by the project
    }
    #endregion

}
