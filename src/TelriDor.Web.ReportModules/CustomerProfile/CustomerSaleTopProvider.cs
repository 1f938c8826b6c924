/*
 * Builds the customer profile top-selling products table for one customer. Query uses two switch
 * helpers to turn SearchType into a TOP count and SearchRule into a sort column. It runs one SQL
 * statement that nets sales, returns and exchanges per product, then computes each row's share of
 * the listed totals as percentage strings. The resulting list becomes the DataTable this memory
 * data source serves. SetQueryParams replaces the parameters that Query reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// 客户画像销售商品TOP 数据提供者
    /// </summary>
    [Serializable]
    public class CustomerSaleTopProvider : ReportMemoryDataSource<CustomerSaleTopPageParam>
    {
        /// <summary>
        /// 数据提供者初始化
        /// </summary>
        /// <param name="queryParams"></param>
        public CustomerSaleTopProvider(CustomerSaleTopPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(CustomerSaleTopPageParam argument)
        {
            // Query reads BID, SearchType and SearchRule from this object, so a replacement
            // changes the next result.
            queryParams = argument;
        }

        /// <summary>
        /// 查询 销售商品TOP数据
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
            // Resolves a context factory through IocInstance with an empty name rather than using
            // the base DbContextFactory. The context is disposed on both return paths.
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // SearchType 9999 skips the query and returns an empty DataTable with no columns.
                if (queryParams.SearchType != 9999)
                {
                    //TOP数量
                    int SearchTypeCount = SwitchSearchCount(queryParams.SearchType);
                    //排序规则
                    string SearchTypeOrder = SwitchSearchOrder(queryParams.SearchRule);

                    // Both interpolated values come only from the two switch helpers, so the text
                    // can only be TOP 5, 10, 15, 20 or 0 plus one of five fixed column names. The
                    // union takes retail sales (305), retail returns (215), sales (11), sale
                    // returns (45) and exchange bills (160). It keeps non-red, non-draft,
                    // non-year, non-initial bills for customer @bid whose product is in
                    // F_GetManDetailPType(@eid). Return rows, and exchange rows with InOrOut 0,
                    // are negated so each PID sums to a net figure before naming from Bas_Ptype
                    // and sorting descending.
                    string sql = $"select TOP {SearchTypeCount} p.UserCode pusercode,p.FullName pfullname,a.* from(\r\n" +
                    $"                         select a.PID,SUM(a.Qty) qty,SUM(a.Total) Total,SUM(a.discounttotal) discounttotal,SUM(a.taxtotal) taxtotal,SUM(a.grossprofittotal) grossprofittotal from \r\n" +
                    $"                         (select a.PID,a.Qty,a.Total,a.discounttotal,a.taxtotal,(isnull(a.discountTotal,0)-isnull(a.CostTotal,0)-ISNULL(a.sharefee,0)-ISNULL(a.TotalFee,0)) grossprofittotal from Bill_RetailBill a\r\n" +
                    $"                         inner join Bill_RetailIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType\r\n" +
                    $"                         where b.BillType=305 and b.RedWord=0 and b.Draft=0 and b.dealbid=@bid and b.IfYearBill =0 and b.IsIni=0 and exists (select 1 from F_GetManDetailPType(@eid) mp where mp.pid = a.PID)\r\n" +
                    $"                         union all\r\n" +
                    $"                         select a.PID,-a.Qty,-a.Total,-a.discounttotal,-a.taxtotal,-(isnull(a.discountTotal,0)-isnull(a.CostTotal,0)) grossprofittotal from Bill_RetailBackBill a\r\n" +
                    $"                         inner join Bill_RetailIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType\r\n" +
                    $"                         where b.BillType=215 and b.RedWord=0 and b.Draft=0 and b.dealbid=@bid and b.IfYearBill =0 and b.IsIni=0 and exists (select 1 from F_GetManDetailPType(@eid) mp where mp.pid = a.PID)\r\n" +
                    $"                         union all\r\n" +
                    $"                         select a.PID,a.Qty,a.Total,a.discounttotal,a.taxtotal,(isnull(a.discountTotal,0)-isnull(a.CostTotal,0)-ISNULL(a.sharefee,0)-ISNULL(a.TotalFee,0)) grossprofittotal from Bill_SaleBill a\r\n" +
                    $"                         inner join Bill_SaleIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType\r\n" +
                    $"                         where b.BillType=11 and b.RedWord=0 and b.Draft=0 and b.dealbid=@bid and b.IfYearBill =0 and b.IsIni=0 and exists (select 1 from F_GetManDetailPType(@eid) mp where mp.pid = a.PID)\r\n" +
                    $"                         union all\r\n" +
                    $"                         select a.PID,-a.Qty,-a.Total,-a.discounttotal,-a.taxtotal,-(isnull(a.discountTotal,0)-isnull(a.CostTotal,0)) grossprofittotal from Bill_SaleBackBill a\r\n" +
                    $"                         inner join Bill_SaleIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType\r\n" +
                    $"                         where b.BillType=45 and b.RedWord=0 and b.Draft=0 and b.dealbid=@bid and b.IfYearBill =0 and b.IsIni=0 and exists (select 1 from F_GetManDetailPType(@eid) mp where mp.pid = a.PID)\r\n" +
                    $"                         union all\r\n" +
                    $"                         select a.PID,case when InOrOut=0 then -a.Qty else a.Qty end Qty,case when InOrOut=0 then -a.Total else a.Total end Total,case when InOrOut=0 then -a.discounttotal else a.discounttotal end discounttotal,case when InOrOut=0 then -a.taxtotal else a.taxtotal end taxtotal,case when InOrOut=0 then (-(isnull(a.discountTotal,0)-isnull(a.CostTotal,0))) else ((isnull(a.discountTotal,0)-isnull(a.CostTotal,0))) end grossprofittotal from Bill_SaleGoodsExchangeBill a\r\n" +
                    $"                         inner join Bill_SaleIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType\r\n" +
                    $"                         where b.BillType =160 and b.RedWord=0 and b.Draft=0 and b.dealbid=@bid and b.IfYearBill =0 and b.IsIni=0 and exists (select 1 from F_GetManDetailPType(@eid) mp where mp.pid = a.PID)) a\r\n" +
                    $"                         Group by a.PID) a\r\n" +
                    $"                         inner join Bas_Ptype p on a.PID=p.PID\r\n" +
                    $"                         Order by a.{SearchTypeOrder} Desc";

                    // @eid is the session operator, not the EID in the page params, and @bid is
                    // the customer. An unknown SearchType gives TOP 0 and therefore an empty list.
                    List<CustomerSaleTopBillData> saleTopBillList = ctx.Query<CustomerSaleTopBillData>(sql, new { bid = queryParams.BID, eid = SessionManager.EID }).ToList();

                    // The totals cover only the rows returned, so each share is a share of the top
                    // list, not of the customer's whole sales.
                    decimal allqty = saleTopBillList.Sum(a => a.qty);
                    decimal alltotal = saleTopBillList.Sum(a => a.total);
                    decimal alldiscounttotal = saleTopBillList.Sum(a => a.discounttotal);
                    decimal alltaxtotal = saleTopBillList.Sum(a => a.taxtotal);
                    decimal allgrossprofittotal = saleTopBillList.Sum(a => a.grossprofittotal);

                    //百分比
                    decimal qtyproportion = 0;
                    decimal totalproportion = 0;
                    decimal discounttotalproportion = 0;
                    decimal taxtotalproportion = 0;
                    decimal grossprofittotalproportion = 0;
                    //百分比计算规则为 在最后一个的时候 总数量100-已经计算出来的 目的为了体现100%
                    for (Int32 i = 0; i < saleTopBillList.Count; i++)
                    {
                        CustomerSaleTopBillData saleTopBill = saleTopBillList[i];
                        // The last row takes 100 minus the running sum, so each column adds up to
                        // exactly 100%. For example, with three equal quantities where
                        // ToPercentage gives 33.33 for the first two, the last row gets 100 −
                        // 66.66 = 33.34%. A single row gets 100%. A column whose total is zero
                        // gives 0 to the earlier rows and 100% to the last row.
                        if (i == saleTopBillList.Count - 1)
                        {
                            saleTopBill.qtyproportion = Convert.ToString(100 - qtyproportion) + "%";
                            saleTopBill.totalproportion = Convert.ToString(100 - totalproportion) + "%";
                            saleTopBill.discounttotalproportion = Convert.ToString(100 - discounttotalproportion) + "%";
                            saleTopBill.taxtotalproportion = Convert.ToString(100 - taxtotalproportion) + "%";
                            saleTopBill.grossprofittotalproportion = Convert.ToString(100 - grossprofittotalproportion) + "%";
                        }
                        else
                        {
                            //销售占比保留2位数
                            decimal _qtyproportion = allqty == 0 ? 0 : (saleTopBill.qty / allqty * 100).ToPercentage();
                            // Each zero check stops decimal division by a zero total from
                            // throwing; in that case the row's share is 0.
                            decimal _totalproportion = alltotal == 0 ? 0 : (saleTopBill.total / alltotal * 100).ToPercentage();
                            decimal _discounttotalproportion = alldiscounttotal == 0 ? 0 : (saleTopBill.discounttotal / alldiscounttotal * 100).ToPercentage();
                            decimal _taxtotalproportion = alltaxtotal == 0 ? 0 : (saleTopBill.taxtotal / alltaxtotal * 100).ToPercentage();
                            decimal _grossprofittotalproportion = allgrossprofittotal == 0 ? 0 : (saleTopBill.grossprofittotal / allgrossprofittotal * 100).ToPercentage();

                            // The running sums hold values after ToPercentage, so the last row's
                            // remainder matches what the earlier rows display.
                            qtyproportion += _qtyproportion;
                            totalproportion += _totalproportion;
                            discounttotalproportion += _discounttotalproportion;
                            taxtotalproportion += _taxtotalproportion;
                            grossprofittotalproportion += _grossprofittotalproportion;

                            // Shares are stored as text with a % suffix. Convert.ToString formats
                            // the decimal using the current culture.
                            saleTopBill.qtyproportion = Convert.ToString(_qtyproportion) + "%";
                            saleTopBill.totalproportion = Convert.ToString(_totalproportion) + "%";
                            saleTopBill.discounttotalproportion = Convert.ToString(_discounttotalproportion) + "%";
                            saleTopBill.taxtotalproportion = Convert.ToString(_taxtotalproportion) + "%";
                            saleTopBill.grossprofittotalproportion = Convert.ToString(_grossprofittotalproportion) + "%";
                        }
                    }
                    // ToDataTable turns the list, even an empty one, into the table that the data
                    // source returns.
                    return saleTopBillList.ToDataTable();
                }
                return new DataTable();
            }
        }

        /// <summary>
        /// 切换查询商品数量
        /// </summary>
        /// <param name="searchType"></param>
        /// <returns></returns>
        private Int32 SwitchSearchCount(Int32 searchType)
        {
            // Maps the chart's TOP option to a row count: 0 gives 5, 1 gives 10, 2 gives 15 and 3
            // gives 20.
            switch (searchType)
            {
                //前五
                case 0:
                    return 5;
                //前十
                case 1:
                    return 10;
                //前十五
                case 2:
                    return 15;
                //前二十
                case 3:
                    return 20;
                // Any other value gives 0, which becomes TOP 0 and returns no rows.
                default: return 0;
            }
        }

        /// <summary>
        /// 切换查询排序方式
        /// </summary>
        /// <param name="searchType"></param>
        /// <returns></returns>
        private String SwitchSearchOrder(Int32 searchType)
        {
            // Maps SearchRule to a column of the grouped subquery for ORDER BY: 0 is amount, 1 is
            // tax, 2 is quantity and 3 is gross profit.
            switch (searchType)
            {
                //金额
                case 0:
                    return "Total";
                //税额
                case 1:
                    return "TaxTotal";
                //数量
                case 2:
                    return "Qty";
                //毛利
                case 3:
                    return "GrossProfitTotal";
                // Rule 4 sorts by discount total, which the param comments describe as the untaxed
                // amount.
                case 4:
                    return "DiscountTotal";
                // Unknown rules fall back to sorting by total amount.
                default: return "Total";
            }
        }

        /// <summary>
        /// 报表名称
        /// </summary>
        /// <returns></returns>
        public override string reportName()
        {
            return "客户画像-销售商品TOP";
        }
    }

    /// <summary>
    /// 客户画像销售商品TOP 查询条件对象
    /// </summary>
    [Serializable]
    public class CustomerSaleTopPageParam : PageBaseParams
    {
        /// <summary>
        /// 客户
        /// </summary>
        public Int32 BID { get; set; }
        /// <summary>
        /// 图形格式
        /// </summary>
        public Int32 ChartStyle { get; set; }

        /// <summary>
        /// TOP数量
        /// 0 前五
        /// 1 前十
        /// 2 前十五
        /// 3 前二十
        /// </summary>
        public Int32 SearchType { get; set; }

        /// <summary>
        /// 排序方式
        /// 0 金额降序
        /// 1 税额降序
        /// 2 数量降序
        /// 3 毛利降序
        /// 4 未税金额降序
        /// </summary>
        public Int32 SearchRule { get; set; }
        /// <summary>
        /// 经办人ID
        /// </summary>
        public Int32 EID { get; set; }
        /// <summary>
        /// 不显示的图形下标
        /// </summary>
        public String NotChartSelect { get; set; } = "";
    }
}
