/*
 * Backs the subcontract task material-shortage report page. Initialize publishes feature switches,
 * export and print permission keys and a SubcontractMaterialDataProvider into the page context
 * before the base setup. GenerateMater passes the selected task ids, copy type, operator and
 * client IP to the GP_GenerateMaterial procedure and returns its string rows in a ResultOutput.
 * GetLoadUrl forwards a bill type to the selector service.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.DbConnection;
using System.Linq;
using JalviTec.ORM;
using System.Text.RegularExpressions;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterialLoss
{
    /// <summary>
    /// 查询结果
    /// </summary>
    public class SubcontractMaterReport : ReportBaseController<SubcontractMaterialParam>
    {
        /// <summary>
        /// Context entries are set before base.Initialize runs, so they are already present when
        /// the base setup executes.
        /// </summary>
        public override void Initialize()
        {
            Context["usefreeitem"] = UserConfigSetting.IsFreeItem;
            Context["usegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["useproducate"] = UserConfigSetting.IfUseProduceDate;
            Context["usevaliddate"] = UserConfigSetting.IfUseValidDate;
            Context["DataSource"] = new SubcontractMaterialDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTTASK_STARVING_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTTASK_STARVING_PRINT;

            base.Initialize();
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACTTASK_STARVING_SEARCH",
                PageTitle = "委外加工任务缺料统计"
            };
        }

        /// <summary>
        /// 生成物料
        /// </summary>
        /// <param name="ids">选中自制加工单内码</param>
        /// <param name="type">复制类型:true缺料量,false生产量</param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput GenerateMater(string ids, int type)
        {
            ResultOutput ro = new ResultOutput();

            //账套激活判断
            if (!TelriDor.Web.Config.SysDataSetting.IfValidateAccount)
            {
                // An inactive account set stops the call before any database work and returns Code
                // ERROR with a message.
                ro.Code = "ERROR";
                ro.Msg = "您的账套没有被激活，不允许保存草稿及过账，请确认后重试！";
                return ro;
            }
           
            using (var context = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters pars = new SqlDbParameters();
                    pars.Add("@ids", ids);
                    pars.Add("@type", type);
                    // The bill type is fixed to the subcontract task bill, and the operator and
                    // the client IP from GetIP go along with the selected ids.
                    pars.Add("@BillType", (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
                    pars.Add("@OperatorID", SessionManager.EID);
                    pars.Add("@ip", GetIP());

                    // Runs GP_GenerateMaterial as a stored procedure inside the context's
                    // transaction. Each returned string becomes an entry of ResultData, and on
                    // success Code keeps its ResultOutput default.
                    var datalist = context.Query<string>("GP_GenerateMaterial", pars, context.Transaction, true, commandType: System.Data.CommandType.StoredProcedure).ToList();
                    ro.ResultData = datalist;
                    return ro;

                }
                catch (Exception ef)
                {
                    // Failures are logged and returned as Code ERROR with the exception message,
                    // instead of being thrown to the caller.
                    Log.Log(LogLevel.Error, ef.Message, ef);
                    ro.Code = "ERROR";
                    ro.Msg = ef.Message;
                    return ro;
                }

            }


        }


        private string GetIP()
        {
            if (System.Web.HttpContext.Current == null)
            {
                return string.Empty;
            }

            var request = System.Web.HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }

            // 优先取X-Forwarded-For 
            // Squid 服务代理
            var ipaddr = request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            // HTTP_X_FORWARDED_FOR  修改后仍然无法获取ip 时候取 REMOTE_ADDR 
            if (string.IsNullOrEmpty(ipaddr))
            {
                ipaddr = request.ServerVariables["REMOTE_ADDR"];
            }

            // REMOTE_ADDR  取不到ip 采取这样方式
            if (string.IsNullOrEmpty(ipaddr))
            {
                ipaddr = request.UserHostAddress;
            }

            // HTTP_X_FORWARDED_FOR 是一个IP列表 格式如下：
            // client1, proxy1, proxy2     
            // 一般第一个就是用户IP 
            // 判断取到的IP 是否合法 

            // IP V4 验证 
            string patt = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            // The anchored pattern accepts exactly four dot-separated parts of 0 to 255, using
            // 25[0-5], 2[0-4]\d or [01]?\d\d?. A forwarded list with commas or an IPv6 address
            // therefore fails and yields 127.0.0.1.
            if (!string.IsNullOrEmpty(ipaddr) && Regex.IsMatch(ipaddr, patt))
            {
                return ipaddr;
            }
            else
            {
                return "127.0.0.1";
            }
        }
        /// <summary>
        /// 选择器URL
        /// </summary>
        [WebMethod()]
        public TelriDor.Web.CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            // Forwards the bill type unchanged to the selector service.
            return TelriDor.Web.CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
