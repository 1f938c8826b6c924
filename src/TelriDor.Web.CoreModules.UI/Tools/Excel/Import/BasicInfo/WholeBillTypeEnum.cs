using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 模块可包装excel类型定义
    /// </summary>
    public enum WholeBillTypeEnum
    {
        /// <summary>
        /// 销售订单Excel
        /// </summary>
        SaleOrderBillImportProvider = 300,
        /// <summary>
        /// 采购订单Excel
        /// </summary>
        BuyOrderBillImportProvider = 301,
        /// <summary>
        /// 销售发货单Excel
        /// </summary>
        SaleBillImportProvider = 11,
        /// <summary>
        /// 采购入库单Excel
        /// </summary>
        BuyBillImportProvider = 34,
        /// <summary>
        /// 收款单Excel
        /// </summary>
        GatherBillImportProvider = 4,
        /// <summary>
        /// 付款单Excel
        /// </summary>
        PayBillImportProvider = 66,
        /// <summary>
        /// 其他入库单Excel
        /// </summary>
        OtherInBillImportProvider = 201,
        /// <summary>
        /// 其他出库单Excel
        /// </summary>
        OtherOutBillImportProvider = 202,
        /// <summary>
        /// 询价单Excel
        /// </summary>
        AskPriceBillImportProvider = 185,
        /// <summary>
        /// 报价单Excel
        /// </summary>
        PriceResponseBillImportProvider = 184,
        /// <summary>
        /// 请购单Excel
        /// </summary>
        BuyRequestBillImportProvider = 204,
        /// <summary>
        /// 采购退货单Excel
        /// </summary>
        BuyBackBillImportProvider = 6,
        /// <summary>
        /// 销售退货单Excel
        /// </summary>
        SaleBackBillImportProvider = 45,
        /// <summary>
        /// 调拨单Excel
        /// </summary>
        AllotBillImportProvider = 17,
        /// <summary>
        /// 调价单Excel
        /// </summary>
        AllotPriceBillImportProvider = 21,
        /// <summary>
        /// 装箱单Excel
        /// </summary>
        PacketBillImportProvider = 16,
        /// <summary>
        /// 费用报销单
        /// </summary>
        ExpenseBillImportProvider = 36,
        /// <summary>
        /// 预登报销单
        /// </summary>
        CashExpenseBillImportProvider = 158,
        /// <summary>
        /// 自制生产任务单
        /// </summary>
        SelfMadeTaskBillImportProvider = 701,
        /// <summary>
        /// 委外生产任务单
        /// </summary>
        SubcontractTaskBillImportProvider = 801,
        /// <summary>
        /// 委外加工单
        /// </summary>
        SubcontractExpenseBillImportProvider = 806
    }
}
