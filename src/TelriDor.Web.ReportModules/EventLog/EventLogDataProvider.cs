/*
 * Holds the filters of the operation log page and turns them into a list query. EventLogPageParam
 * carries the filters. EventLogDataProvider.SetQueryParams copies them trimmed into queryParams.
 * Query sends them with the session operator id to the Web_QueryEventLogList stored procedure and
 * returns the rows as a DataTable.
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
	public class EventLogPageParam : Web.Core.Pages.PageBaseParams {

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
		/// 菜单标题
		/// </summary>
		public string MenuCaption {
			get;
			set;
		}

		/// <summary>
		/// ids_operation starts as "" rather than null. The provider neither copies nor sends it;
		/// only EventLog.DeleteLog passes it to the procedure.
		/// </summary>
		public string ids_operation {
			get;
			set;
		} = "";
	}

	[Serializable]
	public class EventLogDataProvider : Web.Core.DataProviderQuery.MemoryDataProviderBase<EventLogPageParam> {
		/// <summary>
		/// The constructor only forwards the session connection string and the argument to the
		/// base.
		/// </summary>
		public EventLogDataProvider(EventLogPageParam argument)
			: base(ConnectionUtils.GetSessionConnectionString, argument, true) {
		}

		/// <summary>
		/// <see cref="Galbenia.Web.Script.DbPagerDataSource{T}.Query"/>
		/// </summary>
		protected override System.Data.DataTable Query() {
			SqlDbParameters parameters = new SqlDbParameters();
			// The operator id always comes from the session, not from queryParams.
			parameters.Add("@OperatorID", SessionManager.EID);

			// Strings are null-coalesced and trimmed again here, so Query does not rely on
			// SetQueryParams having run first.
			parameters.Add("@StartDate", (queryParams.StartDate ?? "").Trim());
			parameters.Add("@EndDate", (queryParams.EndDate ?? "").Trim());
			parameters.Add("@IP", (queryParams.IP ?? "").Trim());
			parameters.Add("@MenuCaption", (queryParams.MenuCaption ?? "").Trim());
			parameters.Add("@EID", (queryParams.EID ?? "").Trim());
			// Flag is sent unchanged; its values are listed on the property.
			parameters.Add("@Flag", queryParams.Flag);

			using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(IocComponentName.MainFactory).Create()) {
				// The context is disposed as soon as the DataTable has been returned.
				return context.QueryDataTable("Web_QueryEventLogList", parameters, null, null, CommandType.StoredProcedure);
			}
		}

		/// <summary>
		/// <see cref="Galbenia.Web.Script.DbPagerDataSource{T}.SetQueryParams"/>
		/// </summary>
		public override void SetQueryParams(EventLogPageParam argument) {
			// All filters, including start and end dates, come from the argument.
			queryParams.StartDate = (argument.StartDate ?? "").Trim();
			queryParams.EndDate = (argument.EndDate ?? "").Trim();
			queryParams.IP = (argument.IP ?? "").Trim();
			queryParams.MenuCaption = (argument.MenuCaption ?? "").Trim();
			queryParams.EID = (argument.EID ?? "").Trim();
			// Flag is copied unchanged; ids_operation is not copied, so queryParams keeps whatever
			// value it already had.
			queryParams.Flag = argument.Flag;
		}
	}
}
