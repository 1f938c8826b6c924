/*
 * Loads bill rows for a report-backed list. Query sends the held search conditions, with the
 * session EID as operator, to the Web_LoadAskPriceIndex stored procedure and returns the whole
 * table. SetQueryParams copies a new set of conditions into the held parameters before the next
 * query. The report name, report type and type number are fixed values that do not depend on any
 * parameter.
 */
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    using Galbenia.Web.Script;
    using Dapper;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.PageParam.Selectors;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.Web.Models;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using JalviTec.ORM;

	/// <summary>
	/// 订单查询部分使用的PagerDataSourceProvider
	/// </summary>
	[Serializable]
    public class LoadAskPriceBillPagerDataSourceProvider : Core.DataProviderQuery.ReportMemoryDataSource<LoadAskPriceBillQueryParams>
    {
		/// <summary>
		/// 构造
		/// </summary>
		public LoadAskPriceBillPagerDataSourceProvider( LoadAskPriceBillQueryParams queryParams )
			: base( DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams,false )
		{
		}
		/// <summary>
		/// 查询
		/// </summary>
		protected override DataTable Query()
		{
			// String conditions go through AsEmptyIfNull, while SID, CID and the effect and
			// invalid dates are passed as they are.
			SqlDbParameters p = new SqlDbParameters();
            p.Add("@OperatorId", SessionManager.EID); // 用户ID
            p.Add("@SourceBillType", queryParams.BillType); // 单据类型
            p.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull()); // 开始日期
            p.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull()); // 结束日期
            p.Add("@SID", queryParams.SID); // 供应商
            p.Add("@EID", queryParams.EID.AsEmptyIfNull()); // 部门
            p.Add("@DID", queryParams.DID.AsEmptyIfNull()); // 业务员
            p.Add("@BID", queryParams.BID.AsEmptyIfNull()); // 结算方式
            p.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull()); // 往来科目
            p.Add("@CID", queryParams.CID); // 账套
            p.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull()); // 单据编号
            p.Add("@Explain", queryParams.Explain.AsEmptyIfNull()); // 摘要
            p.Add("@Comment", queryParams.Comment.AsEmptyIfNull()); // 备注
            p.Add("@CheckEID", queryParams.CheckEID.AsEmptyIfNull()); //审核人
            p.Add("@OrderState", queryParams.OrderState.AsEmptyIfNull()); //订单状态
            p.Add("@PID", queryParams.PID.AsEmptyIfNull()); // 业务组
            p.Add("@EffectStartDate", queryParams.EffectStartDate); // 生效开始日期
            p.Add("@EffectEndDate", queryParams.EffectEndDate); // 生效截至日期
            p.Add("@InvalidStartDate", queryParams.InvalidStartDate); // 失效开始日期
            p.Add("@InvalidEndDate", queryParams.InvalidEndDate); // 失效截至日期
            p.Add("@remarks", queryParams.Remarks.AsEmptyIfNull()); // 备注
            // Null and empty both become an empty string before being sent.
            p.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon); //自定义条件

            // The table is assigned inside the using block and returned after the context is
            // disposed. A DataTable holds its rows in memory, so it remains readable afterwards.
            DataTable myTable = null;
			using ( var db = DbContextFactory.Create() )
			{
                // Unlike the other providers here, this call names CommandType.StoredProcedure
                // explicitly.
                myTable = db.QueryDataTable("Web_LoadAskPriceIndex", p, null, null, System.Data.CommandType.StoredProcedure);
			}
			return myTable;
		}

		/// <summary>设置查询参数</summary>
		public override void SetQueryParams( LoadAskPriceBillQueryParams queryParams )
		{
			// Only these fields are copied on a new search; BillType, OrderState, PID and the effect
			// and invalid dates keep their values from construction.
			this.queryParams.StartDate = queryParams.StartDate;
			// The dates are copied unchanged; Query applies AsEmptyIfNull to them when it builds
			// the parameters.
			this.queryParams.EndDate = queryParams.EndDate;
			this.queryParams.SID = queryParams.SID;
			this.queryParams.EID = queryParams.EID;
			this.queryParams.DID = queryParams.DID;
					
			this.queryParams.BID = queryParams.BID;
            this.queryParams.DealBID = queryParams.DealBID;
			this.queryParams.CID = queryParams.CID;
			this.queryParams.BillCode = queryParams.BillCode;
			this.queryParams.OrderBillType = queryParams.OrderBillType;

			this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.CheckEID = queryParams.CheckEID;
            this.queryParams.Remarks = queryParams.Remarks;
            // DiyConditon is copied as it is; Query turns a null or empty value into an empty
            // string.
            this.queryParams.DiyConditon = queryParams.DiyConditon;
		}

		/// <summary>获取报表名称</summary>
		public override string reportName()
		{
            return "185";
		}


        /// <summary>
        /// GetReportType and GetType return constants, so every instance reports the same type and
        /// number regardless of queryParams.
        /// </summary>
        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }

}
