/*
 * Builds a customer's recent-sales detail report as a DataTable. Query first picks the newest N
 * retail and sale index rows for the customer ID in the page parameters. N comes from
 * SwitchSearchCount, and the ordering column comes from SearchRule. It then splits the hits by
 * bill type and, when IsShowDetail is 1, loads their line items with product, unit, stock, staff
 * and user-defined columns in one SQL statement. SetQueryParams replaces the parameters that Query
 * reads, so it must run before Query for new criteria to apply. Every other path yields an empty
 * table with no columns.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.CommonModules;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// Report data source over in-memory rows; the connection string comes from the session helper,
    /// and the base class receives the page parameters at construction.
    /// </summary>
    [Serializable]
    public class CustomerLatelySaleDetailProvider : ReportMemoryDataSource<CustomerLatelySaleDetailPageParam>
    {
        #region Constructor
        public CustomerLatelySaleDetailProvider(CustomerLatelySaleDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }
        #endregion

        #region 1. SetQueryParams
        public override void SetQueryParams(CustomerLatelySaleDetailPageParam argument)
        {
            // Overwrites the parameters held by the base class; Query reads them on each run, so a
            // later call changes the next result.
            this.queryParams = argument;
        }
        #endregion

        #region 2. Query
        protected override DataTable Query()
        {
            // One context serves both the column-list lookup and the bill queries, and it is
            // disposed when the method returns.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                #region 查询
                // SearchType 9999 short-circuits to an empty table without touching the bills.
                if (this.queryParams.SearchType != 9999)
                {
                    // Unmapped search types give 0, so Top 0 returns no rows and the method falls
                    // through to the empty-table branch.
                    int searchCount = SwitchSearchCount(this.queryParams.SearchType);
                    // Fetches two column lists from a SQL function; they are later pasted into the
                    // detail SELECT as raw text, so they must be valid column expressions for the
                    // INDEXDEFINE and DETAILDEFINE aliases.
                    var IndexUserDefineIsExist = context.QueryFirstOrDefault("select dbo.F_GetReportUserDefine('INDEXDEFINE',0) indexuserdefinecolumns,dbo.F_GetReportUserDefine('DETAILDEFINE',1) detailuserdefinecolumns");
                    // SearchRule 0 orders by bill date and any other value by post time; the
                    // chosen name is both selected and used in every ORDER BY.
                    string saixuan = this.queryParams.SearchRule == 0 ? nameof(CustomerLatelySaleDetailData.billdate) : nameof(CustomerLatelySaleDetailData.posttime);
                    // Each union leg takes its own newest N, and the outer Top N keeps the N
                    // newest of the combined set; for SearchType 2 that is up to 15 retail plus 15
                    // sale rows, trimmed to 15 overall.
                    string sales = $@"select Top {searchCount} BillNumberId,BillType,{saixuan} from(
                         select * from (select Top {searchCount} BillNumberId,BillType,{saixuan} from Bill_RetailIndex
                         where BillType=305 and RedWord=0 and Draft=0 and dealbid=@bid and IfYearBill =0 and IsIni=0
                         ORDER BY {saixuan} DESC) a
                         union all
                         select * from (select Top {searchCount} BillNumberId,BillType,{saixuan} from Bill_SaleIndex
                         where BillType in (11,160) and RedWord=0 and Draft=0 and dealbid=@bid and IfYearBill =0 and IsIni=0
                         ORDER BY {saixuan} DESC) b) a ORDER BY {saixuan} DESC";
                    var result = context.Query(sales, new { bid = this.queryParams.BID }).ToList();

                    #region 获取所有批过的单据号
                    if (result.Any())
                    {
                        // The rows are split into three ID sets by BillType so each detail leg
                        // only matches its own bill table; these are deferred LINQ queries,
                        // evaluated when joined into strings below.
                        var billInfoIds = result.Where(a => a.BillType == BillType.深淘退货单.ToInt()).Select(a => a.BillNumberId);
                        var saleBillInfoIds = result.Where(a => a.BillType == BillType.零售开票单.ToInt()).Select(a => a.BillNumberId);
                        var exchBillInfoIds = result.Where(a => a.BillType == BillType.商品兑换单.ToInt()).Select(a => a.BillNumberId);
                        #endregion

                        #region 取明细时1是否2否
                        if (this.queryParams.IsShowDetail == 1)
                        {
                            #region 构造SQL
                            // Placeholders {0} and {1} receive the user-defined column lists and
                            // {2} the ordering column. Gross profit is discount total minus cost,
                            // share fee and total fee with nulls as zero, e.g. 100 - 60 - 5 - 0 =
                            // 35; the exchange leg subtracts only cost and keeps lines with
                            // InOrOut = 1. Inner joins drop lines lacking a department, employee,
                            // stock, product or unit match.
                            string sql = @"select a.*,p.UserCode pusercode,p.FullName pfullname,pb.PBUserCode,pb.pbfullname,pb.pbtype,pb.pbstandard,
                             REPLACE(item.FullName,'я','/') ifullname,u.FullName munit,e.usercode eusercode,e.FullName efullname,d.usercode dusercode,d.FullName dfullname,k.usercode kusercode,k.FullName kfullname,{0},{1} from (
                             select a.ID,a.billnumberid,a.billtype,b.eid,b.did,a.kid KOutID,a.PID,b.DealBid,a.PBUserCodeID,a.ItemID,a.MUID,b.BillDate,b.Posttime,b.BillCode,a.GoodsNumber,a.ProduceDate,a.ValidDate,
                             a.mqty,a.qty,a.mprice,a.Total,a.Discount,a.mdiscountprice,a.DiscountTotal,a.tax,a.mtaxprice,a.TaxMoney,a.TaxTotal,a.InvoiceMoney,
                             isnull(a.discountTotal,0)-isnull(a.CostTotal,0)-ISNULL(a.sharefee,0)-ISNULL(a.TotalFee,0) grossprofittotal,
                             b.Explain,b.Comment,a.Remarks,a.isgift
                             from Bill_RetailBill a
                             inner join Bill_RetailIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType
                             where b.BillType=305 and b.billnumberid in (select a from dbo.f_split(@retailBillnumberIds,','))
                             union all
                             select a.ID,a.billnumberid,a.billtype,b.eid,b.did,a.kid KOutID,a.PID,b.DealBid,a.PBUserCodeID,a.ItemID,a.MUID,b.BillDate,b.Posttime,b.BillCode,a.GoodsNumber,a.ProduceDate,a.ValidDate,
                             a.mqty,a.qty,a.mprice,a.Total,a.Discount,a.mdiscountprice,a.DiscountTotal,a.tax,a.mtaxprice,a.TaxMoney,a.TaxTotal,a.InvoiceMoney,
                             isnull(a.discountTotal,0)-isnull(a.CostTotal,0)-ISNULL(a.sharefee,0)-ISNULL(a.TotalFee,0) grossprofittotal,
                             b.Explain,b.Comment,a.Remarks,a.isgift
                             from Bill_SaleBill a
                             inner join Bill_SaleIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType
                             where b.BillType=11 and b.billnumberid in (select a from dbo.f_split(@saleBillnumberIds,','))
                             union all
                             select a.ID,a.billnumberid,a.billtype,b.eid,b.did,a.kid KOutID,a.PID,b.DealBid,a.PBUserCodeID,a.ItemID,a.MUID,b.BillDate,b.Posttime,b.BillCode,a.GoodsNumber,a.ProduceDate,a.ValidDate,
                             a.mqty,a.qty,a.mprice,a.Total,a.Discount,a.mdiscountprice,a.DiscountTotal,a.tax,a.mtaxprice,a.TaxMoney,a.TaxTotal,a.InvoiceMoney,
                             isnull(a.discountTotal,0)-isnull(a.CostTotal,0) grossprofittotal,
                             b.Explain,b.Comment,a.Remarks,a.isgift
                             from Bill_SaleGoodsExchangeBill a
                             inner join Bill_SaleIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType
                             where b.BillType=160 and b.billnumberid in (select a from dbo.f_split(@exchBillnumberIds,',')) and a.InOrOut=1) a
                         inner join Bas_Department d on a.DID=d.DID
                         inner join Bas_Employee e on a.EID=e.EID 
                         inner join Bas_Stock k on a.KOutID=k.KID
                         inner join Bas_Ptype p on a.PID=p.PID
                         LEFT JOIN Bas_PType_PBUsercode pb ON a.PID=pb.PID AND a.DealBID=pb.BID AND a.PBUserCodeID=pb._ID
                         left join Bas_PType_Item item on a.ItemID=item.ItemID
                         inner join Bas_PType_Unit u on a.MUID=u.UId
                         LEFT join V_BillIndexUserDefineTable INDEXDEFINE on  a.BillNumberId=INDEXDEFINE.billnumberid AND a.BillType=INDEXDEFINE.BillType
                         LEFT JOIN V_BillDetailUserDefineTable DETAILDEFINE ON a.BillNumberId=DETAILDEFINE.billnumberid AND a.BillType=DETAILDEFINE.BillType AND a.ID=DETAILDEFINE.ID 
                         order by a.{2} DESC,a.billnumberid,a.billtype";

                            // string.Format works here because the SQL text contains no braces
                            // other than the three placeholders; adding a literal brace would
                            // require doubling it.
                            sql = string.Format(sql, IndexUserDefineIsExist.indexuserdefinecolumns, IndexUserDefineIsExist.detailuserdefinecolumns, saixuan);
                            #endregion
                            // IDs go in as comma-joined strings that dbo.f_split expands inside
                            // each IN clause, e.g. "12,15" for two retail bills.
                            var temp_dv = context.Query<CustomerLatelySaleDetailData>(sql, new
                            {
                                retailBillnumberIds = string.Join(",", billInfoIds),
                                saleBillnumberIds = string.Join(",", saleBillInfoIds),
                                exchBillnumberIds = string.Join(",", exchBillInfoIds)
                            }).ToList();

                            // Converts the typed rows to a DataTable whose columns follow
                            // CustomerLatelySaleDetailData.
                            return temp_dv.ToDataTable();
                        }
                        else
                        {
                            // Without details requested, the header hits are discarded and an
                            // empty table is returned.
                            return new DataTable();
                        }
                        #endregion
                    }
                    else
                    {
                        return new DataTable();
                    }

                }
                else
                {
                    return new DataTable();
                }
                #endregion
            }
        }

        /// <summary>
        /// Maps search type 0, 1, 2 or 3 to 5, 10, 15 or 20 bills; anything else maps to 0.
        /// </summary>
        private int SwitchSearchCount(int searchType)
        {
            switch (searchType)
            {
                case 0:
                    return 5;
                case 1:
                    return 10;
                case 2:
                    return 15;
                case 3:
                    return 20;
                default:
                    return 0;
            }
        }
        #endregion

        #region 3. ReportName
        /// <summary>
        /// Returns the fixed report title as written.
        /// </summary>
        public override string reportName()
        {
            return "客户最近销售分析明细";
        }
        #endregion
    }
}
