/*
 * Saves a batch of generated purchase bills inside one database transaction and copies
 * user-defined field values from each bill's source bill onto it. BatchGenerateSave puts each
 * entity in turn into the shared BuyBillEntity field and then calls SaveCore,
 * BatchGenerateCopyUserDefine, UpdateBillAuditState and RecordBillOperationLog on it, all through
 * the shared IDbContext. One failure rolls back the whole batch and returns an error result
 * instead of throwing. A context the method creates for itself is disposed and cleared at the end;
 * a context passed in is left on the instance.
 */
using AutoMapper;
using Galbenia.Dependency;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    public partial class BuyBillDomainService : IBuyBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 批量生成单据保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillBatchHandleResult BatchGenerateSave(IList<BuyBillEntity> entity, TelriDor.Web.Logger.BillOperationLog.BillOperationType operationType = TelriDor.Web.Logger.BillOperationLog.BillOperationType.BatchGenBill, IDbContext dbContext = null)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // A passed context is stored on the instance so that SaveCore and the other helpers
            // run on the caller's connection and transaction.
            if (dbContext != null)
            {
                this.IDbContext = dbContext;
            }
            // This also stays false when no context is passed but the instance already holds one;
            // only a context created here is disposed in the finally block.
            bool autoCommit = IDbContext == null;

            try
            {
                // The new context gets its own transaction. A reused context is expected to have
                // one already, because Commit and Rollback below run in either case.
                if (autoCommit)
                {
                    IDbContext = DbContextFacotry.Create();
                    IDbContext.BeginTransaction();
                }
                try
                {


                    // These lists are filled in step with the loop, so position i in both refers
                    // to the i-th saved bill.
                    IList<long> billNumbers = new List<long>();
                    IList<string> billCodes = new List<string>();
                    foreach (var item in entity)
                    {
                        // Flags the entity as batch-generated before SaveCore reads it.
                        item.BatchAutoBill = true;
                        // The helpers take no parameters and work on this field, so it must be set
                        // before each call.
                        BuyBillEntity = item;
                        SaveCore(false);
                        // Runs after SaveCore because the copy SQL joins the new bill's detail
                        // rows by @billnumberid, and those rows must already exist in the open
                        // transaction.
                        BatchGenerateCopyUserDefine();
                        billNumbers.Add(BuyBillEntity.BillNumberId);
                        // Codes are wrapped as 【code】, e.g. bill code A01 gives "【A01】", and
                        // returned as MetaData.
                        billCodes.Add(string.Format("【{0}】", item.BillCode));
                        UpdateBillAuditState(this.IDbContext, BuyBillEntity);
                        RecordBillOperationLog(BuyBillEntity.BillNumberId, (int)BuyBillEntity.BillType, item.BillCode, item.BillDate, BuyBillEntity.DealBID, BuyBillEntity.BID, BuyBillEntity.EID, BuyBillEntity.DID, BuyBillEntity.NTotalMoney, operationType, true);
                    }
                    // Commits only after every entity has been saved. On success the result
                    // carries all ids and codes with an empty message.
                    IDbContext.Commit();
                    return new BillBatchHandleResult { BillNumberid = billNumbers, Message = "", State = BillHandleState.Success, MetaData = billCodes };
                }
                catch (BillHandleResultException ex)
                {
                    // A BillHandleResultException supplies its own handled message. Nothing from
                    // the batch is kept, so the id list is empty and MetaData is not set.
                    IDbContext.Rollback();
                    return new BillBatchHandleResult { BillNumberid = new List<long>(), Message = ex.HandleResult.Message, State = BillHandleState.Error };
                }
                catch (Exception ex)
                {
                    // Any other exception also rolls back the whole batch and returns its message
                    // as an error result.
                    IDbContext.Rollback();
                    return new BillBatchHandleResult { BillNumberid = new List<long>(), Message = ex.Message, State = BillHandleState.Error };
                }
            }
            finally
            {
                // Clearing the field after disposal means the next call with no context creates a
                // fresh one instead of reusing a disposed object.
                if (autoCommit && this.IDbContext != null)
                {
                    this.IDbContext.Dispose();
                    this.IDbContext = null;
                }
            }
        }


        /// <summary>
        /// 接单批量生成
        /// </summary>
        private void BatchGenerateCopyUserDefine()
        {
            // Header-level insert: copies UD1 to UD50 from the source bill's row in its
            // user-defined index table onto the new bill's number and type. Every branch below
            // appends to this SQL, so it always runs together with the detail copy.
            var SqlAppend = string.Format(@"insert into {0} 
                       select @billnumberid as BillNumberID,@billtype as BillType,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {1} where billnumberid=@frombillnumberid and billtype=@frombilltype;

                     ", BillTypeOfTable.GetUserdefineIndexTable(BuyBillEntity.BillType), BillTypeOfTable.GetUserdefineIndexTable((BillType)BuyBillEntity.FromBillType));
            // The source bill type picks which detail link columns and join rules are used for
            // copying the detail-level fields.
            if ((BillType)BuyBillEntity.FromBillType == BillType.BUYORDER_VCHTYPE)
            {
                // Two detail inserts. InOrOut=0 source rows match new detail rows through
                // frombillid, limited to rows with FromFailBillID=0. InOrOut=1 rows, read through
                // the table from GetDetailTable2, match through FromFailBillID instead. Each new
                // row takes the new detail ID c.ID followed by a 0 column.
                SqlAppend += string.Format(@"insert into {0} 
                       select @billnumberid as BillNumberID,@billtype as BillType,c.ID,0,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {1} a
                       inner join {2} b on a.Billnumberid=b.billnumberid and a.billtype=b.billtype and a.id=b.id
                       inner join (select * from {3} where billnumberid=@billnumberid and billtype=@billtype) c on c.frombillnumberid=b.billnumberid and c.frombilltype=b.billtype and c.frombillid=b.id and c.FromFailBillID=0
                       where a.InOrOut=0 and a.id in (select a from dbo.f_split(@frombillids,',')) and a.billtype in (select a from dbo.f_split(@frombilltypes,',')) and a.billnumberid in (select a from dbo.f_split(@frombillnumberids,','));
                       insert into {4} 
                       select @billnumberid as BillNumberID,@billtype as BillType,c.ID,0,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {5} a
                       inner join {6} b on a.Billnumberid=b.billnumberid and a.billtype=b.billtype and a.id=b.id
                       inner join (select * from {7} where billnumberid=@billnumberid and billtype=@billtype) c on c.frombillnumberid=b.billnumberid and c.frombilltype=b.billtype and c.FromFailBillID=b.id 
                       where a.InOrOut=1 and a.id in (select a from dbo.f_split(@fromfailbillids,',')) and a.billtype in (select a from dbo.f_split(@frombilltypes,',')) and a.billnumberid in (select a from dbo.f_split(@frombillnumberids,','));"

                     , BillTypeOfTable.GetUserDefineDetailTable(this.BuyBillEntity.BillType), BillTypeOfTable.GetUserDefineDetailTable((BillType)BuyBillEntity.FromBillType), BillTypeOfTable.GetDetailTable((BillType)BuyBillEntity.FromBillType), BillTypeOfTable.GetDetailTable(this.BuyBillEntity.BillType), BillTypeOfTable.GetUserDefineDetailTable(this.BuyBillEntity.BillType), BillTypeOfTable.GetUserDefineDetailTable((BillType)BuyBillEntity.FromBillType), BillTypeOfTable.GetDetailTable2((BillType)BuyBillEntity.FromBillType), BillTypeOfTable.GetDetailTable(this.BuyBillEntity.BillType)
                     );
                // Each list parameter is the details' values joined with commas, e.g. FromBillID
                // 11 and 12 give "11,12", which dbo.f_split turns back into rows. Ids, types and
                // numbers are filtered as separate lists, and the join to c pairs them up row by
                // row.
                IDbContext.Execute(SqlAppend, new
                {
                    billnumberid = BuyBillEntity.BillNumberId,
                    billtype = BuyBillEntity.BillType,
                    frombillnumberid = BuyBillEntity.FromBillNumberID,
                    frombilltype = BuyBillEntity.FromBillType,
                    frombillids = string.Join(",", BuyBillEntity.Details.Select(a => a.FromBillID)),
                    fromfailbillids = string.Join(",", BuyBillEntity.Details.Select(a => a.FromFailBillID)),
                    frombillnumberids = string.Join(",", BuyBillEntity.Details.Select(a => a.FromBillNumberID)),
                    frombilltypes = string.Join(",", BuyBillEntity.Details.Select(a => a.FromBillType))
                }, IDbContext.Transaction);
            }
            else if ((BillType)BuyBillEntity.FromBillType == BillType.INVOICE_BUY_VCHTYPE)
            {
                // For an invoice source, the detail copy matches only through frombillid and has
                // no InOrOut split.
                SqlAppend += string.Format(@"insert into {0} 
                       select @billnumberid as BillNumberID,@billtype as BillType,c.ID,0,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {1} a
                       inner join {2} b on a.Billnumberid=b.billnumberid and a.billtype=b.billtype and a.id=b.id
                       inner join (select * from {3} where billnumberid=@billnumberid and billtype=@billtype) c on c.frombillnumberid=b.billnumberid and c.frombilltype=b.billtype and c.frombillid=b.id
                       where a.id in (select a from dbo.f_split(@frombillids,',')) and a.billtype in (select a from dbo.f_split(@frombilltypes,',')) and a.billnumberid in (select a from dbo.f_split(@frombillnumberids,','));"

                     , BillTypeOfTable.GetUserDefineDetailTable(this.BuyBillEntity.BillType), BillTypeOfTable.GetUserDefineDetailTable((BillType)BuyBillEntity.FromBillType), BillTypeOfTable.GetDetailTable((BillType)BuyBillEntity.FromBillType), BillTypeOfTable.GetDetailTable(this.BuyBillEntity.BillType)
                     );
                // Here the lists are built from the details' OrderBill columns rather than the
                // FromBill ones, unlike the other two branches.
                IDbContext.Execute(SqlAppend, new
                {
                    billnumberid = BuyBillEntity.BillNumberId,
                    billtype = BuyBillEntity.BillType,
                    frombillnumberid = BuyBillEntity.FromBillNumberID,
                    frombilltype = BuyBillEntity.FromBillType,
                    frombillids = string.Join(",", BuyBillEntity.Details.Select(a => a.OrderBillID)),
                    frombillnumberids = string.Join(",", BuyBillEntity.Details.Select(a => a.OrderBillNumberID)),
                    frombilltypes = string.Join(",", BuyBillEntity.Details.Select(a => a.OrderBillType))
                }, IDbContext.Transaction);
            }
            else
            {
                // Any other source type uses the same single detail insert as the invoice branch,
                // linked through frombillid.
                SqlAppend += string.Format(@"insert into {0} 
                       select @billnumberid as BillNumberID,@billtype as BillType,c.ID,0,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {1} a
                       inner join {2} b on a.Billnumberid=b.billnumberid and a.billtype=b.billtype and a.id=b.id
                       inner join (select * from {3} where billnumberid=@billnumberid and billtype=@billtype) c on c.frombillnumberid=b.billnumberid and c.frombilltype=b.billtype and c.frombillid=b.id
                       where a.id in (select a from dbo.f_split(@frombillids,',')) and a.billtype in (select a from dbo.f_split(@frombilltypes,',')) and a.billnumberid in (select a from dbo.f_split(@frombillnumberids,','));"

                     , BillTypeOfTable.GetUserDefineDetailTable(this.BuyBillEntity.BillType), BillTypeOfTable.GetUserDefineDetailTable((BillType)BuyBillEntity.FromBillType), BillTypeOfTable.GetDetailTable((BillType)BuyBillEntity.FromBillType), BillTypeOfTable.GetDetailTable(this.BuyBillEntity.BillType)
                     );
                // Lists are built from FromBillID, FromBillNumberID and FromBillType of each
                // detail.
                IDbContext.Execute(SqlAppend, new
                {
                    billnumberid = BuyBillEntity.BillNumberId,
                    billtype = BuyBillEntity.BillType,
                    frombillnumberid = BuyBillEntity.FromBillNumberID,
                    frombilltype = BuyBillEntity.FromBillType,
                    frombillids = string.Join(",", BuyBillEntity.Details.Select(a => a.FromBillID)),
                    frombillnumberids = string.Join(",", BuyBillEntity.Details.Select(a => a.FromBillNumberID)),
                    frombilltypes = string.Join(",", BuyBillEntity.Details.Select(a => a.FromBillType))
                }, IDbContext.Transaction);
            }
        }
        /// <summary>
        /// Treats two load-bill detail rows as equal when they have the same source bill number and
        /// source bill type, whatever their row ids are.
        /// </summary>
        class CompareFromBill : IEqualityComparer<BuyBill_LoadBill_DetailEntity>
        {
            public bool Equals(BuyBill_LoadBill_DetailEntity a, BuyBill_LoadBill_DetailEntity b)
			{
				return a.FromBillNumberID == b.FromBillNumberID && a.FromBillType == b.FromBillType;
			}

			public int GetHashCode(BuyBill_LoadBill_DetailEntity obj)
			{
				// Every instance gets the same hash, so hashed collections put all items in one
				// bucket and rely on Equals alone to match them.
				return 1;
			}
		}
	}
}
