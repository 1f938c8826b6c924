/*
 * Defines the serializable parameter objects for the inquiry and quotation search.
 * SearchPriceDataParam carries the list filters and a billInfos list of bill identities used by
 * batch actions such as reverse auditing. SearchPriceDetailParam identifies a single bill, by
 * number, type and code, for the detail grids and their data providers.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Common.SearchAskResPrice
{
    /// <summary>
    /// 入参
    /// </summary>
    [Serializable]
    public class SearchPriceDataParam : PageBaseParams
    {
        public int OperatorID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string BillDateStart { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string BillDateEnd { get; set; }
        /// <summary>
        /// 开单部门
        /// </summary>
        public string SIDs { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BIDs { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBids { get; set; }
        /// <summary>
        /// 往来单位简称
        /// </summary>
        public string DealBNames { get; set; }
        /// <summary>
        /// 商品类型
        /// </summary>
        public string PTypeIDs { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PIDs { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string Goodsnumber { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string AuditStatus { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public int BillState { get; set; }
        public string cid { get; set; }
        public string BrandIds { get; set; }
        public bool IsUseDefaultConditon { get; set; }
        /// <summary>
        /// When no value is supplied, ARType starts at -1 and IsSkipFirstSearch starts at true.
        /// </summary>
        public int ARType { get; set; } = -1;
        public bool IsSkipFirstSearch { get; set; } = true;
        /// <summary>
        /// billInfos is a public field that starts as an empty list, so BatchReverseAuditingBill
        /// can loop over it without a null check; each entry holds one selected bill's number, type
        /// and code.
        /// </summary>
        public List<SearchPriceDetailParam> billInfos = new List<SearchPriceDetailParam>();
    }
    /// <summary>
    /// 查询询价和报价表体
    /// </summary>
    [Serializable]
    public class SearchPriceDetailParam
    {
        /// <summary>
        /// The detail providers and GetDownBill-style lookups key on this value together with
        /// BillType; it starts at 0 when not set.
        /// </summary>
        public long BillNumberId { get; set; }
        public int BillType { get; set; }
        public string BillCode { get; set; }

        /// <summary>
        /// 1：表示询价和报价界面点击明细，2：采购到货和采购订单
        /// </summary>
        public int pagetype { get; set; } = 1;
    }
}
