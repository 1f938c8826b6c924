/*
 * Backs a report page with a data provider built from the page parameters, plus a web method that
 * runs the stored procedure GP_UnSubCheck_AutoCreate to generate a bill from the same kind of
 * parameters. AutoCreate passes the session operator, the filter values and the client IP (found
 * by GetIP) to the procedure. It then reads the generated bill code and an integer status back
 * from output parameters, and ValidateBillOutput turns them into a BillOutput with a result flag
 * and a message.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using System;
using System.Web;
using System.Text.RegularExpressions;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.UI.ReportCommon.PageParam;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    /// <summary>
    /// 未盘点物料查询 和 手工生成未盘点物料
    /// </summary>
    public class SubStockNoCheckSearch : ReportBaseController<SubStockNoCheckParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Context keys read by the page; both flags are switched on for this report.
            this.Context["limit_isimport"] = true;
            this.Context["limit_isprint"] = true;
            // The report rows come from this provider, which is constructed with the current page
            // parameters.
            this.Context["DataSource"] = new SubStockNoCheckDataProvider(pageParams);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageTitle = "未盘点物料查询" };
        }
        /// <summary>
        /// 生成 生产未盘点报告单
        /// </summary>
        /// <param name="pageparam"></param>     
        /// <returns></returns>
        [WebMethod]
        public BillOutput AutoCreate(SubStockNoCheckParam pageparam)
        {
            BillOutput billoutput = new BillOutput();
            var parameters = new SqlDbParameters();
            // The operator comes from the session, not from the client-supplied parameters.
            parameters.Add("@chvOperatorID", SessionManager.EID);
            parameters.Add("@chvPTypeID", pageparam.Pid);
            parameters.Add("@chvBTypeID", pageparam.Bid);
            parameters.Add("@chvStartDate", pageparam.startdate);
            parameters.Add("@chvENDDate", pageparam.enddate);
            // The Pall value is sent to the procedure as @intRange.
            parameters.Add("@intRange", pageparam.Pall);
            parameters.Add("@chkPf", pageparam.Deletetype);
            parameters.Add("@QtyType", pageparam.QtyType);
            parameters.Add("@IP", GetIP());
            // Output parameters: the procedure writes the generated bill code and a status code
            // into these, and the empty string and 0 are only their starting values.
            parameters.Add("@strReturnBillCode", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
            parameters.Add("@returnvalue", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);

            var bcode = "";
            var returnvalue = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The returned table is discarded; the call matters only for its effects and
                    // for the output parameters read next, which are looked up without the @
                    // prefix.
                    db.QueryDataTable("GP_UnSubCheck_AutoCreate", parameters, commandType: System.Data.CommandType.StoredProcedure);
                    bcode = parameters.Get<string>("strReturnBillCode");
                    returnvalue = parameters.Get<int>("returnvalue");
                    billoutput = ValidateBillOutput(returnvalue, bcode);
                }
                catch (Exception ex)
                {
                    // The real error is logged, and the caller gets only a fixed message, with the
                    // original exception not attached.
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行盘点算法出错！");
                }
            }
            return billoutput;
        }
        private BillOutput ValidateBillOutput(int returnvalue, string bcode)
        {
            var billoutput = new BillOutput();
            //自动生成验证
            billoutput.Result = false;
            // Status 0 is success: the message embeds the bill code in brackets, so a code like X
            // yields a message ending in 【X】.
            if (returnvalue == 0)
            {
                billoutput.Result = true;
                billoutput.Message = string.Format("数据自动生成下列编号的单据：\n\n【{0}】", bcode);
            }
            else
            {
                // Result stays false here. The codes -1, -2, -3 and -33 each get their own
                // message, and any other non-zero code falls to the generic retry message.
                switch (returnvalue)
                {
                    case -1:
                        billoutput.Message = "没有数据需要生成单据！";
                        break;
                    case -2:
                        billoutput.Message = "获取单据编号错误！";
                        break;
                    case -3:
                        billoutput.Message = "写入单据主索引表出错！";
                        break;
                    case -33:
                        billoutput.Message = "录单日期小于本期开始日期！";
                        break;
                    default:
                        billoutput.Message = "操作出错，请确认后重试！";
                        break;
                }
            }
            return billoutput;
        }
        //获取客户端的IP地址
        private string GetIP()
        {
            // Outside a request this returns an empty string, not the loopback fallback used
            // below.
            if (HttpContext.Current == null) return "";
            var request = HttpContext.Current.Request;
            if (request == null) return "";

            // The forwarded header is tried first, then REMOTE_ADDR, then UserHostAddress,
            // stopping at the first non-empty one.
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }

            const string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";

            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, pattern))
            {
                return ip;
            }

            return "127.0.0.1";
        }
    }
}
