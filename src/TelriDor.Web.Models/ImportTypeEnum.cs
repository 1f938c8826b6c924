namespace TelriDor.Web.Models
{
    /// <summary>
    /// 导入方式枚举
    /// </summary>
    public enum ImportTypeEnum
    {
        /// <summary>
        /// 无
        /// </summary>
        None = -999,

        /// <summary>
        /// 生成单据
        /// </summary>
        GenerateBill = -789,

        /// <summary>
        /// 材料需求单生成请购单
        /// </summary>
        MRPGenBuyRequestBill = -687,

        /// <summary>
        /// 材料需求单生成采购单
        /// </summary>
        MRPGenBuyOrderBill = -685,

        /// <summary>
        /// 材料需求单生成进货单
        /// </summary>
        MRPGenBuyBill = -680,

        /// <summary>
        /// 材料需求单生成自制任务单
        /// </summary>
        MRPGenSelfMadeTaskBill = -675,

        /// <summary>
        ///  材料需求单生成外协任务单
        /// </summary>
        MRPGenSubcontractTaskBill = -670,

        /// <summary>
        /// 单据导入
        /// </summary>
        BillImport = -989,

        #region 费用模块（044）的会计凭证导入方式
        // numbers not shown by the project
        APPImport = 2400,
        FlightBillImport = 2401,
        WorkFlow = 2402,
        #endregion

        #region the credence bill page's exchange credence
        // numbers not shown by the project
        ExchangeCredence = 2700,
        #endregion

        #region the self-made hand-over bill made from a dispatch bill
        // numbers not shown by the project
        SelfMadeHandOverBill_By_Dispatch = 3706,
        #endregion

        #region the self-made ticket made from a task, dispatch or hand-over bill
        // numbers not shown by the project
        SelfMadeTask = 3800,
        SelfMadeDispatchBill = 3801,
        SelfMadeHandOverBill = 3802,
        ImportMultHandover = 3803,
        #endregion

        #region the bill copy service's import kinds
        // numbers not shown by the project
        realitySystem = 4273,
        monthEndResult = 4274,
        pickingReverseBackFlush = 4275,
        issueReverseBackFlush = 4276,
        generateWriteOffOrder = 4277,
        beforeExpenseForStockBill = 4278,
        beforeExpenseForAssemblySplitBill = 4279,
        #endregion

        #region the crowd-trade red-packet receipts that the batch posting passes without the audit check
        // numbers not shown by the project
        CrowdTradeReceiptSendUrl = 4900,
        #endregion

        #region the order search's batch delete: orders of this kind are pushed to the all-channel service as source 0
        // numbers not shown by the project
        Append = 4280,
        #endregion
    }
}
