/*
 * Shared numeric codes for bills: price columns for sales and purchases, days of the week, and
 * bill type IDs. Every value is set explicitly and many have gaps, so values are stored and
 * compared by number. Casting an int that is not listed gives a nameless value, not an error.
 */
using System;
using System.ComponentModel;

namespace TelriDor.VelraLia.Dto.Enum.Basic
{
    /// <summary>
    /// Sale price codes start at 7, after the buy codes 1 to 6, so both enums share one numbering
    /// of price columns. PreSalePriceN equals N plus 6; for example, PreSalePrice3 is 9.
    /// </summary>
    public enum SalePriceTypeEnum
    {
        /// <summary>
        /// 0 means no price column is chosen, here and in BuyPriceTypeEnum.
        /// </summary>
        Nothing =0,
        PreSalePrice1 =7,
        PreSalePrice2 =8,
        PreSalePrice3 =9,
        PreSalePrice4 = 10,
        PreSalePrice5 = 11,
        PreSalePrice6 = 12,
        PreSalePrice7 = 13,
        PreSalePrice8 = 14,
        PreSalePrice9 = 15,
        PreSalePrice10 = 16,
        /// <summary>
        /// This has the same value, 17, as BuyPriceTypeEnum.RetailPrice, so a cast between the two
        /// enums keeps the retail price column.
        /// </summary>
        RetailPrice = 17,
        /// <summary>
        /// Top and low sale prices follow retail at 18 and 19, the last sale codes.
        /// </summary>
        TopSalePrice = 18,
        LowSalePrice = 19 
    }

    /// <summary>
    /// PreBuyPriceN equals N, and TopBuyPrice is 6, just below the first sale code.
    /// </summary>
    public enum BuyPriceTypeEnum
    {
        Nothing=0,
        PreBuyPrice1=1,
        PreBuyPrice2 = 2,
        PreBuyPrice3 = 3,
        PreBuyPrice4 = 4,
        PreBuyPrice5 = 5,
        TopBuyPrice = 6,
        RetailPrice =17
    }
    /// <summary>
    /// Numbered Sun 0 to Sat 6, like System.DayOfWeek, so casting a DayOfWeek by its int value
    /// gives the matching day. Description holds the display name.
    /// </summary>
    public enum DayOfWeeks
    {
        /// <summary>
        /// 周天
        /// </summary>
        [Description("周天")]
        Sun=0,
        /// <summary>
        /// 周一
        /// </summary>
        [Description("周一")]
        Mon=1,
        /// <summary>
        /// 周二
        /// </summary>
        [Description("周二")]
        Tue=2,
        /// <summary>
        /// 周三
        /// </summary>
        [Description("周三")]
        Wed=3,
        /// <summary>
        /// 周四
        /// </summary>
        [Description("周四")]
        Thu=4,
        /// <summary>
        /// 周五
        /// </summary>
        [Description("周五")]
        Fri=5,
        /// <summary>
        /// 周六
        /// </summary>
        [Description("周六")]
        Sat=6
    }

    /// <summary>
    /// Fixed bill type IDs with large gaps, not listed in value order. For example, RequestBill 204
    /// comes after BuyOrder 301. The Description text is the display name, and NULL has none.
    /// </summary>
    public enum BillTypeToId
    {
        /// <summary>
        /// Zero is default(BillTypeToId), so a field that was never set reads as NULL.
        /// </summary>
        NULL = 0,
        /// <summary>
        /// 收款单
        /// </summary>
        [Description("收款单")]
        CollectionBill = 4,

        /// <summary>
        /// 采购退货单
        /// </summary>
        [Description("采购退货单")]
        BuyBack = 6,

        /// <summary>
        /// 报损单
        /// </summary>
        [Description("报损单")]
        LoseBill = 9,

        /// <summary>
        /// 销售单
        /// </summary>
        [Description("销售单")]
        Sale = 11,

        /// <summary>
        /// 报溢单
        /// </summary>
        [Description("报溢单")]
        OverFlowBill = 14,

        /// <summary>
        /// 组装拆卸单
        /// </summary>
        [Description("组装拆卸单")]
        DisassembleBill = 16,

        /// <summary>
        /// 同价调拨单
        /// </summary>
        [Description("同价调拨单")]
        SameMove = 17,

        /// <summary>
        /// 变价调拨单
        /// </summary>
        [Description("变价调拨单")]
        DistinctMove = 21,

        /// <summary>
        /// 调拨申请单
        /// </summary>
        [Description("调拨申请单")]
        AllotRequest = 22,

        /// <summary>
        /// 采购单
        /// </summary>
        [Description("采购单")]
        Buy = 34,

        /// <summary>
        /// 费用单
        /// </summary>
        [Description("费用单")]
        MoneyBill = 36,

        /// <summary>
        /// 销售退货
        /// </summary>
        [Description("销售退货单")]
        SaleBack = 45,

        /// <summary>
        /// 成本调价单
        /// </summary>
        [Description("成本调价单")]
        AdPriceBill = 57,

        /// <summary>
        /// 付款单/供应商结算
        /// </summary>
        [Description("付款单")]
        PayBill = 66,

        /// <summary>
        /// 其他收入单
        /// </summary>
        [Description("其他收入单")]
        OtherIncomeBill = 93,

        /// <summary>
        /// 应收款减少
        /// </summary>
        [Description("应收款减少")]
        ReceivableReduceBill = 115,

        /// <summary>
        /// 应收款增加
        /// </summary>
        [Description("应收款增加")]
        ReceivableAddBill = 116,

        /// <summary>
        /// 应付款增加
        /// </summary>
        [Description("应付款增加")]
        PayableAddBill = 128,

        /// <summary>
        /// 应付款减少
        /// </summary>
        [Description("应付款减少")]
        PayableReduceBill = 129,

        /// <summary>
        /// 现金费用单
        /// </summary>
        [Description("现金费用单")]
        CashBill = 158,

        /// <summary>
        /// 业务凭证
        /// </summary>
        [Description("业务凭证")]
        VoucherBill = 159,

        /// <summary>
        /// 换货单
        /// </summary>
        [Description("销售换货单")]
        SaleExchange = 160,

        /// <summary>
        /// 换货单
        /// </summary>
        [Description("采购换货单")]
        BuyExchange = 161,

        /// <summary>
        /// 预收款单
        /// </summary>
        [Description("预收款单")]
        YuCollectionBill = 189,

        /// <summary>
        /// 预付款单
        /// </summary>
        [Description("预付款单")]
        YuPayBill = 190,

        /// <summary>
        /// 其他入库单
        /// </summary>
        [Description("其他入库单")]
        OtherInBill = 201,

        /// <summary>
        /// 其他出库单
        /// </summary>
        [Description("其他出库单")]
        OtherOutBill = 202,

        /// <summary>
        /// 零售退货
        /// </summary>
        [Description("零售退货")]
        RetailBack = 215,

        /// <summary>
        /// 销售订单
        /// </summary>
        [Description("销售订单")]
        SaleOrder = 300,

        /// <summary>
        /// 采购订单
        /// </summary>
        [Description("采购订单")]
        BuyOrder = 301,

        /// <summary>
        /// 请购单
        /// </summary>
        [Description("请购单")]
        RequestBill = 204,

        /// <summary>
        /// 零售单
        /// </summary>
        [Description("零售单")]
        Retail = 305,

        /// <summary>
        /// 盘点单
        /// </summary>
        [Description("盘点单")]
        StockCheck=306,
        /// <summary>
        /// 往来核销单
        /// </summary>
        [Description("往来核销单")]
        ChargeOffBill=450

    }

}
