/*
 * Serves the request plan processing page. It seeds the page context with default date ranges,
 * user settings and permission flags, exposes the list data provider, and offers web methods that
 * act on selected plan detail rows. Each row action checks its permission flag, joins the chosen
 * IDs into one comma-separated string and runs a stored procedure. It turns the procedure's return
 * value into a success flag and a summary message. IsBillExist reports whether a bill row exists,
 * optionally only in plan state 3 or 4. RecordBillOperationLog writes a log entry only when the
 * named logger is present and enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.Logger;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.BusinessLog;

namespace TelriDor.Web.ReportModules.RequestPlan {
    public class RequestPlan : ReportBaseController<RequestPlanParam> {

        public override void Initialize() {
            base.Initialize();
            // Both date ranges start on the first day of the current month and end on today's
            // date, taken from the user's configuration.
            this.Context["startdate"] = Config.UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = Config.UserConfigSetting.NowDate;
            this.Context["requeststartdate"] = Config.UserConfigSetting.MothFirstDay;
            this.Context["requestenddate"] = Config.UserConfigSetting.NowDate;
            this.Context["userDeRowCount"] = Config.UserInfoSetting.UserDeRowCount;
            this.Context["showStype"] = Config.UserConfigSetting.IfSType;
            this.Context["SearchButton"] = Config.LimitSetting.LIMIT_BUYREQUESTBILL_PLAN_SEARCH;
            this.Context["PrintButton"] = Config.LimitSetting.LIMIT_BUYREQUESTBILL_PLAN_PRINT;
            this.Context["ExportButton"] = Config.LimitSetting.LIMIT_BUYREQUESTBILL_PLAN_EXPORT;
            // Modifying is allowed when either of the two modify permissions is granted.
            this.Context["isModify"] = Config.LimitSetting.LIMIT_MODIFY_REQUESTBILL || Config.LimitSetting.LIMIT_BUY_REQUEST_MODIFY;
            this.Context["UsedPtypeBrand"] = Config.UserConfigSetting.UserPtypeBrand;
            this.Context["ReportSettingsDoubleUnit"] = Config.UserConfigSetting.DoubleUnit;
            this.Context["ReportSettings_IsForeignCurrency"] = Config.UserConfigSetting.IsForeignCurrency;

            // The list data source is created here from pageParams and handed to the page through
            // Context.
            this.Context["requestPlanSource"] = new RequestPlanDataProvider(this.pageParams);

            // Each price column gets an empty string when the user may view that price kind, and
            // the asterisk mask otherwise.
            this.Context["ReportSettings_CostPrice"] = Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            this.Context["ReportSettings_SalePrice"] = Config.LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";

            this.Context["IfUseGoodsNumber"] = Config.UserConfigSetting.IfUseGoodsNumber;
            this.Context["IfUseProduceDate"] = Config.UserConfigSetting.IfUseProduceDate;
            this.Context["IfUseValidDate"] = Config.UserConfigSetting.IfUseValidDate;
            this.Context["IfUseCargoSpace"] = Config.UserConfigSetting.mngcargospace;

            // HasTax is true for Gridtype 1 or 4 and HasDiscount for 2 or 4. So 4 turns both on,
            // and 3 turns both off.
            this.Context["HasTax"] = Config.UserConfigSetting.Gridtype == 1 || Config.UserConfigSetting.Gridtype == 4;  //含税单价
            this.Context["HasDiscount"] = Config.UserConfigSetting.Gridtype == 2 || Config.UserConfigSetting.Gridtype == 4;  //折扣率
            // The currency variants repeat the same Gridtype tests but also require foreign
            // currency. With foreign currency off, both are false whatever Gridtype is.
            this.Context["HasCTax"] = Config.UserConfigSetting.IsForeignCurrency && (Config.UserConfigSetting.Gridtype == 1 || Config.UserConfigSetting.Gridtype == 4);
            this.Context["HasCDiscount"] = Config.UserConfigSetting.IsForeignCurrency && (Config.UserConfigSetting.Gridtype == 2 || Config.UserConfigSetting.Gridtype == 4);  //折扣率
            this.Context["IsForeignCurrency"] = Config.UserConfigSetting.IsForeignCurrency;

            this.Context["IfMultiCode"] = Config.UserConfigSetting.IfMultiCode;
            this.Context["IfUserFreeCustom"] = Config.UserConfigSetting.IsFreeItem;
            this.Context["IfDoubleUnit"] = Config.UserConfigSetting.DoubleUnit;
            this.Context["isAccept"] = Config.LimitSetting.LIMIT_BUY_REQUEST_PLAN_ACCEPT;
            this.Context["isFeedBack"] = Config.LimitSetting.LIMIT_BUY_REQUEST_PLAN_FEEDBACK;
            this.Context["isAllocate"] = Config.LimitSetting.LIMIT_BUY_REQUEST_PLAN_ALLOCATE;
            this.Context["isCancel"] = Config.LimitSetting.LIMIT_BUY_REQUEST_PLAN_CANCEL;
            this.Context["isReuse"] = Config.LimitSetting.LIMIT_BUY_REQUEST_PLAN_REUSE;
            // IfDoubleUnit, ReportSettingsDoubleUnit and showcustomassist all carry the same
            // DoubleUnit setting under different keys.
            this.Context["showcustomassist"] = Config.UserConfigSetting.DoubleUnit;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype) {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// Both the page ID and the title are fixed strings, so nothing here varies by user or
        /// parameters.
        /// </summary>
        public override ReportPageInfo GetPageInfo() {
            return new ReportPageInfo() {
                PageID = "LIMIT_BUY_REQUESTPLAN",
                PageTitle = "请购计划处理",
            };
        }

        /// <summary>
        /// This is not a web method, so only server-side code can call it. The logger is resolved
        /// by name on every call. Nothing is written unless the logger resolves and IsWrite returns
        /// true for that same name. The eid argument is the bill's employee, while operateeid is
        /// always the current session user.
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate
            , int dealbid, int bid, int eid, int did, decimal ntotalmoney
            , Logger.BillOperationLog.BillOperationType type, bool draft) {
            var logger = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (logger != null && logger.IsWrite("BillOperationLogExecute")) {
                var data = new HashObject();

                data.Add("billnumberid", BillNumberID);
                data.Add("billtype", BillType);
                data.Add("billcode", BillCode);
                data.Add("billdate", BillDate);
                data.Add("dealbid", dealbid);
                data.Add("bid", bid);
                data.Add("eid", eid);
                data.Add("did", did);
                data.Add("ntotalmoney", ntotalmoney);
                data.Add("operationtype", type);
                data.Add("operateeid", SessionManager.EID);
                data.Add("draft", draft);
                data.Add("ip", BillOperationLogHandler.GetIP());
                LogWrite.BillOperation(data);
            }
        }

        [WebMethod]
        public Boolean IsBillExist(long billnumberid, long id, int billtype, Boolean modify) {
            // Counts rows that match bill number, bill type and row ID together. When modify is
            // set, only rows with PlanState 3 or 4 count. The base SQL ends in spaces so that the
            // appended AND clause stays a separate token.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                var parameters = new SqlDbParameters();
                parameters.Add("@BillNumberID", billnumberid);
                parameters.Add("@BillType", billtype);
                parameters.Add("@ID", id);
                var sql = @"SELECT COUNT(*) FROM Bill_BuyRequestBill WHERE BillNumberId = @BillNumberID AND BillType = @BillType AND ID=@ID  ";
                if (modify) {
                    sql += "AND PlanState IN (3,4)";
                }
                var count = db.ExecuteScalar<int>(sql, parameters);
                // Any count above zero yields true, including a count above one.
                if (count == 0)
                    return false;
                return true;
            }
        }

        #region 表格操作_2019年09月06日15:05:44
        [WebMethod]
        public BillOutput doFeedBack(List<int> IDList, string FeedBack) {
            var output = new BillOutput();
            if (!Config.LimitSetting.LIMIT_BUY_REQUEST_PLAN_FEEDBACK) {
                output.Result = false;
                output.Message = "没有操作权限！";
                return output;
            }
            // The IDs are sent as one string; for example, [5, 7, 9] becomes 5,7,9. An empty list
            // yields an empty string, and a null list throws before the database is reached.
            var idlist = string.Join(",", IDList.ToArray());

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                var success_num = 0;
                var parameters = new SqlDbParameters();
                parameters.Add("@ID", idlist);
                parameters.Add("@strFeedBack", FeedBack);
                // The procedure's return value is taken as the number of rows that succeeded.
                // Result is true when at least one row did, so a partial success still reports
                // true.
                success_num = db.ExecuteReturnValueProcedure("GP_FeedBackRequestBill", parameters);
                if (success_num > 0) {
                    output.Result = true;
                } else {
                    output.Result = false;
                }
                // The failed count is derived rather than returned. With 3 IDs and a return value
                // of 2, the message reports 3 in total, 2 succeeded and 1 failed.
                output.Message = string.Format("本次操作共反馈了{0}行计划明细，反馈成功{1}行计划明细,失败{2}行计划明细！", IDList.Count, success_num, IDList.Count - success_num);

            }
            return output;
        }
        [WebMethod]
        public BillOutput doAllocate(List<int> IDList, int EID) {
            var output = new BillOutput();
            if (!Config.LimitSetting.LIMIT_BUY_REQUEST_PLAN_ALLOCATE) {
                output.Result = false;
                output.Message = "没有操作权限！";
                return output;
            }
            var idlist = string.Join(",", IDList.ToArray());

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                var success_num = 0;
                var parameters = new SqlDbParameters();
                parameters.Add("@ID", idlist);
                parameters.Add("@EID", EID);
                success_num = db.ExecuteReturnValueProcedure("GP_AllocateRequestBill", parameters);
                if (success_num > 0) {
                    output.Result = true;
                } else {
                    output.Result = false;
                }
                output.Message = string.Format("本次操作共分配了{0}行计划明细，分配成功{1}行计划明细,失败{2}行计划明细！", IDList.Count, success_num, IDList.Count - success_num);

            }
            return output;
        }
        [WebMethod]
        public BillOutput doCancel(List<int> IDList) {
            var output = new BillOutput();
            if (!Config.LimitSetting.LIMIT_BUY_REQUEST_PLAN_CANCEL) {
                output.Result = false;
                output.Message = "没有操作权限！";
                return output;
            }
            var idlist = string.Join(",", IDList.ToArray());

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                var success_num = 0;
                var parameters = new SqlDbParameters();
                parameters.Add("@ID", idlist);
                success_num = db.ExecuteReturnValueProcedure("GP_CancelRequestBill", parameters);
                if (success_num > 0) {
                    output.Result = true;
                } else {
                    output.Result = false;
                }
                output.Message = string.Format("本次操作共取消了{0}行计划明细，取消成功{1}行计划明细,失败{2}行计划明细！", IDList.Count, success_num, IDList.Count - success_num);

            }
            return output;
        }
        [WebMethod]
        public BillOutput doResume(List<int> IDList) {
            var output = new BillOutput();
            var idlist = string.Join(",", IDList.ToArray());

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                var success_num = 0;
                var parameters = new SqlDbParameters();
                parameters.Add("@ID", idlist);
                success_num = db.ExecuteReturnValueProcedure("GP_ResumeRequestBill", parameters);
                if (success_num > 0) {
                    output.Result = true;
                } else {
                    output.Result = false;
                }
                output.Message = string.Format("本次操作共恢复了{0}行计划明细，恢复成功{1}行计划明细,失败{2}行计划明细！", IDList.Count, success_num, IDList.Count - success_num);

            }
            return output;
        }
        [WebMethod]
        public BillOutput doAccept(List<int> IDList) {
            var output = new BillOutput();
            if (!Config.LimitSetting.LIMIT_BUY_REQUEST_PLAN_ACCEPT) {
                output.Result = false;
                output.Message = "没有操作权限！";
                return output;
            }
            var idlist = string.Join(",", IDList.ToArray());

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                var success_num = 0;
                var parameters = new SqlDbParameters();
                parameters.Add("@ID", idlist);
                success_num = db.ExecuteReturnValueProcedure("GP_AcceptRequestBill", parameters);
                if (success_num > 0) {
                    output.Result = true;
                } else {
                    output.Result = false;
                }
                output.Message = string.Format("本次操作共接收了{0}行计划明细，接收成功{1}行计划明细,失败{2}行计划明细！", IDList.Count, success_num, IDList.Count - success_num);

            }
            return output;
        }
        #endregion
    }
}
