/*
 * Feeds the paged bill audit list grid from the Web_QueryBillAuditList stored procedure and builds
 * its summary row. Query sends the current user, the session SID and the filters held in
 * queryParams, and turns first/count into a page number. It reads back the total row count and
 * three sums, then stores the sums and the page's distinct bill types in sumData. AddSummaryItems
 * later reads sumData to show or mask the money total. GetResultDataTable masks per-row amounts
 * using the same permission rules. SetQueryParams refreshes the filters between queries.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;

namespace TelriDor.Web.ReportModules.Audit.BillAuditList
{
    /// <summary>
    /// 单据审核列表数据源
    /// </summary>
    [Serializable]
    public class BillAuditListDataProvider : ReportSpDataSource<BillAuditListPageParam>
    {
        public BillAuditListDataProvider(BillAuditListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        { }
        protected override DataTable Query(int first, int count)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
                parameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
                parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
                parameters.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
                parameters.Add("@MakerName", queryParams.MakerName.AsEmptyIfNull());
                parameters.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
                parameters.Add("@DIDS", queryParams.DIDs.AsEmptyIfNull());
                parameters.Add("@KOutIDS", queryParams.KOutIDS.AsEmptyIfNull());
                parameters.Add("@KInIDS", queryParams.KInIDS.AsEmptyIfNull());
                parameters.Add("@BIDS", queryParams.BIDS.AsEmptyIfNull());
                parameters.Add("@DealBids", queryParams.DealBids.AsEmptyIfNull());
                parameters.Add("@WIDs", queryParams.WIDs.AsEmptyIfNull());
                parameters.Add("@SID", UserInfoSetting.SID);
                parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
                parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
                parameters.Add("@IsDraft", queryParams.IsDraft);
                parameters.Add("@IsPass", queryParams.IsPass);
                parameters.Add("@Audit", queryParams.Audit);
                parameters.Add("@BillStartDate", queryParams.BillStartDate);
                parameters.Add("@BillEndDate", queryParams.BillEndDate);
                parameters.Add("@Status", queryParams.Status);

                // A zero page size is raised to 1 so the page-number division below never divides
                // by zero.
                if (count == 0)
                {
                    count = 1;
                }
                // Converts a zero-based row offset into a one-based page number. first 0 with
                // count 20 gives ceil(1/20)=1, and first 40 with count 20 gives ceil(41/20)=3.
                // first 45 also gives 3, so an offset maps to the page that contains it.
                parameters.Add("@PageNo", Math.Ceiling((decimal)(first + 1) / count));
                parameters.Add("@PageSize", count);
                // These output parameters are read after execution. The three sums use decimal
                // precision 28 and scale 8.
                parameters.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@sum_totalqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                parameters.Add("@sum_ntotalmoney", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                parameters.Add("@sum_npreferencemoney", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                parameters.Add("@diyconditon", queryParams.DiyConditon);
                DataTable[] dts = db.ExecuteProcedureEx("Web_QueryBillAuditList", parameters, commandType: System.Data.CommandType.StoredProcedure);
                // The procedure returns the page rows as the first table and the totals as the
                // second.
                DataTable dt = dts[0];
                DataTable dtSum = dts[1];
                // Cleared on every query so totals from an earlier filter do not survive when the
                // new result is empty.
                sumData.Clear();
                // Totals and bill types are recorded only when the page has rows. Otherwise
                // sumData stays empty and AddSummaryItems shows zeros.
                if (dt.Rows.Count > 0)
                {
                    sumData.Add("sum_totalqty", dtSum.Rows[0]["sum_totalqty"]);
                    sumData.Add("sum_ntotalmoney", dtSum.Rows[0]["sum_ntotalmoney"]);
                    sumData.Add("sum_npreferencemoney", dtSum.Rows[0]["sum_npreferencemoney"]);
                    // The distinct bill types of the returned page, comma-joined, let
                    // AddSummaryItems decide whether the money total must be masked.
                    var billTypeList = dt.Select().Select(row => row["billtype"].ToString()).ToList().Distinct().ToList();
                    sumData.Add("billtype", string.Join(",", billTypeList.ToArray()));
                    base.SumDataAdd(sumData, dtSum, true, false, UserConfigSetting.IsUseDefineTextSum);
                }
                // The grid's item count comes from the @RowCount output parameter, which is the
                // total across all pages.
                SetItemCount(parameters.Get<int>("@RowCount"));
                return dt;
            }

        }
        /// <summary>
        /// 获取结果DataTable，初了返回结果集
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable GetResultDataTable(DataTable dt)
        {
            // Cost-price permission flag. When it is false, rows whose bill type is in the cost
            // list below have their amount masked.
            var show = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE;//谅价格
            string min = "";
            foreach (DataRow row in dt.Rows)
            {
                // The current row's bill type as text. It is compared by exact match against the
                // listed codes.
                min = row["billtype"].ToString();
                //不查看成本价时隐藏的单据 301（差异单）   34(其他入库)   6（初始化库存录入）  161（拆零入库） 17（销售退货）  21（采购入库） 9（期初入库）  14（盘盈入库）  201（组装入库） 202（组装出库）
                //204（移仓库）   57（委外加工）
                //703（采购订单拆单入库） 704（物料清单） 705_706_711_712组装相关的
                //自定义单据802、803、807、809、810
                //205(组装换号单)
                //185(其他出入库调拨单已审核的)
                if (!show && "301,34,6,161,17,21,9,14,201,202,204,57,703,704,705,706,711,712,802,803,807,809,810,205,185".Split(',').Contains(min))//
                {
                    row["ntotalmoney"] = "****";
                }

                // && binds tighter than ||, so this reads as (no sale-price right and the type is
                // in the sale list) or (no procedure-salary right and the type is 709). For
                // example, type 45 is masked without the sale-price right, and 709 only without
                // the procedure-salary right.
                if (!LimitSetting.LIMIT_CHECKSALEPRICE && IsContain("11,45,160,305,215,300,184", min) || !LimitSetting.LIMIT_CHECKPROCEDURESALARY && IsContain("709", min))
                {
                    row["ntotalmoney"] = "****";
                }
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // An empty sumData means Query found no rows, so all three totals are shown as 0.
            if (sumData.Count > 0)
            {
                var billtype = sumData.GetValue<string>("billtype", string.Empty);
                // Session EID 2 skips the permission checks below and always gets the real money
                // total.
                if (SessionManager.EID != 2)
                {
                    //不查看成本价时隐藏的单据 301（差异单）   34(其他入库)   6（初始化库存录入）  161（拆零入库） 17（销售退货） 
                    //21（采购入库） 9（期初入库）  14（盘盈入库）  201（组装入库） 202（组装出库）  204（移仓库）   57（委外加工）
                    //703（采购订单拆单入库） 704（物料清单） 705_706_711_712组装相关的
                    //自定义单据802、803、807、809、810
                    //205(组装换号单)
                    //185(其他出入库调拨单已审核的)
                    if ((!LimitSetting.LIMIT_CHECKCOSTPRICE && IsContain("301,34,6,161,17,21,9,14,201,202,204,57,703,704,705,706,711,712,802,803,807,809,810,205,185", billtype)) || (!LimitSetting.LIMIT_CHECKSALEPRICE && IsContain("11,45,160,305,215,300,184", billtype) || !LimitSetting.LIMIT_CHECKPROCEDURESALARY && IsContain("709", billtype)))
                    {
                        // The total is masked when any bill type on the current page falls in a
                        // group the user lacks rights for. One such bill hides the money total for
                        // the whole page.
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
                // Quantity and preferential-amount totals are added unmasked in every case.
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
        /// Splits both comma lists and returns true as soon as any target entry exactly equals a
        /// source entry. IsContain("11,45,160", "45,999") is true, while "4" would not match "45".
        /// </summary>
        public bool IsContain(string source, string target)
        {
            string[] sourcearr = source.Split(',');
            foreach (var item in target.Split(','))
            {
                if (sourcearr.Contains(item))
                {
                    return true;
                }
            }
            return false;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The count is read from the rowCount entry "intRowCount" and falls back to 0. The
            // sums returned are those gathered by the last Query call.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override void SetQueryParams(BillAuditListPageParam argument)
        {
            // String filters are normalized with AsEmptyIfNull. The numeric and flag values below
            // are copied as is.
            queryParams.BillCode = argument.BillCode.AsEmptyIfNull();
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            queryParams.BillStartDate = argument.BillStartDate.AsEmptyIfNull();
            queryParams.BillEndDate = argument.BillEndDate.AsEmptyIfNull();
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

            queryParams.IsPass = argument.IsPass;
            queryParams.IsDraft = argument.IsDraft;
            queryParams.Audit = argument.Audit;
            queryParams.Status = argument.Status;
            queryParams.DiyConditon = argument.DiyConditon;


        }

        public override string reportName()
        {
            return "单据审核列表";
        }
    }
}
