/*
 * After a purchasing bill is stored, this code adds its quantities and amounts onto the
 * requisition lines the bill descends from. It then refreshes the per-requisition status flags in
 * Bill_RequestIndex. WriteDetail picks a branch by the entity's runtime type: inquiries set IsAsk,
 * orders add to the Order* totals, receipts add to the Reach* totals, and returns or exchange
 * returns add to the Back* totals only when UserConfigSetting.BackAffectsCompleteStatus is on.
 * Every branch except inquiries builds a batch of line updates and a matching UNION ALL query,
 * runs the updates, reads back the requisitions it touched, and then sends one batch of index
 * rollups. All statements get dbContext.Transaction and read the bill's rows from the database, so
 * the bill must already be written on that context.
 */
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger;
using JalviTec.ORM;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{
    /// <summary>
    /// 采购请购单表 领域驱动设计---领域服务层
    /// </summary>
    public partial class BuyRequestBillDomainService : BillBaseDominService, IBuyRequestBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 写入完成更新上级和本单
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        public void WriteDetail<T>(IDbContext dbContext, T entity)
        {
            // Dispatches on the runtime type of the saved bill. Each branch adds the new bill's
            // amounts onto the purchase requisition lines it came from, then rolls the line flags
            // up into Bill_RequestIndex. A type that matches no branch leaves the database
            // untouched.
            if (entity is AskPriceBillEntity)
            {
                // The type test above makes this cast succeed, so model is not null here. Every
                // branch below opens with the same is-then-as pattern.
                var model = entity as AskPriceBillEntity;
                // Only details with all three source keys nonzero refer to a source bill. A zero
                // key means the line was entered without a source. If no detail qualifies, the
                // whole branch is skipped.
                var fromBills = model.Details.Where(a => a.FromBillNumberID != 0 && a.FromBillID != 0 && a.FromBillType != 0)
                    .Select(a => new { a.FromBillNumberID, a.FromBillID, a.FromBillType }).ToList();
                // The list only gates the SQL; its contents are never passed on. The statements
                // below re-read the inquiry rows from Bill_AskPriceBill by the bill's own number
                // and type. They therefore act on the stored rows, not on the in-memory Details.
                // If the details carry source keys but the stored rows do not, the updates match
                // nothing.
                if (fromBills.Any())
                {
                    //更新请购单上的是否产生询价单信息 IsAsk=0未产生 1全部产生 2部分产生
                    string sql = "";
                    // One parameter set serves both statements in the batch. Both filter the
                    // stored inquiry rows by the same bill number and bill type.
                    SqlDbParameters parameterQS = new SqlDbParameters();
                    // This is the saved inquiry's own number, not a source key. The SQL reaches
                    // the requisition through the FromBill* columns of the rows found with it.
                    parameterQS.Add("@billnumberId", model.BillNumberId);
                    // Every filter in the batch matches the type together with the number, so both
                    // must be the values the bill was saved under.
                    parameterQS.Add("@billType", model.BillType);
                    // Request lines reached through this inquiry get IsAsk=1. The index row then
                    // becomes 1 when all of its lines have IsAsk=1, 0 when none do, and 2
                    // otherwise. The count(*)=sum(IsAsk) test depends on line values being only 0
                    // or 1.
                    sql += @"update dbo.Bill_BuyRequestBill set IsAsk=1
                                   from (select FromBillNumberID,FromBillID,FromBillType from dbo.Bill_AskPriceBill where BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillID,FromBillType) a 
                                   where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                   update A set A.IsAsk=b.IsAsk
                                   from dbo.Bill_RequestIndex A
                                   inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsAsk) then 1 when sum(a.IsAsk)=0 then 0 else 2 end IsAsk from Bill_BuyRequestBill a
                                   inner join (select FromBillNumberID,FromBillType from Bill_AskPriceBill 
                                   where BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                   Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";
                    
                    // Runs inside the caller's transaction, so these updates commit or roll back
                    // together with the saved bill.
                    dbContext.Execute(sql, parameterQS,dbContext.Transaction);
                }
            }
            else if (entity is BuyOrderBillEntity)
            {
                // Order branch. The cast follows the type test, as in the inquiry branch.
                var model = entity as BuyOrderBillEntity;
                // This checks only that some detail carries all three source keys, and keeps
                // nothing. The code does not decide here whether the source is an inquiry or a
                // requisition. The SQL tries both paths, and a path whose joins find no rows
                // updates nothing.
                if (model.Details.Where(a => a.FromBillNumberID != 0 && a.FromBillID != 0 && a.FromBillType != 0)
                    .Any())
                {
                    // Collects the line-level UPDATE statements. Each ends with a semicolon, so
                    // they can be appended and sent as one batch.
                    string sql = "";
                    // Collects one SELECT per update path, listing the requisitions that path
                    // reaches. Its paths must stay in step with those in sql, or a requisition
                    // whose lines changed would miss its index refresh.
                    string sqlstr = "";
                    // The spaces around the keyword let the strings be appended with no separator.
                    // Only the second and later SELECTs get it as a prefix, so the query never
                    // begins with UNION ALL.
                    string union = " union all ";

                    //更新请购单上的是否产生订单信息 IsOrder=0未产生 1全部产生 2部分产生
                    SqlDbParameters parameterQS1 = new SqlDbParameters();
                    // The same parameter object goes to both the line-update batch and the index
                    // query. The names @billnumberId and @billType must therefore be spelled the
                    // same way in both strings.
                    parameterQS1.Add("@billnumberId", model.BillNumberId);
                    // In both updates the order rows are first summed per requisition line, and
                    // only that sum goes through dbo.F_RoundQty or dbo.F_RoundTotal. Rounding
                    // therefore happens once per requisition line, not once per order row.
                    parameterQS1.Add("@billType", model.BillType);
                    // Totals are added, not recomputed, so this method must run exactly once per
                    // save. Calling it twice for the same bill counts the same quantities twice.
                    // Example: requisition Qty 10, OrderQty 4, and this order brings 6. OrderQty
                    // becomes 10, and because 10 >= 10, IsOrder becomes 1. If the order had
                    // brought 5, IsOrder would be 2.
                    sql += @"update dbo.Bill_BuyRequestBill set IsOrder=case when Bill_BuyRequestBill.OrderQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,PlanState=case when Bill_BuyRequestBill.PlanState=8 then 8 else 9 end,OrderQty=Bill_BuyRequestBill.OrderQty+dbo.F_RoundQty(a.Qty),OrderFloatQty=Bill_BuyRequestBill.OrderFloatQty+dbo.F_RoundQty(a.FloatQty),OrderTotal=Bill_BuyRequestBill.OrderTotal+dbo.F_RoundTotal(a.Total),OrderDiscountTotal=Bill_BuyRequestBill.OrderDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),OrderTaxTotal=Bill_BuyRequestBill.OrderTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                           from (select b.FromBillNumberID,b.FromBillID,b.FromBillType,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_OrderBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           where a.IsStop=0 and a.BillNumberID=@billnumberId and a.BillType=@billType
                                           Group by b.FromBillNumberID,b.FromBillID,b.FromBillType) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                    // Collects the requisitions affected through the inquiry path. These drive the
                    // index rollup after the line updates.
                    sqlstr += @"select brb.BillNumberID,brb.BillType from dbo.Bill_OrderBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID = b.BillNumberID and a.FromBillID = b.Id and a.FromBillType = b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType";

                    // This is the direct path where the order line points straight at a
                    // requisition line. Stopped order lines (IsStop=1) are excluded here and in
                    // the inquiry path, so they add nothing to the ordered totals. PlanState keeps
                    // 8 when already set; otherwise it becomes 9.
                    sql += @"update dbo.Bill_BuyRequestBill set IsOrder=case when Bill_BuyRequestBill.OrderQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,PlanState=case when Bill_BuyRequestBill.PlanState=8 then 8 else 9 end,OrderQty=Bill_BuyRequestBill.OrderQty+dbo.F_RoundQty(a.Qty),OrderFloatQty=Bill_BuyRequestBill.OrderFloatQty+dbo.F_RoundQty(a.FloatQty),OrderTotal=Bill_BuyRequestBill.OrderTotal+dbo.F_RoundTotal(a.Total),OrderDiscountTotal=Bill_BuyRequestBill.OrderDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),OrderTaxTotal=Bill_BuyRequestBill.OrderTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                           from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty,Sum(Total) Total,Sum(DiscountTotal) DiscountTotal,Sum(TaxTotal) TaxTotal from dbo.Bill_OrderBill where IsStop=0 and BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                    // Uses the same joins as the direct-path update, so the index rollup covers
                    // exactly the requisitions updated above.
                    sqlstr += union + @"select brb.BillNumberID,brb.BillType from dbo.Bill_OrderBill a
                                           inner join dbo.Bill_BuyRequestBill brb on a.FromBillNumberID = brb.BillNumberID and a.FromBillType = brb.BillType and a.FromBillID = brb.Id
                                           where a.BillNumberID = @billnumberId and a.BillType = @billType";

                    // The line updates must run before the index query and rollup below. The
                    // rollup reads the IsOrder values these statements have just written, so
                    // running it first would use stale flags.
                    dbContext.Execute(sql, parameterQS1, dbContext.Transaction);

                    //批量更新选中计划单是否产生订单标识
                    var dats = dbContext.Query<dynamic>(sqlstr, parameterQS1,dbContext.Transaction,true);
                    // If nothing is returned, no index row needs a refresh and no empty batch is
                    // sent.
                    if (dats.Any())
                    {
                        // Clearing sql is required. Without it the rollup batch would begin with
                        // the line updates again and add the order amounts a second time.
                        sql = "";
                        // This fresh set holds only the numbered names used by the rollup
                        // statements, kept apart from the bill-level parameters.
                        SqlDbParameters parameterQS2 = new SqlDbParameters();
                        // UNION ALL can return the same requisition several times, once per
                        // matching detail and path. Grouping on BillNumberID and BillType means
                        // each index row is recalculated only once.
                        var group = dats.ToLookup(a => new { BillNumberID = a.BillNumberID, BillType = a.BillType });
                        // Suffix counter for the parameter names. Example: two distinct
                        // requisitions produce @BillNumberID0 and @BillType0 for the first
                        // statement, then @BillNumberID1 and @BillType1 for the second.
                        int i = 0;
                        // Each lookup group is one distinct BillNumberID and BillType pair.
                        // Anonymous-type keys compare by member values, so repeated rows from the
                        // UNION ALL land in the same group. Only the key is used; the rows inside
                        // a group are ignored.
                        foreach (var item in group)
                        {
                            // Rolls the line flags up to the index row. If every line has
                            // IsOrder=1, the index gets 1. If the flags sum to 0, it gets 0.
                            // Anything else gives 2. Example: lines with flags 1, 1, 0 give count
                            // 3 and ones 2, so the index gets 2. A line already at 2 makes the sum
                            // nonzero, which also yields 2.
                            sql += "update dbo.Bill_RequestIndex set IsOrder=(select case when count(*)=sum(Case When IsOrder=1 Then 1 Else 0 End) then 1 when sum(IsOrder)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID" + i + " and billtype=@BillType" + i + ") where billnumberid=@BillNumberID" + i + " and billtype=@BillType" + i + ";";
                            // The loop suffixes parameter names with the counter, so each
                            // requisition gets its own pair within the single batch. Reusing one
                            // name would bind every statement to the same bill.
                            parameterQS2.Add("@BillNumberID" + i, item.Key.BillNumberID);
                            // Both values are bound as they came back from the dynamic query rows,
                            // with no conversion in between.
                            parameterQS2.Add("@BillType" + i, item.Key.BillType);
                            // The counter rises only after both parameters are added, so each
                            // statement and its two parameters share the same suffix.
                            i++;
                        }
                        // All rollup statements go out in one call on the same transaction. Their
                        // subqueries read the IsOrder values that the earlier Execute wrote on
                        // that transaction.
                        dbContext.Execute(sql, parameterQS2, dbContext.Transaction);
                    }
                }
            }
            else if (entity is BuyBillEntity)
            {
                // Receipt branch. The cast is safe after the type test.
                var model = entity as BuyBillEntity;
                // A receipt line qualifies if it has either a source key set or an order key set.
                // Receipts made from an order reach the requisition through OrderBill*.
                if (model.Details.Where(a => (a.FromBillNumberID != 0 && a.FromBillID != 0 && a.FromBillType != 0) || (a.OrderBillNumberID != 0 && a.OrderBillID != 0 && a.OrderBillType != 0)).Any())
                {
                    // Collects the four receipt update statements, one per path, as a single
                    // semicolon-separated batch.
                    string sql = "";
                    // Collects one SELECT per receipt path. The index rollup is driven only by
                    // what these return, so a path added to sql needs a matching entry here.
                    string sqlstr = "";
                    // As in the order branch, this goes before every SELECT except the first.
                    string union = " union all ";

                    //更新请购单上的是否产生采购单信息 IsBuy=0未产生 1全部产生 2部分产生
                    SqlDbParameters parameterQS1 = new SqlDbParameters();
                    // This is the receipt's own number. Every path below starts from the
                    // Bill_BuyBill rows found by it and the bill type.
                    parameterQS1.Add("@billnumberId", model.BillNumberId);
                    // The type is paired with the number in every update and SELECT of this
                    // branch.
                    parameterQS1.Add("@billType", model.BillType);
                    // A receipt line can reach a requisition by four paths: request→ask→order→buy,
                    // request→order→buy, request→ask→buy and request→buy. Each statement in this
                    // batch handles one path and touches only the requisition lines found through
                    // it. Returned quantity counts against completion. Example: Qty 10, ReachQty
                    // 8, BackQty 2, incoming 3 gives 8-2+3=9, which is below 10, so IsBuy=2.
                    // ReachQty then becomes 11.
                    sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,PlanState=8,ReachQty=Bill_BuyRequestBill.ReachQty+dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_BuyRequestBill.ReachFloatQty+dbo.F_RoundQty(a.FloatQty),ReachTotal=Bill_BuyRequestBill.ReachTotal+dbo.F_RoundTotal(a.Total),ReachDiscountTotal=Bill_BuyRequestBill.ReachDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),ReachTaxTotal=Bill_BuyRequestBill.ReachTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                           from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                    // The index query must list the same four paths in the same order as the
                    // updates, so every requisition that changed is re-rolled.
                    sqlstr += @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on c.FromBillNumberID = brb.BillNumberID and c.FromBillType = brb.BillType and c.FromBillID = brb.Id
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType";

                    // Every receipt path unconditionally sets PlanState to 8, overwriting the 9
                    // that orders may have set.
                    sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,PlanState=8,ReachQty=Bill_BuyRequestBill.ReachQty+dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_BuyRequestBill.ReachFloatQty+dbo.F_RoundQty(a.FloatQty),ReachTotal=Bill_BuyRequestBill.ReachTotal+dbo.F_RoundTotal(a.Total),ReachDiscountTotal=Bill_BuyRequestBill.ReachDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),ReachTaxTotal=Bill_BuyRequestBill.ReachTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                    // Index SELECT for the request→order→buy path. It joins the order's source
                    // keys straight to the requisition and mirrors the second update.
                    sqlstr += union + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType";

                    // This is the path for a receipt taken straight from an inquiry, with no order
                    // in between.
                    sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,PlanState=8,ReachQty=Bill_BuyRequestBill.ReachQty+dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_BuyRequestBill.ReachFloatQty+dbo.F_RoundQty(a.FloatQty),ReachTotal=Bill_BuyRequestBill.ReachTotal+dbo.F_RoundTotal(a.Total),ReachDiscountTotal=Bill_BuyRequestBill.ReachDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),ReachTaxTotal=Bill_BuyRequestBill.ReachTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                    // Index SELECT for request→ask→buy. It follows the receipt's FromBill* keys to
                    // the inquiry and then the inquiry's source keys to the requisition.
                    sqlstr += union + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType";

                    // This is the path for a receipt taken straight from the requisition.
                    sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,PlanState=8,ReachQty=Bill_BuyRequestBill.ReachQty+dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_BuyRequestBill.ReachFloatQty+dbo.F_RoundQty(a.FloatQty),ReachTotal=Bill_BuyRequestBill.ReachTotal+dbo.F_RoundTotal(a.Total),ReachDiscountTotal=Bill_BuyRequestBill.ReachDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),ReachTaxTotal=Bill_BuyRequestBill.ReachTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                           from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty,Sum(Total) Total,Sum(DiscountTotal) DiscountTotal,Sum(TaxTotal) TaxTotal from dbo.Bill_BuyBill where BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                    // Index SELECT for request→buy, the last of the four. Because the SELECTs are
                    // joined with UNION ALL, a requisition reached by several paths or several
                    // receipt lines appears several times. The lookup below removes those repeats.
                    sqlstr += union + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_BuyRequestBill brb on a.FromBillNumberID = brb.BillNumberID and a.FromBillType = brb.BillType and a.FromBillID = brb.Id
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType";

                    // The line IsBuy values must be written before the index rollup reads them.
                    dbContext.Execute(sql, parameterQS1, dbContext.Transaction);

                    //批量更新选中计划单是否产生采购单标识
                    var dats = dbContext.Query<dynamic>(sqlstr, parameterQS1, dbContext.Transaction, true);
                    // Skips the rollup when no path reaches a stored requisition. An example is a
                    // receipt whose source keys match no requisition row.
                    if (dats.Any())
                    {
                        // Clearing sql keeps the receipt line updates out of the rollup batch.
                        // Otherwise they would run again and add the received amounts twice.
                        sql = "";
                        // A separate parameter set for the numbered rollup names.
                        SqlDbParameters parameterQS2 = new SqlDbParameters();
                        // Groups the returned rows by requisition, so each index row gets exactly
                        // one statement however many receipt lines or paths reached it.
                        var group = dats.ToLookup(a => new { BillNumberID = a.BillNumberID, BillType = a.BillType });
                        // The nth distinct requisition uses the parameter names ending in n,
                        // starting at 0.
                        int i = 0;
                        // Every statement targets a different index row, because the keys are
                        // distinct. Their order within the batch therefore does not change the
                        // result.
                        foreach (var item in group)
                        {
                            // The same three-state rollup as for orders, applied to IsBuy for each
                            // affected requisition.
                            sql += "update dbo.Bill_RequestIndex set IsBuy=(select case when count(*)=sum(Case When IsBuy=1 Then 1 Else 0 End) then 1 when sum(IsBuy)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID" + i + " and billtype=@BillType" + i + ") where billnumberid=@BillNumberID" + i + " and billtype=@BillType" + i + ";";
                            // The number and type are bound under the suffix used in the statement
                            // just appended.
                            parameterQS2.Add("@BillNumberID" + i, item.Key.BillNumberID);
                            // The type is needed along with the number, because both the subquery
                            // and the outer WHERE filter on it.
                            parameterQS2.Add("@BillType" + i, item.Key.BillType);
                            // Advances the suffix for the next distinct requisition.
                            i++;
                        }

                        // Sends all IsBuy rollups in one call. The line updates ran on the same
                        // transaction, so rolling it back undoes both together.
                        dbContext.Execute(sql, parameterQS2, dbContext.Transaction);
                    }
                }
            }
            else if (entity is BuyBackBillEntity)
            {
                //判断采购退货是否影响完成状态
                if (UserConfigSetting.BackAffectsCompleteStatus)
                {
                    // The cast and everything after it run only when the setting is on. With it
                    // off, a return leaves requisition lines and the index untouched.
                    var model = entity as BuyBackBillEntity;
                    // Returns link to the receipt through OldBill* and from there follow the
                    // receipt's own source chain. Lines without a receipt key are ignored.
                    if (model.Details.Where(a => a.OldBillNumberID != 0 && a.OldBillID != 0 && a.OldBillType != 0).Any())
                    {
                        // Collects the four return update statements. None of them touches
                        // ReachQty or PlanState; only the Back* totals and IsBuy change.
                        string sql = "";
                        // Collects the matching return SELECTs, which all start from
                        // Bill_BuyBackBill under the alias bbb.
                        string sqlstr = "";
                        // Joins the return SELECTs, as in the other branches.
                        string union = " union all ";

                        //更新请购单上的是否产生采购单退货信息 IsBuy=0未产生 1全部产生 2部分产生
                        SqlDbParameters parameterQS1 = new SqlDbParameters();
                        // This entity exposes BillNumberID, not BillNumberId as on the other
                        // entities.
                        parameterQS1.Add("@billnumberId", model.BillNumberID);
                        // The return's own type, paired with BillNumberID in every filter of this
                        // branch.
                        parameterQS1.Add("@billType", model.BillType);
                        // A return adds to BackQty and never lowers ReachQty. The flag test
                        // subtracts both the stored BackQty and this return's quantity from
                        // ReachQty and compares the result with the requisition Qty. Example: Qty
                        // 10, ReachQty 10, BackQty 0, return 2 gives 10-0-2=8, which is below 10,
                        // so IsBuy=2.
                        sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,BackQty=Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_BuyRequestBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty),BackTotal=Bill_BuyRequestBill.BackTotal+dbo.F_RoundTotal(a.Total),BackDiscountTotal=Bill_BuyRequestBill.BackDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),BackTaxTotal=Bill_BuyRequestBill.BackTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                    from (select d.FromBillNumberID,d.FromBillType,d.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBackBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    inner join dbo.Bill_AskPriceBill d on c.FromBillNumberID=d.BillNumberID and c.FromBillID=d.Id and c.FromBillType=d.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by d.FromBillNumberID,d.FromBillType,d.FromBillID) a
                                    where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                        // The return joins first to the receipt and then along the receipt's
                        // source chain, matching the four receipt paths above.
                        sqlstr += @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBackBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on c.FromBillNumberID = brb.BillNumberID and c.FromBillType = brb.BillType and c.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType";

                        // This is the return path where the receipt came from an order that was
                        // made directly from a requisition.
                        sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,BackQty=Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_BuyRequestBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty),BackTotal=Bill_BuyRequestBill.BackTotal+dbo.F_RoundTotal(a.Total),BackDiscountTotal=Bill_BuyRequestBill.BackDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),BackTaxTotal=Bill_BuyRequestBill.BackTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                     from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBackBill a
                                     inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                     inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                     where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a     
                                     where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                        // Index SELECT for return→receipt→order→requisition. It matches the second
                        // return update.
                        sqlstr += union + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBackBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType";

                        // This is the return path where the receipt came from an inquiry.
                        sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,BackQty=Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_BuyRequestBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty),BackTotal=Bill_BuyRequestBill.BackTotal+dbo.F_RoundTotal(a.Total),BackDiscountTotal=Bill_BuyRequestBill.BackDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),BackTaxTotal=Bill_BuyRequestBill.BackTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                     from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBackBill a    
                                     inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                     inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                     where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                     where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                        // Index SELECT for return→receipt→inquiry→requisition, following the
                        // receipt's FromBill* keys.
                        sqlstr += union + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBackBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType";

                        // This is the return path where the receipt came straight from a
                        // requisition.
                        sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,BackQty=Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_BuyRequestBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty),BackTotal=Bill_BuyRequestBill.BackTotal+dbo.F_RoundTotal(a.Total),BackDiscountTotal=Bill_BuyRequestBill.BackDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),BackTaxTotal=Bill_BuyRequestBill.BackTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                     from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyBackBill a    
                                     inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                     where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                     where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                        // Index SELECT for a return on a receipt taken directly from the
                        // requisition. It mirrors the last of the four return updates.
                        sqlstr += union + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyBackBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on a.FromBillNumberID = brb.BillNumberID and a.FromBillType = brb.BillType and a.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType";

                        // These updates run before the rollup, so the index sees the lowered IsBuy
                        // values.
                        dbContext.Execute(sql, parameterQS1, dbContext.Transaction);

                        //批量更新选中计划单是否产生采购单标识
                        var dats = dbContext.Query<dynamic>(sqlstr, parameterQS1, dbContext.Transaction, true);
                        // No rollup is sent when the return reaches no requisition along any of
                        // the four paths.
                        if (dats.Any())
                        {
                            // Clearing sql keeps the return line updates from running again inside
                            // the rollup batch. A second run would add the returned amounts to
                            // BackQty twice.
                            sql = "";
                            // Holds only the numbered parameters for the index statements.
                            SqlDbParameters parameterQS2 = new SqlDbParameters();
                            // Removes repeats from the UNION ALL, so each affected requisition's
                            // index row is recalculated once.
                            var group = dats.ToLookup(a => new { BillNumberID = a.BillNumberID, BillType = a.BillType });
                            // Suffix counter; the first requisition uses the names ending in 0.
                            int i = 0;
                            // One rollup statement per distinct requisition reached by the return.
                            foreach (var item in group)
                            {
                                // Recomputes the index IsBuy after the return. A requisition can
                                // fall from 1 to 2 here.
                                sql += "update dbo.Bill_RequestIndex set IsBuy=(select case when count(*)=sum(Case When IsBuy=1 Then 1 Else 0 End) then 1 when sum(IsBuy)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID" + i + " and billtype=@BillType" + i + ") where billnumberid=@BillNumberID" + i + " and billtype=@BillType" + i + ";";
                                // Bound under the current suffix, so it matches the names in the
                                // statement just appended.
                                parameterQS2.Add("@BillNumberID" + i, item.Key.BillNumberID);
                                // The type pairs with the number in both the subquery and the
                                // outer filter.
                                parameterQS2.Add("@BillType" + i, item.Key.BillType);
                                // Moves to the next suffix only after both parameters are added.
                                i++;
                            }

                            // All return rollups go out in one call on the caller's transaction.
                            dbContext.Execute(sql, parameterQS2, dbContext.Transaction);
                        }
                    }
                }
            }
            else if (entity is BuyGoodsExchange_SaveBillEntity)
            {
                //判断采购退货是否影响完成状态
                if (UserConfigSetting.BackAffectsCompleteStatus)
                {
                    // As with returns, the cast and every update here run only when returns are
                    // set to affect completion. With the setting off, an exchange changes nothing
                    // on the requisitions.
                    var model = entity as BuyGoodsExchange_SaveBillEntity;
                    // Only outgoing goods (DetailsOut) are checked. Incoming replacements do not
                    // count as a return against the requisition.
                    if (model.DetailsOut.Where(a => a.OldBillNumberID != 0 && a.OldBillID != 0 && a.OldBillType != 0).Any())
                    {
                        // Collects the four exchange update statements. Each one repeats the
                        // InOrOut=1 filter.
                        string sql = "";
                        // Collects the exchange SELECTs, which all start from
                        // Bill_BuyGoodsExchangeBill under the alias bbb.
                        string sqlstr = "";
                        // Joins the exchange SELECTs, as in the other branches.
                        string union = " union all ";

                        //更新请购单上的是否产生采购单退货信息 IsBuy=0未产生 1全部产生 2部分产生
                        SqlDbParameters parameterQS1 = new SqlDbParameters();
                        // The exchange entity exposes BillNumberID, with the same spelling as the
                        // return entity.
                        parameterQS1.Add("@billnumberId", model.BillNumberID);
                        // The exchange's own type, used together with the number in every filter
                        // below.
                        parameterQS1.Add("@billType", model.BillType);
                        // The InOrOut=1 filter limits the sums to the returned side of the
                        // exchange. Without it, incoming rows would also be added to BackQty.
                        sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,BackQty=Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_BuyRequestBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty),BackTotal=Bill_BuyRequestBill.BackTotal+dbo.F_RoundTotal(a.Total),BackDiscountTotal=Bill_BuyRequestBill.BackDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),BackTaxTotal=Bill_BuyRequestBill.BackTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                    from (select d.FromBillNumberID,d.FromBillType,d.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyGoodsExchangeBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    inner join dbo.Bill_AskPriceBill d on c.FromBillNumberID=d.BillNumberID and c.FromBillID=d.Id and c.FromBillType=d.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1  Group by d.FromBillNumberID,d.FromBillType,d.FromBillID) a
                                    where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                        // The index query also filters InOrOut=1, so it matches the requisitions
                        // updated above.
                        sqlstr += @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyGoodsExchangeBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on c.FromBillNumberID = brb.BillNumberID and c.FromBillType = brb.BillType and c.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType and bbb.InOrOut=1";

                        // Exchange path through receipt→order→requisition. Like every statement
                        // here it keeps InOrOut=1, so replacement goods never add to BackQty.
                        sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,BackQty=Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_BuyRequestBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty),BackTotal=Bill_BuyRequestBill.BackTotal+dbo.F_RoundTotal(a.Total),BackDiscountTotal=Bill_BuyRequestBill.BackDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),BackTaxTotal=Bill_BuyRequestBill.BackTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                     from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyGoodsExchangeBill a
                                     inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                     inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                     where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a     
                                     where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                        // Index SELECT for the receipt→order→requisition path. It keeps the same
                        // InOrOut=1 filter as its update.
                        sqlstr += union + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyGoodsExchangeBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType and bbb.InOrOut=1";

                        // Exchange path through receipt→inquiry→requisition, following the
                        // receipt's FromBill* keys to the inquiry.
                        sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,BackQty=Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_BuyRequestBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty),BackTotal=Bill_BuyRequestBill.BackTotal+dbo.F_RoundTotal(a.Total),BackDiscountTotal=Bill_BuyRequestBill.BackDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),BackTaxTotal=Bill_BuyRequestBill.BackTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                     from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyGoodsExchangeBill a    
                                     inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                     inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                     where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                     where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                        // Index SELECT for the inquiry path, filtered to outgoing rows like its
                        // update.
                        sqlstr += union + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyGoodsExchangeBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on b.FromBillNumberID = brb.BillNumberID and b.FromBillType = brb.BillType and b.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType and bbb.InOrOut=1";

                        // Exchange path for a receipt taken directly from the requisition.
                        // Example: Qty 10, ReachQty 10, BackQty 2, and 1 sent back gives 10-2-1=7.
                        // That is below 10, so IsBuy=2, and BackQty becomes 3.
                        sql += @"update dbo.Bill_BuyRequestBill set IsBuy=case when Bill_BuyRequestBill.ReachQty-Bill_BuyRequestBill.BackQty-dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,BackQty=Bill_BuyRequestBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_BuyRequestBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty),BackTotal=Bill_BuyRequestBill.BackTotal+dbo.F_RoundTotal(a.Total),BackDiscountTotal=Bill_BuyRequestBill.BackDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),BackTaxTotal=Bill_BuyRequestBill.BackTaxTotal+dbo.F_RoundTotal(a.TaxTotal)
                                     from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_BuyGoodsExchangeBill a    
                                     inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType
                                     where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                     where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;";
                        // Index SELECT for the direct path, the last of four, in the same order as
                        // the updates.
                        sqlstr += union + @"select brb.BillNumberID,brb.BillType from dbo.Bill_BuyGoodsExchangeBill bbb
                                           inner join dbo.Bill_BuyBill a on bbb.OldBillNumberID=a.BillNumberId and bbb.OldBillID=a.ID and bbb.OldBillType=a.BillType
                                           inner join dbo.Bill_BuyRequestBill brb on a.FromBillNumberID = brb.BillNumberID and a.FromBillType = brb.BillType and a.FromBillID = brb.Id
                                           where bbb.BillNumberID=@billnumberId and bbb.BillType=@billType and bbb.InOrOut=1";

                        // These run in the same transaction, before the index rollup below.
                        dbContext.Execute(sql, parameterQS1, dbContext.Transaction);

                        //批量更新选中计划单是否产生采购单标识
                        var dats = dbContext.Query<dynamic>(sqlstr, parameterQS1, dbContext.Transaction, true);
                        // The rollup is skipped when no outgoing exchange row reaches a stored
                        // requisition.
                        if (dats.Any())
                        {
                            // Clearing sql keeps the exchange line updates from running a second
                            // time inside the rollup batch.
                            sql = "";
                            // A new set for the numbered rollup parameters only.
                            SqlDbParameters parameterQS2 = new SqlDbParameters();
                            // Groups by requisition, so repeated rows from the four UNION ALL
                            // paths give one index statement each.
                            var group = dats.ToLookup(a => new { BillNumberID = a.BillNumberID, BillType = a.BillType });
                            // Suffix counter for the parameter names, starting at 0.
                            int i = 0;
                            // One rollup statement per distinct requisition reached by the
                            // exchange.
                            foreach (var item in group)
                            {
                                // The same IsBuy rollup as for returns, limited to requisitions
                                // reached by the exchange's outgoing lines.
                                sql += "update dbo.Bill_RequestIndex set IsBuy=(select case when count(*)=sum(Case When IsBuy=1 Then 1 Else 0 End) then 1 when sum(IsBuy)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID" + i + " and billtype=@BillType" + i + ") where billnumberid=@BillNumberID" + i + " and billtype=@BillType" + i + ";";
                                // Bound under the current suffix to match the statement just
                                // appended.
                                parameterQS2.Add("@BillNumberID" + i, item.Key.BillNumberID);
                                // The type is bound alongside the number, as both filters require.
                                parameterQS2.Add("@BillType" + i, item.Key.BillType);
                                // Advances the suffix after both parameters are in place.
                                i++;
                            }

                            // Sends every exchange rollup in one call, on the same transaction as
                            // the line updates.
                            dbContext.Execute(sql, parameterQS2, dbContext.Transaction);
                        }
                    }
                }
            }
        }
    }
}
