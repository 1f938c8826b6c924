/*
 * Loads buy bills for editing and runs the save, pre-save and posting steps of a buy bill against
 * a database context and bill entity held on the service instance. PassAudit opens the context,
 * starts a transaction, stores the entity, runs PassAuditCore, and then commits or rolls back.
 * SaveCore, PreSaveCore, PassCore and the Update helpers read IDbContext and BuyBillEntity from
 * the instance and run inside the caller's transaction, so both must be set before any of them
 * runs. Database failures in the helpers are passed to BillHandleResultException.ThrowError with
 * ErrorType.PassError, and PassAudit turns a BillHandleResultException into a returned
 * BillHandleResult.
 */
namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    using Galbenia.Dependency;

    using TelriDor.DbConnection;
    using TelriDor.Repository;
    using TelriDor.Web.BillPublicService.FeeAccount;
    using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Validation;
    using TelriDor.Web.CoreModules.Core.Common.Domain;
    using TelriDor.Web.CoreModules.Core.Common.Entities;
    using TelriDor.Web.Caches;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.Models.Bill;
    using JalviTec.ORM;

    public partial class BuyBillDomainService : IBuyBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 加载单据信息
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <param name="outputEntity"></param>
        /// <returns></returns>
        private BuyBill_LoadBillEntity LoadBillDataSoure(long billNumberID, BuyBill_LoadBillEntity outputEntity, IDbContext db)
        {
            var param = new SqlDbParameters();
            param.Add("@billNumberID", billNumberID);

            // Reads the draft header row for the bill and takes the first row; if the procedure
            // returns no row, a MessageException stops the load before any detail query runs.
            var buyBillOutputEntity = db.Query<BuyBill_LoadBillEntity>("[Web_Stat_BuyBillIndexDraftQuery]", new { billNumberID }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
            if (buyBillOutputEntity == null) { throw new MessageException("单据不存在"); }
            // The incoming outputEntity argument is replaced, not filled, so the caller's object
            // is left unchanged and the result reaches the caller only through the return value.
            outputEntity = buyBillOutputEntity;

            var buyBillOutputDetailEntity = db.Query<BuyBill_LoadBill_DetailEntity>("[Web_Stat_BuyBillDetailDraftQuery]", new { billNumberID }, null, true, null, CommandType.StoredProcedure).ToList();
            outputEntity.Details = buyBillOutputDetailEntity;
            // The fee detail and fee account queries pass the BillType read from the header just
            // loaded, so the header query has to run first.
            var feeDetailEntity = db.Query<FeeDetailEntity>("[Web_QueryBillFeeDetails]", new { billNumberID, billType = (int)outputEntity.BillType }, null, true, null, CommandType.StoredProcedure).ToList();
            outputEntity.FeeDetails = feeDetailEntity;
            var feeAccountOutputEntity = db.Query<FeeAccountEntity>("[Web_QueryBillFeeAccount]", new { billNumberID, billType = (int)outputEntity.BillType }, null, true, null, CommandType.StoredProcedure).ToList();
            outputEntity.FeeAccount = feeAccountOutputEntity;

            // Runs one extra procedure call per fee account to attach its multi-account rows; a
            // bill with no fee accounts makes no extra calls.
            foreach (var acc in outputEntity.FeeAccount)
            {
                var accountDetails = db.Query<FeeMulAccountDetailEntity>("[Web_QueryBillFeeMulAccountDetail]", new { FeeAccountID = acc.FeeAccountID }, null, true, null, CommandType.StoredProcedure).ToList();
                acc.FeeMulAccountDetails = accountDetails;
            }

            //单据详情设置关联单据信息
            foreach (var buyBillDetail in outputEntity.Details)
            {
                // The relation fields hold parallel comma-separated lists of bill id, bill type
                // and bill code, matched by position. Rows whose RelationBillNumberID is null or
                // empty are left as they are.
                if (!string.IsNullOrEmpty(buyBillDetail.RelationBillNumberID))
                {
                    var lstbill = new List<BuyBill_LoadBill_DetailEntity>();
                    // A non-numeric entry makes long.Parse or int.Parse throw. If the type or code
                    // list is shorter than the id list, the index lookup throws
                    // IndexOutOfRangeException, and a null RelationBillType or FromBillCode throws
                    // NullReferenceException.
                    var numArry = buyBillDetail.RelationBillNumberID.Split(',');
                    var typeArry = buyBillDetail.RelationBillType.Split(',');
                    var noArry = buyBillDetail.FromBillCode.Split(',');
                    var index = 0;
                    foreach (var str in numArry)
                    {
                        var billmode = new BuyBill_LoadBill_DetailEntity();
                        billmode.FromBillNumberID = long.Parse(str);
                        billmode.FromBillType = int.Parse(typeArry[index]);
                        billmode.FromBillCode = noArry[index];
                        lstbill.Add(billmode);
                        index += 1;
                    }
                    // Distinct keeps the first item of each group that CompareFromBill treats as
                    // equal, and it keeps list order. For example, ids "5,5,7", types "11,11,12"
                    // and codes "A,A,B" become "5,7", "11,12" and "A,B" if the two first entries
                    // compare equal.
                    lstbill = lstbill.Distinct(new CompareFromBill()).ToList();
                    // All three fields are rebuilt from the same de-duplicated list, so they stay
                    // aligned by position.
                    buyBillDetail.FromBillCode = string.Join(",", lstbill.Select(t => t.FromBillCode));
                    buyBillDetail.RelationBillNumberID = string.Join(",", lstbill.Select(t => t.FromBillNumberID));
                    buyBillDetail.RelationBillType = string.Join(",", lstbill.Select(t => t.FromBillType));

                }
            }

            return outputEntity;
        }

        /// <summary>
        /// Loads a posted bill for an audit-time change. Each header and detail row is split into
        /// the entity and a state object that is attached to it.
        /// </summary>
        public BuyBill_LoadBillEntity LoadModifyAuditBill(long billNumberID, int billType)
        {
            var output = new BuyBill_LoadBillEntity();
            using (var db = DbContextFacotry.Create())
            {
                // The column name passed to the query, "BalancedForBill" here and
                // "BalancedForGoods" below, marks where the entity's columns end and the state
                // object's columns begin.
                var NoBalancedForBill = db.Query<BuyBill_LoadBillEntity, ModifyAuditBillIndexState, BuyBill_LoadBillEntity>("Web_Stat_BuyBillIndexAuditQuery", (buyBillOutputEntity, modifyAuditBillIndexState) =>
                {
                    buyBillOutputEntity.BillIndexState = modifyAuditBillIndexState; return buyBillOutputEntity;
                }, new { billNumberID, billType }, null, true, "BalancedForBill", null, CommandType.StoredProcedure).FirstOrDefault();
                // If the header procedure returns no row, output becomes null and the assignment
                // of Details below throws NullReferenceException.
                output = NoBalancedForBill;

                var NoBalancedForGoods = db.Query<BuyBill_LoadBill_DetailEntity, ModifyAuditBillDetailState, BuyBill_LoadBill_DetailEntity>("Web_Stat_BuyBillDetailAuditQuery", (buyBillOutputDetailEntity, modifyAuditBillDetailState) =>
                {
                    buyBillOutputDetailEntity.BillDetailState = modifyAuditBillDetailState; return buyBillOutputDetailEntity;
                }, new { billNumberID, billType }, null, true, "BalancedForGoods", null, CommandType.StoredProcedure).ToList();
                output.Details = NoBalancedForGoods;
            }

            // Sets ModifyAuditBill to 1 so the returned entity is marked as loaded through this
            // audit-change path, not the draft path.
            output.ModifyAuditBill = 1;
            return output;
        }

        #region 过账
        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult PassAudit(BuyBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // Assigns the instance-level IDbContext, which the private core methods read. The same
            // service instance therefore should not run two passes at once.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // BuyBillEntity has to be stored before the core runs, because every helper
                    // reads the bill number, type and settings from it.
                    BuyBillEntity = entity;
                    this.PassAuditCore(true);
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;

                }
                catch (Exception exception)
                {
                    IDbContext.Rollback();
                    throw exception;
                }
                // BillNumberid is read from BuyBillEntity after the core has run, so it reflects
                // any id set during processing.
                return new BillHandleResult
                {
                    BillNumberid = BuyBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "单据过账成功！"
                };

            }
        }

        #endregion 过账

        #region 保存

        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore(bool IsCruxDataModify)
        {
            // Creates a new helper and validator on each call, bound to the current context and
            // entity. The false second argument separates a full save from PreSaveCore, which
            // passes true.
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new BuyBillDomainValidator(IDbContext, BuyBillEntity);
            Validator.ProcessValidation(IsCruxDataModify, false);
            if (BuyBillEntity.IsIni && BuyBillEntity.BillNumberId != -1)
            {
                BaseUtil.DelIniBillEffect(BuyBillEntity.BillNumberId, BuyBillEntity.BillType);
            }
            // The header is saved before the details. The annex, multi-account, fee-account,
            // quantity and custom-column calls that follow read BillNumberId afterwards, so they
            // use whatever id the header save leaves on the entity.
            this.BeforSaveHandle(IsCruxDataModify);
            this.BillIndexSave();
            this.BillDetailDTSave();
            BaseUtil.SaveAnnex(this.BuyBillEntity.BillType, this.BuyBillEntity.FileIDList, this.BuyBillEntity.BillNumberId);
            BaseUtil.SaveMultAtype(this.BuyBillEntity.MultAType, this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);
            BaseUtil.SaveFeeAccount(this.BuyBillEntity.FeeAccount, this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);
            BaseUtil.BillDealQTY(BuyBillEntity.IsIni, BuyBillEntity.BillNumberId, BuyBillEntity.BillType);
            BaseUtil.CustomColumnsSave(BuyBillEntity.BillNumberId, (int)BuyBillEntity.BillType, BuyBillEntity.UserDefineIndex, BuyBillEntity.UserDefineDetail, BuyBillEntity.UserDefineFeeAccount);
            //保存单据号的种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // With BillCodeCreateTime "0" the bill-code seed is stored at save time. PassCore
                // stores it instead when the setting is "2", and the two checks exclude each
                // other.
                BaseUtil.SaveSeed(BuyBillEntity.BillNumberId, BuyBillEntity.BillDate, BuyBillEntity.BillType, BuyBillEntity.BillCode);
            }

            //处理初期通

            if (BuyBillEntity.IsIni)
            {
                // The initial-period effect is applied again only after every save step above has
                // finished, so it reflects the final stored rows.
                BaseUtil.SaveIniBillEffect(BuyBillEntity.BillNumberId, BuyBillEntity.BillType);

            }
            //修改发货要货对接对应关系
            WriteBuyRequestPlanState();
        }



        /// <summary>
        /// 更新序列号备注
        /// </summary>
        private void UpdateSerialRemarks()
        {
            var sqlParameters = new SqlDbParameters();
            try
            {
                sqlParameters.Add("@intBillNumberID", BuyBillEntity.BillNumberId);
                sqlParameters.Add("@intBillType", (int)BuyBillEntity.BillType);

                // The update runs only if some serial row of this bill has a non-blank Remarks1 or
                // Remarks2. It then copies both remarks onto the movement serial rows matched by
                // bill, detail and serial, and onto the current-stock serial rows matched by
                // product and serial.
                var sql = @"
               

                IF EXISTS(
	                SELECT BillNumberID
	                FROM Bill_BuyBill_Serial
	                WHERE BillNumberID=@intBillNumberID AND (LTRIM(RTRIM(Remarks1))<>'' OR LTRIM(RTRIM(Remarks2))<>'')
                )
                BEGIN
	                UPDATE a
	                SET Remarks1=b.Remarks1,Remarks2=b.Remarks2
	                FROM Main_InoutPtypeSerial a
	                INNER JOIN Bill_BuyBill_Serial b
	                ON a.BillNumberID=b.BillNumberID AND a.BillID=b.BillDetailID AND a.Serial=b.Serial
	                WHERE a.BillNumberID=@intBillNumberID AND a.BillType=@intBillType

	                UPDATE a
	                SET Remarks1=b.Remarks1,Remarks2=b.Remarks2
	                FROM Main_CruPtypeSerial a
	                INNER JOIN 
	                (
		                SELECT b.PID,a.Serial,a.Remarks1,a.Remarks2
		                FROM Bill_BuyBill_Serial a
		                INNER JOIN Bill_BuyBill b
		                ON a.BillNumberID=b.BillNumberId AND a.BillDetailID=b.ID
		                WHERE b.BillNumberID=@intBillNumberID AND b.BillType=@intBillType
	                )b
	                ON a.PID=b.PID AND a.Serial=b.Serial

                END



                ";
                // Runs inside the instance transaction, so a failure here is undone together with
                // the rest of the pass.
                IDbContext.Execute(sql, sqlParameters, IDbContext.Transaction, null, null);
            }
            catch (Exception ex)
            {
                ErrorType errorType = ErrorType.PassError;
                BillHandleResultException.ThrowError(true, errorType, ex);
            }
        }


        /// <summary>
        /// 更新登账相关信息
        /// </summary>
        private void UpdateDraftFlag()
        {
            var sqlParameters = new SqlDbParameters();
            try
            {
                sqlParameters.Add("@Poster", SessionManager.EID);
                sqlParameters.Add("@intBillNumberID", BuyBillEntity.BillNumberId);
                sqlParameters.Add("@intBillType", (int)BuyBillEntity.BillType);
                // Clears the Draft flag on the fund, money and voucher records generated from this
                // bill and on the bill's own detail rows. It then copies IsGift from the detail
                // rows onto the matching stock movement rows, touching only rows where the two
                // values differ.
                var sql = @"
               

                UPDATE Bill_FundIndex
                SET Draft=0
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType
                

                UPDATE a
                SET Draft=0
                FROM Bill_MoneyBill a
                INNER JOIN Bill_FundIndex b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
                WHERE b.FromBillNumberID=@intBillNumberID AND b.FromBillType=@intBillType

               
                UPDATE Bill_CredenceIndex
                SET Draft=0
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType
                
               

                UPDATE Bill_BuyBill
                SET Draft=0
                WHERE BillNumberId=@intBillNumberID AND BillType=@intBillType

                UPDATE a
                SET IsGift=b.IsGift
                FROM Main_InOutStockTable a
                INNER JOIN Bill_BuyBill b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.ID=b.ID
                WHERE a.BillNumberId=@intBillNumberID AND a.BillType=@intBillType
                AND a.IsGift<>b.IsGift

                ";
                IDbContext.Execute(sql, sqlParameters, IDbContext.Transaction, null, null);
            }
            catch (Exception ex)
            {
                ErrorType errorType = ErrorType.PassError;
                BillHandleResultException.ThrowError(true, errorType, ex);
            }
        }




        /// <summary>
        /// 更新登账信息
        /// </summary>
        private void UpdatePostinfo()
        {
            var sqlParameters = new SqlDbParameters();
            try
            {
                sqlParameters.Add("@Poster", SessionManager.EID);
                sqlParameters.Add("@intBillNumberID", BuyBillEntity.BillNumberId);
                sqlParameters.Add("@intBillType", (int)BuyBillEntity.BillType);
                sqlParameters.Add("@EID", BuyBillEntity.EID);
                sqlParameters.Add("@DID", BuyBillEntity.DID);

                // Copies the bill's employee and department onto the stock, list, fund, money and
                // voucher rows tied to this bill, and copies header dates onto its stock rows.
                // Shared-source rows take BillDate, BillTime and PostTime from the stock row they
                // came from.
                var sql = @"
                UPDATE a
                SET EID=@EID,DID=@DID,BillDate=b.BillDate,BillTime=b.BillTime
                FROM Main_InOutStockTable a
                INNER JOIN Bill_BuyIndex b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
                WHERE a.BillNumberId=@intBillNumberID AND a.BillType=@intBillType

                UPDATE a
                SET IsGift=b.IsGift
                FROM Main_InOutStockTable a
                INNER JOIN Bill_BuyBill b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.ID=b.ID
                WHERE a.BillNumberId=@intBillNumberID AND a.BillType=@intBillType
                AND a.IsGift<>b.IsGift

                UPDATE a
                SET     BillDate=x.BillDate,BillTime=x.BillTime,PostTime=x.PostTime
			    FROM Main_InOutStockTable A
			    INNER JOIN (SELECT BillNumberId,BillType,ID FROM dbo.Bill_SharedSourceBill WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType) B
			    ON A.BillNumberId=B.BillNumberId AND A.BillType=B.BillType AND A.ID=B.ID
			    INNER JOIN Main_InOutStockTable x
			    ON a.OldBillNumberID=x.BillNumberId AND a.OldBillType=x.BillType AND a.OldBillID=x.ID
			    WHERE x.BillNumberId=@intBillNumberID AND x.BillType=@intBillType


                UPDATE a
                SET EID=@EID,DID=@DID,BillDate=b.BillDate
                FROM Main_ListTable a
                INNER JOIN Bill_BuyIndex b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
                WHERE a.BillNumberId=@intBillNumberID AND a.BillType=@intBillType

                UPDATE Main_CruPtypeSerial
                SET LastBuyEID=b.EID
                FROM 
                (
	                SELECT a.Serial,b.SumSharedPrice DiscountPrice,c.EID,c.Posttime
	                FROM Bill_BuyBill_Serial a
	                INNER JOIN Bill_BuyBill b
	                ON a.BillNumberID=b.BillNumberId
	                AND a.BillDetailID=b.ID
	                INNER JOIN Bill_BuyIndex c
	                ON b.BillNumberId=c.BillNumberId
	                AND b.BillType=c.BillType
	                WHERE a.BillNumberID=@intBillNumberID
                ) b
                WHERE Main_CruPtypeSerial.Serial=b.Serial
                AND NOT EXISTS(
	                SELECT x.Serial FROM Main_InoutPtypeSerial x
	                INNER JOIN V_Serial_BillIndex y
	                ON x.BillNumberID=y.BillNumberId AND x.BillType=y.BillType
	                WHERE y.Draft=0 AND y.RedWord=0 AND x.Serial=b.Serial
	                AND y.Posttime>b.Posttime
                    AND x.KInID>0
                    AND y.BillType IN (34,161,201,14,16,45,215,160,705,804)
                )


                UPDATE Bill_FundIndex
                SET EID=@EID,DID=@DID
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType
                

                UPDATE a
                SET EID=@EID,DID=@DID
                FROM Bill_MoneyBill a
                INNER JOIN Bill_FundIndex b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
                WHERE b.FromBillNumberID=@intBillNumberID AND b.FromBillType=@intBillType

                UPDATE a
                SET EID=@EID,DID=@DID
                FROM Main_ListTable a
                INNER JOIN Bill_FundIndex b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
                WHERE b.FromBillNumberID=@intBillNumberID AND b.FromBillType=@intBillType

                UPDATE Bill_CredenceIndex
                SET EID=@EID,DID=@DID
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType
                
                UPDATE a
                SET EID=@EID,DID=@DID
                FROM Main_ListTable a
                INNER JOIN Bill_CredenceIndex b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
                WHERE b.FromBillNumberID=@intBillNumberID AND b.FromBillType=@intBillType


                UPDATE Bill_BuyBill
                SET Draft=0
                WHERE BillNumberId=@intBillNumberID AND BillType=@intBillType



                ";
                // The final statement of the batch clears Draft on the detail rows, after every
                // copy above has run.
                IDbContext.Execute(sql, sqlParameters, IDbContext.Transaction, null, null);
            }
            catch (Exception ex)
            {
                ErrorType errorType = ErrorType.PassError;
                BillHandleResultException.ThrowError(true, errorType, ex);
            }
        }

        /// <summary>
        /// 修改已过账采购单时需要冲量到订单
        /// </summary>
        private void ModifyPassedBillDealDraftAndOrder()
        {
            // Applies only to bills that are not initial-period bills and only while the
            // virtual-stock setting is on. Otherwise draft and order quantities are left
            // unchanged.
            if (!BuyBillEntity.IsIni && UserConfigSetting.isVirtualStock)
            {
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@BillNumberID", BuyBillEntity.BillNumberId);
                paras.Add("@BillType", (int)BuyBillEntity.BillType);
                // The draft-quantity procedure runs before the order-quantity procedure, and both
                // use the same bill number and type within the open transaction.
                IDbContext.Execute("GP_AuditingORDel_DraftQTY", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);

                paras = new SqlDbParameters();
                paras.Add("@BillNumberID", BuyBillEntity.BillNumberId);
                paras.Add("@BillType", (int)BuyBillEntity.BillType);
                paras.Add("@EffectFlag", "-");
                paras.Add("@isdelete", 0);
                IDbContext.Execute("GP_Deal_OrderReferQty", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
        }
        #endregion 保存

        #region 暂存

        /// <summary>
        /// 暂存核心
        /// </summary>
        private void PreSaveCore(bool IsCruxDataModify)
        {
            // Runs a lighter save than SaveCore: after validation in pre-save mode, only the
            // header and details are written. Annexes, fee accounts, seeds and initial-period
            // effects are left as they are.
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new BuyBillDomainValidator(IDbContext, BuyBillEntity);
            Validator.ProcessValidation(IsCruxDataModify, true);
            this.PreBillIndexSave();

            this.PreBillDetailDTSave();
        }

        #endregion 暂存

        #region 过账

        /// <summary>
        /// 过账核心
        /// </summary>
        private void PassCore()
        {
            // Validation runs before the posting procedure, so a rejected bill never reaches
            // GP_Post_Buy.
            Validator = new BuyBillDomainValidator(IDbContext, BuyBillEntity);
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(IDbContext);


            #region 过账存储过程
            // res starts at 0, so the negative-result check below fires only when the procedure
            // actually reports a negative code.
            int res = 0;
            var msg = string.Empty;
            var sqlParameters = new SqlDbParameters();
            try
            {

                sqlParameters.Add("@Poster", SessionManager.EID);
                sqlParameters.Add("@intBillNumberID", BuyBillEntity.BillNumberId);
                sqlParameters.Add("@intBillType", (int)BuyBillEntity.BillType);
                sqlParameters.Add("@isAllModify", BuyBillEntity.IsAllModify);
                // @intReturn and @strMsg are output parameters; their values are read back from
                // the same parameter object once the procedure returns.
                sqlParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                IDbContext.Execute("GP_Post_Buy", sqlParameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                res = sqlParameters.Get<int>("@intReturn");
                msg = sqlParameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                ErrorType errorType = ErrorType.PassError;
                BillHandleResultException.ThrowError(true, errorType, ex);
            }
            #endregion

            // A message returned by the procedure is reported first. If it is empty, a generic
            // message carries the code; for example, res = -3 with an empty msg gives
            // "单据过账失败，请确认后重试！【-3】".
            if (res < 0)
            {
                BillHandleResultException.ThrowError(!String.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", res));
            }

            //保存单据号的种子
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // Stores the bill-code seed only after the procedure has reported success, when
                // the setting is "2".
                BaseUtil.SaveSeed(BuyBillEntity.BillNumberId, BuyBillEntity.BillDate, BuyBillEntity.BillType, BuyBillEntity.BillCode);
            }

            //处理促销价
            if (!BuyBillEntity.IsAllModify || (BuyBillEntity.IsAllModify && UserConfigSetting.modifybillupdatebuytrackinfo))
            {
                BaseUtil.DealPromotePrice((int)BuyBillEntity.BillType, BuyBillEntity.BillNumberId, BuyBillEntity.BillDate, BuyBillEntity.BID,
                    BuyBillEntity.DealBID, BuyBillEntity.KInID, BuyBillEntity.CID, BuyBillEntity.SID, BuyBillEntity.EID);
            }
        }

        #endregion 过账
    }
}
