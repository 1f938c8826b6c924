/*
 * Saves and loads combination order bills, and can create a follow-up receipt or payment bill from
 * a saved order. Save opens one database context and one transaction and stores them in the
 * DbContext property along with the entity. SaveCore then validates the bill and writes the index
 * row, which fixes the bill id. After that it writes both detail tables and the related records,
 * all through that shared context. BuyOrSaleCreateOrder runs inside the same transaction before
 * the commit. LoadBill opens its own context and rebuilds the entity from several stored-procedure
 * result sets.
 */
using System;
using System.Linq;
using System.Data;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain
{
    /// <summary>
    /// Holds its working state in properties that each Save call overwrites, so one instance should
    /// not run two saves at the same time.
    /// </summary>
    public class CombinationOrderBillDomainService : ICombinationOrderBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Set by default from the container's shared logger; it can be replaced through the
        /// setter. Each caught database exception is logged here before it is turned into a bill
        /// error.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Used only by LoadBill, to read the bill's multi-account settlement lines.
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>组合订货单单据类型</summary>
        private const int CombinationOrderBillType = 313;

        /// <summary>销售订单单据类型</summary>
        private const int SaleOrderBillType = 300;

        /// <summary>进货订单单据类型</summary>
        private const int BuyOrderBillType = 301;


        /// <summary>
        /// Both dependencies are stored and never replaced. No database context is opened here;
        /// each public call creates its own context from the factory.
        /// </summary>
        public CombinationOrderBillDomainService(
            IDbContextFactory dbContextFacotry,
            MultipleAccountAsBillService _multAccountAsBillService)
        {
            DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// Holds the context that Save opens. SaveCore, BillIndexSave, BillDetailDTSave,
        /// BillDealOrderQTY and BuyOrSaleCreateOrder all call it with its Transaction, so their
        /// writes commit or roll back together. BuyOrSaleCreateOrder relies on this property being
        /// set.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being saved. BillIndexSave writes the new BillNumberId back into it, and every
        /// later step reads that id from here.
        /// </summary>
        protected CombinationOrderBillEntity CombinationOrderBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt on each SaveCore and LoadBill call around the context in use at that moment, so
        /// it never points at an earlier call's context.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Built in SaveCore from the current context and entity. It runs once before any write and
        /// again after all writes for the virtual-stock check.
        /// </summary>
        protected ICombinationOrderBillDomainValidator Validator { get; set; }

        /// <summary>
        /// The step order matters. Validation runs before anything is written. The index is saved
        /// next, because for a new bill that step assigns BillNumberId, and the detail rows,
        /// multi-account types, order quantities, custom columns, seed and promotions all use that
        /// id. The virtual-stock check runs last, so it sees every row written in this transaction.
        /// </summary>
        private void SaveCore()
        {
            // Bound to the context that Save just opened, so the helper's writes join the open
            // transaction.
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new CombinationOrderBillDomainValidator(DbContext, CombinationOrderBillEntity);
            /*验证*/
            Validator.ProcessValidation();
            /*保存订单索引*/
            BillIndexSave();
            /*保存组合订单明细 单品 明细*/
            BillDetailDTSave();
            /*保存多账户单据类型*/
            BaseUtil.SaveMultAtype(CombinationOrderBillEntity.MultAType, CombinationOrderBillEntity.BillNumberId, CombinationOrderBillEntity.Billtype);
            /*处理预订单数量*/
            BillDealOrderQTY(this.CombinationOrderBillEntity.BillNumberId, (int)this.CombinationOrderBillEntity.Billtype);
            /*保存自定义栏目信息*/
            BaseUtil.CustomColumnsSave(CombinationOrderBillEntity.BillNumberId, (int)CombinationOrderBillEntity.Billtype,
                CombinationOrderBillEntity.UserDefineIndex, CombinationOrderBillEntity.UserDefineDetail);
            /*保存流水号种子*/
            if (UserConfigSetting.BillCodeCreateTime == "0" || UserConfigSetting.BillCodeCreateTime == "2")
            {
                // The serial-number seed is stored only when the BillCodeCreateTime setting is "0"
                // or "2". Any other value skips this step.
                BaseUtil.SaveSeed(CombinationOrderBillEntity.BillNumberId, CombinationOrderBillEntity.BillDate,
                    CombinationOrderBillEntity.Billtype, CombinationOrderBillEntity.Billcode);
            }
            /*保存促销活动*/
            BaseUtil.DealPromotePrice((int)CombinationOrderBillEntity.Billtype, CombinationOrderBillEntity.BillNumberId,
                CombinationOrderBillEntity.BillDate, CombinationOrderBillEntity.BID, CombinationOrderBillEntity.DealBID,
                CombinationOrderBillEntity.KID, CombinationOrderBillEntity.CID, CombinationOrderBillEntity.SID, CombinationOrderBillEntity.EID);

            /*执行存储过程（待定）-虚仓*/
            Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 保存组合订货单
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(CombinationOrderBillEntity entity)
        {
            // Comparing with default(object) is a null check. A null entity is rejected before any
            // context or transaction is opened.
            if (entity == default(object))
            {
                throw new NullReferenceException(nameof(entity));
            }
            // The new context is assigned to the DbContext property so the helper methods share
            // it. The using block disposes it when Save returns or throws.
            using (var db = DbContext = DbContextFacotry.Create())
            {
                // A single transaction covers the validation, every write in SaveCore and the
                // follow-up bill creation.
                DbContext.BeginTransaction();
                try
                {
                    // This must be set before SaveCore, because every helper reads the bill from
                    // this property rather than from a parameter.
                    this.CombinationOrderBillEntity = entity;
                    /*保存单据*/
                    SaveCore();
                    /*生成单据*/
                    var result = this.BuyOrSaleCreateOrder(this.CombinationOrderBillEntity.BillNumberId, CombinationOrderBillType);
                    // The commit comes before the result message is built. By this point the bill
                    // and any bill created from it are stored together.
                    DbContext.Commit();
                    // Both branches return Type CreateOrder and differ only in the message. When a
                    // follow-up bill was created, its code (result.MetaData) is appended after a
                    // line break. Otherwise result.Message is appended, which can be empty or a
                    // reason that begins with its own line break.
                    if (result.Type == MsgType.CreateOrder)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = this.CombinationOrderBillEntity.BillNumberId,
                            Type = MsgType.CreateOrder,
                            Message = "编号:" + this.CombinationOrderBillEntity.Billcode + "单据保存成功！\n生成单据:" + result.MetaData

                        };
                    }
                    // Also reached when no follow-up bill was attempted. For example, when the
                    // order has no deposit, result.Message is null and the message is just the
                    // save notice.
                    return new BillHandleResult
                    {
                        BillNumberid = this.CombinationOrderBillEntity.BillNumberId,
                        Type = MsgType.CreateOrder,
                        Message = "编号:" + this.CombinationOrderBillEntity.Billcode + "单据保存成功！" + result.Message

                    };
                }
                catch (BillHandleResultException ex)
                {
                    // A bill error raised by a step is not rethrown. The transaction is undone and
                    // the error's prepared HandleResult is returned to the caller as a normal
                    // result.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception undoes the whole transaction and then propagates to the
                    // caller.
                    DbContext.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 根据billNumberID加载组合订货单单据
        /// </summary>
        /// <param name="billNumberID"></param>
        public CombinationOrderBillEntity LoadBill(long billNumberID)
        {
            // This placeholder is replaced by the stored-procedure row before the method returns.
            // If no row exists, an exception is thrown instead.
            CombinationOrderBillEntity Entity = new CombinationOrderBillEntity();

            using (var db = DbContextFacotry.Create())
            {

                var parms = new SqlDbParameters();
                parms.Add("@billNumberID", billNumberID);
                // Reads the index row through Web_GetOrderIndex. Only the first row is used.
                var value = db.Query<CombinationOrderBillEntity>("Web_GetOrderIndex", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // An unknown id raises a MessageException instead of returning an empty entity.
                if (value == null)
                {
                    throw new MessageException("单据不存在");
                }
                // The boolean IfMulAccount from the index row is passed as 1 or 0. Together with
                // the account, bill id and type, it selects which settlement lines are returned.
                var multAccountQueryParams = new MultipleAccountQueryParams
                {
                    AId = value.AID,
                    BillnumberId = value.BillNumberId,
                    BillType = (int)value.Billtype,
                    IfMulAccount = value.IfMulAccount ? 1 : 0
                };
                // The query runs on this method's own context, not on the DbContext property used
                // by Save.
                value.MultAType = this.multAccountAsBillService.GetAtypeDetails(db, multAccountQueryParams);

                Entity = value;

                // Combination (header-level) lines come from one procedure, and the single-item
                // lines below come from another. The two lists mirror the two tables that
                // BillDetailDTSave writes.
                var details = db.Query<CombinationOrderBillDetailCombineEntity>("Web_GetCombinationOrderbill", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList<CombinationOrderBillDetailCombineEntity>();
                Entity.DetailsCombination = details;

                // These are the single-item lines linked to the combination lines through their
                // FromCombine fields.
                var dt = db.Query<CombinationOrderBillDetailEntity>("Web_GetCombinationOrderbillDetails", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList<CombinationOrderBillDetailEntity>();
                Entity.Details = dt;

                // This replaces the shared BaseUtil with one bound to the local context. Custom
                // columns are then read with the fixed combination-order type, whatever Billtype
                // the index row holds.
                this.BaseUtil = new BaseDomainService(db);
                this.BaseUtil.GetCustomColumns(billNumberID, (BillType)CombinationOrderBillType, Entity);
            }
            return Entity;
        }


        /// <summary>
        /// 保存订单索引
        /// </summary>
        private void BillIndexSave()
        {
            // An id of -1 marks a bill not yet stored, which goes to the insert procedure. Any
            // other id updates the existing index row.
            if (CombinationOrderBillEntity.BillNumberId == -1)
            {
                var ret = 0;
                try
                {
                    var parms = new SqlDbParameters();
                    parms.Add("@BID", CombinationOrderBillEntity.BID);
                    parms.Add("@EID", CombinationOrderBillEntity.EID);
                    parms.Add("@KID", CombinationOrderBillEntity.KID);
                    parms.Add("@BillDate", CombinationOrderBillEntity.BillDate);
                    parms.Add("@BillCode", CombinationOrderBillEntity.Billcode);
                    parms.Add("@BillType", (int)CombinationOrderBillEntity.Billtype);
                    parms.Add("@TotalMoney", CombinationOrderBillEntity.TotalMoney);
                    parms.Add("@NTotalMoney", CombinationOrderBillEntity.NTotalMoney);
                    parms.Add("@TotalQty", CombinationOrderBillEntity.TotalQty);
                    parms.Add("@Period", CombinationOrderBillEntity.Period);
                    parms.Add("@Explain", CombinationOrderBillEntity.Explain);
                    // An empty reach date is sent as null, so the procedure receives no date
                    // instead of empty text.
                    parms.Add("@ReachDate", (CombinationOrderBillEntity.ReachDate == "" ? null : CombinationOrderBillEntity.ReachDate));
                    parms.Add("@Comment", CombinationOrderBillEntity.Comment);
                    parms.Add("@Maker", CombinationOrderBillEntity.Maker);
                    parms.Add("@Tax", CombinationOrderBillEntity.Tax);
                    // A newly inserted bill always starts with status 0. The update path does not
                    // send a status.
                    parms.Add("@BillStatus", 0);
                    parms.Add("@WayMode", CombinationOrderBillEntity.WayMode);
                    parms.Add("@WayBillCode", CombinationOrderBillEntity.WayBillCode);
                    parms.Add("@ArticlesNumber", CombinationOrderBillEntity.ArticlesNumber);
                    parms.Add("@PackWay", CombinationOrderBillEntity.PackWay);
                    parms.Add("@CarrierUnitID", CombinationOrderBillEntity.CarrierUnitID);
                    parms.Add("@DID", CombinationOrderBillEntity.DID);
                    parms.Add("@SID", CombinationOrderBillEntity.SID);
                    parms.Add("@Deposit", CombinationOrderBillEntity.Deposit);
                    parms.Add("@NDeposit", CombinationOrderBillEntity.NDeposit);
                    parms.Add("@CId", CombinationOrderBillEntity.CID);
                    parms.Add("@Rate", CombinationOrderBillEntity.Rate);
                    parms.Add("@DEALBID", CombinationOrderBillEntity.DealBID);
                    parms.Add("@Discount", CombinationOrderBillEntity.Discount);
                    parms.Add("@AID", CombinationOrderBillEntity.AID);
                    parms.Add("@TotalInMoney", CombinationOrderBillEntity.TotalinMoney);
                    parms.Add("@NTotalInMoney", CombinationOrderBillEntity.NTotalinMoney);
                    parms.Add("@VipCardID", CombinationOrderBillEntity.VipId);
                    parms.Add("@PrePriceNum", CombinationOrderBillEntity.PrePriceNum);
                    // The insert procedure returns the new bill id through this output parameter.
                    // A negative value signals a failure code.
                    parms.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    // Runs inside the Save transaction, so a later failure also removes this new
                    // index row.
                    DbContext.Execute("Gp_InsertOrderIndex", parms, DbContext.Transaction, null, CommandType.StoredProcedure);
                    ret = parms.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // Any database exception is logged and reported as a generic index-creation
                    // failure. If execution continued, ret would still be 0.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建订单索引失败，请确认后重试！");
                }
                // A negative return code is reported with the code included in the message. For
                // example, -3 produces the failure text followed by " -3".
                if (ret < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建订单索引失败，请确认后重试！ {0}", ret));
                }
                // The new id is written back to the entity. Every later SaveCore step and
                // BuyOrSaleCreateOrder reads it from there.
                CombinationOrderBillEntity.BillNumberId = ret;
            }
            else
            {
                // In the update path the id is already known. The return value only reports
                // success or a failure code and is never stored.
                int ret = 0;
                try
                {
                    SqlDbParameters parms = new SqlDbParameters();
                    parms.Add("@BillNumberId", CombinationOrderBillEntity.BillNumberId);
                    parms.Add("@BID", CombinationOrderBillEntity.BID);
                    parms.Add("@EID", CombinationOrderBillEntity.EID);
                    parms.Add("@KID", CombinationOrderBillEntity.KID);
                    parms.Add("@BillDate", CombinationOrderBillEntity.BillDate);
                    parms.Add("@BillCode", CombinationOrderBillEntity.Billcode);
                    parms.Add("@BillType", (int)CombinationOrderBillEntity.Billtype);
                    parms.Add("@TotalMoney", CombinationOrderBillEntity.TotalMoney);
                    parms.Add("@NTotalMoney", CombinationOrderBillEntity.NTotalMoney);
                    parms.Add("@TotalQty", CombinationOrderBillEntity.TotalQty);
                    parms.Add("@Period", CombinationOrderBillEntity.Period);
                    parms.Add("@Explain", CombinationOrderBillEntity.Explain);
                    parms.Add("@ReachDate", (CombinationOrderBillEntity.ReachDate == "" ? null : CombinationOrderBillEntity.ReachDate));
                    parms.Add("@Comment", CombinationOrderBillEntity.Comment);
                    // The reviser comes from the current session's user, while the insert path
                    // takes the maker from the entity.
                    parms.Add("@Reviser", SessionManager.EID);
                    parms.Add("@Tax", CombinationOrderBillEntity.Tax);
                    parms.Add("@WayMode", CombinationOrderBillEntity.WayMode);
                    parms.Add("@WayBillCode", CombinationOrderBillEntity.WayBillCode);
                    parms.Add("@ArticlesNumber", CombinationOrderBillEntity.ArticlesNumber);
                    parms.Add("@PackWay", CombinationOrderBillEntity.PackWay);
                    parms.Add("@CarrierUnitID", CombinationOrderBillEntity.CarrierUnitID);
                    parms.Add("@DID", CombinationOrderBillEntity.DID);
                    parms.Add("@SID", CombinationOrderBillEntity.SID);
                    parms.Add("@Deposit", CombinationOrderBillEntity.Deposit);
                    parms.Add("@NDeposit", CombinationOrderBillEntity.NDeposit);
                    parms.Add("@CId", CombinationOrderBillEntity.CID);
                    parms.Add("@Rate", CombinationOrderBillEntity.Rate);
                    parms.Add("@DEALBID", CombinationOrderBillEntity.DealBID);
                    parms.Add("@Discount", CombinationOrderBillEntity.Discount);
                    parms.Add("@AID", CombinationOrderBillEntity.AID);
                    parms.Add("@TotalInMoney", CombinationOrderBillEntity.TotalinMoney);
                    parms.Add("@NTotalInMoney", CombinationOrderBillEntity.NTotalinMoney);
                    // The flag is set from the number of settlement lines: two or more give true,
                    // and exactly one gives false.
                    parms.Add("@IfMulAccount", (CombinationOrderBillEntity.MultAType.Count > 1 ? true : false));
                    parms.Add("@VipCardID", CombinationOrderBillEntity.VipId);
                    parms.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    // Updates the existing index row inside the open transaction.
                    DbContext.Execute("Gp_UpdateOrderIndex", parms, DbContext.Transaction, null, CommandType.StoredProcedure);
                    ret = parms.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新订单索引失败，请确认后重试！");
                }
                // Specific codes get specific messages. -6 means the order has been terminated, -7
                // means an invalid or deleted draft, and every other negative code gets the
                // generic update message with the code appended.
                if (ret < 0)
                {
                    // The conditional calls come before the unconditional one, so the -6 and -7
                    // messages are raised before the generic message can be.
                    BillHandleResultException.ThrowError(ret == -6, string.Format("该订单已被中止，请确认后重试！ {0}", ret));
                    BillHandleResultException.ThrowError(ret == -7, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新订单索引失败，请确认后重试！ {0}", ret));
                }
            }

        }


        /// <summary>
        /// 保存单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // Both detail tables are written in one try block. A failure in either table is logged
            // and reported as the same detail-save failure.
            try
            {
                /*构建明细数据表*/
                var tempCmb = GetBillDetailDT(true, CombinationOrderBillEntity);
                // The whole table is passed as one @details parameter, so each procedure call
                // writes all rows of that kind at once.
                var parms = new SqlDbParameters();
                parms.Add("@details", tempCmb);
                // The combination lines are written first, and the single-item lines after them.
                DbContext.Execute("Gp_UpdateCombinationOrderBillDT", parms, DbContext.Transaction, null, CommandType.StoredProcedure);

                // The single-item table is built from bill.Details, after BillIndexSave has set
                // BillNumberId, so every row carries the final bill id.
                var tempDetail = GetBillDetailDT(false, CombinationOrderBillEntity);
                parms = new SqlDbParameters();
                parms.Add("@details", tempDetail);
                DbContext.Execute("Gp_UpdateCombinationOrderBillDetailsDT", parms, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }


        /// <summary>
        /// 根据明细集合构建DataTable
        /// </summary>
        /// <param name="iscombination">是否是组合明细</param>
        /// <param name="bill">组合订货单单据模型</param>
        /// <returns>生成的DataTable</returns>
        private DataTable GetBillDetailDT(bool iscombination, CombinationOrderBillEntity bill)
        {
            // Column layout for combination lines. Unlike the single-item layout, it has Checked
            // and lacks BillType, FromBillType, batch/date fields, FromCombinePID and the
            // price-rule ids.
            string[] COLS_Combination = new string[] { "BillNumberID", "PID", "Remarks", "Checked", "ID", "KID", "SID", "FromBillNumberID", "FromBillID", "RequestBillNumberID", "RequestBillID", "AskBillNumberID", "AskBillID", "UID", "Qty", "Price", "NPrice", "Total", "NTotal", "Discount", "DiscountPrice", "NDiscountPrice", "DiscountTotal", "NDiscountTotal", "Tax", "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney", "MUID", "IsBaseUnitID", "MQty", "MUnitRate", "MUnitMsg", "MPrice", "NMPrice", "MDiscountPrice", "NMDiscountPrice", "MTaxPrice", "NMTaxPrice", "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "ItemID", "GoodsCostPrice", "GoodsCostOrder", "IsGift", "CargoID", "PriceSource", "ShowOrder", "FromCombineIndex" ,"ReachDate"};
            // Column layout for single-item lines. It adds batch number, produce and valid dates,
            // the parent combination PID and the price detail and rule ids.
            string[] COLS_Single = new string[] { "BillNumberID", "PID", "Remarks", "ID", "BillType", "KID", "SID", "FromBillNumberID", "FromBillID", "FromBillType", "RequestBillNumberID", "RequestBillID", "AskBillNumberID", "AskBillID", "UID", "Qty", "Price", "NPrice", "Total", "NTotal", "Discount", "DiscountPrice", "NDiscountPrice", "DiscountTotal", "NDiscountTotal", "Tax", "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney", "MUID", "IsBaseUnitID", "MQty", "MUnitRate", "MUnitMsg", "MPrice", "NMPrice", "MDiscountPrice", "NMDiscountPrice", "MTaxPrice", "NMTaxPrice", "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "ItemID", "GoodsCostPrice", "GoodsCostOrder", "GoodsNumber", "ProduceDate", "ValidDate", "IsGift", "CargoID", "PriceSource", "ShowOrder", "FromCombineIndex", "FromCombinePID", "ReachDate", "PriceDetailID", "PriceRuleID" };
            var cols = iscombination ? COLS_Combination : COLS_Single;
            // Columns are added by name only, so each one is a string column, in the order of the
            // chosen array.
            var dt = new DataTable();

            foreach (var item in cols)
            {
                dt.Columns.Add(item);
            }
            // Line numbers are assigned here from 1 upward in list order, ignoring any order the
            // items already carry. Each call starts again at 1, so three combination lines get 1,
            // 2, 3 and the single lines are also numbered from 1.
            var showOrder = 1;
            if (iscombination)
            {
                foreach (var item in bill.DetailsCombination)
                {
                    var dr = dt.NewRow();
                    // Every row carries the bill's id rather than an item value. For a new bill,
                    // this is the id just returned by the insert procedure.
                    dr["BillNumberID"] = bill.BillNumberId;
                    dr["PID"] = item.PID;
                    dr["Remarks"] = item.Remarks;
                    dr["Checked"] = item.Checked;
                    dr["ID"] = item.ID;
                    dr["KID"] = item.KID;
                    // Combination lines take the store/warehouse SID from the bill header, while
                    // single lines take it from each item.
                    dr["SID"] = bill.SID;
                    dr["FromBillNumberID"] = item.FromBillNumberID;
                    dr["FromBillID"] = item.FromBillID;
                    dr["RequestBillNumberID"] = item.RequestBillNumberID;
                    dr["RequestBillID"] = item.RequestBillID;
                    dr["AskBillNumberID"] = item.AskBillNumberID;
                    dr["AskBillID"] = item.AskBillID;
                    dr["UID"] = item.UID;
                    dr["Qty"] = item.Qty;
                    dr["Price"] = item.Price;
                    dr["NPrice"] = item.NPrice;
                    dr["Total"] = item.Total;
                    dr["NTotal"] = item.NTotal;
                    dr["Discount"] = item.Discount;
                    dr["DiscountPrice"] = item.DiscountPrice;
                    dr["NDiscountPrice"] = item.NDiscountPrice;
                    dr["DiscountTotal"] = item.DiscountTotal;
                    dr["NDiscountTotal"] = item.NDiscountTotal;
                    dr["Tax"] = item.Tax;
                    dr["TaxPrice"] = item.TaxPrice;
                    dr["NTaxPrice"] = item.NTaxPrice;
                    dr["TaxTotal"] = item.TaxTotal;
                    dr["NTaxTotal"] = item.NTaxTotal;
                    dr["TaxMoney"] = item.TaxMoney;
                    dr["NTaxMoney"] = item.NTaxMoney;
                    dr["MUID"] = item.MUID;
                    // Marks whether the line's chosen unit is the base unit. For example, MUID 3
                    // with UID 3 gives 1, and MUID 5 with UID 3 gives 0.
                    dr["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                    dr["MQty"] = item.MQty;
                    dr["MUnitRate"] = item.MUnitRate;
                    dr["MUnitMsg"] = item.MUnitMsg;
                    dr["MPrice"] = item.MPrice;
                    dr["NMPrice"] = item.NMPrice;
                    dr["MDiscountPrice"] = item.MDiscountPrice;
                    dr["NMDiscountPrice"] = item.NMDiscountPrice;
                    dr["MTaxPrice"] = item.MTaxPrice;
                    dr["NMTaxPrice"] = item.NMTaxPrice;
                    dr["FloatUID"] = item.FloatUID;
                    dr["FloatUnitRate"] = item.FloatUnitRate;
                    dr["FloatUnitMsg"] = item.FloatUnitMsg;
                    dr["FloatQty"] = item.FloatQty;
                    dr["ItemID"] = item.ItemID;
                    dr["GoodsCostPrice"] = item.GoodsCostPrice;
                    dr["GoodsCostOrder"] = item.GoodsCostOrder;
                    dr["IsGift"] = item.IsGift;
                    dr["CargoID"] = item.CargoID;
                    dr["PriceSource"] = item.PriceSource;
                    // The counter is increased after use, so the first row gets 1 and the next row
                    // 2.
                    dr["ShowOrder"] = showOrder++;
                    dr["FromCombineIndex"] = item.FromCombineIndex;
                    // An empty reach date is stored as null, not as empty text, just as for the
                    // header.
                    dr["ReachDate"] = item.ReachDate == "" ? null : item.ReachDate;
                    dt.Rows.Add(dr);
                }
            }
            else
            {
                // Enumerates bill.Details. If the list is empty, the table keeps its columns but
                // has no rows.
                foreach (var item in bill.Details)
                {
                    var dr = dt.NewRow();
                    dr["BillNumberID"] = bill.BillNumberId;
                    dr["PID"] = item.PID;
                    dr["Remarks"] = item.Remarks;
                    dr["ID"] = item.ID;
                    // The bill type comes from the header, so every single line carries the same
                    // type.
                    dr["BillType"] = (int)bill.Billtype;
                    dr["KID"] = item.KID;
                    // Unlike combination lines, each single line keeps its own SID.
                    dr["SID"] = item.SID;
                    dr["FromBillNumberID"] = item.FromBillNumberID;
                    dr["FromBillID"] = item.FromBillID;
                    dr["FromBillType"] = item.FromBillType;
                    dr["RequestBillNumberID"] = item.RequestBillNumberID;
                    dr["RequestBillID"] = item.RequestBillID;
                    dr["AskBillNumberID"] = item.AskBillNumberID;
                    dr["AskBillID"] = item.AskBillID;
                    dr["UID"] = item.UID;
                    dr["Qty"] = item.Qty;
                    dr["Price"] = item.Price;
                    dr["NPrice"] = item.NPrice;
                    dr["Total"] = item.Total;
                    dr["NTotal"] = item.NTotal;
                    dr["Discount"] = item.Discount;
                    dr["DiscountPrice"] = item.DiscountPrice;
                    dr["NDiscountPrice"] = item.NDiscountPrice;
                    dr["DiscountTotal"] = item.DiscountTotal;
                    dr["NDiscountTotal"] = item.NDiscountTotal;
                    dr["Tax"] = item.Tax;
                    dr["TaxPrice"] = item.TaxPrice;
                    dr["NTaxPrice"] = item.NTaxPrice;
                    dr["TaxTotal"] = item.TaxTotal;
                    dr["NTaxTotal"] = item.NTaxTotal;
                    dr["TaxMoney"] = item.TaxMoney;
                    dr["NTaxMoney"] = item.NTaxMoney;
                    dr["MUID"] = item.MUID;
                    dr["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                    dr["MQty"] = item.MQty;
                    dr["MUnitRate"] = item.MUnitRate;
                    dr["MUnitMsg"] = item.MUnitMsg;
                    dr["MPrice"] = item.MPrice;
                    dr["NMPrice"] = item.NMPrice;
                    dr["MDiscountPrice"] = item.MDiscountPrice;
                    dr["NMDiscountPrice"] = item.NMDiscountPrice;
                    dr["MTaxPrice"] = item.MTaxPrice;
                    dr["NMTaxPrice"] = item.NMTaxPrice;
                    dr["FloatUID"] = item.FloatUID;
                    dr["FloatUnitRate"] = item.FloatUnitRate;
                    dr["FloatUnitMsg"] = item.FloatUnitMsg;
                    dr["FloatQty"] = item.FloatQty;
                    dr["ItemID"] = item.ItemID;
                    dr["GoodsCostPrice"] = item.GoodsCostPrice;
                    dr["GoodsCostOrder"] = item.GoodsCostOrder;
                    dr["GoodsNumber"] = item.GoodsNumber;
                    dr["ProduceDate"] = item.ProduceDate;
                    dr["ValidDate"] = item.ValidDate;
                    dr["IsGift"] = item.IsGift;
                    dr["CargoID"] = item.CargoID;
                    dr["PriceSource"] = item.PriceSource;
                    dr["ShowOrder"] = showOrder++;
                    dr["FromCombineIndex"] = item.FromCombineIndex;
                    dr["FromCombinePID"] = item.FromCombinePID;
                    // An empty reach date becomes null, the same as for combination lines and the
                    // header.
                    dr["ReachDate"] = item.ReachDate == "" ? null : item.ReachDate;
                    dr["PriceDetailID"] = item.PriceDetailID;
                    dr["PriceRuleID"] = item.PriceRuleID;
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
        /// <summary>
        /// 处理预订单数量
        /// </summary>
        /// <param name="billnumberid">单据ID</param>
        /// <param name="billtype">单据类型</param>
        private void BillDealOrderQTY(long billnumberid, int billtype)
        {
            // Order quantities are adjusted only when the virtual-stock setting is on. Otherwise
            // this step does nothing.
            if (UserConfigSetting.isVirtualStock)
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@BillNumberID", billnumberid);
                parms.Add("@BillType", billtype);
                // The "+" flag asks the procedure to apply the bill's quantities in the adding
                // direction for this bill id and type.
                parms.Add("@EffectFlag", "+");
                DbContext.Execute("GP_Deal_OrderQTY", parms, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        ///  订单生成单据
        /// </summary>
        /// <param name="billnumberid">订单id</param>
        /// <param name="billtype">单据类型(单品订单 组合订单)</param>
        public BillHandleResult BuyOrSaleCreateOrder(long billnumberid, int billtype)
        {
            // The result starts as Normal with no message, and every early return hands back this
            // default. Save treats a Normal result as "no bill created" and appends only its
            // message.
            BillHandleResult result = new BillHandleResult();
            result.Type = MsgType.Normal;
            string billName = "";
            int intReturnID = 0;
            string strReturnBillCode = "";

            // A follow-up bill is considered only when the order's index row has a non-zero
            // deposit. The query runs inside the caller's transaction, so it sees an index row
            // saved moments earlier.
            string sql = "SELECT BillNumberID FROM dbo.Bill_OrderIndex WHERE BillNumberID=@BillNumberID And Deposit<>0";
            var Depositdr = DbContext.QueryFirstOrDefault(sql, new { BillNumberID = billnumberid }, DbContext.Transaction);
            // No row means no deposit, or no such bill. In either case nothing is created and the
            // message stays null.
            if (Depositdr == null)
            {
                return result;
            }
            else
            {
                //是否存在权限
                //1.订单再生成单据的权限
                if (CombinationOrderBillType == billtype && !UserConfigSetting.AllowAutoCreatCombin)
                {
                    //未设置不允许再生单
                    return result;
                }
                else if (SaleOrderBillType == billtype && !UserConfigSetting.AllowAutoCreatSale)
                {
                    // For a sale order with auto-creation turned off, the method returns silently.
                    // The three "off" checks come before the permission checks, so no permission
                    // message appears when the feature is disabled.
                    return result;
                }
                else if (BuyOrderBillType == billtype && !UserConfigSetting.AllowAutoCreatBuy)
                {
                    // The same silent exit applies to purchase orders when purchase auto-creation
                    // is off.
                    return result;
                }
                else if (BuyOrderBillType == billtype)
                {
                    // A setting of 0 selects the payment bill, and any other value selects the
                    // prepayment bill. The matching entry permission is checked below.
                    billName = UserConfigSetting.AllowAutoCreatBuyItem == 0 ? "付款单" : "预付款单";
                    // Missing the entry permission for the selected bill kind stops creation, with
                    // a message that starts on a new line so Save can append it.
                    if (UserConfigSetting.AllowAutoCreatBuyItem == 0 && !LimitSetting.LIMIT_PAY_BILL)
                    {
                        result.Message = "\n因没有付款单录入权限，无法自动生单";
                        return result;
                    }
                    else if (UserConfigSetting.AllowAutoCreatBuyItem != 0 && !LimitSetting.LIMIT_PREPAY_BILL)
                    {
                        result.Message = "\n因没有预付款单录入权限，无法自动生单！";
                        return result;
                    }

                }
                else if (SaleOrderBillType == billtype)
                {
                    // Sale orders follow the same rule with receipt bills. For example,
                    // AllowAutoCreatSaleItem 0 selects the receipt bill, and if
                    // LIMIT_GATHERING_BILL is false the method returns that permission message.
                    billName = UserConfigSetting.AllowAutoCreatSaleItem == 0 ? "收款单" : "预收款单";
                    if (UserConfigSetting.AllowAutoCreatSaleItem == 0 && !LimitSetting.LIMIT_GATHERING_BILL)
                    {
                        result.Message = "\n因没有收款单录入权限，无法自动生单！";
                        return result;
                    }
                    else if (UserConfigSetting.AllowAutoCreatSaleItem != 0 && !LimitSetting.LIMIT_PREGATHER_BILL)
                    {
                        result.Message = "\n因没有预收款单录入权限，无法自动生单！";
                        return result;
                    }

                }
                else if (CombinationOrderBillType == billtype)
                {
                    // Combination orders use their own setting but the same receipt and
                    // pre-receipt choice and permissions as sale orders.
                    billName = UserConfigSetting.AllowAutoCreatCombinItem == 0 ? "收款单" : "预收款单";
                    if (UserConfigSetting.AllowAutoCreatCombinItem == 0 && !LimitSetting.LIMIT_GATHERING_BILL)
                    {
                        result.Message = "\n因没有收款单录入权限，无法自动生单！";
                        return result;
                    }
                    else if (UserConfigSetting.AllowAutoCreatCombinItem != 0 && !LimitSetting.LIMIT_PREGATHER_BILL)
                    {
                        result.Message = "\n因没有预收款单录入权限，无法自动生单！";
                        return result;
                    }
                }

                // Any bill type not matched above reaches this call with an empty billName and no
                // permission check.
                var prams = new SqlDbParameters();
                prams.Add("@nBillID", billnumberid);
                // Both values are output parameters that the procedure fills with the new bill's
                // id or status and its code.
                prams.Add("@intReturnID", intReturnID, DbType.Int32, ParameterDirection.Output);
                prams.Add("@strReturnBillCode", "", DbType.String, ParameterDirection.Output);
                prams.Add("@OperatorID", SessionManager.EID);

                // Runs inside the caller's transaction, so the created bill commits or rolls back
                // together with the order.
                var count = DbContext.Execute("GP_OrderBill_CreateBill", prams, DbContext.Transaction, null, CommandType.StoredProcedure);

                // The outputs are read after execution. The affected-row count, not these values,
                // decides the result type.
                strReturnBillCode = prams.Get<string>("strReturnBillCode");
                intReturnID = prams.Get<int>("intReturnID");
                // A positive row count means a bill was created. Its code goes into MetaData,
                // which Save then places after "生成单据:".
                if (count > 0)
                {
                    result.Type = MsgType.CreateOrder;
                    result.MetaData = strReturnBillCode;
                }
                else
                {
                    // With no affected rows, the result stays Normal and the code goes into the
                    // message instead.
                    result.Type = MsgType.Normal;
                    // A return id of 1 gets the generic "生成单据:" prefix. Any other value is
                    // prefixed with the bill kind chosen above, for example "收款单" plus the code.
                    if (intReturnID == 1)
                    {

                        result.Message = "生成单据:" + strReturnBillCode;
                    }
                    else
                    {
                        result.Message = billName + strReturnBillCode;
                    }
                }
                // The order's id is returned on every path that reaches the procedure, but not on
                // the early returns.
                result.BillNumberid = billnumberid;
                return result;
            }
        }
    }
}
