/*
 * Carries out a full edit of an expense bill in one database transaction. Edits that touch
 * sharing, settlement or charge-off records are checked first. AllModify maps the input to an
 * entity and runs the base prepare and before-save hooks. It then saves through the domain service
 * and calls the Web_UpdateBill procedure in AllModifySaveAfter. When core data changed, it also
 * runs the pass step and restores the saved fund post time before commit. The overrides supply the
 * core field list, the validation queries, the global temp tables named with Table_Suffix, the
 * red-word reversal and the cleanup SQL.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AllModify;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using JalviTec.ORM;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseBill
{
    public class ExpenseBillAllModifyProvider : AllModifyBaseProvider<ExpenseBillInput, ExpenseBillEntity>, IPerThreadDependency
    {
        protected IGalbeniaObjectMapper _mapper;
        protected IExpenseBillDomainService _ExpenseBillDomainService;
        public ExpenseBillAllModifyProvider(IExpenseBillDomainService expenseBillDomainService,IGalbeniaObjectMapper mapper) {
            _ExpenseBillDomainService = expenseBillDomainService;
            _mapper = mapper;
        }

        /// <summary>
        /// A null input throws before the context is opened, so the caller gets the exception
        /// rather than a BillResultOutput. Only exceptions raised inside the transaction block are
        /// turned into results.
        /// </summary>
        public override BillResultOutput AllModify(ExpenseBillInput input)
        {
            if (input == null)
            {
                var msg = string.Format("参数{0}错误。", "input");
                var result = new BillHandleResult() { Message = msg, State = BillHandleState.Error, Type = MsgType.WithError };
                throw new BillHandleResultException(result);
            }
            // Stores the bill identity on base-class members before preparing data, so the hooks
            // that run later see the bill being edited.
            AllModifyBillNumberId = input.BillNumberID;
            AllModifyBillType = input.BillType;
            // The prepare result becomes IsCoreDataModify, which picks the branch at the
            // save-before step and again after AllModifySaveAfter.
            input.IsCoreDataModify = AllModifyPrepareData(input, input.AllModifyInput);
            // Mapping runs after prepare, so the entity carries whatever prepare set on the input.
            ExpenseBillEntity entity = _mapper.Map<ExpenseBillEntity>(input);

            // Every step below shares this one context and its transaction, and each exit path
            // either commits or rolls back.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                context.BeginTransaction();
                try
                {
                    // Wraps the db context and the entity so that the before and after hooks all
                    // work on the same pair.
                    var domainContext = new DomainEntityContext<ExpenseBillEntity>(context);
                    domainContext.Entity = entity;

                    if (input.IsCoreDataModify)
                    {
                        // The core-modify hook runs only when core fields changed. Plain edits
                        // skip it and go straight to the base before-save hook.
                        AllModifyCoreModifySaveBefore(input, domainContext);
                    }

                    base.AllModifySaveBefore(domainContext);
                    // The save gets the same context, so its writes are undone by any later
                    // rollback.
                    var result =  _ExpenseBillDomainService.AllModifySave(entity, context);
                    // Both conditions must hold. For example, a Success state with a type other
                    // than WithOk still counts as failure and is rolled back.
                    bool successed = result.State == BillHandleState.Success && result.Type == MsgType.WithOk;
                    if (!successed)
                    {
                        context.Rollback();
                        return new BillResultOutput(result);
                    }
                    // Runs Web_UpdateBill. A negative procedure return throws
                    // BillHandleResultException, and the first catch below turns it into a
                    // rolled-back result.
                    AllModifySaveAfter(domainContext, input);
                    // Edits that don't touch core data commit here and skip the pass step and
                    // AllModifyCommit_Before.
                    if (!input.IsCoreDataModify)
                    {
                        context.Commit();
                        return new BillResultOutput(result);
                    }
                    AllModifyCoreModifyPassBefore(input, domainContext);

                    result = _ExpenseBillDomainService.AllModifyPass();
                    // A null pass result is treated like a failed one and rolls back.
                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        context.Rollback();
                        return new BillResultOutput(result);
                    }

                    // Copies the post time saved in the fund-index temp table back onto
                    // Bill_FundIndex before the commit.
                    AllModifyCommit_Before(context);
                    context.Commit();

                    return new BillResultOutput(result);
                }
                catch (BillHandleResultException ex) 
                {
                    context.Rollback();
                    return new BillResultOutput(ex.HandleResult); 
                }
                catch (Exception ex)
                {
                    // Any other exception rolls the transaction back and then goes on to the
                    // caller.
                    context.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Names are stored uppercased. Dotted entries such as Details.Total name fields of child
        /// rows, and the plain ones name header fields or whole collections.
        /// </summary>
        protected override void AllModifyCoreFields()
        {
            _AllModifyCoreFields = new List<string>() { "NTotalInMoney".ToUpper(), "MultAType".ToUpper(),"MultAType.AID".ToUpper(), "MultAType.NTotalInMoney".ToUpper(),
                "DealBID".ToUpper(),"BID".ToUpper(), "Details".ToUpper(), "Details.ID".ToUpper(),"Details.BillNumberID".ToUpper(), "Details.BillType".ToUpper(), "Details.AID".ToUpper(),"Details.Total".ToUpper() };
        }
        /// <summary>
        /// Compares the edited rows in input with the rows in input.AllModifyInput. The deleted-row
        /// logic treats the latter as the stored bill: its IDs missing from input count as deleted,
        /// and its ShowOrder is reported as the original row. Each failed check throws
        /// BillHandleResultException with a message for the user.
        /// </summary>
        protected override void AllModifyCoreValidation(ExpenseBillInput input)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var allModifyInput = input.AllModifyInput as ExpenseBillInput;
                    //分摊核查
                    var detailID = allModifyInput.Details.Select(a => a.ID);
                    // Finds non-red-word sharing detail rows whose source is one of this bill's
                    // stored detail IDs. The IDs are sent as one comma-joined string and split by
                    // dbo.f_split, and the CASE gives a label for the sharing bill type (205 or
                    // 206) for use in messages.
                    string shareSql = @"select detail.frombillid,detail.total,[index].BillCode,[index].Draft,case when [index].BillType=205 then '入库费用分摊单' when [index].BillType=206 then '出库费用分摊单' else '' end billtype from Bill_SharedFeeBill detail
                                 inner join Bill_SharedFeeIndex [index] on detail.billnumberid=[index].billnumberid and detail.billtype=[index].billtype
                                 where detail.frombillnumberid=@billnumberid and detail.frombilltype=@billtype and detail.frombillid in (select a from dbo.f_split(@ids,',')) and [index].RedWord=0;";
                    var shareData = context.Query(shareSql, new
                    {
                        billnumberid = input.BillNumberID,
                        billtype = input.BillType,
                        ids = string.Join(",", detailID)
                    });

                    if (shareData != null && shareData.Any())
                    {
                        // Stored detail IDs that at least one sharing bill points to.
                        var shareIds = shareData.Select(a => (int)a.frombillid).ToList();

                        //删行
                        var deleteBillIds = detailID.Except(input.Details.Where(a => a.ID > 0).Select(a => a.ID)).ToList();
                        // Example: stored IDs {1,2,3} and edited rows with IDs {1,3} plus a new
                        // row give deleteBillIds {2}. If a sharing row has frombillid 2, the
                        // delete is refused.
                        var deleteShareData = shareData.Where(a => deleteBillIds.Contains((int)a.frombillid));
                        if (deleteBillIds.Count > 0 && deleteShareData != null && deleteShareData.Any())
                        {
                            // Picks the first deleted row that is shared, and reports it as a
                            // 1-based row number. The bill code in the message comes from the
                            // first sharing row overall.
                            var data = allModifyInput.Details.First(a => deleteShareData.Select(b => (int)b.frombillid).ToList().Contains(a.ID.Value));
                            BillHandleResultException.ThrowError(true, string.Format("该单据已被{0}【{1}】等分摊，明细行不能被删除！原第【{2}】行【{3}】已被修改！",
                                shareData.First().billtype, shareData.First().BillCode, data.ShowOrder + 1, data.fullname));
                        }
                        // With the sharing-lock setting on and option 0, any change of Total on a
                        // shared row is refused outright.
                        if (UserConfigSetting.ExpenseBillSharefeeModify && UserConfigSetting.ExpenseBillSharefeeModifyOption == 0 && input.Details.Any(a => a.ID.HasValue && shareIds.Contains(a.ID.Value) && allModifyInput.Details.Any(b => a.ID == b.ID && a.Total != b.Total)))
                        {
                            var data = input.Details.FirstOrDefault(a => allModifyInput.Details.Any(b => a.ID == b.ID && a.Total != b.Total));
                            BillHandleResultException.ThrowError(true, string.Format("单据配置--勾选了“费用单被费用分摊后不允许修改金额”，费用项目【{0}】不能修改费用金额!", data.fullname));
                        }
                        // Otherwise a changed Total may not drop below what non-draft sharing
                        // bills have already taken. For example, shares of 60 and 30 make 90, so
                        // editing 100 down to 80 fails and 95 passes.
                        if (input.Details.Any(a => allModifyInput.Details.Any(b => a.ID == b.ID && a.Total != b.Total && a.Total < shareData.Where(c => c.frombillid == b.ID && c.Draft == false).Sum(c => (decimal)c.total))))
                        {
                            var data = input.Details.FirstOrDefault(a => allModifyInput.Details.Any(b => a.ID == b.ID && a.Total != b.Total && a.Total < shareData.Where(c => c.frombillid == b.ID).Sum(c => (decimal)c.total)));
                            BillHandleResultException.ThrowError(true, string.Format("费用项目【{0}】已分摊了{1}，全面修改的金额需要大于该金额!", data.fullname, shareData.Where(c => c.frombillid == data.ID).Sum(c => (decimal)c.total).ToTotal()));
                        }
                    }

                    //核销结算核查
                    string chargeOffSql = @"select [index].BillCode,case when [index].billtype=4 then '收款单' else '付款单' end billtype,case when [index].billtype=4 then -detail.CompleteTotal else detail.CompleteTotal end CompleteTotal
                                 from Bill_CompleteTotal detail
                                 inner join Bill_ARAPIndex [index] on detail.MoneyBillNumberID=[index].BillNumberID
                                 where detail.GoodsBillNumberID=@billnumberid and detail.billtype=@billtype;";
                    // Loads settlement records from Bill_CompleteTotal joined to the receipt or
                    // payment index for this bill. The amount's sign is flipped when the index
                    // bill type is 4.
                    var chargeOffData = context.Query(chargeOffSql, new
                    {
                        billnumberid = input.BillNumberID,
                        billtype = input.BillType
                    });
                    // Once the bill has any settlement, the settlement unit (BID) and the currency
                    // (CID) must stay as stored.
                    if (chargeOffData != null && chargeOffData.Any())
                    {
                        //结算单位不能变更且币种不能变化
                        if (input.BID != allModifyInput.BID)
                        {
                            BillHandleResultException.ThrowError(true, "该单据已被结算，不能变更结算单位！");
                        }
                        if (input.CID != allModifyInput.CID)
                        {
                            BillHandleResultException.ThrowError(true, "该单据已被结算，不能变更币种！");
                        }
                        //删行
                        var deleteBillIds = detailID.Except(input.Details.Where(a => a.ID > 0).Select(a => a.ID)).ToList();
                        // Any deleted stored row is refused here, whether or not that row is the
                        // one that was settled.
                        if (deleteBillIds.Count > 0)
                        {
                            var id = allModifyInput.Details.First(a => deleteBillIds.Contains(a.ID));
                            BillHandleResultException.ThrowError(true, string.Format("该单据已被{0}【{1}】等结算，明细行不能被删除！原第【{2}】行【{3}】已被修改！"
                                , chargeOffData.First().billtype, chargeOffData.First().BillCode, id.ShowOrder + 1, id.fullname));
                        }
                        // With the settlement-lock setting on and option 0, existing rows may
                        // change neither their item (AID) nor their Total.
                        if (UserConfigSetting.ExpenseBillSettlementModify && UserConfigSetting.ExpenseBillSettlementModifyOption == 0 && input.Details.Any(a => allModifyInput.Details.Any(b => a.ID == b.ID && (a.AID != b.AID || a.Total != b.Total))))
                        {
                            var data = input.Details.FirstOrDefault(a => allModifyInput.Details.Any(b => a.ID == b.ID && (a.AID != b.AID || a.Total != b.Total)));
                            BillHandleResultException.ThrowError(true, string.Format("单据配置--勾选了“费用单被付款单结算后不允许修改金额”，费用项目【{0}】不能修改费用金额及项目!", data.fullname));
                        }
                        // The same setting also freezes the header amount NTotalInMoney.
                        if (UserConfigSetting.ExpenseBillSettlementModify && UserConfigSetting.ExpenseBillSettlementModifyOption == 0 && input.NTotalInMoney != allModifyInput.NTotalInMoney)
                        {
                            BillHandleResultException.ThrowError(true, "单据配置--勾选了“费用单被付款单结算后不允许修改金额”，不能修改实付金额!");
                        }
                        // The same setting refuses any change in row count. Deletions are already
                        // refused above, so this catches added rows.
                        if (UserConfigSetting.ExpenseBillSettlementModify && UserConfigSetting.ExpenseBillSettlementModifyOption == 0 && input.Details.Count != allModifyInput.Details.Count)
                        {
                            BillHandleResultException.ThrowError(true, string.Format("单据配置--勾选了“费用单被付款单结算后不允许修改金额”，该单据已被付/收单【{0}】等调用，明细行不能被新增！", chargeOffData.First().BillCode));

                        }
                    }

                    //核销核查
                    string chargeoffsql = @"select top 1 b.BillCode from Bill_ChargeOffBill a
                                 inner join Bill_ARAPIndex b on a.BillNumberID=b.BillNumberId and a.BillType=b.BillType
                                 where a.FromBillNumberID = @billnumberid and a.FromBillType=@billtype";
                    // A single charge-off bill that lists this bill as its source is enough to
                    // lock BID and CID.
                    var chargeoff = context.QueryFirstOrDefault(chargeoffsql, new { billnumberid = input.BillNumberID, billtype = input.BillType });
                    if (chargeoff != null)
                    {
                        //结算单位不能变更且币种不能变化
                        if (input.BID != allModifyInput.BID)
                        {
                            BillHandleResultException.ThrowError(true, "该单据已被核销，不能变更结算单位！");
                        }
                        if (input.CID != allModifyInput.CID)
                        {
                            BillHandleResultException.ThrowError(true, "该单据已被核销，不能变更币种！");
                        }
                    }
                }
                catch (Exception ex) { throw ex; }
            }
  
        }

        /// <summary>
        /// Calls the Web_UpdateBill procedure on the open transaction. It passes the session
        /// operator, the entity's header fields, blank contact fields and isAllModify=1, and then
        /// runs the base hook.
        /// </summary>
        protected override void AllModifySaveAfter(DomainEntityContext<ExpenseBillEntity> context, ExpenseBillInput input)
        {
            var entity = context.Entity;
            int aintReturn = 0;
            string strMsg = String.Empty;

            SqlDbParameters spParams = new SqlDbParameters();
            spParams.Add("@OperatorID", SessionManager.EID);
            spParams.Add("@BillNumberId", entity.BillNumberID);
            spParams.Add("@BillDate", entity.BillDate);
            spParams.Add("@BillCode", entity.BillCode);
            spParams.Add("@EID", entity.EID);
            spParams.Add("@Explain", entity.Explain);
            spParams.Add("@Comment", entity.Comment);
            spParams.Add("@AlertDay", entity.AlertDay);
            spParams.Add("@DID", entity.DID);
            spParams.Add("@Linkman", "");
            spParams.Add("@Linktel", "");
            spParams.Add("@Linkaddr", "");
            spParams.Add("@Wxman", null);
            spParams.Add("@Errdes", "");
            spParams.Add("@BillType", entity.BillType);
            spParams.Add("@SID", entity.SID);
            spParams.Add("@Monthmodifyday", 0);
            spParams.Add("@isAllModify", 1);
            // Output parameters are read back only after Execute returns.
            spParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            spParams.Add("@strMsg", String.Empty, DbType.String, ParameterDirection.Output);

            context.dbContext.Execute("Web_UpdateBill", spParams, context.dbContext.Transaction, null, CommandType.StoredProcedure);
            aintReturn = spParams.Get<int>("@intReturn");
            strMsg = spParams.Get<string>("@strMsg");
            // Only a negative return is an error, and it is reported with the procedure's message
            // in brackets. Zero or positive returns go on to the base hook.
            if (aintReturn < 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("【{0}】", strMsg));
            }

            base.AllModifySaveAfter(context, input);
        }

        /// <summary>
        /// After the base tables are made, creates two global temp tables named with Table_Suffix.
        /// It fills them with the current Bill_FundIndex post time and one row per detail (ID, AID,
        /// Total). AllModifyCommit_Before and DropModifyTempTable read the fund-index table later,
        /// so it must exist before they run.
        /// </summary>
        protected override void CreateModifyTempTable(ExpenseBillInput input, IDbContext db)
        {
            base.CreateModifyTempTable(input, db);
            string sql = string.Format(@"CREATE TABLE ##ModifyTable_FundIndex_{0} (BillnumberId BigInt, BillType Int,PostTime datetime);
                         CREATE TABLE ##ModifyTable_MoneyBill_{1} (BillnumberId BigInt, BillType Int,BillDetailID int,AID BigInt,Total decimal(28,8));", Table_Suffix, Table_Suffix);
            db.Execute(sql, null, db.Transaction);
            // The subquery yields a null PostTime when the bill has no Bill_FundIndex row.
            sql = string.Format("INSERT INTO ##ModifyTable_FundIndex_{0} (BillnumberId, BillType,PostTime) VALUES (@BillnumberId,@BillType,(select posttime from Bill_FundIndex where billnumberid=@BillnumberId and billtype=@BillType))", Table_Suffix);
            db.Execute(sql, input, db.Transaction);
            sql = string.Format("INSERT INTO ##ModifyTable_MoneyBill_{0} (BillnumberId, BillType,BillDetailID,AID,Total) VALUES (@BillnumberId,@BillType,@BillDetailID,@AID,@Total)", Table_Suffix);
            var data = input.Details.Select(a => new { billnumberid = input.BillNumberID, billtype = input.BillType, BillDetailID = a.ID, AID = a.AID, total = a.Total });
            db.Execute(sql, data, db.Transaction);
        }

        /// <summary>
        /// Red-words the bill through Gp_RedWord with a 3600-second timeout, an empty reason and
        /// isAllModify=1.
        /// </summary>
        protected override void RedBill(ExpenseBillEntity entity, IDbContext db)
        {
            SqlDbParameters spParams = new SqlDbParameters();
            spParams.Add("@intBlueBillNumberID", entity.BillNumberID);
            spParams.Add("@intEID", SessionManager.EID);
            spParams.Add("@strRedReason", "");
            spParams.Add("@intBillType", entity.BillType);
            spParams.Add("@isAllModify", 1);
            spParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            spParams.Add("@strMsg", String.Empty, DbType.String, ParameterDirection.Output);

            db.Execute("Gp_RedWord", spParams, db.Transaction, 3600, CommandType.StoredProcedure);
            var ret = spParams.Get<int>("@intReturn");
            var strMsg = spParams.Get<string>("@strMsg");

            // A failure is raised only when the return is nonzero and a message came back. A
            // nonzero return with an empty message passes silently.
            if (ret != 0 && !String.IsNullOrEmpty(strMsg))
            {
                BillHandleResultException.ThrowError(true, strMsg);
            }
        }

        /// <summary>
        /// For each red-word link where this bill is the blue one, reads the pair as the string
        /// "redId,blueId". Those IDs are put into the delete statements, and then the link rows are
        /// removed.
        /// </summary>
        protected override void DeleteRedBill(ExpenseBillEntity entity, IDbContext db)
        {
            var strSql = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            var param = new SqlDbParameters();
            // parameters
            param.Add("@intBillNumberID", entity.BillNumberID);
            param.Add("@intBillType", entity.BillType);
            var listredwordbill = db.Select(strSql, param, db.Transaction, commandType: System.Data.CommandType.Text);
            foreach (var redwordbill in listredwordbill)
            {
                var billids = redwordbill.GetValue<string>("billids");
                param = new SqlDbParameters();
                // parameters
                param.Add("@intBillNumberID", entity.BillNumberID);
                param.Add("@BillType", entity.BillType);

                // Main_ListTable loses the rows of both IDs. The index, detail, user-defined and
                // Bill_MulAccount tables, chosen by bill type, lose only the red ID, because of
                // NOT IN (@intBillNumberID). For example, red 900 and blue 500 give "900,500", and
                // only bill 900 is removed from those tables.
                db.Execute(string.Format(@"DELETE FROM dbo.Main_ListTable WHERE BillNumberId in ({0}) AND BillType=@BillType;
                              DELETE {1} WHERE BillNumberId in ({2}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {3} WHERE BillNumberId in ({4}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {5} WHERE BillNumberId in ({6}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {7} WHERE BillNumberId in ({8}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                              DELETE Bill_MulAccount WHERE BillNumberId in ({9}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID);"
                            , billids, BillTypeOfTable.GetIndexTable(entity.BillType), billids
                            , BillTypeOfTable.GetDetailTable(entity.BillType), billids, BillTypeOfTable.GetUserdefineIndexTable(entity.BillType), billids
                            , BillTypeOfTable.GetUserDefineDetailTable(entity.BillType), billids, billids)
                    , param, db.Transaction);
            }

            // Removes every link that names this bill as either blue or red, after the rows above
            // are deleted.
            strSql = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            param = new SqlDbParameters();
            // parameters
            param.Add("@BillNumberId", entity.BillNumberID);
            param.Add("@BillType", entity.BillType);
            db.Execute(strSql, param, db.Transaction);
        }

        /// <summary>
        /// Sets Redword back to 0 and Draft to 1 on both the index and detail tables that
        /// BillTypeOfTable maps from the bill type, for this bill only.
        /// </summary>
        protected override void SetBlueBillDraft(ExpenseBillEntity entity, IDbContext db)
        {
            string sql = string.Format(@"UPDATE {0} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {1} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;", BillTypeOfTable.GetIndexTable(entity.BillType), BillTypeOfTable.GetDetailTable(entity.BillType));
            var param = new SqlDbParameters();
            param.Add("@intBillNumberID", entity.BillNumberID);
            param.Add("@intBillType", entity.BillType);
            db.Execute(sql, param, db.Transaction);
        }

        /// <summary>
        /// Restores Bill_FundIndex.PostTime from the snapshot taken in CreateModifyTempTable, so
        /// the full edit keeps the original post time. This runs before the base hook.
        /// </summary>
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            string sql = string.Format(@"update A set a.posttime=b.posttime
                        from Bill_FundIndex A inner join ##ModifyTable_FundIndex_{0} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;", Table_Suffix);
            db.Execute(sql, null, db.Transaction);

            base.AllModifyCommit_Before(db);
        }

        /// <summary>
        /// Runs the base cleanup first. It then deletes the bill's Mod_TempTableSuffix rows, which
        /// are matched through the fund-index temp table, so that delete must run before the drops.
        /// </summary>
        protected override void DropModifyTempTable(IDbContext db)
        {
            base.DropModifyTempTable(db);

            string sql = string.Format(@"delete from Mod_TempTableSuffix where exists (select 1 from ##ModifyTable_FundIndex_{0} [index] where Mod_TempTableSuffix.billnumberid=[index].billnumberid and Mod_TempTableSuffix.billtype=[index].billtype);
                         drop TABLE ##ModifyTable_FundIndex_{1};
                         drop TABLE ##ModifyTable_MoneyBill_{2};", Table_Suffix, Table_Suffix, Table_Suffix);

            db.Execute(sql, null, db.Transaction);
        }
    }
}
