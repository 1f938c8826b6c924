namespace TelriDor.Web.Config
{
    /// <summary>
    /// Every member has an explicit value, so reordering or inserting members never changes
    /// existing numbers. A new state should take 21 or higher.
    /// </summary>
    [Galbenia.Web.Ajax.WebType]
    public enum BillState
    {
        PassVch = 0, //已过账
        Auditing = 1, //已经审核
        RedBill = 2,//已红单
        OrderDone = 3, //订货完成
        OrderEnd = 4, //订单关闭
        OrderUsing = 5, //订单预占用
        OrderBuildSale = 6, //订单已预转销售
        IncludeFile = 7, //有附件
        InText = 8, //录入中
        StopBuy = 9, //停止采购
        PtypeStop = 10, //停止使用
        CompleteTotal = 11, //完工汇总
        Solved = 12, //已处理
        SateNull = 13, //未知
        //oa单据状态
        Tally = 14, //签收
        /// <summary>
        ///  管理员审核/普通用户复审
        /// </summary>
        ReCheck = 15,
        /// <summary>
        /// 蓝色显示状态，类似系统确认
        /// </summary>
        FConfirm = 16,
        Invaild = 17,//无效
        Accept = 18,//申请同意
        Reject = 19,//申请不同意
        Refrence = 20, //费用申请单过账已参照
    }
}
