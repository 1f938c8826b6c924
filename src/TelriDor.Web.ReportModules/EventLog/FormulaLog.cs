/*
 * Serves the formula setting log page. Initialize sets both date filters to today's date and
 * builds a FormulaLogDataProvider from pageParams. DeleteLog removes log entries through
 * FormulaManagerLog inside a database context that it creates for the call and disposes
 * afterwards.
 */
using System;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Formula;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.EventLog {
	/// <summary>
	/// 功能页：公式设置日志
	/// </summary>	
	public class FormulaLog : ReportBaseController<FormulaLogPageParam> {
		/// <summary>
		/// Resolved once for each controller instance and used only to record delete failures.
		/// </summary>
		private ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>(IocComponentName.LoggerComponent);

		/// <summary>
		/// <see cref="Galbenia.Web.BaseController.GetPageInfo"/>
		/// </summary>
		/// <returns></returns>
		public override ReportPageInfo GetPageInfo() {
			return new ReportPageInfo {
				PageID = "LIMIT_FORUMLA_LOG",
				PageTitle = "单据公式设置日志",
			};
		}

		/// <summary>
		/// <see cref="Galbenia.Web.BaseController.Initialize"/>
		/// </summary>
		public override void Initialize() {
			// Runs before pageParams is handed to the provider below.
			base.Initialize();
			// Dates use the invariant yyyy-MM-dd format, so the page first shows only the current
			// day.
			Context["startDate"] = GetCruDate();
			Context["endDate"] = GetCruDate();
			Context["LogDataSource"] = new FormulaLogDataProvider(pageParams);
		}

		private string GetCruDate() {
			return DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Deletes formula setting logs through FormulaManagerLog. It returns 0 on success and -1
		/// after logging an error.
		/// </summary>
		[WebMethod]
		public int DeleteLog(string Ids) {
			try {
				int sp_result = 0;
				using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(IocComponentName.MainFactory).Create()) {
					FormulaManagerLog.DeleteLog(context, Ids);
				}
				return sp_result;
			} catch (Exception ex) {
				// Only the exception message is logged, and the client receives -1 instead of an
				// exception.
				Logger.Error(string.Format("删除公式操作日志失败！错误：{0}", ex.Message));
				return -1;
			}
		}
	}
}
