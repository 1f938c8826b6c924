/*
 * Holds the filters for the purchase QC bill search page driven by SearchBuyQCBill. That
 * controller sets BillType in Initialize and builds its list data source from this object. The
 * defaults are SID 2, AuditState -1, IsSkipFirstSearch true and an empty DiyConditon; every other
 * member starts at its type default. It mirrors most of the detail report's filters but has no QC
 * type, statistics, pass-rate, menu or ids members.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Models;
using JalviTec.ORM;
using TelriDor.Web.Config;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Buy.BuyQCBill
{
    /// <summary>
    /// Serializable like the other parameter objects; every member is an auto-property with no
    /// validation, so any value set by the page is kept as given.
    /// </summary>
    [Serializable]
    public class SearchBuyQCBillPageParam : PageBaseParams
    {
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorID
        {
            get;
            set;
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType
        {
            get;
            set;
        }

        /// <summary>
        /// 单据号
        /// </summary>
        public long BillNumberID
        {
            get;
            set;
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate
        {
            // The dates are kept as text; nothing in this class parses or checks them.
            get;
            set;
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 2, the same as in the detail filters. The AuditState below starts at -1
        /// here, whereas the detail filters start it at 1.
        /// </summary>
        public int SID { get; set; } = 2;

        /// <summary>
        /// 单据状态
        /// </summary>
        public int AuditState { get; set; } = -1;

        /// <summary>
        /// 状态
        /// </summary>
        public string SIDs
        {
            get;
            set;
        }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 订单号
        /// </summary>
        public string OrderBillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 送货单编号
        /// </summary>
        public string PQSendBillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 经办人
        /// </summary>
        public string EIDs
        {
            get;
            set;
        }

        /// <summary>
        /// 部门
        /// </summary>
        public string DIDs
        {
            get;
            set;
        }

        /// <summary>
        /// 供应商
        /// </summary>
        public string BIDs
        {
            get;
            set;
        }

        /// <summary>
        /// 仓库
        /// </summary>
        public string StockTypeIds
        {
            get;
            set;
        }

        /// <summary>
        /// 产品类别
        /// </summary>
        public string PTypeIDs
        {
            get;
            set;
        }

        /// <summary>
        /// 产品
        /// </summary>
        public string PIDs
        {
            get;
            set;
        }

        /// <summary>
        /// 查询品牌
        /// </summary>
        public string BrandIDs
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain
        {
            get;
            set;
        }

        public int OrderState { get; set; }

        /// <summary>
        /// 是否跳过初次加载
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;

        /// <summary>
        /// Starts as an empty string, so it is not null unless it is set to null explicitly.
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }
}
