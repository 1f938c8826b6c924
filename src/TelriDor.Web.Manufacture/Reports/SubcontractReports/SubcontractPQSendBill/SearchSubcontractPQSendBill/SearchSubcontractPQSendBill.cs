/*
 * Backs the search page for SUBCONTRACT_PQSENDBILL_VCHTYPE bills. Initialize fills Context with
 * the bill type, permission flags, a default date range and a query data provider built from
 * pageParams. BatchDelete deletes each requested bill in turn inside one database context and
 * returns a single BillResultOutput that carries a success count, a failure count and per-bill
 * messages. GenerateSubcontractQCBill stamps the session user onto the input, hands it to
 * ISubcontractPQSendBillAppService, and may store a record of the request through
 * PublicAppService.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CommonModules.Print;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos;
using TelriDor.Web.BillPublicService.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPQSendBill.SearchSubcontractPQSendBill
{
    /// <summary>
    /// 委外送检单查询
    /// </summary>
    public class SearchSubcontractPQSendBill : ReportBaseController<SubcontractPQSendListPageParam>
    {
        /// <summary>
        /// Resolved once in the constructor and used only when a generation request has Record set.
        /// </summary>
        public IPublicAppService PublicAppService;
        public SearchSubcontractPQSendBill()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            // The base runs before the entries below are written, so any value it puts under the
            // same keys is replaced here.
            base.Initialize();
            Context["billtype"] = (int)BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE;
            Context["isDelete"] = LimitSetting.LIMIT_SUBCONTRACT_PQSEND_DELETE;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACT_PQSEND_BILL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACT_PQSEND_BILL_EXPORT;
            // The provider is built from the current pageParams, including its IsSkipFirstSearch
            // flag, which defaults to true.
            Context["SelfPQSendList"] = new SubcontractPQSendBillQueryDataProvider(pageParams);
            Context["allowSubQC"] = LimitSetting.LIMIT_SUBCONTRACT_QC_BILL;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }
        /// <summary>
        /// 获取页面表头
        /// </summary>
        /// <returns>表头</returns>
        [WebMethod]
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACT_PQSEND_BILL_SEARCH",
                PageTitle = "委外送检单查询"
            };
        }
        /// <summary>
        ///     批量删除
        /// </summary>
        [WebMethod]
        public BillResultOutput BatchDelete(BillBatchDeleteInfoDto bills, int errorcount = 0)
        {
            // One context spans every deletion in the loop and is disposed only after the result
            // object has been built.
            using (IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // A single service instance is reused for all bills; the bill type and Draft = 0
                // are fixed below, so the client supplies only the number ID and code.
                BillDeleteService method = new BillDeleteService();
                List<string> msgs = new List<string>();
                foreach (var b in bills.BillInfos)
                {
                    try
                    {
                        var service = new BillDeleteService.BillAuditDeletePageParam()
                        {
                            BillNumberId = b.BillNumberID,
                            BillType = BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE,
                            BillCode = b.BillCode,
                            Draft = 0,
                        };
                        var bill = method.DoDeleteBill(service, false);
                        // A null Result, or any Type other than WithError, counts as a success;
                        // only WithError adds to errorcount and msgs.
                        if (bill.Result != null)
                        {
                            if (bill.Result.Type == MsgType.WithError)
                            {
                                errorcount++;
                                // The code is prefixed only when it is not already in the message:
                                // for code "A1", the message "A1 已审核" stays as it is, while "已审核"
                                // becomes "【A1】已审核". An empty or null code always gets the prefix
                                // "【】".
                                msgs.Add((bill.Result.Message.Contains(b.BillCode ?? "") && !string.IsNullOrEmpty(b.BillCode) ? "" : "【" + b.BillCode + "】") + bill.Result.Message);
                            }
                        }
                    }
                    catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException ex)
                    {
                        errorcount++;
                        msgs.Add((ex.HandleResult.Message.Contains(b.BillCode ?? "") && !string.IsNullOrEmpty(b.BillCode) ? "" : "【" + b.BillCode + "】") + ex.HandleResult.Message);
                        continue;
                    }
                    catch (Exception ex2)
                    {
                        errorcount++;
                        // Any other exception always gets the bracketed code prefix, with no check
                        // against the message text.
                        msgs.Add("【" + b.BillCode + "】" + ex2.Message);
                    }
                }
                // The success figure is BillInfos.Count minus errorcount, and that includes any
                // starting value the caller passed in. For example, 5 bills, a start of 0 and 2
                // failures report 3 deleted and 2 not deleted.
                if (errorcount == 0)
                {
                    // Reaching this branch means no message was added, so msgs is empty here.
                    return ThrowBillResultOutput(MsgType.WithOk, string.Format("已有{0}张单据删除成功！", (bills.BillInfos.Count - errorcount).ToString()), msgs);
                }
                else
                {
                    return ThrowBillResultOutput(MsgType.WithError, string.Format("已有{0}张单据删除成功，{1}张单据未删除成功，请确认后重试！", (bills.BillInfos.Count - errorcount).ToString(), errorcount.ToString()), msgs);
                }
            }
        }
        #region [生成委外品检单]
        /// <summary>
        /// 生成委外品检单
        /// </summary>
        [WebMethod]
        public List<GenBillOutputPro> GenerateSubcontractQCBill(GenerateSubcontractQCBillInput input)
        {
            List<GenBillOutputPro> genBillOutputProList = new List<GenBillOutputPro>();
            // A null input, a null parameter list or an empty parameter list returns one
            // Fail entry instead of calling the service.
            if (input == null || input.GenQCBillParams == null || !input.GenQCBillParams.Any())
            {
                genBillOutputProList.Add(
                    new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "没有可供生成的单据！请重试！" }
                );
                return genBillOutputProList;
            }

            var subSQPIBillService = IocResolver.Resolve<ISubcontractPQSendBillAppService>();
            // The user fields always come from the session, replacing whatever the client sent.
            input.UserId = SessionManager.EID;
            input.UserName = SessionManager.UserName;
            // This search page sends true here; the detail page sends false for the same service
            // call.
            input.IsAllDetail = true;

            genBillOutputProList = subSQPIBillService.GenerateSubcontractQCBill(input);

            if (input.Record)
            {
                // The record is stored whatever statuses the service returned. Its billtype entry
                // is overwritten with the QC bill type rather than this page's bill type.
                var tempObject = input.ToHashObject(false);
                tempObject["billtype"] = BillType.SUBCONTRACT_QCBILL_VCHTYPE;
                PublicAppService.SetGenPQBillRecord(tempObject);
            }
            return genBillOutputProList;
        }

        /// <summary>
        /// Despite its name, this only builds and returns the output; nothing is thrown.
        /// </summary>
        private BillResultOutput ThrowBillResultOutput(MsgType type, string msg, List<string> msgs)
        {
            return new BillResultOutput(new BillHandleResult
            {
                Type = type,
                Message = msg,
                MetaData = msgs
            });

        }
        #endregion
    }
}
