/*
 * Backs the search page for production send bills and runs batch actions on the rows the user
 * selects. Initialize fills the page Context with the bill type, default date range, permission
 * flags, user settings and a query data provider built from pageParams. BatchDelete deletes the
 * chosen bills one at a time through BillDeleteService. It collects a message for each failure
 * instead of stopping, then returns one summary built by ThrowBillResultOutput.
 * GenerateSelfMadeQCBill stamps the input with the session user and passes it to the send bill
 * application service. It can also write a generation record through PublicAppService.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Common;
using System.Linq;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core.Billings.Exceptions;
using static TelriDor.Web.CommonModules.BillHelper.BillDeleteService;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePQSendBill.SearchSelfMadePQSendBill
{
    public class SearchSelfMadePQSendBill : ReportBaseController<SelfMadePQSendListPageParam>
    {
        /// <summary>
        /// Resolved once in the constructor. Only GenerateSelfMadeQCBill uses it, to write the
        /// generation record.
        /// </summary>
        public IPublicAppService PublicAppService;

        public SearchSelfMadePQSendBill() : base()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            Context["billtype"]         = (int)BillType.SELFMADE_PQSENDBILL_VCHTYPE;
            Context["isDelete"] = LimitSetting.LIMIT_SELFMADE_PQSEND_DELETE;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADE_PQSEND_BILL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SELFMADE_PQSEND_BILL_EXPORT;
            // The provider is built after base.Initialize, so it is constructed from the
            // pageParams the base class has prepared.
            Context["SelfPQSendList"] = new SelfMadePQSendBillQueryDataProvider(pageParams);
            
            Context["allowSelfQC"]= LimitSetting.LIMIT_SELFMADE_QC_BILL;   //自动生成质检入库单的权限
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;


        }

        /// <summary>
        /// 获取页面配置
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() {
                PageID = "LIMIT_SELFMADE_PQSEND_BILL_SEARCH",
                PageTitle = "生产送检单查询",
            };
        }

        /// <summary>
        /// 批量迅速窗口删除
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput BatchDelete(BillBatchDeleteInfoDto bills, int errorcount = 0) 
        {
            using (var connection = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                BillDeleteService s = new BillDeleteService();
                List<string> list = new List<string>();

                // Each bill is deleted separately, with Draft fixed to 0. A failure on one bill is
                // caught and counted, and the loop goes on to the next bill.
                foreach (var bill in bills.BillInfos)
                {
                    try
                    {
                        BillAuditDeletePageParam param = new BillAuditDeletePageParam
                        {
                            BillNumberId = bill.BillNumberID,
                            BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE,
                            BillCode = bill.BillCode,
                            Draft = 0,
                        };
                        var deleteResult = s.DoDeleteBill(param, false);
                        // A null Result, or any type other than WithError, counts as a successful
                        // delete.
                        if (deleteResult.Result != null && deleteResult.Result.Type == MsgType.WithError)
                        {
                            ++errorcount;
                            // The bill code is put in front only if the message does not already
                            // contain it. For code A1 and the message "A1 is audited", no prefix
                            // is added; for the message "already audited", the result is
                            // "【A1】already audited". An empty code always gets the prefix "【】".
                            list.Add((deleteResult.Result.Message.Contains(bill.BillCode) && !string.IsNullOrEmpty(bill.BillCode) ? "" : "【" + bill.BillCode + "】") + deleteResult.Result.Message);
                        }
                    }
                    catch (BillHandleResultException e)
                    {
                        ++errorcount;
                        // A BillHandleResultException uses the same prefix rule as a returned
                        // WithError result.
                        list.Add((e.HandleResult.Message.Contains(bill.BillCode) && !string.IsNullOrEmpty(bill.BillCode) ? "" : "【" + bill.BillCode + "】") + e.HandleResult.Message);
                    }
                    catch (Exception e)
                    {
                        ++errorcount;
                        // Other exceptions are always prefixed with the bill code, because their
                        // message cannot be expected to contain it.
                        list.Add("【" + bill.BillCode + "】" + e.Message);
                    }

                }

                // errorcount starts from the argument, not from zero. A nonzero value passed in is
                // added to the failure count and lowers the success count.
                if (errorcount == 0)
                {
                    return ThrowBillResultOutput(MsgType.WithOk, string.Format("已有{0}张单据删除成功！", (bills.BillInfos.Count - errorcount).ToString()), list);
                }
                else
                {
                    // Success is the bill count minus errorcount. For 5 bills with 2 failures, the
                    // message reports 3 deleted and 2 not deleted, and the list holds the 2 error
                    // texts.
                    return ThrowBillResultOutput(MsgType.WithError, string.Format("已有{0}张单据删除成功，{1}张单据未删除成功，请确认后重试！", (bills.BillInfos.Count - errorcount).ToString(), errorcount.ToString()), list);
                }

            }

        }
        /// <summary>
        /// 生成生产质检入库单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> GenerateSelfMadeQCBill(GenerateSelfMadeQCBillInput input)
        {
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            // Null input, a null parameter list or an empty parameter list returns a single-item
            // list with a message, and the service is never called.
            if(input==null || input.GenQCBillParams == null || !input.GenQCBillParams.Any())
            {
                result.Add(new GenBillOutputPro() { Result = default(GenBillOutputStatus), data = "没有可供生成的单据！请重试！" });
                return result;
            }
            var appService = IocResolver.Resolve<ISelfMadePQSendBillAppService>();
            // The user fields are always overwritten from the session, whatever the client sent.
            // IsAllDetail is forced to true.
            input.UserId = SessionManager.EID;
            input.UserName = SessionManager.UserName;
            input.IsAllDetail = true;
            result = appService.GenerateSelfMadeQCBill(input);
            if (input.Record)
            {
                HashObject jobj = input.ToHashObject(false, true);
                // The copy sent to the record store gets the QC bill type as billtype, not this
                // page's send bill type.
                jobj["billtype"] = BillType.SELFMADE_QCBILL_VCHTYPE;
                this.PublicAppService.SetGenPQBillRecord(jobj);
            }
            return result;
        }

        /// <summary>
        /// Wraps the status, summary text and per-bill messages into one BillHandleResult. MetaData
        /// carries the message list.
        /// </summary>
        private BillResultOutput ThrowBillResultOutput(MsgType type, string msg, List<string> msgs)
        {
            return new BillResultOutput(new BillHandleResult()
            {
                Type = type,
                Message = msg,
                MetaData = msgs
            });
        }
    }
}
