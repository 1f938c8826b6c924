/*
 * Backs the production QC bill search page and its actions. Initialize sets the page's bill type,
 * puts permission flags, the default date range and the grid's query provider into Context, and
 * then hands over to the base controller. BatchDelete deletes the selected bills one at a time. It
 * keeps going past failures and reports the success and failure counts, with one message for each
 * failed bill. The two auto-generation methods build receive or reject bills from the selected QC
 * bills. Both take one static lock, so only one generation runs at a time in the process. If
 * input.Record is set, they save the input's conditions before releasing the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using Newtonsoft.Json;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeQCBill.SearchSelfMadeQCBill
{
    public class SearchSelfMadeQCBill : ReportBaseController<SearchSelfMadeQCBillPageParam>, IGridConfigColumns
    {
        /// <summary>
        /// Static, so it is shared by every controller instance and by both generation methods,
        /// which makes receive and reject generation mutually exclusive.
        /// </summary>
        private static readonly object lockobj = new object();
        /// <summary>
        /// Set in the constructor and used only to save the conditions of the last generation.
        /// </summary>
        public IPublicAppService PublicAppService;

        public SearchSelfMadeQCBill()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            pageParams.BillType = (int)BillType.SELFMADE_QCBILL_VCHTYPE;
            Context["billtype"] = pageParams.BillType;
            Context["isDelete"] = LimitSetting.LIMIT_SELFMADE_QC_DELETE;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADE_QC_BILL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SELFMADE_QC_BILL_EXPORT;
            // Context is fully filled before base.Initialize runs.
            Context["buyqclist"] = new SearchSelfMadeQCBillQueryDataProvider(pageParams);
            base.Initialize();
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SELFMADE_QC_BILL_SEARCH",
                PageTitle = "生产质检单查询"
            };
        }

        /*------------------批量删除(start)------------------*/
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="bills"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput BatchDelete(BillBatchDeleteInfoDto bills, int errorcount = 0)
        {
            // One database context covers the whole loop and is disposed after the result is
            // built.
            using (IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var billDeleteService = new BillDeleteService();
                // Failures are added to the caller-supplied errorcount. With 5 bills, errorcount
                // passed as 1 and one failed delete, the result reports 3 succeeded and 2 failed.
                var errors = new List<string>();
                foreach (var item in bills.BillInfos)
                {
                    try
                    {
                        var entity = new BillDeleteService.BillAuditDeletePageParam()
                        {
                            BillNumberId = item.BillNumberID,
                            BillType = BillType.SELFMADE_QCBILL_VCHTYPE,
                            BillCode = item.BillCode,
                            Draft = 0
                        };
                        var backstate = billDeleteService.DoDeleteBill(entity, false);
                        // A null Result, or any type other than WithError, counts as a successful
                        // delete.
                        if (backstate.Result != null)
                        {
                            if (backstate.Result.Type == MsgType.WithError)
                            {
                                errorcount++;
                                // The bill code is prefixed in 【】 unless the message already
                                // contains it. For code QC001, "QC001 audited" stays as it is,
                                // while "locked" becomes "【QC001】locked". An empty code always
                                // gets the prefix "【】".
                                errors.Add((backstate.Result.Message.Contains(item.BillCode) && !string.IsNullOrEmpty(item.BillCode) ? "" : "【" + item.BillCode + "】") + backstate.Result.Message);
                            }

                        }
                    }
                    catch (BillHandleResultException exp)
                    {
                        errorcount++;
                        errors.Add((exp.HandleResult.Message.Contains(item.BillCode) && !string.IsNullOrEmpty(item.BillCode) ? "" : "【" + item.BillCode + "】") + exp.HandleResult.Message);
                    }
                    catch (Exception exp2)
                    {
                        // Unexpected exceptions always get the 【code】 prefix.
                        errorcount++;
                        errors.Add("【" + item.BillCode + "】" + exp2.Message);
                    }
                }
                // This is true only if no bill failed and the caller passed 0, so the errors list
                // is empty here.
                if (errorcount == 0)
                {
                    return ThrowBillResultOutput(MsgType.WithOk, string.Format("已有{0}张单据删除成功！", (bills.BillInfos.Count - errorcount).ToString()), errors);

                }
                return ThrowBillResultOutput(MsgType.WithError, string.Format("已有{0}张单据删除成功，{1}张单据未删除成功，请确认后重试！", (bills.BillInfos.Count - errorcount).ToString(), errorcount.ToString()), errors);
            }
        }
        /*------------------批量删除(end)------------------*/

        /// <summary>
        /// 生产收货单自动生单
        /// </summary>
        /// <param name="input"></param>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenSelfMadeReceiveBill(GenSelfMadeReceiveBillInput input)
        {
            var backlist = new List<GenBillOutputPro>();
            // Waits up to five seconds for the shared lock. On timeout it returns a single Fail
            // entry, and neither generation nor recording runs.
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                backlist.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "获取锁失败，请重新选择后重试"
                });
                return backlist;
            }

            // The try starts only after the lock is held, so the Monitor.Exit in the finally
            // always matches a successful TryEnter.
            try
            {
                var selfMadeReceiveAppService = IocInstance.Resolve<ISelfMadeReceiveAppService>("");
                return selfMadeReceiveAppService.BatchSelfMadeReceiveBillGenerateSave(input);
            }
            catch (Exception exp)
            {
                // Only the message is logged. The same message comes back as a single Fail entry
                // instead of the exception reaching the caller.
                Log.Error(exp.Message);
                backlist.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = exp.Message
                });
                return backlist;
            }
            finally
            {
                // The nested finally releases the lock even if saving the conditions throws. Such
                // an exception then replaces the method's return value.
                try
                {
                    //记录上次下推填写条件
                    if (input.Record)
                    {
                        var hashget = input.ToHashObject(false, true);
                        PublicAppService.SetGenPQBillRecord(hashget);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }
        }


        /// <summary>
        ///生产退货单自动生单
        /// </summary>
        /// <param name="input"></param>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenSelfMadeRejectBill(GenSelfMadeQCRejectBillInput input)
        {
            var backlist = new List<GenBillOutputPro>();
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                backlist.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "获取锁失败，请重新选择后重试"
                });
                return backlist;
            }

            try
            {
                var selfMadeRejectAppService = IocInstance.Resolve<ISelfMadeQCRejectAppService>("");
                // The service is bound to the reject bill type before the batch call.
                selfMadeRejectAppService.Bind(BillType.SELFMADE_REJECTBILL_VCHTYPE, null);
                backlist = selfMadeRejectAppService.BatchSelfMadeQCRejectBillGenerateSave(input);
                return backlist;
            }
            catch (Exception exp)
            {
                Log.Error(exp.Message);
                backlist.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = exp.Message
                });
                return backlist;
            }
            finally
            {
                try
                {
                    //记录上次下推填写条件
                    if (input.Record)
                    {
                        var hashget = input.ToHashObject(false, true);
                        PublicAppService.SetGenPQBillRecord(hashget);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }
        }

        #region 辅助方法


        /// <summary>
        /// Wraps the summary message and the per-bill messages (as MetaData) into the result sent
        /// back to the page.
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
        #endregion
    }
}
