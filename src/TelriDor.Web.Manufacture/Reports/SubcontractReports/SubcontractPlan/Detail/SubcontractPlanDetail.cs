/*
 * Serves the subcontract processing plan detail report and its batch bill actions.
 * SubcontractPlanDetail passes the data provider, permission flags and request options to the view
 * through Context. Its web methods join the selected bill ids into one comma-separated string and
 * pass it, with the session operator and the client IP from GetIP, to a stored procedure that
 * deletes, audits, reverse-audits, stops or releases the stop on the bills.
 * SubcontractPlanDetailDataProvider turns the page parameters into one paged procedure call. That
 * call's second result table supplies the row count and the totals that DoSum and AddSummaryItems
 * read later, so Query must run before either of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Web;
using AutoMapper;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.BillCenter;
using TelriDor.Web.BasicConfigModules;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPlan.Detail
{
    [NeedLogin]
    public class SubcontractPlanDetail : ReportBaseController<SubcontractPlanDetailPageParams>
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.Context["DataSource"] = new SubcontractPlanDetailDataProvider(this.pageParams);
            // Goods number columns require the goods number option and a Costing value other than
            // 1.
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && !(UserConfigSetting.Costing == 1);
            this.Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTPLANDETAIL_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTPLANDETAIL_PRINT;
            this.Context["billtype"] = BillType.SUBCONTRACT_PLAYBILL_VCHTYPE;
            this.Context["isdeletebill"] = LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_DELETE;
            this.Context["ishasstopright"] = LimitSetting.LIMIT_STOP_CANCELSTOP_SUBCONTRACPLAN;
            this.Context["isauditbill"] = LimitSetting.LIMIT_AUDIT_SUBCONTRACTPLAN;
            // ShowType and QuerySourceType come straight from the request parameters and are
            // passed to the view unchanged.
            this.Context["ShowType"] = this.pageParams.ShowType;
            this.Context["querysourcetype"] = this.pageParams.QuerySourceType;
            this.Context["isuseitems"] = UserConfigSetting.IsFreeItem;

        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACTPLANDETAIL_SEARCH",
                PageTitle = "委外加工计划明细表"
            };
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        [WebMethod]
        public ResultInfo DeleteBill(List<string> billNumberIdList, int BillType, int ShowType)
        {
            ResultInfo result = new ResultInfo();
            // Ids are joined with commas into one string for the procedure; an empty list gives an
            // empty string and still reaches the database.
            string billIdArrayStr = string.Join(",", billNumberIdList);
            // Each call creates its own database context and disposes it when the using block
            // ends.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    SqlDbParameters sqlparam = new SqlDbParameters();
                    sqlparam.Add("@BillNumberIDs", billIdArrayStr);
                    sqlparam.Add("@BillType", BillType);
                    sqlparam.Add("@OperateEID", SessionManager.EID);
                    sqlparam.Add("@IP", this.GetIP());
                    // The procedure's return value is read as the number of bills actually
                    // deleted.
                    var resVal = context.ExecuteReturnValueProcedure("Gp_BatchDelManufactureOrderBill", sqlparam, context.Transaction, null);
                    // Any positive count is reported as SUCCESS; for example, 5 ids with resVal 3
                    // gives SUCCESS and reports 5 operated, 3 deleted and 2 failed.
                    if (resVal > 0)
                    {
                        result.Code = "SUCCESS";
                        result.Msg = string.Format("本次删除共操作了{0}张单据，删除成功{1}张单据,失败{2}张单据！", billNumberIdList.Count, resVal, (billNumberIdList.Count - resVal));
                    }
                    else
                    {
                        // A return of 0 counts every selected bill as failed; for example, 4 ids
                        // report 0 deleted and 4 failed.
                        result.Code = "ERROR";
                        result.Msg = string.Format("本次删除共操作了{0}张单据，删除成功{1}张单据，失败{2}张单据！", billNumberIdList.Count, resVal, (billNumberIdList.Count - resVal));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and replaced by a generic message, so the caller sees
                    // only Code ERROR.
                    result.Code = "ERROR";
                    result.Msg = "单据操作失败!";
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                }

                return result;
            }
        }

        /// <summary>
        /// 反审核单据
        /// </summary>
        [WebMethod]
        public List<string> BatchReverseAuditingBill(List<string> billNumberIdList, int BillType)
        {
            string billIdArrayStr = string.Join(",", billNumberIdList);
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    SqlDbParameters sqlparam = new SqlDbParameters();
                    sqlparam.Add("@BillNumberIDs", billIdArrayStr);
                    sqlparam.Add("@BillType", BillType);
                    sqlparam.Add("@Auditor", SessionManager.EID);
                    sqlparam.Add("@Ip", this.GetIP());
                    // Each row of the procedure's result is taken as one message string; an empty
                    // list means the procedure returned no rows.
                    var error = context.Query<string>("Gp_BatchReverseAuditeManufactureBill", sqlparam, context.Transaction, commandType: CommandType.StoredProcedure).ToList();
                    return error;
                }
                catch (Exception ex)
                {
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                    // On an exception the error is logged and null is returned, so callers must
                    // tell null apart from an empty message list.
                    return null;
                }
            }
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        [WebMethod]
        public List<string> BatchAuditingBill(List<string> BillNumberIDList, int BillType)
        {
            string billIdArrayStr = string.Join(",", BillNumberIDList);
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    SqlDbParameters sqlparam = new SqlDbParameters();
                    sqlparam.Add("@BillNumberIDs", billIdArrayStr);
                    sqlparam.Add("@BillType", BillType);
                    // Audit time is the server's current local time, formatted with the current
                    // culture's default date and time pattern.
                    sqlparam.Add("@AuditTime", DateTime.Now.ToString());
                    sqlparam.Add("@Auditor", SessionManager.EID);
                    sqlparam.Add("@Ip", this.GetIP());
                    // Only the Error member of each ResultMessage row is returned, in the order
                    // the procedure produced them.
                    var error = context.Query<ResultMessage>("Gp_BatchAuditeManufactureBill", sqlparam, context.Transaction, commandType: CommandType.StoredProcedure).ToList().Select(s => s.Error).ToList();
                    return error;
                }
                catch (Exception ex)
                {
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 作废单据
        /// </summary>
        [WebMethod]
        public IHashObjectList StopBill(List<string> BillNumberIDList, string Reason, int BillType, int ShowType)
        {
            string billIdArrayStr = string.Join(",", BillNumberIDList);
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    SqlDbParameters sqlparam = new SqlDbParameters();
                    sqlparam.Add("@BillNumberIDs", billIdArrayStr);
                    sqlparam.Add("@BillType", BillType);
                    // Unlike the audit calls, stopping also sends ShowType and the user-entered
                    // Reason.
                    sqlparam.Add("@ShowType", ShowType);
                    sqlparam.Add("@Reason", Reason);
                    sqlparam.Add("@OperatorID", SessionManager.EID);
                    sqlparam.Add("@ip", this.GetIP());
                    // The procedure's result rows are returned directly to the client.
                    return context.Select("Gp_BatchStopManufactureBill", sqlparam, context.Transaction, null, CommandType.StoredProcedure, true);
                }
                catch (Exception)
                {
                    // Any exception yields null, and the exception itself is not kept.
                    return null;
                }
            }
        }

        /// <summary>
        /// 解除计划协同作废
        /// </summary>
        [WebMethod]
        public IHashObjectList FreeStopBill(List<string> BillNumberIDList, int BillType, int ShowType)
        {
            string billIdArrayStr = string.Join(",", BillNumberIDList);
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    SqlDbParameters sqlparam = new SqlDbParameters();
                    sqlparam.Add("@BillNumberIDs", billIdArrayStr);
                    sqlparam.Add("@BillType", BillType);
                    sqlparam.Add("@ShowType", ShowType);
                    sqlparam.Add("@OperatorID", SessionManager.EID);
                    sqlparam.Add("@ip", this.GetIP());
                    // Same call shape as StopBill but without a reason, against the procedure that
                    // lifts the stop.
                    return context.Select("Gp_BatchFreeStopManufactureBill", sqlparam, context.Transaction, null, CommandType.StoredProcedure, true);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the client address recorded with each bill operation, or an empty string when
        /// there is no current HTTP context or request.
        /// </summary>
        private string GetIP()
        {
            //如果是web
            if (System.Web.HttpContext.Current == null)
            {
                return string.Empty;
            }

            HttpRequest request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }

            // The forwarded-for header is tried first, then the remote address, then
            // UserHostAddress; the first value that is not empty is used.
            string result = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(result))
            {
                result = request.ServerVariables["REMOTE_ADDR"];
            }

            if (string.IsNullOrEmpty(result))
            {
                result = request.UserHostAddress;
            }

            const string regexstring = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(result) && System.Text.RegularExpressions.Regex.IsMatch(result, regexstring))
            {
                return result;
            }

            // Loopback is returned whenever no source produced a matching address.
            return "127.0.0.1";
        }
    }

    /// <summary>
    /// Filter and display values for the plan detail report; the data provider sends each one to
    /// the search procedure and turns null text filters into empty strings.
    /// </summary>
    [Serializable]
    public class SubcontractPlanDetailPageParams : PageBaseParams
    {
        /// <summary>
        /// 数据来源 0为计划单媒介委外库存展开媒介计算（计划单媒介）
        /// </summary>
        public int QuerySourceType { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// FCODE
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 开始计划日期
        /// </summary>
        public string PlanStartDate { get; set; }

        /// <summary>
        /// 结束计划日期
        /// </summary>
        public string PlanEndDate { get; set; }

        /// <summary>
        /// 工厂
        /// </summary>
        public string DealBID { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 物料PID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 物料大类
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string BrandID { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public string AuditState { get; set; }

        /// <summary>
        /// 停止状态
        /// </summary>
        public string AbortState { get; set; }

        /// <summary>
        /// 计划状态状态
        /// </summary>
        public string TaskState { get; set; }

        /// <summary>
        /// 关闭状态
        /// </summary>
        public string DoneState { get; set; }

        public int ShowType { get; set; }

        public string DealBFullname { get; set; }

        public string EFullname { get; set; }

        public string PFullname { get; set; }

        public string PCFullname { get; set; }

        public string BrandFullname { get; set; }
    }

    [Serializable]
    public class SubcontractPlanDetailDataProvider : ReportSpDataSource<SubcontractPlanDetailPageParams>
    {
        /// <summary>
        /// Queries run through the session connection string; IsFirstSkipQuery is true exactly when
        /// PID is null or empty.
        /// </summary>
        public SubcontractPlanDetailDataProvider(SubcontractPlanDetailPageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument)
        {
            this.IsFirstSkipQuery = String.IsNullOrEmpty(argument.PID);
        }

        public override void SetQueryParams(SubcontractPlanDetailPageParams argument)
        {
            // Replaces the stored parameters; Query reads them when it runs, so a later call here
            // changes the next query.
            this.queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            DataTable[] dt;
            var sqlparam = new SqlDbParameters();
            // The page number is 1-based and derived from the zero-based row offset. First 0 with
            // count 20 gives ceil(1/20) = 1, first 20 gives ceil(21/20) = 2, and first 39 still
            // gives 2. With count 0 the page stays 1 and PageSize 0 is sent.
            decimal pageno = 1;
            if (count != 0)
            {
                pageno = Math.Ceiling(((decimal)first + 1) / count);
            }

            sqlparam.Add("@OperatorId", SessionManager.EID);
            sqlparam.Add("@StartDate", this.queryParams.StartDate.AsEmptyIfNull());
            sqlparam.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            sqlparam.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            sqlparam.Add("@PlanStartDate", this.queryParams.PlanStartDate.AsEmptyIfNull());
            sqlparam.Add("@PlanEndDate", this.queryParams.PlanEndDate.AsEmptyIfNull());
            sqlparam.Add("@DealBIDs", this.queryParams.DealBID.AsEmptyIfNull());
            sqlparam.Add("@EIDs", this.queryParams.EID.AsEmptyIfNull());
            sqlparam.Add("@PIDs", this.queryParams.PID.AsEmptyIfNull());
            sqlparam.Add("@PCIDs", this.queryParams.PCID.AsEmptyIfNull());
            sqlparam.Add("@BrandIDs", this.queryParams.BrandID.AsEmptyIfNull());
            // Status filters are passed without AsEmptyIfNull, so a null status reaches the
            // procedure as null rather than as an empty string.
            sqlparam.Add("@AuditStatus", this.queryParams.AuditState);
            sqlparam.Add("@TasktStatus", this.queryParams.TaskState);
            sqlparam.Add("@AbortStatus", this.queryParams.AbortState);
            sqlparam.Add("@DoneStatus", this.queryParams.DoneState);
            sqlparam.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            sqlparam.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            sqlparam.Add("@ShowType", this.queryParams.ShowType);
            // OrderBy comes from the base parameters, with null sent as an empty string.
            sqlparam.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
            sqlparam.Add("@PageNo", pageno);
            sqlparam.Add("@PageSize", count);

            using (var context = this.DbContextFactory.Create())
            {
                // Table 0 holds the page rows, and table 1 holds one row with the total count and
                // the column sums.
                dt = context.ExecuteProcedureEx("Web_SearchSubcontractPlanBillDetail", sqlparam, null, null, CommandType.StoredProcedure, true);
            }

            // The total item count is set from table 1 on every query, including a query that
            // returns an empty page.
            this.SetItemCount(Convert.ToInt32(dt[1].Rows[0]["count"]));

            // Totals from the previous query are cleared first, so an empty page leaves sumData
            // empty and AddSummaryItems shows nothing.
            this.sumData.Clear();
            if (dt[0].Rows.Count > 0 && dt[1].Rows.Count > 0)
            {
                var dr = dt[1].Rows[0];
                this.sumData.Add("qty", dr["qty"]);
                this.sumData.Add("stopqty", dr["stopqty"]);
                this.sumData.Add("taskqty", dr["taskqty"]);
                this.sumData.Add("reachqty", dr["reachqty"]);
                this.sumData.Add("floatqty", dr["floatqty"]);

                // The base helper adds further totals from table 1, following the user option for
                // defined-text sums.
                this.SumDataAdd(this.sumData, dt[1], true, true, UserConfigSetting.IsUseDefineTextSum);
            }

            return dt[0];
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // An empty sumData, from a page without rows or before any query, adds no summary
            // items.
            if (sumData.Count <= 0)
            {
                return;
            }

            // The footer shows qty, stopqty, taskqty and reachqty, then whatever the base adds
            // from the same data.
            items.Add("qty", sumData["qty"]);
            items.Add("stopqty", sumData["stopqty"]);
            items.Add("taskqty", sumData["taskqty"]);
            items.Add("reachqty", sumData["reachqty"]);
            base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The count comes from rowCount's intRowCount, defaulting to 0, and the totals are
            // those cached by the last Query; this method makes no database call of its own.
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }

        public override string reportName()
        {
            return "委外加工计划明细表";
        }
    }
}
