/*
 * Year-end closing options posted from the page, with paging fields inherited from PageBaseParams.
 * Almost every member is an independent bool switch that defaults to false, so an option stays off
 * unless the request turns it on. CareFinanceData is the only int, and its values are not defined
 * here; it is 0 when left unset. Nothing here rejects overlapping choices, such as the Done, Stop,
 * Entire and All variants for the same bill kind, so any combination can arrive together. The
 * class only holds the choices; it runs no step itself.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.BalanceSetting.Dtos
{
    [Serializable]
    public class YearEndPageParams : PageBaseParams
    {
        /// <summary>
        /// Flag without a comment. Like every bool here it is only stored, defaults to false, and
        /// is not checked against DoBalance or any other option.
        /// </summary>
        public bool DoBill { get; set; }
        /// <summary>
        /// 用于结账参数
        /// </summary>
        public bool DoBalance { get; set; }
        /// <summary>
        /// 清除草稿参数
        /// </summary>
        public bool ClearDraft { get; set; }
        /// <summary>
        /// 清除订单参数
        /// </summary>
        public bool ClearOrder { get; set; }
        /// <summary>
        /// 清除已完成订单参数
        /// </summary>
        public bool ClearCompleteOrder { get; set; }
        /// <summary>
        /// 重算动态进销价参数
        /// </summary>
        public bool RecPrice { get; set; }
        /// <summary>
        /// 清除日志参数
        /// </summary>
        public bool EventLog { get; set; }
        /// <summary>
        /// 清除价格跟踪参数
        /// </summary>
        public bool PriceTrack { get; set; }
        /// <summary>
        /// 清除产品收发明细参数
        /// </summary>
        public bool PTypeRecord { get; set; }
        /// <summary>
        /// 清除消息参数
        /// </summary>
        public bool ClearMessage { get; set; }
        /// <summary>
        /// 显示未完成的单据参数
        /// </summary>
        public bool UnfinishedInvoice { get; set; }
        /// <summary>
        /// Flag without a comment that sits next to UnfinishedInvoice. It is only carried and reads
        /// false when the request leaves it out.
        /// </summary>
        public bool CompleteRequestBill { get; set; }
        /// <summary>
        /// Another flag without a comment. It is set on its own, so it may be true or false
        /// whatever value UnfinishedInvoice has.
        /// </summary>
        public bool UnfinishedPosBill { get; set; }
        /// <summary>
        /// 清除财务数据参数
        /// </summary>
        public int CareFinanceData { get; set; }
        /// <summary>
        /// 清除动态售价参数
        /// </summary>
        public bool ClearRecSalePrice { get; set; }
        /// <summary>
        /// One of a pair of flags named for buy and sale prices, placed after ClearRecSalePrice.
        /// Each is set separately, so both, one or neither may be true.
        /// </summary>
        public bool RecStypeBuyPrice { get; set; }
        /// <summary>
        /// The sale-side partner of the flag above. No rule here ties its value to RecPrice or
        /// ClearRecSalePrice.
        /// </summary>
        public bool RecStypeSalePrice { get; set; }
        /// <summary>
        /// 清除价格跟踪记录参数
        /// </summary>
        public bool StypePriceTrack { get; set; }
        /// <summary>
        /// 库龄统计清0参数
        /// </summary>
        public bool StockAge { get; set; }
        /// <summary>
        /// 产品限量库存清0参数
        /// </summary>
        public bool Stock { get; set; }
        /// <summary>
        /// 商品盘点数量清0参数
        /// </summary>
        public bool Stype { get; set; }
        /// <summary>
        /// Despite its name, this is a single bool, not a collection. It is one more independent
        /// switch that defaults to false.
        /// </summary>
        public bool Group { get; set; }
        /// <summary>
        /// 删除历史超时订单参数
        /// </summary>
        public bool DelStopOrder { get; set; }
        /// <summary>
        /// Flag without a comment. It is carried as is and defaults to false.
        /// </summary>
        public bool BillExcess { get; set; }
        /// <summary>
        /// Flag without a comment. It is independent of the ClearDone options below it, so any mix
        /// of values can be posted.
        /// </summary>
        public bool PhysicalComplete { get; set; }
        /// <summary>
        /// 清除未完成上架数据
        /// </summary>
        public bool ClearNoCompleteOnshelves { get; set; }
        /// <summary>
        /// 清除未完成库内移位单据
        /// </summary>
        public bool ClearNoCompletePickAndTransport { get; set; }
        /// <summary>
        /// 清除审核清理设置
        /// </summary>
        public bool CleanAuditingSettings { get; set; }
        /// <summary>
        /// 清除已读消息
        /// </summary>
        public bool CleanReadMessages { get; set; }
        /// <summary>
        /// 清除未读消息
        /// </summary>
        public bool CleanUnReadMessages { get; set; }
        /// <summary>
        /// 清除首次拿货时间记录
        /// </summary>
        public bool CleanFirstBuyTime { get; set; }
        /// <summary>
        /// 清除停用调拨订货单
        /// </summary>
        public bool ClearStopAllotRequestBill { get; set; }
        /// <summary>
        /// 清除已完成调拨订货单
        /// </summary>
        public bool ClearDoneAllotRequestBill { get; set; }
        /// <summary>
        /// 清除未入账的调拨订货单
        /// </summary>
        public bool ClearUnInvoiceBill { get; set; }
        /// <summary>
        /// 清除已审核未转入账的调拨订单
        /// </summary>
        public bool ClearEntireAllotRequestBill { get; set; }
        /// <summary>
        /// 清理手动入账的调拨订货单
        /// </summary>
        public bool ClearHandMadeInvoice { get; set; }


        /// <summary>
        /// 清除已执行的MRP单
        /// </summary>
        public bool ClearDoneMRPBill { get; set; }
        /// <summary>
        /// 清除停用的MRP单
        /// </summary>
        public bool ClearStopMRPBill { get; set; }
        /// <summary>
        /// 清除已审核未变更为执行的MRP单
        /// </summary>
        public bool ClearEntireMRPBill { get; set; }

        /// <summary>
        /// 清除已执行的生产计划单
        /// </summary>
        public bool ClearDoneSelfMadePlanBill { get; set; }
        /// <summary>
        /// 清除停用的生产计划单
        /// </summary>
        public bool ClearStopSelfMadePlanBill { get; set; }
        /// <summary>
        /// 清除已审核未变更为执行的生产计划单
        /// </summary>
        public bool ClearEntireSelfMadePlanBill { get; set; }

        /// <summary>
        /// 清除已执行生产任务单
        /// </summary>
        public bool ClearDoneSelfMadeTaskBill { get; set; }
        /// <summary>
        /// 清除已停用生产任务单
        /// </summary>
        public bool ClearStopSelfMadeTaskBill { get; set; }
        /// <summary>
        /// 清除已审核未变更为执行的生产任务单
        /// </summary>
        public bool ClearEntireSelfMadeTaskBill { get; set; }

        /// <summary>
        /// 清除已执行的委外加工计划单
        /// </summary>
        public bool ClearDoneSubcontractPlanBill { get; set; }
        /// <summary>
        /// 清除停用的委外加工计划单
        /// </summary>
        public bool ClearStopSubcontractPlanBill { get; set; }
        /// <summary>
        /// 清除已审核未变更为执行的委外加工计划单
        /// </summary>
        public bool ClearEntireSubcontractPlanBill { get; set; }


        /// <summary>
        /// 清除已执行的委外加工任务单
        /// </summary>
        public bool ClearDoneSubcontractTaskBill { get; set; }
        /// <summary>
        /// 清除停用的委外加工任务单
        /// </summary>
        public bool ClearStopSubcontractTaskBill { get; set; }
        /// <summary>
        /// 清除已审核未变更为执行的委外加工任务单
        /// </summary>
        public bool ClearEntireSubcontractTaskBill { get; set; }


        /// <summary>
        /// 清除配货单已完成
        /// </summary>
        public bool ClearDoneRequestBill { get; set; }
        /// <summary>
        /// 清除询价单已完成
        /// </summary>
        public bool ClearDoneAskPriceBill { get; set; }
        /// <summary>
        /// 清除报价单已完成
        /// </summary>
        public bool ClearDonePriceResponseBill { get; set; }
        /// <summary>
        /// 清除配货单停用
        /// </summary>
        public bool ClearStopRequestBill { get; set; }
        /// <summary>
        /// 清除询价单停用
        /// </summary>
        public bool ClearStopAskPriceBill { get; set; }
        /// <summary>
        /// 清除报价单停用
        /// </summary>
        public bool ClearStopPriceResponseBill { get; set; }

        /// <summary>
        /// 清除配货单全部
        /// </summary>
        public bool ClearAllRequestBill { get; set; }
        /// <summary>
        /// 清除询价单全部
        /// </summary>
        public bool ClearAllAskPriceBill { get; set; }
        /// <summary>
        /// 清除报价单全部
        /// </summary>
        public bool ClearAllPriceResponseBill { get; set; }

        /// <summary>
        /// The last flag in the clean-up series. It has no comment and, like the others, stays
        /// false unless the request sets it.
        /// </summary>
        public bool ClearTicket { get; set; }
        /// <summary>
        /// cboxBackUp
        /// </summary>
        public bool cboxBackUp
        {
            // cboxBackUp keeps a lowercase spelling, unlike the other members. Anything that sets
            // it by a case-sensitive name must use this exact casing. Its accessors are plain
            // auto-property ones.
            get; set;
        }
    }
}
