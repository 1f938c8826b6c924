/*
 * Builds the in-memory table for a report of one customer's most recent sales bills. Query first
 * picks the newest N bill ids for the customer (queryParams.BID) from the retail index and the
 * sale index. N comes from SwitchSearchCount, and the ordering column comes from SearchRule. A
 * second query then totals each chosen bill's lines, payments and gross profit and adds header,
 * department, employee, stock and user-defined columns. SetQueryParams replaces the parameters
 * that Query reads, so new settings apply only to Query calls made after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// 客户最近销售分析整单数据源
    /// </summary>
    [Serializable]
    public class CustomerLatelySaleBillProvider : Core.DataProviderQuery.ReportMemoryDataSource<CustomerLatelySaleBillPageParam>
    {
        /// <summary>
        /// Hands the base class the session connection-string getter, the initial parameters and
        /// false; Query itself opens its own connection through the IoC factory.
        /// </summary>
        public CustomerLatelySaleBillProvider(CustomerLatelySaleBillPageParam queryParams) : base(DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        { }
        /// <summary>
        /// Overwrites the stored parameters outright; Query reads SearchType, SearchRule, BID and
        /// IsShowDetail from this field on its next run.
        /// </summary>
        public override void SetQueryParams(CustomerLatelySaleBillPageParam argument)
        {
            this.queryParams = argument;
        }
        protected override DataTable Query()
        {
            // The connection is disposed when the using block ends, on every return path below.
            using (var conn = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                // A SearchType of 9999 skips all querying and falls through to the empty table at
                // the end.
                if (queryParams.SearchType != 9999)
                {
                    // Returns one dynamic row holding SQL column-list fragments; the
                    // indexuserdefinecolumns fragment is spliced as raw text into the summary
                    // query's select list.
                    var definedcolumns = conn.QueryFirstOrDefault(@"select dbo.F_GetReportUserDefine('INDEXDEFINE',0) indexuserdefinecolumns,dbo.F_GetReportUserDefine('DETAILDEFINE',1) detailuserdefinecolumns");
                    // Unmapped search types give 0, which becomes TOP 0; no rows come back, so the
                    // Any check fails and an empty table is returned.
                    var searchCount = SwitchSearchCount(queryParams.SearchType);
                    // Despite its name, this holds the column name used for TOP selection and
                    // ordering: SearchRule 0 orders by BillDate, and any other value orders by
                    // Posttime.
                    var billtype = queryParams.SearchRule == 0 ? "BillDate" : "Posttime";
                    // Each side takes its own newest N rows before the union, and the outer TOP N
                    // keeps the newest N overall. For example, with N=5, 3 retail bills and 8 sale
                    // bills, the inner selects give 3 and 5 rows, and the outer select keeps the
                    // newest 5 of those 8.
                    string Sql = $@"select Top {searchCount} BillNumberId,BillType,{billtype} from(
                         select * from (select Top {searchCount} BillNumberId,BillType,{billtype} from Bill_RetailIndex
                         where BillType=305 and RedWord=0 and Draft=0 and dealbid=@bid and IfYearBill =0 and IsIni=0
                         ORDER BY {billtype} DESC) a
                         union all
                         select * from (select Top {searchCount} BillNumberId,BillType,{billtype} from Bill_SaleIndex
                         where BillType in (11,160) and RedWord=0 and Draft=0 and dealbid=@bid and IfYearBill =0 and IsIni=0
                         ORDER BY {billtype} DESC) b) a ORDER BY {billtype} DESC";
                    // The customer id is bound as the @bid parameter, while searchCount and the
                    // column name are interpolated into the SQL text.
                    List<dynamic> searchresult = conn.Query(Sql, new { bid=queryParams.BID}).ToList();
                    if (searchresult.Any())
                    {                        
                        // Splits the chosen ids into three lists by BillType enum value, one for
                        // each branch of the summary query's union.
                        var retailBillnumberIds = searchresult.Where(a => a.BillType == BillType.分销零售单.ToInt()).Select(a => a.BillNumberId);
                        var saleBillnumberIds = searchresult.Where(a => a.BillType == BillType.销售发货单.ToInt()).Select(a => a.BillNumberId);
                        var exchBillnumberIds = searchresult.Where(a => a.BillType == BillType.SALEGOODS_EXCHANGE_VCHTYPE.ToInt()).Select(a => a.BillNumberId);
                       // Only IsShowDetail 0 produces rows; any other value returns an empty
                       // table.
                       if (queryParams.IsShowDetail==0)
                        {
                            // Each union branch sums line rows per bill into quantities, totals
                            // and gross profit. It left-joins the bill's Bill_MulAccount
                            // TotalInMoney with AID 39 and 34 excluded, so bills without such rows
                            // keep null there. For the sale and exchange branches, refundtotal
                            // adds CompleteTotal. The exchange branch counts only InOrOut=1 lines,
                            // and its gross profit subtracts only cost. Inner joins to department,
                            // employee and stock drop any bill whose reference is missing. Final
                            // rows are ordered ascending by the chosen column.
                            string Sql19 = $@"select a.*,{definedcolumns.indexuserdefinecolumns} from (
                         SELECT c.BillNumberId,c.BillType,c.BillDate,c.Posttime,c.BillCode,a.mqty,a.qty,a.Total,c.Discount,a.DiscountTotal,c.Tax,a.TaxMoney,a.TaxTotal,b.TotalInMoney refundtotal,c.InvoiceMoney invoicetotal,a.grossprofittotal,e.UserCode eusercode,e.FullName efullname,d.usercode dusercode,d.FullName dfullname,k.UserCode kusercode,k.FullName kfullname,c.Explain,c.Comment FROM(
                         select b.BillNumberId,b.BillType,SUM(a.mQty) mqty,SUM(a.Qty) qty,SUM(a.Total) Total,SUM(a.DiscountTotal) DiscountTotal,SUM(a.TaxMoney) TaxMoney,SUM(a.TaxTotal) TaxTotal,
                         Sum(isnull(a.discountTotal,0)-isnull(a.CostTotal,0)-ISNULL(a.sharefee,0)-ISNULL(a.TotalFee,0)) grossprofittotal from Bill_RetailBill a
                         inner join Bill_RetailIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType
                         where b.BillType=305 and b.billnumberid in (select a from dbo.f_split(@retailBillnumberIds,','))
                         Group by b.BillNumberId,b.BillType) A
                         left join (select i.BillNumberId,i.BillType,SUM(b.TotalInMoney) TotalInMoney from Bill_MulAccount b
                         inner join Bill_RetailIndex i on b.BillNumberID=i.BillNumberId and b.BillType=i.BillType
                         where i.BillType =305 and b.billnumberid in (select a from dbo.f_split(@retailBillnumberIds,',')) and b.AID not in (39,34)
                         Group by i.BillNumberId,i.BillType) b on A.BillNumberId=b.BillNumberId AND a.BillType=B.BillType
                         inner join Bill_RetailIndex c on A.BillNumberId=c.BillNumberId AND a.BillType=c.BillType
                         inner join Bas_Department d on c.DID=d.DID
                         inner join Bas_Employee e on c.EID=e.EID 
                         inner join Bas_Stock k on c.KOutID=k.KID
                         union all
                         SELECT c.BillNumberId,c.BillType,c.BillDate,c.Posttime,c.BillCode,a.mqty,a.qty,a.Total,c.Discount,a.DiscountTotal,c.Tax,a.TaxMoney,a.TaxTotal,isnull(b.TotalInMoney,0)+isnull(c.CompleteTotal,0) refundtotal,c.InvoiceMoney,a.grossprofittotal,e.UserCode eusercode,e.FullName efullname,d.usercode dusercode,d.FullName dfullname,k.UserCode kusercode,k.FullName kfullname,c.Explain,c.Comment FROM(
                         select b.BillNumberId,b.BillType,SUM(a.mQty) mqty,SUM(a.Qty) qty,SUM(a.Total) Total,SUM(a.DiscountTotal) DiscountTotal,SUM(a.TaxMoney) TaxMoney,SUM(a.TaxTotal) TaxTotal,
                         Sum(isnull(a.discountTotal,0)-isnull(a.CostTotal,0)-ISNULL(a.sharefee,0)-ISNULL(a.TotalFee,0)) grossprofittotal from Bill_SaleBill a
                         inner join Bill_SaleIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType
                         where b.BillType=11 and b.billnumberid in (select a from dbo.f_split(@saleBillnumberIds,','))
                         Group by b.BillNumberId,b.BillType) A
                         left join (select i.BillNumberId,i.BillType,SUM(b.TotalInMoney) TotalInMoney from Bill_MulAccount b
                         inner join Bill_SaleIndex i on b.BillNumberID=i.BillNumberId and b.BillType=i.BillType
                         where b.BillType=11 and b.billnumberid in (select a from dbo.f_split(@saleBillnumberIds,',')) and b.AID not in (39,34)
                         Group by i.BillNumberId,i.BillType) b on A.BillNumberId=b.BillNumberId AND a.BillType=B.BillType
                         inner join Bill_SaleIndex c on A.BillNumberId=c.BillNumberId AND a.BillType=c.BillType
                         inner join Bas_Department d on c.DID=d.DID
                         inner join Bas_Employee e on c.EID=e.EID 
                         inner join Bas_Stock k on c.KOutID=k.KID
                         union all
                         SELECT c.BillNumberId,c.BillType,c.BillDate,c.Posttime,c.BillCode,a.mqty,a.qty,a.Total,c.Discount,a.DiscountTotal,c.Tax,a.TaxMoney,a.TaxTotal,isnull(b.TotalInMoney,0)+isnull(c.CompleteTotal,0) refundtotal,c.InvoiceMoney,a.grossprofittotal,e.UserCode eusercode,e.FullName efullname,d.usercode dusercode,d.FullName dfullname,k.UserCode kusercode,k.FullName kfullname,c.Explain,c.Comment FROM(
                         select b.BillNumberId,b.BillType,SUM(a.mQty) mqty,SUM(a.Qty) qty,SUM(a.Total) Total,SUM(a.DiscountTotal) DiscountTotal,SUM(a.TaxMoney) TaxMoney,SUM(a.TaxTotal) TaxTotal,
                         Sum(isnull(a.discountTotal,0)-isnull(a.CostTotal,0)) grossprofittotal from Bill_SaleGoodsExchangeBill a
                         inner join Bill_SaleIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType
                         where b.BillType=160 and b.billnumberid in (select a from dbo.f_split(@exchBillnumberIds,',')) and a.InOrOut=1
                         Group by b.BillNumberId,b.BillType) A
                         left join (select i.BillNumberId,i.BillType,SUM(b.TotalInMoney) TotalInMoney from Bill_MulAccount b
                         inner join Bill_SaleIndex i on b.BillNumberID=i.BillNumberId and b.BillType=i.BillType
                         where b.BillType=160 and b.billnumberid in (select a from dbo.f_split(@exchBillnumberIds,',')) and b.AID not in (39,34)
                         Group by i.BillNumberId,i.BillType) b on A.BillNumberId=b.BillNumberId AND a.BillType=B.BillType
                         inner join Bill_SaleIndex c on A.BillNumberId=c.BillNumberId AND a.BillType=c.BillType
                         inner join Bas_Department d on c.DID=d.DID
                         inner join Bas_Employee e on c.EID=e.EID 
                         inner join Bas_Stock k on c.KOutID=k.KID) a
                         LEFT join [V_BillIndexUserDefineTable] as INDEXDEFINE on  a.BillNumberId=INDEXDEFINE.billnumberid AND a.BillType=INDEXDEFINE.BillType
                         order by a.{billtype}";
                            // Each id list is passed as one comma-joined string, which dbo.f_split
                            // turns back into rows inside the SQL. Dapper maps the results to
                            // CustomerLatelySaleBillData, and the list is converted to a
                            // DataTable.
                            return conn.Query<CustomerLatelySaleBillData>(Sql19, new { retailBillnumberIds = String.Join(",", retailBillnumberIds), saleBillnumberIds = String.Join(",", saleBillnumberIds), exchBillnumberIds = String.Join(",", exchBillnumberIds) }).ToList().ToDataTable();
                        }
                        else
                        {                            
                            return new DataTable();
                        }
                    }
                    else
                    {                        
                        // No recent bills were found for this customer, or the search count was 0.
                        return new DataTable();
                    }
                }               
                return new DataTable();
            }
        }
        /// <summary>
        /// Maps SearchType 0, 1, 2 and 3 to 5, 10, 15 and 20 bills respectively.
        /// </summary>
        private int SwitchSearchCount(int searchType) {
            switch (searchType) {
                case 0: return 5;
                case 1: return 10;
                case 2: return 15;
                case 3: return 20;                
            }
            // Any other SearchType value lands here.
            return 0;
        }
        /// <summary>
        /// Returns the fixed report title shown for this data source.
        /// </summary>
        public override string reportName()
        {
            return "客户最近销售分析整单";
        }
    }
}
