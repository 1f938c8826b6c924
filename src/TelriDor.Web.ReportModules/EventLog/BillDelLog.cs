/*
 * Backs the bill-deletion log page. BillDelLimitValidator answers the page's permission checks.
 * BillDelLog puts default dates and flags into Context, creates the data provider and offers an
 * Ajax Delete method. BillDelLogDataProvider takes filters through SetQueryParams, and its Query
 * sends them, with the session operator id, to the Web_QueryDelBillLog stored procedure. Delete
 * does not use the provider: it removes rows from Bill_DeleteOperateLog directly, given a
 * comma-separated id string.
 */
using System;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.EventLog
{
    /// <summary>
    /// Permission check wired to BillDelLog through its AuthorityProvider attribute and marked as a
    /// transient dependency.
    /// </summary>
    public class BillDelLimitValidator : ILimitValidator, Galbenia.Dependency.ITransientDependency
    {
        #region ILimitValidator 成员
        /// <summary>
        /// 验证导出权限
        /// </summary>
        /// <param name="data">数据对象</param>
        /// <returns></returns>
        public bool Invoke(ILimitData data)
        {
            // The limit value is cast to BillDelLogPagePowerItem. Only Delete depends on a
            // setting. For example, SeePage, named in the page attribute, falls to the default
            // branch and returns true.
            var ext = (BillDelLogPagePowerItem)data.LimitEnum;
            switch (ext)
            {
                case BillDelLogPagePowerItem.Delete:
                    {
                        // Delete is allowed only while LIMIT_DELETE_BILLLOG is true.
                        return LimitSetting.LIMIT_DELETE_BILLLOG;
                    }
                default:
                    return true;
            }
        }
        #endregion
    }

    /// <summary>
    /// 功能页：日志查询
    /// </summary>
    [AuthorityProvider(typeof(BillDelLimitValidator), BillDelLogPagePowerItem.SeePage)]
    public class BillDelLog : ReportBaseController<BillDelParam>
    {
        /// <summary>
        /// <see cref="Galbenia.Web.BaseController.Initialize"/>
        /// </summary>
        public override void Initialize()
        {
            //startDate  默认为登录日期月首
            Context["startDate"] = UserConfigSetting.MothFirstDay;
            //endDate 默认为登录日期
            Context["endDate"] = UserConfigSetting.NowDate;
            // The page's "delete" flag reads LIMIT_DELETEBILLDELETELOG, while the validator's
            // Delete case reads LIMIT_DELETE_BILLLOG.
            Context["delete"] = LimitSetting.LIMIT_DELETEBILLDELETELOG;
            // The three values above are set before base.Initialize(); the provider and the
            // third-party-pay flag are set after it.
            base.Initialize();
            // The provider is built from pageParams as they stand once the base call has returned.
            Context["LogDataSource"] = new BillDelLogDataProvider(pageParams);
            Context["userother"] = UserConfigSetting.UsedThirdPartyPay;
        }

		/// <summary>
		/// <see cref="Galbenia.Web.BaseController.GetPageInfo"/>
		/// </summary>
		/// <returns></returns>
        public override ReportPageInfo GetPageInfo() {
			// PageID and PageTitle identify this report page to the base controller.
			return new ReportPageInfo {
				PageID = "LIMIT_BILLDELETE_LOG",
				PageTitle = "单据删除日志",
			};
		}

		/// <summary>
		/// 删除备份的单据删除日志
		/// </summary>
		/// <returns></returns>
		[WebMethod]
		public bool Delete(string ids)
		{
			// A new context is created for each call and disposed when the method leaves, on
			// success or failure.
			using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(IocComponentName.MainFactory).Create())
			{
				try
				{
					// Rows are matched by joining Bill_DeleteOperateLog to f_split(@ids, ',') on
					// ID = a, so only IDs present in that result are deleted. The id list goes in
					// as one parameter rather than into the SQL text.
					string sql = "delete bdl from Bill_DeleteOperateLog bdl inner join f_split(@ids,',') f on bdl.ID=f.a";
					var parameters = new SqlDbParameters();
					parameters.Add("@ids", ids);
					//执行逻辑
					context.Execute(sql, parameters, context.Transaction, commandType: System.Data.CommandType.Text);
					// true means the statement ran without an exception, not that a row matched; a
					// list that matches nothing also returns true.
					return true;
				}
				catch (Exception ex)
				{
					// Any failure is logged with its exception and reported to the caller as false
					// instead of being rethrown.
					this.Log.Log(LogLevel.Error, ex.Message, ex);
					return false;
				}
			}
		}
    }

    [Serializable]
    public class BillDelLogDataProvider : Web.Core.DataProviderQuery.MemoryDataProviderBase<BillDelParam>
    {
        /// <summary>
        /// The constructor only forwards the session connection string and the argument to the
        /// base.
        /// </summary>
        public BillDelLogDataProvider(BillDelParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }

        /// <summary>
        /// <see cref="Galbenia.Web.Script.DbPagerDataSource{T}.Query"/>
        /// </summary>
        protected override System.Data.DataTable Query()
        {
			// Each string filter is null-coalesced to "" and trimmed again here, so Query does not
			// depend on SetQueryParams having run. The operator comes from the session, not from
			// the page parameters.
			SqlDbParameters parameters = new SqlDbParameters();
			parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@StartDate", (queryParams.StartDate ?? "").Trim());
            parameters.Add("@EndDate", (queryParams.EndDate ?? "").Trim());
            parameters.Add("@IP", (queryParams.IP ?? "").Trim());
            parameters.Add("@DelStartDate", (queryParams.DelStartDate ?? "").Trim());
            parameters.Add("@DelEndDate", (queryParams.DelEndDate ?? "").Trim());
			parameters.Add("@EID", (queryParams.Eid ?? "").Trim());
            parameters.Add("@BID", (queryParams.Bid ?? "").Trim());
			parameters.Add("@BillCode", (queryParams.BillCode ?? "").Trim());
            // BillState is an int and is sent unchanged.
            parameters.Add("@BillState", queryParams.BillState);
			parameters.Add("@BillType", (queryParams.BillType ?? "").Trim());
			parameters.Add("@DealBid", (queryParams.DealBid ?? "").Trim());
            parameters.Add("@DID", (queryParams.Did ?? "").Trim());
            parameters.Add("@KID", (queryParams.Kid ?? "").Trim());
            parameters.Add("@Reviser", (queryParams.Reviser ?? "").Trim());
			using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(IocComponentName.MainFactory).Create()) {
				// The procedure's result comes back as one DataTable; the context is disposed when
				// the method returns.
				return context.QueryDataTable("Web_QueryDelBillLog", parameters, null, null, CommandType.StoredProcedure);
			}
        }

        /// <summary>
        /// <see cref="Galbenia.Web.Script.DbPagerDataSource{T}.SetQueryParams"/>
        /// </summary>
        public override void SetQueryParams(BillDelParam argument)
        {
            // Start and end dates are taken from the argument, like the other filters.
            queryParams.StartDate = (argument.StartDate ?? "").Trim();
            queryParams.EndDate = (argument.EndDate ?? "").Trim();
            // Each string is normalised the same way: a null IP becomes "" and " A01 " becomes
            // "A01".
            queryParams.IP = (argument.IP ?? "").Trim();
            queryParams.DelEndDate = (argument.DelEndDate ?? "").Trim();
            queryParams.DelStartDate = (argument.DelStartDate ?? "").Trim();
            queryParams.Did = (argument.Did ?? "").Trim();
            queryParams.BillType = (argument.BillType ?? "").Trim();
            queryParams.BillCode = (argument.BillCode ?? "").Trim();
            queryParams.Bid = (argument.Bid ?? "").Trim();
            // BillState is an int, so it is copied without any normalising.
            queryParams.BillState = argument.BillState;
            queryParams.DealBid = (argument.DealBid ?? "").Trim();
            queryParams.Eid = (argument.Eid ?? "").Trim();
            queryParams.Kid = (argument.Kid ?? "").Trim();
            queryParams.Reviser = (argument.Reviser ?? "").Trim();
        }
    }
}
