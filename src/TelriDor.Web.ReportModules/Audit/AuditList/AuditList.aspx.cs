/*
 * Serves an audit-list page. A controller exposes web methods that audit, reverse-audit and
 * batch-pass bills, check audit state and assign new bill codes, while a paged data provider fills
 * the grid from a stored procedure. Initialize puts date defaults, settings flags and two data
 * providers, both built from pageParams, into the page context. For each page the provider's Query
 * clears and refills sumData, which DoSum and AddSummaryItems then read. The comma list of bill
 * types stored in sumData decides whether the total money is masked with asterisks.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Audit.AuditList
{
    /// <summary>
    /// 单据审核列表
    /// </summary>
    [NeedLogin]
    public class AuditList : ReportBaseController<AuditListPageParam>, IGridConfigColumns
    {
        /// <summary>
        /// 日志记录
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        /// <summary>
        /// 公共单据服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Adds the default date range, settings flags, the session employee id and the two data
        /// providers to the page context.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            // True only when the ProdcutClassify setting is the string "1" or "999"; any other
            // value, including null, gives false.
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
            // Both providers are built from the same pageParams; the list provider is the one
            // defined below and queries Web_QueryAuditList.
            Context["AuditListDataSource"] = new AuditListDataProvider(pageParams);
            Context["AuditingProcessDataSource"] = new AuditingProcessDataProvider(pageParams);
            Context["userid"] = SessionManager.EID;
        }

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="BillAuditPageParamInput"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Auditing)]
        public BillResultOutput BillAuditing(BillAuditPageParam BillAuditPageParamInput)
        {
            // Maps every outcome to a BillResultOutput instead of throwing. A non-null service
            // result is wrapped, a null result is logged and reported as a plain failure, and
            // exceptions are logged and turned into failures.
            try
            {
                var billhandleresult = new BillAuditService().AuditBill(BillAuditPageParamInput);
                if (billhandleresult != null)
                {
                    return new BillResultOutput(billhandleresult);
                }
                else
                {
                    Logger.Error($"单据审核失败，billcode：{BillAuditPageParamInput.BillCode}");
                    return BillResultOutput.Failed("单据审核失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // Kept before the general Exception catch, since C# rejects a specific catch
                // placed after a broader one. The exception's own HandleResult is returned, so the
                // caller gets the service's detailed outcome rather than a generic message.
                Logger.Error(BillAuditPageParamInput.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // The string returned by Logger.Error is appended after 异常ID： only when it is
                // non-empty; otherwise the reply is just the failure text.
                var error = Logger.Error($"单据审核异常，billcode：{BillAuditPageParamInput.BillCode}", ex);
                return BillResultOutput.Failed("单据审核失败！" + (!string.IsNullOrEmpty(error) ? "异常ID：" + error : string.Empty));
            }
        }
        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="BillAuditPageParamInput"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public BillResultOutput BillReverseAuditing(BillAuditPageParam BillAuditPageParamInput)
        {
            // Mirrors BillAuditing, but calls ReverseAuditing on the service and uses
            // reverse-audit messages; the same three outcomes apply.
            try
            {
                var billhandleresult = new BillAuditService().ReverseAuditing(BillAuditPageParamInput);
                if (billhandleresult != null)
                {
                    return new BillResultOutput(billhandleresult);
                }
                else
                {
                    Logger.Error($"单据反审核失败，billcode：{BillAuditPageParamInput.BillCode}");
                    return BillResultOutput.Failed("单据反审核失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(BillAuditPageParamInput.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var error = Logger.Error($"单据反审核异常，billcode：{BillAuditPageParamInput.BillCode}", ex);
                return BillResultOutput.Failed("单据反审核失败！" + (!string.IsNullOrEmpty(error) ? "异常ID：" + error : string.Empty));
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 批量审核单据
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Auditing)]
        public BillResultOutput BatchPassBill(BillBatchPassInfoDto bills, int errorcount = 0)
        {
            // Hands the whole batch to PassVchBatch, passing errorcount through unchanged and null
            // as the third argument, and returns its result as is.
            PassVchBatch passVchBatch = new PassVchBatch();
            return passVchBatch.BatchPass(bills, errorcount, null);
        }

        [WebMethod]
        public List<BillCodeDto> doGetNewBillCode(List<BillCodeDto> bills)
        {
            // newbills refers to the same list as bills, so each new code is written into the
            // caller's items in place and that same list is returned; a null list throws at
            // bills.Count.
            var newbills = bills;
            for (int i = 0; i < bills.Count; i++)
            {
                newbills[i].BillCode = PublicAppService.GetBillCode(bills[i]);
            }
            return newbills;
        }

        /// <summary>
        /// 检查单据是否审核通过
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsAuditPassed(BillAuditPageParam input)
        {
            using (IDbContext sp = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = @"SELECT  IfAudit FROM Bill_Auditing WHERE BillNumberID=@BillNumberId AND BillType=@BillType AND IsDel=0";
                var parms = new SqlDbParameters();
                parms.Add("@BillNumberId", input.BillNumberId);
                parms.Add("@BillType", input.BillType);
                // The parameters keep the id and type out of the SQL text. IfAudit is read as an
                // int, and only the value 1 counts as passed; any other value returns false.
                int isAuditPassed = sp.ExecuteScalar<int>(sql, parms);
                return isAuditPassed == 1 ? true : false;
            }
        }

        /// <summary>
        /// 获取所有审核通过的单据
        /// </summary>
        /// <param name="bills"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillInfoDetails> GetAuditPassBillInfo(List<BillInfoDetails> bills)
        {
            List<BillInfoDetails> temp = new List<BillInfoDetails>();
            using (IDbContext sp = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                // Ids and types are sent as two separate comma lists that f_split breaks apart in
                // SQL. For example, bills (5,11) and (8,45) give '5,8' and '11,45'.
                var billnumberid = string.Join(",", bills.Select(item => item.BillNumberId).ToList());
                var billtype = string.Join(",", bills.Select(item => item.BillType).ToList());

                parms.Add("@BillNumberId", billnumberid);
                parms.Add("@BillType", billtype);
                // The two IN filters are independent, so the query can also return a cross pair
                // such as (5,45) when such a row exists. Bill types in the NOT IN list are never
                // returned, and DISTINCT leaves at most one row per pair.
                string sql = @"SELECT DISTINCT BillNumberID,BillType FROM Bill_Auditing 
                        WHERE IsDel=0 AND IfAudit=1 AND BillType IN (SELECT a from dbo.f_split(@BillType,',')) AND BillNumberID IN (SELECT a from dbo.f_split(@BillNumberId,',')) AND BillType NOT IN(300,301,22,204,185,184) ";
                var lres = sp.Query<BillInfoDetails>(sql, parms).ToList();

                // Keeps only input bills whose id and type both match a returned row, which drops
                // any cross pair. An input pair listed twice is added twice, and the output
                // follows query-row order first, then input order.
                for (int i = 0; i < lres.Count; i++)
                {
                    for (int j = 0; j < bills.Count; j++)
                    {
                        if (lres[i].BillNumberId == bills[j].BillNumberId && lres[i].BillType == bills[j].BillType)
                        {
                            temp.Add(bills[j]);
                        }
                    }
                }
                return temp;
            }

        }

        /// <summary>
        /// Picks the permission identity from IsMenu, which defaults to true in AuditListPageParam;
        /// any non-menu use gets "NOT".
        /// </summary>
        public override string IdentityID()
        {
            if (pageParams.IsMenu)//我的单据审核
            {
                return "LIMIT_OWN_PENDING_AUDIT_LIST_SEARCH ";
            }
            else
            {
                return "NOT";
            }
        }

        /// <summary>
        /// Keyed on IsMenu like IdentityID; both branches share the title and differ only in
        /// PageID.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            if (pageParams.IsMenu)//我的单据审核
            {
                return new ReportPageInfo()
                {
                    PageID = "LIMIT_OWN_PENDING_AUDIT_LIST_SEARCH",
                    PageTitle = "我的待审核列表",
                };
            }
            else
            {
                return new ReportPageInfo()
                {
                    PageID = "NOT",
                    PageTitle = "我的待审核列表"
                };
            }
        }
    }


    /// <summary>
    /// 参数类
    /// </summary>
    [Serializable]
    public class AuditListPageParam : PageBaseParams
    {
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 员工IDS
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 部门IDS
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 出库仓库IDS
        /// </summary>
        public string KOutIDS { get; set; }
        /// <summary>
        /// 入库仓库IDS
        /// </summary>
        public string KInIDS { get; set; }
        /// <summary>
        /// 往来单位IDS
        /// </summary>
        public string DealBids { get; set; }
        /// <summary>
        /// 收款账户IDS
        /// </summary>
        public string BIDS { get; set; }
        /// <summary>
        /// 仓储类别IDS
        /// </summary>
        public string WIDs { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 标识是不是操作菜单
        /// </summary>
        public bool IsMenu { get; set; } = true;

    }


    /// <summary>
    /// 获取数据类
    /// </summary>
    [Serializable]
    public class AuditListDataProvider : ReportSpDataSource<AuditListPageParam>
    {
        /// <summary>
        /// Hands ConnectionUtils.GetSessionConnectionString, the query parameters and a true flag
        /// to ReportSpDataSource.
        /// </summary>
        public AuditListDataProvider(AuditListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        protected override DataTable Query(int first, int count)
        {
            using (IDbContext sp = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                // The operator comes from the session's EID, not from queryParams.OperatorID, so
                // the list is scoped to the logged-in employee.
                parms.Add("@OperatorID", SessionManager.EID);//操作员ID
                parms.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());//开始时间
                parms.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());//截至时间
                parms.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());//单据编号
                parms.Add("@BillType", queryParams.BillType.AsEmptyIfNull());//单据类型
                parms.Add("@MakerName", queryParams.MakerName.AsEmptyIfNull());//制单人
                parms.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());//员工
                parms.Add("@DIDS", queryParams.DIDs.AsEmptyIfNull());//部门
                parms.Add("@KOutIDS", queryParams.KOutIDS.AsEmptyIfNull());//出库仓库
                parms.Add("@KInIDS", queryParams.KInIDS.AsEmptyIfNull());//入库仓库
                parms.Add("@BIDS", queryParams.BIDS.AsEmptyIfNull());
                parms.Add("@DealBids", queryParams.DealBids.AsEmptyIfNull());//往来单位
                parms.Add("@WIDs", queryParams.WIDs.AsEmptyIfNull());//仓储分类
                // SID likewise comes from UserInfoSetting rather than queryParams.SID.
                parms.Add("@SID", TelriDor.Web.Config.UserInfoSetting.SID);
                parms.Add("@Comment", queryParams.Comment.AsEmptyIfNull());//摘要
                parms.Add("@Explain", queryParams.Explain.AsEmptyIfNull());//备注


                //分页
                if (count == 0) count = 1;
                // count is raised to at least 1 just above, so this division cannot be by zero.
                // The 1-based page number is ceil((first+1)/count): first 40 and count 20 give
                // 41/20 = 2.05, so page 3. Decimals are used because integer division would
                // truncate 41/20 to 2 before Math.Ceiling.
                parms.Add("@PageNo", Math.Ceiling(Convert.ToDecimal(first + 1) / Convert.ToDecimal(count)));
                parms.Add("@PageSize", count);
                // RowCount and the three sums are output parameters, filled by the procedure and
                // read back after it runs.
                parms.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
                parms.Add("@sum_totalqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                parms.Add("@sum_ntotalmoney", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                parms.Add("@sum_npreferencemoney", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

                // Page rows are read from the first returned table, and the sums from the first
                // row of the second.
                var ds = sp.ExecuteProcedureEx("Web_QueryAuditList", parms);
                var dt = ds[0];
                var sumds = ds[1];
                // Cleared on every query so totals from an earlier page or filter cannot linger.
                // It stays empty when the page has no rows, which is the case AddSummaryItems
                // answers with zeros.
                sumData.Clear();
                if (dt.Rows.Count > 0)
                {
                    //获取汇总
                    sumData.Add("sum_totalqty", sumds.Rows[0]["sum_totalqty"]);
                    sumData.Add("sum_ntotalmoney", sumds.Rows[0]["sum_ntotalmoney"]);
                    sumData.Add("sum_npreferencemoney", sumds.Rows[0]["sum_npreferencemoney"]);
                    //获取当前的单据类型
                    var billtypes = dt.Select().Select(row => row["billtype"].ToString()).ToList().Distinct().ToList();
                    sumData.Add("billtype", string.Join(",", billtypes.ToArray()));

                    base.SumDataAdd(sumData, sumds, true, false, UserConfigSetting.IsUseDefineTextSum);
                }

                //给总记录数赋值
                SetItemCount(parms.Get<int>("@RowCount"));
                return dt;
            }
        }

        /// <summary>
        /// Masks each row's ntotalmoney with **** for cost-price types when LIMIT_CHECKCOSTPRICE is
        /// off, sale-price types when LIMIT_CHECKSALEPRICE is off, and type 709 when
        /// LIMIT_CHECKPROCEDURESALARY is off. The table is changed in place and returned.
        /// </summary>
        public DataTable GetResultDataTable(DataTable dt)
        {
            var isLimitPrice = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE;
            var strs = "";
            foreach (DataRow dr in dt.Rows)
            {
                strs = dr["billtype"].ToString();
                // && binds tighter than ||, so this reads as (cost limit off and cost type) or
                // (sale limit off and sale type) or (salary limit off and 709). Unlike
                // AddSummaryItems, there is no exception for any EID here.
                if (!isLimitPrice && "301,34,6,161,17,21,9,14,201,202,204,57,703,704,705,706,711,712,802,803,807,809,810,205,185".Split(',').Contains(strs) || (!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE && IsContain("11,45,160,305,215,300,184", strs) || !TelriDor.Web.Config.LimitSetting.LIMIT_CHECKPROCEDURESALARY && IsContain("709", strs)))
                {
                    dr["ntotalmoney"] = "****";
                }
            }
            return dt;
        }

        /// <summary>
        /// 汇总数据
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // An empty sumData, as left by a page with no rows, yields zero for all three totals.
            if (sumData.Count > 0)
            {
                // bt holds the comma list of bill types stored by Query, or an empty string when
                // the key is absent.
                string bt = sumData.GetValue<string>("billtype", string.Empty);
                //单价和金额显示相关
                if (SessionManager.EID != 2)
                {
                    // IsContain checks whether any type on the page is in a masked list. For
                    // example, bt '6,11' with LIMIT_CHECKCOSTPRICE off matches 6 and masks the
                    // whole total. Only a session EID of 2 skips this check and always sees the
                    // real total.
                    if ((!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE && IsContain("301,34,6,161,17,21,9,14,201,202,204,57,703,704,705,706,711,712,802,803,807,809,810,205,185", bt)) || (!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE && IsContain("11,45,160,305,215,300,184", bt)) || (!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKPROCEDURESALARY && IsContain("709", bt)))
                    {
                        items.Add("ntotalmoney", "****");
                    }
                    else
                    {
                        items.Add("ntotalmoney", sumData["sum_ntotalmoney"]);
                    }
                }
                else
                {
                    items.Add("ntotalmoney", sumData["sum_ntotalmoney"]);
                }
                // Quantity and preference money are added unmasked in every branch.
                items.Add("totalqty", sumData["sum_totalqty"]);
                items.Add("npreferencemoney", sumData["sum_npreferencemoney"]);
                base.AddSummaryItems(items, sumData, true, false, UserConfigSetting.IsUseDefineTextSum);
            }
            else
            {
                items.Add("totalqty", 0);
                items.Add("ntotalmoney", 0);
                items.Add("npreferencemoney", 0);
            }
        }

        /// <summary>
        /// 是否包含
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool IsContain(string source, string target)
        {
            // Returns true when any comma item of target appears among the comma items of source,
            // so argument order matters: IsContain("11,45", "6,45") is true through 45. Items are
            // compared as exact strings, so "045" would not match "45", and a null target throws.
            var strs = target.Split(',');
            foreach (var str in strs)
            {
                if (source.Split(',').Contains(str))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 计算总数
        /// </summary>
        /// <param name="itemCount"></param>
        /// <returns></returns>
        protected override IHashObject DoSum(out int itemCount)
        {
            // Reads the count from the rowCount hash under intRowCount, defaulting to 0, and
            // returns the sumData last filled by Query.
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(AuditListPageParam argument)
        {
            // Copies the filter fields with nulls turned into empty strings. OperatorID, SID,
            // BillNumberID and IsMenu are not copied, and Query does not read them from
            // queryParams either.
            queryParams.BillCode = argument.BillCode.AsEmptyIfNull();
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            queryParams.BillType = argument.BillType.AsEmptyIfNull();
            queryParams.MakerName = argument.MakerName.AsEmptyIfNull();
            queryParams.EIDs = argument.EIDs.AsEmptyIfNull();
            queryParams.DIDs = argument.DIDs.AsEmptyIfNull();
            queryParams.KInIDS = argument.KInIDS.AsEmptyIfNull();
            queryParams.KOutIDS = argument.KOutIDS.AsEmptyIfNull();
            queryParams.BIDS = argument.BIDS.AsEmptyIfNull();
            queryParams.DealBids = argument.DealBids.AsEmptyIfNull();
            queryParams.WIDs = argument.WIDs.AsEmptyIfNull();
            queryParams.Comment = argument.Comment.AsEmptyIfNull();
            queryParams.Explain = argument.Explain.AsEmptyIfNull();
        }

        public override string reportName()
        {
            // Matches the title that GetPageInfo returns in both branches.
            return "我的待审核列表";
        }
    }
}
