namespace TelriDor.Web.CoreModules.UI.Stocks.OverFlowBill
{
    // numbers not shown by the project: each is the number the other stock bill pages pass or test
    // in the same place

    /// <summary>
    /// 单据出入方向（报溢单的进价类型列表按出库取，带“无”项，同其他入库单传的 1）
    /// </summary>
    public enum BillIOType
    {
        Input = 0,
        Output = 1
    }

    /// <summary>
    /// 表格栏位权限（GetBillGridVisibleControlRight 的值：报损单 1 隐藏，2 只读）
    /// </summary>
    public enum GraspGridLimitRight
    {
        Hidden = 1,
        Read = 2
    }

    /// <summary>
    /// 单据数据状态
    /// </summary>
    public static class JalviTecData
    {
        /// <summary>
        /// 出入库状态（打印提示：草稿 0，已确认的正式单据 1，同报损单）
        /// </summary>
        public enum EInstockStatus
        {
            Draft = 0,
            Close = 1
        }
    }
}
