/*
 * Rewrites an already saved money transfer bill in place, inside one database transaction.
 * AllModify checks the input and records the bill identity on the base provider. It asks the base
 * whether core fields changed, maps the input to an entity, then runs the save hooks, the domain
 * save and the Web_UpdateBill stored procedure. Only a core change adds the pass step and a
 * pre-commit hook. The overrides build and drop per-suffix global temp tables, keep the
 * Bill_FundIndex post time across the edit, and handle red-word reversal records. A failure rolls
 * the transaction back: a BillHandleResultException comes back as output, and any other exception
 * is rethrown.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AllModify;
using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill
{
    public class MoveMoneyBillAllModifyProvider : AllModifyBaseProvider<TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos.MoveMoneyBillInput, MoveMoneyBillEntity>, IPerThreadDependency
    {
        #region service
        protected IGalbeniaObjectMapper _mapper;
        protected IMoveMoneyBillDomainService _MoveMoneyBillDomainService;
        public MoveMoneyBillAllModifyProvider(IMoveMoneyBillDomainService moveMoneyBillDomainService, IGalbeniaObjectMapper mapper)
        {
            _MoveMoneyBillDomainService = moveMoneyBillDomainService;
            _mapper = mapper;
        }
        #endregion

        #region methods
        /// <summary>
        /// Returns the domain service's result wrapped in BillResultOutput. A failed save or pass
        /// returns that result after rollback instead of throwing, so callers must inspect the
        /// output.
        /// </summary>
        public override BillResultOutput AllModify(MoveMoneyBillInput input)
        {
            // Null input throws before any transaction is opened, so no rollback is needed on this
            // path.
            if (input == null)
            {
                BillHandleResult result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString("input");
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }
            // These values are stored on the provider because later hooks read them.
            // AllModifySaveAfter sends AllModifyEID as @OperatorID, and RedBill passes it as EID.
            AllModifyBillNumberId = input.BillNumberID;
            AllModifyBillType = input.BillType;
            AllModifyEID = input.AllModifyEID;
            // The boolean chooses the path. With false, the bill is saved and committed. With
            // true, the core-modify hooks and AllModifyPass also run.
            input.IsCoreDataModify = AllModifyPrepareData(input, input.AllModifyInput);
            var entity = _mapper.Map<MoveMoneyBillEntity>(input);
            // The using block disposes the db context on every return and throw below.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    // Hooks and the domain service share this context, so all of their SQL runs in
                    // the one transaction opened above.
                    DomainEntityContext<MoveMoneyBillEntity> context = new DomainEntityContext<MoveMoneyBillEntity>(dbContext, entity, input.AllModifyEID);
                    if (input.IsCoreDataModify)
                    {
                        AllModifyCoreModifySaveBefore(input, context);
                    }
                    AllModifySaveBefore(context);
                    BillHandleResult saveResult = _MoveMoneyBillDomainService.AllModifySave(context);
                    // A save counts as a success only when State is Success and Type is WithOk.
                    // Success paired with any other Type is treated as a failure and rolled back.
                    bool save_success = saveResult.State == BillHandleState.Success && saveResult.Type == MsgType.WithOk;
                    if (!save_success)//保存失败
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(saveResult);
                    }

                    AllModifySaveAfter(context, input);

                    // Non-core edits commit here. They skip AllModifyPass and
                    // AllModifyCommit_Before, so the post time is restored from the temp table
                    // only on the core path.
                    if (!input.IsCoreDataModify)
                    {
                        dbContext.Commit();
                        return new BillResultOutput(saveResult);
                    }
                    AllModifyCoreModifyPassBefore(input, context);
                    saveResult = _MoveMoneyBillDomainService.AllModifyPass(context);
                    // This check tests only for a null result and Type WithOk. Unlike the save
                    // check above, it does not look at State.
                    if (saveResult == null || saveResult.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(saveResult);
                    }

                    // Runs before Commit so the post-time restore is part of the same transaction.
                    AllModifyCommit_Before(dbContext);
                    dbContext.Commit();

                    return new BillResultOutput(saveResult);
                }
                catch (BillHandleResultException rex)
                {
                    dbContext.Rollback();
                    return new BillResultOutput(rex.HandleResult);
                }
                catch (Exception ex)
                {
                    // Any other exception rolls back and is propagated to the caller.
                    dbContext.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Each name is upper-cased, so the list holds values like "MULTATYPE.AID". Dotted entries
        /// name fields of the MultAType and Details children.
        /// </summary>
        protected override void AllModifyCoreFields()
        {
            _AllModifyCoreFields = new List<string>() {
                "MultAType".ToUpper(),
                "MultAType.AID".ToUpper(),
                "MultAType.NTotalInMoney".ToUpper(),
                "MultAType.FeeRate".ToUpper(),
                "MultAType.NPayMoney".ToUpper(),
                "MultAType.NFeeTotalInMoney".ToUpper(),
                "SID".ToUpper(),
                "CID".ToUpper(),
                "Rate".ToUpper(),
                "NTotalInMoney".ToUpper(),
                "FeeAID".ToUpper(),
                "Details".ToUpper(),
                "Details.ID".ToUpper(),
                "Details.BillNumberID".ToUpper(),
                "Details.BillType".ToUpper(),
                "Details.AID".ToUpper(),
                "Details.Total".ToUpper()
            };
        }
        protected override void AllModifySaveAfter(DomainEntityContext<TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain.MoveMoneyBillEntity> context, Dtos.MoveMoneyBillInput input)
        {
            var entity = context.Entity;
            int result = 0;
            string msg = string.Empty;
            var dic = new SqlDbParameters();
            dic.Add("@OperatorID", AllModifyEID);
            dic.Add("@BillNumberId", entity.BillNumberID);
            dic.Add("@BillDate", entity.BillDate);
            dic.Add("@BillCode", entity.BillCode);
            dic.Add("@EID", entity.EID);
            dic.Add("@Explain", entity.Explain);
            dic.Add("@Comment", entity.Comment);
            dic.Add("@AlertDay", entity.AlertDay);
            dic.Add("@DID", entity.DID);
            dic.Add("@Linkman", "");
            dic.Add("@Linktel", "");
            dic.Add("@Linkaddr", "");
            dic.Add("@Wxman", null);

            dic.Add("@Errdes", "");
            dic.Add("@BillType", entity.BillType);
            dic.Add("@SID", entity.SID);
            dic.Add("@Monthmodifyday", 0);

            dic.Add("@isAllModify", 1);//全文修改单据
            // The two output parameters are read from dic only after Execute has finished.
            dic.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            dic.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

            context.dbContext.Execute("Web_UpdateBill", dic, context.dbContext.Transaction, commandType: CommandType.StoredProcedure);
            result = dic.Get<int>("@intReturn");
            msg = dic.Get<string>("@strMsg");
            // A negative return throws, with msg wrapped in 【】 brackets. A return of zero or more
            // falls through to the base hook.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("【{0}】", msg));
            }
            base.AllModifySaveAfter(context, input);
        }
        /// <summary>
        /// Runs the base temp-table setup first, then creates two global temp tables named with
        /// Table_Suffix. Concurrent edits need distinct suffixes to avoid name clashes.
        /// </summary>
        protected override void CreateModifyTempTable(MoveMoneyBillInput input, IDbContext db)
        {
            base.CreateModifyTempTable(input, db);

            string sql = string.Format(@"CREATE TABLE ##ModifyTable_FundIndex_{0} (BillnumberId BigInt, BillType Int,PostTime datetime);
                         CREATE TABLE ##ModifyTable_MoveMoneyBill_{1} (BillnumberId BigInt, BillType Int,BillDetailID int,AID BigInt,Total decimal(28,8));", Table_Suffix, Table_Suffix);
            db.Execute(sql, null, db.Transaction);
            // Saves the bill's current posttime from Bill_FundIndex. If no row matches, the
            // subquery stores NULL.
            sql = string.Format(@"INSERT INTO ##ModifyTable_FundIndex_{0} (BillnumberId, BillType,PostTime) VALUES (@BillnumberId,@BillType,(select posttime from Bill_FundIndex where billnumberid=@BillnumberId and billtype=@BillType))", Table_Suffix);
            db.Execute(sql, input, db.Transaction);
            sql = string.Format(@"INSERT INTO ##ModifyTable_MoveMoneyBill_{0} (BillnumberId, BillType,BillDetailID,AID,Total) VALUES (@BillnumberId,@BillType,@BillDetailID,@AID,@Total)", Table_Suffix);
            // Builds one parameter object per entry of input.Details. Details must not be null
            // here, because Select on null throws.
            var insertParam = input.Details.Select(x => new { BillnumberId = input.BillNumberID, BillType = input.BillType, BillDetailID = x.ID, AID = x.AID, Total = x.Total });
            db.Execute(sql, insertParam, db.Transaction);
        }
        /// <summary>
        /// Hands the reversal to MoveMoneyBillRedWordProvider.RedWordCore on the same db. It passes
        /// IsAllMofiy as true and the editing employee as EID.
        /// </summary>
        protected override void RedBill(MoveMoneyBillEntity entity, IDbContext db)
        {
            var p = new MoveMoneyBillRedWordProvider();
            var parms = new RedWordPageParams();
            parms.BillnumberId = entity.BillNumberID;
            parms.BillType = entity.BillType;
            parms.EID = AllModifyEID;
            parms.IsAllMofiy = true;
            p.RedWordCore(parms, db);
        }
        protected override void DeleteRedBill(MoveMoneyBillEntity entity, IDbContext db)
        {
            // Each row returns "red,blue" as one string. That string is spliced straight into the
            // IN lists below, so both IDs must be numeric.
            string sql = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            var dic = new SqlDbParameters();
            dic.Add("@intBillNumberID", entity.BillNumberID);
            dic.Add("@intBillType", entity.BillType);
            var data = db.Select(sql, dic, db.Transaction);
            foreach (var item in data)
            {
                var billids = item.GetValue<string>("billids");
                dic = new SqlDbParameters();
                dic.Add("@intBillNumberID", entity.BillNumberID);
                dic.Add("@BillType", entity.BillType);
                // Removes both bills of the pair from Main_ListTable. From the index, detail and
                // user-define tables it removes all except the current bill. For example, red 501
                // and blue 500 give billids "501,500": both are deleted from the list table, but
                // only 501 from the others.
                db.Execute(string.Format(@"DELETE FROM dbo.Main_ListTable WHERE BillNumberId in ({0}) AND BillType=@BillType;
                              DELETE {1} WHERE BillNumberId in ({2}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {3} WHERE BillNumberId in ({4}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {5} WHERE BillNumberId in ({6}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {7} WHERE BillNumberId in ({8}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID);",
                    billids,
                    BillTypeOfTable.GetIndexTable(entity.BillType),
                    billids,
                    BillTypeOfTable.GetDetailTable(entity.BillType),
                    billids,
                    BillTypeOfTable.GetUserdefineIndexTable(entity.BillType),
                    billids,
                    BillTypeOfTable.GetUserDefineDetailTable(entity.BillType),
                    billids), dic, db.Transaction);
            }
            // Afterwards removes every red-word link where this bill is either the blue or the red
            // side.
            sql = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            dic = new SqlDbParameters();
            dic.Add("@BillNumberId", entity.BillNumberID);
            dic.Add("@BillType", entity.BillType);
            db.Execute(sql, dic, db.Transaction);
        }
        /// <summary>
        /// Resets this bill to Redword 0 and Draft 1 in both the index table and the detail table
        /// of its bill type.
        /// </summary>
        protected override void SetBlueBillDraft(MoveMoneyBillEntity entity, IDbContext db)
        {
            string sql = string.Format(@"UPDATE {0} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {1} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;", BillTypeOfTable.GetIndexTable(entity.BillType), BillTypeOfTable.GetDetailTable(entity.BillType));
            var dic = new SqlDbParameters();
            dic.Add("@intBillNumberID", entity.BillNumberID);
            dic.Add("@intBillType", entity.BillType);
            db.Execute(sql, dic, db.Transaction);
        }
        /// <summary>
        /// Writes the posttime saved in the temp table back onto Bill_FundIndex, joined on bill
        /// number and bill type. This undoes any change the save or pass made to it before the base
        /// hook runs.
        /// </summary>
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            string sql = string.Format(@"update A set a.posttime=b.posttime
                        from Bill_FundIndex A inner join ##ModifyTable_FundIndex_{0} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;", Table_Suffix);
            db.Execute(sql, null, db.Transaction);
            base.AllModifyCommit_Before(db);
        }
        protected override void DropModifyTempTable(IDbContext db)
        {
            base.DropModifyTempTable(db);
            // The Mod_TempTableSuffix delete reads the fund index temp table, so it must come
            // before the drops in this batch.
            string sql = string.Format(@"delete from Mod_TempTableSuffix where exists (select 1 from ##ModifyTable_FundIndex_{0} [index] where Mod_TempTableSuffix.billnumberid=[index].billnumberid and Mod_TempTableSuffix.billtype=[index].billtype);
                         drop TABLE ##ModifyTable_FundIndex_{1};
                         drop TABLE ##ModifyTable_MoveMoneyBill_{2};", Table_Suffix, Table_Suffix, Table_Suffix);
            db.Execute(sql, null, db.Transaction);
        }
        #endregion
    }
}
