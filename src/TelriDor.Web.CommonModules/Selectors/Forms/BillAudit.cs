/*
 * Serves the bill audit page. On load it puts the bill id, type and code from the page parameters
 * into the view context, together with the reasons recorded at the last audit. Two web methods
 * pass an audit and reverse one. Both hand the work to BillAuditService and turn every outcome
 * into a BillResultOutput, including a null result and any exception, so no error reaches the
 * caller.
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
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using System.Net.Sockets;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class BillAudit : Web.Core.Pages.ParamsPagerController<Web.CommonModules.PageParam.Selectors.BillAuditPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["billnumberid"] = base.pageParams.BillNumberId;
            base.Context["billtype"] = base.pageParams.BillType;
            base.Context["billcode"] = base.pageParams.BillCode;
            // The reason is fetched once per page load for the current operator from
            // SessionManager, and may be null.
            base.Context["auditreason"] = GetauditReason(base.pageParams.BillNumberId, base.pageParams.BillType);
        }
        /// <summary>
        /// 上次审核时的审核原因
        /// </summary>
        /// <param name="BillNumberId"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        public string GetauditReason(long BillNumberId, int BillType)
        {
            string AuditReason = string.Empty;
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParameters = new SqlDbParameters();
                dbParameters.Add("@OperatorID", SessionManager.EID);
                dbParameters.Add("@BillNumberId", BillNumberId);
                dbParameters.Add("@BillType", BillType);
                // Output parameter that the procedure fills with the earlier step reasons; it is
                // read back only after Execute returns.
                dbParameters.Add("@StepReasons", string.Empty, dbType: DbType.String, ParameterDirection.Output);
                context.Execute("Web_GetAuditingReason", dbParameters, context.Transaction, null, CommandType.StoredProcedure);
                AuditReason = dbParameters.Get<string>("@StepReasons");
                // A null output skips the cleanup and is returned as null.
                if (AuditReason != null)
                {
                    // Carriage returns may arrive as escaped entities, either escaped once or with
                    // the ampersand escaped again; both forms are stripped so they do not show as
                    // literal text.
                    if (AuditReason.Contains("&amp;#x0D;"))
                    {
                        AuditReason = AuditReason.Replace("&amp;#x0D;", "");
                    }
                    if (AuditReason.Contains("&#x0D;"))
                    {
                        AuditReason = AuditReason.Replace("&#x0D;", "");
                    }
                    if (AuditReason.Contains("; "))
                    {
                        // Puts each reason on its own line, e.g. "a; b" becomes "a;\nb".
                        AuditReason = AuditReason.Replace("; ", ";\n");
                    }
                }
                return AuditReason;
            }
        }
        /// <summary>
        /// 生意 A审核
        /// </summary>
        /// <param name="BillAuditPageParamInput"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput BillAuditing(BillAuditPageParam BillAuditPageParamInput)
        {
            try
            {
                BillAuditService billAuditService = new BillAuditService();
                // The service decides whether the bill passes; this method only maps its result,
                // or its failure, to the page's output type.
                BillHandleResult billAuditResult = billAuditService.AuditBill(BillAuditPageParamInput);
                if (billAuditResult != null)
                {
                    return new BillResultOutput(billAuditResult);
                }
                else
                {
                    // A null result counts as failure and is logged with the bill code.
                    this.Logger.Error("单据审核失败，billcode：" + BillAuditPageParamInput.BillCode);
                    return BillResultOutput.Failed("单据审核失败！");
                }
            }
            catch (Core.Billings.Exceptions.BillHandleResultException exp)
            {
                this.Logger.Error(BillAuditPageParamInput.BillCode, exp);
                return new BillResultOutput(exp.HandleResult);
            }
            catch (Exception exc)
            {
                // Logger.Error returns an identifier for the logged entry; when it is non-empty it
                // is appended to the message so the user can quote it.
                string mark = this.Logger.Error("单据审核异常，billcode：" + BillAuditPageParamInput.BillCode, exc);
                return BillResultOutput.Failed("单据审核失败！" + (!string.IsNullOrEmpty(mark) ? "异常ID：" + mark : string.Empty));
            }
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
            try
            {
                BillAuditService billAuditService = new BillAuditService();
                // Same handling of null results and exceptions as BillAuditing, applied to
                // ReverseAuditing.
                BillHandleResult billReverseAuditResult = billAuditService.ReverseAuditing(BillAuditPageParamInput);
                if (billReverseAuditResult != null)
                {
                    return new BillResultOutput(billReverseAuditResult);
                }
                else
                {
                    this.Logger.Error("单据反审核失败，billcode：" + BillAuditPageParamInput.BillCode);
                    return BillResultOutput.Failed("单据反审核失败！");
                }
            }
            catch (Core.Billings.Exceptions.BillHandleResultException exp)
            {
                this.Logger.Error(BillAuditPageParamInput.BillCode, exp);
                return new BillResultOutput(exp.HandleResult);
            }
            catch (Exception exc)
            {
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
