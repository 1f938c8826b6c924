/*
 * Holds the filters of the formula log page and runs its list query.
 * FormulaLogDataProvider.SetQueryParams copies the filters from the argument, trimming most
 * strings. Query passes them, with the session operator id, to the Web_FormulaLogList stored
 * procedure and returns the rows as a DataTable. Flag is carried on FormulaLogPageParam and copied
 * by SetQueryParams, but Query does not send it.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.EventLog {
	[Serializable]
	public class FormulaLogPageParam : Web.Core.Pages.PageBaseParams {

		//0登出，1登录，-1 l所有记录
		public int Flag {
			get;
			set;
		}

		/// <summary>
		/// 操作员
		/// </summary>
		public string EID {
			get;
			set;
		}


		/// <summary>
		/// 开始时间
		/// </summary>
		public string StartDate {
			get;
			set;
		}

		/// <summary>
		/// 结算时间
		/// </summary>
		public string EndDate {
			get;
			set;
		}

		/// <summary>
		/// 终端名称
		/// </summary>
		public string IP {
			get;
			set;
		}

		/// <summary>
		/// 单据类型
		/// </summary>
		public string BillType {
			get;
			set;
		}

		/// <summary>
		/// 窗体标签标题
		/// </summary>
		public string DesignCaption {
			get;
			set;
		}

		/// <summary>
		/// 输入控件列标题
		/// </summary>
		public string DatafieldName {
			get;
			set;
		}
	}

	[Serializable]
	public class FormulaLogDataProvider : Web.Core.DataProviderQuery.MemoryDataProviderBase<FormulaLogPageParam> {
		/// <summary>
		/// The constructor only forwards the session connection string and the argument to the
		/// base.
		/// </summary>
		public FormulaLogDataProvider(FormulaLogPageParam argument)
			: base(ConnectionUtils.GetSessionConnectionString, argument, true) {
		}

		/// <summary>
		/// <see cref="Galbenia.Web.Script.DbPagerDataSource{T}.Query"/>
		/// </summary>
		protected override System.Data.DataTable Query() {
			SqlDbParameters parameters = new SqlDbParameters();
			// The operator id always comes from the session rather than from queryParams.
			parameters.Add("@OperatorID", SessionManager.EID);

			// These strings are null-coalesced and trimmed again, independent of SetQueryParams.
			parameters.Add("@StartDate", (queryParams.StartDate ?? "").Trim());
			parameters.Add("@EndDate", (queryParams.EndDate ?? "").Trim());
			parameters.Add("@IP", (queryParams.IP ?? "").Trim());
			// BillType is the one string sent without trimming or null-coalescing, so it reaches
			// the parameter exactly as stored, null included.
			parameters.Add("@BillType", queryParams.BillType);
			parameters.Add("@EID", (queryParams.EID ?? "").Trim());
			parameters.Add("@DesignCaption", (queryParams.DesignCaption ?? "").Trim());
			parameters.Add("@DatafieldName", (queryParams.DatafieldName ?? "").Trim());

			using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(IocComponentName.MainFactory).Create()) {
				// The context is disposed when the DataTable is returned.
				return context.QueryDataTable("Web_FormulaLogList", parameters, null, null, CommandType.StoredProcedure);
			}
		}

		/// <summary>
		/// <see cref="Galbenia.Web.Script.DbPagerDataSource{T}.SetQueryParams"/>
		/// </summary>
		public override void SetQueryParams(FormulaLogPageParam argument) {
			// The dates are taken from the argument.
			queryParams.StartDate = (argument.StartDate ?? "").Trim();
			queryParams.EndDate = (argument.EndDate ?? "").Trim();
			queryParams.IP = (argument.IP ?? "").Trim();
			// BillType is copied as is, matching Query, which also sends it untouched.
			queryParams.BillType = argument.BillType;
			queryParams.EID = (argument.EID ?? "").Trim();
			// DesignCaption and DatafieldName are copied here as well.
			queryParams.DesignCaption = (argument.DesignCaption ?? "").Trim();
			queryParams.DatafieldName = (argument.DatafieldName ?? "").Trim();
			// Flag is copied, yet Query never adds it to the parameters.
			queryParams.Flag = argument.Flag;
		}
	}
}
