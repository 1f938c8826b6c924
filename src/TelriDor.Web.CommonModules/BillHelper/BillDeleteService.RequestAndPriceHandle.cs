/*
 * Walks a deleted or reversed bill's detail rows back to the upstream rows they came from and
 * subtracts its quantities there, choosing the SQL by bill type. Each branch joins its UPDATE
 * statements into one text and sends it in a single call. The purchase-side branches then run
 * their unioned lookups to list the affected purchase requests, and send a second batch that
 * recomputes each request header's status from its lines. Both calls share dbContext.Transaction,
 * and the second reads line values the first has just written. Any exception ends in the catch,
 * which fills the ref outputs, logs, and raises an error carrying the bill code.
 */
using System;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// Rolls back the quantities and completion flags that a purchase or sales document wrote onto
    /// its upstream documents when that document is deleted or reversed. Every statement runs on
    /// the caller's transaction, and the caller decides whether to commit or roll back.
    /// </summary>
    public partial class BillDeleteService : WebService
    {
        /// <summary>
        /// 需求价格处理
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billcode"></param>
        /// <param name="dbContext"></param>        
        /// <param name="returnMsg"></param>
        /// <param name="returnValue"></param>
        public void RequestAndPriceHandle(BillType billtype, int billnumberid, string billcode, IDbContext dbContext, ref string returnMsg, ref int returnValue)
        {
            // Every batch below runs on dbContext.Transaction. A failure in a later batch
            // therefore leaves earlier batches uncommitted only if the caller rolls back. Nothing
            // here commits or rolls back.
            try
            {
                // Each branch appends several UPDATE statements to this string and sends them to
                // the server as one batch. The order of the statements inside the string is the
                // order in which they run.
                var updatesql = "";
                // Collects the SELECTs that find the affected purchase-request bills. The parts
                // are joined with UNION ALL, so the same request can come back many times, once
                // per matching detail row.
                var selectSql = "";
                // Separator placed before every SELECT except the first. The first SELECT of a
                // branch is appended without it, so the string never starts with UNION ALL.
                var sedSql = " union all ";

                // This one parameter set serves every statement in the first batch and the request
                // lookup. Both only reference @billnumberId and @billType.
                var parameters = new SqlDbParameters();
                // @billnumberId selects every detail row of the bill being removed, because each
                // bill table keeps one row per line under the same BillNumberID. The derived
                // tables in the updates sum those rows per source line before subtracting.
                // Example: two lines of 3 and 2 taken from the same request line sum to 5, so that
                // request line's ReachQty drops by 5 in one assignment rather than in two separate
                // ones.
                parameters.Add("@billnumberId", billnumberid);
                // @billType is also used in the checks that look for other bills still linked to a
                // request. Those subqueries keep rows with a.BillNumberID<>@billnumberId,
                // a.BillType=@billType and RedWord=0. Only other, non-reversed bills of this same
                // type count toward planstate 8 and IsBuy 2, and bills of any other type that
                // reference the same request are not counted there.
                parameters.Add("@billType", billtype);
                // Only the bill types tested below do anything. Any other type falls through all
                // branches and the method returns without touching the database.
                if (billtype == BillType.BUY_VCHTYPE)
                {
                    #region 进货单
                    // Purchase document whose lines came through an order that came from a price
                    // quotation. The chain is buy bill, then order, then Bill_AskPriceBill, then
                    // Bill_BuyRequestBill. The derived table sums the deleted bill's lines per
                    // source request line. Only request lines reached through that chain are
                    // updated.
                    updatesql += @"update dbo.Bill_BuyRequestBill set planstate=(select CASE WHEN SUM([count])>0 then 8 else (select CASE WHEN SUM([count])>0 then 9 else (select case when count(*)=0 then 1 else 6 end from Bill_ComparePriceResult where BillNumberId=Bill_BuyRequestBill.BillNumberID and BillType=Bill_BuyRequestBill.BillType and BillId=Bill_BuyRequestBill.Id) end from (
select TOP 1 1 [count]  from dbo.Bill_OrderBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id
union all
select TOP 1 1 [count] from dbo.Bill_OrderBill a where a.IsStop=0 and a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id) a) end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
where c.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and c.FromBillType=Bill_BuyRequestBill.BillType and c.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0) a),
IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-dbo.F_RoundQty(a.Qty)>0 then 2 else (select case when count(*)>0 then 2 else 0 end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
where c.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and c.FromBillType=Bill_BuyRequestBill.BillType and c.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0) a) end) end 
,ReachQty=Bill_BuyRequestBill.ReachQty-dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_BuyRequestBill.ReachFloatQty-dbo.F_RoundQty(a.FloatQty),ReachTotal=Bill_BuyRequestBill.ReachTotal-dbo.F_RoundTotal(a.Total),ReachDiscountTotal=Bill_BuyRequestBill.ReachDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal),ReachTaxTotal=Bill_BuyRequestBill.ReachTaxTotal-dbo.F_RoundTotal(a.TaxTotal)
                                           from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                    // Undoes the reached quantity on quotation lines that the deleted bill reached
                    // through an order. IsDone stays 1 while the line is stopped, has any ordered
                    // quantity, or still has reached quantity after the subtraction.
                    updatesql += @"update dbo.Bill_AskPriceBill set isdone=case when Bill_AskPriceBill.IsStop=1 or Bill_AskPriceBill.OrderQty>0 or Bill_AskPriceBill.ReachQty-dbo.F_RoundQty(a.Qty)>0 then 1 else 0 end,ReachQty=Bill_AskPriceBill.ReachQty-dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_AskPriceBill.ReachFloatQty-dbo.F_RoundQty(a.FloatQty)
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType
                                           Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;

                                    update dbo.Bill_AskPriceBill set IsDone=(select isnull(max(case when a.OrderQty>0 or a.ReachQty>0 then 1 else 0 end),0) from dbo.Bill_AskPriceBill a
                                    inner join dbo.Bill_BuyBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType and a.ARType=1 and a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                                    a.BillType=Bill_AskPriceBill.BillType and 
                                    a.PID=Bill_AskPriceBill.PID and 
                                    a.ItemID=Bill_AskPriceBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                                    a.MUID=Bill_AskPriceBill.MUID) from (
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                    inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    inner join dbo.Bill_BuyBill c on b.BillNumberID=c.OrderBillNumberID and b.BillType=c.OrderBillType and b.Id=c.OrderBillID
                                    where c.BillNumberID=@billnumberId and c.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                    where a.ARType=1
                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                    a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                                    a.BillType=Bill_AskPriceBill.BillType and 
                                    a.PID=Bill_AskPriceBill.PID and 
                                    a.ItemID=Bill_AskPriceBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                                    a.MUID=Bill_AskPriceBill.MUID;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_AskPriceBill a
                                    inner join (select a.FromBillNumberID,a.FromBillType from Bill_OrderBill a 
                                    inner join Bill_BuyBill b on a.BillNumberID=b.OrderBillNumberID and a.BillType=b.OrderBillType and a.Id=b.OrderBillID
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType and a.FromBillType=185 Group by a.FromBillNumberID,a.FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";
                    // Finds the purchase requests reached through buy bill, order, quotation and
                    // request. RedWord=0 leaves out reversed rows of the bill.
                    selectSql += @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on c.FromBillNumberID = brb.BillNumberID and c.FromBillType = brb.BillType and c.FromBillID = brb.Id
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType and a.RedWord=0";
                    // Same rollback as the first request update, but for lines whose order came
                    // straight from the purchase request with no quotation between them. The
                    // derived table joins only the buy bill to the order.
                    updatesql += @"update dbo.Bill_BuyRequestBill set planstate=(select CASE WHEN SUM([count])>0 then 8 else (select CASE WHEN SUM([count])>0 then 9 else (select case when count(*)=0 then 1 else 6 end from Bill_ComparePriceResult where BillNumberId=Bill_BuyRequestBill.BillNumberID and BillType=Bill_BuyRequestBill.BillType and BillId=Bill_BuyRequestBill.Id) end from (
select TOP 1 1 [count]  from dbo.Bill_OrderBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id
union all
select TOP 1 1 [count] from dbo.Bill_OrderBill a where a.IsStop=0 and a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id) a) end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
where c.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and c.FromBillType=Bill_BuyRequestBill.BillType and c.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0) a),
IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-dbo.F_RoundQty(a.Qty)>0 then 2 else (select case when count(*)>0 then 2 else 0 end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
where c.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and c.FromBillType=Bill_BuyRequestBill.BillType and c.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0) a) end) end
,ReachQty=Bill_BuyRequestBill.ReachQty-dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_BuyRequestBill.ReachFloatQty-dbo.F_RoundQty(a.FloatQty),ReachTotal=Bill_BuyRequestBill.ReachTotal-dbo.F_RoundTotal(a.Total),ReachDiscountTotal=Bill_BuyRequestBill.ReachDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal),ReachTaxTotal=Bill_BuyRequestBill.ReachTaxTotal-dbo.F_RoundTotal(a.TaxTotal)
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";

                    // Request keys for the buy bill, order and request path.
                    selectSql += sedSql + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType and a.RedWord=0";
                    // Same rollback for lines taken directly from a quotation, with no order in
                    // between: buy bill, then quotation, then request.
                    updatesql += @"update dbo.Bill_BuyRequestBill set planstate=(select CASE WHEN SUM([count])>0 then 8 else (select CASE WHEN SUM([count])>0 then 9 else (select case when count(*)=0 then 1 else 6 end from Bill_ComparePriceResult where BillNumberId=Bill_BuyRequestBill.BillNumberID and BillType=Bill_BuyRequestBill.BillType and BillId=Bill_BuyRequestBill.Id) end from (
select TOP 1 1 [count]  from dbo.Bill_OrderBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id
union all
select TOP 1 1 [count] from dbo.Bill_OrderBill a where a.IsStop=0 and a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id) a) end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
where c.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and c.FromBillType=Bill_BuyRequestBill.BillType and c.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0) a),
IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-dbo.F_RoundQty(a.Qty)>0 then 2 else (select case when count(*)>0 then 2 else 0 end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
where c.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and c.FromBillType=Bill_BuyRequestBill.BillType and c.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0) a) end) end
,ReachQty=Bill_BuyRequestBill.ReachQty-dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_BuyRequestBill.ReachFloatQty-dbo.F_RoundQty(a.FloatQty),ReachTotal=Bill_BuyRequestBill.ReachTotal-dbo.F_RoundTotal(a.Total),ReachDiscountTotal=Bill_BuyRequestBill.ReachDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal),ReachTaxTotal=Bill_BuyRequestBill.ReachTaxTotal-dbo.F_RoundTotal(a.TaxTotal)
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                    // Undoes reached quantities on quotation lines referenced directly by the
                    // deleted bill's FromBill columns. It then repeats the ARType=1 sibling sync
                    // and the type 185 index roll-up for that path.
                    updatesql += @"update dbo.Bill_AskPriceBill set isdone=case when Bill_AskPriceBill.IsStop=1 or Bill_AskPriceBill.OrderQty>0 or Bill_AskPriceBill.ReachQty-dbo.F_RoundQty(a.Qty)>0 then 1 else 0 end,ReachQty=Bill_AskPriceBill.ReachQty-dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_AskPriceBill.ReachFloatQty-dbo.F_RoundQty(a.FloatQty)
                                           from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_BuyBill where BillNumberID=@billnumberId and BillType=@billType Group By FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;

                                    update dbo.Bill_AskPriceBill set IsDone=(select isnull(max(case when a.OrderQty>0 or a.ReachQty>0 then 1 else 0 end),0) from dbo.Bill_AskPriceBill a
                                    inner join dbo.Bill_BuyBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType and a.ARType=1 and a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                                    a.BillType=Bill_AskPriceBill.BillType and 
                                    a.PID=Bill_AskPriceBill.PID and 
                                    a.ItemID=Bill_AskPriceBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                                    a.MUID=Bill_AskPriceBill.MUID) from (
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                    inner join dbo.Bill_BuyBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                    where a.ARType=1
                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                    a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                                    a.BillType=Bill_AskPriceBill.BillType and 
                                    a.PID=Bill_AskPriceBill.PID and 
                                    a.ItemID=Bill_AskPriceBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                                    a.MUID=Bill_AskPriceBill.MUID;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_AskPriceBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_BuyBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=185 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";

                    // Request keys for the buy bill, quotation and request path. These SELECTs
                    // have no RedWord filter.
                    selectSql += sedSql + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType";
                    // Same rollback for lines whose FromBill columns point directly at a purchase
                    // request line. The derived table reads only Bill_BuyBill.
                    updatesql += @"update dbo.Bill_BuyRequestBill set planstate=(select CASE WHEN SUM([count])>0 then 8 else (select CASE WHEN SUM([count])>0 then 9 else (select case when count(*)=0 then 1 else 6 end from Bill_ComparePriceResult where BillNumberId=Bill_BuyRequestBill.BillNumberID and BillType=Bill_BuyRequestBill.BillType and BillId=Bill_BuyRequestBill.Id) end from (
select TOP 1 1 [count]  from dbo.Bill_OrderBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id
union all
select TOP 1 1 [count] from dbo.Bill_OrderBill a where a.IsStop=0 and a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id) a) end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
where c.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and c.FromBillType=Bill_BuyRequestBill.BillType and c.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0) a),
IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-dbo.F_RoundQty(a.Qty)>0 then 2 else (select case when count(*)>0 then 2 else 0 end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
where c.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and c.FromBillType=Bill_BuyRequestBill.BillType and c.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0
union all
select TOP 1 1 [count] from dbo.Bill_BuyBill a where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType and a.RedWord=0) a) end) end
,ReachQty=Bill_BuyRequestBill.ReachQty-dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_BuyRequestBill.ReachFloatQty-dbo.F_RoundQty(a.FloatQty),ReachTotal=Bill_BuyRequestBill.ReachTotal-dbo.F_RoundTotal(a.Total),ReachDiscountTotal=Bill_BuyRequestBill.ReachDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal),ReachTaxTotal=Bill_BuyRequestBill.ReachTaxTotal-dbo.F_RoundTotal(a.TaxTotal)
                                           from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty,Sum(Total) Total,Sum(DiscountTotal) DiscountTotal,Sum(TaxTotal) TaxTotal from dbo.Bill_BuyBill where BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id";
                    // Request keys for the direct buy bill to request path.
                    selectSql += sedSql + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_BuyRequestBill brb on a.FromBillNumberID = brb.BillNumberID and a.FromBillType = brb.BillType and a.FromBillID = brb.Id
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType";

                    // The updates run before the lookup. The lookup starts from the deleted bill's
                    // own rows, so it only returns requests while those rows still exist when this
                    // method is called.
                    dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                    // Returns dynamic rows. BillNumberID and BillType are read by name below, so
                    // the column aliases in selectSql must stay as they are.
                    var requestBills = dbContext.Query<dynamic>(selectSql, parameters, dbContext.Transaction);
                    // When no upstream request was touched, the index refresh is skipped entirely.
                    if (requestBills.Any())
                    {
                        // The first batch has already run. The string and the parameter set are
                        // reused for the index batch.
                        updatesql = "";
                        // A fresh parameter set is needed because the index statements use only
                        // the numbered names @BillNumberID0, @BillType0 and so on.
                        parameters = new SqlDbParameters();
                        // Groups by request key, so each request header is refreshed once no
                        // matter how many UNION ALL rows named it.
                        var groups = requestBills.ToLookup(a => new { a.BillNumberID, a.BillType });
                        // i counts distinct requests and doubles as the parameter suffix. Example:
                        // three requests give statements that use @BillNumberID0 to @BillNumberID2
                        // and @BillType0 to @BillType2, six parameters in all. The whole batch is
                        // bound by SQL Server's limit of 2100 parameters per request, which is two
                        // per request here.
                        var i = 0;
                        // ToLookup compares the anonymous keys by their property values, so rows
                        // naming the same request fall into one group. Example: lookup rows (12,
                        // t), (12, t) and (15, t) give two groups, two UPDATE statements and four
                        // parameters. Groups come out in the order in which each key first
                        // appeared in the query result, and that order is the order of the
                        // statements in the batch.
                        foreach (var group in groups)
                        {
                            // Header IsBuy is 1 when every request line has IsBuy=1, 0 when the
                            // sum of line IsBuy is 0, and 2 otherwise. Example: lines 1, 2 and 0
                            // give count 3 with one line at 1, and sum 3, so the header gets 2.
                            // The parameter names carry the index i, so one batch can hold a
                            // statement per request. The number of parameters grows with the
                            // number of distinct requests.
                            updatesql += @"update dbo.Bill_RequestIndex set IsBuy=(select case when count(*)=sum(Case When IsBuy=1 Then 1 Else 0 End) then 1 when sum(IsBuy)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID" + i + @" and billtype=@BillType" + i + @") where billnumberid=@BillNumberID" + i + @" and billtype=@BillType" + i + @";";
                            // The rows are dynamic, so the key values keep whatever runtime type
                            // the query returned for these columns. The parameter is bound with
                            // that type.
                            parameters.Add("@BillNumberID" + i, group.Key.BillNumberID);
                            // This pairs with the number parameter of the same suffix. The
                            // statement above names both, so if either were missing, the server
                            // would report an undeclared variable and the whole header batch would
                            // fail.
                            parameters.Add("@BillType" + i, group.Key.BillType);
                            // The increment comes last, after both names that use the current
                            // value have been added. Moving it before the Add calls would put
                            // every parameter name one step off from its statement.
                            i++;
                        }
                        // The header statements go to the server in one round trip, only after the
                        // loop has appended one for every group. Their subqueries read the
                        // Bill_BuyRequestBill lines on the same transaction, so each header is
                        // computed from the IsBuy values the first batch has just rolled back.
                        dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                    }
                    #endregion
                }
                else if (billtype == BillType.BUYORDER_VCHTYPE)
                {
                    #region 采购计划
                    // Type 301 rolls back ordered quantities instead of reached ones, for order
                    // lines that came through a quotation. A planstate of 8 is never lowered here.
                    // Otherwise planstate becomes 9 while another order still links the request,
                    // and falls back to 6 or 1 on price-comparison results.
                    updatesql = @"update dbo.Bill_BuyRequestBill set planstate=case when Bill_BuyRequestBill.planstate=8 then 8 else (select CASE WHEN SUM([count])>0 then 9 else (select case when count(*)=0 then 1 else 6 end from Bill_ComparePriceResult where BillNumberId=Bill_BuyRequestBill.BillNumberID and BillType=Bill_BuyRequestBill.BillType and BillId=Bill_BuyRequestBill.Id) end from (
select TOP 1 1 [count]  from dbo.Bill_OrderBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType
union all
select TOP 1 1 [count] from dbo.Bill_OrderBill a where a.IsStop=0 and a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id) a) end,
IsOrder=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when (Bill_BuyRequestBill.OrderQty-dbo.F_RoundQty(a.Qty))>0 then case when (Bill_BuyRequestBill.OrderQty-dbo.F_RoundQty(a.Qty))>=Bill_BuyRequestBill.Qty then 1 else 2 end else 0 end) end,
OrderQty=case when a.IsStop=0 then Bill_BuyRequestBill.OrderQty-dbo.F_RoundQty(a.Qty) else Bill_BuyRequestBill.OrderQty end,
OrderFloatQty=case when a.IsStop=0 then Bill_BuyRequestBill.OrderFloatQty-dbo.F_RoundQty(a.FloatQty) else Bill_BuyRequestBill.OrderFloatQty end,
OrderTotal=case when a.IsStop=0 then Bill_BuyRequestBill.OrderTotal-dbo.F_RoundTotal(a.Total) else Bill_BuyRequestBill.OrderTotal end,
OrderDiscountTotal=case when a.IsStop=0 then Bill_BuyRequestBill.OrderDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal) else Bill_BuyRequestBill.OrderDiscountTotal end,
OrderTaxTotal=case when a.IsStop=0 then Bill_BuyRequestBill.OrderTaxTotal-dbo.F_RoundTotal(a.TaxTotal) else Bill_BuyRequestBill.OrderTaxTotal end
                                           from (select b.FromBillNumberID,b.FromBillID,b.FromBillType,a.IsStop,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_OrderBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType
                                           Group by b.FromBillNumberID,b.FromBillID,b.FromBillType,a.IsStop) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                    // Undoes ordered quantity on quotation lines the order came from, again only
                    // for lines with IsStop=0. IsDone stays 1 while the quotation line is stopped,
                    // has reached quantity, or still has ordered quantity. The sibling sync and
                    // the type 185 index roll-up follow.
                    updatesql += @"update dbo.Bill_AskPriceBill set IsDone=case when Bill_AskPriceBill.IsStop=1 or Bill_AskPriceBill.ReachQty>0 or Bill_AskPriceBill.OrderQty-dbo.F_RoundQty(a.Qty)>0 then 1 else 0 end,OrderQty=case when a.IsStop=0 then Bill_AskPriceBill.OrderQty-dbo.F_RoundQty(a.Qty) else Bill_AskPriceBill.OrderQty end,
                                            OrderFloatQty=case when a.IsStop=0 then Bill_AskPriceBill.OrderFloatQty-dbo.F_RoundQty(a.FloatQty) else Bill_AskPriceBill.OrderFloatQty end
                                           from (select FromBillNumberID,FromBillType,FromBillID,IsStop,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_OrderBill where BillNumberID=@billnumberId and BillType=@billType Group By FromBillNumberID,FromBillType,FromBillID,IsStop) a
                                           where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;

                                            update dbo.Bill_AskPriceBill set IsDone=(select isnull(max(case when a.OrderQty>0 or a.ReachQty>0 then 1 else 0 end),0) from dbo.Bill_AskPriceBill a
                                            inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                            where b.BillNumberID=@billnumberId and b.BillType=@billType and a.ARType=1 and a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                                            a.BillType=Bill_AskPriceBill.BillType and 
                                            a.PID=Bill_AskPriceBill.PID and 
                                            a.ItemID=Bill_AskPriceBill.ItemID and
                                            isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                                            isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                                            a.MUID=Bill_AskPriceBill.MUID) from (
                                            select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                            inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                            inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                            where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                            ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                            where a.ARType=1
                                            Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                            a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                                            a.BillType=Bill_AskPriceBill.BillType and 
                                            a.PID=Bill_AskPriceBill.PID and 
                                            a.ItemID=Bill_AskPriceBill.ItemID and
                                            isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                                            isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                                            a.MUID=Bill_AskPriceBill.MUID;

                                            update A set A.IsDone=b.IsDone
                                            from dbo.Bill_AskResponsePriceIndex A
                                            inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_AskPriceBill a
                                            inner join (select FromBillNumberID,FromBillType from Bill_OrderBill 
                                            where BillNumberID=@billnumberId and BillType=@billType and FromBillType=185 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                            Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";

                    // Request keys for the order, quotation and request path.
                    selectSql += @"select brb.BillNumberID,brb.BillType from dbo.Bill_OrderBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID = b.BillNumberID and a.FromBillID = b.Id and a.FromBillType = b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType";
                    // Same ordered-quantity rollback for order lines taken directly from a
                    // purchase request.
                    updatesql += @"update dbo.Bill_BuyRequestBill set planstate=case when Bill_BuyRequestBill.planstate=8 then 8 else (select CASE WHEN SUM([count])>0 then 9 else (select case when count(*)=0 then 1 else 6 end from Bill_ComparePriceResult where BillNumberId=Bill_BuyRequestBill.BillNumberID and BillType=Bill_BuyRequestBill.BillType and BillId=Bill_BuyRequestBill.Id) end from (
select TOP 1 1 [count]  from dbo.Bill_OrderBill a
inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
where b.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and b.FromBillType=Bill_BuyRequestBill.BillType and b.FromBillID=Bill_BuyRequestBill.Id
union all
select TOP 1 1 [count] from dbo.Bill_OrderBill a where a.IsStop=0 and a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id and a.BillNumberID<>@billnumberId and a.BillType=@billType) a) end,
IsOrder=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when (Bill_BuyRequestBill.OrderQty-dbo.F_RoundQty(a.Qty))>0 then case when (Bill_BuyRequestBill.OrderQty-dbo.F_RoundQty(a.Qty))>=Bill_BuyRequestBill.Qty then 1 else 2 end else 0 end) end,
OrderQty=case when a.IsStop=0 then Bill_BuyRequestBill.OrderQty-dbo.F_RoundQty(a.Qty) else Bill_BuyRequestBill.OrderQty end,
OrderFloatQty=case when a.IsStop=0 then Bill_BuyRequestBill.OrderFloatQty-dbo.F_RoundQty(a.FloatQty) else Bill_BuyRequestBill.OrderFloatQty end,
OrderTotal=case when a.IsStop=0 then Bill_BuyRequestBill.OrderTotal-dbo.F_RoundTotal(a.Total) else Bill_BuyRequestBill.OrderTotal end,
OrderDiscountTotal=case when a.IsStop=0 then Bill_BuyRequestBill.OrderDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal) else Bill_BuyRequestBill.OrderDiscountTotal end,
OrderTaxTotal=case when a.IsStop=0 then Bill_BuyRequestBill.OrderTaxTotal-dbo.F_RoundTotal(a.TaxTotal) else Bill_BuyRequestBill.OrderTaxTotal end
                                           from (select FromBillNumberID,FromBillType,FromBillID,IsStop,Sum(Qty) Qty,Sum(FloatQty) FloatQty,Sum(Total) Total,Sum(DiscountTotal) DiscountTotal,Sum(TaxTotal) TaxTotal from dbo.Bill_OrderBill where BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillType,FromBillID,IsStop) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                    // Request keys for the direct order to request path.
                    selectSql += sedSql + @"select brb.BillNumberID,brb.BillType from dbo.Bill_OrderBill a
                                           inner join dbo.Bill_BuyRequestBill brb on a.FromBillNumberID = brb.BillNumberID and a.FromBillType = brb.BillType and a.FromBillID = brb.Id
                                           where a.BillNumberID = @billnumberId and a.BillType = @billType";
                    //采购员订单关联参考量回写处理
                    updatesql += @" update dbo.Bill_OrderBill set
                                   buyorderreferqty =case when a.IsStop = 0 then Bill_OrderBill.buyorderreferqty - dbo.F_RoundQty(a.Qty) else Bill_OrderBill.buyorderreferqty end,
                                   buyorderreferfloatqty =case when a.IsStop = 0 then Bill_OrderBill.buyorderreferfloatqty - dbo.F_RoundQty(a.FloatQty) else Bill_OrderBill.buyorderreferfloatqty end
                                   from(select FromBillNumberID, FromBillType, FromBillID, IsStop, Sum(Qty) Qty, Sum(FloatQty) FloatQty from dbo.Bill_OrderBill where BillNumberID = @billnumberId and BillType = @billType AND IsMrp=0 
                                   Group by FromBillNumberID, FromBillType, FromBillID, IsStop) a where a.FromBillNumberID = Bill_OrderBill.BillNumberID and a.FromBillType = Bill_OrderBill.BillType and a.FromBillID = Bill_OrderBill.Id;";

                    // All the type 301 updates, including the reference-quantity write-back, go to
                    // the server as one batch, before the request lookup.
                    dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                    // Only two paths feed this lookup: order, then quotation, then request, and
                    // order straight to request. These match the two request updates in this
                    // branch. The reference-quantity write-back on Bill_OrderBill has no lookup
                    // part, because it changes no request line. The lookup joins this order's own
                    // Bill_OrderBill rows, so it returns requests only while those rows are still
                    // present.
                    var requestBills = dbContext.Query<dynamic>(selectSql, parameters, dbContext.Transaction);
                    // No rows means none of this order's lines came from a purchase request,
                    // either directly or through a quotation. The IsOrder header roll-up is then
                    // skipped, and only the first batch has taken effect.
                    if (requestBills.Any())
                    {
                        // The first batch's text is still in updatesql. Without this reset, the
                        // loop would append to it, and the next Execute would send every
                        // subtraction a second time ahead of the header statements.
                        updatesql = "";
                        // After this line the lookup parameters @billnumberId and @billType are
                        // gone, and nothing later in the branch uses them.
                        parameters = new SqlDbParameters();
                        // Keys merge the UNION ALL rows, so a request reached through both the
                        // quotation path and the direct path is refreshed once.
                        var groups = requestBills.ToLookup(a => new { a.BillNumberID, a.BillType });
                        // The index numbering restarts at 0 for every batch, so the parameter
                        // names only need to be unique within this batch.
                        var i = 0;
                        foreach (var group in groups)
                        {
                            //将单据的订单状态返回给需求单
                            updatesql += @"update dbo.Bill_RequestIndex set IsOrder=(select case when count(*)=sum(Case When IsOrder=1 Then 1 Else 0 End) then 1 when sum(IsOrder)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID" + i + @" and billtype=@BillType" + i + @") where billnumberid=@BillNumberID" + i + @" and billtype=@BillType" + i + @";";
                            // The suffix ties this value to the statement appended just above, so
                            // the statement and the parameter must use the same i.
                            parameters.Add("@BillNumberID" + i, group.Key.BillNumberID);
                            // The type is bound alongside the number, because a header row is
                            // matched on both billnumberid and billtype.
                            parameters.Add("@BillType" + i, group.Key.BillType);
                            // The increment follows both Add calls, so the next group's statement
                            // and parameters get fresh names.
                            i++;
                        }
                        // All IsOrder header statements run in one call on the caller's
                        // transaction. They read the IsOrder values the first batch wrote on the
                        // lines, so this call must stay after that batch.
                        dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                    }
                    #endregion
                }
                else if (billtype == BillType.BUYBACK_VCHTYPE)
                {
                    #region 采购退货单
                    // Return documents change request and quotation state only when this setting
                    // is on. When it is off, the branch writes nothing.
                    if (UserConfigSetting.BackAffectsCompleteStatus)
                    {
                        // Takes the returned quantity back off the request. The Back amounts are
                        // clamped at 0, so they never go negative.
                        updatesql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=0 then (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)<=0 then 0 else 2 end) else Bill_BuyRequestBill.IsBuy end) end,
                                    BackQty=case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end,
                                    BackTotal=case when Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total)>0 then Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total) else 0 end,
                                    BackDiscountTotal=case when Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal)>0 then Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal) else 0 end,
                                    BackTaxTotal=case when Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal)>0 then Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal) else 0 end
                                    from (select d.FromBillNumberID,d.FromBillType,d.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBackBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    inner join dbo.Bill_AskPriceBill d on c.FromBillNumberID=d.BillNumberID and c.FromBillID=d.Id and c.FromBillType=d.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by d.FromBillNumberID,d.FromBillType,d.FromBillID) a
                                    where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";

                        // Request keys for a return whose original buy bill came through an order
                        // and a quotation.
                        selectSql += @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBackBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on c.FromBillNumberID = brb.BillNumberID and c.FromBillType = brb.BillType and c.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType";
                        // Takes the returned quantity off quotation lines reached through the
                        // original buy bill's order. The result is clamped at 0.
                        updatesql += @"update dbo.Bill_AskPriceBill set BackQty=case when Bill_AskPriceBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_AskPriceBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_AskPriceBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_AskPriceBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_BuyBackBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                    where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;";
                        // Same request rollback when the original buy bill's order came straight
                        // from the request.
                        updatesql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=0 then (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)<=0 then 0 else 2 end) else Bill_BuyRequestBill.IsBuy end) end,
                                    BackQty=case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end,
                                    BackTotal=case when Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total)>0 then Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total) else 0 end,
                                    BackDiscountTotal=case when Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal)>0 then Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal) else 0 end,
                                    BackTaxTotal=case when Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal)>0 then Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal) else 0 end
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBackBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a     
                                    where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";

                        // Request keys for the return, buy bill, order and request path.
                        selectSql += sedSql + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBackBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType";
                        // Same request rollback when the original buy bill came directly from a
                        // quotation.
                        updatesql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=0 then (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)<=0 then 0 else 2 end) else Bill_BuyRequestBill.IsBuy end) end,
                                    BackQty=case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end,
                                    BackTotal=case when Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total)>0 then Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total) else 0 end,
                                    BackDiscountTotal=case when Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal)>0 then Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal) else 0 end,
                                    BackTaxTotal=case when Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal)>0 then Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal) else 0 end
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBackBill a    
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                    inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                    where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";

                        // Request keys for the return, buy bill, quotation and request path.
                        selectSql += sedSql + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBackBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType";
                        // Takes the returned quantity off quotation lines referenced directly by
                        // the original buy bill. The result is clamped at 0.
                        updatesql += @"update dbo.Bill_AskPriceBill set BackQty=case when Bill_AskPriceBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_AskPriceBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_AskPriceBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_AskPriceBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end
                                    from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_BuyBackBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                    where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;";
                        // Same request rollback when the original buy bill points directly at the
                        // request.
                        updatesql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=0 then (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)<=0 then 0 else 2 end) else Bill_BuyRequestBill.IsBuy end) end,
                                    BackQty=case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end,
                                    BackTotal=case when Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total)>0 then Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total) else 0 end,
                                    BackDiscountTotal=case when Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal)>0 then Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal) else 0 end,
                                    BackTaxTotal=case when Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal)>0 then Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal) else 0 end
                                    from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBackBill a    
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                    where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";

                        // Request keys for the return, buy bill and request path.
                        selectSql += sedSql + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBackBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on a.FromBillNumberID = brb.BillNumberID and a.FromBillType = brb.BillType and a.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType";

                        // Return updates run before the request lookup, in the same order as the
                        // purchase branch.
                        dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                        // This lookup starts from the Bill_BuyBackBill rows and follows their
                        // OldBill columns to the original buy bill. It then walks that buy bill's
                        // own links, so requests are found through the purchase the return was
                        // made against and not through the return itself. Its three paths match
                        // the three request updates above: through order and quotation, through
                        // order only, and direct.
                        var requestBills = dbContext.Query<dynamic>(selectSql, parameters, dbContext.Transaction);
                        // When the setting is on but no request is linked, the return batch has
                        // still run and changed any quotation lines it reached. Only the header
                        // refresh is skipped.
                        if (requestBills.Any())
                        {
                            // The return batch has already been sent, so the text is cleared
                            // before the header statements are appended. Otherwise the return
                            // statements would run again with them.
                            updatesql = "";
                            // A new set is started so that the header batch carries only the
                            // numbered pairs added in the loop.
                            parameters = new SqlDbParameters();
                            // The requests from the three UNION ALL paths merge here by number and
                            // type, so each header gets one statement.
                            var groups = requestBills.ToLookup(a => new { a.BillNumberID, a.BillType });
                            // The numbering starts again at 0 for this batch.
                            var i = 0;
                            // The line values these headers summarise were set by the return
                            // batch. Example: a request line with Qty 10, ReachQty 10 and BackQty
                            // 4, whose deleted return sums to 4: BackQty minus 4 is 0, which is
                            // not below 0, and ReachQty minus BackQty plus 4 is 10, at least Qty,
                            // so IsBuy becomes 1 and BackQty becomes 0. With ReachQty 6 the sum is
                            // 6, so IsBuy becomes 2. With BackQty 2, 2 minus 4 is negative, so
                            // IsBuy keeps its old value.
                            foreach (var group in groups)
                            {
                                // Same header roll-up as for purchase bills: 1 when all lines are
                                // complete, 0 when the sum is 0, and 2 otherwise.
                                updatesql += @"update dbo.Bill_RequestIndex set IsBuy=(select case when count(*)=sum(Case When IsBuy=1 Then 1 Else 0 End) then 1 when sum(IsBuy)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID" + i + @" and billtype=@BillType" + i + @") where billnumberid=@BillNumberID" + i + @" and billtype=@BillType" + i + @";";
                                // This binds the request number for the statement with the same
                                // suffix just appended.
                                parameters.Add("@BillNumberID" + i, group.Key.BillNumberID);
                                // This binds the matching request type, because the header row is
                                // matched on number and type together.
                                parameters.Add("@BillType" + i, group.Key.BillType);
                                // i advances only after both parameters are bound, so the next
                                // statement does not reuse these names.
                                i++;
                            }
                            // The return's header statements run in one call on the caller's
                            // transaction, after the return batch, so they read the IsBuy values
                            // it wrote.
                            dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                        }
                    }
                    #endregion
                }
                else if (billtype == BillType.BUYGOODS_EXCHANGE_VCHTYPE)
                {
                    #region 采购销售核减单
                    // Type 161 applies the same return logic as purchase returns, but only to
                    // lines with InOrOut=1. Lines with any other InOrOut value are ignored in
                    // every statement and lookup of this branch.
                    if (UserConfigSetting.BackAffectsCompleteStatus)
                    {
                        // Clamped rollback of returned amounts for the exchange, buy bill, order,
                        // quotation and request path, for InOrOut=1 lines only.
                        updatesql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=0 then (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)<=0 then 0 else 2 end) else Bill_BuyRequestBill.IsBuy end) end,
                                    BackQty=case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end,
                                    BackTotal=case when Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total)>0 then Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total) else 0 end,
                                    BackDiscountTotal=case when Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal)>0 then Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal) else 0 end,
                                    BackTaxTotal=case when Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal)>0 then Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal) else 0 end
                                    from (select d.FromBillNumberID,d.FromBillType,d.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyGoodsExchangeBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    inner join dbo.Bill_AskPriceBill d on c.FromBillNumberID=d.BillNumberID and c.FromBillID=d.Id and c.FromBillType=d.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by d.FromBillNumberID,d.FromBillType,d.FromBillID) a
                                    where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";

                        // Request keys for the exchange path through an order and a quotation. The
                        // InOrOut=1 filter must match the one in the updates, or headers would be
                        // refreshed for untouched requests.
                        selectSql += @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyGoodsExchangeBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on c.FromBillNumberID = brb.BillNumberID and c.FromBillType = brb.BillType and c.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType and bbb.InOrOut=1";
                        // Clamped rollback of returned quantity on quotation lines reached through
                        // the order.
                        updatesql += @"update dbo.Bill_AskPriceBill set BackQty=case when Bill_AskPriceBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_AskPriceBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_AskPriceBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_AskPriceBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_BuyGoodsExchangeBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                    where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;";
                        // Clamped rollback for exchange lines whose order came straight from the
                        // request.
                        updatesql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=0 then (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)<=0 then 0 else 2 end) else Bill_BuyRequestBill.IsBuy end) end,
                                    BackQty=case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end,
                                    BackTotal=case when Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total)>0 then Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total) else 0 end,
                                    BackDiscountTotal=case when Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal)>0 then Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal) else 0 end,
                                    BackTaxTotal=case when Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal)>0 then Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal) else 0 end
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyGoodsExchangeBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a     
                                    where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";

                        // Request keys for the exchange, buy bill, order and request path.
                        selectSql += sedSql + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyGoodsExchangeBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType and bbb.InOrOut=1";
                        // Clamped rollback for exchange lines whose buy bill came directly from a
                        // quotation.
                        updatesql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=0 then (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)<=0 then 0 else 2 end) else Bill_BuyRequestBill.IsBuy end) end,
                                    BackQty=case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end,
                                    BackTotal=case when Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total)>0 then Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total) else 0 end,
                                    BackDiscountTotal=case when Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal)>0 then Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal) else 0 end,
                                    BackTaxTotal=case when Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal)>0 then Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal) else 0 end
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyGoodsExchangeBill a    
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                    inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                    where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";

                        // Request keys for the exchange, buy bill, quotation and request path.
                        selectSql += sedSql + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyGoodsExchangeBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType and bbb.InOrOut=1";
                        // Clamped rollback of returned quantity on quotation lines referenced
                        // directly by the buy bill.
                        updatesql += @"update dbo.Bill_AskPriceBill set BackQty=case when Bill_AskPriceBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_AskPriceBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_AskPriceBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_AskPriceBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end
                                    from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_BuyGoodsExchangeBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                    where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;";
                        // Clamped rollback for exchange lines whose buy bill points directly at
                        // the request.
                        updatesql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=0 then (case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)<=0 then 0 else 2 end) else Bill_BuyRequestBill.IsBuy end) end,
                                    BackQty=case when Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_BuyRequestBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end,
                                    BackTotal=case when Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total)>0 then Bill_BuyRequestBill.BackTotal-dbo.F_RoundTotal(a.Total) else 0 end,
                                    BackDiscountTotal=case when Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal)>0 then Bill_BuyRequestBill.BackDiscountTotal-dbo.F_RoundTotal(a.DiscountTotal) else 0 end,
                                    BackTaxTotal=case when Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal)>0 then Bill_BuyRequestBill.BackTaxTotal-dbo.F_RoundTotal(a.TaxTotal) else 0 end
                                    from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyGoodsExchangeBill a    
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                    where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";

                        // Request keys for the direct exchange, buy bill and request path.
                        selectSql += sedSql + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyGoodsExchangeBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on a.FromBillNumberID = brb.BillNumberID and a.FromBillType = brb.BillType and a.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType and bbb.InOrOut=1";

                        // The batch runs first and the request lookup second, so the header
                        // roll-up reads the line IsBuy values written here.
                        dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                        // The lookup applies the same bbb.InOrOut=1 filter as the updates. A
                        // purchase exchange whose lines all have another InOrOut value runs the
                        // batch with empty derived tables, changes nothing, and gets no rows back
                        // here. Its three paths go from the exchange through the original buy
                        // bill: via order and quotation, via order only, and direct to the
                        // request.
                        var requestBills = dbContext.Query<dynamic>(selectSql, parameters, dbContext.Transaction);
                        // No rows means no InOrOut=1 line reached a purchase request, so no
                        // request header is refreshed for this exchange.
                        if (requestBills.Any())
                        {
                            // The exchange batch has already been executed. Clearing the text
                            // keeps it from being sent again together with the header statements.
                            updatesql = "";
                            // The header batch needs only its own numbered parameters, so the
                            // lookup's set is replaced.
                            parameters = new SqlDbParameters();
                            // Duplicate request keys from the UNION ALL paths collapse into one
                            // group each.
                            var groups = requestBills.ToLookup(a => new { a.BillNumberID, a.BillType });
                            // The suffix counter starts at 0 because this is a separate batch with
                            // its own parameter names.
                            var i = 0;
                            // One header statement is appended per distinct request, in the order
                            // the keys first appeared in the lookup.
                            foreach (var group in groups)
                            {
                                updatesql += @"update dbo.Bill_RequestIndex set IsBuy=(select case when count(*)=sum(Case When IsBuy=1 Then 1 Else 0 End) then 1 when sum(IsBuy)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID" + i + @" and billtype=@BillType" + i + @") where billnumberid=@BillNumberID" + i + @" and billtype=@BillType" + i + @";";
                                // This binds the request number under the suffix used by the
                                // statement just appended.
                                parameters.Add("@BillNumberID" + i, group.Key.BillNumberID);
                                // This binds the request type under the same suffix, because the
                                // statement filters both the subquery and the target row on it.
                                parameters.Add("@BillType" + i, group.Key.BillType);
                                // The counter moves on only after both parameters of this group
                                // are bound.
                                i++;
                            }
                            // The header statements run in one call after the exchange batch, on
                            // the same transaction, and read the line IsBuy values that batch
                            // wrote.
                            dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                        }
                    }
                    #endregion
                }
                else if (billtype == BillType.SALE_VCHTYPE)
                {
                    #region 销售单
                    // Sales bill whose lines came through an order. It undoes reached quantity on
                    // the price-reply lines the order came from. IsDone stays 1 while the line is
                    // stopped, has ordered quantity, or still has reached quantity.
                    updatesql += @"update dbo.Bill_PriceResponseBill set IsDone=case when Bill_PriceResponseBill.IsStop=1 or Bill_PriceResponseBill.OrderQty>0 or Bill_PriceResponseBill.ReachQty-dbo.F_RoundQty(a.Qty)>0 then 1 else 0 end,
                            ReachQty=Bill_PriceResponseBill.ReachQty-dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_PriceResponseBill.ReachFloatQty-dbo.F_RoundQty(a.FloatQty)
                            from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_SaleBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType
                                           Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                            where a.FromBillNumberID = Bill_PriceResponseBill.BillNumberID and a.FromBillType = Bill_PriceResponseBill.BillType and a.FromBillID = Bill_PriceResponseBill.ID;";
                    // Same rollback for sales lines whose FromBill columns point directly at
                    // price-reply lines.
                    updatesql += @"update dbo.Bill_PriceResponseBill set IsDone=case when Bill_PriceResponseBill.IsStop=1 or Bill_PriceResponseBill.OrderQty>0 or Bill_PriceResponseBill.ReachQty-dbo.F_RoundQty(a.Qty)>0 then 1 else 0 end,ReachQty=Bill_PriceResponseBill.ReachQty-dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_PriceResponseBill.ReachFloatQty-dbo.F_RoundQty(a.FloatQty)
                                    from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_SaleBill where BillNumberID=@billnumberId and BillType=@billType Group By FromBillNumberID,FromBillType,FromBillID) a
                                    where a.FromBillNumberID = Bill_PriceResponseBill.BillNumberID and a.FromBillType = Bill_PriceResponseBill.BillType and a.FromBillID = Bill_PriceResponseBill.ID;";
                    // Sibling sync for ARType=1 price-reply lines. The candidate groups come from
                    // both the direct path and the order path, joined by UNION ALL, and only
                    // groups with more than one line in the reply bill are synced. This is
                    // followed by the index roll-up, limited to source type 184, over both paths.
                    updatesql += @"update dbo.Bill_PriceResponseBill set IsDone=(select isnull(max(case when a.OrderQty>0 or a.ReachQty>0 then 1 else 0 end),0) from dbo.Bill_PriceResponseBill a
                                    inner join dbo.Bill_SaleBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType and a.ARType=1 and a.BillNumberID=Bill_PriceResponseBill.BillNumberID and 
                                    a.BillType=Bill_PriceResponseBill.BillType and 
                                    a.PID=Bill_PriceResponseBill.PID and 
                                    a.ItemID=Bill_PriceResponseBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_PriceResponseBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_PriceResponseBill.EndDate,'') and
                                    a.MUID=Bill_PriceResponseBill.MUID) from (
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join dbo.Bill_SaleBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    union all
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    inner join dbo.Bill_SaleBill c on c.OrderBillNumberID=b.BillNumberID and c.OrderBillID=b.Id and c.OrderBillType=b.BillType
                                    where c.BillNumberID=@billnumberId and c.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                    where a.ARType=1
                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                    a.BillNumberID=Bill_PriceResponseBill.BillNumberID and 
                                    a.BillType=Bill_PriceResponseBill.BillType and 
                                    a.PID=Bill_PriceResponseBill.PID and 
                                    a.ItemID=Bill_PriceResponseBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_PriceResponseBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_PriceResponseBill.EndDate,'') and
                                    a.MUID=Bill_PriceResponseBill.MUID;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_PriceResponseBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_SaleBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=184 Group by FromBillNumberID,FromBillType
                                    union all 
                                    select b.FromBillNumberID,b.FromBillType from Bill_SaleBill a
                                    inner join Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and b.FromBillType=184 Group by b.FromBillNumberID,b.FromBillType
                                    ) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";
                    // Sales bills have no purchase-request index to refresh, so one batch finishes
                    // the branch.
                    dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                    #endregion
                }
                else if (billtype == BillType.SALEORDER_VCHTYPE)
                {
                    #region 采购销售订单
                    // Type 300 undoes ordered quantity on price-reply lines, only for order lines
                    // with IsStop=0. IsDone stays 1 while the line is stopped, has reached
                    // quantity, or still has ordered quantity. The sibling sync and the type 184
                    // index roll-up follow.
                    updatesql += @"update dbo.Bill_PriceResponseBill set IsDone=case when Bill_PriceResponseBill.IsStop=1 or Bill_PriceResponseBill.ReachQty>0 or Bill_PriceResponseBill.OrderQty-dbo.F_RoundQty(a.Qty)>0 then 1 else 0 end,
OrderQty=case when a.IsStop=0 then Bill_PriceResponseBill.OrderQty-dbo.F_RoundQty(a.Qty) else Bill_PriceResponseBill.OrderQty end,
OrderFloatQty=case when a.IsStop=0 then Bill_PriceResponseBill.OrderFloatQty-dbo.F_RoundQty(a.FloatQty) else Bill_PriceResponseBill.OrderFloatQty end
                                    from (select FromBillNumberID,FromBillType,FromBillID,IsStop,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_OrderBill where BillNumberID=@billnumberId and BillType=@billType Group By FromBillNumberID,FromBillType,FromBillID,IsStop) a
                                    where a.FromBillNumberID = Bill_PriceResponseBill.BillNumberID and a.FromBillType = Bill_PriceResponseBill.BillType and a.FromBillID = Bill_PriceResponseBill.ID;

                                    update dbo.Bill_PriceResponseBill set IsDone=(select isnull(max(case when a.OrderQty>0 or a.ReachQty>0 then 1 else 0 end),0) from dbo.Bill_PriceResponseBill a
                                    inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType and a.ARType=1 and a.BillNumberID=Bill_PriceResponseBill.BillNumberID and 
                                    a.BillType=Bill_PriceResponseBill.BillType and 
                                    a.PID=Bill_PriceResponseBill.PID and 
                                    a.ItemID=Bill_PriceResponseBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_PriceResponseBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_PriceResponseBill.EndDate,'') and
                                    a.MUID=Bill_PriceResponseBill.MUID) from (
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                    where a.ARType=1
                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                    a.BillNumberID=Bill_PriceResponseBill.BillNumberID and 
                                    a.BillType=Bill_PriceResponseBill.BillType and 
                                    a.PID=Bill_PriceResponseBill.PID and 
                                    a.ItemID=Bill_PriceResponseBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_PriceResponseBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_PriceResponseBill.EndDate,'') and
                                    a.MUID=Bill_PriceResponseBill.MUID;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_PriceResponseBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_OrderBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=184 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";
                    // Type 300 changes only Bill_PriceResponseBill lines and their
                    // Bill_AskResponsePriceIndex headers, so one call ends the branch and there is
                    // no request lookup. Example: a price-reply line with OrderQty 10, ReachQty 0
                    // and IsStop 0, whose deleted unstopped order lines sum to 4, gets OrderQty 6
                    // and IsDone 1. If they sum to 10, OrderQty becomes 0 and IsDone becomes 0.
                    dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                    #endregion
                }
                else if (billtype == BillType.SALEBACK_VCHTYPE)
                {
                    #region 销售退货单
                    // Sales returns change price-reply state only when this setting is on.
                    if (UserConfigSetting.BackAffectsCompleteStatus)
                    {
                        // Takes the returned quantity off price-reply lines reached through the
                        // original sale's order. The result is clamped at 0. IsDone is not
                        // recomputed here.
                        updatesql += @"update dbo.Bill_PriceResponseBill set BackQty=case when Bill_PriceResponseBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_PriceResponseBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_PriceResponseBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_PriceResponseBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_SaleBackBill a
                                    inner join dbo.Bill_SaleBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                    where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;";
                        // Same clamped rollback for price-reply lines referenced directly by the
                        // original sale.
                        updatesql += @"update dbo.Bill_PriceResponseBill set BackQty=case when Bill_PriceResponseBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_PriceResponseBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_PriceResponseBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_PriceResponseBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end
                                    from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_SaleBackBill a
                                    inner join dbo.Bill_SaleBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                    where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;";
                        // This call happens only when the setting is on. With the setting off,
                        // nothing runs for a sales return. Example of the clamp: BackQty 3 with a
                        // deleted return summing to 5 gives 3 minus 5, which is not above 0, so
                        // BackQty becomes 0. A return of 2 leaves BackQty at 1. Only BackQty and
                        // BackFloatQty change, and IsDone and the index header keep their values.
                        dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                    }
                    #endregion
                }
                else if (billtype == BillType.SALEGOODS_EXCHANGE_VCHTYPE)
                {
                    #region 销售换货单
                    // Type 160 uses only lines with InOrOut=0. This is the opposite filter from
                    // the purchase exchange branch.
                    if (UserConfigSetting.BackAffectsCompleteStatus)
                    {
                        // Clamped rollback of returned quantity on price-reply lines reached
                        // through the original sale's order.
                        updatesql += @"update dbo.Bill_PriceResponseBill set BackQty=case when Bill_PriceResponseBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_PriceResponseBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_PriceResponseBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_PriceResponseBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_SaleGoodsExchangeBill a
                                    inner join dbo.Bill_SaleBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=0 Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                    where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;";
                        // Clamped rollback on price-reply lines referenced directly by the
                        // original sale.
                        updatesql += @"update dbo.Bill_PriceResponseBill set BackQty=case when Bill_PriceResponseBill.BackQty-dbo.F_RoundQty(a.Qty)>0 then Bill_PriceResponseBill.BackQty-dbo.F_RoundQty(a.Qty) else 0 end,
                                    BackFloatQty=case when Bill_PriceResponseBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty)>0 then Bill_PriceResponseBill.BackFloatQty-dbo.F_RoundQty(a.FloatQty) else 0 end
                                    from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_SaleGoodsExchangeBill a
                                    inner join dbo.Bill_SaleBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=0 Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                    where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;";
                        // Only InOrOut=0 exchange lines feed the two derived tables, so lines with
                        // any other InOrOut value never reduce a price-reply BackQty. With the
                        // setting off, this call is never reached and the branch writes nothing.
                        // The subtraction is clamped at 0, as for sales returns.
                        dbContext.Execute(updatesql, parameters, dbContext.Transaction);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any failure in any branch sets returnValue to 500 and fills returnMsg. It then
                // logs the exception message and raises BillHandleResultException with the bill
                // code. The caller gets the exception as well as the ref values.
                returnValue = 500;
                // The same fixed text is used for the log entry and, after a prefix that carries
                // the bill code, for the thrown message.
                returnMsg = "红冲或删除单据回写询价单数据出错！";
                // Both values were assigned just above, so this condition holds on every pass
                // through the catch.
                if (returnValue != 0 && !string.IsNullOrEmpty(returnMsg))
                {
                    // Only ex.Message is appended here. The exception object is not passed to the
                    // logger.
                    Logger.Error(returnMsg + ex.Message);
                    // billcode is used only in this message and plays no part in the SQL. A null
                    // billcode concatenates as empty text. The thrown message carries the fixed
                    // text and the bill code, not the database error, which reaches only the log
                    // line above.
                    BillHandleResultException.ThrowError(true, "红冲回写询价单数据出错！单据【" + billcode + "】" + returnMsg);
                }
            }
        }
    }
}
