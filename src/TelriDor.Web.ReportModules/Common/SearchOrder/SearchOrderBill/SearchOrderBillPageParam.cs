/*
 * Holds the filters for the order bill search page. Date ranges are start/end string pairs, and
 * multi-ID filters are single strings. BillInfos lets a caller name specific bills to load, and
 * stays null unless set. DiyConditon starts as an empty string and IsSkipFirstSearch starts true.
 * BillInfoDetail names one bill by number ID, type and code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill
{
    [Serializable]
    public class SearchOrderBillPageParam: PageBaseParams
    {
        /// <summary>
        /// An int, while BillNumberID below is a long.
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 单据类型限制20=销售退货订单，200=采购订单，210=采购退货订单，300=销售订单 0=所有订单类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// A long, the same type as BillInfoDetail.BillNumberId.
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// Bill date and reach date each have a start/end pair of strings; this type never parses
        /// or orders them.
        /// </summary>
        public string BillDateStart { get; set; }
        public string BillDateEnd { get; set; }
        public string ReachDateStart { get; set; }
        public string ReachDateEnd { get; set; }
        /// <summary>
        /// SIDs, EIDs, DIDs and BIDs each hold several IDs in one string rather than a collection.
        /// </summary>
        public string SIDs { get; set; }
        public string BillCode { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string BIDs { get; set; }
        /// <summary>
        /// BNames is a string filter kept apart from the BIDs ID list.
        /// </summary>
        public string BNames { get; set; }
        
        /// <summary>
        /// 仓库类型ID
        /// </summary>
        public string KIDs { get; set; }

        /// <summary>
        /// 商品类型ID
        /// </summary>
        public string PTypeIDs { get; set; }

        /// <summary>
        /// PIDs is a string like KIDs and PTypeIDs above.
        /// </summary>
        public string PIDs { get; set; }
        
        /// <summary>
        /// 货号
        /// </summary>
        public string Goodsnumber { get; set; }

        /// <summary>
        /// 品牌ID
        /// </summary>
        public string BrandIDs { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public string ARID { get; set; }
        /// <summary>
        /// Comment, Explain and Remark are three separate free-text filters.
        /// </summary>
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// A string, while the BillQcState and PqSendState below are ints with codes 0 to 3.
        /// </summary>
        public string AuditStatus { get; set; }

        /// <summary>
        /// A plain int with no listed codes, defaulting to 0.
        /// </summary>
        public int OrderState { get; set; }
        /// <summary>
        /// A string here, while the invoice search page's CID is an int.
        /// </summary>
        public string cid { get; set; }
        /// <summary>
        /// btypelx is an int and defaults to 0 when not bound.
        /// </summary>
        public int btypelx { get; set; }
        /// <summary>
        /// 验收状态(0未审核过，1部分完成，2完成，3已终止)
        /// </summary>
        public int BillQcState { get; set; }

        /// <summary>
        /// 寄出状态 (0未寄出 1部分寄出 2全部寄出 3已终止)
        /// </summary>
        public int PqSendState { get; set; }

        /// <summary>
        /// Defaults to false, since it has no initializer.
        /// </summary>
        public bool IsUseDefaultConditon { get; set; }

        /// <summary>
        /// 直接加载的订单明细
        /// </summary>
        public List<BillInfoDetail> BillInfos { get; set; }

        /// <summary>
        /// 通用查询条件
        /// </summary>
        public string DiyConditon { get; set; } = "";


        /// <summary>
        /// 首次查询是否允许跳过
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;
    }


    /// <summary>
    /// 单据信息
    /// </summary>
    public class BillInfoDetail
    {
        /// <summary>
        /// 单据行号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
    }
}
