/*
 * Saves the detail rows of a purchase request bill inside the caller's transaction by comparing
 * the entity's details with the rows already stored under the same BillNumberId and BillType. If
 * no rows are stored yet, every detail is stamped with the header keys and inserted. For an
 * audited bill, only stored rows in plan state 3 or 4 are rewritten and marked 4, and nothing else
 * changes. Otherwise new details are inserted, editable rows are updated, editable rows missing
 * from the entity are deleted, and rows in states 5, 6, 8 or 9 only get a new ShowOrder, with MRP
 * link cleanup and recalculation wrapped around these changes in one SQL batch. When rows were
 * added or deleted, the header flags in Bill_RequestIndex are recomputed, and any exception is
 * logged and passed on as a fixed error message through BillHandleResultException.ThrowError.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{
    /// <summary>
    /// 请购单领域服务
    /// </summary>
    public partial class BuyRequestBillDomainService : BillBaseDominService, IBuyRequestBillDomainService, ITransientDependency
    {
        #region 内部获取方法 
        /// <summary>
        /// 保存在途单的单据明细Detail
        /// </summary>
        /// <param name="doMainContext">dto</param>
        private void BillDetailDTSave(DomainEntityContext<BuyRequestBillEntity> doMainContext)
        {
            // Every database call below runs on doMainContext.dbContext.Transaction, so the whole
            // save is part of the caller's transaction. Any exception ends in the catch at the
            // bottom.
            try
            {
                //判断是否单据新增
                var sql1 = @"select ID,PlanState,IsStop,IsAsk,IsBuy,IsOrder from dbo.Bill_BuyRequestBill where BillNumberId=@BillNumberId and BillType=@BillType";
                // This parameter object serves only the lookup of stored rows; it is replaced by a
                // new one before the save batch is built.
                var param = new SqlDbParameters();
                param.Add("@BillNumberId", doMainContext.Entity.BillNumberId);
                param.Add("@BillType", doMainContext.Entity.BillType);
                // The stored rows come back as dynamic objects, so ID and PlanState are resolved
                // at run time. ID is cast to long wherever it is compared with entity detail IDs.
                var selectOld = doMainContext.dbContext.Query<dynamic>(sql1, param, doMainContext.dbContext.Transaction).ToList();
                //原来单据
                var orderids = selectOld.Select(a => (long)a.ID).ToList();
                // An empty result means the bill has no stored details yet, which sends control to
                // the plain insert in the else branch. Otherwise the entity is merged into the
                // stored rows.
                if (orderids.Any())
                {
                    //更新原来没有的
                    var sql = "";
                    param = new SqlDbParameters();
                    // For an audited bill the method only rewrites rows whose stored PlanState is
                    // 3 or 4 and then returns. New details are not inserted, missing details are
                    // not deleted, and the MRP and index steps below never run.
                    if (doMainContext.Entity.IfAudit == 1) //如果是审核通过，就不能删除，只能修改
                    {
                        //如果存在待配比或已修改的明细
                        if (selectOld.Any(a => a.PlanState == 3 || a.PlanState == 4))
                        {
                            // Picks the entity details whose ID matches a stored row in state 3 or
                            // 4; details in other states or with ID 0 or below are left out.
                            // Example: stored rows 10 (state 3) and 11 (state 1) with entity
                            // details 10, 11 and 0 give just detail 10.
                            var updateDetails = doMainContext.Entity.Details.Where(b => selectOld.Where(a => a.PlanState == 3 || a.PlanState == 4).Select(a => a.ID).Contains(b.ID)).ToList();

                            //待配比的更新内容
                            sql = @"update dbo.Bill_BuyRequestBill set
		                                RequestDate = @RequestDate, 
                                        EID = @EID,
                                        ItemID = @ItemID,              
                                        DealBID = @DealBID,
                                        SuggestOrderDate=@SuggestOrderDate,
                                        UID=@UID,              
                                        MUID = @MUID,
                                        IsBaseUnitID=@IsBaseUnitID,
                                        Qty=@Qty,
                                        Price = @Price,
                                        Total = @Total,
                                        Tax = @Tax,
                                        TaxPrice = @TaxPrice,
                                        TaxTotal = @TaxTotal,
                                        TaxMoney = @TaxMoney,
                                        Discount = @Discount,
                                        DiscountPrice = @DiscountPrice,
                                        DiscountTotal = @DiscountTotal,
                                        MDiscountPrice = @MDiscountPrice,
                                        MQty = @MQty,
                                        MUnitRate = @MUnitRate,
                                        MUnitMsg = @MUnitMsg,
                                        MPrice = @MPrice,
                                        MTaxPrice = @MTaxPrice,
                                        FloatUID = @FloatUID,
                                        FloatUnitRate = @FloatUnitRate,
                                        FloatUnitMsg = @FloatUnitMsg,
                                        FloatQty = @FloatQty,
                                        PriceSource = @PriceSource,
                                        Remarks = @Remarks,
                                        PBUsercodeID = @PBUsercodeID,
                                        PlanState = @PlanState,
                                        ShowOrder = @ShowOrder where id=@ID;";
                            // PlanState is set to 4 instead of being taken from the entity, so a
                            // row in state 3 that is saved here ends in state 4. PID is not
                            // written on this path.
                            var list = updateDetails.Select(a => new
                            {
                                a.ID,
                                a.RequestDate,
                                a.EID,
                                a.ItemID,
                                a.DealBID,
                                a.SuggestOrderDate,
                                a.UID,
                                a.MUID,
                                a.IsBaseUnitID,
                                a.Qty,
                                a.Price,
                                a.Total,
                                a.Tax,
                                a.TaxPrice,
                                a.TaxTotal,
                                a.TaxMoney,
                                a.Discount,
                                a.DiscountPrice,
                                a.DiscountTotal,
                                a.MDiscountPrice,
                                a.MQty,
                                a.MUnitRate,
                                a.MUnitMsg,
                                a.MPrice,
                                a.MTaxPrice,
                                a.FloatUID,
                                a.FloatUnitRate,
                                a.FloatUnitMsg,
                                a.FloatQty,
                                a.PriceSource,
                                a.Remarks,
                                a.PBUsercodeID,
                                PlanState = 4,
                                a.ShowOrder
                            });
                            doMainContext.dbContext.Execute(sql, list, doMainContext.dbContext.Transaction);
                        }

                        // The return sits outside the state check, so an audited bill ends here
                        // even when no stored row is in state 3 or 4.
                        return;
                    }
                    // Stored rows whose PlanState is 9, 8, 5 or 6 are never deleted and never get
                    // their content rewritten; the only change they receive is their ShowOrder.
                    var notdeleteStatus = new List<int>() { 9, 8, 5, 6 };
                    // IDs above zero are details that already exist in the table, and ID 0 or
                    // below marks a detail not yet inserted. The query is lazy, but the ToList
                    // calls in the three sets below materialise it before any insert happens.
                    var existIds = doMainContext.Entity.Details.Where(a => a.ID > 0).Select(a => a.ID);
                    // Three disjoint sets are built. Editable rows still present in the entity get
                    // a full update, locked rows still present get only their order, and editable
                    // stored rows absent from the entity are deleted. Example: stored 10 (state
                    // 1), 11 (state 5), 12 (state 1) and 13 (state 6) with entity IDs 10 and 11
                    // give update {10}, order-only {11} and delete {12}; row 13 stays untouched
                    // although it is missing.
                    var selectUpdateIds = existIds.Intersect(orderids).Intersect(selectOld.Where(a => !notdeleteStatus.Contains(a.PlanState)).Select(b => (long)b.ID).ToList()).ToList().ToList();
                    //不可修改状态的只更新顺序
                    var selectUpdateIds2 = existIds.Intersect(orderids).Intersect(selectOld.Where(a => notdeleteStatus.Contains(a.PlanState)).Select(b => (long)b.ID).ToList()).ToList().ToList();
                    //删除有的
                    var selectDeleteIds = orderids.Except(existIds).Intersect(selectOld.Where(a => !notdeleteStatus.Contains(a.PlanState)).Select(b => (long)b.ID).ToList()).ToList().ToList();

                    // The batch opens with MRP cleanup. It runs only when the ProdcutClassify
                    // setting is 1 or 999 and this bill has MRP links of type 4. It calls
                    // Gp_MRP_DealBillDelete, clears ReachQty, ReachFloatQty and IsGenerate on the
                    // Bill_MRPBuy rows linked to details not listed in @mrpids, and then drops
                    // those links.
                    sql += "IF EXISTS(SELECT TOP 1 1 FROM dbo.Sys_SysData WHERE SubName='ProdcutClassify' AND (SubValue='1' OR SubValue='999'))\r\n\t                        BEGIN\r\n                                IF EXISTS(SELECT TOP 1 1 FROM dbo.Bill_MRPBills_Relation WHERE ReachBillNumberID=@BillNumberId AND ReachBillType=@BillType AND MRPSuggestionType=4)\r\n\t                             BEGIN\t\r\n\t\t                            EXEC Gp_MRP_DealBillDelete @BillNumberId,@BillType,4\r\n\t\t\r\n\t\t                            --删除不在的\t\t\t\r\n\t\t                            UPDATE A SET A.ReachQty=0,A.ReachFloatQty=0,A.IsGenerate=0 \r\n\t\t                            FROM dbo.Bill_MRPBuy A\r\n\t\t                            JOIN (SELECT * FROM dbo.Bill_MRPBills_Relation WHERE ReachBillNumberID=@BillNumberId AND ReachBillType=@BillType AND MRPSuggestionType=4 AND ReachBillID NOT IN (select a from dbo.f_split(@mrpids,','))) B\r\n\t\t                            ON A.BillNumberID=B.MRPBillNumberID AND A.BillType=B.MRPBillType AND A.ID=B.MRPSuggestionID AND B.MRPSuggestionType=4\r\n\t\t\r\n\t\t                            DELETE FROM dbo.Bill_MRPBills_Relation WHERE ReachBillNumberID=@BillNumberId AND ReachBillType=@BillType AND MRPSuggestionType=4 AND ReachBillID NOT IN (select a from dbo.f_split(@mrpids,','))\r\n\t                             END\r\n                             END;";
                    // @mrpids lists the stored IDs that survive this save, which is every stored
                    // ID except the ones about to be deleted, joined with commas for dbo.f_split.
                    // With stored 10, 11, 12 and 13 and delete {12}, it is "10,11,13".
                    param.Add("@mrpids", string.Join(",", orderids.Except(selectDeleteIds)));
                    if (doMainContext.Entity.Details.Where(a => a.ID <= 0).Any())
                    {
                        // New details get the header's BillNumberId and BillType so they are
                        // stored under the same keys the lookup above used.
                        doMainContext.Entity.Details.Where(a => a.ID <= 0).ToList().ForEach(a =>
                        {
                            a.BillNumberId = doMainContext.Entity.BillNumberId;
                            a.BillType = doMainContext.Entity.BillType;
                        });

                        // The insert runs at once on the transaction, before the batch in sql is
                        // executed, so the new rows are already in the table when the batch's MRP
                        // steps run.
                        doMainContext.dbContext.Insert(doMainContext.Entity.Details.Where(a => a.ID <= 0), doMainContext.dbContext.Transaction);
                    }
                    if (selectDeleteIds.Any())
                    {
                        // The IDs go in as one comma-separated string that dbo.f_split breaks up
                        // in SQL, so the delete needs a single parameter whatever the number of
                        // rows.
                        sql += "delete from dbo.Bill_BuyRequestBill where ID in (select a from dbo.f_split(@deleteIds,','));";
                        param.Add("@deleteIds", string.Join(",", selectDeleteIds));
                    }
                    if (selectUpdateIds.Any())
                    {
                        if (selectUpdateIds.Any())
                        {
                            // Only the editable rows chosen above are projected. Unlike the
                            // audited path, this update also writes PID and derives PlanState from
                            // the stored value, changing 3 to 4 and leaving other states as they
                            // are.
                            var list = doMainContext.Entity.Details.Where(a => selectUpdateIds.Contains(a.ID)).Select(a => new
                            {
                                a.ID,
                                a.RequestDate,
                                a.PID,
                                a.EID,
                                a.ItemID,
                                a.DealBID,
                                a.SuggestOrderDate,
                                a.UID,
                                a.MUID,
                                a.IsBaseUnitID,
                                a.Qty,
                                a.Price,
                                a.Total,
                                a.Tax,
                                a.TaxPrice,
                                a.TaxTotal,
                                a.TaxMoney,
                                a.Discount,
                                a.DiscountPrice,
                                a.DiscountTotal,
                                a.MDiscountPrice,
                                a.MQty,
                                a.MUnitRate,
                                a.MUnitMsg,
                                a.MPrice,
                                a.MTaxPrice,
                                a.FloatUID,
                                a.FloatUnitRate,
                                a.FloatUnitMsg,
                                a.FloatQty,
                                a.PriceSource,
                                a.Remarks,
                                a.PBUsercodeID,
                                a.ShowOrder
                            });
                            var sql2 = @"update dbo.Bill_BuyRequestBill set
		                                RequestDate = @RequestDate, 
                                        PID = @PID, 
                                        EID = @EID,
                                        ItemID = @ItemID,              
                                        DealBID = @DealBID,
                                        SuggestOrderDate=@SuggestOrderDate,
                                        UID=@UID,              
                                        MUID = @MUID,
                                        IsBaseUnitID=@IsBaseUnitID,
                                        Qty=@Qty,
                                        Price = @Price,
                                        Total = @Total,
                                        Tax = @Tax,
                                        TaxPrice = @TaxPrice,
                                        TaxTotal = @TaxTotal,
                                        TaxMoney = @TaxMoney,
                                        Discount = @Discount,
                                        DiscountPrice = @DiscountPrice,
                                        DiscountTotal = @DiscountTotal,
                                        MDiscountPrice = @MDiscountPrice,
                                        MQty = @MQty,
                                        MUnitRate = @MUnitRate,
                                        MUnitMsg = @MUnitMsg,
                                        MPrice = @MPrice,
                                        MTaxPrice = @MTaxPrice,
                                        FloatUID = @FloatUID,
                                        FloatUnitRate = @FloatUnitRate,
                                        FloatUnitMsg = @FloatUnitMsg,
                                        FloatQty = @FloatQty,
                                        PriceSource = @PriceSource,
                                        Remarks = @Remarks,
                                        PBUsercodeID = @PBUsercodeID,
                                        PlanState=case when PlanState=3 then 4 else PlanState end,
                                        ShowOrder = @ShowOrder where id=@id;";//如果原来是待配比，但是细表修改了，改成整单修改状态
                            // This update runs immediately and separately from the batch, so it is
                            // already applied before the delete and order statements collected in
                            // sql run.
                            doMainContext.dbContext.Execute(sql2, list, doMainContext.dbContext.Transaction);
                        }
                    }
                    // Each locked row gets its own statement with index-suffixed parameter names,
                    // such as @ShowOrders0 and @ids0 for the first row, so the names stay unique
                    // within the single batch.
                    if (selectUpdateIds2.Any())
                    {
                        for (int i = 0; i < selectUpdateIds2.Count(); i++)
                        {
                            var order = selectOld.SingleOrDefault(a => a.ID == selectUpdateIds2[i]);
                            // The ID was taken from the entity's own details, so a match exists.
                            // Only its ShowOrder is used.
                            var addressdelivery = doMainContext.Entity.Details.First(a => a.ID == selectUpdateIds2[i]);
                            sql += $"update dbo.Bill_BuyRequestBill set\r\n                                      ShowOrder = @ShowOrders{i} where id=@ids{i};";
                            param.Add($"@ShowOrders{i}", addressdelivery.ShowOrder);
                            param.Add($"@ids{i}", selectUpdateIds2[i]);
                        }
                    }

                    // The batch closes with Gp_MRP_DealBillUpdate under the same setting and
                    // type-4 link checks as the cleanup at its start, so it runs after the links,
                    // deletes and order updates earlier in the batch.
                    sql +=
                        @"	--处理mrp(生产版)
	                        IF EXISTS(SELECT TOP 1 1 FROM dbo.Sys_SysData WHERE SubName='ProdcutClassify' AND (SubValue='1' OR SubValue='999'))
	                        BEGIN
		                        IF EXISTS(SELECT TOP 1 1 FROM dbo.Bill_MRPBills_Relation WHERE ReachBillNumberID=@BillNumberId AND ReachBillType=@BillType AND MRPSuggestionType=4)
		                        BEGIN	
			                        --更新reachqty
			                        EXEC Gp_MRP_DealBillUpdate @BillNumberID,@BillType,4
		                        END
	                        END;";
                    // The header keys are added last but are used by the MRP segments at both ends
                    // of the batch, which is sent once with every parameter collected above.
                    param.Add("@BillNumberId", doMainContext.Entity.BillNumberId);
                    param.Add("@BillType", doMainContext.Entity.BillType);

                    // By this point sql always holds the two MRP segments, so the batch is sent on
                    // every non-audited save of a bill that already had rows.
                    if (!string.IsNullOrEmpty(sql))
                        doMainContext.dbContext.Execute(sql, param, doMainContext.dbContext.Transaction);
                    //存在新增或删除时也要走
                    if (doMainContext.Entity.Details.Where(a => a.ID <= 0).Any() || selectDeleteIds.Any())
                    {
                        //处理请购单在单下状态Bill_RequestIndex（关联单据为0为未处理，部分关联为2，全部关联为1）
                        param = new SqlDbParameters();
                        // Each flag is recomputed over all stored detail rows of the bill: 1 when
                        // every row has it set to 1, 0 when the sum is 0, and otherwise 2.
                        // Example: IsBuy values 1, 1 and 0 give a count of 3 against two ones and
                        // a sum of 2, so IsBuy becomes 2. The updates above never write these flag
                        // columns, so only inserts and deletes can change the result.
                        sql = @"update dbo.Bill_RequestIndex set 
                                IsBuy=(select case when count(*)=sum(case when IsBuy=1 then 1 else 0 end) then 1 when sum(IsBuy)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID and billtype=@BillType),
                                IsOrder=(select case when count(*)=sum(case when IsOrder=1 then 1 else 0 end) then 1 when sum(IsOrder)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID and billtype=@BillType),
                                IsAsk=(select case when count(*)=sum(case when IsAsk=1 then 1 else 0 end) then 1 when sum(IsAsk)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID and billtype=@BillType),
                                IsStop=(select case when count(*)=sum(case when IsStop=1 then 1 else 0 end) then 1 when sum(IsStop)=0 then 0 else 2 end from dbo.Bill_BuyRequestBill where billnumberid=@BillNumberID and billtype=@BillType)  
                                where billnumberid=@BillNumberID and billtype=@BillType;";
                        param.Add("@BillNumberID", doMainContext.Entity.BillNumberId);
                        param.Add("@BillType", doMainContext.Entity.BillType);

                        doMainContext.dbContext.Execute(sql, param, doMainContext.dbContext.Transaction);
                    }
                }
                else
                {
                    //新增加
                    doMainContext.Entity.Details.ForEach(a =>
                    {
                        // With no stored rows, every detail is treated as new whatever ID it
                        // carries, so all of them are stamped with the header keys and inserted.
                        a.BillNumberId = doMainContext.Entity.BillNumberId;
                        a.BillType = doMainContext.Entity.BillType;
                    });

                    doMainContext.dbContext.Insert(doMainContext.Entity.Details.AsEnumerable(), doMainContext.dbContext.Transaction);
                }

            }
            catch (Exception ex)
            {
                // The log keeps the original exception message, while the caller only gets the
                // fixed text passed to BillHandleResultException.ThrowError.
                Logger.Error("保存请购单失败！" + ex.Message);
                BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
            }
        }
        #endregion
    }
}
