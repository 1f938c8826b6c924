/*
 * Serves the production plan detail report page and the batch actions it runs on selected bills.
 * Initialize fills the shared Context with the data provider, permission flags and settings the
 * page reads. Each web method joins the chosen bill IDs into one comma-separated string and opens
 * a database context from the IoC container. It then hands the work to one stored procedure, along
 * with the session employee ID and the client address from GetIP. Delete returns a coded
 * ResultInfo, while audit, reverse-audit, stop and free-stop return the procedure's message
 * strings, or null when the call throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System.Linq;
using TelriDor.Web.FrameWorks;
using System.Web;
using System.Text.RegularExpressions;
using TelriDor.Web.ReportModules.BillCenter;
using TelriDor;



namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePlan.Detail
{
    [NeedLogin]
    public class SelfMadePlanDetail : ReportBaseController<SelfMadePlanDetailPageParams>
    {


        public override void Initialize()
        {
            base.Initialize();
            // The provider gets the same pageParams object that ShowType and QuerySourceType are
            // read from further down, so the grid and these flags reflect one set of filters.
            base.Context["DataSource"] = new SelfMadePlanDetailDataProvider(base.pageParams);
            base.Context["isExport"] = LimitSetting.LIMIT_SELFMADEPLANDETAIL_EXPORT;
            base.Context["isPrint"] = LimitSetting.LIMIT_SELFMADEPLANDETAIL_PRINT;
            base.Context["isuseitems"] = UserConfigSetting.IsFreeItem;
            base.Context["billtype"] = BillType.SELFMADE_PLAYBILL_VCHTYPE;
            base.Context["isdeletebill"] = LimitSetting.LIMIT_SELFMADEPLAN_BILL_DELETE;
            base.Context["isauditbill"] = LimitSetting.LIMIT_AUDIT_SELFMAKEPLAN;
            base.Context["isstopbill"] = LimitSetting.LIMIT_STOP_CANCELSTOP_SELFMAKEPLAN;
            base.Context["isshowbill"] = LimitSetting.LIMIT_SELFMADEPLAN_BILL_VIEW;
            base.Context["ShowType"] = base.pageParams.ShowType;
            base.Context["querysourcetype"] = base.pageParams.QuerySourceType;
            // True only when goods numbers are enabled and Costing is not 1. For example,
            // IfUseGoodsNumber true with Costing 1 gives false, and with Costing 2 gives true.
            base.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && UserConfigSetting.Costing != 1;
        }

        public override ReportPageInfo GetPageInfo()
        {
            // PageID uses the detail search permission name, which is the same LimitSetting the
            // line page checks for its isshowdetails flag.
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADEPLANDETAIL_SEARCH",
                PageTitle = "生产计划明细表"
            };
        }

        /// <summary>
        /// Deletes the listed bills in one procedure call. The procedure's return value is taken as
        /// the number deleted, and every other ID is counted as failed.
        /// </summary>
        [WebMethod]
        public ResultInfo DeleteBill(List<string> BillNumberIDList, int BillType, int ShowType)
        {
            Int32 Num = 0;
            TelriDor.ResultInfo t = new TelriDor.ResultInfo();
            // A list of "12" and "34" becomes "12,34", and an empty list gives an empty string. A
            // null list makes string.Join throw here, outside the try, so the exception reaches
            // the caller.
            var ids = string.Join(",", BillNumberIDList);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@BillNumberIDs", ids);
                    p.Add("@BillType", BillType);
                    p.Add("@OperateEID", SessionManager.EID);
                    p.Add("@IP", GetIP());
                    
                    // The procedure's return value is read as the count of bills actually deleted.
                    Num = dbContext.ExecuteReturnValueProcedure("Gp_BatchDelManufactureOrderBill", p, dbContext.Transaction);
                    if (Num > 0)
                    {
                        t.Code = "SUCCESS";
                        // With 5 IDs and Num 3, the message reports 5 handled, 3 deleted and 2
                        // failed.
                        t.Msg = string.Format("本次删除共操作了{0}张单据，删除成功{1}张单据,失败{2}张单据！", BillNumberIDList.Count, Num, BillNumberIDList.Count - Num);
                    }
                    else
                    {
                        // A Num of 0 or less means nothing was deleted, so the message counts
                        // every ID as failed under the ERROR code.
                        t.Code = "ERROR";
                        t.Msg = string.Format("本次删除共操作了{0}张单据，删除成功{1}张单据，失败{2}张单据！", BillNumberIDList.Count, Num, BillNumberIDList.Count - Num);
                    }
                }
                catch (Exception ex)
                {
                    // Only the log gets the exception text; the client sees the generic failure
                    // message.
                    t.Code = "ERROR";
                    t.Msg = "单据操作失败!";
                    base.Log.Log(LogLevel.Error, ex.Message, ex);
                }
                return t;
            }
        }


        /// <summary>
        /// Undoes auditing for the listed bills and passes back each string the procedure returns,
        /// unchanged.
        /// </summary>
        [WebMethod]
        public List<string> BatchReverseAuditingBill(List<string> BillNumberIDList, int BillType)
        {
            List<string> result = new List<string>();

            var ids = string.Join(",", BillNumberIDList);
             
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@BillNumberIDs", ids);
                    p.Add("@BillType", BillType);
                    p.Add("@Auditor", SessionManager.EID);
                    p.Add("@Ip", GetIP());
                  

                    result = dbContext.Query<string>("Gp_BatchReverseAuditeManufactureBill", p, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                }
                catch (Exception ex)
                {
                    base.Log.Log(LogLevel.Error, ex.Message, ex);
                    // Returns null rather than an empty list, so a call that threw can be told
                    // apart from one that produced no messages.
                    return null;
                }

              
            }
            return result;

        }

      
        /// <summary>
        /// Audits the listed bills, stamping them with the web server's current time.
        /// </summary>
        [WebMethod]
        public List<string> BatchAuditingBill(List<string> BillNumberIDList, int BillType)
        {
            List<string> result = new List<string>();

            var ids = string.Join(",", BillNumberIDList);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@BillNumberIDs", ids);
                    // The audit time is sent as text formatted by the server's current culture,
                    // not as a DateTime value.
                    p.Add("@AuditTime", DateTime.Now.ToString());
                    p.Add("@BillType", BillType);
                    p.Add("@Auditor", SessionManager.EID);
                    p.Add("@Ip", GetIP());
               

                    // Each returned row is read as a ResultMessage and only its Error field is
                    // kept, giving one string per row.
                    result = dbContext.Query<TelriDor.Web.ReportModules.BillCenter.ResultMessage>("Gp_BatchAuditeManufactureBill", p, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList().Select(s => s.Error).ToList();
                

                }
                catch (Exception ex)
                {
                    base.Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;
                }


            }
            return result;

        }

        /// <summary>
        /// Stops the listed bills, sending the reason and ShowType along with the IDs.
        /// </summary>
        [WebMethod]
        public List<string> StopBill(List<string> BillNumberIDList, string Reason, int BillType, int ShowType)
        {
            var ids = string.Join(",", BillNumberIDList);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@BillNumberIDs", ids);
                    p.Add("@BillType", BillType);
                    p.Add("@ShowType", ShowType);
                    p.Add("@Reason", Reason);
                    p.Add("@OperatorID", SessionManager.EID);
                    p.Add("@Ip", GetIP());
                 

                    return dbContext.Query<string>("Gp_BatchStopManufactureBill", p, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                }
                catch (Exception)
                {
                    // Any exception yields null, and this method writes nothing to the log.
                    return null;
                }
            }
        }

        /// <summary>
        /// Reverses a stop for the listed bills and returns the procedure's messages, or null after
        /// logging a thrown exception.
        /// </summary>
        [WebMethod]
        public List<string> FreeStopBill(List<string> BillNumberIDList, int BillType, int ShowType)
        {
            var ids = string.Join(",", BillNumberIDList);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Unlike the other batch calls, the query below passes null for the
                    // transaction instead of dbContext.Transaction.
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@OperatorID", SessionManager.EID);
                    p.Add("@BillNumberIDs", ids);
                    p.Add("@BillType", BillType);
                    p.Add("@ShowType", ShowType);
                      p.Add("@Ip", GetIP());
                 



                    //调用反终止存储过程方法
                  return dbContext.Query<string>("Gp_BatchFreeStopManufactureBill", p, null, true, null, CommandType.StoredProcedure).ToList();
                }
                catch (Exception ex)
                {
                    base.Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;
                }
            }

        }

        #region 获取客户端IP地址

        /// <summary>
        /// Looks for the client address in X-Forwarded-For first, then REMOTE_ADDR, then
        /// UserHostAddress. It returns an empty string when there is no current HTTP context or
        /// request.
        /// </summary>
        private string GetIP()
        {
            if (HttpContext.Current == null)
                return String.Empty;

            //获取请求的本地变量
            HttpRequest Request = HttpContext.Current.Request;
            if (Request == null)
                return String.Empty;

            string strIP = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (String.IsNullOrEmpty(strIP))
                strIP = Request.ServerVariables["REMOTE_ADDR"];
            if (String.IsNullOrEmpty(strIP))
                strIP = Request.UserHostAddress;

            // Matches a single dotted IPv4 address whose four parts are each 0 to 255, anchored at
            // both ends.
            string matchIpString = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";

            if (!String.IsNullOrEmpty(strIP) && Regex.IsMatch(strIP, matchIpString))
            {
                return strIP;
            }
            else
            {
                return "127.0.0.1";
            }
        }

        #endregion

    }


}
