/*
 * Runs the full modification of a posted buy-back bill. It first checks whether the edit is still
 * allowed, given the linked payment, charge-off and invoice bills, and then rewrites the bill
 * inside one database transaction. AllModify maps the input to an entity and, when core fields
 * changed, reverses request and price history before the domain service saves and re-passes the
 * bill. The overridden hooks stage the bill's header, detail and serial rows in suffix-named
 * global temp tables, write and clean up red bills, restore the staged post time before commit and
 * drop the staging tables. The methods share the temp-table suffix and the bill number and type
 * stored on the base provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AllModify;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyBackBill
{
    /// <summary>
    /// 全面修改Provider
    /// 
    /// 將全面修改的處理從共用的服務類分離出來，該類只服務此單。
    /// </summary>
    public class BuyBackBillAllModifyProvider : AllModifyBaseProvider<BuyBackBillInput, BuyBackBillEntity>, IPerThreadDependency
    {
        #region 依賴對象
        /// <summary>
        /// Used once per AllModify call to turn the input DTO, detail rows included, into the
        /// entity that the domain service saves.
        /// </summary>
        protected ICreateMapper _mapper;
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// This value is not cached: the IoC container is asked on every access, with a fixed key.
        /// Every method here calls Create() on the result and disposes the context in a using
        /// block. The validation queries, the config read and the save therefore each work on their
        /// own context, and only AllModify opens a transaction.
        /// </summary>
        protected IDbContextFactory DbContextFacotry => IocInstance.Resolve<IDbContextFactory>(TelriDor.Web.BillPublicService.UserDefine.Const.IocDataResolveKey);
        
        /// <summary>
        /// Performs the actual save, the pass step and the automatic data generation for the bill.
        /// AllModify hands it the transaction's context wherever a call takes one.
        /// </summary>
        protected IBuyBackBillDomainService _BuyBackBillDomainService;
        #endregion
        /// <summary>
        /// Only the domain service and the mapper are injected; the database context factory is
        /// looked up through DbContextFacotry instead.
        /// </summary>
        public BuyBackBillAllModifyProvider(IBuyBackBillDomainService buyBackBillDomainService, ICreateMapper mapper)
        {
            this._BuyBackBillDomainService = buyBackBillDomainService;
            this._mapper = mapper;
        }

        #region BaseProvider
        /// <summary>
        /// Every outcome handled inside the transaction comes back as a BillResultOutput.
        /// Domain-service failures and BillHandleResultException both roll back and are returned as
        /// results. Any other exception rolls back and is rethrown.
        /// </summary>
        public override BillResultOutput AllModify(BuyBackBillInput input)
        {
            // A null input is thrown before any context is opened. The caller therefore receives a
            // BillHandleResultException instead of a returned result.
            if (input == null)
            {
                BillHandleResult result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString("input");
                result.State = BillHandleState.Error;
                result.Type = MsgType.Exception;

                throw new BillHandleResultException(result);
            }

            // Stores the bill number and type on inherited members before anything else runs, so
            // the rest of the flow works on this bill.
            AllModifyBillNumberId = input.BillNumberID;
            AllModifyBillType = input.BillType;

            // AllModifyPrepareData receives both the new input and AllModifyInput, and its boolean
            // result is stored on the input. That flag decides the path below. True means red-bill
            // reversal, save, pass and regeneration. False means a plain save followed by commit.
            input.IsCoreDataModify = AllModifyPrepareData(input, input.AllModifyInput);
            #region 數據轉換與後置的新數據對象
            // The callback registers attribute maps for the header input, the detail input and the
            // two user-defined header and detail DTO types, then the mapping runs. Mapping happens
            // before any context is opened, so an exception here leaves no transaction to roll
            // back.
            BuyBackBillEntity entity = _mapper.Map<BuyBackBillEntity>(input, expression =>
              {
                  expression.CreateAutoAttributeMaps(typeof(BuyBackBillInput));
                  expression.CreateAutoAttributeMaps(typeof(BuyBackInputDetail));
                  expression.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto));
                  expression.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto));

              });
            
            #endregion

            // Everything from here to Commit shares this one context and its transaction. The
            // red-bill handling, the save, the save-after hook and the pass step all commit
            // together or all roll back together.
            using (IDbContext db = DbContextFacotry.Create())
            {

                db.BeginTransaction();
                try
                {
                    // Bundles the mapped entity with the open database so that the hooks receive
                    // both through one object. AllModifySaveAfter reads Entity and dbContext from
                    // it.
                    var context = new DomainEntityContext<BuyBackBillEntity>(db)
                    {
                        Entity = entity
                    };

                    // The core path reverses linked requests and prices before saving; a non-core
                    // edit goes straight to the save-before hook.
                    if (input.IsCoreDataModify)
                    {
                        #region 生成新的前置數據
                        // Receives the input together with the context, and runs before the
                        // request and price reversal.
                        AllModifyCoreModifySaveBefore(input, context);

                        #region 處理紅單
                        BillDeleteService billService = new BillDeleteService();
                        string msg = string.Empty;
                        // Both values are filled through ref by RequestAndPriceHandle; they start
                        // as 0 and an empty string.
                        int blueBillNumberID = 0;

                        // This reverses the requests and price history tied to the posted bill;
                        // a failure stops the modify and rolls it back.
                        billService.RequestAndPriceHandle(input.BillType, (int)input.BillNumberID, input.BillCode, db, ref msg, ref blueBillNumberID);
                        // Fails only when a non-zero bill id and a non-empty message both come
                        // back. An id of 0 with a message, or an id with an empty message, lets
                        // the modify continue. The throw lands in the catch below, which rolls
                        // back and returns its result.
                        BillHandleResultException.ThrowError(blueBillNumberID != 0 && !string.IsNullOrEmpty(msg), msg);
                        #endregion

                        #endregion

                    }

                    // Runs for every modification, core or not, just before the domain service
                    // saves the entity.
                    AllModifySaveBefore(context);

                    #region action
                    // Receives the same db as the rest of the flow, so the save sits within the
                    // open transaction.
                    var result = _BuyBackBillDomainService.AllModifySave(entity, db);

                    // Success needs both State Success and Type WithOk. For example, a result with
                    // State Success but any other Type counts as a failure, is rolled back and is
                    // returned unchanged.
                    bool succeed = result.State == BillHandleState.Success && result.Type == MsgType.WithOk;
                    if (!succeed)
                    {
                        db.Rollback();
                        return new BillResultOutput(result);
                    }

                    // Runs only after a successful save. In this class it calls the Web_UpdateBill
                    // procedure; a negative return from that procedure throws and lands in the
                    // BillHandleResultException catch.
                    AllModifySaveAfter(context, input);

                    // A non-core modification ends here with a commit. The pass step, the data
                    // regeneration and AllModifyCommit_Before do not run on this path, so no post
                    // time is copied back from the temp table.
                    if (!input.IsCoreDataModify)
                    {
                        db.Commit();
                        return new BillResultOutput(result);
                    }
                    #endregion

                    #region
                    // Pass stage for core modifications. The pass-before hook gets the input and
                    // the context, while AllModifyPass itself takes no arguments.
                    AllModifyCoreModifyPassBefore(input, context);
                    result = _BuyBackBillDomainService.AllModifyPass();

                    // Unlike the save check, only Type is tested here, and a null result also
                    // counts as a failure. A null result is still wrapped into the returned
                    // output.
                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        db.Rollback();
                        return new BillResultOutput(result);
                    }

                    if (input.IsCoreDataModify)
                    {
                        // Regenerates dependent data for the bill number after the pass succeeded,
                        // in the same transaction.
                        _BuyBackBillDomainService.BatchAutoGenerateData(input.BillNumberID, db);
                    }

                    // Must run before Commit. It writes the staged post time back into
                    // Bill_BuyIndex inside this transaction, then runs the base hook.
                    AllModifyCommit_Before(db);
                    #endregion

                    // Reached only by core modifications whose save, pass and regeneration all
                    // succeeded.
                    db.Commit();
                    return new BillResultOutput(result);
                }
                catch (BillHandleResultException erp)
                {
                    // Expected failures raised anywhere in the try, including ThrowError calls in
                    // the hooks, are rolled back and returned as an ordinary result instead of
                    // propagating.
                    db.Rollback();//事务回滚
                                  //返回异常结果
                    return new BillResultOutput(erp.HandleResult);
                }
                catch (Exception ex)
                {
                    //事务回滚
                    db.Rollback();
                    // Any other exception reaches the caller after the rollback.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Stages the new header, detail and serial data in three tables created after the base
        /// tables. The ## prefix makes them global temporary tables. Each name ends in
        /// Table_Suffix, which AllModifyCommit_Before and DropModifyTempTable also use to find them
        /// again.
        /// </summary>
        protected override void CreateModifyTempTable(BuyBackBillInput input, IDbContext db)
        {
            // The base tables are created first; this override only adds the tables specific to
            // this bill type.
            base.CreateModifyTempTable(input, db);

            // Most detail columns default to 0. Discount, MUnitRate and FloatUnitRate default to
            // 1, and the message columns default to an empty string. Any column left out of an
            // insert gets its default; IfPromotion is one, since the detail insert below does not
            // list it.
            string sql = @"CREATE TABLE ##ModifyTable_BuyIndex_{0} (BillnumberId BigInt, BillType Int,PostTime datetime,BillDate datetime,DealBID INT,CID INT,Rate numeric(28,8));
                         CREATE TABLE ##ModifyTable_BuyBackBill_{1} (BillnumberId BigInt, BillType Int,ID INT,PID INT,KID INT,CargoId INT,Qty NUMERIC(28,8),ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),
                                            OldBillNumberID			BIGINT NOT NULL  DEFAULT (0),
		                                    OldBillType				BIGINT NOT NULL DEFAULT(0),
		                                    OldBillID					BIGINT NOT NULL  DEFAULT (0),
		                                    InputCostPrice			NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    IsInputCostPrice			BIT NOT NULL  DEFAULT (0),
		                                    UID						INT NOT NULL DEFAULT (0),				
		                                    Price						NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    NPrice					NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    Total						NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    NTotal					NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    Discount					NUMERIC(28,8) NOT NULL  DEFAULT (1),
		                                    DiscountPrice				NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    NDiscountPrice			NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    DiscountTotal				NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    NDiscountTotal			NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    Tax						NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    TaxPrice					NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    NTaxPrice					NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    TaxTotal					NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    NTaxTotal					NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    TaxMoney					NUMERIC(28,8)	NOT NULL DEFAULT(0),
		                                    NTaxMoney					NUMERIC(28,8)	NOT NULL DEFAULT(0),
		                                    MUID						INT NOT NULL DEFAULT(0),
		                                    IsBaseUnitID				BIT NOT NULL  DEFAULT (0),
		                                    MQty						NUMERIC(28,8)     NOT NULL DEFAULT(0),
		                                    MUnitRate					NUMERIC(28,8)     NOT NULL DEFAULT(1),
		                                    MUnitMsg					NVARCHAR(100)      NOT NULL DEFAULT(''),
		                                    MPrice					NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    NMPrice					NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    MDiscountPrice			NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    NMDiscountPrice			NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    MTaxPrice					NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    NMTaxPrice				NUMERIC(28,8) NOT NULL  DEFAULT (0),
		                                    FloatUID					INT NOT NULL DEFAULT(0),
		                                    FloatUnitRate				NUMERIC(28,8) NOT NULL DEFAULT(1),
		                                    FloatUnitMsg				NVARCHAR(100) NOT NULL DEFAULT(''),
		                                    FloatQty					NUMERIC(28,8)     NOT NULL DEFAULT(0),		
		                                    IsGift						BIT NOT NULL DEFAULT(0), 
		                                    PriceSource					NVARCHAR(200) NOT NULL DEFAULT(''),
		                                    PriceStyle					INT NOT NULL DEFAULT(0), 
		                                    IfPromotion					BIT NOT NULL DEFAULT(0), 
		                                    IsService					BIT NOT NULL DEFAULT(0),
		                                    PBUsercodeID				BIGINT	NOT NULL DEFAULT (0),
                                            ShowOrder                   BIGINT NOT NULL DEFAULT(0) 
                        );
                         CREATE TABLE ##ModifyTable_BuyBackBill_Serial_{2} (BillnumberId BigInt, BillType Int,BillDetailID int,Serial NVARCHAR(200));";

            // All three placeholders receive the same suffix. A suffix of 42, for example, gives
            // ##ModifyTable_BuyIndex_42, ##ModifyTable_BuyBackBill_42 and
            // ##ModifyTable_BuyBackBill_Serial_42.
            sql = sql.FormatString(Table_Suffix, Table_Suffix, Table_Suffix);

            try
            {
                // Creates the tables inside the caller's transaction.
                db.Execute(sql, null, db.Transaction);
            }
            catch (Exception ex) { throw ex; }

            // PostTime is not taken from the input. It is read from the stored Bill_BuyIndex row
            // with the same bill number and type, so the temp table keeps the post time the bill
            // had before this save. The other values are bound from the input object passed as
            // parameters.
            sql = @"INSERT INTO ##ModifyTable_BuyIndex_{0} (BillnumberId, BillType,PostTime,BillDate,DealBID,CID,Rate) VALUES (@BillnumberId,@BillType,(select posttime from Bill_BuyIndex where billnumberid=@BillnumberId and billtype=@BillType),@BillDate,@DealBID,@CID,@Rate)";
            sql = sql.FormatString(Table_Suffix);

            try
            {
                db.Execute(sql, input, db.Transaction);
            }
            catch (Exception ex) { throw ex; }

            // The column list matches the projection below one for one; IfPromotion is absent from
            // both, so staged rows keep its default of 0.
            sql = @"INSERT INTO ##ModifyTable_BuyBackBill_{0} (BillnumberId, BillType,ID,PID,KID,CargoID,Qty,ItemID,GoodsNumber,ProduceDate,ValidDate,
                    OldBillNumberID,OldBillType,OldBillID,InputCostPrice,IsInputCostPrice,UID,
                    Price,NPrice,Total,NTotal,Discount,DiscountPrice,NDiscountPrice,DiscountTotal,NDiscountTotal,Tax,TaxPrice,NTaxPrice,TaxTotal,NTaxTotal,TaxMoney,NTaxMoney,
                    MUID,IsBaseUnitID,MQty,MUnitRate,MUnitMsg,MPrice,NMPrice,MDiscountPrice,NMDiscountPrice,MTaxPrice,NMTaxPrice,FloatUID,FloatUnitRate,FloatUnitMsg,FloatQty,IsGift,PriceSource,PriceStyle,IsService,PBUsercodeID,ShowOrder) 
                    VALUES (@BillnumberId,@BillType,@ID,@PID,@KID,@CargoID,@Qty,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,
                    @OldBillNumberID,@OldBillType,@OldBillID,@InputCostPrice,@IsInputCostPrice,@UID,
                    @Price,@NPrice,@Total,@NTotal,@Discount,@DiscountPrice,@NDiscountPrice,@DiscountTotal,@NDiscountTotal,@Tax,@TaxPrice,@NTaxPrice,@TaxTotal,@NTaxTotal,@TaxMoney,@NTaxMoney,
                    @MUID,@IsBaseUnitID,@MQty,@MUnitRate,@MUnitMsg,@MPrice,@NMPrice,@MDiscountPrice,@NMDiscountPrice,@MTaxPrice,@NMTaxPrice,@FloatUID,@FloatUnitRate,@FloatUnitMsg,@FloatQty,@IsGift,@PriceSource,@PriceStyle,@IsService,@PBUsercodeID,@ShowOrder)";
            sql = sql.FormatString(Table_Suffix);
            // Builds one anonymous row per detail, adding the header's bill number and type to
            // each. ShowOrder takes the detail's __RowIndex, so every staged row records its
            // position in the input.
            var billdetail = from a in input.Details
                             select new
                             {
                                 input.BillNumberID,
                                 input.BillType,
                                 a.ID,
                                 a.PID,
                                 a.KID,
                                 a.CargoID,
                                 a.Qty,
                                 a.ItemID,
                                 a.GoodsNumber,
                                 a.ProduceDate,
                                 a.ValidDate,
                                 a.OldBillNumberID,
                                 a.OldBillType,
                                 a.OldBillID,
                                 a.InputCostPrice,
                                 a.IsInputCostPrice,
                                 a.UID,
                                 a.Price,
                                 a.NPrice,
                                 a.Total,
                                 a.NTotal,
                                 a.Discount,
                                 a.DiscountPrice,
                                 a.NDiscountPrice,
                                 a.DiscountTotal,
                                 a.NDiscountTotal,
                                 a.Tax,
                                 a.TaxPrice,
                                 a.NTaxPrice,
                                 a.TaxTotal,
                                 a.NTaxTotal,
                                 a.TaxMoney,
                                 a.NTaxMoney,
                                 a.MUID,
                                 a.IsBaseUnitID,
                                 a.MQty,
                                 a.MUnitRate,
                                 a.MUnitMsg,
                                 a.MPrice,
                                 a.NMPrice,
                                 a.MDiscountPrice,
                                 a.NMDiscountPrice,
                                 a.MTaxPrice,
                                 a.NMTaxPrice,
                                 a.FloatUID,
                                 a.FloatUnitRate,
                                 a.FloatUnitMsg,
                                 a.FloatQty,
                                 a.IsGift,
                                 a.PriceSource,
                                 a.PriceStyle,
                                 a.IsService,
                                 a.PBUsercodeID,
                                 ShowOrder=a.__RowIndex
                             };
            try
            {
                // The whole sequence of projected detail rows is passed as the parameter object in
                // one call, inside the transaction.
                db.Execute(sql, billdetail, db.Transaction);
            }
            catch (Exception ex) { throw ex; }
            // Serial rows are keyed by the header's bill number and type plus the detail's ID,
            // stored as BillDetailID.
            sql = @"INSERT INTO ##ModifyTable_BuyBackBill_Serial_{0}  (BillnumberId, BillType,BillDetailID,Serial) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial)";
            sql = sql.FormatString(Table_Suffix);

            //序列号保存处理
            var serialRows = from a in input.Details
                             from s in a.Serial.Split('я')
                             select new
                             {
                                 BillNumberID = input.BillNumberID,
                                 input.BillType,
                                 BillDetailID = a.ID,
                                 Serial = s
                             };
            // Each detail's Serial string is split on the 'я' character, and every piece becomes
            // one row. Empty pieces are dropped here. For example, 'A1яA2я' stages two rows, and
            // an empty Serial stages none.
            serialRows = serialRows.Where(a => string.IsNullOrEmpty(a.Serial) == false);

            try
            {
                db.Execute(sql, serialRows, db.Transaction);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Reds the bill through the Gp_RedWord stored procedure inside the caller's transaction.
        /// The current session employee is the operator, the red reason is empty and isAllModify is
        /// 1. Output parameters carry a return code and a message, and the command timeout is 3600
        /// seconds.
        /// </summary>
        protected override void RedBill(BuyBackBillEntity entity, IDbContext db)
        {
            SqlDbParameters parms = new SqlDbParameters();
            parms.Add("@intBlueBillNumberID", entity.BillNumberID);
            parms.Add("@intEID", SessionManager.EID);
            parms.Add("@strRedReason", "");
            parms.Add("@intBillType", entity.BillType);
            parms.Add("@isAllModify", 1);
            parms.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            parms.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);

            db.Execute("Gp_RedWord", parms, db.Transaction, commandType: CommandType.StoredProcedure, commandTimeout: 3600);
            int resultNum = parms.Get<int>("@intReturn");
            string msg = parms.Get<string>("@strMsg");

            // Throws only when the return code is non-zero and a message came back. A non-zero
            // code with an empty message returns normally.
            if (resultNum != 0 && !string.IsNullOrEmpty(msg))
            {
                BillHandleResultException.ThrowError(true, msg);
            }
        }

        /// <summary>
        /// Removes the red bills recorded for this blue bill, along with the Main_RedWordBill link
        /// rows that tie them to it.
        /// </summary>
        protected override void DeleteRedBill(BuyBackBillEntity entity, IDbContext db)
        {
            // Each row gives a comma-separated 'red,blue' pair that drops straight into the IN
            // lists below. For example, red 501 and blue 500 produce '501,500'.
            string sql = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            SqlDbParameters parms = new SqlDbParameters();
            parms.Add("@intBillNumberID", entity.BillNumberID);
            parms.Add("@intBillType", entity.BillType);
            IHashObjectList ids = db.Select(sql, parms, db.Transaction);

            // For every pair, list and in/out stock rows are deleted for both ids, the blue bill
            // included. Index, detail, serial, user-defined and Bill_MulAccount rows are deleted
            // only for the other id, because of the NOT IN (@intBillNumberID) filter. With
            // '501,500', only bill 501 loses its index and detail rows.
            foreach (IHashObject hash in ids)
            {
                string billIDs = hash.GetValue<string>("billids");
                parms = new SqlDbParameters();
                parms.Add("@intBillNumberID", entity.BillNumberID);
                parms.Add("@BillType", entity.BillType);

                // Table names come from BillTypeOfTable for the entity's bill type. The thirteen
                // placeholders alternate between those names and the id pair. The serial-table
                // delete has no BillType condition.
                db.Execute(string.Format(@"DELETE FROM dbo.Main_ListTable WHERE BillNumberId in ({0}) AND BillType=@BillType;
                              DELETE FROM dbo.Main_InOutStockTable WHERE BillNumberId in ({1}) AND BillType=@BillType;
                        
                              DELETE {2} WHERE BillNumberId in ({3}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {4} WHERE BillNumberId in ({5}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
                              DELETE {6} WHERE BillNumberId in ({7}) AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {8} WHERE BillNumberId in ({9}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
	                          DELETE {10} WHERE BillNumberId in ({11}) AND BillType=@BillType AND BillNumberId NOT IN (@intBillNumberID)
            
                              DELETE Bill_MulAccount WHERE BillNumberId in ({12}) AND BillType = @BillType AND BillNumberId NOT IN (@intBillNumberID);"
                            , billIDs, billIDs, BillTypeOfTable.GetIndexTable(entity.BillType), billIDs, BillTypeOfTable.GetDetailTable(entity.BillType), billIDs, BillTypeOfTable.GetSerialDetailTable(entity.BillType), billIDs, BillTypeOfTable.GetUserdefineIndexTable(entity.BillType), billIDs, BillTypeOfTable.GetUserDefineDetailTable(entity.BillType), billIDs, billIDs)
                          , parms, db.Transaction);
            }
            // Runs after the loop, and runs even when the select found no pairs. It matches the
            // bill as either the blue or the red side of a link.
            sql = "DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";

            parms = new SqlDbParameters();
            parms.Add("@BillNumberId", entity.BillNumberID);
            parms.Add("@BillType", entity.BillType);

            db.Execute(sql, parms, db.Transaction);
        }

        /// <summary>
        /// Sets Redword 0 and Draft 1 on the bill's rows in both the index table and the detail
        /// table chosen by BillTypeOfTable for its bill type.
        /// </summary>
        protected override void SetBlueBillDraft(BuyBackBillEntity entity, IDbContext db)
        {
            string sql = @"UPDATE {0} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {1} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;";
            sql = sql.FormatString(BillTypeOfTable.GetIndexTable(entity.BillType), BillTypeOfTable.GetDetailTable(entity.BillType));
            SqlDbParameters parms = new SqlDbParameters();
            parms.Add("@intBillNumberID", entity.BillNumberID);
            parms.Add("@intBillType", entity.BillType);

            db.Execute(sql, parms, db.Transaction);
        }



        /// <summary>
        /// Copies the post time staged in the index temp table onto Bill_BuyIndex for the matching
        /// bill number and type. Bill_BuyIndex thus ends with the value read when the temp table
        /// was filled. The base hook runs afterwards.
        /// </summary>
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            string strSql = @"update A set a.posttime=b.posttime
                        from Bill_BuyIndex A inner join ##ModifyTable_BuyIndex_{0} B on A.BillNumberId=B.BillNumberId and A.billtype=B.billtype;";
            strSql = strSql.FormatString(Table_Suffix);
            db.Execute(strSql, null, db.Transaction);

            base.AllModifyCommit_Before(db);
        }
        /// <summary>
        /// Drops the base tables first. Next it deletes the Mod_TempTableSuffix rows for the bill
        /// found in the index temp table; this must come before the drops because the delete reads
        /// that table. Finally it drops the three tables created in CreateModifyTempTable.
        /// </summary>
        protected override void DropModifyTempTable(IDbContext db)
        {
            base.DropModifyTempTable(db);
            string strSql = @"delete from Mod_TempTableSuffix where exists (select 1 from ##ModifyTable_BuyIndex_{0} [index] where Mod_TempTableSuffix.BillNumberId=[index].BillNumberId and Mod_TempTableSuffix.billtype=[index].billtype);
                         drop TABLE ##ModifyTable_BuyIndex_{1};
                         drop TABLE ##ModifyTable_BuyBackBill_{2};
                         drop TABLE ##ModifyTable_BuyBackBill_Serial_{3}";
            // All four placeholders receive the same suffix that was used when the tables were
            // created.
            strSql = strSql.FormatString(Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix);

            db.Execute(strSql, null, db.Transaction);
        }

        /// <summary>
        /// Fills _AllModifyCoreFields with input property paths upper-cased through ToUpper. A
        /// dotted entry such as DETAILS.QTY names a member of each item in a collection, and the
        /// collection names DETAILS and MULTATYPE are listed on their own as well.
        /// </summary>
        protected override void AllModifyCoreFields()
        {
            _AllModifyCoreFields = new List<string>
            {
                "DealBID".ToUpper(),
                "BID".ToUpper(),
                "CID".ToUpper(),
                "Rate".ToUpper(),
                "TotalQty".ToUpper(),
                "NTotalMoney".ToUpper(),
                "NTotalInMoney".ToUpper(),
                "NPreferenceMoney".ToUpper(),
                "TotalMoney".ToUpper(),
                "TotalInMoney".ToUpper(),
                "PreferenceMoney".ToUpper(),
                "MultAType".ToUpper(),
                "MultAType.AID".ToUpper(),
                "MultAType.NTotalInMoney".ToUpper(),
                "MultAType.TotalInMoney".ToUpper(),
                "Details".ToUpper(),
                "Details.ID".ToUpper(),
                "Details.BillNumberID".ToUpper(),
                "Details.BillType".ToUpper(),
                "Details.OldBillNumberID".ToUpper(),
                "Details.OldBillType".ToUpper(),
                "Details.OldBillID".ToUpper(),
                "Details.PID".ToUpper(),
                "Details.ItemID".ToUpper(),
                "Details.KID".ToUpper(),
                "Details.CargoID".ToUpper(),
                "Details.ProduceDate".ToUpper(),
                "Details.ValidDate".ToUpper(),
                "Details.GoodsNumber".ToUpper(),
                "Details.Qty".ToUpper(),
                "Details.FloatQty".ToUpper(),
                "Details.MQty".ToUpper(),
                "Details.FloatMQty".ToUpper(),
                "Details.Discount".ToUpper(),
                "Details.Tax".ToUpper(),
                "Details.MPrice".ToUpper(),
                "Details.Price".ToUpper(),
                "Details.Total".ToUpper(),
                "Details.MDiscountPrice".ToUpper(),
                "Details.DiscountPrice".ToUpper(),
                "Details.DiscountTotal".ToUpper(),
                "Details.MTaxPrice".ToUpper(),
                "Details.TaxPrice".ToUpper(),
                "Details.TaxTotal".ToUpper(),
                "Details.TaxMoney".ToUpper(),
                "Details.NMPrice".ToUpper(),
                "Details.NPrice".ToUpper(),
                "Details.NTotal".ToUpper(),
                "Details.NMDiscountPrice".ToUpper(),
                "Details.NDiscountPrice".ToUpper(),
                "Details.NDiscountTotal".ToUpper(),
                "Details.NMTaxPrice".ToUpper(),
                "Details.NTaxPrice".ToUpper(),
                "Details.NTaxTotal".ToUpper(),
                "Details.NTaxMoney".ToUpper(),
                "Details.Serial".ToUpper()
            };
        }
        #endregion
        #region 全面修改至開票后 或至结算后
        /// <summary>
        /// 檢查單據是否存在  makeoutmode與exst,将返回判断能否全面修改所需的参数
        ///
        /// makeoutmode:开票方式  1全额开票 2按付款开票
        /// 
        /// settleBillCode：關聯的付款單單號
        ///
        /// invoiceBillCode：關聯的發票單號
        ///
        /// chargeoffbillcode：關聯的核銷單單號
        /// </summary>
        /// <param name="entity"></param>
        public bool IfBillExists(BuyBackBillInput entity,ref int makeOutMode,ref string settleBillCode,ref string invoiceBillCode,ref string chargeoffbillcode)
        {
            // All outputs are reset first, so a missing bill returns false with mode 0 and empty
            // codes.
            makeOutMode = 0;
            settleBillCode = string.Empty;
            invoiceBillCode = string.Empty;
            chargeoffbillcode = string.Empty;

            // Opens its own context and passes no transaction to the query.
            using (IDbContext db = DbContextFacotry.Create())
            {
                SqlDbParameters parms = new SqlDbParameters();

                // Returns one row for the bill with its MakeOutMode and, for each kind of link,
                // the earliest code by BillDate then BillCode. The links are a payment bill found
                // through Bill_CompleteTotal and Bill_ARAPIndex, an invoice from
                // Bill_Invoice_PType or Bill_InvoiceBill, and a charge-off bill found through
                // Bill_ChargeOffBill. Payment and charge-off codes count only when the linked ARAP
                // row has RedWord 0, and an invoice code only when MakeOutMode is non-zero. ISNULL
                // turns a missing link into an empty string.
                string  sql = @"
                    
                    SELECT Top 1 a.BillNumberID,a.MakeOutMode,ISNULL(b.SettleBillCode,'') SettleBillCode,ISNULL(c.InvoiceBillCode,'') InvoiceBillCode,ISNULL(d.ChargeOffBillCode,'') ChargeOffBillCode
                    FROM Bill_BuyIndex a
                    LEFT JOIN 
                    (
	                    SELECT TOP 1 a.BillNumberID,a.BillType,a.MakeOutMode,ISNULL(c.BillCode,'') SettleBillCode
	                    FROM Bill_BuyIndex a
	                    LEFT JOIN Bill_CompleteTotal b
	                    ON a.BillNumberID=b.GoodsBillNumberID AND a.BillType=b.BillType
	                    LEFT JOIN Bill_ARAPIndex	c
	                    ON b.MoneyBillNumberID=c.BillNumberID	
	                    WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType AND	c.RedWord=0
	                    ORDER BY c.BillDate,c.BillCode
                    ) b
                    ON	a.BillNumberId=b.BillNumberId AND a.BillType=b.BillType
                    LEFT JOIN
                    (
	                    SELECT TOP 1 a.BillNumberId,a.BillType,ISNULL(b.BillCode,'') InvoiceBillCode
                        FROM Bill_BuyIndex a
                        LEFT JOIN
                        (
	                        SELECT TOP 1 b.FromBillNumberID,b.FromBillType,b.BillCode
	                        FROM
	                        (
		                        SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate 
		                        FROM Bill_Invoice_PType b
		                        INNER JOIN Bill_InvoiceIndex c
		                        ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                        WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
		                        UNION
		                        SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate
		                        FROM Bill_InvoiceBill b
		                        INNER JOIN Bill_InvoiceIndex c
		                        ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                        WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
	                        ) b
	                        ORDER BY b.BillDate,b.BillCode
                        ) b
                        ON a.BillNumberId=b.FromBillNumberID AND a.BillType=b.FromBillType
                        WHERE a.BillNumberID = @billnumberid AND a.BillType=@billtype
                        AND a.MakeOutMode<> 0
                    ) c
                    ON	a.BillNumberId=c.BillNumberId AND a.BillType=c.BillType
                    LEFT JOIN 
                    (
	                    SELECT TOP 1 a.BillNumberID,a.BillType,ISNULL(c.BillCode,'') ChargeOffBillCode
	                    FROM Bill_BuyIndex a
	                    LEFT JOIN Bill_ChargeOffBill b
	                    ON a.BillNumberID=b.FromBillNumberID AND a.BillType=b.FromBillType
	                    LEFT JOIN Bill_ARAPIndex	c
	                    ON b.BillNumberID=c.BillNumberID	AND b.BillType=c.BillType
	                    WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType AND	c.RedWord=0
	                    ORDER BY c.BillDate,c.BillCode
                    ) d
                    ON	a.BillNumberId=d.BillNumberId AND a.BillType=d.BillType
                    WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType




                ";

                parms.Add("@billnumberid", entity.BillNumberID);
                parms.Add("@billtype", entity.BillType);

                IHashObject result = new HashObject();
                // Replaces the empty HashObject created above. A null means no Bill_BuyIndex row
                // matched, and the method then reports false.
                result = db.SelectFirstRow(sql, parms);

                if (result == null)
                {
                    return false;
                }
                else
                {
                    // MakeOutMode comes back through the first ref parameter;
                    // AllModifyCoreValidation receives it in a local named invoiceModify.
                    makeOutMode = result.GetValue<int>("makeoutmode");
                    settleBillCode = result.GetValue<string>("settlebillcode");
                    invoiceBillCode = result.GetValue<string>("invoicebillcode");
                    chargeoffbillcode = result.GetValue<string>("chargeoffbillcode");

                    return true;
                }
            }
        }

        /// <summary>
        /// 獲取系統參數并返回
        /// </summary>
        /// <returns></returns>
        public IHashObject GetConfig()
        {
            // A SELECT without FROM yields exactly one row. It holds the four Sys_Userconfig
            // values as columns, each NULL when its setting has no row, under aliases without the
            // 'buy' prefix.
            string sql = @"
                                SELECT
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='buybillinvoicemodify'
                                )   billinvoicemodify,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='buybillinvoicemodifyoption'
                                )   billinvoicemodifyoption,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='buybillsettlementmodify'
                                )   billsettlementmodify,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='buybillsettlementmodifyoption'
                                )   billsettlementmodifyoption
                                
                                
                                
                                ";
            using (IDbContext db = DbContextFacotry.Create())
            {
                // Read outside any transaction. A null row is replaced by an empty HashObject, so
                // callers never receive null from this method.
                IHashObject result = db.SelectFirstRow(sql);
                if (result == null)
                {
                    result = new HashObject();
                }

                return result;
            }

        }

        /// <summary>
        /// Header check shared by every link type. It rejects the edit when CID or BID differs
        /// between the new input and AllModifyInput, which the detail checks treat as the earlier
        /// version. showError is always reset first and stays empty when both values match.
        /// </summary>
        public void ModifyIndexCheck(string checkMode, BuyBackBillInput input, string promptbillcode, ref string showError)
        {
            BuyBackBillInput entity = input.AllModifyInput as BuyBackBillInput;
            showError = string.Empty;
            // Turns the label into the label plus the bill code in 【】 brackets. For example, 付款单
            // with code X1 gives 付款单【X1】 inside the message.
            checkMode = checkMode + "【" + promptbillcode + "】";
            if (input.CID != entity.CID)
            {
                showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，币种），不能全面修改该单据！";
            }
            // BID is compared only when CID matched, so at most one message is produced; both
            // cases use the same text.
            if(showError == string.Empty)
            {
                if (input.BID != entity.BID)
                {
                    showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，币种），不能全面修改该单据！";
                }
            }
        }


        /// <summary>
        /// 全面开票檢查
        /// </summary>
        /// <param name="input"></param>
        public void FullInvoiceCheck(BuyBackBillInput input, string promptbillcode,int invoiceModify, ref string showError)
        {
            showError = string.Empty;
            string checkname = "采购发票";
            string invoicename = "开票";
            BuyBackBillInput entity = input.AllModifyInput as BuyBackBillInput;

            // The header check runs whatever invoiceModify is. The three detail checks below run
            // only when invoiceModify is 1, so any other value enforces CID and BID alone.
            ModifyIndexCheck(checkname, input, promptbillcode, ref showError);

            if (showError != string.Empty)
            {

            }
            else
            {
                //單身行數
                if (showError == string.Empty && invoiceModify == 1)
                {
                    // The row count must match exactly, so adding a row is rejected even when
                    // every old row is unchanged.
                    if (input.Details.Count != entity.Details.Count)
                    {
                        showError = "该单据已被" + checkname + "【"  + promptbillcode + "】等" + invoicename + "，商品明细不允许添加、删除！";
                        return;
                    }
                }
                //表尾錢
                if (showError == string.Empty && invoiceModify == 1)
                {
                    // Only the N-prefixed total and preference amount are compared here;
                    // TotalMoney and PreferenceMoney are not checked.
                    if (input.NTotalMoney != entity.NTotalMoney)
                    {
                        showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + invoicename + "，不允许修改金额！";
                        return;
                    }
                    if (input.NPreferenceMoney != entity.NPreferenceMoney)
                    {
                        showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + invoicename + "，不允许修改表尾抹零金额！";
                        return;
                    }
                }
                //表體商品
                if (showError == string.Empty && invoiceModify == 1)
                {
                    var old = entity.Details;
                    var _new = input.Details;

                    // Every old row must be found in the new details by ID, keeping PID and the
                    // quantity, price, total, discount and tax fields unchanged. The first
                    // difference or missing row ends the check. Rows are numbered from 1 in the
                    // message, so the old row at i = 2 is reported as 原第【3】行.
                    for (int i = 0; i < old.Count  && showError == string.Empty; i++)
                    {
                        bool existsDetail = false;

                        for (int j = 0; j < _new.Count && showError == string.Empty; j++)
                        {

                            if (old[i].ID == _new[j].ID)
                            {
                                existsDetail = true;

                                if (old[i].PID != _new[j].PID
                                    || old[i].Price != _new[j].Price
                                    || old[i].NPrice != _new[j].NPrice
                                    || old[i].Total != _new[j].Total
                                    || old[i].NTotal != _new[j].NTotal
                                    || old[i].DiscountPrice != _new[j].DiscountPrice
                                    || old[i].NDiscountPrice != _new[j].NDiscountPrice
                                    || old[i].DiscountTotal != _new[j].DiscountTotal
                                    || old[i].NDiscountTotal != _new[j].NDiscountTotal
                                    || old[i].TaxPrice != _new[j].TaxPrice
                                    || old[i].NTaxPrice != _new[j].NTaxPrice
                                    || old[i].TaxTotal != _new[j].TaxTotal
                                    || old[i].NTaxTotal != _new[j].NTaxTotal
                                    || old[i].NTaxMoney != _new[j].NTaxMoney
                                    || old[i].TaxMoney != _new[j].TaxMoney
                                    || old[i].Qty != _new[j].Qty
                                    || old[i].FloatQty != _new[j].FloatQty
                                    || old[i].Discount != _new[j].Discount
                                    || old[i].Tax != _new[j].Tax)
                                {
                                    showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + invoicename + "，明细行字段中商品编号、名称，以及数量、单价、金额等相关字段不可修改！原第【" + (i + 1).ToString() + "】行已被修改！";
                                    return;
                                }
                            }

                        }

                        // A row whose ID appears nowhere in the new details counts as deleted.
                        // This applies even when the count check passed because a new row with
                        // another ID took its place.
                        if (!existsDetail)
                        {
                            showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + invoicename + "，明细行不能被删除！原第【" + (i + 1).ToString() + "】行已被删除！";
                            return;
                        }


                    }
                }

            }
        }

        /// <summary>
        /// 部分開票檢查
        /// </summary>
        /// <param name="input"></param>
        public void PTypeInvoiceCheck(BuyBackBillInput input, string promptbillcode, int invoiceModify, ref string showError)
        {
            showError = string.Empty;
            string checkname = "采购发票";
            string invoicename = "开票";

            // Same header check as the full-invoice case. There is no row-count check, so rows may
            // be added, and rows not marked as invoiced may be changed or removed.
            ModifyIndexCheck(checkname, input, promptbillcode, ref showError);
            if (showError != string.Empty)
            {
                
            }
            else
            {
                BuyBackBillInput entity = input.AllModifyInput as BuyBackBillInput;

                //表尾錢
                if (showError == string.Empty && invoiceModify == 1)
                {
                    // Only the N-prefixed preference amount is fixed, and only when invoiceModify
                    // is 1. NTotalMoney is not compared in this case.
                    if (input.NPreferenceMoney != entity.NPreferenceMoney)
                    {
                        showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + invoicename + "，不允许修改表尾抹零金额！";
                        return;
                    }
                }

                //表體商品
                if (showError == string.Empty)
                {
                    var old = entity.Details;
                    var _new = input.Details;

                    string msg1 = string.Empty;
                    // invoiceModify selects the wording only: 0 reports invoiced goods, and any
                    // other value reports the longer field list.
                    if (invoiceModify == 0)
                    {
                        msg1 = "已开票表体商品";
                    }
                    else
                    {
                        msg1 = "明细行字段中商品编号、名称，以及数量、单价、金额等相关字段";
                    }
                    for (int i = 0; i < old.Count  && showError == string.Empty; i++)
                    {
                        // Only rows whose IfInvoice equals 1 are guarded by this loop.
                        if (old[i].IfInvoice == 1)
                        {
                            bool existsDetail = false;

                            for (int j = 0; j < _new.Count && showError == string.Empty; j++)
                            {

                                if (old[i].ID == _new[j].ID)
                                {
                                    existsDetail = true;

                                    // PID is compared for every invoiced row; the price, total,
                                    // quantity and discount fields are compared only when
                                    // invoiceModify is 1. Tax is not in this list, unlike the
                                    // full-invoice and settlement checks. For example, with
                                    // invoiceModify 0 a changed Qty on an invoiced row passes, but
                                    // a changed PID fails.
                                    if (old[i].PID != _new[j].PID
                                        || (invoiceModify == 1 && (old[i].Price != _new[j].Price
                                        || old[i].NPrice != _new[j].NPrice
                                        || old[i].Total != _new[j].Total
                                        || old[i].NTotal != _new[j].NTotal
                                        || old[i].DiscountPrice != _new[j].DiscountPrice
                                        || old[i].NDiscountPrice != _new[j].NDiscountPrice
                                        || old[i].DiscountTotal != _new[j].DiscountTotal
                                        || old[i].NDiscountTotal != _new[j].NDiscountTotal
                                        || old[i].TaxPrice != _new[j].TaxPrice
                                        || old[i].NTaxPrice != _new[j].NTaxPrice
                                        || old[i].TaxTotal != _new[j].TaxTotal
                                        || old[i].NTaxTotal != _new[j].NTaxTotal
                                        || old[i].NTaxMoney != _new[j].NTaxMoney
                                        || old[i].TaxMoney != _new[j].TaxMoney
                                        || old[i].Qty != _new[j].Qty
                                        || old[i].FloatQty != _new[j].FloatQty
                                        || old[i].Discount != _new[j].Discount)))
                                    {
                                        showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + invoicename + "，" + msg1 + "不可修改！原第【" + (i + 1).ToString() + "】行已被修改！";
                                        return;
                                    }
                                }

                            }

                            // An invoiced row missing from the new details is reported as deleted,
                            // numbered from 1 by its old position.
                            if (!existsDetail)
                            {
                                showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + invoicename + "，明细行不能被删除！原第【" + (i + 1).ToString() + "】行已被删除！";
                                return;
                            }
                        }


                    }
                }
            }
            

        }

        /// <summary>
        /// 結算檢查
        /// </summary>
        /// <param name="input"></param>
        public void IfSettleBillInvalidModify(BuyBackBillInput input, string promptbillcode, int dealType, ref string showError)
        {
            showError = string.Empty;
            string checkname = string.Empty;
            string dealname = string.Empty;
            // dealType 0 labels the messages for a payment bill and settlement; any other value
            // labels them for a charge-off bill.
            if (dealType == 0)
            {
                checkname = "付款单";
                dealname = "结算";
            }
            else
            {
                checkname = "核销单";
                dealname = "核销";
            }

            // Unlike the invoice checks, no configuration flag gates the rules that follow this
            // header check.
            ModifyIndexCheck(checkname, input, promptbillcode, ref showError);

            if (showError != string.Empty)
            {

            }
            else
            {
                BuyBackBillInput entity = input.AllModifyInput as BuyBackBillInput;

                //單身行數
                if (showError == string.Empty)
                {
                    // The row count must match exactly, as in the full-invoice check.
                    if (input.Details.Count != entity.Details.Count)
                    {
                        showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + dealname + "，商品明细不允许添加、删除！";
                        return;
                    }
                }
                //表尾錢 
                if (showError == string.Empty)
                {
                    // Both N-prefixed totals are fixed once the bill has a settlement link.
                    if (input.NTotalMoney != entity.NTotalMoney)
                    {
                        showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + dealname + "，不允许修改金额！";
                        return;
                    }
                    if (input.NPreferenceMoney != entity.NPreferenceMoney)
                    {
                        showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + dealname + "，不允许修改表尾抹零金额！";
                        return;
                    }
                }
                //表體商品
                if (showError == string.Empty)
                {
                    var old = entity.Details;
                    var _new = input.Details;

                    // Same per-row rule as the full-invoice check, Tax included. The first changed
                    // or missing old row sets the message and returns.
                    for (int i = 0; i < old.Count  && showError == string.Empty; i++)
                    {
                        bool existsDetail = false;
                        for (int j = 0; j < _new.Count && showError == string.Empty; j++)
                        {

                            if (old[i].ID == _new[j].ID)
                            {
                                existsDetail = true;

                                if (old[i].PID != _new[j].PID
                                    || old[i].Price != _new[j].Price
                                    || old[i].NPrice != _new[j].NPrice
                                    || old[i].Total != _new[j].Total
                                    || old[i].NTotal != _new[j].NTotal
                                    || old[i].DiscountPrice != _new[j].DiscountPrice
                                    || old[i].NDiscountPrice != _new[j].NDiscountPrice
                                    || old[i].DiscountTotal!=_new[j].DiscountTotal
                                    || old[i].NDiscountTotal!=_new[j].NDiscountTotal
                                    || old[i].TaxPrice != _new[j].TaxPrice
                                    || old[i].NTaxPrice != _new[j].NTaxPrice
                                    || old[i].TaxTotal != _new[j].TaxTotal
                                    || old[i].NTaxTotal != _new[j].NTaxTotal
                                    || old[i].NTaxMoney != _new[j].NTaxMoney
                                    || old[i].TaxMoney != _new[j].TaxMoney
                                    || old[i].Qty != _new[j].Qty
                                    || old[i].FloatQty != _new[j].FloatQty
                                    || old[i].Discount != _new[j].Discount
                                    || old[i].Tax != _new[j].Tax)
                                {
                                    showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + dealname + "，明细行字段中商品编号、名称，以及数量、单价、金额等相关字段不可修改！原第【" + (i + 1).ToString() + "】行已被修改！";
                                    return;
                                }
                            }

                        }

                        if (!existsDetail)
                        {
                            showError = "该单据已被" + checkname + "【" + promptbillcode + "】等" + dealname + "，明细行不能被删除！原第【" + (i + 1).ToString() + "】行已被删除！";
                            return;
                        }


                    }
                }
            }
        }

        /// <summary>
        /// 开票后不能再修改表体商品数量、金额 供調用的方法
        /// </summary>
        /// <param name="input"></param>
        /// <param name="makeOutMode"></param>
        /// <param name="showError"></param>
        public void CanNotModifyTotalAfterInvoice(BuyBackBillInput input,int makeOutMode, string promptbillcode, int invoiceModify, ref string showError)
        {
            showError = string.Empty;
            
            // MakeOutMode 1 selects the full-invoice rules; every other value, 2 included, selects
            // the per-row partial rules.
            if (makeOutMode == 1)
            {
                this.FullInvoiceCheck(input, promptbillcode, invoiceModify, ref showError);
            }
            else
            {
                this.PTypeInvoiceCheck(input, promptbillcode, invoiceModify, ref showError);
            }
        }

        /// <summary>
        /// 结算后不能再修改表体商品数量、金额，供調用的方法
        /// </summary>
        /// <param name="input"></param>
        /// <param name="showError"></param>
        public void CanNotModifyTotalAfterSettled(BuyBackBillInput input, string promptbillcode, int dealType,  ref string showError)
        {
            showError = string.Empty;
            
            // Forwards dealType unchanged; AllModifyCoreValidation calls this only with 0, the
            // payment-bill wording.
            this.IfSettleBillInvalidModify(input, promptbillcode, dealType, ref showError);
        }
      

        /// <summary>
        /// Runs the link checks in a fixed order: existence, outright blocks from configuration,
        /// payment, charge-off, then invoice. Each failure raises BillHandleResultException through
        /// ThrowError with its message, so the first failing check stops the rest.
        /// </summary>
        protected override void AllModifyCoreValidation(BuyBackBillInput input)
        {
            using (IDbContext db = DbContextFacotry.Create())
            {
                try
                {
                    var entity = input.AllModifyInput as BuyBackBillInput;
                    var oldIdList = from a in entity.Details
                                    select a.ID;
                    // This local receives MakeOutMode from IfBillExists. Later it chooses between
                    // the full and partial invoice rules.
                    int invoiceModify = 0;
                    string settleBillCode = string.Empty;
                    string invoiceBillCode = string.Empty;
                    string chargeoffbillcode = string.Empty;
                    bool bcheckexists = IfBillExists(input, ref invoiceModify, ref settleBillCode, ref invoiceBillCode, ref chargeoffbillcode);

                    // A bill no longer present in Bill_BuyIndex stops the modification at once.
                    if (!bcheckexists)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据{0}已不存在，不能审核过账！", input.BillCode));
                    }
                    Galbenia.Web.Script.IHashObject configobj = GetConfig();
                    int settleModify = 0;
                    int settleModifyOption = 0;
                    int invoiceModify2 = 0;
                    int invoiceModify2Option = 0;
                    // Each setting stays 0 unless read from the config row. A value of 1 in both a
                    // setting and its option blocks modification outright once the matching link
                    // exists.
                    if (configobj != null)
                    {
                        settleModify = configobj.GetValue<int>("billsettlementmodify");
                        settleModifyOption = configobj.GetValue<int>("billsettlementmodifyoption");
                        invoiceModify2 = configobj.GetValue<int>("billinvoicemodify");
                        invoiceModify2Option = configobj.GetValue<int>("billinvoicemodifyoption");
                    }

                    // For example, settlement setting 1 and option 1 with a payment code found
                    // throws here. With the option at 0, the detailed settlement rules run further
                    // below instead.
                    if (settleModify == 1 && settleModifyOption == 1 && settleBillCode != string.Empty)
                    {

                        BillHandleResultException.ThrowError(true, string.Format("单据{0}已被付款单【{1}】等结算，请取消结算后再执行全面修改！", input.BillCode,settleBillCode));
                    }
                    if (invoiceModify2 == 1 && invoiceModify2Option == 1 && invoiceBillCode!=string.Empty)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("单据{0}已开采购发票【{1}】等，请取消开票后再执行全面修改！", input.BillCode, invoiceBillCode));
                    }
                    //	付款单检查
                    string showError = string.Empty;
                    // settleModify 0 limits a settled bill to the header check. A non-zero
                    // settleModify with option 0 applies the full settlement rules. Any other
                    // combination adds nothing here, since the 1/1 case has already thrown above.
                    if (settleBillCode != string.Empty)
                    {
                        if(settleModify==0)
                        {
                            ModifyIndexCheck("付款单", input, settleBillCode, ref showError);
                            
                        }
                        else if (settleModifyOption == 0)
                        {
                            CanNotModifyTotalAfterSettled(input, settleBillCode, 0, ref showError);
                        }

                        if (showError != string.Empty)
                        {
                            BillHandleResultException.ThrowError(true, showError);
                        }
                    }

                    //	核销单检查
                    if (chargeoffbillcode != string.Empty)
                    {
                        // A charge-off link always gets the header check, then an amount check in
                        // both the N-prefixed and the plain currency.
                        ModifyIndexCheck("核销单", input, chargeoffbillcode, ref showError);
                        //核销全额
                        if (showError == string.Empty && ((input.NTotalMoney < input.NCompleteTotal+input.NTotalInMoney+input.NPreferenceMoney+input.NChargeOffTotal)
                            || (input.TotalMoney < (input.CompleteTotal + input.TotalInMoney + input.PreferenceMoney + input.ChargeOffTotal))))
                        {
                            showError = string.Format("单据已被核销单【{0}】等核销了，修改后单据未核销金额为负数，请取消核销后再执行全面修改！", chargeoffbillcode);
                        }

                        if (showError != string.Empty)
                        {
                            BillHandleResultException.ThrowError(true, showError);
                        }
                    }

                    //采购发票检查
                    if (invoiceBillCode != string.Empty)
                    {
                        // An invoice code exists only when MakeOutMode is non-zero. With the
                        // invoice setting 0 and MakeOutMode 1, only the header check runs.
                        // Otherwise MakeOutMode chooses the full or partial rules and the setting
                        // becomes their invoiceModify flag. For example, setting 0 with
                        // MakeOutMode 2 leads to the partial rules with flag 0, which refuse only
                        // PID changes on invoiced rows.
                        if (invoiceModify2 == 0 && invoiceModify == 1)
                        {
                            ModifyIndexCheck("采购发票", input, invoiceBillCode, ref showError);
                        }
                        else
                        {
                            this.CanNotModifyTotalAfterInvoice(input, invoiceModify, invoiceBillCode, invoiceModify2, ref showError);
                        }

                        if (showError != string.Empty)
                        {
                            BillHandleResultException.ThrowError(true, showError);
                        }
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Runs after the domain save, inside AllModify's transaction. It calls Web_UpdateBill
        /// through the context's database and transaction with the entity's header values, blank
        /// contact fields, the session employee as operator and isAllModify 1.
        /// </summary>
        protected override void AllModifySaveAfter(DomainEntityContext<BuyBackBillEntity> context, BuyBackBillInput input)
        {
            var entity = context.Entity;

            int resultNum = 0;
            string msg = string.Empty;

            SqlDbParameters parms = new SqlDbParameters();
            parms.Add("@OperatorID", SessionManager.EID);
            parms.Add("@BillNumberId", entity.BillNumberID);
            parms.Add("@BillDate", entity.BillDate);
            parms.Add("@BillCode", entity.BillCode);
            parms.Add("@EID", entity.EID);
            parms.Add("@Explain", entity.Explain);
            parms.Add("@Comment", entity.Comment);
            parms.Add("@AlertDay", entity.AlertDay);
            parms.Add("@DID", entity.DID);
            parms.Add("@Linkman", "");
            parms.Add("@Linktel", "");
            parms.Add("@Linkaddr", "");
            parms.Add("@Wxman", null);
            parms.Add("@Errdes", "");
            parms.Add("@BillType", entity.BillType);
            parms.Add("@SID", entity.SID);
            parms.Add("@Monthmodifyday", 0);
            parms.Add("@isAllModify", 1);
            parms.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            parms.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);

            context.dbContext.Execute("Web_UpdateBill", parms, context.dbContext.Transaction, commandType: CommandType.StoredProcedure);

            resultNum = parms.Get<int>("@intReturn");
            msg = parms.Get<string>("@strMsg");

            // Only a negative return code fails, with the procedure's message wrapped in 【】. Zero
            // or positive codes continue whatever the message says.
            if (resultNum < 0)
            {
                BillHandleResultException.ThrowError(true,string.Format("【{0}】", msg));
            }
            else
            {
                // Copies IsGift from the saved Bill_BuyBackBill rows onto the Main_InOutStockTable
                // rows with the same bill number, type and row ID. Only rows whose flag differs
                // are touched.
                string updateInOutSql = @"UPDATE a
                SET IsGift = b.IsGift
                FROM Main_InOutStockTable a
                INNER JOIN Bill_BuyBackBill b
                ON a.BillNumberID = b.BillNumberID AND a.BillType = b.BillType AND a.ID = b.ID
                WHERE a.BillNumberId = @intBillNumberID AND a.BillType = @intBillType
                AND a.IsGift<> b.IsGift";
                    SqlDbParameters updateInOutParms = new SqlDbParameters();
                    updateInOutParms.Add("@intBillNumberID", entity.BillNumberID);
                    // The bill type parameter is the literal 6 rather than entity.BillType.
                    updateInOutParms.Add("@intBillType", 6);

                    context.dbContext.Execute(updateInOutSql, updateInOutParms, context.dbContext.Transaction);


            }

            // The base hook runs last, after the procedure call and the IsGift sync, still within
            // the same transaction.
            base.AllModifySaveAfter(context, input);
        }
        #endregion
    }
}
