/*
 * Holds the save, post and audit cores for sale bills, plus a few standalone queries and promotion
 * helpers. The cores share state through SaleBillEntity, IDbContext, BaseUtil and Validator.
 * SaleBillEntity and IDbContext must be set, and a transaction begun, before any private step
 * runs, because every write goes through IDbContext.Transaction. Each core rebuilds BaseUtil and
 * Validator on entry so they bind to the current context and entity. The cores then validate,
 * write the bill and its related rows, and run stored procedures. Database failures are funnelled
 * into BillHandleResultException with ErrorType.PassError.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    public partial class SaleBillDomainService : ISaleBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 加载补录单据
        /// </summary>
        public SaleBill_LoadBillOutputEntity LoadModifyAuditBill(long billNumberID, int billType)
        {
            var loadBillOutputEntity = new SaleBill_LoadBillOutputEntity();
            // Opens its own short-lived context instead of the shared IDbContext, so this load
            // works without any caller transaction or entity having been set up.
            using (var dbContext = DbContextFacotry.Create())
            {
                // Each result row is divided at the BalancedForBill column: the leading columns
                // fill the output entity, the rest fill ModifyAuditBillIndexState, and the lambda
                // attaches that part as BillIndexState. Only the first row is kept.
                loadBillOutputEntity = dbContext.Query<SaleBill_LoadBillOutputEntity, ModifyAuditBillIndexState, SaleBill_LoadBillOutputEntity>(
                    "Web_Stat_SaleBillIndexAuditQuery",
                    (saleBillOutputEntity, modifyAuditBillIndexState) => { saleBillOutputEntity.BillIndexState = modifyAuditBillIndexState; return saleBillOutputEntity; },
                    new { IntBillNumberId = billNumberID, IntbillType = billType },
                    splitOn: "BalancedForBill", commandType: CommandType.StoredProcedure).FirstOrDefault();

                // Same split-and-attach pattern for the detail rows, divided at BalancedForGoods,
                // with every row kept in Details.
                loadBillOutputEntity.Details = dbContext.Query<SaleBillOutputDetailEntity, ModifyAuditBillDetailState, SaleBillOutputDetailEntity>(
                  "Web_Stat_SaleBillDetailAuditQuery",
                  (saleBillOutputDetailEntity, modifyAuditBillDetailState) => { saleBillOutputDetailEntity.BillDetailState = modifyAuditBillDetailState; return saleBillOutputDetailEntity; },
                  new { IntBillNumberId = billNumberID, IntbillType = billType },
                  splitOn: "BalancedForGoods", commandType: CommandType.StoredProcedure).ToList();
            }
            #region 特殊处理属性

            // Flags the result as a modify-audit load; PassAuditCore sets the same flag on the
            // bill it loads.
            loadBillOutputEntity.ModifyAuditBill = 1;
            #endregion
            return loadBillOutputEntity;
        }

        /// <summary>
        /// 更新产品备注
        /// </summary>
        private void UpdateSerialRemarks()
        {
            // Copies Remarks1/Remarks2 from the bill's serial rows onto the matching inventory
            // serial rows, matched by bill id, detail id (BillID = BillDetailID) and serial
            // number. The EXISTS guard skips the update when every serial of the bill has blank
            // remarks; the guard filters on bill id only, while the update also filters on
            // BillType.
            var dBParameter = new SqlDbParameters();
            try
            {

                dBParameter.Add("@intBillNumberID", SaleBillEntity.BillNumberId);
                dBParameter.Add("@intBillType", (int)SaleBillEntity.BillType);

                string strSql = @"
                IF EXISTS(
	                SELECT BillNumberID
	                FROM Bill_SaleBill_Serial
	                WHERE BillNumberID=@intBillNumberID AND (LTRIM(RTRIM(Remarks1))<>'' OR LTRIM(RTRIM(Remarks2))<>'')
                )
                BEGIN
	                UPDATE a
	                SET Remarks1=b.Remarks1,Remarks2=b.Remarks2
	                FROM Main_InoutPtypeSerial a
	                INNER JOIN Bill_SaleBill_Serial b
	                ON a.BillNumberID=b.BillNumberID AND a.BillID=b.BillDetailID AND a.Serial=b.Serial
	                WHERE a.BillNumberID=@intBillNumberID AND a.BillType=@intBillType
                END
                ";
                // Runs inside the caller's open transaction, so the remark copy commits or rolls
                // back together with the rest of the post.
                IDbContext.Execute(strSql, dBParameter, IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                // Any database error is rethrown as a PassError result exception that carries the
                // original exception.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
        }

        /// <summary>
        /// 更新草稿标志
        /// </summary>
        private void UpdateDraftFlag()
        {
            // Clears Draft on the money bills reached through Bill_FundIndex, on AR/AP index rows
            // generated from this bill, and on its detail rows. It then copies IsGift onto
            // stock-movement rows, joined per detail row by ID, touching only rows whose flag
            // differs.
            var dBParameter = new SqlDbParameters();
            try
            {

                dBParameter.Add("@Poster", SessionManager.EID);
                dBParameter.Add("@intBillNumberID", SaleBillEntity.BillNumberId);
                dBParameter.Add("@intBillType", (int)SaleBillEntity.BillType);

                string strSql = @"
               
              
                

                UPDATE a
                SET Draft=0
                FROM Bill_MoneyBill a
                INNER JOIN Bill_FundIndex b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
                WHERE b.FromBillNumberID=@intBillNumberID AND b.FromBillType=@intBillType

               

                UPDATE Bill_ARAPIndex
                SET Draft=0
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType
                
              
                UPDATE Bill_SaleBill
                SET Draft=0
                WHERE BillNumberId=@intBillNumberID AND BillType=@intBillType

                UPDATE a
                SET IsGift=b.IsGift
                FROM Main_InOutStockTable a
                INNER JOIN Bill_SaleBill b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.ID=b.ID
                WHERE a.BillNumberId=@intBillNumberID AND a.BillType=@intBillType
                AND a.IsGift<>b.IsGift

                ";
                // Shares the caller's transaction, like the other update helpers here.
                IDbContext.Execute(strSql, dBParameter, IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
        }

        /// <summary>
        /// 更新基础数据
        /// </summary>
        private void UpdatePostinfo()
        {
            // Pushes the entity's EID and DID into the stock, list, fund, money-bill and AR/AP
            // rows belonging to or generated from this bill. BillDate and BillTime come from
            // Bill_SaleIndex. Detail rows get Draft = 0 and the new EID.
            var dBParameter = new SqlDbParameters();
            try
            {

                dBParameter.Add("@Poster", SessionManager.EID);
                dBParameter.Add("@intBillNumberID", SaleBillEntity.BillNumberId);
                dBParameter.Add("@intBillType", (int)SaleBillEntity.BillType);
                dBParameter.Add("@EID", SaleBillEntity.EID);
                dBParameter.Add("@DID", SaleBillEntity.DID);
                // The Main_CruPtypeSerial update sets LastSaleEID for each serial on this bill,
                // except where a later-posted bill (Posttime greater than this one's) already
                // references that serial. Such a later bill must also be non-draft, non-RedWord,
                // have KOutID > 0 and be one of the listed bill types. So a serial last handled by
                // a newer bill keeps that bill's employee. Example: this bill posted at T1 and
                // another qualifying bill at T2 > T1 for the same serial leaves that serial
                // untouched.
                string strSql = @"
               
                UPDATE a
                SET EID=@EID,DID=@DID,BillDate=b.BillDate,BillTime=b.BillTime
                FROM Main_InOutStockTable a
                INNER JOIN Bill_SaleIndex b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
                WHERE a.BillNumberId=@intBillNumberID AND a.BillType=@intBillType

                UPDATE a
                SET IsGift=b.IsGift
                FROM Main_InOutStockTable a
                INNER JOIN Bill_SaleBill b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.ID=b.ID
                WHERE a.BillNumberId=@intBillNumberID AND a.BillType=@intBillType
                AND a.IsGift<>b.IsGift

                UPDATE a
                SET EID=@EID,DID=@DID,BillDate=b.BillDate
                FROM Main_ListTable a
                INNER JOIN Bill_SaleIndex b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
                WHERE a.BillNumberId=@intBillNumberID AND a.BillType=@intBillType

                 UPDATE Main_CruPtypeSerial
                SET LastSaleEID=b.EID
                FROM 
                (
	                SELECT a.Serial,b.DiscountPrice,c.EID,dbo.F_RoundPrice((b.TotalFee+b.ShareFee)/b.Qty) SaleFeePrice,c.Posttime
	                FROM Bill_SaleBill_Serial a
	                INNER JOIN Bill_SaleBill b
	                ON a.BillNumberID=b.BillNumberId
	                AND a.BillDetailID=b.ID
	                INNER JOIN Bill_SaleIndex c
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
                AND x.KOutID>0
                AND y.BillType IN (11,305,160)
                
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

                UPDATE Bill_ARAPIndex
                SET EID=@EID,DID=@DID
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType
                
                UPDATE a
                SET EID=@EID,DID=@DID
                FROM Main_ListTable a
                INNER JOIN Bill_ARAPIndex b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
                WHERE b.FromBillNumberID=@intBillNumberID AND b.FromBillType=@intBillType

                UPDATE Bill_SaleBill
                SET Draft=0,EID=@EID
                WHERE BillNumberId=@intBillNumberID AND BillType=@intBillType


                ";
                // Executed as one batch in the caller's transaction, so a failure in any statement
                // surfaces through the catch below.
                IDbContext.Execute(strSql, dBParameter, IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                // Wraps failures as PassError, like the other update helpers here.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
        }

        /// <summary>
        /// 强制数据更新未过账 未跟权限单据
        /// </summary>
        private void CruxDataModifyUnDealDraftAndOrder()
        {
            // Applies only to bills that are not IsIni and only when isVirtualStock is on;
            // otherwise it does nothing. It is the mirror of CruxDataModifyDealDraftAndOrder: same
            // two procedures and parameters, but EffectFlag "-" instead of "+".
            if (!SaleBillEntity.IsIni && UserConfigSetting.isVirtualStock)
            {
                var dBParameter = new SqlDbParameters();
                dBParameter.Add("@BillNumberID", SaleBillEntity.BillNumberId);
                dBParameter.Add("@BillType", (int)SaleBillEntity.BillType);
                dBParameter.Add("@EffectFlag", "-");
                IDbContext.Execute("Gp_Modify_DraftQty", dBParameter, IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                // A new parameter collection is built for the second procedure, which also
                // receives @isdelete = 0.
                dBParameter = new SqlDbParameters();
                dBParameter.Add("@BillNumberID", SaleBillEntity.BillNumberId);
                dBParameter.Add("@BillType", (int)SaleBillEntity.BillType);
                dBParameter.Add("@EffectFlag", "-");
                dBParameter.Add("@isdelete", 0);
                IDbContext.Execute("Gp_Modify_OrderReferQty", dBParameter, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 强制数据更新处理草稿单和跟单
        /// </summary>
        private void CruxDataModifyDealDraftAndOrder()
        {
            // Same guard and procedures as the "-" variant above, with EffectFlag "+".
            if (!SaleBillEntity.IsIni && UserConfigSetting.isVirtualStock)
            {
                var dBParameter = new SqlDbParameters();
                dBParameter.Add("@BillNumberID", SaleBillEntity.BillNumberId);
                dBParameter.Add("@BillType", (int)SaleBillEntity.BillType);
                dBParameter.Add("@EffectFlag", "+");
                IDbContext.Execute("Gp_Modify_DraftQty", dBParameter, IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                dBParameter = new SqlDbParameters();
                dBParameter.Add("@BillNumberID", SaleBillEntity.BillNumberId);
                dBParameter.Add("@BillType", (int)SaleBillEntity.BillType);
                dBParameter.Add("@EffectFlag", "+");
                dBParameter.Add("@isdelete", 0);
                IDbContext.Execute("Gp_Modify_OrderReferQty", dBParameter, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 非强制数据更新处理草稿单和跟单
        /// </summary>
        private void NonCruxDataModifyDealDraftAndOrder()
        {
            // Same IsIni/isVirtualStock guard, but it calls a different pair of procedures. The
            // draft-quantity one takes no EffectFlag; the order-refer one gets "-" and @isdelete =
            // 0.
            if (!SaleBillEntity.IsIni && UserConfigSetting.isVirtualStock)
            {
                var dBParameter = new SqlDbParameters();
                dBParameter.Add("@BillNumberID", SaleBillEntity.BillNumberId);
                dBParameter.Add("@BillType", (int)SaleBillEntity.BillType);
                IDbContext.Execute("GP_AuditingORDel_DraftQTY", dBParameter, IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                dBParameter = new SqlDbParameters();
                dBParameter.Add("@BillNumberID", SaleBillEntity.BillNumberId);
                dBParameter.Add("@BillType", (int)SaleBillEntity.BillType);
                dBParameter.Add("@EffectFlag", "-");
                dBParameter.Add("@isdelete", 0);
                IDbContext.Execute("GP_Deal_OrderReferQty", dBParameter, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 保存前处理核心
        /// </summary>
        /// <param name="IsCruxDataModify">强制数据更新标记</param>
        private void PreSaveCore(bool IsCruxDataModify)
        {
            // Rebinds the helper and validator to the current context and entity, validates with
            // the second flag true, then runs the pre-save index and detail steps. SaveCore passes
            // false for the same flag.
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new SaleBillDomainValidator(IDbContext, SaleBillEntity);

            //执行验证
            Validator.ProcessValidation(IsCruxDataModify, true);

            //保存单据主表
            PreBillIndexSave();
            //保存单据明细
            PreBillDetailDTSave();
        }

        /// <summary>
        /// 处理核心
        /// </summary>
        /// <param name="IsCruxDataModify">强制数据更新标记</param>
        private void SaveCore(bool IsCruxDataModify)
        {
            // Rebuilt on every call so a reused service instance never validates or writes with a
            // stale context or a previous entity.
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new SaleBillDomainValidator(IDbContext, SaleBillEntity);

            //执行验证
            Validator.ProcessValidation(IsCruxDataModify, false);

            //删除期初特效
            if (SaleBillEntity.IsIni && SaleBillEntity.BillNumberId != -1)
            {
                // For IsIni bills that already have an id (BillNumberId is not -1), the earlier
                // effect is removed before re-saving. SaveIniBillEffect further down applies it
                // again from the new data.
                BaseUtil.DelIniBillEffect(SaleBillEntity.BillNumberId, SaleBillEntity.BillType);
            }

            //保存前处理
            BeforSaveHandle(IsCruxDataModify);

            //保存单据主表
            BillIndexSave();

            //保存单据明细
            BillDetailDTSave();

            //保存费用流向
            BaseUtil.SaveFeeAccount(SaleBillEntity.FeeAccount, SaleBillEntity.BillNumberId, SaleBillEntity.BillType);

            //附件(需支持没有 没有时传空集合)
            BaseUtil.SaveAnnex(SaleBillEntity.BillType, SaleBillEntity.FileIDList, SaleBillEntity.BillNumberId);

            //单据会话
            BaseUtil.SaveBillSes(SaleBillEntity.BillType, SaleBillEntity.DzPrintGuid, SaleBillEntity.BillNumberId);

            //保存多辅助统计
            BaseUtil.SaveMultAtype(SaleBillEntity.MultAType, SaleBillEntity.BillNumberId, SaleBillEntity.BillType);

            //数据处理
            BaseUtil.BillDealQTY(SaleBillEntity.IsIni, SaleBillEntity.BillNumberId, SaleBillEntity.BillType);

            //保存用户自定义
            BaseUtil.CustomColumnsSave(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, SaleBillEntity.UserDefineIndex, SaleBillEntity.UserDefineDetail, SaleBillEntity.UserDefineFeeAccount);

            //保存单据种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The code seed is stored at save time only when BillCodeCreateTime is "0";
                // PassCore stores it after a successful post when the setting is "2".
                BaseUtil.SaveSeed(SaleBillEntity.BillNumberId, SaleBillEntity.BillDate, SaleBillEntity.BillType, SaleBillEntity.BillCode);
            }

            //保存期初
            if (SaleBillEntity.IsIni)
            {
                BaseUtil.SaveIniBillEffect(SaleBillEntity.BillNumberId, SaleBillEntity.BillType);
            }

            //判断外部传入，非导入状态才检查库存
            if (SaleBillEntity.IsImport != 1)
            {
                // Equivalent to !IsAllModify || IsCruxDataModify. An all-modify bill is checked
                // only under a crux modify, and imports (IsImport == 1) are never checked. This
                // check runs after all writes in this method.
                if (!SaleBillEntity.IsAllModify || (SaleBillEntity.IsAllModify && IsCruxDataModify))
                {
                    //检查库存量
                    Validator.ValidateVirtualStock();
                }
            }
        }

        /// <summary>
        /// 过账核心
        /// </summary>
        private void PassCore(ref string okResultMsg)
        {
            //过账验证
            Validator = new SaleBillDomainValidator(IDbContext, SaleBillEntity);
            // Post validation runs before any database write in this method.
            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(IDbContext);

            // Stay at 0 and empty if the procedure call fails, so the negative-return branch below
            // is not taken on that path.
            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                SqlDbParameters dBParameter = new SqlDbParameters();
                dBParameter.Add("@Poster", SessionManager.EID);
                dBParameter.Add("@intBillNumberID", SaleBillEntity.BillNumberId);
                dBParameter.Add("@intBillType", (int)SaleBillEntity.BillType);
                dBParameter.Add("@isAllModify", SaleBillEntity.IsAllModify);
                // Output parameters: GP_Post_Sale reports its status code and message through
                // these, read back after execution.
                dBParameter.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                dBParameter.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // Executed in the caller's transaction, so a failed post can be rolled back along
                // with the earlier save steps.
                IDbContext.Execute("GP_Post_Sale", dBParameter, IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                intReturn = dBParameter.Get<int>("@intReturn");
                strMsg = dBParameter.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            //处理过账失败的情况
            if (intReturn < 0)
            {
                // A negative return first raises the procedure's own message if it sent one;
                // otherwise it raises a generic message with the code. For example, intReturn -3
                // with an empty strMsg yields the text ending in 【-3】.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intReturn));
            }

            // Seed saved only after the post succeeded, for the "2" setting.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(SaleBillEntity.BillNumberId, SaleBillEntity.BillDate, SaleBillEntity.BillType, SaleBillEntity.BillCode);
            }

            //处理促销价格
            if (SaleBillEntity.VipId <= 0 && (!SaleBillEntity.IsAllModify || (SaleBillEntity.IsAllModify && UserConfigSetting.modifybillupdatesaletrackinfo)))
            {
                // Runs only for non-VIP bills (VipId <= 0). Of those, an all-modify bill is
                // handled only when modifybillupdatesaletrackinfo is on; a normal bill always is.
                BaseUtil.DealPromotePrice((int)SaleBillEntity.BillType, SaleBillEntity.BillNumberId, SaleBillEntity.BillDate, SaleBillEntity.BID, SaleBillEntity.DealBID, SaleBillEntity.KOutID, SaleBillEntity.CID, SaleBillEntity.SID, SaleBillEntity.EID);
            }

            //处理会员单积分促销
            if (SaleBillEntity.VipId > 0)
            {
                // For VIP bills, a non-empty message from GP_Post_Sale is appended on a new line
                // to the caller's success text, and CheckVipJF may append more through the same
                // ref string.
                if (strMsg != "") okResultMsg += "\n" + strMsg;

                BaseUtil.CheckVipJF(SaleBillEntity.VipId, SaleBillEntity.MultAType, ref okResultMsg);
            }

        }

        /// <summary>
        /// 审核核心
        /// </summary>
        private void PassAuditCore()
        {
            // Audit path order: pre-audit validation, load the stored bill, adjust totals and
            // cost, full validation against the loaded copy, then save. Unlike SaveCore, it does
            // not save annexes or the bill session, call BillDealQTY, handle IsIni effects or
            // check stock.
            BaseUtil = new BaseDomainService(IDbContext);

            //变更过账前验证
            Validator = new SaleBillDomainValidator(IDbContext, SaleBillEntity);
            Validator.BeforeProcessAuditValidation();

            //加载补录单据
            SaleBill_LoadBillOutputEntity saleBillOutputEntity = LoadBill(SaleBillEntity.BillNumberId);
            // Marks the loaded copy the same way LoadModifyAuditBill does before it is handed to
            // ResetCompleteTotal and ProcessAuditValidation.
            saleBillOutputEntity.ModifyAuditBill = 1;

            //补录单据完成时变更调整数据
            ResetCompleteTotal(saleBillOutputEntity);

            //处理成本
            HandleCostPrice();

            //全部执行验证
            Validator.ProcessAuditValidation(saleBillOutputEntity, true, true);

            //保存单据主表
            BillIndexSave();

            //保存单据明细
            BillDetailDTSave();

            //保存费用流向
            BaseUtil.SaveFeeAccount(SaleBillEntity.FeeAccount, SaleBillEntity.BillNumberId, SaleBillEntity.BillType);

            //保存多辅助统计
            BaseUtil.SaveMultAtype(SaleBillEntity.MultAType, SaleBillEntity.BillNumberId, SaleBillEntity.BillType);

            //保存用户自定义
            BaseUtil.CustomColumnsSave(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, SaleBillEntity.UserDefineIndex, SaleBillEntity.UserDefineDetail, SaleBillEntity.UserDefineFeeAccount);

            //保存单据种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // Same seed rule as SaveCore: stored here only when BillCodeCreateTime is "0".
                BaseUtil.SaveSeed(SaleBillEntity.BillNumberId, SaleBillEntity.BillDate, SaleBillEntity.BillType, SaleBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 促销过滤
        /// </summary>
        public BillHandleResult DoPromoCheckFilter(SaleBillEntity entity)
        {
            try
            {
                // Stores the argument in the shared SaleBillEntity, which stays set on the service
                // after return. IDbContext is used as already set; this method does not create it.
                SaleBillEntity = entity;

                //验证过滤条件
                Validator = new SaleBillDomainValidator(IDbContext, SaleBillEntity);
                Validator.DoPromoCheckFilter();
            }
            catch (BillHandleResultException ex)
            {
                // A failed filter check comes back as an ordinary result, not an exception.
                return ex.HandleResult;
            }
            catch (Exception ex)
            {
                // Any other failure rolls back the current context before propagating.
                IDbContext.Rollback();
                throw ex;
            }

            // Success result carries the entity's BillNumberId with an OK message.
            return new BillHandleResult { BillNumberid = SaleBillEntity.BillNumberId, Type = MsgType.WithOk, Message = "验证通过！" };
        }

        /// <summary>
        /// 保存还原总成本前值数据
        /// </summary>
        public BillHandleResult SaveBeforePromoteData(SaleBillEntity entity)
        {
            // Rejects a null entity before any context is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // Assigns the new context to the shared IDbContext, which the index and detail helpers
            // called below read from. The context is disposed when the block ends.
            using (IDbContext = DbContextFacotry.Create())
            {


                // One transaction covers the index, detail and custom-column writes, so they
                // commit or roll back together.
                IDbContext.BeginTransaction();

                try
                {
                    SaleBillEntity = entity;

                    //保存单据主表
                    BeforePromoBillIndexSave();

                    //保存单据明细
                    BeforePromoBillDetailDTSave();

                    //保存用户自定义
                    BaseUtil.CustomColumnsBeforePromoSave(SaleBillEntity.BeforePromoteBillnumberId, (int)SaleBillEntity.BillType, SaleBillEntity.UserDefineIndex, SaleBillEntity.UserDefineDetail);

                    // Commit comes only after all three writes succeed.
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business failures roll back every write of this call and are returned as
                    // results.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception also rolls back the transaction before propagating.
                    IDbContext.Rollback();
                    throw ex;
                }

                // Returns BeforePromoteBillnumberId in MetaData next to the bill's own id.
                return new BillHandleResult
                {
                    BillNumberid = SaleBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "单据保存成功！",
                    MetaData = SaleBillEntity.BeforePromoteBillnumberId
                };
            }
        }

        /// <summary>
        /// 删除单据促销前历史表
        /// </summary>
        public void DoDeletePromoBillHis(long beforePromoBillnumberID)
        {
            using (var dbContext = DbContextFacotry.Create())
            {
                BaseUtil = new BaseDomainService(dbContext);
           
            }
        }

        /// <summary>
        /// 判断是否从合同生成过单据
        /// </summary>
        public IHashObject ExistsGenerateSaleBill(long billnumberID)
        {
            // Finds sale bills whose detail rows reference the given id as orderBillNumberID,
            // returning the code and id of the first match.
            var selectSql = "SELECT i.BillCode,i.BillNumberID FROM Bill_SaleBill b INNER JOIN Bill_SaleIndex i ON b.BillNumberID=i.BillNumberId  where b.orderBillNumberID=@billnumberid";

            var dBParameter = new SqlDbParameters();
            dBParameter.Add("@billnumberid", billnumberID);

            // Uses its own short-lived context, independent of the shared IDbContext.
            using (var dbContext = DbContextFacotry.Create())
            {
                return dbContext.SelectFirstRow(selectSql, dBParameter);
            }
        }



    }
}
