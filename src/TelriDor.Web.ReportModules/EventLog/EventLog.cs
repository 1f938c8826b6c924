/*
 * Drives the operation log page. Initialize puts today's date into Context as the default range
 * and creates an EventLogDataProvider from pageParams. The Ajax method DeleteLog sends the filters
 * and an id list to the Web_QueryEventLogList stored procedure and returns the procedure's return
 * value. Listing is left to EventLogDataProvider, which calls the same procedure without the id
 * list.
 */
using System;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.EventLog
{
    /// <summary>
    /// 功能页：日志查询
    /// </summary>
    public class EventLog : ReportBaseController<EventLogPageParam>
    {
        /// <summary>
        /// The logger is resolved when the controller is created and is used only on DeleteLog's
        /// error path.
        /// </summary>
        private ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>(IocComponentName.LoggerComponent);

        /// <summary>
        /// <see cref="Galbenia.Web.BaseController.GetPageInfo"/>
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
				PageID = "LIMIT_LOGINUSER_LOG",
                PageTitle = "操作日志",
            };
        }

        /// <summary>
        /// <see cref="Galbenia.Web.BaseController.Initialize"/>
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Both defaults are set after base.Initialize(), so these are the values left in
            // Context after the base call.
            Context["startDate"] = GetCruDate();
            Context["endDate"] = GetCruDate();
            Context["LogDataSource"] = new EventLogDataProvider(pageParams);
        }

        private string GetCruDate()
        {
            // Invariant formatting keeps the yyyy-MM-dd text the same under every culture, with
            // month and day padded to two digits.
            return DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }

        [WebMethod]
        public int DeleteLog(EventLogPageParam deleteparam)
        {
            try
            {
                int sp_result = 0;
                // String filters are null-coalesced and trimmed, while EID, Flag and ids_operation
                // are passed as they arrive. ids_operation defaults to "" on EventLogPageParam.
                var parameters = new SqlDbParameters();
                // The operator id comes from the session, not from deleteparam.
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@StartDate", (deleteparam.StartDate ?? "").Trim());
                parameters.Add("@EndDate", (deleteparam.EndDate ?? "").Trim());
                parameters.Add("@IP", (deleteparam.IP ?? "").Trim());
                parameters.Add("@MenuCaption", (deleteparam.MenuCaption ?? "").Trim());
                parameters.Add("@EID", deleteparam.EID);
                parameters.Add("@Flag", deleteparam.Flag);
                parameters.Add("@ids_operation", deleteparam.ids_operation);
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(IocComponentName.MainFactory).Create())
                {
                    // The procedure's return value is the method's result, unchanged.
                    sp_result = context.ExecuteReturnValueProcedure("Web_QueryEventLogList", parameters, context.Transaction);
                }
                return sp_result;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("删除菜单操作日志失败！错误：{0}", ex.Message));
                // -1 reports a failure to the caller; only the exception message is written to the
                // log.
                return -1;
            }
        }
    }
}
