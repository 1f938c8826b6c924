/*
 * Runs the reverse-audit-and-modify flow for packet (packaging fee) bills inside one database
 * transaction. AllModify maps the input to a PacketBillEntity and saves it through the domain
 * service, then re-saves the header with a stored procedure and copies serial remarks. When
 * AllModifyPrepareData reports that a core field changed, it also runs the accounting pass and
 * restores post times before committing. The other overrides supply bill-type SQL for
 * base-provider steps: temp table creation and removal, red-word reversal and reset to draft. All
 * temp-table SQL is addressed through Table_Suffix, so those tables must exist before the methods
 * that read them run.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AllModify;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Stocks.PacketBill
{
    /// <summary>
    /// 包装费反审及修改
    /// </summary>
    public class PacketBillAllModifyProvider : AllModifyBaseProvider<PacketBillInput, PacketBillEntity>, IPerThreadDependency
    {
        /// <summary>
        /// Mapper used once per AllModify call to turn the input DTO, its details and its
        /// user-defined fields into the entity.
        /// </summary>
        protected ICreateMapper _mapper;
        /// <summary>
        /// Domain service that performs the entity save (AllModifySave) and the accounting pass
        /// (AllModifyPass) for this bill type.
        /// </summary>
        protected IPacketBillDomainService _packetBillBillDomainService;

        /// <summary>
        /// 构造函数
        /// </summary>
        public PacketBillAllModifyProvider(IPacketBillDomainService packetBillBillDomainService, ICreateMapper mapper)
        {
            // Both dependencies are kept as injected; no null check is made here.
            _packetBillBillDomainService = packetBillBillDomainService;
            _mapper = mapper;
        }
        /// <summary>
        /// 反审及修改
        /// </summary>
        /// <param name="input">输入DTO</param>
        /// <returns>非0未终止修改成功</returns>
        public override BillResultOutput AllModify(PacketBillInput input)
        {
            // A null input is turned into an error-typed BillHandleResult and thrown before any
            // connection or transaction exists, so this throw is not caught by the catch blocks
            // below and nothing has to be rolled back.
            if (input == null)
            {
                var eResult = new BillHandleResult();
                eResult.Message = "参数{0}错误。".FormatString(nameof(input));
                eResult.State = BillHandleState.Error;
                eResult.Type = MsgType.WithError;
                throw new BillHandleResultException(eResult);
            }

            // Bill number and type are copied into base-provider state before the prepare step;
            // these are the only input values stored outside the input here.
            AllModifyBillNumberId = input.BillNumberID;
            AllModifyBillType = input.BillType;
            // The flag returned by the prepare step picks the path below: true adds the core
            // pre-save step, the accounting pass and AllModifyCommit_Before, while false commits
            // right after the save-after step.
            input.IsCoreDataModify = AllModifyPrepareData(input, input.AllModifyInput);
            // Mapping runs before the database context is opened, so a mapping failure leaves no
            // transaction behind.
            var entity = _mapper.Map<PacketBillEntity>(input, cfg =>
            {
                // Attribute maps are registered for the header, detail and both user-defined DTO
                // types, so nested detail rows and custom fields reach the entity in one Map call.
                cfg.CreateAutoAttributeMaps(typeof(PacketBillInput));
                cfg.CreateAutoAttributeMaps(typeof(PacketBillInputDetail));

                //用户自定义字段
                cfg.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                cfg.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
            });

            // The context is created from the IoC container per call and disposed by the using
            // block after commit or rollback.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //事务开始
                db.BeginTransaction();

                // Every exit from this block either commits or rolls back, including the early
                // returns on a failed save or pass.
                try
                {
                    //组装单据实体
                    var context = new DomainEntityContext<PacketBillEntity>(db);
                    // The context carries both the entity and the open db, so the hook methods
                    // below work inside the same transaction.
                    context.Entity = entity;

                    //核心数据修改时，表头反审
                    if (input.IsCoreDataModify)
                    {
                        //核心数据修改反审剔除之前的数量
                        AllModifyCoreModifySaveBefore(input, context);
                    }

                    // Runs on both paths, after the optional core pre-save step and before the
                    // entity is saved.
                    AllModifySaveBefore(context);

                    //1.保存单据
                    var allModifySave = _packetBillBillDomainService.AllModifySave(entity, db);
                    // A save counts as successful only when State is Success and Type is WithOk
                    // together; e.g. a Success state with a non-OK message type still rolls back
                    // and returns that result.
                    if (!(allModifySave.State == BillHandleState.Success && allModifySave.Type == MsgType.WithOk))
                    {
                        db.Rollback();
                        return new BillResultOutput(allModifySave);
                    }

                    // Runs after the save so that the header update and serial remark copy act on
                    // the rows just written.
                    AllModifySaveAfter(context, input);

                    // Non-core changes skip the accounting pass and AllModifyCommit_Before
                    // entirely.
                    if (!input.IsCoreDataModify)
                    {
                        //事务提交
                        db.Commit();
                        return new BillResultOutput(allModifySave);
                    }

                    //核心数据修改反审
                    //执行核心数据修改核算
                    AllModifyCoreModifyPassBefore(input, context);

                    // The pass takes no arguments here and its result replaces the save result in
                    // the same variable, so the returned output reflects the pass.
                    allModifySave = _packetBillBillDomainService.AllModifyPass();
                    // Types are compared as ints; a null result or any type other than WithOk
                    // rolls back.
                    if (allModifySave == null || (int)allModifySave.Type != (int)MsgType.WithOk)
                    {
                        db.Rollback();
                        return new BillResultOutput(allModifySave);
                    }

                    // Writes post times and share fees inside the open transaction, so it must
                    // come before Commit to be included.
                    AllModifyCommit_Before(db);

                    //事务提交
                    db.Commit();

                    return new BillResultOutput(allModifySave);
                }
                catch (BillHandleResultException bre)
                {
                    // Bill handling errors raised by any step inside the try, including hook
                    // methods, are turned into a normal result after rollback instead of
                    // propagating.
                    db.Rollback();
                    return new BillResultOutput(bre.HandleResult);
                }
                catch (Exception ex)
                {
                    // Any other exception is rethrown after rollback, so the caller sees the
                    // failure and no partial changes remain.
                    db.Rollback();
                    throw ex;
                }
            }
        }

        #region 业务数据组装

        /// <summary>
        /// 核心数据字段
        /// </summary>
        protected override void AllModifyCoreFields()
        {
            // Each entry is an upper-case path: a header field name, a collection name, or
            // collection and field joined by a dot, e.g. nameof(DetailsIn).ToUpper() + "." + "QTY"
            // gives "DETAILSIN.QTY". DetailsIn and DetailsOut list the same field set, and
            // FeeAccount and FeeDetails list fee fields; these paths are what the base provider
            // holds in _AllModifyCoreFields.
            _AllModifyCoreFields = new List<string>() {
                //主表字段
                nameof(PacketBillInput.KInID).ToUpper(),
                nameof(PacketBillInput.KOutID).ToUpper(),
                nameof(PacketBillInput.TotalQty).ToUpper(),
                nameof(PacketBillInput.TotalMoney).ToUpper(),
                nameof(PacketBillInput.PacketDiff).ToUpper(),

                nameof(PacketBillInput.DetailsIn).ToUpper(),
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+nameof(PacketBillInputDetail.ID).ToUpper(),
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+nameof(PacketBillInputDetail.BillNumberID).ToUpper(),
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+nameof(PacketBillInputDetail.BillType).ToUpper(),
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+nameof(PacketBillInputDetail.PID).ToUpper(),
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+nameof(PacketBillInputDetail.KID).ToUpper(),
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+"CARGOID",
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+"ITEMID",
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+"PRODUCEDATE",
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+"VALIDDATE",
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+"GOODSNUMBER",
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+"QTY",
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+"MQTY",
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+nameof(PacketBillInputDetail.Serial).ToUpper(),
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+nameof(PacketBillInputDetail.Price).ToUpper(),
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+"MPRICE",
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+nameof(PacketBillInputDetail.Total).ToUpper(),
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+"FLOATUNITRATE",
                nameof(PacketBillInput.DetailsIn).ToUpper()+"."+"FLOATQTY",

                nameof(PacketBillInput.DetailsOut).ToUpper(),
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+nameof(PacketBillInputDetail.ID).ToUpper(),
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+nameof(PacketBillInputDetail.BillNumberID).ToUpper(),
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+nameof(PacketBillInputDetail.BillType).ToUpper(),
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+nameof(PacketBillInputDetail.PID).ToUpper(),
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+nameof(PacketBillInputDetail.KID).ToUpper(),
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+"CARGOID",
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+"ITEMID",
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+"PRODUCEDATE",
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+"VALIDDATE",
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+"GOODSNUMBER",
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+"QTY",
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+"MQTY",
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+nameof(PacketBillInputDetail.Serial).ToUpper(),
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+nameof(PacketBillInputDetail.Price).ToUpper(),
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+"MPRICE",
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+nameof(PacketBillInputDetail.Total).ToUpper(),
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+"FLOATUNITRATE",
                nameof(PacketBillInput.DetailsOut).ToUpper()+"."+"FLOATQTY",

                nameof(PacketBillInput.FeeAccount).ToUpper(),
                nameof(PacketBillInput.FeeAccount).ToUpper()+"."+nameof(FeeAccountEntity.FeeAID).ToUpper(),
                nameof(PacketBillInput.FeeAccount).ToUpper()+"."+nameof(FeeAccountEntity.TotalFee).ToUpper(),
                nameof(PacketBillInput.FeeAccount).ToUpper()+"."+nameof(FeeAccountEntity.NTotalFee).ToUpper(),
                nameof(PacketBillInput.FeeAccount).ToUpper()+"."+nameof(FeeAccountEntity.FeeBID).ToUpper(),
                nameof(PacketBillInput.FeeAccount).ToUpper()+"."+nameof(FeeAccountEntity.FeePayAID).ToUpper(),
                nameof(PacketBillInput.FeeAccount).ToUpper()+"."+nameof(FeeAccountEntity.TotalInMoney).ToUpper(),
                nameof(PacketBillInput.FeeAccount).ToUpper()+"."+nameof(FeeAccountEntity.NTotalInMoney).ToUpper(),

                nameof(PacketBillInput.FeeDetails).ToUpper(),
                nameof(PacketBillInput.FeeDetails).ToUpper()+"."+nameof(FeeDetailEntity.FeeAID).ToUpper(),
                nameof(PacketBillInput.FeeDetails).ToUpper()+"."+nameof(FeeDetailEntity.TotalFee).ToUpper(),
                nameof(PacketBillInput.FeeDetails).ToUpper()+"."+nameof(FeeDetailEntity.NTotalFee).ToUpper()
            };
        }
        #endregion

        #region 反审修改后续数据修改
        /// <summary>
        /// 反审修改后,临时表数据生成到业务表后执行的逻辑
        /// </summary>
        /// <param name="context"></param>
        /// <param name="input">参数实体</param>
        protected override void AllModifySaveAfter(DomainEntityContext<PacketBillEntity> context, PacketBillInput input)
        {
            // Uses the entity already saved in the context, not the input, as the source of header
            // values.
            var entity = context.Entity;
            // Both starting values are replaced by the procedure's output parameters below.
            var ret = 0;
            var err = string.Empty;

            //1.单据表头修改
            SqlDbParameters parameters = new SqlDbParameters();
            // The operator comes from the session EID, while @EID below is the bill's own EID from
            // the entity.
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@BillNumberId", entity.BillNumberID);
            parameters.Add("@BillDate", entity.BillDate);
            parameters.Add("@BillCode", entity.BillCode);
            parameters.Add("@EID", entity.EID);
            parameters.Add("@Explain", entity.Explain);
            parameters.Add("@Comment", entity.Comment);
            // The values passed from here to @Monthmodifyday are fixed constants, not taken from
            // the entity.
            parameters.Add("@AlertDay", 9999);
            parameters.Add("@DID", entity.DID);
            parameters.Add("@Linkman", "");
            parameters.Add("@Linktel", "");
            parameters.Add("@Linkaddr", "");
            parameters.Add("@Wxman", null);
            parameters.Add("@Errdes", "");
            parameters.Add("@BillType", entity.BillType);
            parameters.Add("@SID", entity.SID);
            parameters.Add("@Monthmodifyday", 0);
            // @isAllModify is passed as 1, the same value RedBill passes to Gp_RedWord.
            parameters.Add("@isAllModify", 1);
            // Two output parameters are registered so the procedure's return code and message can
            // be read back after execution.
            parameters.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            parameters.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);

            // Runs on the context's own transaction, so a rollback in AllModify also reverts this
            // header update.
            context.dbContext.Execute("Web_UpdateBill", parameters, context.dbContext.Transaction, null, CommandType.StoredProcedure);

            // Output values are read back from the same parameter collection that was passed to
            // Execute.
            ret = parameters.Get<int>("@intReturn");
            err = parameters.Get<string>("@strMsg");

            // Only a negative return code is an error; zero or positive continues. The message is
            // wrapped in 【】 and raised through ThrowError, and a BillHandleResultException raised
            // here reaches the catch in AllModify, which rolls back.
            if (ret < 0)
                BillHandleResultException.ThrowError(true, $"【{err}】");

            //修改备注
            UpdateSerialRemark(context, input);

            // The base step runs after the header update and the serial remark copy.
            base.AllModifySaveAfter(context, input);
        }
        #endregion

        #region 反审修改后续临数据修改

        /// <summary>
        /// 创建反审修改临时表
        /// </summary>
        /// <param name="input">输入DTO</param>
        /// <param name="db">DB连接</param>
        protected override void CreateModifyTempTable(PacketBillInput input, IDbContext db)
        {
            // Base temp tables are created first, then the three tables for this bill type.
            base.CreateModifyTempTable(input, db);

            // Three global temp tables are created, each name ending in Table_Suffix, which every
            // other method here uses to find the same tables: one holds the bill's post time, one
            // detail rows with an in/out flag, and one a row per serial number.
            string sql = $@"CREATE TABLE ##ModifyTable_StockIndex_{Table_Suffix} (BillNumberId BigInt, BillType Int,PostTime datetime);
                         CREATE TABLE ##ModifyTable_PacketBill_{Table_Suffix} (BillNumberId BigInt, BillType Int,InOrOut int,BillDetailID int,PID BigInt,KID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),CargoID int,ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT,OldShowOrder INT);
                         CREATE TABLE ##ModifyTable_PacketBill_Serial_{Table_Suffix} (BillnumberId BigInt, BillType Int,BillDetailID int,Serial NVARCHAR(200),InOrOut int );";
            db.Execute(sql);

            //获取原始单据数据时间
            sql = $@"INSERT INTO ##ModifyTable_StockIndex_{Table_Suffix} (BillNumberId, BillType,PostTime) VALUES (@BillNumberId,@BillType,(select posttime from Bill_StockIndex where BillNumberId=@BillNumberId and billtype=@BillType))";

            // Parameters are bound from the input's properties; the subquery captures the post
            // time of the existing Bill_StockIndex row, and if no row matches, NULL is stored.
            db.Execute(sql, input);

            #region 复制明细至临时表
            // One INSERT text serves both detail collections; only the InOrOut value differs
            // between them.
            sql = $@"INSERT INTO ##ModifyTable_PacketBill_{Table_Suffix} (BillNumberId,BillType,InOrOut,BillDetailID,PID,KID,Qty,FloatQty,CargoID,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder,OldShowOrder) VALUES (@BillNumberId,@BillType,@InOrOut,@BillDetailID,@PID,@KID,@Qty,@FloatQty,@CargoID,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@ShowOrder,@OldShowOrder)";
            //复制入库至临时表
            var inDetails = input.DetailsIn.Select(a => new { BillNumberID = input.BillNumberID, BillType = input.BillType, BillDetailID = a.ID, InOrOut = 0, PID = a.PID, KID = a.KID, Qty = a.Qty, FloatQty = a.FloatQty, CargoID = a.CargoID, ItemID = a.ItemID, GoodsNumber = a.GoodsNumber, ProduceDate = a.ProduceDate, ValidDate = a.ValidDate, ShowOrder = a.__RowIndex,OldShowOrder=a.ShowOrder });
            // Inbound rows get InOrOut 0. ShowOrder takes the row's __RowIndex from the input and
            // OldShowOrder its stored ShowOrder, so both the new and the previous ordering are
            // kept.
            db.Execute(sql, inDetails);

            //复制出库至临时表
            var outDetails = input.DetailsOut.Select(a => new { BillNumberID = input.BillNumberID, BillType = input.BillType, BillDetailID = a.ID, InOrOut = 1, PID = a.PID, KID = a.KID, Qty = a.Qty, FloatQty = a.FloatQty, CargoID = a.CargoID, ItemID = a.ItemID, GoodsNumber = a.GoodsNumber, ProduceDate = a.ProduceDate, ValidDate = a.ValidDate, ShowOrder = a.__RowIndex, OldShowOrder = a.ShowOrder });
            // Outbound rows get InOrOut 1, with the same column layout as the inbound rows.
            db.Execute(sql, outDetails);

            //复制明细序列号至临时表
            sql = $@"INSERT INTO ##ModifyTable_PacketBill_Serial_{Table_Suffix} (BillnumberId, BillType,BillDetailID,Serial,InOrOut) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial,@InOrOut)";
            //入库明细序列号至临时表
            var inserials = input.DetailsIn.SelectMany(a => a.Serial.Split('я').Select(b => new { BillNumberID=input.BillNumberID, BillType=input.BillType, BillDetailID = a.ID, Serial = b, InOrOut = 0 }));
            // Each detail's Serial string is split on the character 'я' into one row per part, all
            // with that detail's ID; e.g. "S1яS2" gives two rows, S1 and S2. An empty Serial still
            // yields one row with an empty serial, because Split returns a single empty element.
            db.Execute(sql, inserials);

            //出库明细序列号至临时表
            var outserials = input.DetailsOut.SelectMany(a => a.Serial.Split('я').Select(b => new { BillNumberID = input.BillNumberID, BillType = input.BillType, BillDetailID = a.ID, Serial = b, InOrOut = 1 }));
            // Outbound serials are split the same way and flagged with InOrOut 1.
            db.Execute(sql, outserials);
            #endregion

        }
        /// <summary>
        /// 单据红冲
        /// </summary>
        /// <param name="entity">单据实体</param>
        /// <param name="db">DB</param>
        protected override void RedBill(PacketBillEntity entity, IDbContext db)
        {
            // The blue bill being modified is passed as @intBlueBillNumberID, with the session EID
            // and an empty red reason.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBlueBillNumberID", entity.BillNumberID);
            parameters.Add("@intEID", SessionManager.EID);
            parameters.Add("@strRedReason", "");
            parameters.Add("@intBillType", entity.BillType);
            parameters.Add("@isAllModify", 1);
            parameters.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            parameters.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);

            // Calls Gp_RedWord on the supplied db transaction with a 3600 timeout.
            DataTable[] dts = db.ExecuteProcedureEx("Gp_RedWord", parameters, db.Transaction, 3600, CommandType.StoredProcedure, true);

            var ret = parameters.Get<int>("@intReturn");
            var err = parameters.Get<string>("@strMsg");

            // An error is raised only when the return code is nonzero and a message is present; a
            // nonzero code with an empty message does not stop the flow.
            if (ret != 0 && !string.IsNullOrEmpty(err))
                BillHandleResultException.ThrowError(true, err);
        }
        /// <summary>
        /// 单据红冲反审核后删除
        /// </summary>
        /// <param name="entity">单据实体</param>
        /// <param name="db">DB</param>
        protected override void DeleteRedBill(PacketBillEntity entity, IDbContext db)
        {
            // Each Main_RedWordBill row linked to this blue bill yields one string "red,blue";
            // e.g. red 501 and blue 500 give "501,500".
            var sql = $@"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);

            IHashObjectList dt = db.Select(sql, parameters, db.Transaction, null, CommandType.Text, true);

            foreach (var dr in dt)
            {
                var billnumberids = dr.GetValue<string>("billids");
                // Only parts that parse as long are kept and rejoined with commas; a null value
                // becomes an empty string first, and with no numeric parts the result is empty.
                billnumberids = string.Join(",", (billnumberids ?? string.Empty).Split(',').Where(s => { long id; return long.TryParse(s, out id); }));

                parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", entity.BillNumberID);
                parameters.Add("@BillType", entity.BillType);
                // Stock, list, fee and account rows are deleted for both ids. The index, detail,
                // user-defined and Bill_MulAccount deletes exclude the blue bill, so with
                // "501,500" only 501 loses those rows. For the blue bill, Main_InoutPtypeSerial
                // keeps only the serials found in the serial temp table, so CreateModifyTempTable
                // must run before this method.
                db.Execute($@"DELETE FROM dbo.Main_ListTable WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType;
                              DELETE FROM dbo.Main_InOutStockTable WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType;
                              DELETE Main_InoutPtypeSerial WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType  AND BillNumberID<>@intBillNumberID
	                          DELETE Main_InoutPtypeSerial WHERE BillNumberID=@intBillNumberID and BillType=@BillType and not exists (select Serial from ##ModifyTable_PacketBill_Serial_{Table_Suffix} c where Main_InoutPtypeSerial.billnumberid=c.BillNumberID and Main_InoutPtypeSerial.billtype=c.BillType and Main_InoutPtypeSerial.Serial=C.Serial)
                              DELETE Bill_PacketFeeBill WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType;
                              DELETE Bill_FeeAccount WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType;
                              DELETE Bill_FeeAccount_UserDefine WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType;
                              DELETE Bill_FeeMulAccount WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType;
                              DELETE {BillTypeOfTable.GetIndexTable(entity.BillType)} WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {BillTypeOfTable.GetDetailTable(entity.BillType)} WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {BillTypeOfTable.GetSerialDetailTable(entity.BillType)} WHERE BillNumberId in ({billnumberids}) AND BillNumberID NOT IN (@intBillNumberID)
	                          DELETE {BillTypeOfTable.GetUserdefineIndexTable(entity.BillType)} WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {BillTypeOfTable.GetUserDefineDetailTable(entity.BillType)} WHERE BillNumberId in ({billnumberids}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
                              DELETE Bill_MulAccount WHERE BillNumberId in ({billnumberids}) AND BillType = @BillType AND BillNumberId NOT IN (@intBillNumberID);", parameters);
            }

            // After the per-row deletes, the red-word links are removed whether this bill is
            // recorded as the blue or the red side.
            sql = $@"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            parameters = new SqlDbParameters();
            parameters.Add("@BillNumberId", entity.BillNumberID);
            parameters.Add("@BillType", entity.BillType);
            db.Execute(sql, parameters);
        }
        /// <summary>
        /// 单据红冲后，设置蓝单为草稿
        /// </summary>
        /// <param name="entity">单据实体</param>
        /// <param name="db">DB</param>
        protected override void SetBlueBillDraft(PacketBillEntity entity, IDbContext db)
        {
            // Both the index and the detail table for the bill type get Redword cleared and Draft
            // set, for this bill number and type only.
            var sql = $@"UPDATE {BillTypeOfTable.GetIndexTable(entity.BillType)} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {BillTypeOfTable.GetDetailTable(entity.BillType)} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;";

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);
            db.Execute(sql, parameters);
        }

        /// <summary>
        /// 反审修改后，账套修改提交之前
        /// </summary>
        /// <param name="db">DB连接</param>
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            // The post time captured at temp-table creation is written back to Bill_StockIndex and
            // Main_InOutStockTable for the bill. ShareFee is then copied from Bill_PacketBill to
            // Main_InOutstocktable rows matched on bill number, type and detail ID.
            string sql = $@"update A set a.posttime=b.posttime
                        from Bill_StockIndex A inner join ##ModifyTable_StockIndex_{Table_Suffix} B on A.BillNumberId=B.BillNumberId and A.billtype=B.billtype;
                        update A set a.posttime=b.posttime
                        from Main_InOutStockTable A inner join ##ModifyTable_StockIndex_{Table_Suffix} B on A.BillNumberId=B.BillNumberId and A.billtype=B.billtype;
                        --更新原始单据的费用
                        update  dbo.Main_InOutstocktable set ShareFee=p.ShareFee
                        from  dbo.Main_InOutstocktable  a
                        inner join Bill_PacketBill p on a.BillNumberID=p.BillNumberID and a.BillType=p.BillType and a.ID=p.ID
                        inner join ##ModifyTable_StockIndex_{Table_Suffix} si on p.BillNumberID=si.BillNumberId and p.billtype=si.billtype";
            // The statements run without an explicit transaction argument, unlike the
            // context-based calls in AllModifySaveAfter.
            db.Execute(sql);
            
            // The base step runs after this bill type's post time and fee updates.
            base.AllModifyCommit_Before(db);
        }
        #endregion

        #region IAllModifyDependency
        /// <summary>
        /// 业务流程处理，删除反审修改的中间数据表
        /// </summary>
        /// <param name="db">DB连接</param>
        protected override void DropModifyTempTable(IDbContext db)
        {
            // Base temp tables are removed first, then this bill type's tables.
            base.DropModifyTempTable(db);

            // The Mod_TempTableSuffix delete reads the StockIndex temp table, so it must run
            // before that table is dropped in the same batch.
            string sql = $@"delete from Mod_TempTableSuffix where exists (select 1 from ##ModifyTable_StockIndex_{Table_Suffix} [index] where Mod_TempTableSuffix.BillNumberId=[index].BillNumberId and Mod_TempTableSuffix.billtype=[index].billtype);
                         drop TABLE ##ModifyTable_StockIndex_{Table_Suffix};
                         drop TABLE ##ModifyTable_PacketBill_{Table_Suffix};
                         drop TABLE ##ModifyTable_PacketBill_Serial_{Table_Suffix}";
            db.Execute(sql);
        }
        #endregion


        #region 其他逻辑方法
        /// <summary>
        /// Copies serial remarks from the saved Bill_PacketBill_Serial rows into two serial tables.
        /// Main_CruPtypeSerial is matched on the serial value alone; Main_InoutPtypeSerial is
        /// matched on bill number, bill type, detail ID and serial. The input parameter is not used
        /// in the body.
        /// </summary>
        private void UpdateSerialRemark(DomainEntityContext<PacketBillEntity> context, PacketBillInput input)
        {
            // Bill number and type come from the saved entity in the context.
            var entity = context.Entity;

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);

            // Both UPDATE statements run as one batch with the same two parameters, filtered to
            // this bill's serial rows.
            context.dbContext.Execute(@"UPDATE A SET A.Remarks1=S.Remarks1,A.Remarks2=S.Remarks2 FROM Main_CruPtypeSerial A
			INNER JOIN Bill_PacketBill_Serial S ON A.Serial=S.Serial
			WHERE S.BillNumberID=@intBillNumberID
			UPDATE A SET A.Remarks1=S.Remarks1,A.Remarks2=S.Remarks2 FROM Main_InoutPtypeSerial A
			INNER JOIN Bill_PacketBill_Serial S ON A.BillNumberID=S.BillNumberID and A.BillType=@intBillType and A.BillID=S.BillDetailID and A.Serial=S.Serial
			WHERE S.BillNumberID=@intBillNumberID AND A.BillType=@intBillType", parameters);
        }
        #endregion
    }
}
