/*
 * Backs two purchase QC pages: a summary report and a bill search page with batch actions.
 * BuyQcBillSumReport.Initialize fills the view Context with dates, permission flags and a summary
 * data source. That source calls Web_BuyQcBillSumReport only when PQStatistics is at least 1.
 * SearchBuyQCBill does the same setup for its list and adds web methods: BatchDelete deletes bills
 * one at a time and collects per-bill errors, while AutoGenBuyBill and AutoGenRejectBill pass a
 * generation request to a resolved application service. The two generation methods share one
 * static lock, so only one of them runs at a time across all controller instances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using JalviTec.ORM;
using TelriDor.Web.Config;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Buy.BuyQCBill
{
    /// <summary>
    /// 采购质检汇总数据源
    /// </summary>
    [Serializable]
    public class BuyQcBillSumReportQueryDataProvider : ReportMemoryDataSource<BuyQcBillSumReportPageParam>
    {
        /// <summary>
        /// Unlike the detail source, the third base argument here comes from the filter's
        /// IsSkipFirstSearch flag instead of a constant.
        /// </summary>
        public BuyQcBillSumReportQueryDataProvider(BuyQcBillSumReportPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }

        protected override DataTable Query()
        {
            // Returns an empty table without opening a database context; for example, PQStatistics
            // 0 gives no rows.
            if (queryParams.PQStatistics < 1)
            {
                return new DataTable();
            }

            // Same mapping as the detail source, but without the bill code, order code, send-bill
            // code, DiyConditon and AuditState parameters.
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@BillDateEnd", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            parameters.Add("@BillDateStart", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            parameters.Add("@BIDs", queryParams.BIDs.IsNullOrEmpty() ? "" : queryParams.BIDs);
            parameters.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            parameters.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            parameters.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            parameters.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            parameters.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            parameters.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            parameters.Add("@SIDs", queryParams.SID);
            parameters.Add("@PQStatistics", queryParams.PQStatistics);
            parameters.Add("@PQType", queryParams.PQType);
            parameters.Add("@MaxPassRate", queryParams.MaxPassRate);
            parameters.Add("@MinPassRate", queryParams.MinPassRate);

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable("Web_BuyQcBillSumReport", parameters, null, null, CommandType.StoredProcedure, true);
            }
        }

        /// <summary>
        /// Same normalisation as the detail source: null keeps the old filters, and dates are
        /// reduced to yyyy-MM-dd in place.
        /// </summary>
        public override void SetQueryParams(BuyQcBillSumReportPageParam argument)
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
        /// Adds only these eight names and, unlike the detail source, does not call the base
        /// overload.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("pqqty");
            items.Add("pqfloatqty");
            items.Add("pcqty");
            items.Add("pcfloatqty");
            items.Add("pcqualifiedqty");
            items.Add("pcqualifiedfloatqty");
            items.Add("pcfailqty");
            items.Add("pcfailfloatqty");
        }

        public override string reportName()
        {
            return "采购质检明细表";
        }
    }

    /// <summary>
    /// 采购质检报表
    /// </summary>
    [NeedLogin]
    // ReSharper disable once CheckNamespace
    public class BuyQcBillSumReport : ReportBaseController<BuyQcBillSumReportPageParam>, IGridConfigColumns
    {
        /// <summary>
        /// 方法初始化
        /// </summary>
        public override void Initialize()
        {
            // BillType is set before the data source is built from pageParams and before it is
            // copied into Context.
            pageParams.BillType = (int)TelriDor.Web.Models.BillType.BUY_REJECTBILL_VCHTYPE;
            Context["billtype"] = pageParams.BillType;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;

            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["isPrint"] = LimitSetting.LIMIT_BUY_QC_SUM_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BUY_QC_SUM_EXPORT;
            Context["SearchQCDeteil"] = LimitSetting.LIMIT_BUY_QC_DETAIL_SEARCH;
            Context["buyqclist"] = new BuyQcBillSumReportQueryDataProvider(pageParams);
            // Runs the base initialisation last, after every Context entry and the data source
            // have been set.
            base.Initialize();
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_BUY_QC_SUM_SEARCH",
                PageTitle = "采购质检汇总表"
            };
        }
    }

    [NeedLogin]
    public class SearchBuyQCBill : ReportBaseController<SearchBuyQCBillPageParam>, IGridConfigColumns
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void Initialize()
        {
            // Same setup order as the summary page, with a delete permission flag added and no
            // detail-search flag.
            pageParams.BillType = (int)TelriDor.Web.Models.BillType.BUY_REJECTBILL_VCHTYPE;
            Context["billtype"] = pageParams.BillType;
            Context["isDelete"] = LimitSetting.LIMIT_BUY_QC_DELETE;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["isPrint"] = LimitSetting.LIMIT_BUY_QC_BILL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BUY_QC_BILL_EXPORT;
            Context["buyqclist"] = new SearchBuyQCBillQueryDataProvider(pageParams);
            base.Initialize();
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_BUY_QC_BILL_SEARCH",
                PageTitle = "采购质检单查询"
            };
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        [WebMethod]
        public TelriDor.Web.Core.Billings.BillResultOutput BatchDelete(BillBatchDeleteInfoDto bills, int errorcount = 0)
        {
            // Keeps a database context open for the whole loop; it is not used by name, and the
            // delete service runs while it is open.
            using (IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var billServer = new CommonModules.BillHelper.BillDeleteService();
                var msgs = new List<string>();
                // Each bill is deleted on its own, so a failure is counted and recorded and the
                // loop moves on to the next bill.
                foreach (var item in bills.BillInfos)
                {
                    try
                    {
                        var r = billServer.DoDeleteBill(new CommonModules.BillHelper.BillDeleteService.BillAuditDeletePageParam()
                        {
                            BillNumberId = item.BillNumberID,
                            BillType = BillType.BUY_REJECTBILL_VCHTYPE,
                            BillCode = item.BillCode,
                            Draft = 0
                        }, false);
                        // A null Result or any type other than Error counts as a success.
                        if ((r.Result != null) && r.Result.Type == Web.Core.Billings.MsgType.Error)
                        {
                            errorcount++;
                            // The bill code is prefixed in brackets unless the message already
                            // contains a non-empty code. With code A1, the message "A1 locked"
                            // stays unchanged, while "locked" becomes "【A1】locked".
                            msgs.Add((r.Result.Message.Contains(item.BillCode) && !string.IsNullOrEmpty(item.BillCode) ? "" : $"【{item.BillCode}】") + r.Result.Message);
                        }
                    }
                    catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException ex)
                    {
                        errorcount++;
                        msgs.Add((ex.HandleResult.Message.Contains(item.BillCode) && !string.IsNullOrEmpty(item.BillCode) ? "" : $"【{item.BillCode}】") + ex.HandleResult.Message);
                    }
                    catch (Exception ex)
                    {
                        errorcount++;
                        // Other exceptions always get the bracketed code prefix.
                        msgs.Add($"【{item.BillCode}】{ex.Message}");
                    }
                }
                // errorcount starts from the argument's value and rises by one for each failure.
                // The success figure is BillInfos.Count minus errorcount: 5 bills with 2 failures
                // report 3 deleted and 2 not deleted.
                if (errorcount == 0)
                {
                    return ThrowBillResultOutput(Web.Core.Billings.MsgType.Success, String.Format("已有{0}张单据删除成功！", (bills.BillInfos.Count - errorcount).ToString()), msgs);

                }
                else
                {
                    return ThrowBillResultOutput(Web.Core.Billings.MsgType.Error, String.Format("已有{0}张单据删除成功，{1}张单据未删除成功，请确认后重试！",
                        (bills.BillInfos.Count - errorcount).ToString(), errorcount.ToString()), msgs);
                }
            }
        }
        /// <summary>
        /// Wraps the type, summary message and per-bill messages (as MetaData) in a new result and
        /// returns it.
        /// </summary>
        private TelriDor.Web.Core.Billings.BillResultOutput ThrowBillResultOutput(Web.Core.Billings.MsgType type, string msg, List<string> msgs)
        {
            return new Web.Core.Billings.BillResultOutput(new Web.Core.Billings.BillHandleResult()
            {
                Type = type,
                Message = msg,
                MetaData = msgs
            });
        }

        /// <summary>
        /// Static, so it is shared by every controller instance and by both generation methods.
        /// </summary>
        private static readonly object lockobj = new object();

        public TelriDor.Web.BillPublicService.Common.IPublicAppService PublicAppService;
        public SearchBuyQCBill()
        {
            // Resolved once per controller instance, at construction.
            PublicAppService = Resolve<TelriDor.Web.BillPublicService.Common.IPublicAppService>();
        }

        ///<summary>
        ///采购质检单生成采购单
        ///</summary>
        [WebMethod]
        public List<TelriDor.Web.Core.Billings.GenBillOutputPro> AutoGenBuyBill(TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos.GenBuyBillInputDto input)
        {
            var list = new List<TelriDor.Web.Core.Billings.GenBillOutputPro>();

            //设置5秒超时
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                // Returns before the try, so the finally block with Monitor.Exit does not run;
                // that matters because the lock is not held on this path.
                list.Add(new TelriDor.Web.Core.Billings.GenBillOutputPro() { Result = Web.Core.Billings.GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                return list;
            }

            try
            {
                //生成单据【采购单】
                var buyService = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.Web.CoreModules.Application.Buy.BuyBill.IBuyBillAppService>();
                // The service is bound to the purchase bill type before the batch save is called.
                buyService.Bind(Models.BillType.BUY_VCHTYPE);

                return buyService.BatchBuyBillGenerateSave(input, BillOperationType.GenPQBill);
            }
            catch (Exception err)
            {
                // Only the exception message is logged; the caller receives it as a single Fail
                // entry.
                Log.Error(err.Message);
                list.Add(new TelriDor.Web.Core.Billings.GenBillOutputPro() { Result = Web.Core.Billings.GenBillOutputStatus.Fail, data = err.Message });
                return list;
            }
            finally
            {
                // The nested try makes sure Monitor.Exit runs even if recording throws; in that
                // case the recording exception propagates in place of the return value.
                try
                {
                    // Recording runs after both success and failure, and it runs while the lock is
                    // still held.
                    if (input.Record)
                    {
                        var partDataObj = input.ToHashObject(false, true);
                        this.PublicAppService.SetGenPQBillRecord(partDataObj);
                    }
                }
                finally
                {
                    //释放锁
                    Monitor.Exit(lockobj);
                }
            }
        }


        ///<summary>
        ///采购质检单生成采购退货单
        ///</summary>
        [WebMethod]
        public List<TelriDor.Web.Core.Billings.GenBillOutputPro> AutoGenRejectBill(TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos.GenBuyQCRejectBillInput input)
        {
            var list = new List<TelriDor.Web.Core.Billings.GenBillOutputPro>();

            //设置5秒超时
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                list.Add(new TelriDor.Web.Core.Billings.GenBillOutputPro() { Result = Web.Core.Billings.GenBillOutputStatus.Fail, data = "获取锁失败，请重新选择后重试" });
                return list;
            }
            // Same lock and record pattern as AutoGenBuyBill, but the service is bound to the QC
            // return bill type.
            try
            {
                //生成单据【采购退货单】
                var buyService = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.IBuyQCRejectBillAppService>();
                buyService.Bind(Models.BillType.BUY_REJECTBILL_VCHTYPE);
                // The service's list replaces the local one and is returned unchanged.
                list = buyService.BatchBuyQCRejectBillGenerateSave(input);
                return list;
            }

            catch (Exception err)
            {
                Log.Error(err.Message);
                list.Add(new TelriDor.Web.Core.Billings.GenBillOutputPro() { Result = Web.Core.Billings.GenBillOutputStatus.Fail, data = err.Message });
                return list;
            }
            finally
            {
                // As in AutoGenBuyBill, the request is recorded only when Record is set, and the
                // lock is released even if recording throws.
                try
                {
                    if (input.Record)
                    {
                        var partDataObj = input.ToHashObject(false, true);
                        this.PublicAppService.SetGenPQBillRecord(partDataObj);
                    }
                }
                finally
                {
                    //释放锁
                    Monitor.Exit(lockobj);
                }
            }
        }
    }
}
