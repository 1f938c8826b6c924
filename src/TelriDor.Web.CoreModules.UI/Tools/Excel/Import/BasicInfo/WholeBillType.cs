namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 单据类别
    /// </summary>
    public enum WholeBillType
    {
        /// <summary>
        /// 销售订单
        /// </summary>
        SaleOrderBillImportProvider = 300,

        /// <summary>
        /// 采购订单
        /// </summary>
        BuyOrderBillImportProvider = 301,

        /// <summary>
        /// 销售
        /// </summary>
        SaleBillImportProvider = 11,

        /// <summary>
        /// 采购
        /// </summary>
        BuyBillImportProvider = 34,

        /// <summary>
        /// 客户收款
        /// </summary>
        GatherBillImportProvider = 4,

        /// <summary>
        /// 付款
        /// </summary>
        PayBillImportProvider = 66,

        /// <summary>
        /// 其他入库
        /// </summary>
        OtherInBillImportProvider = 201,

        /// <summary>
        /// 其他出库
        /// </summary>
        OtherOutBillImportProvider = 202,

        /// <summary>
        /// 询价单
        /// </summary>
        AskPriceBillImportProvider = 185,

        /// <summary>
        /// 报价回复单
        /// </summary>
        PriceResponseBillImportProvider = 184,

        /// <summary>
        /// 采购申请
        /// </summary>
        BuyRequestBillImportProvider = 204,

        /// <summary>
        /// 采购退货
        /// </summary>
        BuyBackBillImportProvider = 6,

        /// <summary>
        /// 销售退货
        /// </summary>
        SaleBackBillImportProvider = 45,

        /// <summary>
        /// 调拔
        /// </summary>
        AllotBillImportProvider = 17,

        /// <summary>
        /// 调价单
        /// </summary>
        AllotPriceBillImportProvider = 21,

        /// <summary>
        /// 装箱单
        /// </summary>
        PacketBillImportProvider = 16,

        /// <summary>
        /// 费用单
        /// </summary>
        ExpenseBillImportProvider = 36,

        /// <summary>
        /// 生产任务单
        /// </summary>
        SelfMadeTaskBillImportProvider = 701,

        /// <summary>
        /// 委外加工任务单
        /// </summary>
        SubcontractTaskBillImportProvider = 801,

        /// <summary>
        /// 委外加工生产领料单
        /// </summary>
        SubcontractExpenseBillImportProvider = 806
    }
}
