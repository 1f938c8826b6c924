/*
 * Recomputes, while a buy bill is being deleted, the plan state and purchase flag of each
 * buy-request line that the bill was sourced from, and then the purchase flag of each affected
 * request header in Bill_RequestIndex. The single method of this part of BillDeleteService builds
 * one SQL batch of eight UPDATE statements and runs it through the caller's IDbContext on the
 * caller's transaction. Four routes lead from the buy bill back to a request line: through an
 * order bill and then an ask-price bill, through an order bill, through an ask-price bill, or
 * directly. Each route gets a line update followed by a header update. Bill types other than the
 * buy bill type cause no database work, and failures are logged and reported with the bill code.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.Logger;
using JalviTec.Standard;
using TelriDor.Repository;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Models;
using JalviTec.ORM;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 单据删除处理服务
    /// </summary>
    public partial class BillDeleteService : WebService
    {
        /// <summary>
        /// 处理请购单状态，是否ERP下单，是否采购
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billcode"></param>
        /// <param name="dbContext"></param>
        public void HandleBuyRequestPlanState(BillType billtype, long billnumberid, string billcode, IDbContext dbContext)
        {
            // Parameter setup, batch building and execution all sit in this one try, so a failure
            // anywhere, including a database error raised by any of the eight statements, ends in
            // the catch below instead of reaching the caller directly. No statement is retried or
            // skipped on its own. The eight statements go to the database together in one Execute
            // call, and either that call completes or the error path is taken.
            try
            {
                #region SQL

                // The batch is built as one string of four statement pairs. Each pair ends in a
                // semicolon, so the appended pieces join into one valid batch. The pairs differ
                // only in the route used to find the request lines behind the bill being deleted,
                // and each route's source set is grouped so that a request line appears once per
                // pair. Every source set reads the Bill_BuyBill rows of @billnumberId. This code
                // must therefore run while those rows still exist, or every update matches nothing
                // and the request lines keep their old state.
                string sql = "";
                // One parameter set is bound once and serves all eight statements. Both names
                // appear many times across the batch, in the source sets and in every probe for
                // other buy bills, so renaming either one means changing every occurrence in the
                // SQL text.
                SqlDbParameters param = new SqlDbParameters();
                // @billnumberId has two jobs. It selects the buy bill rows whose source request
                // lines are recomputed. Through the condition BillNumberID<>@billnumberId, it also
                // drops that same bill from every probe for another buy bill. For example, if only
                // this bill reaches a request line, every probe finds nothing, planstate falls
                // past 8, and IsBuy becomes 0 unless it was already 1 or the line is stopped.
                param.Add("@billnumberId", billnumberid);
                // @billType limits both the source rows and the probed buy bills to the type
                // passed in. Inside the branch below that is always BillType.BUY_VCHTYPE, so a buy
                // bill of any other type never counts as still referencing a line. Each header
                // update joins request lines to the source set on header number and type only, so
                // every line of that request is counted once per affected source line. Because all
                // lines are multiplied equally, the all-1 and sum-0 tests give the same answer as
                // they would without the duplication.
                param.Add("@billType", billtype);

                #region  采购单
                // Only buy bills trigger this write-back, and any other type leaves sql empty and
                // executes nothing. In each pair, planstate is chosen in this order. It is 8 when
                // another buy bill with RedWord=0, the same type and a different number still
                // reaches the request line by any of the four routes. Otherwise it is 9 when an
                // order bill reaches the line through an ask-price bill, or directly with
                // IsStop=0. Otherwise it is 6 when Bill_ComparePriceResult has a row for the line,
                // else 1. Each probe is TOP 1 1, so SUM is at least 1 when something is found and
                // NULL when nothing is, and NULL>0 falls to the next case.
                if (billtype == BillType.BUY_VCHTYPE      //采购单
                    )
                {
                    //计划状态
                    sql += @"update dbo.Bill_BuyRequestBill set planstate=(select CASE WHEN SUM([count])>0 then 8 else (select CASE WHEN SUM([count])>0 then 9 else (select case when count(*)=0 then 1 else 6 end from Bill_ComparePriceResult where BillNumberId=Bill_BuyRequestBill.BillNumberID and BillType=Bill_BuyRequestBill.BillType and BillId=Bill_BuyRequestBill.Id) end from (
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
IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (Case when IsBuy=1 then 1 else (select case when count(*)>0 then 2 else 0 end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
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
                                           from (select c.FromBillNumberID,c.FromBillType,c.FromBillID from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                    update A set A.IsBuy=b.IsBuy
                                    from dbo.Bill_RequestIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(Case When a.IsBuy=1 Then 1 Else 0 End) then 1 when sum(a.IsBuy)=0 then 0 else 2 end IsBuy from Bill_BuyRequestBill a
                                    inner join (select c.FromBillNumberID,c.FromBillType,c.FromBillID from dbo.Bill_BuyBill a
                                    inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                    inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";

                    //计划状态
                    sql += @"update dbo.Bill_BuyRequestBill set planstate=(select CASE WHEN SUM([count])>0 then 8 else (select CASE WHEN SUM([count])>0 then 9 else (select case when count(*)=0 then 1 else 6 end from Bill_ComparePriceResult where BillNumberId=Bill_BuyRequestBill.BillNumberID and BillType=Bill_BuyRequestBill.BillType and BillId=Bill_BuyRequestBill.Id) end from (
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
IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (Case when IsBuy=1 then 1 else (select case when count(*)>0 then 2 else 0 end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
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
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                    update A set A.IsBuy=b.IsBuy
                                    from dbo.Bill_RequestIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(Case When a.IsBuy=1 Then 1 Else 0 End) then 1 when sum(a.IsBuy)=0 then 0 else 2 end IsBuy from Bill_BuyRequestBill a
                                    inner join (select b.FromBillNumberID,b.FromBillType,b.FromBillID from dbo.Bill_BuyBill a
                                    inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";

                    //计划状态
                    sql += @"update dbo.Bill_BuyRequestBill set planstate=(select CASE WHEN SUM([count])>0 then 8 else (select CASE WHEN SUM([count])>0 then 9 else (select case when count(*)=0 then 1 else 6 end from Bill_ComparePriceResult where BillNumberId=Bill_BuyRequestBill.BillNumberID and BillType=Bill_BuyRequestBill.BillType and BillId=Bill_BuyRequestBill.Id) end from (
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
IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (Case when IsBuy=1 then 1 else (select case when count(*)>0 then 2 else 0 end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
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
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                    update A set A.IsBuy=b.IsBuy
                                    from dbo.Bill_RequestIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(Case When a.IsBuy=1 Then 1 Else 0 End) then 1 when sum(a.IsBuy)=0 then 0 else 2 end IsBuy from Bill_BuyRequestBill a
                                    inner join (select b.FromBillNumberID,b.FromBillType,b.FromBillID from dbo.Bill_BuyBill a
                                    inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";

                    //计划状态
                    sql += @"update dbo.Bill_BuyRequestBill set planstate=(select CASE WHEN SUM([count])>0 then 8 else (select CASE WHEN SUM([count])>0 then 9 else (select case when count(*)=0 then 1 else 6 end from Bill_ComparePriceResult where BillNumberId=Bill_BuyRequestBill.BillNumberID and BillType=Bill_BuyRequestBill.BillType and BillId=Bill_BuyRequestBill.Id) end from (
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
IsBuy=case when Bill_BuyRequestBill.IsStop=1 then 1 else (Case when IsBuy=1 then 1 else (select case when count(*)>0 then 2 else 0 end from (select TOP 1 1 [count] from dbo.Bill_BuyBill a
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
                                           from (select FromBillNumberID,FromBillType,FromBillID from dbo.Bill_BuyBill where BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                    update A set A.IsBuy=b.IsBuy
                                    from dbo.Bill_RequestIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(Case When a.IsBuy=1 Then 1 Else 0 End) then 1 when sum(a.IsBuy)=0 then 0 else 2 end IsBuy from Bill_BuyRequestBill a
                                    inner join (select FromBillNumberID,FromBillType,FromBillID from dbo.Bill_BuyBill where BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillType,FromBillID) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";
                    // Sends all eight statements in one call on the caller's transaction, so
                    // commit and rollback stay with the caller. In each line update, IsBuy stays 1
                    // when the line has IsStop=1 or already had IsBuy=1. Otherwise it becomes 2 if
                    // another buy bill with RedWord=0 still reaches the line, and 0 if none does.
                    // Each header update then groups all lines of the affected request: all lines
                    // at 1 gives 1, a sum of 0 gives 0, and anything else gives 2. For example,
                    // lines with IsBuy 1 and 0 give 2. The header update reads the line values
                    // just written, which is why it follows the line update within each pair.
                    dbContext.Execute(sql, param, dbContext.Transaction);
                }
                #endregion

                #endregion

            }
            catch (Exception ex)
            {
                // Logs the original exception object together with its message. The report raised
                // below carries only a fixed text and the bill code, so this log entry is the only
                // place the database error itself is recorded.
                Logger.Log(LogLevel.Error, ex.Message, ex);
                // Reports the failure under a fixed message that names the bill code. The original
                // exception is passed only to the log above, not to this call. billcode is used
                // nowhere else in the method, so it shapes only this message and plays no part in
                // the SQL.
                BillHandleResultException.ThrowError(true, "删除回写请购单状态出错！单据【" + billcode + "】");
            }
        }
    }
}
