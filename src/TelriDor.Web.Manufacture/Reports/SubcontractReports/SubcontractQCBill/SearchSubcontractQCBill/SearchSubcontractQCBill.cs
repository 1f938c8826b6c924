/*
 * Serves the subcontract QC bill query page and its batch actions. Initialize fixes the bill type
 * and puts permission flags and default dates into Context. It then builds
 * SearchSubcontractQCBillQueryDataProvider from the page parameters; the provider normalizes dates
 * in SetQueryParams and runs the Web_SearchSubcontractQcBill procedure in Query. BatchDelete
 * deletes the chosen bills one by one and folds every failure into one summary result. The two
 * generate methods share one static lock, so within a process only one receive or reject
 * generation holds it at a time, and each records its input afterwards when asked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCBill.SearchSubcontractQCBill
{
    public class SearchSubcontractQCBill : ReportBaseController<SearchSubcontractQCBillPageParam>,
        IGridConfigColumns
    {
        /// <summary>
        /// Static, so every page instance and both generate methods share this lock; a running
        /// receive generation makes a reject generation wait, and the other way round.
        /// </summary>
        private static readonly object lockobj = new object();
        /// <summary>
        /// Resolved once in the constructor and used only to record generation inputs in the
        /// finally blocks of the two generate methods.
        /// </summary>
        public IPublicAppService PublicAppService;

        public SearchSubcontractQCBill()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            // Overwrites any bill type the client sent, and must run before the provider is built
            // below, because the provider is constructed from pageParams.
            pageParams.BillType = (int) BillType.SUBCONTRACT_QCBILL_VCHTYPE;
            Context["billtype"] = pageParams.BillType;
            Context["isDelete"] = LimitSetting.LIMIT_SUBCONTRACT_QC_DELETE;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACT_QC_BILL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACT_QC_BILL_EXPORT;
            // Added after all the Context flags and before base.Initialize, which runs last.
            Context["buyqclist"] =
                new SearchSubcontractQCBillQueryDataProvider(pageParams);
            base.Initialize();
        }


        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACT_QC_BILL_SEARCH",
                PageTitle = "委外质检单查询"
            };
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="bills"></param>
        /// <param name="errorcount"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput BatchDelete(BillBatchDeleteInfoDto bills, int errorcount = 0)
        {
            // One context from the factory spans the whole batch and is disposed when the method
            // returns, whichever of the two results is returned.
            using (IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // A single delete service instance is reused for every bill in the batch.
                var useOld = new BillDeleteService();

                List<string> msgs = new List<string>();
                // Each bill is handled on its own: a failure is counted and its message kept, and
                // the loop goes on to the next bill instead of stopping the batch.
                foreach (BillBatchDeleteInfoDetail bill in bills.BillInfos)
                {
                    try
                    {
                        // Only the id and the code change from bill to bill; the bill type and
                        // Draft are fixed.
                        var deleteBill = new BillDeleteService.BillAuditDeletePageParam
                        {
                            BillNumberId = bill.BillNumberID,
                            BillType = BillType.SUBCONTRACT_QCBILL_VCHTYPE,
                            BillCode = bill.BillCode,
                            Draft = 0
                        };
                        BillResultOutput deleteMsg = useOld.DoDeleteBill(deleteBill, false);
                        // A delete can fail by returning an error result as well as by throwing;
                        // this branch counts the returned kind. A null Result counts as success.
                        if (deleteMsg.Result != null && deleteMsg.Result.Type == MsgType.WithError)
                        {
                            errorcount = errorcount + 1;
                            // The bracketed code is added only when the message does not already
                            // contain it. For code X and a message that mentions X nothing is
                            // added, while a message without X is prefixed with 【X】.
                            msgs.Add((deleteMsg.Result.Message.Contains(bill.BillCode) &&
                                      !string.IsNullOrEmpty(bill.BillCode)
                                         ? ""
                                         : "【" + bill.BillCode + "】") +
                                      deleteMsg.Result.Message);
                        }
                    }
                    catch (BillHandleResultException ex)
                    {
                        // Exceptions that carry a handle result follow the same prefix rule as
                        // returned errors, using the result's message.
                        errorcount = errorcount + 1;
                        msgs.Add((ex.HandleResult.Message.Contains(bill.BillCode) &&
                                  !string.IsNullOrEmpty(bill.BillCode)
                                     ? ""
                                     : "【" + bill.BillCode + "】") +
                                 ex.HandleResult.Message);
                    }
                    catch (Exception e)
                    {
                        // Any other exception always gets the bracketed code in front, because its
                        // message is not checked for the code.
                        errorcount = errorcount + 1;
                        msgs.Add("【" + bill.BillCode + "】" + e.Message);
                    }
                }

                // errorcount starts from the caller's argument, 0 by default, and the success
                // count is BillInfos.Count minus errorcount. With 5 bills and 2 failures the reply
                // reports 3 deleted and 2 not deleted, with the per-bill messages in msgs.
                if (errorcount == 0)
                {
                    return ThrowBillResultOutput(MsgType.WithOk,
                        string.Format("已有{0}张单据删除成功！", (bills.BillInfos.Count - errorcount).ToString()),
                        msgs);
                }
                else
                {
                    return ThrowBillResultOutput(MsgType.WithError,
                        string.Format("已有{0}张单据删除成功，{1}张单据未删除成功，请确认后重试！",
                            (bills.BillInfos.Count - errorcount).ToString(), errorcount.ToString()), msgs);
                }
            }
        }

        /// <summary>
        /// Generates subcontract receive bills in one batch call and returns that service's
        /// per-bill results. Any failure inside this wrapper comes back as a single Fail entry
        /// instead of an exception.
        /// </summary>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenSubcontractReceiveBill(GenSubcontractReceiveBillInput input)
        {
            var list = new List<GenBillOutputPro>();
            // Waits up to five seconds for the shared lock. On timeout nothing is generated or
            // recorded, and the caller gets one Fail entry asking them to retry.
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                list.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "获取锁失败，请重新选择后重试"
                });
                return list;
            }

            // From here the lock is held until the inner finally below, so every path after a
            // successful TryEnter reaches Monitor.Exit.
            try
            {
                return IocInstance.Resolve<ISubcontractReceiveAppService>("").BatchSubcontractReceiveBillGenerateSave(
                    input);
            }
            catch (Exception e)
            {
                // Only the message is logged; the same message is returned to the client in the
                // Fail entry.
                Log.Error(e.Message);
                list.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = e.Message
                });
                return list;
            }
            finally
            {
                // Recording runs after success and after failure alike when input.Record is set.
                // The nested finally releases the lock even if recording throws, though that
                // exception then propagates in place of the list.
                try
                {
                    if (input.Record)
                    {
                        HashObject inputs = input.ToHashObject(false, true);
                        PublicAppService.SetGenPQBillRecord(inputs);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }
        }

        /// <summary>
        /// Same lock, failure shape and record step as AutoGenSubcontractReceiveBill, but for
        /// rejection bills.
        /// </summary>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenSubcontractRejectBill(GenSubcontractQCRejectBillInput input)
        {
            var list = new List<GenBillOutputPro>();
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                list.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "获取锁失败，请重新选择后重试"
                });
                return list;
            }

            try
            {
                var billService =
                    IocInstance.Resolve<ISubcontractQCRejectBillAppService>("");
                // The service is bound to the report bill type before the batch call, so the
                // generated rejection bills take that type and not the page's QC bill type.
                billService.Bind(BillType.SUBCONTRACT_REJECTBILL_VCHTYPE, null);
                // The service's list replaces the empty one created above and is returned as it
                // is.
                list= billService.BatchSubcontractQCRejectBillGenerateSave(input);
                return list;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                list.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = e.Message
                });
                return list;
            }
            finally
            {
                try
                {
                    if (input.Record)
                    {
                        HashObject inputs = input.ToHashObject(false, true);
                        PublicAppService.SetGenPQBillRecord(inputs);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }
        }

        /// <summary>
        /// Packs the summary text and the per-bill messages into one BillResultOutput. It returns
        /// the result rather than throwing it.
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
    }

    /// <summary>
    /// Filter state that SearchSubcontractQCBillQueryDataProvider.Query reads; string filters left
    /// null or empty are sent to the procedure as empty strings.
    /// </summary>
    [Serializable]
    public class SearchSubcontractQCBillPageParam : PageBaseParams
    {
        public int OperatorID
        {
            get;
            set;
        }
        public int BillType
        {
            get;
            set;
        }

        /// <summary>
        /// Hides the base class's BillNumberID with a long; code that reads it through a
        /// PageBaseParams reference sees the base member instead.
        /// </summary>
        public new long BillNumberID
        {
            get;
            set;
        }

        /// <summary>
        /// Held as text; SetQueryParams rewrites non-empty values as yyyy-MM-dd.
        /// </summary>
        public string StartDate
        {
            get;
            set;
        }

        public string EndDate
        {
            get;
            set;
        }

        public string SIDs
        {
            get;
            set;
        }

        public string BillCode
        {
            get;
            set;
        }

        public string OrderBillCode
        {
            get;
            set;
        }

        public string PQSendBillCode
        {
            get;
            set;
        }
        public string TaskBillCode
        {
            get;
            set;
        }
        public string EIDs
        {
            get;
            set;
        }

        public string DIDs
        {
            get;
            set;
        }

        public string DealBids
        {
            get;
            set;
        }

        public string StockTypeIds
        {
            get;
            set;
        }

        public string PTypeIDs
        {
            get;
            set;
        }

        public string PIDs
        {
            get;
            set;
        }

        public string BrandIDs
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public string Explain
        {
            get;
            set;
        }

        public int OrderState
        {
            get;
            set;
        }
        public int SID{
            get;
            set;
        }=2;

        /// <summary>
        /// Passed to the provider's base constructor; defaults to true.
        /// </summary>
        public bool IsSkipFirstSearch
        {
            get;
            set;
        }=true;

        public string DiyConditon
        {
            get;
            set;
        }="";
    }

    [Serializable]
    public class SearchSubcontractQCBillQueryDataProvider :
        ReportMemoryDataSource<SearchSubcontractQCBillPageParam>
    {
        /// <summary>
        /// Uses the session connection string and passes IsSkipFirstSearch from the parameters to
        /// the base class.
        /// </summary>
        public SearchSubcontractQCBillQueryDataProvider(SearchSubcontractQCBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }

        /// <summary>
        /// Builds one parameter per filter, turning null or empty strings into an empty string so
        /// that the procedure always gets a value. The operator id is taken from the session's EID,
        /// not from the page parameters.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@BillDateEnd", StringExtensions.IsNullOrEmpty(queryParams.EndDate) ? "" : queryParams.EndDate);
            parameters.Add("@BillDateStart", StringExtensions.IsNullOrEmpty(queryParams.StartDate) ? "" : queryParams.StartDate);
            parameters.Add("@DealBids", StringExtensions.IsNullOrEmpty(queryParams.DealBids) ? "" : queryParams.DealBids);
            parameters.Add("@EIDs", StringExtensions.IsNullOrEmpty(queryParams.EIDs) ? "" : queryParams.EIDs);
            parameters.Add("@DIDs", StringExtensions.IsNullOrEmpty(queryParams.DIDs) ? "" : queryParams.DIDs);
            parameters.Add("@PIDs", StringExtensions.IsNullOrEmpty(queryParams.PIDs) ? "" : queryParams.PIDs);
            parameters.Add("@BrandIDs", StringExtensions.IsNullOrEmpty(queryParams.BrandIDs) ? "" : queryParams.BrandIDs);
            parameters.Add("@PTypeIDs", StringExtensions.IsNullOrEmpty(queryParams.PTypeIDs) ? "" : queryParams.PTypeIDs);
            parameters.Add("@BillCode", StringExtensions.IsNullOrEmpty(queryParams.BillCode) ? "" : queryParams.BillCode);

            parameters.Add("@OrderBillCode",
                StringExtensions.IsNullOrEmpty(queryParams.OrderBillCode) ? "" : queryParams.OrderBillCode);
            parameters.Add("@PQSendBillCode",
                StringExtensions.IsNullOrEmpty(queryParams.PQSendBillCode) ? "" : queryParams.PQSendBillCode);

            parameters.Add("@TaskBillCode",
                StringExtensions.IsNullOrEmpty(queryParams.TaskBillCode) ? "" : queryParams.TaskBillCode);


            parameters.Add("@StockTypeIds",
                StringExtensions.IsNullOrEmpty(queryParams.StockTypeIds) ? "" : queryParams.StockTypeIds);

            // The integer SID is sent under the @SIDs name; the SIDs string field is not sent.
            parameters.Add("@SIDs", queryParams.SID);
            // Sent as an int, so it is 0 unless the client sets it.
            parameters.Add("@OrderState", queryParams.OrderState);

            parameters.Add("@Comment", StringExtensions.IsNullOrEmpty(queryParams.Comment) ? "" : queryParams.Comment);
            parameters.Add("@Explain", StringExtensions.IsNullOrEmpty(queryParams.Explain) ? "" : queryParams.Explain);
            parameters.Add("@DiyConditon", StringExtensions.IsNullOrEmpty(queryParams.DiyConditon) ? "" : queryParams.DiyConditon);
            // A new context is created for each query and disposed after the table is read.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return dbContext.QueryDataTable("Web_SearchSubcontractQcBill", parameters);
            }
        }

        /// <summary>
        /// A null argument keeps the current parameters. Otherwise the argument replaces them, and
        /// non-empty dates are parsed with Convert.ToDateTime and rewritten as yyyy-MM-dd, so any
        /// time part is dropped; a string that cannot be parsed throws FormatException.
        /// </summary>
        public override void SetQueryParams(SearchSubcontractQCBillPageParam argument)
        {
            if (argument == null)
            {
                return;
            }

            queryParams = argument;
            if (!string.IsNullOrEmpty(queryParams.StartDate))
            {
                queryParams.StartDate = Convert.ToDateTime(queryParams.StartDate).ToString("yyyy-MM-dd");
            }

            if (!string.IsNullOrEmpty(queryParams.EndDate))
            {
                queryParams.EndDate = Convert.ToDateTime(queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// Names the result columns the summary row covers; the base call adds the user's
        /// custom-text-sum setting.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalqty");
            items.Add("pqreachqty");
            items.Add("qualifiedqty");
            items.Add("qualifiedfloatqty");
            items.Add("failqty");
            items.Add("failfloatqty");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Same text as the page title in GetPageInfo.
        /// </summary>
        public override string reportName()
        {
            return "委外质检单查询";
        }
    }
}
