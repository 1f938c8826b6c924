/*
 * Backs the query page for send-for-inspection bills of type BUY_PQSENDBILL_VCHTYPE. Initialize
 * fills the page context with flags, defaults and a BuyPQSendListDataProvider built from the page
 * parameters. The provider turns those filters into a call to the WEB_BuySendReport stored
 * procedure. SetQueryParams swaps in new parameters and normalises their dates before Query reads
 * them. Two web methods act on selected bills: BatchDelete deletes them one by one through
 * BillDeleteService and gathers per-bill errors into one reply, and GenerateBuyQCBill hands the
 * selection to IBuyPQSendBillAppService and can record the generation through IPublicAppService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill;
using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Buy.BuyPQSendList
{
    public class BuyPQSendList : ReportBaseController<BuyPQSendListPageParam>
    {
        /// <summary>
        /// Resolved once in the constructor and read only by GenerateBuyQCBill, when the input asks
        /// for the generation to be recorded.
        /// </summary>
        public IPublicAppService PublicAppService;
        public BuyPQSendList()
        {
            this.PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            this.Context["billtype"] = 107;//单据类型
            this.Context["IsBuyPQSendBill"] = true;//判断是查询单的生成单据不能出送检批信息
            this.Context["isDelete"] = LimitSetting.LIMIT_BUY_PQSEND_DELETE;//权限
            // The default date range comes from UserConfigSetting.MothFirstDay and NowDate;
            // SetQueryParams later rewrites any submitted dates to yyyy-MM-dd.
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;//开始日期
            this.Context["enddate"] = UserConfigSetting.NowDate;
            this.Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;//使用品牌条件
            this.Context["isPrint"] = LimitSetting.LIMIT_BUY_PQSEND_BILL_PRINT;//打印权限
            this.Context["isExport"] = LimitSetting.LIMIT_BUY_PQSEND_BILL_EXPORT;//导出权限
            // The provider receives the same pageParams object the controller was given, and its
            // IsSkipFirstSearch value is passed on to the provider's base constructor.
            this.Context["BuyPQSendList"] = new BuyPQSendListDataProvider(base.pageParams);
            this.Context["allowBuyQC"] = LimitSetting.LIMIT_BUY_QC_BILL;
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }

        [WebMethod]
        public override ReportPageInfo GetPageInfo()
        {
            // PageID and PageTitle are fixed values, and the title is the same string that
            // BuyPQSendListDataProvider.reportName returns.
            ReportPageInfo info = new ReportPageInfo();
            info.PageID = "LIMIT_BUY_PQSEND_BILL_SEARCH";
            info.PageTitle = "采购送检单查询";
            return info;
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="bills"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput BatchDelete(BillBatchDeleteInfoDto bills, int errorcount = 0)
        {
            // One connection context is opened for the whole batch and disposed once, after the
            // last bill.
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                BillDeleteService billDeleteService = new BillDeleteService();
                List<string> listErrorMsg = new List<string>();
                foreach (var item in bills.BillInfos)
                {
                    try
                    {
                        // Each bill is deleted as a non-draft (Draft = 0) bill of the
                        // send-for-inspection type, identified by its id and its code.
                        var param = new BillDeleteService.BillAuditDeletePageParam()
                        {
                            BillNumberId = item.BillNumberID,
                            BillType = BillType.BUY_PQSENDBILL_VCHTYPE,
                            BillCode = item.BillCode,
                            Draft = 0
                        };
                        var result = billDeleteService.DoDeleteBill(param, false);
                        // A returned Error result counts as a failure even though nothing was
                        // thrown. A null result, or any other type, counts as a success.
                        if (result != null && result.Result != null && result.Result.Type == MsgType.Error) //将不成功的单号与原因返为是个list
                        {
                            errorcount++;
                            // The bill code is added in brackets only when the message does not
                            // already contain it, so each error names its bill once. Example: code
                            // A1 with message "locked" becomes "【A1】locked".
                            listErrorMsg.Add(((result.Result.Message.Contains(item.BillCode) && !string.IsNullOrEmpty(item.BillCode)) ? "" : $"【{item.BillCode}】") + result.Result.Message);
                        }
                    }
                    catch (BillHandleResultException ex)
                    {
                        // Handling errors thrown by the service carry their text in HandleResult
                        // and follow the same prefix rule as returned errors.
                        errorcount++;
                        listErrorMsg.Add(((ex.HandleResult.Message.Contains(item.BillCode) && !string.IsNullOrEmpty(item.BillCode)) ? "" : $"【{item.BillCode}】") + ex.HandleResult.Message);
                        continue;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception always gets the bracketed bill code in front,
                        // whatever its message says.
                        errorcount++;
                        listErrorMsg.Add($"【{item.BillCode}】{ex.Message}");
                        continue;
                    }
                }
                // An empty BillInfos list leaves errorcount unchanged, so with the default it
                // gives an Info reply reporting 0 deleted.
                if (errorcount == 0)
                {
                    return ThrowBillResultOutput(MsgType.Info, string.Format("已有{0}张单据删除成功！", (bills.BillInfos.Count - errorcount).ToString()), listErrorMsg);
                }
                else
                {
                    return ThrowBillResultOutput(MsgType.Error, string.Format("已有{0}张单据删除成功，{1}张单据未删除成功，请确认后重试！", (bills.BillInfos.Count - errorcount).ToString(), errorcount.ToString()), listErrorMsg);
                }
            }
        }
        /// <summary>
        /// 生成质检单（拆分）
        /// </summary>
        /// <param name="generateBuyQCBillInput"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> GenerateBuyQCBill(GenerateBuyQCBillInput generateBuyQCBillInput)
        {
            // This list is returned as built only on the failure path below; otherwise it is
            // replaced by the service's own list.
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            // A null input, a null parameter list or an empty one all give a single Fail entry
            // instead of calling the service.
            if (generateBuyQCBillInput == null || generateBuyQCBillInput.GenQCBillParams == null || !generateBuyQCBillInput.GenQCBillParams.Any())
            {
                result.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "没有可供生成的单据！请重试！"
                });
                return result;
            }
            // The session's EID and UserName are written onto the caller's input, and IsAllDetail
            // is forced to true, before the service call. Any values the caller sent in those
            // fields are overwritten.
            var appService = base.IocResolver.Resolve<IBuyPQSendBillAppService>();
            generateBuyQCBillInput.UserId = SessionManager.EID;
            generateBuyQCBillInput.UserName = SessionManager.UserName;
            generateBuyQCBillInput.IsAllDetail = true;
            result = appService.GenerateBuyQCBill(generateBuyQCBillInput);
            // When Record is set, recording runs after the service call without looking at the
            // returned list. The input, now carrying the session user, becomes a hash object whose
            // billtype is set to BUY_QCBILL_VCHTYPE before SetGenPQBillRecord receives it.
            if (generateBuyQCBillInput.Record)
            {
                var genRecord = generateBuyQCBillInput.ToHashObject(false, true);
                genRecord["billtype"] = BillType.BUY_QCBILL_VCHTYPE;
                PublicAppService.SetGenPQBillRecord(genRecord);
            }

            return result;
        }

        /// <summary>
        /// Packs the reply type, the summary text and the per-bill message list into a
        /// BillResultOutput, with the list carried in MetaData.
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

    /// <summary>
    /// Report data source for this page; it keeps the current filters in queryParams and turns them
    /// into one stored-procedure call per Query.
    /// </summary>
    [Serializable]
    public class BuyPQSendListDataProvider : ReportMemoryDataSource<BuyPQSendListPageParam>
    {
        /// <summary>
        /// The connection string comes from the session through ConnectionUtils. Because
        /// queryParams.IsSkipFirstSearch is read here, queryParams must not be null.
        /// </summary>
        public BuyPQSendListDataProvider(BuyPQSendListPageParam queryParams) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch) { }

        protected override System.Data.DataTable Query()
        {
            // Each optional text filter is sent as an empty string when IsNullOrEmpty reports it
            // empty, so those parameters never carry null. AuditState and QCType are passed
            // unchanged.
            var parameters = new SqlDbParameters();
            parameters.Add("@datBeginDate", this.queryParams.StartDate.IsNullOrEmpty() ?"" : this.queryParams.StartDate);//送检日期
            parameters.Add("@datEndDate", this.queryParams.EndDate.IsNullOrEmpty() ? "" : this.queryParams.EndDate);//送检日期
            // The department-series value is read from UserInfoSetting.SID, not from
            // queryParams.SIDs.
            parameters.Add("@SIDs", UserInfoSetting.SID);//部门系列
            parameters.Add("@BIDs", this.queryParams.BIDs.IsNullOrEmpty() ? "" : this.queryParams.BIDs);//部门ID
            parameters.Add("@DIDs", this.queryParams.DIDs.IsNullOrEmpty() ? "" : this.queryParams.DIDs);//往来单位id
            parameters.Add("@EIDs", this.queryParams.EIDs.IsNullOrEmpty() ? "" : this.queryParams.EIDs);
            parameters.Add("@PIDs", this.queryParams.PIDs.IsNullOrEmpty() ? "" : this.queryParams.PIDs);//商品id
            parameters.Add("@BrandIDs", this.queryParams.BrandIDs.IsNullOrEmpty() ? "" : this.queryParams.BrandIDs);
            parameters.Add("@StockTypeIds", this.queryParams.StockTypeIds.IsNullOrEmpty() ? "" : this.queryParams.StockTypeIds);//仓库类型
            parameters.Add("@PTypeIDs", this.queryParams.PTypeIDs.IsNullOrEmpty() ? "" : this.queryParams.PTypeIDs);//商品分类
            parameters.Add("@Comment", this.queryParams.Comment.IsNullOrEmpty() ? "" : this.queryParams.Comment);// 备注
            parameters.Add("@Explain", this.queryParams.Explain.IsNullOrEmpty() ? "" : this.queryParams.Explain);//单据摘要
            parameters.Add("@strBuyOrderBillCode", this.queryParams.BuyOrderBillCode.IsNullOrEmpty() ? "" : this.queryParams.BuyOrderBillCode);//订单单号
            parameters.Add("@strBuySendBillCode", this.queryParams.BuySendBillCode.IsNullOrEmpty() ? "" : this.queryParams.BuySendBillCode);//送检单单号
            parameters.Add("@strBuyQCBillCode", this.queryParams.BuyQCBillCode.IsNullOrEmpty() ? "" : this.queryParams.BuyQCBillCode);//质检单单号
            parameters.Add("@DiyConditon", this.queryParams.DiyConditon.IsNullOrEmpty() ? "" : this.queryParams.DiyConditon);//自定义查询条件
            parameters.Add("@AuditState", this.queryParams.AuditState);//审核状态
            parameters.Add("@QCType", this.queryParams.QCType);//质检类型
            // The operator passed is always the session's EID, whatever OperatorID holds in the
            // parameters.
            parameters.Add("@intOPID", SessionManager.EID);//操作员ID
            // The connection is disposed as soon as QueryDataTable returns the filled DataTable.
            using (var con = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return CustomDapperExtensions.QueryDataTable(con, "WEB_BuySendReport", parameters, null, null, System.Data.CommandType.StoredProcedure);
            }
           
        }

        /// <summary>
        /// 查询参数赋值
        /// </summary>
        public override void SetQueryParams(BuyPQSendListPageParam argument)
        {
            // A null argument keeps the previous queryParams in place.
            if (argument == null) return;
            // The argument object itself becomes queryParams, so the date rewriting below also
            // changes the caller's object.
            this.queryParams = argument;

            if (!string.IsNullOrEmpty(queryParams.StartDate))
            {
                // Text that Convert.ToDateTime can parse is cut down to yyyy-MM-dd, which drops
                // any time part. Text it cannot parse throws FormatException here rather than in
                // Query.
                queryParams.StartDate =Convert.ToDateTime(queryParams.StartDate).ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(queryParams.EndDate))
            {
                queryParams.EndDate = Convert.ToDateTime(queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// 添加合计列
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These result columns are registered as summed columns before the base overload runs,
            // which is called with the user's IsUseDefineTextSum setting.
            items.Add("qty");
            items.Add("qcqty");
            items.Add("reachqty");
            items.Add("pqrejectqty");
            items.Add("floatqty");
            items.Add("qcfloatqty");
            items.Add("reachfloatqty");
            items.Add("pqrejectfloatqty");
            base.AddSummaryItems(items, true, false, Web.Config.UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "采购送检单查询";
        }
    }

    /// <summary>
    /// Filter set posted by the page, used as the controller's pageParams and as the provider's
    /// queryParams. IsSkipFirstSearch defaults to true and DiyConditon defaults to an empty string.
    /// </summary>
    [Serializable]
    public class BuyPQSendListPageParam : PageBaseParams
    {
        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 部门系列
        /// </summary>
        public string SIDs { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        public string EIDs { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DIDs { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string BIDs { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public string StockTypeIds { get; set; }

        /// <summary>
        /// 商品分类
        /// </summary>
        public string PTypeIDs { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public string PIDs { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandIDs { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 采购订单单号
        /// </summary>
        public string BuyOrderBillCode { get; set; }

        /// <summary>
        /// 采购送检单单号
        /// </summary>
        public string BuySendBillCode { get; set; }

        /// <summary>
        /// 采购质检单单号
        /// </summary>
        public string BuyQCBillCode { get; set; }

        /// <summary>
        /// 质检类别
        /// </summary>
        public int QCType { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        public string AuditState { get; set; }

        /// <summary>
        /// 启动时是否直接查询
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;

        /// <summary>
        /// 自定义条件
        /// </summary>
        public string DiyConditon { get; set; } = "";


    }

}
