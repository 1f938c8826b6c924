/*
 * Serves a page showing one bill's audit progress. Initialize copies the bill's identifiers from
 * the page parameters into the page context, derives the isDraft flag and attaches a data provider
 * built from those same parameters. GetAuditName queries, for one bill number and type, the names
 * of staff still expected to act on the audit. BillReverseAuditing is a web method, logged as a
 * reverse-audit operation. It hands the request to BillAuditService and turns a result, a null
 * result or any exception into a BillResultOutput, recording failures through the injected Logger.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Core.Billings;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using System.Net.Sockets;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Page showing the audit progress of one bill, with reverse-audit available.
    /// </summary>
    public class BillAuditProcess : Web.Core.Pages.ParamsPagerController<Web.CommonModules.PageParam.Selectors.BillAuditPageParam>
    {
        public override void Initialize()
        {
            // The base initialisation runs before any context entry below is written.
            base.Initialize();
            // These four entries expose the page parameters unchanged under lower-case context
            // keys.
            base.Context["billnumberid"] = base.pageParams.BillNumberId;
            base.Context["billtype"] = base.pageParams.BillType;
            base.Context["billcode"] = base.pageParams.BillCode;
            base.Context["draft"] = base.pageParams.Draft;
            // isDraft is true only for draft bills whose IfAudit is 1, 2 or 6; every other case
            // sets false.
            if (base.pageParams.Draft && (base.pageParams.IfAudit == 1 
                || base.pageParams.IfAudit == 2 
                || base.pageParams.IfAudit == 6))
            {
                base.Context["isDraft"] = true;
            }
            else
            {
                // Example: Draft true with IfAudit 6 takes the branch above, while Draft true with
                // IfAudit 3, or Draft false with IfAudit 2, lands here.
                base.Context["isDraft"] = false;
            }
            // The data provider is built from the same page parameters the page received.
            base.Context["AuditProcessDataSource"] = new BillAuditProcessDataProvider(base.pageParams);
        }
        /// <summary>
        /// 上次审核时的审核名
        /// </summary>
        /// <param name="BillNumberId"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        public string GetAuditName(long BillNumberId, int BillType)
        {
            // The SQL wraps its result in ISNULL(...,''), so a bill with no matching staff yields
            // an empty string rather than null.
            string AuditReason = string.Empty;
            // A new context is created for each call and disposed when the using block ends.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Lists staff on pending steps (StepStatus 0) and staff on StepStatus 2 steps who
                // are not in that step's AuditEIDS, for bills with IfAudit 2 or 6, as one
                // comma-joined string.
                string sql = @"SELECT ISNULL(STUFF(( SELECT ','+ FullName FROM( SELECT TOP 100 PERCENT FullName FROM (
                            SELECT A.FullName,B.AuditingStepID FROM Bas_Employee A
                            INNER JOIN Sys_Auditing_Person B ON A.EID=B.EID
                            INNER JOIN Bill_Auditing C ON B.AuditingID=C.AuditingID
                            INNER JOIN Bill_AuditingStep D ON D.AuditingStepID=B.AuditingStepID AND D.BillAuditID=C.BillAuditID 
                            WHERE C.BillNumberID = @BillNumberId AND C.BillType = @BillType AND C.IsDel=0 AND D.StepStatus=2 AND B.EID NOT IN(SELECT a from dbo.f_split(D.AuditEIDS,',')) AND C.IfAudit IN (2,6) 
                            UNION ALL
                            SELECT A.FullName,B.AuditingStepID FROM Bas_Employee A
                            INNER JOIN Sys_Auditing_Person B ON A.EID=B.EID
                            INNER JOIN Bill_Auditing C ON B.AuditingID=C.AuditingID
                            INNER JOIN Bill_AuditingStep D ON D.AuditingStepID=B.AuditingStepID AND D.BillAuditID=C.BillAuditID 
                            WHERE C.BillNumberID = @BillNumberId AND C.BillType = @BillType AND C.IsDel=0 AND D.StepStatus=0  AND C.IfAudit IN (2,6)
                            ) AAA  GROUP BY  AAA.AuditingStepID,AAA.FullName ) BBB FOR XML PATH('')),1,1,''),'')  ";
                // The bill number and type are bound as parameters instead of being spliced into
                // the SQL text.
                var dbParameters = new SqlDbParameters();
                dbParameters.Add("@BillNumberId", BillNumberId);
                dbParameters.Add("@BillType", BillType);
                // FOR XML PATH concatenates ','+FullName for each row, and STUFF removes the first
                // comma, e.g. rows A and B give "A,B". Rows are grouped by step and name, so a
                // person on two steps appears twice.
                AuditReason = context.ExecuteScalar<string>(sql, dbParameters);
            }
            return AuditReason;
        }
        /// <summary>
        /// 生意 B反审核 当前页面的反审核按钮，是审核过后才能够显示的 所以这里面就不需要判断是否已经通过或者是否存在审核进度了
        /// </summary>
        /// <param name="BillAuditPageParamInput"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public BillResultOutput BillReverseAuditing(BillAuditPageParam BillAuditPageParamInput)
        {
            // Every path ends by returning a BillResultOutput; no exception is passed on to the
            // caller.
            try
            {
                BillAuditService billAuditService = new BillAuditService();
                BillHandleResult billReverseAuditResult = billAuditService.ReverseAuditing(BillAuditPageParamInput);
                if (billReverseAuditResult != null)
                {
                    // A non-null result is wrapped as it stands, without being inspected here.
                    return new BillResultOutput(billReverseAuditResult);
                }
                else
                {
                    // A null result is logged and reported as a failed reverse-audit.
                    this.Logger.Error("单据反审核失败，billcode：" + BillAuditPageParamInput.BillCode);
                    return BillResultOutput.Failed("单据反审核失败！");
                }
            }
            catch (Core.Billings.Exceptions.BillHandleResultException exp)
            {
                // This exception type carries its own HandleResult, which is returned to the
                // client in place of a generic failure message.
                this.Logger.Error(BillAuditPageParamInput.BillCode, exp);
                return new BillResultOutput(exp.HandleResult);
            }
            catch (Exception exc)
            {
                // Error returns a mark that is appended only when non-empty, e.g. mark X1 gives
                // "单据反审核失败！异常ID：X1"; an empty mark leaves the plain message.
                string mark = this.Logger.Error("单据反审核异常，billcode：" + BillAuditPageParamInput.BillCode, exc);
                return BillResultOutput.Failed("单据反审核失败！" + (!string.IsNullOrEmpty(mark) ? "异常ID：" + mark : string.Empty));
            }
        }
        /// <summary>
        /// 日志器
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Resolve<TelriDor.ILogger>();
    }
}
