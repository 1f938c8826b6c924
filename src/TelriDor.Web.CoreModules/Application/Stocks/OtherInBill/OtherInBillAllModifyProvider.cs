/*
 * Saves a full modification of an "other in" stock bill inside one database transaction and
 * reports the outcome as a BillResultOutput. AllModify checks the input and lets the base class
 * prepare it, which decides whether core data changed. It then maps the input to an entity and
 * runs the save hooks and the domain save. Only when core data changed does it go on to the domain
 * pass step before committing. The overrides supply the core field list and three global temporary
 * tables keyed by Table_Suffix. They also supply red-word and draft handling and the cleanup.
 * DeleteRedBill and AllModifyCommit_Before read those temporary tables, so CreateModifyTempTable
 * must already have run with the same Table_Suffix.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AllModify;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherInBill
{
    /// <summary>
    /// 溢余入库-全单修改服务提供类
    /// </summary>
    public class OtherInBillAllModifyProvider : AllModifyBaseProvider<OtherInBillInput, OtherInBillEntity>, IPerThreadDependency
    {
        /// <summary>
        /// Used only in AllModify, to turn the input DTO into an OtherInBillEntity.
        /// </summary>
        protected ICreateMapper _mapper;
        /// <summary>
        /// Performs the save (AllModifySave) and the later pass (AllModifyPass) of the modified
        /// bill.
        /// </summary>
        protected IOtherInBillDomainService _OtherInBillDomainService;

        public OtherInBillAllModifyProvider(IOtherInBillDomainService otherInBillDomainService, ICreateMapper mapper)
        {
            _OtherInBillDomainService = otherInBillDomainService;
            _mapper = mapper;
        }

        /// <summary>
        /// Failed save or pass results are rolled back and returned as output rather than thrown.
        /// BillHandleResultException raised inside the transaction is converted into output the
        /// same way. Any other exception is rolled back and rethrown.
        /// </summary>
        public override BillResultOutput AllModify(OtherInBillInput input)
        {
            OtherInBillEntity orderEntity;

            // This check runs before any connection or transaction is opened, so the exception
            // thrown here is not caught below and reaches the caller.
            if (input == null)
            {
                var tempResult = new BillHandleResult()
                {
                    Message = "参数{0}错误。".FormatString(nameof(input)),
                    State = BillHandleState.Error,
                    Type = MsgType.WithError
                };
                throw new BillHandleResultException(tempResult);
            }
            //准备/计算参数
            this.AllModifyBillNumberId = input.BillNumberID;
            this.AllModifyBillType = input.BillType;
            // The returned flag selects the path: true runs the core-modify hooks and the pass
            // step, false commits right after the save-after step.
            input.IsCoreDataModify = this.AllModifyPrepareData(input, input.AllModifyInput);
            //转换实体
            orderEntity = _mapper.Map<OtherInBillEntity>(input, expression =>
            {
                expression.CreateAutoAttributeMaps(typeof(OtherInBillInput));
                expression.CreateAutoAttributeMaps(typeof(OtherInBillInputDetail));
                expression.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto));
                expression.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto));

            });

            //实例化领域服务,保存单据
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Every later step, including the hooks and the stored procedures they call, uses
                // this db and its transaction, so a failure anywhere can be undone by a single
                // rollback.
                db.BeginTransaction();
                try
                {

                    // The context carries the open db and the mapped entity to every hook;
                    // AllModifySaveAfter reads both from it.
                    DomainEntityContext<OtherInBillEntity> context = new DomainEntityContext<OtherInBillEntity>(db);
                    context.Entity = orderEntity;

                    if (input.IsCoreDataModify)
                    {
                        //核心数据修改在保存前的操作
                        this.AllModifyCoreModifySaveBefore(input, context);
                    }
                    //保存前操作的额外操作
                    this.AllModifySaveBefore(context);
                    //保存到临时表
                    var output = _OtherInBillDomainService.AllModifySave(orderEntity, db);
                    // Both conditions must hold; for example, State Success with a Type other than
                    // WithOk still counts as a failure and rolls back.
                    var _isPass = output.State == BillHandleState.Success && output.Type == MsgType.WithOk;
                    if (!_isPass)
                    {
                        db.Rollback();
                        return new BillResultOutput(output);
                    }
                    //执行保存后的扩展操作
                    this.AllModifySaveAfter(context, input);
                    // Non-core changes end here: the save and save-after work is committed without
                    // the pass step.
                    if (!input.IsCoreDataModify)
                    {
                        db.Commit();
                        return new BillResultOutput(output);
                    }
                    //核心数据修改在审核前的操作
                    this.AllModifyCoreModifyPassBefore(input, context);
                    // The pass result replaces the save result, so the output returned after a
                    // commit is the pass output.
                    output = _OtherInBillDomainService.AllModifyPass();
                    // Only Type is checked here, plus null; a null result also rolls back and is
                    // handed to BillResultOutput unchanged.
                    if (output == null || output.Type != MsgType.WithOk)
                    {
                        db.Rollback();
                        return new BillResultOutput(output);
                    }
                    //审核之后，执行Commit之前执行的扩展操作
                    this.AllModifyCommit_Before(db);
                    db.Commit();
                    return new BillResultOutput(output);

                }
                catch (BillHandleResultException ex)
                {
                    // Business errors raised by hooks, such as the stored procedure checks in
                    // AllModifySaveAfter, end up here and are returned as output.
                    db.Rollback();
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Names are upper-cased, and detail fields get a "Details." prefix first; for example, Qty
        /// becomes "DETAILS.QTY" and KInID becomes "KINID".
        /// </summary>
        protected override void AllModifyCoreFields()
        {
            _AllModifyCoreFields = new List<string>() {
                nameof(OtherInBillEntity.KInID).ToUpper(),
                nameof(OtherInBillEntity.KOutID).ToUpper(),
                nameof(OtherInBillEntity.TotalQty).ToUpper(),
                nameof(OtherInBillEntity.TotalMoney).ToUpper(),
                nameof(OtherInBillEntity.OtherInOutType).ToUpper(),
                    nameof(OtherInBillEntity.BID).ToUpper(),
                    nameof(OtherInBillEntity.DealBID).ToUpper(),
                    "Details".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.ID)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.BillNumberID)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.BillType)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.PID)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.KID)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.CargoID)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.ItemID)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.ProduceDate)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.ValidDate)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.GoodsNumber)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.Qty)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.MQty)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.Serial)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.Price)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.MPrice)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.Total)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.FloatUnitRate)}".ToUpper(),
                    $"Details.{nameof(OtherInBillInputDetail.FloatQty)}".ToUpper()

            };
        }
        /// <summary>
        /// Calls the Web_UpdateBill stored procedure with the saved header values in the open
        /// transaction. It reads back the two output parameters and stops on a negative return
        /// code. Otherwise it updates serial remarks and then runs the base save-after step.
        /// </summary>
        protected override void AllModifySaveAfter(DomainEntityContext<OtherInBillEntity> context, OtherInBillInput input)
        {
            OtherInBillEntity entity = context.Entity;
            int intReturn = 0;
            string strMsg = String.Empty;
            var parms = new SqlDbParameters();
            // The operator comes from the session, while the bill's own EID comes from the entity.
            parms.Add("@OperatorID", SessionManager.EID);
            parms.Add("@BillNumberId", entity.BillNumberId);
            parms.Add("@BillDate", entity.BillDate);
            parms.Add("@BillCode", entity.BillCode);
            parms.Add("@EID", entity.EID);
            parms.Add("@Explain", entity.Explain);
            parms.Add("@Comment", entity.Comment);
            parms.Add("@AlertDay", 9999);
            parms.Add("@DID", entity.DID);
            parms.Add("@Linkman", string.Empty);
            parms.Add("@Linktel", string.Empty);
            parms.Add("@Linkaddr", string.Empty);
            parms.Add("@Wxman", null);
            parms.Add("@Errdes", string.Empty);
            parms.Add("@BillType", entity.BillType);
            parms.Add("@SID", entity.SID);
            parms.Add("@Monthmodifyday", 0);
            parms.Add("@isAllModify", 1);
            // Both output parameters are registered with explicit types so they can be read back
            // with parms.Get after Execute.
            parms.Add("@intReturn", 0, dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
            parms.Add("@strMsg", string.Empty, dbType: System.Data.DbType.String, direction: System.Data.ParameterDirection.Output);
            context.dbContext.Execute("Web_UpdateBill", parms, commandType: System.Data.CommandType.StoredProcedure, transaction: context.dbContext.Transaction);

            intReturn = parms.Get<int>("@intReturn");
            strMsg = parms.Get<string>("@strMsg");
            // Only negative codes fail; zero and positive codes continue. A return of -1 with
            // message "x" raises the error "【x】".
            if (intReturn < 0)
            {
                BillHandleResultException.ThrowError(true, $"【{strMsg}】");
            }

            //更新单据的序列号备注
            this.UpdateSerialRemark(context, input);
            base.AllModifySaveAfter(context, input);
        }
        /// <summary>
        /// Runs the base step first, then creates three global temporary tables named with
        /// Table_Suffix. The first snapshots the bill's current post time, the second holds the
        /// incoming detail rows and the third holds their serials. The suffix keeps the tables of
        /// different runs apart.
        /// </summary>
        protected override void CreateModifyTempTable(OtherInBillInput input, IDbContext db)
        {
            base.CreateModifyTempTable(input, db);

            string sql = $@"CREATE TABLE ##ModifyTable_StockIndex_{Table_Suffix} (BillNumberId BigInt, BillType Int,PostTime datetime);
                         CREATE TABLE ##ModifyTable_OtherInOutBill_{Table_Suffix} (BillNumberId BigInt, BillType Int,BillDetailID int,PID BigInt,KID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),CargoID int,ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT,OldShowOrder INT);
                         CREATE TABLE ##ModifyTable_OtherInOutBill_Serial_{Table_Suffix} (BillnumberId BigInt, BillType Int,BillDetailID int,Serial NVARCHAR(200),InOrOut int );";

            db.Execute(sql, transaction: db.Transaction);

            // The post time is read from Bill_StockIndex as it is before the change, so
            // AllModifyCommit_Before can write it back later.
            sql = $@"INSERT INTO ##ModifyTable_StockIndex_{Table_Suffix} (BillNumberId, BillType,PostTime) VALUES (@BillNumberId,@BillType,(select posttime from Bill_StockIndex where BillNumberId=@BillNumberId and billtype=@BillType))";
            db.Execute(sql, param: input, transaction: db.Transaction);
            sql = $@"INSERT INTO ##ModifyTable_OtherInOutBill_{Table_Suffix} (BillNumberId,BillType,BillDetailID,PID,KID,Qty,FloatQty,CargoID,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder,OldShowOrder) VALUES (@BillNumberId,@BillType,@BillDetailID,@PID,@KID,@Qty,@FloatQty,@CargoID,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@ShowOrder,@OldShowOrder)";
            // One row per detail. ShowOrder takes the row's current position (__RowIndex), while
            // OldShowOrder keeps the ShowOrder the detail arrived with.
            var parms = input.Details.Select(a => new
            {
                input.BillNumberID,
                input.BillType,
                BillDetailID = a.ID,
                a.PID,
                a.KID,
                a.Qty,
                a.FloatQty,
                a.CargoID,
                a.ItemID,
                a.GoodsNumber,
                a.ProduceDate,
                a.ValidDate,
                ShowOrder = a.__RowIndex,
                OldShowOrder = a.ShowOrder
            });
            db.Execute(sql, param: parms, transaction: db.Transaction);


            sql = $@"INSERT INTO ##ModifyTable_OtherInOutBill_Serial_{Table_Suffix} (BillnumberId, BillType,BillDetailID,Serial,InOrOut) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial,@InOrOut)";
            // Each detail's Serial is split on 'я' into one row per serial number, all flagged
            // InOrOut 1. "A1яA2" gives two rows, A1 and A2, with the same BillDetailID. An empty
            // Serial still gives one row with an empty serial.
            var otherInOutBillSerialTempList = input.Details.Select(a => a.Serial.Split('я').Select(b => new
            {
                input.BillNumberID,
                input.BillType,
                BillDetailID = a.ID,
                Serial = b,
                InOrOut = 1
            })
                ).SelectMany(a => a);

            db.Execute(sql, otherInOutBillSerialTempList, transaction: db.Transaction);

        }
        /// <summary>
        /// Runs the Gp_RedWord stored procedure against this bill as the blue bill, with an empty
        /// reason and a 3600-second command timeout.
        /// </summary>
        protected override void RedBill(OtherInBillEntity entity, IDbContext db)
        {
            var parms = new SqlDbParameters();
            parms.Add("@intBlueBillNumberID", entity.BillNumberId);
            parms.Add("@intEID", SessionManager.EID);
            parms.Add("@strRedReason", "");
            parms.Add("@intBillType", entity.BillType);
            parms.Add("@isAllModify", 1);
            parms.Add("@intReturn", 0, dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
            parms.Add("@strMsg", string.Empty, dbType: System.Data.DbType.String, direction: System.Data.ParameterDirection.Output);
            db.Execute("Gp_RedWord", parms, transaction: db.Transaction, commandTimeout: 3600, commandType: System.Data.CommandType.StoredProcedure);

            var intReturn = parms.Get<int>("@intReturn");
            var strMsg = parms.Get<string>("@strMsg");

            // An error is raised only when the code is non-zero and a message is present; a
            // non-zero code with an empty message passes silently.
            if (intReturn != 0 && !string.IsNullOrEmpty(strMsg))
            {
                BillHandleResultException.ThrowError(true, strMsg);
            }
        }
        /// <summary>
        /// For each red-word pair where this bill is the blue bill, it builds an id list such as
        /// "1002,1001" (red, then blue) and deletes that pair's rows. It then removes the pair
        /// links themselves.
        /// </summary>
        protected override void DeleteRedBill(OtherInBillEntity entity, IDbContext db)
        {
            // Both ids are cast to varchar and joined with a comma so the result can be placed
            // directly inside an IN (...) list below.
            string sql = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            var parms = new SqlDbParameters();
            parms.Add("@intBillNumberID", entity.BillNumberId);
            parms.Add("@intBillType", entity.BillType);
            IHashObjectList dt = db.Select(sql, parms, dbTransaction: db.Transaction);
            foreach (IHashObject row in dt)
            {
                string billids = row.GetValue<string>("billids");
                parms = new SqlDbParameters();
                parms.Add("@intBillNumberID", entity.BillNumberId);
                parms.Add("@BillType", entity.BillType);
                // The list and in/out stock rows of both bills are removed. The index, detail,
                // user-define and Bill_MulAccount deletes exclude the current bill id, so only the
                // red bill loses those rows. The current bill keeps only the serial rows still
                // present in the temporary serial table.
                sql = $@"DELETE FROM dbo.Main_ListTable WHERE BillNumberId in ({billids}) AND BillType=@BillType;
                              DELETE FROM dbo.Main_InOutStockTable WHERE BillNumberId in ({billids}) AND BillType=@BillType;
                              DELETE Main_InoutPtypeSerial WHERE BillNumberId in ({billids}) AND BillType=@BillType  AND BillNumberID<>@intBillNumberID
	                          DELETE Main_InoutPtypeSerial WHERE BillNumberID=@intBillNumberID and BillType=@BillType and not exists (select Serial from ##ModifyTable_OtherInOutBill_Serial_{Table_Suffix} c where Main_InoutPtypeSerial.billnumberid=c.BillNumberID and Main_InoutPtypeSerial.billtype=c.BillType and Main_InoutPtypeSerial.Serial=C.Serial)
                              DELETE {BillTypeOfTable.GetIndexTable(entity.BillType)} WHERE BillNumberId in ({billids}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {BillTypeOfTable.GetDetailTable(entity.BillType)} WHERE BillNumberId in ({billids}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {BillTypeOfTable.GetSerialDetailTable(entity.BillType)} WHERE BillNumberId in ({billids}) AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {BillTypeOfTable.GetUserdefineIndexTable(entity.BillType)} WHERE BillNumberId in ({billids}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {BillTypeOfTable.GetUserDefineDetailTable(entity.BillType)} WHERE BillNumberId in ({billids}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
                              DELETE Bill_MulAccount WHERE BillNumberId in ({billids}) AND BillType = @BillType AND BillNumberId NOT IN (@intBillNumberID);";

                db.Execute(sql, parms, transaction: db.Transaction);
            }

            // Links are removed whether this bill appears as the blue or the red side.
            sql = "DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            parms = new SqlDbParameters();
            parms.Add("@BillNumberId", entity.BillNumberId);
            parms.Add("@BillType", entity.BillType);
            db.Execute(sql, parms, transaction: db.Transaction);
        }

        /// <summary>
        /// Sets Redword to 0 and Draft to 1 on this bill's index and detail rows, in the tables
        /// that BillTypeOfTable resolves for the bill type.
        /// </summary>
        protected override void SetBlueBillDraft(OtherInBillEntity entity, IDbContext db)
        {
            string sql = $@"UPDATE {BillTypeOfTable.GetIndexTable(entity.BillType)} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {BillTypeOfTable.GetDetailTable(entity.BillType)} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;";
            var parms = new SqlDbParameters();
            parms.Add("@intBillNumberID", entity.BillNumberId);
            parms.Add("@intBillType", entity.BillType);
            db.Execute(sql, parms, transaction: db.Transaction);
        }


        /// <summary>
        /// Copies the post time saved by CreateModifyTempTable back onto Bill_StockIndex and
        /// Main_InOutStockTable. The bill then keeps the post time it had before the modification.
        /// After that the base step runs.
        /// </summary>
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            string sql = $@"update A set a.posttime=b.posttime
                        from Bill_StockIndex A inner join ##ModifyTable_StockIndex_{Table_Suffix} B on A.BillNumberId=B.BillNumberId and A.billtype=B.billtype;
                        update A set a.posttime=b.posttime
                        from Main_InOutStockTable A inner join ##ModifyTable_StockIndex_{Table_Suffix} B on A.BillNumberId=B.BillNumberId and A.billtype=B.billtype;";
            db.Execute(sql, transaction: db.Transaction);
            base.AllModifyCommit_Before(db);
        }

        protected override void DropModifyTempTable(IDbContext db)
        {
            base.DropModifyTempTable(db);

            // The Mod_TempTableSuffix delete reads the stock index temporary table, so it has to
            // run before that table is dropped in the same batch.
            string sql = $@"delete from Mod_TempTableSuffix where exists (select 1 from ##ModifyTable_StockIndex_{Table_Suffix} [index] where Mod_TempTableSuffix.BillNumberId=[index].BillNumberId and Mod_TempTableSuffix.billtype=[index].billtype);
                         drop TABLE ##ModifyTable_StockIndex_{Table_Suffix};
                         drop TABLE ##ModifyTable_OtherInOutBill_{Table_Suffix};
                         drop TABLE ##ModifyTable_OtherInOutBill_Serial_{Table_Suffix}";
            db.Execute(sql, transaction: db.Transaction);
        }


        //更新序列号的备注
        private void UpdateSerialRemark(DomainEntityContext<OtherInBillEntity> context, OtherInBillInput input)
        {
            // Copies Remarks1 and Remarks2 from this bill's serial rows onto the serial records.
            // Main_CruPtypeSerial is matched on the serial number alone. Main_InoutPtypeSerial is
            // matched on bill id, bill type, detail id and serial.
            OtherInBillEntity entity = context.Entity;

            string sql = @"UPDATE A SET A.Remarks1=S.Remarks1,A.Remarks2=S.Remarks2 FROM Main_CruPtypeSerial A
			INNER JOIN Bill_OtherInOutBill_Serial S ON A.Serial=S.Serial
			WHERE S.BillNumberID=@intBillNumberID
			UPDATE A SET A.Remarks1=S.Remarks1,A.Remarks2=S.Remarks2 FROM Main_InoutPtypeSerial A
			INNER JOIN Bill_OtherInOutBill_Serial S ON A.BillNumberID=S.BillNumberID and A.BillType=@intBillType and A.BillID=S.BillDetailID and A.Serial=S.Serial
			WHERE S.BillNumberID=@intBillNumberID AND A.BillType=@intBillType";
            var parms = new
            {
                intBillNumberID = entity.BillNumberId,
                intBillType = entity.BillType
            };
            // Runs on the context's connection and transaction, so the remark updates roll back
            // with the rest of the modification.
            context.dbContext.Execute(sql, parms, context.dbContext.Transaction);
        }
    }
}
