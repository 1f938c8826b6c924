/*
 * Pages through the assembly and disassembly detail report. Query fetches one page from
 * Web_QueryPacketDetailList and stores the totals, the fee-column lists from the output parameters
 * and the total row count. AddSummaryItems, DoSum and ExpandColumns later read the sumData that
 * Query filled, so Query must run first. ExpandColumns turns the fee column names into one dynamic
 * column group. The page parameter class carries the filters. SetQueryParams copies only some of
 * them, so the date, goods and warehouse filters stay as they were given to the constructor.
 */
using TelriDor;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.PackAndDismant.Detail
{
    /// <summary>
    /// 组装拆卸统计报表
    /// </summary>
    [Serializable]
    public class PackAndDismantDetailDataProvider : ReportSpDataSource<PackAndDismantDetailPageParam>, IPagerDataColumnExpands
    {
        public PackAndDismantDetailDataProvider(PackAndDismantDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            this.IsFirstSkipQuery = false;
        }

        /// <summary>
        /// first is the zero-based offset of the first row and count is the page size. Both are
        /// turned into a one-based page number for the procedure.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            // Optional string filters go through AsEmptyIfNull, so the procedure receives an empty
            // string instead of null.
            parameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            parameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            // @SIDS is filled from UserInfoSetting.SID, not from the SID property of the
            // parameters.
            parameters.Add("@SIDS", UserInfoSetting.SID);
            parameters.Add("@PIDS", queryParams.PIDs.AsEmptyIfNull());
            parameters.Add("@parid", queryParams.Parid.AsEmptyIfNull());
            parameters.Add("@KOutIDS", queryParams.KOutID.AsEmptyIfNull());
            parameters.Add("@KInIDS", queryParams.KInID.AsEmptyIfNull());
            parameters.Add("@PCIDs", queryParams.PCIDs.AsEmptyIfNull());
            parameters.Add("@BrandID", queryParams.BrandIDs.AsEmptyIfNull());
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@makercode", queryParams.MakerCode.AsEmptyIfNull());
            parameters.Add("@makername", queryParams.MakerName.AsEmptyIfNull());
            parameters.Add("@isdraft", queryParams.IncludeDraft);
            parameters.Add("@ifredword", queryParams.IfRedWord);
            parameters.Add("@InOrOutType", queryParams.InOrOutType);
            parameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            // A count of zero becomes 1 so the division below has a nonzero divisor. Then PageNo
            // equals first+1 and PageSize is 1.
            if (count == 0)
            {
                count = 1;
            }
            // Example: first=40, count=20 gives ceil(41/20) = ceil(2.05) = 3, so page 3 covers
            // rows 41 to 60.
            parameters.Add("@PageNo", Math.Ceiling(Convert.ToDecimal(first + 1) / Convert.ToDecimal(count)));
            parameters.Add("@PageSize", count);
            // These three output strings start empty and are read back with parameters.Get once
            // the procedure has run.
            parameters.Add("@feecolums", "", DbType.String, ParameterDirection.Output);
            parameters.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output);
            parameters.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output);
            DataTable[] tables;
            using (var context = DbContextFactory.Create())
            {
                // The code expects at least two result tables: table 0 holds the rows of the page,
                // and table 1 holds the totals and the count in its first row.
                tables = context.ExecuteProcedureEx("Web_QueryPacketDetailList", parameters);
            }
            var dsTable = tables[0];
            var countTable = tables[1];
            // Clearing sumData stops totals from an earlier call from carrying over. If the page
            // has no rows, sumData stays empty and AddSummaryItems falls back to zeros.
            sumData.Clear();
            if (dsTable.Rows.Count > 0)
            {
                sumData.Add("sum_inmqty", countTable.Rows[0]["sum_inmqty"]);//入库数量
                sumData.Add("sum_inqty", countTable.Rows[0]["sum_inqty"]);//入库辅助数量
                sumData.Add("sum_incosttotal", countTable.Rows[0]["sum_incosttotal"]);//入库金额合计
                sumData.Add("sum_outmqty", countTable.Rows[0]["sum_outmqty"]);//出库数量
                sumData.Add("sum_outqty", countTable.Rows[0]["sum_outqty"]);//出库辅助数量
                sumData.Add("sum_outcosttotal", countTable.Rows[0]["sum_outcosttotal"]);//出库金额合计
                sumData.Add("sum_difftotal", countTable.Rows[0]["sum_difftotal"]);//入库差异金额合计
                sumData.Add("feecolums", parameters.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", parameters.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", parameters.Get<string>("@sumnamestr"));
                // The base helper copies further totals from countTable into sumData.
                SumDataAdd(sumData, countTable, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            // The item count is set from the count column even when the page is empty, so table 1
            // must always have a row.
            this.SetItemCount(Convert.ToInt32(countTable.Rows[0]["count"]));
            return dsTable;
        }

        /// <summary>
        /// With no stored totals, the seven fixed columns get zero. Otherwise the fixed totals are
        /// added, then one item per fee name, then a fee grand total.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("inmqty", sumData["sum_inmqty"]);
                items.Add("inqty", sumData["sum_inqty"]);
                items.Add("incosttotal", sumData["sum_incosttotal"]);
                items.Add("outmqty", sumData["sum_outmqty"]);
                items.Add("outqty", sumData["sum_outqty"]);
                items.Add("outcosttotal", sumData["sum_outcosttotal"]);
                items.Add("difftotal", sumData["sum_difftotal"]);
                // With the default empty string, Split gives a single empty entry, Any finds no
                // nonempty name, and the fee block is skipped.
                var names = sumData.GetValue<string>("sumnamestr", "")?.Split(',');
                if (names != null && names.Any(a => a != ""))
                {
                    // Names and sums are paired by index, so sumtotalstr must hold at least as
                    // many entries as sumnamestr. For example, FeeA,FeeB with 10.5,4 gives
                    // FeeA=10.5 and FeeB=4.
                    var sums = sumData.GetValue<string>("sumtotalstr", "").Split(',');
                    for (int i = 0; i < names.Length; i++)
                    {
                        items.Add(names[i], sums[i]);
                    }

                    if (sums.Length > 0)
                    {
                        // Each sum must parse as a decimal. In the example above, 10.5 + 4 gives a
                        // fee total of 14.5.
                        items.Add("费用合计", sums.Sum(a => decimal.Parse(a)));
                    }
                }
                // Adds the summary items that the base helper had copied into sumData during
                // Query.
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);

            }
            else
            {
                items.Add("inmqty", 0);
                items.Add("inqty", 0);
                items.Add("incosttotal", 0);
                items.Add("outmqty", 0);
                items.Add("outqty", 0);
                items.Add("outcosttotal", 0);
                items.Add("difftotal", 0);
            }
        }

        /// <summary>
        /// Returns the totals stored by the last Query. The item count is read from rowCount and
        /// falls back to 0 when intRowCount is missing.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        /// <summary>
        /// Copies only these seven fields onto the existing queryParams, so every other filter
        /// keeps the value it had when the provider was built.
        /// </summary>
        public override void SetQueryParams(PackAndDismantDetailPageParam arguemnt)
        {
            queryParams.BillCode = arguemnt.BillCode;
            queryParams.MakerCode = arguemnt.MakerCode;
            queryParams.MakerName = arguemnt.MakerName;
            queryParams.InOrOutType = arguemnt.InOrOutType;
            queryParams.IncludeDraft = arguemnt.IncludeDraft;
            queryParams.IfRedWord = arguemnt.IfRedWord;
            queryParams.OrderBy = arguemnt.OrderBy;
        }

        /// <summary>
        /// Splits the stored feecolums string into column names. If any entry is empty, including
        /// when the string itself is empty, no names are used at all.
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            var names = sumData.GetValue<string>("feecolums", "")?.Split(',');
            if (names == null || names.Any(a => a == ""))
            {
                names = new string[0];
            }

            // After one new entry is appended, every entry in the list, including any that were
            // already there, is named Customer and gets the fee names.
            list.Add(new ColumnExpandInfo());
            foreach (var item in list)
            {
                item.Name = "Customer";
                foreach (var name in names)
                {
                    // Each name is used unchanged as the caption and in lower case as the data
                    // field, so FeeA becomes caption FeeA and field feea.
                    item.Captions.Add(name);
                    item.DataFields.Add(name.ToLower());
                }
            }
        }

        public override string reportName()
        {
            return "组装拆卸统计";
        }
    }

    /// <summary>
    /// 组装拆卸统计报表
    /// </summary>
    [Serializable]
    public class PackAndDismantDetailPageParam : PageBaseParams
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 仓库权限
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public string PIDs { get; set; }

        /// <summary>
        /// 上级商品
        /// </summary>
        public string Parid { get; set; }

        /// <summary>
        /// 商品分类
        /// </summary>
        public string PCIDs { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandIDs { get; set; }

        /// <summary>
        /// 入库仓库
        /// </summary>
        public string KInID { get; set; }

        /// <summary>
        /// 出库仓库
        /// </summary>
        public string KOutID { get; set; }

        /// <summary>
        /// 进销类型 
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 单据
        /// </summary>
        public int IncludeDraft { get; set; }

        public string MakerCode { get; set; }

        public string MakerName { get; set; }

        /// <summary>
        /// 是否红字
        /// </summary>
        public bool IfRedWord { get; set; }

        /// <summary>
        /// 单据操作类型
        /// </summary>
        public int InOrOutType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

    }
}
