/*
 * Carries out a batch modify of an other in/out bill inside one database transaction. AllModify
 * maps the input to an entity and runs the base save hooks. It saves through the domain service,
 * and AllModifySaveAfter then rewrites the header through the Web_UpdateBill procedure. If no core
 * field changed, the transaction commits right there. Otherwise the core hooks and the pass step
 * run, and the post time captured earlier is restored before commit. Global temp tables named with
 * Table_Suffix are created in CreateModifyTempTable and read by DeleteRedBill,
 * AllModifyCommit_Before and DropModifyTempTable, so they must exist before those steps run.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AllModify;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using Galbenia.AutoMappers;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using System.Data;
using JalviTec.Standard;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill
{
    /// <summary>
    /// 出入库单批量修改 实现类
    /// </summary>
    public class OtherOutBillAllModifyProvider : AllModifyBaseProvider<OtherOutBillInput, OtherOutBillEntity>, IPerThreadDependency
    {
        protected ICreateMapper _mapper;
        protected IOtherOutBillDomainService _OtherOutBillDomainService;

        public OtherOutBillAllModifyProvider(IOtherOutBillDomainService otherOutBillDomainService, ICreateMapper mapper)
        {
            _OtherOutBillDomainService = otherOutBillDomainService;
            _mapper = mapper;
        }

        /// <summary>
        /// Failures of the save or pass step come back as a result rather than an exception. A
        /// BillHandleResultException thrown inside the transaction is also turned into a result
        /// after rollback, while any other exception is rethrown after rollback.
        /// </summary>
        public override BillResultOutput AllModify(OtherOutBillInput input)
        {
            OtherOutBillEntity orderEntity = null;
            // A null input is reported by throwing, not by a returned result, and the message
            // names the parameter input.
            if (input == null)
            {
                var result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString("input");
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }
            // These base properties record which bill is being changed, and they must be set
            // before AllModifyPrepareData runs.
            AllModifyBillNumberId = input.BillNumberID;
            AllModifyBillType = input.BillType;

            // The flag decides the rest of the path. True adds the core-modify hooks, the pass
            // step and the post-time restore; false means save and commit only.
            input.IsCoreDataModify = AllModifyPrepareData(input, input.AllModifyInput);
            // Auto attribute maps are registered for the header, the detail and both user-defined
            // dto types, so every one of these is mapped into the entity.
            orderEntity = _mapper.Map<OtherOutBillEntity>(input, new MapperconfigExpression(expression =>
            {
                expression.CreateAutoAttributeMaps(typeof(OtherOutBillInput));
                expression.CreateAutoAttributeMaps(typeof(OtherOutBillInputDetail));
                expression.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto));
                expression.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto));
            }));

            // All work until Commit or Rollback runs in one transaction on this context, and the
            // using block disposes the context on every exit path.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                db.BeginTransaction();
                try
                {
                    // The context carries both the entity and db to the hooks. AllModifySaveAfter
                    // reads the entity and its dbContext from it.
                    var context = new DomainEntityContext<OtherOutBillEntity>(db);
                    context.Entity = orderEntity;
                    //修改红蓝字前
                    if (input.IsCoreDataModify)
                    {
                        AllModifyCoreModifySaveBefore(input, context);
                    }
                    AllModifySaveBefore(context);
                    // 保存单据
                    var r = _OtherOutBillDomainService.AllModifySave(orderEntity, db);

                    // A save counts as successful only when State is Success and Type is WithOk;
                    // anything else rolls back and returns r.
                    if (r.State != BillHandleState.Success || r.Type != MsgType.WithOk)
                    {
                        db.Rollback();
                        return new BillResultOutput(r);
                    }

                    AllModifySaveAfter(context, input);
                    // Non-core edits end here, committed after the save without the pass step or
                    // AllModifyCommit_Before.
                    if (input.IsCoreDataModify == false)
                    {
                        db.Commit();
                        return new BillResultOutput(r);
                    }
                    AllModifyCoreModifyPassBefore(input, context);

                    // 审核单据
                    r = _OtherOutBillDomainService.AllModifyPass();

                    // A null result from the pass counts as failure and rolls everything back,
                    // including the save.
                    if (r == null || r.Type != MsgType.WithOk)
                    {
                        db.Rollback();
                        return new BillResultOutput(r);
                    }
                    // This runs before Commit, so the post-time restore belongs to the same
                    // transaction.
                    AllModifyCommit_Before(db);
                    db.Commit();

                    return new BillResultOutput(r);
                }
                catch (BillHandleResultException e)
                {
                    db.Rollback();
                    return new BillResultOutput(e.HandleResult);
                }
                catch (Exception e)
                {
                    db.Rollback();
                    throw e;
                }
            }

        }
        /// <summary>
        /// Every entry is upper-cased, so mixed-case names such as Details.Serial are stored as
        /// DETAILS.SERIAL. The Details entries name detail columns, while the rest name header
        /// fields.
        /// </summary>
        protected override void AllModifyCoreFields()
        {
            _AllModifyCoreFields = new List<string>()
            {
                "KInID".ToUpper(),
                "KOutID".ToUpper(),
                "TotalQty".ToUpper(),
                "TotalMoney".ToUpper(),
                "OtherInOutType".ToUpper(),
                "BID".ToUpper(),
                "DealBID".ToUpper(),
                "Details".ToUpper(),
                "Details.ID".ToUpper(),
                "Details.BillNumberId".ToUpper(),
                "Details.BillType".ToUpper(),
                "Details.PID".ToUpper(),
                "Details.KID".ToUpper(),
                "Details.CARGOID".ToUpper(),
                "Details.ITEMID".ToUpper(),
                "Details.PRODUCEDATE".ToUpper(),
                "Details.VALIDDATE".ToUpper(),
                "Details.GOODSNUMBER".ToUpper(),
                "Details.QTY".ToUpper(),
                "Details.MQTY".ToUpper(),
                "Details.Serial".ToUpper(),
                "Details.Price".ToUpper(),
                "Details.MPrice".ToUpper(),
                "Details.Total".ToUpper(),
                "Details.FLOATUNITRATE".ToUpper(),
                "Details.FLOATQTY".ToUpper()
            };
        }

        protected override void AllModifySaveAfter(DomainEntityContext<OtherOutBillEntity> context, OtherOutBillInput input)
        {
            var orderEntity = context.Entity as OtherOutBillEntity;
            int intReturn = 0;
            string strMsg = String.Empty;
            SqlDbParameters parames = new SqlDbParameters();
            parames.Add("@OperatorID", SessionManager.EID);
            parames.Add("@BillNumberId", orderEntity.BillNumberId);
            parames.Add("@BillDate", orderEntity.BillDate);
            parames.Add("@BillCode", orderEntity.BillCode);
            parames.Add("@EID", orderEntity.EID);
            parames.Add("@Explain", orderEntity.Explain);
            parames.Add("@Comment", orderEntity.Comment);
            parames.Add("@AlertDay", 9999);
            parames.Add("@DID", orderEntity.DID);
            parames.Add("@Linkman", "");
            parames.Add("@Linktel", "");
            parames.Add("@Linkaddr", "");
            parames.Add("@Wxman", null);
            parames.Add("@Errdes", "");
            parames.Add("@BillType", orderEntity.BillType);
            parames.Add("@SID", orderEntity.SID);
            parames.Add("@Monthmodifyday", 0);
            parames.Add("@isAllModify", 1);
            parames.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            parames.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);
            // The procedure runs on the context's current transaction, so its update rolls back
            // with the rest of AllModify.
            context.dbContext.Execute("Web_UpdateBill", parames, context.dbContext.Transaction, null, CommandType.StoredProcedure);
            // Output parameters hold the procedure's values only after Execute returns.
            intReturn = parames.Get<int>("@intReturn");
            strMsg = parames.Get<string>("@strMsg");
            if (intReturn < 0)
            {
                BillHandleResultException.ThrowError(true, String.Format("【{0}】", strMsg));
            }

            // The base hook runs last, only after the procedure did not report a negative code.
            base.AllModifySaveAfter(context, input);


        }

        /// <summary>
        /// 创建批量修改临时表
        /// </summary>
        /// <param name="input"></param>
        /// <param name="db"></param>
        protected override void CreateModifyTempTable(OtherOutBillInput input, IDbContext db)
        {
            // Base temp tables are created first. Then come three global tables sharing
            // Table_Suffix: one for the index row with its post time, one row per detail, and one
            // row per serial.
            base.CreateModifyTempTable(input, db);
            string sql;
            //批量修改索引临时表
            sql = string.Format(@"CREATE TABLE ##ModifyTable_StockIndex_{0} (BillNumberId BigInt, BillType Int,PostTime datetime);
                         CREATE TABLE ##ModifyTable_OtherInOutBill_{1} (BillNumberId BigInt, BillType Int,BillDetailID int,PID BigInt,KID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),CargoID int,ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT,OldShowOrder INT);
                         CREATE TABLE ##ModifyTable_OtherInOutBill_Serial_{2} (BillnumberId BigInt, BillType Int,BillDetailID int,Serial NVARCHAR(200),InOrOut int );",
               Table_Suffix, Table_Suffix, Table_Suffix);
            db.Execute(sql, null, db.Transaction);

            // This captures the post time stored in Bill_StockIndex before the save, with the
            // parameters taken from the input's properties. AllModifyCommit_Before later writes
            // this value back.
            sql = string.Format(@"INSERT INTO ##ModifyTable_StockIndex_{0} (BillNumberId, BillType,PostTime) VALUES (@BillNumberId,@BillType,(select posttime from Bill_StockIndex where BillNumberId=@BillNumberId and billtype=@BillType))", Table_Suffix);
            db.Execute(sql, input, db.Transaction);

            sql = string.Format(@"INSERT INTO ##ModifyTable_OtherInOutBill_{0} (BillNumberId,BillType,BillDetailID,PID,KID,Qty,FloatQty,CargoID,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder,OldShowOrder) VALUES (@BillNumberId,@BillType,@BillDetailID,@PID,@KID,@Qty,@FloatQty,@CargoID,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@ShowOrder,@OldShowOrder)", Table_Suffix);
            // ShowOrder comes from __RowIndex and OldShowOrder from the detail's stored ShowOrder,
            // so the new and old order sit side by side.
            var detrailParam = input.Details.Select(a => new { BillNumberId = input.BillNumberID, BillType = input.BillType, BillDetailID = a.ID, PID = a.PID, KID = a.KID, Qty = a.Qty, FloatQty = a.FloatQty, CargoID = a.CargoID, ItemID = a.ItemID, GoodsNumber = a.GoodsNumber, ProduceDate = a.ProduceDate, ValidDate = a.ValidDate, ShowOrder = a.__RowIndex, OldShowOrder = a.ShowOrder });

            db.Execute(sql, detrailParam, db.Transaction);

            sql = string.Format(@"INSERT INTO ##ModifyTable_OtherInOutBill_Serial_{0} (BillnumberId, BillType,BillDetailID,Serial,InOrOut) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial,@InOrOut)", Table_Suffix);
            // Each detail's Serial is split on the character я into one row per serial, all with
            // InOrOut 1. Example: AяB on detail 7 gives two rows, A and B, both with BillDetailID
            // 7. An empty Serial still yields one row holding an empty string.
            var serialParam = input.Details.Select(a => a.Serial.Split('я').Select(b => new { BillnumberId = input.BillNumberID, BillType = input.BillType, BillDetailID = a.ID, Serial = b, InOrOut = 1 })).SelectMany(a => a);

            db.Execute(sql, serialParam, db.Transaction);
        }

        /// <summary>
        /// 处理红蓝字方法
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        protected override void RedBill(OtherOutBillEntity entity, IDbContext db)
        {
            // Calls Gp_RedWord for this bill with an empty red reason and @isAllModify set to 1.
            SqlDbParameters parames = new SqlDbParameters();
            parames.Add("@intBlueBillNumberID", entity.BillNumberId);
            parames.Add("@intEID", SessionManager.EID);
            parames.Add("@strRedReason", "");
            parames.Add("@intBillType", entity.BillType);
            parames.Add("@isAllModify", 1);
            parames.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            parames.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);

            db.Execute("Gp_RedWord", parames, db.Transaction, 3600, CommandType.StoredProcedure);
            int intReturn = parames.Get<int>("@intReturn");
            string strMsg = parames.Get<string>("@strMsg");
            // An error is raised only when the code is non-zero and the message is not empty. A
            // non-zero code with an empty message does not throw.
            if (intReturn != 0 && !string.IsNullOrEmpty(strMsg))
            {
                BillHandleResultException.ThrowError(true, strMsg);
            }
        }

        /// <summary>
        /// 处理删除蓝字的红蓝单据方法
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        protected override void DeleteRedBill(OtherOutBillEntity entity, IDbContext db)
        {
            // Each link row for this bill as blue yields text in the form red,blue, such as 12,10,
            // which is formatted below as the IN list of every delete.
            string sql = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            SqlDbParameters parames = new SqlDbParameters();
            parames.Add("@intBillNumberID", entity.BillNumberId);
            parames.Add("@intBillType", entity.BillType);

            IHashObjectList dbList = db.Select(sql, parames, db.Transaction);

            // For each pair, rows of both bills are removed from Main_ListTable and
            // Main_InOutStockTable. The other bill of the pair also loses its rows in the serial,
            // index, detail, serial detail, user-defined and multi-account tables. This bill keeps
            // those rows and loses only the serials missing from the serial temp table, so
            // CreateModifyTempTable must run first.
            foreach (IHashObject d in dbList)
            {
                var billids = d.GetValue<string>("billids");

                parames = new SqlDbParameters();
                parames.Add("@intBillNumberID", entity.BillNumberId);
                parames.Add("@BillType", entity.BillType); 


                // The serial detail delete filters by bill number only, not by BillType, unlike
                // the other table deletes.
                db.Execute(
                             string.Format(@"DELETE FROM dbo.Main_ListTable WHERE BillNumberId in ({0}) AND BillType=@BillType;
                              DELETE FROM dbo.Main_InOutStockTable WHERE BillNumberId in ({1}) AND BillType=@BillType;
                              DELETE Main_InoutPtypeSerial WHERE BillNumberId in ({2}) AND BillType=@BillType  AND BillNumberID<>@intBillNumberID
	                          DELETE Main_InoutPtypeSerial WHERE BillNumberID=@intBillNumberID and BillType=@BillType and not exists (select Serial from ##ModifyTable_OtherInOutBill_Serial_{3} c where Main_InoutPtypeSerial.billnumberid=c.BillNumberID and Main_InoutPtypeSerial.billtype=c.BillType and Main_InoutPtypeSerial.Serial=C.Serial)                              
                              DELETE {4} WHERE BillNumberId in ({5}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {6} WHERE BillNumberId in ({7}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
                              DELETE {8} WHERE BillNumberId in ({9}) AND BillNumberID NOT IN (@intBillNumberID)	                        
                              DELETE {10} WHERE BillNumberId in ({11}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {12} WHERE BillNumberId in ({13}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
                              DELETE Bill_MulAccount WHERE BillNumberId in ({14}) AND BillType = @BillType AND BillNumberId NOT IN (@intBillNumberID);",
                    billids, billids, billids, Table_Suffix, BillTypeOfTable.GetIndexTable(entity.BillType), billids, BillTypeOfTable.GetDetailTable(entity.BillType), billids, BillTypeOfTable.GetSerialDetailTable(entity.BillType), billids, BillTypeOfTable.GetUserdefineIndexTable(entity.BillType), billids, BillTypeOfTable.GetUserDefineDetailTable(entity.BillType), billids, billids), parames, db.Transaction);

            }


            // After the loop, every link naming this bill as either blue or red is removed, so a
            // later call finds no pairs for it.
            sql = "DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            parames = new SqlDbParameters();
            parames.Add("@BillNumberId", entity.BillNumberId);
            parames.Add("@BillType", entity.BillType);

            db.Execute(sql, parames, db.Transaction);


        }

        /// <summary>
        /// 设置蓝字单据为草稿方法
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        protected override void SetBlueBillDraft(OtherOutBillEntity entity, IDbContext db)
        {
            // Clears Redword and sets Draft to 1 in both the index and the detail table resolved
            // from the bill type, for this bill number and type only.
            string sql = string.Format(@"UPDATE {0} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {1} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;", BillTypeOfTable.GetIndexTable(entity.BillType), BillTypeOfTable.GetDetailTable(entity.BillType));
            SqlDbParameters parames = new SqlDbParameters();
            parames.Add("@intBillNumberID", entity.BillNumberId);
            parames.Add("@intBillType", entity.BillType);
            db.Execute(sql, parames, db.Transaction);
        }

        protected override void AllModifyCommit_Before(IDbContext db)
        {
            // Writes the post time captured in CreateModifyTempTable back into Bill_StockIndex and
            // Main_InOutStockTable, matching on bill number and type. Both tables therefore end
            // with the post time the bill had before the modify. This runs before the base hook.
            string sql = string.Format(@"update A set a.posttime=b.posttime
                        from Bill_StockIndex A inner join ##ModifyTable_StockIndex_{0} B on A.BillNumberId=B.BillNumberId and A.billtype=B.billtype;
                        update A set a.posttime=b.posttime
                        from Main_InOutStockTable A inner join ##ModifyTable_StockIndex_{1} B on A.BillNumberId=B.BillNumberId and A.billtype=B.billtype;", Table_Suffix, Table_Suffix);
            db.Execute(sql, null, db.Transaction);
            base.AllModifyCommit_Before(db);

        }

        /// <summary>
        /// 删除批量修改时创建的临时表
        /// </summary>
        /// <param name="db"></param>
        protected override void DropModifyTempTable(IDbContext db)
        {
            // Base cleanup comes first. The Mod_TempTableSuffix rows for this bill must be deleted
            // before the drops, because that delete reads ##ModifyTable_StockIndex, which is
            // dropped right after.
            base.DropModifyTempTable(db);
            #region 删除临时表中后缀的数据
            string sql = string.Format(@"delete from Mod_TempTableSuffix where exists (select 1 from ##ModifyTable_StockIndex_{0} [index] where Mod_TempTableSuffix.BillNumberId=[index].BillNumberId and Mod_TempTableSuffix.billtype=[index].billtype);
                         drop TABLE ##ModifyTable_StockIndex_{1};
                         drop TABLE ##ModifyTable_OtherInOutBill_{2};
                         drop TABLE ##ModifyTable_OtherInOutBill_Serial_{3}"
                                , Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix);
            db.Execute(sql, null, db.Transaction);
            #endregion        

        }
    }
}
