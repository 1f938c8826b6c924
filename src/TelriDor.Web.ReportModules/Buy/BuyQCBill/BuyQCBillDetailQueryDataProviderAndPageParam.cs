/*
 * Defines the filter object for the purchase QC detail report and the data source that turns those
 * filters into a stored-procedure call. SetQueryParams takes a new filter object, keeps it and
 * normalises its two date strings. Query then reads that object, maps each filter to a named SQL
 * parameter and returns the rows of Web_BuyQcBillDetail as a DataTable. AddSummaryItems names the
 * quantity columns that get totals, and reportName gives the report title. Both classes are marked
 * Serializable.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using JalviTec.ORM;
using TelriDor.Web.Config;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Buy.BuyQCBill
{
    /// <summary>
    /// Filter set for the detail report; most filters are plain strings, and Query sends any null
    /// or empty one to the procedure as an empty string.
    /// </summary>
    [Serializable]
    public class BuyQcbillDetailPageParam : PageBaseParams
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

        public int SID { get; set; } = 2;

        /// <summary>
        /// 单据状态
        /// </summary>
        public int AuditState { get; set; } = 1;

        public int OrderState { get; set; }

        /// <summary>
        /// 是否跳过初次加载
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;

        /// <summary>
        /// 是否是菜单调入
        /// </summary>
        public bool IsMenu { get; set; } = true;

        /// <summary>
        /// 是否完成质检 / 不完成质检
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// Passed straight to the procedure; this detail source has no guard on it, whereas the
        /// summary source returns an empty table when it is below 1.
        /// </summary>
        public int PQStatistics { get; set; }

		/// <summary>
		/// 查询合格率区间
		/// </summary>
		public decimal ? MinPassRate { get; set; }

		/// <summary>
		/// 查询合格率区间
		/// </summary>
		public decimal? MaxPassRate { get; set; }

		/// <summary>
		/// 存储日期数据
		/// </summary>
		public string ids { get; set; }

        public string DiyConditon { get; set; } = "";
    }

    /// <summary>
    /// 采购质检明细数据源
    /// </summary>
    [Serializable]
    public class BuyQCBillDetailQueryDataProvider : ReportMemoryDataSource<BuyQcbillDetailPageParam>
    {
        /// <summary>
        /// Gives the base the session connection-string getter and a constant true.
        /// IsFirstSkipQuery then stays true unless IsMenu is false: default filters (IsMenu true)
        /// leave it true, while filters built with IsMenu false clear it.
        /// </summary>
        public BuyQCBillDetailQueryDataProvider(BuyQcbillDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            IsFirstSkipQuery = true;
            if (!queryParams.IsMenu)
            {
                IsFirstSkipQuery = false;
            }
        }

        protected override DataTable Query()
        {
            // The operator parameter comes from SessionManager.EID, the logged-in session, not
            // from queryParams.OperatorID.
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@BillType", queryParams.BillType);
            // Each optional text filter turns null and empty into "", so the procedure never
            // receives a null for these parameters.
            parameters.Add("@BillDateEnd", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            parameters.Add("@BillDateStart", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            parameters.Add("@BIDs", queryParams.BIDs.IsNullOrEmpty() ? "" : queryParams.BIDs);
            parameters.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            parameters.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            parameters.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            parameters.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            parameters.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            parameters.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            parameters.Add("@OrderBillCode", queryParams.OrderBillCode.IsNullOrEmpty() ? "" : queryParams.OrderBillCode);
            parameters.Add("@PQSendBillCode", queryParams.PQSendBillCode.IsNullOrEmpty() ? "" : queryParams.PQSendBillCode);
            parameters.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            // @SIDs carries the integer SID, default 2, rather than a string list.
            parameters.Add("@SIDs", queryParams.SID);
            parameters.Add("@PQStatistics", queryParams.PQStatistics);
            parameters.Add("@PQType", queryParams.PQType);
            // The pass-rate bounds are nullable and passed unchanged, null included.
            parameters.Add("@MaxPassRate", queryParams.MaxPassRate);
            parameters.Add("@MinPassRate", queryParams.MinPassRate);
            parameters.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            parameters.Add("@AuditState", queryParams.AuditState);

            // A new database context is created from the IoC-resolved factory for each query and
            // is disposed by the using block once the table has been read.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable("Web_BuyQcBillDetail", parameters, null, null, CommandType.StoredProcedure, true);
            }
        }

        /// <summary>
        /// A null argument returns early and keeps the filters already held. Otherwise the argument
        /// itself becomes the held object and its dates are rewritten in place as yyyy-MM-dd, which
        /// drops any time part. Convert.ToDateTime parses with the current culture and throws
        /// FormatException on text it cannot read.
        /// </summary>
        public override void SetQueryParams(BuyQcbillDetailPageParam argument)
        {
            if (argument == null)
            {
                return;
            }
            queryParams = argument;
            if (!string.IsNullOrEmpty(queryParams.StartDate))
            {
                queryParams.StartDate = Convert.ToDateTime(queryParams.StartDate).ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(queryParams.EndDate))
            {
                queryParams.EndDate = Convert.ToDateTime(queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// Adds ten column names in five count and float-count pairs, then lets the base add its
        /// own items with the user's IsUseDefineTextSum setting.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("pqqty");
            items.Add("pqfloatqty");
            items.Add("qcqty");
            items.Add("qcfloatqty");
            items.Add("qualifiedqty");
            items.Add("qualifiedfloatqty");
            items.Add("failqty");
            items.Add("failfloatqty");
            items.Add("reachqty");
            items.Add("reachfloatqty");
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "采购质检明细表";
        }
    }
}
