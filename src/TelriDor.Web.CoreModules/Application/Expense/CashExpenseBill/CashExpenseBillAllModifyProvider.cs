/*
 * Handles a full modification of a cash expense bill inside one database transaction. AllModify
 * maps the input to an entity, runs the hooks of the base provider around the domain service's
 * AllModifySave, and commits at once for non-core changes. When core data changed it also runs
 * AllModifyPass before it commits. AllModifyCoreValidation refuses edits that conflict with
 * expense-sharing bills drawn from this bill's detail rows. The remaining overrides write SQL for
 * the red/blue bill steps. They also handle two global temp tables: CreateModifyTempTable fills
 * them, AllModifyCommit_Before reads the saved post time back, and DropModifyTempTable removes
 * them.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AllModify;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill
{
    /// <summary>
    /// 全面修改修改业务实现
    /// </summary>
    public class CashExpenseBillAllModifyProvider : AllModifyBaseProvider<CashExpenseBillInput, CashExpenseBillEntity>, IPerThreadDependency
    {
        #region 构造函数/属性

        /// <summary>
        /// Used once per call, in AllModify, to turn the input DTO into the entity that is saved.
        /// </summary>
        protected Galbenia.AutoMappers.IGalbeniaObjectMapper _mapper;
        /// <summary>
        /// Performs the actual save (AllModifySave) and the core-data step that follows it
        /// (AllModifyPass).
        /// </summary>
        protected ICashExpenseBillDomainService _cashExpenseBillDomainService;

        public CashExpenseBillAllModifyProvider(ICashExpenseBillDomainService cashExpenseBillDomainService, IGalbeniaObjectMapper mapper)
		{
            _cashExpenseBillDomainService = cashExpenseBillDomainService;
            _mapper = mapper;
		}
        #endregion

        #region 业务逻辑
        ///<inheritdoc/>
        public override BillResultOutput AllModify(CashExpenseBillInput input)
        {
            //前端参数验证
            if (input == null)
                BillHandleResultException.ThrowError(string.Format("参数{0}错误。", "input"));
            // Records the bill's identity on the provider before any other step runs.
            AllModifyBillNumberId = input.BillNumberID;
            AllModifyBillType = input.BillType;
            // The flag from the data-preparation step is stored on the input, so every later
            // branch in this method follows the same decision.
            input.IsCoreDataModify = AllModifyPrepareData(input, input.AllModifyInput);
            CashExpenseBillEntity entity = _mapper.Map<CashExpenseBillEntity>(input);
            // The context is disposed when the using block ends, whichever path returns or throws.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                db.BeginTransaction();
                try
                {
                    // The context wraps the same connection and transaction, so the hooks and the
                    // domain service all write inside one transaction.
                    var context = new DomainEntityContext<CashExpenseBillEntity>(db);
                    context.Entity = entity;
                    //全面修改--公式核心数据更改基础校验 与 数据准备阶段
                    if (input.IsCoreDataModify)
                    {
                        AllModifyCoreModifySaveBefore(input, context);
                    }
                    AllModifySaveBefore(context);
                    //保存数据
                    BillHandleResult result = _cashExpenseBillDomainService.AllModifySave(entity, db);
                    // Both State Success and Type WithOk are required; any other combination rolls
                    // back and returns the domain result as it is.
                    var isSuccess = result.State.Equals(BillHandleState.Success) && result.Type.Equals(MsgType.WithOk);
                    if (!isSuccess)
                    {
                        db.Rollback();
                        return new BillResultOutput(result);
                    }

                    // Runs Web_UpdateBill. If that procedure reports failure, the
                    // BillHandleResultException is caught below and the whole save is rolled back.
                    AllModifySaveAfter(context, input);
                    // When no core field changed, the bill commits here and the pass step and
                    // AllModifyCommit_Before are skipped.
                    if (!input.IsCoreDataModify)
                    {
                        db.Commit();
                        return new BillResultOutput(result);
                    }
                    //全面修改--公式核心数据更改After操作
                    AllModifyCoreModifyPassBefore(input, context);
                    result = _cashExpenseBillDomainService.AllModifyPass();
                    // Unlike the save result, a null pass result counts as failure and causes a
                    // rollback.
                    if (result == null || (!result.Type.Equals(MsgType.WithOk)))
                    {
                        db.Rollback();
                        return new BillResultOutput(result);
                    }
                    // Restores the bill's original post time from the temp table before the
                    // transaction commits.
                    AllModifyCommit_Before(db);
                    db.Commit();
                    return new BillResultOutput(result);
                }
                catch (BillHandleResultException bhrex)
                {
                    // A business-rule error ends in a rollback, and its HandleResult is returned
                    // to the caller instead of being thrown.
                    db.Rollback();
                    return new BillResultOutput(bhrex.HandleResult);
                }
                catch (Exception ex)
                {
                    // Any other exception rolls back the transaction and is thrown again to the
                    // caller.
                    db.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds the list of upper-cased property paths that make up the core data. Nested members
        /// are written as Collection.Property, so MultAType with AID becomes "MULTATYPE.AID".
        /// </summary>
        protected override void AllModifyCoreFields()
        {
            _AllModifyCoreFields = new List<string>()
            {
                nameof(CashExpenseBillInput.NTotalInMoney).ToUpper()
                ,nameof(CashExpenseBillInput.MultAType).ToUpper()
                ,$"{nameof(CashExpenseBillInput.MultAType)}.{nameof(ATypeDetailEntity.AID)}".ToUpper()
                ,$"{nameof(CashExpenseBillInput.MultAType)}.{nameof(ATypeDetailEntity.NTotalInMoney)}".ToUpper()
                ,nameof(CashExpenseBillInput.Details).ToUpper()
                ,$"{nameof(CashExpenseBillInput.Details)}.{nameof(CashExpenseBillDetailInput.ID)}".ToUpper()
                ,$"{nameof(CashExpenseBillInput.Details)}.{nameof(CashExpenseBillDetailInput.BillNumberId)}".ToUpper()
                ,$"{nameof(CashExpenseBillInput.Details)}.{nameof(CashExpenseBillDetailInput.BillType)}".ToUpper()
                ,$"{nameof(CashExpenseBillInput.Details)}.{nameof(CashExpenseBillDetailInput.AID)}".ToUpper()
                ,$"{nameof(CashExpenseBillInput.Details)}.{nameof(CashExpenseBillDetailInput.EID)}".ToUpper()
                ,$"{nameof(CashExpenseBillInput.Details)}.{nameof(CashExpenseBillDetailInput.DID)}".ToUpper()
                ,$"{nameof(CashExpenseBillInput.Details)}.{nameof(CashExpenseBillDetailInput.Total)}".ToUpper()
            };
        }

        /// <summary>
        /// Uses its own short-lived context, outside the save transaction, because it only reads
        /// share data.
        /// </summary>
        protected override void AllModifyCoreValidation(CashExpenseBillInput input)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // input holds the edited rows and AllModifyInput holds the rows they are
                    // compared against. Detail IDs are taken from AllModifyInput, and the query
                    // runs over those IDs.
                    var tempInput = input.AllModifyInput as CashExpenseBillInput;
                    // The IDs are lazy LINQ and are enumerated again by string.Join and by Except
                    // below.
                    var detailids = tempInput.Details.Select(a => a.ID);
                    // Finds share rows whose source is this bill and one of the listed detail IDs,
                    // in share bills that are not red-word. f_split turns the comma list into
                    // rows. If there are no details the list is empty and nothing matches.
                    string sql = @"select detail.frombillid,detail.total,[index].BillCode,[index].Draft,case when [index].BillType=205 then '入库费用分摊单' when [index].BillType=206 then '出库费用分摊单' else '' end billtype from Bill_SharedFeeBill detail
                                 inner join Bill_SharedFeeIndex [index] on detail.billnumberid=[index].billnumberid and detail.billtype=[index].billtype
                                 where detail.frombillnumberid=@billnumberid and detail.frombilltype=@billtype and detail.frombillid in (select a from dbo.f_split(@ids,',')) and [index].RedWord=0;";

                    var shareData = db.Query(sql, new
                    {
                        billnumberid = input.BillNumberID,
                        billtype = input.BillType,
                        ids = string.Join(",", detailids)
                    });
                    if (shareData != null && shareData.Any())
                    {
                        // The IDs of source detail rows that already have at least one share row.
                        var shareIds = shareData.Select(a => (int)a.frombillid).ToList();
                        // Rows in AllModifyInput that are missing from input, or have no positive
                        // ID there, count as deleted. For example, IDs {1,2,3} against {1,3} leave
                        // {2}.
                        var deleteBillIds = detailids.Except(input.Details.Where(a => a.ID > 0).Select(a => a.ID)).ToList();
                        var deleteShareData = shareData.Where(a => deleteBillIds.Contains(a.frombillid));
                        //需要删除的数据已被分摊
                        if (deleteBillIds.Count > 0 && deleteShareData != null && deleteShareData.Any())
                        {
                            // Picks the first AllModifyInput row among the deleted shared rows, so
                            // the message can show its display position (ShowOrder + 1) and its
                            // name.
                            var firstDetailInput = tempInput.Details.First(a => deleteShareData.Select(b => (int)b.frombillid).ToList().Contains(a.ID.Value));
                            BillHandleResultException.ThrowError(true, $"该单据已被{shareData.First().billtype}【{shareData.First().BillCode}】等分摊，明细行不能被删除！原第【{firstDetailInput.ShowOrder + 1}】行【{firstDetailInput.fullname}】已被修改！");
                        }

                        // This check runs only when the share-modify setting is on and its option
                        // is 0. With those settings, any amount change on a shared row is refused.
                        if (UserConfigSetting.ExpenseBillSharefeeModify && UserConfigSetting.ExpenseBillSharefeeModifyOption == 0)
                        {
                            // A row fails when its ID has a share row and its Total differs from
                            // the row with the same ID in AllModifyInput.
                            if (input.Details.Any(a => a.ID.HasValue && shareIds.Contains(a.ID.Value) && tempInput.Details.Any(b => a.ID == b.ID && a.Total != b.Total)))
                            {
                                var data = input.Details.FirstOrDefault(a => tempInput.Details.Any(b => a.ID == b.ID && a.Total != b.Total));
                                BillHandleResultException.ThrowError(true, $"单据配置--勾选了“费用单被费用分摊后不允许修改金额”，费用项目【{data.fullname}】不能修改费用金额!");
                            }
                        }

						
                        //全面修改后，如果金额减少，那么不能小于被分摊金额    
						if (input.Details.Any(a => tempInput.Details.Any(b =>a.ID==b.ID && a.Total != b.Total && (shareData.Where(c => c.frombillid == b.ID && c.Draft == false).Sum(c => (decimal)c.total)> a.Total))))
						{
						    // Finds the offending row so that its name and shared total can go
						    // into the error. Example: non-draft shares of 40 and 30 total 70, so
						    // a new Total of 50 is refused.
						    var data = input.Details.FirstOrDefault(a => tempInput.Details.Any(b =>a.ID==b.ID && a.Total != b.Total && (shareData.Where(c => c.frombillid == b.ID).Sum(c => (decimal)c.total)> a.Total)));
							BillHandleResultException.ThrowError(true, $"费用项目【{data.fullname}】已分摊了{(shareData.Where(a => a.frombillid == data.ID).Sum(a => (decimal)a.total)).ToTotal()}，全面修改的金额需要大于该金额!");
						}
                    }
                }
                catch (Exception ex)
                {
                    // Errors from ThrowError pass through here to the caller unchanged in type.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Calls Web_UpdateBill through the context's connection and transaction. It passes the
        /// entity's header fields, fixed empty contact values, and isAllModify = 1.
        /// </summary>
        protected override void AllModifySaveAfter(DomainEntityContext<CashExpenseBillEntity> context, CashExpenseBillInput input)
        {
            CashExpenseBillEntity indexEntity = context.Entity;
            int returnRows = 0;
            string msg = string.Empty;
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@OperatorID",SessionManager.EID);
            dbParameters.Add("@BillNumberId", indexEntity.BillNumberID);
            dbParameters.Add("@BillDate", indexEntity.BillDate);
            dbParameters.Add("@BillCode", indexEntity.BillCode);
            dbParameters.Add("@EID", indexEntity.EID);
            dbParameters.Add("@Explain", indexEntity.Explain);
            dbParameters.Add("@Comment", indexEntity.Comment);
            dbParameters.Add("@AlertDay", 9999);
            dbParameters.Add("@DID", indexEntity.DID);
            dbParameters.Add("@Linkman", "");
            dbParameters.Add("@Linktel", "");
            dbParameters.Add("@Linkaddr", "");
            dbParameters.Add("@Wxman", null);
            dbParameters.Add("@Errdes", "");
            dbParameters.Add("@BillType", indexEntity.BillType);
            dbParameters.Add("@SID", indexEntity.SID);
            dbParameters.Add("@Monthmodifyday", 0);//费用日期跨期天数
            dbParameters.Add("@isAllModify", 1);
            // The procedure reports its outcome through the output parameters @intReturn and
            // @strMsg, which are read after the call.
            dbParameters.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            dbParameters.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
            context.dbContext.Execute("Web_UpdateBill", dbParameters, context.dbContext.Transaction, commandType: CommandType.StoredProcedure);
            returnRows = dbParameters.Get<int>("@intReturn");
            msg = dbParameters.Get<string>("@strMsg");
            // Only a negative return code counts as failure. The procedure's message is wrapped in
            // 【】, and the error makes AllModify roll back.
            if (returnRows < 0)
            {
                //费用日期部分跨月的审查 后台修改单据后，值传递和赋值不应该绕过该校验
                BillHandleResultException.ThrowError(true, $"【{msg}】");
            }

            // The base hook runs only after the procedure has succeeded.
            base.AllModifySaveAfter(context, input);
        }

        /// <summary>
        /// The base tables are created first. Both extra table names carry Table_Suffix, so each
        /// modification gets its own pair of global temp tables.
        /// </summary>
        protected override void CreateModifyTempTable(CashExpenseBillInput input, IDbContext db)
        {
            base.CreateModifyTempTable(input, db);
            string sql = $@"CREATE TABLE ##ModifyTable_FeeIndex_{Table_Suffix} (BillnumberId BigInt, BillType Int,PostTime datetime);
                         CREATE TABLE ##ModifyTable_MoneyBill_{Table_Suffix} (BillnumberId BigInt, BillType Int,BillDetailID int,AID BigInt,Total decimal(28,8));";
            db.Execute(sql, null, db.Transaction);
            // Saves the bill's current post time from Bill_FeeIndex before the save.
            // AllModifyCommit_Before later writes this value back.
            sql = $@"INSERT INTO ##ModifyTable_FeeIndex_{Table_Suffix} (BillnumberId, BillType,PostTime) VALUES (@BillnumberId,@BillType,(select posttime from Bill_FeeIndex where billnumberid=@BillnumberId and billtype=@BillType))";
            db.Execute(sql, input, db.Transaction);
            sql = $@"INSERT INTO ##ModifyTable_MoneyBill_{Table_Suffix} (BillnumberId, BillType,BillDetailID,AID,Total) VALUES (@BillnumberId,@BillType,@BillDetailID,@AID,@Total)";
            // One parameter object per detail row is passed. Its property names match the @
            // placeholders, and ID is written as BillDetailID.
            var sourceDetail = input.Details.Select(a => new
            {
                billnumberid = input.BillNumberID,
                billtype = input.BillType,
                BillDetailID = a.ID,
                AID = a.AID,
                Total = a.Total
            });
            db.Execute(sql, sourceDetail, db.Transaction);
        }

        /// <summary>
        /// Runs the Gp_RedWord procedure for the blue bill with the session user, an empty reason
        /// and isAllModify = 1.
        /// </summary>
        protected override void RedBill(CashExpenseBillEntity entity, IDbContext db)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@intBlueBillNumberID", entity.BillNumberID);
            dbParameters.Add("@intEID", SessionManager.EID);
            dbParameters.Add("@strRedReason", "");
            dbParameters.Add("@intBillType", entity.BillType);
            dbParameters.Add("@isAllModify", 1);
            dbParameters.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            dbParameters.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
            db.Execute("Gp_RedWord", dbParameters, db.Transaction, 3600, commandType: CommandType.StoredProcedure);
            int iRetrun = dbParameters.Get<int>("@intReturn");
            string strMsg = dbParameters.Get<string>("@strMsg");
            // An error is raised only when the return code is non-zero and a message is present. A
            // non-zero code with an empty message is ignored.
            if (iRetrun != 0 && !string.IsNullOrEmpty(strMsg))
            {
                BillHandleResultException.ThrowError(true, strMsg);
            }
        }

        /// <summary>
        /// Removes the data of every red bill linked to this blue bill, then removes the link rows
        /// themselves.
        /// </summary>
        protected override void DeleteRedBill(CashExpenseBillEntity entity, IDbContext db)
        {
            //删除 红蓝 单据的关联关系
            string sql_deleteRedWordBill = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            SqlDbParameters dbParameters_deleteRedWordBill = new SqlDbParameters();
            dbParameters_deleteRedWordBill.Add("@intBillNumberID", entity.BillNumberID);
            dbParameters_deleteRedWordBill.Add("@intBillType", entity.BillType);
            // Each link row gives one string "red,blue", for example "1002,1001". It is pasted
            // straight into the IN lists below.
            IHashObjectList billIds = db.Select(sql_deleteRedWordBill, dbParameters_deleteRedWordBill, db.Transaction);
            foreach (var bill in billIds)
            {
                var redIds = bill.GetValue<string>("billids");
                dbParameters_deleteRedWordBill = new SqlDbParameters();
                dbParameters_deleteRedWordBill.Add("@intBillNumberID", entity.BillNumberID);
                dbParameters_deleteRedWordBill.Add("@BillType", entity.BillType);
                // List-table rows for both bills are removed. The other four tables (index, detail
                // and their user-defined tables, named by bill type) and Bill_MulAccount rows are
                // removed only for the red bill, because NOT IN (@intBillNumberID) keeps the blue
                // bill.
                db.Execute(string.Format(@"DELETE FROM dbo.Main_ListTable WHERE BillNumberId in ({0}) AND BillType=@BillType;
                              DELETE {1} WHERE BillNumberId in ({2}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {3} WHERE BillNumberId in ({4}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {5} WHERE BillNumberId in ({6}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {7} WHERE BillNumberId in ({8}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                              DELETE Bill_MulAccount WHERE BillNumberId in ({9}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID);",
                                redIds, BillTypeOfTable.GetIndexTable(entity.BillType), redIds,
                                BillTypeOfTable.GetDetailTable(entity.BillType), redIds,
                                BillTypeOfTable.GetUserdefineIndexTable(entity.BillType), redIds,
                                BillTypeOfTable.GetUserDefineDetailTable(entity.BillType), redIds, redIds), dbParameters_deleteRedWordBill, db.Transaction);
            }

            // Clears the links in both directions, where this bill is either the blue or the red
            // side.
            sql_deleteRedWordBill = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            dbParameters_deleteRedWordBill = new SqlDbParameters();
            dbParameters_deleteRedWordBill.Add("@BillNumberId", entity.BillNumberID);
            dbParameters_deleteRedWordBill.Add("@BillType", entity.BillType);
            db.Execute(sql_deleteRedWordBill, dbParameters_deleteRedWordBill, db.Transaction);
        }

        /// <summary>
        /// Resets the red-word flag and marks the index and detail rows as draft, in the tables
        /// chosen by bill type.
        /// </summary>
        protected override void SetBlueBillDraft(CashExpenseBillEntity entity, IDbContext db)
        {
            var sql = $@"UPDATE {BillTypeOfTable.GetIndexTable(entity.BillType)} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {BillTypeOfTable.GetDetailTable(entity.BillType)} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;";
            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@intBillNumberID", entity.BillNumberID);
            dbParameters.Add("@intBillType", entity.BillType);
            db.Execute(sql, dbParameters, db.Transaction);
        }

        /// <summary>
        /// Depends on the FeeIndex temp table from CreateModifyTempTable still existing when
        /// AllModify calls this just before commit.
        /// </summary>
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            var sql = $@"update A set a.posttime=b.posttime
                        from Bill_FeeIndex A inner join ##ModifyTable_FeeIndex_{Table_Suffix} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;";
            // The derived step runs before the base step.
            db.Execute(sql, null, db.Transaction);
            base.AllModifyCommit_Before(db);
        }

        protected override void DropModifyTempTable(IDbContext db)
        {
            // Runs the base cleanup first. The Mod_TempTableSuffix delete must come before the
            // drops because it reads the FeeIndex temp table.
            base.DropModifyTempTable(db);
            // Removes only the suffix records whose bill number and type match the row saved for
            // this bill.
            string sql = $@"delete from Mod_TempTableSuffix where exists (select 1 from ##ModifyTable_FeeIndex_{Table_Suffix} [index] where Mod_TempTableSuffix.billnumberid=[index].billnumberid and Mod_TempTableSuffix.billtype=[index].billtype);
                         drop TABLE ##ModifyTable_FeeIndex_{Table_Suffix};
                         drop TABLE ##ModifyTable_MoneyBill_{Table_Suffix};";
            db.Execute(sql, null, db.Transaction);
        }
        #endregion
    }
}
