/*
 * Serves the bill audit list page for logged-in users. Initialize puts default dates, settings,
 * permission flags and two data sources into the page Context, and the web methods handle single
 * and batch auditing, reverse auditing and revoking. Single-bill operations call BillAuditService.
 * They turn a null result or any exception into a failed BillResultOutput and log the bill code.
 * Batch operations hand off to PassVchBatch or the resolved IBillAuditingProvider. Two helpers
 * query Bill_Auditing directly to check audit status, and IdentityID and GetPageInfo choose the
 * permission page ID from IsMenu.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Billings.Exceptions;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.ReportModules.Audit.BillAuditList
{
    [NeedLogin]
    public class BillAuditList : ReportBaseController<BillAuditListPageParam>, IGridConfigColumns
    {
        public ILogger Logger { get; set; }
        public IPublicAppService PublicAppService => IocInstance.Resolve<IPublicAppService>();
        public BillAuditList()
        {
            // The logger is resolved once per controller instance and is used by every audit
            // method below to record failures.
            this.Logger = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.ILogger>("");
        }
        public override void Initialize()
        {
            base.Initialize();

            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            // True only when the setting is exactly "1" or "999". Any other value, including null,
            // gives false.
            Context["ProdcutClassify"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999") ? true : false;
            // The list data source reads its filters from pageParams, so the grid's first query
            // uses the page's current parameter values.
            Context["AuditListDataSource"] = new BillAuditListDataProvider(pageParams);
            // The process data source is seeded with the bill ID and type taken from the page
            // parameters, copied into a new AuditListPageParam.
            Context["AuditingProcessDataSource"] = new BillAuditingProcessDataProvider(new AuditList.AuditListPageParam() { BillNumberID = pageParams.BillNumberID, BillType = pageParams.BillType });
            Context["userid"] = SessionManager.EID;
            Context["PrintButton"] = LimitSetting.LIMIT_AUDITLIST_BILL_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_AUDITLIST_BILL_EXPORT;
        }

        /// <summary>
        /// 单据审核
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Auditing)]
        public BillResultOutput BillAuditing(BillAuditPageParam BillAuditPageParamInput)
        {
            // There are four outcomes. A non-null handle result is wrapped and returned. A null
            // result is logged and reported as a generic failure. A BillHandleResultException
            // returns its own handle result. Any other exception is logged, and the message gets
            // the log ID appended when the logger returned one.
            try
            {
                var handleResult = new BillAuditService().AuditBill(BillAuditPageParamInput);
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                Logger.Error("单据审核失败，billcode：" + BillAuditPageParamInput.BillCode);
                return BillResultOutput.Failed("单据审核失败！");


            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(BillAuditPageParamInput.BillCode, ex);
                // The exception's HandleResult is passed back, so the client sees the service's
                // own failure details instead of the generic message.
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var logId = Logger.Error("单据审核异常，billcode：" + BillAuditPageParamInput.BillCode, ex);
                return BillResultOutput.Failed("单据审核失败！" + (!string.IsNullOrEmpty(logId) ? ("异常ID：" + logId) : string.Empty));
            }
        }

        /// <summary>
        /// 单据反审核
        /// </summary>
        /// <param name="BillAuditPageParamInput"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public BillResultOutput BillReverseAuditing(BillAuditPageParam BillAuditPageParamInput)
        {
            // Same flow as BillAuditing but calls ReverseAuditing, with the same handling for a
            // null result and for each kind of exception.
            try
            {
                var handleResult = new BillAuditService().ReverseAuditing(BillAuditPageParamInput);
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                Logger.Error("单据反审核失败，billcode：" + BillAuditPageParamInput.BillCode);
                return BillResultOutput.Failed("单据反审核失败！");
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(BillAuditPageParamInput.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var logId = Logger.Error("单据反审核异常，billcode：" + BillAuditPageParamInput.BillCode, ex);
                return BillResultOutput.Failed("单据反审核失败！" + (!string.IsNullOrEmpty(logId) ? ("异常ID：" + logId) : string.Empty));
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 一键审核
        /// </summary>
        /// <param name="bills"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput BatchPassBill(BillBatchPassInfoDto bills, int errorcount = 0)
        {
            // Batch passing is delegated entirely to PassVchBatch. errorcount is forwarded
            // unchanged and is 0 when the client omits it.
            var batchPostingDao = new PassVchBatch();
            var result = batchPostingDao.BatchPass(bills, errorcount);
            return result;
        }

        #region IACT免费反审核计费模式
        [WebMethod]
        public List<BillCodeDto> doGetNewBillCode(List<BillCodeDto> bills)
        {
            // result is the same list object as bills. Each item's BillCode is overwritten in
            // place, and the caller's own list is returned, not a copy.
            var result = bills;
            for (int i = 0; i < bills.Count; i++)
            {
                // One GetBillCode call per bill, in list order. An empty list is returned
                // untouched.
                result[i].BillCode = PublicAppService.GetBillCode(bills[i]);
            }
            return result;
        }

        [WebMethod]
        public bool IsAuditPassed(BillAuditPageParam input)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only non-deleted audit rows for this exact bill ID and bill type are read.
                string sql = @"SELECT  IfAudit FROM Bill_Auditing WHERE BillNumberID=@BillNumberId AND BillType=@BillType AND IsDel=0";
                var parameters = new SqlDbParameters();
                parameters.Add("@BillNumberId", input.BillNumberId);
                parameters.Add("@BillType", input.BillType);
                int auditStatus = db.ExecuteScalar<int>(sql, parameters);
                // Returns true only when IfAudit equals 1. Any other value gives false.
                return auditStatus == 1 ? true : false;
            }
        }

        [WebMethod]
        public BillResultOutput BatchReverseAuditingBill(ReverseAuditingParams BillInfo, int errorCount = 0)
        {
            // The whole batch, including the errorCount retry counter, is handed to the resolved
            // provider, and its result is returned as is.
            return Resolve<IBillAuditingProvider>().BatchReverseAuditingBill(BillInfo, errorCount);
        }

        [WebMethod]
        public List<BillInfoDetails> GetAuditPassBillInfo(List<BillInfoDetails> bills)
        {
            // Collects the subset of the input bills that have a non-deleted, audited
            // Bill_Auditing row, leaving out the bill types excluded in the query.
            List<BillInfoDetails> newbillList = new List<BillInfoDetails>();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                // IDs and types are sent as two separate comma-joined strings and split by f_split
                // in SQL, so the SQL filter accepts any listed ID combined with any listed type.
                // For example, inputs (5,1) and (7,2) let a row (5,2) through, but the loop below
                // drops it because it matches neither pair.
                string billid = string.Join(",", bills.Select(item => item.BillNumberId).ToList());//单据ID集合
                string billtype = string.Join(",", bills.Select(item => item.BillType).ToList());//单据类型集合
                parameters.Add("@BillNumberId", billid);
                parameters.Add("@BillType", billtype);
                string strsql = @"SELECT DISTINCT BillNumberID,BillType FROM Bill_Auditing 
                        WHERE IsDel=0 AND IfAudit=1 AND BillType IN (SELECT a from dbo.f_split(@BillType,',')) AND BillNumberID IN (SELECT a from dbo.f_split(@BillNumberId,',')) AND BillType NOT IN(300,301,22,204,185,184) ";
                var dbuditList = db.Query<BillInfoDetails>(strsql, parameters).ToList();
                // For each returned row, every input bill with the same ID and type is added.
                // Duplicate inputs therefore appear once per duplicate, and the output follows the
                // query's row order, not the input order.
                for (int i = 0; i < dbuditList.Count; i++)
                {
                    for (int j = 0; j < bills.Count; j++)
                    {
                        if (dbuditList[i].BillNumberId == bills[j].BillNumberId && dbuditList[i].BillType == bills[j].BillType)
                        {
                            newbillList.Add(bills[j]);
                        }
                    }
                }
            }
            return newbillList;
        }

        #endregion
        public override string IdentityID()
        {
            // Entry from the menu uses the list's search permission ID. Any other entry point
            // returns "NOT".
            if (pageParams.IsMenu)
            {
                return "LIMIT_AUDITLIST_BILL_SEARCH ";
            }
            return "NOT";
        }


        public override ReportPageInfo GetPageInfo()
        {
            // Uses the same IsMenu switch as IdentityID to choose the PageID. The title is
            // identical in both cases.
            if (pageParams.IsMenu)
            {
                return new ReportPageInfo { PageID = "LIMIT_AUDITLIST_BILL_SEARCH", PageTitle = "单据审核列表" };
            }
            return new ReportPageInfo { PageID = "NOT", PageTitle = "单据审核列表" };
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public List<RevokeAuditResult> BatchRevokeAuditBill(IList<BillInput> BillInputs)
        {
            // A single params object is reused. Its bill ID, bill type and the session EID are
            // overwritten on each iteration before the provider call.
            RevokeAuditParams revokeauditparams = new RevokeAuditParams();
            List<RevokeAuditResult> result = new List<RevokeAuditResult>();
            foreach (BillInput input in BillInputs)
            {
                revokeauditparams.BillnumberID = input.BillNumberId;
                revokeauditparams.BillType = (BillType)input.BillType;
                revokeauditparams.EID = SessionManager.EID;
                RevokeAuditResult r = Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeauditparams);
                // Each message is prefixed with the bill code so per-bill outcomes can be told
                // apart. The returned list keeps the input order.
                r.Msg = string.Format("单据编号【{0}】,", input.BillCode) + r.Msg;
                result.Add(r);
            }
            return result;
        }
    }
    /// <summary>
    /// 单据信息
    /// </summary>
    public class BillInput
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// In BatchRevokeAuditBill this only labels the result messages and is not passed to the
        /// revoke call.
        /// </summary>
        public string BillCode { get; set; }

    }
}
