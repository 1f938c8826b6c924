/*
 * Saves and reloads combination order bills through stored procedures, holding each save inside
 * one transaction. Save opens a context and begins a transaction, then stores the bill in the
 * shared CombinationOrderBillEntity property. It then runs SaveCore: validation, index insert or
 * update, the two detail tables, multi-account rows, order quantities, custom columns, code seed,
 * price adjustment and a final virtual stock check. Next it calls BuyOrSaleCreateOrder to create a
 * linked receipt or payment bill, and only then commits. IDbContext, CombinationOrderBillEntity,
 * BaseUtil and Validator are reassigned on every Save or LoadBill call, so an instance works on
 * one bill at a time. LoadBill reads the index row, accounts, both detail lists and custom columns
 * back into one entity.
 */
using System;
using System.Linq;
using TelriDor.Web.Core.Billings;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Validation;
using JalviTec.ORM;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Languages;
using Exceptions = TelriDor.Web.Core.Billings.Exceptions;
namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain
{
    public class CombinationOrderBillDomainService : ICombinationOrderBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Injected through the constructor and used only by LoadBill, to fill MultAType with the
        /// account rows stored for the bill.
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// 数据库访问接口
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 当前正在处理的单据
        /// </summary>
        protected CombinationOrderBillEntity CombinationOrderBillEntity { get; set; }
        /// <summary>
        /// 数据库上下文获取工厂。
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 基础服务
        /// </summary>
        protected Common.Domain.BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// 正在使用的验证器。
        /// </summary>
        protected ICombinationOrderBillDomainValidator Validator { get; set; }
        /// <summary>
        /// 日志服务
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        /// <param name="dbContextFacotry">数据库连接上下文工厂类</param>

        public CombinationOrderBillDomainService(IDbContextFactory dbContextFacotry,
            MultipleAccountAsBillService _multAccountAsBillService)
        {
            // The factory is kept rather than a context, because Save and LoadBill each create and
            // dispose their own context per call.
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        private void SaveCore()
        {
            // BaseUtil and Validator are rebuilt on the context Save has just opened, so their
            // work joins the open transaction. SaveCore therefore needs IDbContext and
            // CombinationOrderBillEntity already set. Validation runs before any write.
            // BillIndexSave must come first among the writes, because for a new bill it replaces
            // the -1 BillNumberId with the generated id. The detail tables, multi-account rows,
            // order quantities, custom columns and seed all use that id afterwards.
            this.BaseUtil = new Common.Domain.BaseDomainService(this.IDbContext);
            this.Validator = new Validation.CombinationOrderBillDomainValidator(this.IDbContext, this.CombinationOrderBillEntity);
            this.Validator.ProcessValidation(true, false);


            //保存订单索引  
            this.BillIndexSave();
            //保存订单明细
            this.BillDetailDTSave();
            //保存多账
            this.BaseUtil.SaveMultAtype(CombinationOrderBillEntity.MultAType, CombinationOrderBillEntity.BillNumberId, CombinationOrderBillEntity.Billtype);
            //处理订货数量
            this.BillDealOrderQTY(CombinationOrderBillEntity.BillNumberId, (int)CombinationOrderBillEntity.Billtype);
            //自定义列
            this.BaseUtil.CustomColumnsSave(this.CombinationOrderBillEntity.BillNumberId,
                (int)this.CombinationOrderBillEntity.Billtype, this.CombinationOrderBillEntity.UserDefineIndex, this.CombinationOrderBillEntity.UserDefineDetail);
            //生成单据编号
            if (UserConfigSetting.BillCodeCreateTime == "0" || UserConfigSetting.BillCodeCreateTime == "2")
            {
                // The number seed is saved only when BillCodeCreateTime is "0" or "2"; for any
                // other setting this step is skipped and the bill code is stored as given.
                BaseUtil.SaveSeed(this.CombinationOrderBillEntity.BillNumberId, this.CombinationOrderBillEntity.BillDate, this.CombinationOrderBillEntity.Billtype, this.CombinationOrderBillEntity.Billcode);

            }
            // 订单价后期调价处理
            BaseUtil.DealPromotePrice((int)this.CombinationOrderBillEntity.Billtype, this.CombinationOrderBillEntity.BillNumberId, this.CombinationOrderBillEntity.BillDate, this.CombinationOrderBillEntity.BID, this.CombinationOrderBillEntity.DealBID, this.CombinationOrderBillEntity.KID, this.CombinationOrderBillEntity.CID, this.CombinationOrderBillEntity.SID, this.CombinationOrderBillEntity.EID);
           
            //组合订单超虚拟库存判断，存储过程一定要在内容最后，不然报错强制事务提交
            this.Validator.ValidateVirtualStockAfterSave();
        }
        /// <summary>
        /// Saves the bill and reports the outcome as a BillHandleResult. Once the bill itself is
        /// committed, both paths return WithOk. The linked-bill outcome only changes the message
        /// text. A BillHandleResultException raised anywhere in the save is rolled back and
        /// returned as the result; any other exception is rolled back and rethrown.
        /// </summary>
        public BillHandleResult Save(CombinationOrderBillEntity entity)
        {
            // The null check runs before any context is created, so a null entity never opens a
            // connection or transaction.
            if (entity == null) { throw new NullReferenceException(nameof(entity)); }
            // The using statement assigns the protected IDbContext property, which the private
            // save steps read. The context is disposed when the block ends, whether it commits,
            // rolls back or throws.
            using (this.IDbContext = DbContextFacotry.Create())
            {
                // Every later Execute call passes IDbContext.Transaction, so all index, detail and
                // linked-bill writes commit or roll back together.
                this.IDbContext.BeginTransaction();
                try
                {
                    this.CombinationOrderBillEntity = entity;
                    // SaveCore changes the passed entity in place. For a new bill, BillNumberId
                    // changes from -1 to the generated id, and the caller's object shows that
                    // after Save returns.
                    this.SaveCore();

                    //根据设置处理联动
                    BillHandleResult result = this.BuyOrSaleCreateOrder(this.CombinationOrderBillEntity.BillNumberId, (int)BillType.COMBINATION_ORDERBILL_VCHTYPE);

                    // The commit follows linked-bill creation, so the generated receipt or payment
                    // bill and the order are committed together. If BuyOrSaleCreateOrder throws,
                    // the catch blocks roll back both.
                    this.IDbContext.Commit();
                    // WithOk from BuyOrSaleCreateOrder means the procedure reported a positive
                    // result, and its MetaData holds the generated bill's code. That code is
                    // appended after the success text on a new line.
                    if (result.Type == MsgType.WithOk)
                    {
                        // For example, with Billcode "A1" and MetaData "B7", the message becomes
                        // "编号:A1单据保存成功！\n生成单据:B7".
                        BillHandleResult result2 = new BillHandleResult();
                        result2.BillNumberid = this.CombinationOrderBillEntity.BillNumberId;
                        result2.Type = MsgType.WithOk;
                        result2.Message = "编号:" + this.CombinationOrderBillEntity.Billcode + "单据保存成功！\n生成单据:" + result.MetaData;
                        return result2;
                    }
                    else
                    {
                        // When no linked bill was made, the order is still saved, so the type
                        // stays WithOk. result.Message is empty when the deposit, setting or
                        // bill-type checks stopped early. It carries a newline-led permission
                        // notice when a right is missing, or the procedure's text when creation
                        // failed.
                        return new BillHandleResult() { BillNumberid = this.CombinationOrderBillEntity.BillNumberId, Type = MsgType.WithOk, Message = "编号:" + this.CombinationOrderBillEntity.Billcode + "单据保存成功！" + result.Message };
                    }

                }
                catch (Exceptions.BillHandleResultException exp)
                {
                    // Validation failures and ThrowError calls in the save steps surface as this
                    // exception. Its HandleResult is returned to the caller after the rollback
                    // instead of propagating.
                    this.IDbContext.Rollback();
                    return exp.HandleResult;
                }
                catch (Exception exp)
                {
                    // Any other exception is rolled back here and then rethrown, so the caller
                    // sees the failure after the transaction is undone.
                    this.IDbContext.Rollback();
                    throw exp;
                }
               
            }
        }
        /// <summary>
        /// Loads a saved bill on a fresh context, without starting a transaction. The index row
        /// comes first and must exist. Accounts, combined rows, pre-combination rows and custom
        /// columns are then added to that same entity, which is returned.
        /// </summary>
        public CombinationOrderBillEntity LoadBill(long billNumberID)
        {
            CombinationOrderBillEntity _CombinationOrderBillEntity = new CombinationOrderBillEntity();
            using (var db = this.DbContextFacotry.Create())
            {
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@billNumberID", billNumberID);
                // Only the first row Web_GetOrderIndex returns is used. When it returns none,
                // MessageException is thrown and no other query runs.
                var orderItemList = db.Query<CombinationOrderBillEntity>("Web_GetOrderIndex", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (orderItemList == null)
                    throw new MessageException("单据不存在");
                //查询多账
                MultipleAccountQueryParams multAccountQueryParams = new MultipleAccountQueryParams()
                {
                    AId = orderItemList.AID,
                    BillnumberId = orderItemList.BillNumberId,
                    BillType = (int)orderItemList.Billtype,
                    IfMulAccount = orderItemList.IfMulAccount == true ? 1 : 0
                };

                // The query parameters come from the loaded index row. Its nullable IfMulAccount
                // flag is mapped to 1 only when it is true; false or null both give 0.
                orderItemList.MultAType = this.multAccountAsBillService.GetAtypeDetails(db, multAccountQueryParams);
                _CombinationOrderBillEntity = orderItemList;

                // Combined rows, the ones after combining, go to DetailsCombination. These are the
                // rows Save later writes through Gp_UpdateCombinationOrderBillDT.
                var combinationorderbillcombinelist = db.Query<CombinationOrderBillDetailCombineEntity>("Web_GetCombinationOrderbill", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                _CombinationOrderBillEntity.DetailsCombination = combinationorderbillcombinelist;
                
                // Pre-combination rows go to Details, the list Save writes through
                // Gp_UpdateCombinationOrderBillDetailsDT.
                var combinationorderbilldetaillist = db.Query<CombinationOrderBillDetailEntity>("Web_GetCombinationOrderbillDetails", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                _CombinationOrderBillEntity.Details = combinationorderbilldetaillist;

                // This overwrites the shared BaseUtil with one bound to the read context. A later
                // Save builds a new one in SaveCore, so the two paths do not share it.
                this.BaseUtil = new Common.Domain.BaseDomainService(db);
                // GetCustomColumns receives the entity itself and fills its custom-column data for
                // this bill number and the combination order bill type.
                BaseUtil.GetCustomColumns<CombinationOrderBillEntity>(billNumberID, BillType.COMBINATION_ORDERBILL_VCHTYPE, _CombinationOrderBillEntity);
            }

            return _CombinationOrderBillEntity;
        }
       
        /// <summary>
        /// 保存单据索引表
        /// </summary>
        private void BillIndexSave()
        {
            //保存单据索引
            if (this.CombinationOrderBillEntity.BillNumberId == -1L)//添加
            {
                // returnValue stays 0 if the insert procedure throws. The catch then logs the
                // error and reports the generic creation failure instead.
                int returnValue = 0;
                //创建单据ID成功
                try
                {
                    SqlDbParameters sqlParams = new SqlDbParameters();
                    sqlParams.Add("@BID", this.CombinationOrderBillEntity.BID);
                    sqlParams.Add("@EID", this.CombinationOrderBillEntity.EID);
                    sqlParams.Add("@KID", this.CombinationOrderBillEntity.KID);
                    sqlParams.Add("@BillDate", this.CombinationOrderBillEntity.BillDate);
                    sqlParams.Add("@BillCode", this.CombinationOrderBillEntity.Billcode);
                    sqlParams.Add("@BillType", (int)this.CombinationOrderBillEntity.Billtype);
                    sqlParams.Add("@TotalMoney", this.CombinationOrderBillEntity.TotalMoney);
                    sqlParams.Add("@NTotalMoney", this.CombinationOrderBillEntity.NTotalMoney);
                    sqlParams.Add("@TotalQty", this.CombinationOrderBillEntity.TotalQty);
                    sqlParams.Add("@Period", this.CombinationOrderBillEntity.Period);
                    sqlParams.Add("@Explain", this.CombinationOrderBillEntity.Explain);
                    // An empty or null ReachDate is sent as null rather than an empty string. The
                    // same rule is used in the update branch and for each detail row.
                    sqlParams.Add("@ReachDate", string.IsNullOrEmpty(this.CombinationOrderBillEntity.ReachDate) ? (object)null : this.CombinationOrderBillEntity.ReachDate);
                    sqlParams.Add("@Comment", this.CombinationOrderBillEntity.Comment);
                    sqlParams.Add("@Maker", this.CombinationOrderBillEntity.Maker);
                    sqlParams.Add("@Tax", this.CombinationOrderBillEntity.Tax);
                    // A newly inserted index always gets BillStatus 0. The update branch sends no
                    // status, so an edit leaves that column to the procedure.
                    sqlParams.Add("@BillStatus", 0);
                    sqlParams.Add("@WayMode", this.CombinationOrderBillEntity.WayMode);
                    sqlParams.Add("@WayBillCode", this.CombinationOrderBillEntity.WayBillCode);
                    sqlParams.Add("@ArticlesNumber", this.CombinationOrderBillEntity.ArticlesNumber);
                    sqlParams.Add("@PackWay", this.CombinationOrderBillEntity.PackWay);
                    sqlParams.Add("@CarrierUnitID", this.CombinationOrderBillEntity.CarrierUnitID);
                    sqlParams.Add("@DID", this.CombinationOrderBillEntity.DID);
                    sqlParams.Add("@SID", this.CombinationOrderBillEntity.SID);
                    sqlParams.Add("@Deposit", this.CombinationOrderBillEntity.Deposit);
                    sqlParams.Add("@NDeposit", this.CombinationOrderBillEntity.NDeposit);
                    sqlParams.Add("@CId", this.CombinationOrderBillEntity.CID);
                    sqlParams.Add("@Rate", this.CombinationOrderBillEntity.Rate);
                    sqlParams.Add("@DEALBID", this.CombinationOrderBillEntity.DealBID);
                    sqlParams.Add("@Discount", this.CombinationOrderBillEntity.Discount);
                    sqlParams.Add("@AID", this.CombinationOrderBillEntity.AID);
                    sqlParams.Add("@TotalInMoney", this.CombinationOrderBillEntity.TotalinMoney);
                    sqlParams.Add("@NTotalInMoney", this.CombinationOrderBillEntity.NTotalinMoney);
                    sqlParams.Add("@VipCardID", this.CombinationOrderBillEntity.VipId);
                    sqlParams.Add("@PrePriceNum", this.CombinationOrderBillEntity.PrePriceNum);
                    // The output parameter receives the new bill id, or a negative code when the
                    // procedure refuses the insert.
                    sqlParams.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_InsertOrderIndex", sqlParams, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = sqlParams.Get<int>("@returnValue");

                }
                catch (Exception exp)
                {
                    this.Logger.Error(exp);
                    Exceptions.BillHandleResultException.ThrowError(true, "系统创建订单索引失败，请确认后重试！");
                }

                // Any negative code aborts the save with the code added to the message. For
                // example, -3 gives "创建订单索引失败，请确认后重试！ -3", which Save returns after rolling back.
                if (returnValue < 0)
                {
                    Exceptions.BillHandleResultException.ThrowError(true, $"创建订单索引失败，请确认后重试！ {returnValue}");

                }
                // The generated id replaces -1 on the shared entity. Every later step, including
                // the detail tables built by GetBillDetailDT, uses this id.
                this.CombinationOrderBillEntity.BillNumberId = returnValue;
            }
            else
            {
                // Update branch: BillNumberId already identifies the row, so this branch reads
                // returnValue only as a status code and never changes the id.
                int returnValue = 0;
                try
                {
                    SqlDbParameters sqlParams = new SqlDbParameters();
                    sqlParams.Add("@BillNumberId", this.CombinationOrderBillEntity.BillNumberId);
                    sqlParams.Add("@BID", this.CombinationOrderBillEntity.BID);
                    sqlParams.Add("@EID", this.CombinationOrderBillEntity.EID);
                    sqlParams.Add("@KID", this.CombinationOrderBillEntity.KID);
                    sqlParams.Add("@BillDate", this.CombinationOrderBillEntity.BillDate);
                    sqlParams.Add("@BillCode", this.CombinationOrderBillEntity.Billcode);
                    sqlParams.Add("@BillType", (int)this.CombinationOrderBillEntity.Billtype);
                    sqlParams.Add("@TotalMoney", this.CombinationOrderBillEntity.TotalMoney);
                    sqlParams.Add("@NTotalMoney", this.CombinationOrderBillEntity.NTotalMoney);
                    sqlParams.Add("@TotalQty", this.CombinationOrderBillEntity.TotalQty);
                    sqlParams.Add("@Period", this.CombinationOrderBillEntity.Period);
                    sqlParams.Add("@Explain", this.CombinationOrderBillEntity.Explain);
                    sqlParams.Add("@ReachDate", string.IsNullOrEmpty(this.CombinationOrderBillEntity.ReachDate) ? (object)null : this.CombinationOrderBillEntity.ReachDate);
                    sqlParams.Add("@Comment", this.CombinationOrderBillEntity.Comment);
                    // The reviser comes from the session's EID, not from the entity. The insert
                    // branch instead records the entity's Maker.
                    sqlParams.Add("@Reviser", SessionManager.EID);
                    sqlParams.Add("@Tax", this.CombinationOrderBillEntity.Tax);
                    sqlParams.Add("@WayMode", this.CombinationOrderBillEntity.WayMode);
                    sqlParams.Add("@WayBillCode", this.CombinationOrderBillEntity.WayBillCode);
                    sqlParams.Add("@ArticlesNumber", this.CombinationOrderBillEntity.ArticlesNumber);
                    sqlParams.Add("@PackWay", this.CombinationOrderBillEntity.PackWay);
                    sqlParams.Add("@CarrierUnitID", this.CombinationOrderBillEntity.CarrierUnitID);
                    sqlParams.Add("@DID", this.CombinationOrderBillEntity.DID);
                    sqlParams.Add("@SID", this.CombinationOrderBillEntity.SID);
                    sqlParams.Add("@Deposit", this.CombinationOrderBillEntity.Deposit);
                    sqlParams.Add("@NDeposit", this.CombinationOrderBillEntity.NDeposit);
                    sqlParams.Add("@CId", this.CombinationOrderBillEntity.CID);
                    sqlParams.Add("@Rate", this.CombinationOrderBillEntity.Rate);
                    sqlParams.Add("@DEALBID", this.CombinationOrderBillEntity.DealBID);
                    sqlParams.Add("@Discount", this.CombinationOrderBillEntity.Discount);
                    sqlParams.Add("@AID", this.CombinationOrderBillEntity.AID);
                    sqlParams.Add("@TotalInMoney", this.CombinationOrderBillEntity.TotalinMoney);
                    sqlParams.Add("@NTotalInMoney", this.CombinationOrderBillEntity.NTotalinMoney);
                    // IfMulAccount is true only when MultAType holds more than one account row.
                    // With exactly one row it is false.
                    sqlParams.Add("@IfMulAccount", this.CombinationOrderBillEntity.MultAType.Count > 1);
                    sqlParams.Add("@VipCardID", this.CombinationOrderBillEntity.VipId);
                    sqlParams.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_UpdateOrderIndex", sqlParams, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = sqlParams.Get<int>("@returnValue");
                }
                catch (Exception exp)
                { this.Logger.Error(exp);
                    Exceptions.BillHandleResultException.ThrowError(true, "系统更新订单索引失败，请确认后重试！");
                }
                // Each ThrowError fires only when its condition holds, so -6 reports the order as
                // stopped and -7 as an invalid or deleted draft. The final call, with true,
                // catches every other negative code with a generic update failure.
                if (returnValue < 0)
                {
                    Exceptions.BillHandleResultException.ThrowError(returnValue == -6, "该订单已被中止，请确认后重试");
                    Exceptions.BillHandleResultException.ThrowError(returnValue == -7, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    Exceptions.BillHandleResultException.ThrowError(true, "更新订单索引失败，请确认后重试！");
                }
            }
        }
        /// <summary>
        /// 保存明细数据
        /// </summary>
        private void BillDetailDTSave()
        {
            // The combined rows are written first, then the pre-combination rows, both in the open
            // transaction. Any failure in either table build or procedure call is logged and
            // turned into one generic detail error, which Save rolls back.
            try
            {
                var detailsCombinationDT = this.GetBillDetailDT(true, this.CombinationOrderBillEntity);
                //保存组合后明细DT
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@details", detailsCombinationDT);
                this.IDbContext.Execute("Gp_UpdateCombinationOrderBillDT", sqlParams, this.IDbContext.Transaction, null, CommandType.StoredProcedure);


                var detailList = this.GetBillDetailDT(false, this.CombinationOrderBillEntity);
                //保存组合前明细DT
                sqlParams = new SqlDbParameters();
                sqlParams.Add("@details", detailList);
                this.IDbContext.Execute("Gp_UpdateCombinationOrderBillDetailsDT", sqlParams, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception exp)
            {
                this.Logger.Error(exp);
                Exceptions.BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
        private DataTable GetBillDetailDT(bool iscombination, CombinationOrderBillEntity bill)
        {
            string[] cols;
            if (iscombination)
            {
                // The combined set has Checked, which the pre-combination set lacks. It drops
                // BillType, FromBillType, GoodsNumber, ProduceDate, ValidDate, FromCombinePID,
                // PriceDetailID and PriceRuleID.
                cols = new string[] {"BillNumberID","PID","Remarks","Checked","ID","KID","SID","FromBillNumberID","FromBillID","RequestBillNumberID","RequestBillID","AskBillNumberID","AskBillID","UID","Qty","Price","NPrice","Total","NTotal","Discount","DiscountPrice","NDiscountPrice","DiscountTotal","NDiscountTotal","Tax","TaxPrice","NTaxPrice","TaxTotal","NTaxTotal","TaxMoney","NTaxMoney","MUID","IsBaseUnitID","MQty","MUnitRate","MUnitMsg","MPrice","NMPrice","MDiscountPrice","NMDiscountPrice","MTaxPrice","NMTaxPrice","FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","ItemID","GoodsCostPrice","GoodsCostOrder","IsGift","CargoID","PriceSource","ShowOrder"
            , "FromCombineIndex","ReachDate"};

            }
            else
            {
                cols = new string[] {"BillNumberID","PID","Remarks","ID","BillType","KID","SID","FromBillNumberID","FromBillID","FromBillType","RequestBillNumberID","RequestBillID","AskBillNumberID","AskBillID","UID","Qty","Price","NPrice","Total","NTotal","Discount","DiscountPrice","NDiscountPrice","DiscountTotal","NDiscountTotal","Tax","TaxPrice","NTaxPrice","TaxTotal","NTaxTotal","TaxMoney","NTaxMoney","MUID","IsBaseUnitID","MQty","MUnitRate","MUnitMsg","MPrice","NMPrice","MDiscountPrice","NMDiscountPrice","MTaxPrice","NMTaxPrice","FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","ItemID","GoodsCostPrice","GoodsCostOrder","GoodsNumber","ProduceDate","ValidDate","IsGift","CargoID","PriceSource","ShowOrder"
            , "FromCombineIndex","FromCombinePID","ReachDate","PriceDetailID","PriceRuleID"};

            }
           

            DataTable dt = new DataTable();
            foreach (string col in cols)
            {
                // Columns are added by name only, so each one gets the DataTable default type of
                // string.
                dt.Columns.Add(col);
            }

            if (iscombination)
            {
                var details = bill.DetailsCombination;
                foreach (var entity in details)
                {
                    var row = dt.NewRow();
                    // BillNumberID is taken from the bill, not the row. It holds the id
                    // BillIndexSave just set, which is why the tables are built after the index is
                    // saved.
                    row["BillNumberID"] = bill.BillNumberId;
                    row["PID"] = entity.PID;
                    row["Remarks"] = entity.Remarks;
                    row["Checked"] = entity.Checked;

                    row["ID"] = entity.ID;
                    row["KID"] = entity.KID;
                    // Combined rows take SID from the bill header. Pre-combination rows further
                    // down keep each row's own SID.
                    row["SID"] = bill.SID;
                    row["FromBillNumberID"] = entity.FromBillNumberID;

                    row["FromBillID"] = entity.FromBillID;
                    row["RequestBillNumberID"] = entity.RequestBillNumberID;
                    row["RequestBillID"] = entity.RequestBillID;
                    row["AskBillNumberID"] = entity.AskBillNumberID;

                    row["AskBillID"] = entity.AskBillID;
                    row["UID"] = entity.UID;
                    row["Qty"] = entity.Qty;
                    row["Price"] = entity.Price;

                    row["NPrice"] = entity.NPrice;
                    row["Total"] = entity.Total;
                    row["NTotal"] = entity.NTotal;
                    row["Discount"] = entity.Discount;

                    row["DiscountPrice"] = entity.DiscountPrice;
                    row["NDiscountPrice"] = entity.NDiscountPrice;
                    row["DiscountTotal"] = entity.DiscountTotal;
                    row["NDiscountTotal"] = entity.NDiscountTotal;

                    row["Tax"] = entity.Tax;
                    row["TaxPrice"] = entity.TaxPrice;
                    row["NTaxPrice"] = entity.NTaxPrice;
                    row["TaxTotal"] = entity.TaxTotal;

                    row["NTaxTotal"] = entity.NTaxTotal;
                    row["TaxMoney"] = entity.TaxMoney;
                    row["NTaxMoney"] = entity.NTaxMoney;
                    row["MUID"] = entity.MUID;//辅单位ID

                    // IsBaseUnitID is 1 when the auxiliary unit equals the main unit and 0
                    // otherwise. For example, MUID 5 with UID 5 gives 1, and MUID 7 with UID 5
                    // gives 0.
                    row["IsBaseUnitID"] = entity.MUID == entity.UID ? (object)1 : (object)0;
                    row["MQty"] = entity.MQty;//辅数量
                    row["MUnitRate"] = entity.MUnitRate;//换算率
                    row["MUnitMsg"] = entity.MUnitMsg;//换算公式

                    row["MPrice"] = entity.MPrice;//辅单位含税单价
                    row["NMPrice"] = entity.NMPrice;//辅单位不含税单价
                    row["MDiscountPrice"] = entity.MDiscountPrice;//辅单位折后含税单价
                    row["NMDiscountPrice"] = entity.NMDiscountPrice;//辅单位折后不含税单价
                    row["MTaxPrice"] = entity.MTaxPrice;//辅单位税折后单价
                    row["NMTaxPrice"] = entity.NMTaxPrice;//辅单位不含税税折后单价

                    row["FloatUID"] = entity.FloatUID;//浮动单位ID
                    row["FloatUnitRate"] = entity.FloatUnitRate;//浮动单位转换率
                    row["FloatUnitMsg"] = entity.FloatUnitMsg;//浮动单位转换公式说明
                    row["FloatQty"] = entity.FloatQty;//浮动单位数量

                    row["ItemID"] = entity.ItemID;
                    row["GoodsCostPrice"] = entity.GoodsCostPrice;
                    row["GoodsCostOrder"] = entity.GoodsCostOrder;
                    row["IsGift"] = entity.IsGift;
                    row["CargoID"] = entity.CargoID;
                    row["PriceSource"] = entity.PriceSource;
                    // The grid row index becomes ShowOrder, so lines reload in the order they were
                    // entered.
                    row["ShowOrder"] = entity.__RowIndex;//原始行号
                    row["FromCombineIndex"] = entity.FromCombineIndex;
                    
                    row["ReachDate"] = string.IsNullOrEmpty(entity.ReachDate) ? (object)null : entity.ReachDate;

                    //往下赋值
                    dt.Rows.Add(row);
                }

            }
            else
            {
                var details = bill.Details;
                foreach (var entity in details)
                {
                    var row = dt.NewRow();
                    row["BillNumberID"] = bill.BillNumberId;

                    row["PID"] = entity.PID;
                    row["Remarks"] = entity.Remarks;
                    row["ID"] = entity.ID;
                    // Every pre-combination row gets the bill header's type, whatever the row
                    // entity itself holds.
                    row["BillType"] = (int)bill.Billtype;

                    row["KID"] = entity.KID;
                    row["SID"] = entity.SID;
                    row["FromBillNumberID"] = entity.FromBillNumberID;//来源单据编号
                    row["FromBillID"] = entity.FromBillID;//来源单据ID

                    row["FromBillType"] = entity.FromBillType;//来源单据类型
                    row["RequestBillNumberID"] = entity.RequestBillNumberID;//源头需求单据编号
                    row["RequestBillID"] = entity.RequestBillID;//源头需求单据ID
                    row["AskBillNumberID"] = entity.AskBillNumberID;//源头请购单据编号

                    row["AskBillID"] = entity.AskBillID;//源头请购单据ID
                    row["UID"] = entity.UID;
                    row["Qty"] = entity.Qty;
                    row["Price"] = entity.Price;

                    row["NPrice"] = entity.NPrice;
                    row["Total"] = entity.Total;
                    row["NTotal"] = entity.NTotal;
                    row["Discount"] = entity.Discount;

                    row["DiscountPrice"] = entity.DiscountPrice;
                    row["NDiscountPrice"] = entity.NDiscountPrice;
                    row["DiscountTotal"] = entity.DiscountTotal;
                    row["NDiscountTotal"] = entity.NDiscountTotal;

                    row["Tax"] = entity.Tax;
                    row["TaxPrice"] = entity.TaxPrice;
                    row["NTaxPrice"] = entity.NTaxPrice;
                    row["TaxTotal"] = entity.TaxTotal;

                    row["NTaxTotal"] = entity.NTaxTotal;
                    row["TaxMoney"] = entity.TaxMoney;
                    row["NTaxMoney"] = entity.NTaxMoney;
                    row["MUID"] = entity.MUID;        //辅单位ID
                    row["IsBaseUnitID"] = entity.MUID == entity.UID ? (object)1 : (object)0;//辅单位ID是否等于主单位ID

                    row["MQty"] = entity.MQty;//辅数量
                    row["MUnitRate"] = entity.MUnitRate;//换算率
                    row["MUnitMsg"] = entity.MUnitMsg;//换算公式
                    row["MPrice"] = entity.MPrice;//辅单位含税单价

                    row["NMPrice"] = entity.NMPrice;//辅单位不含税单价
                    row["MDiscountPrice"] = entity.MDiscountPrice;//辅单位折后含税单价
                    row["NMDiscountPrice"] = entity.NMDiscountPrice;//辅单位折后不含税单价
                    row["MTaxPrice"] = entity.MTaxPrice;//辅单位税折后单价

                    row["NMTaxPrice"] = entity.NMTaxPrice;//辅单位不含税税折后单价
                    row["FloatUID"] = entity.FloatUID;//浮动单位ID
                    row["FloatUnitRate"] = entity.FloatUnitRate;//浮动单位转换率
                    row["FloatUnitMsg"] = entity.FloatUnitMsg;//浮动单位转换公式说明

                    row["FloatQty"] = entity.FloatQty;//浮动单位数量
                    row["ItemID"] = entity.ItemID; //商品ID
                    row["GoodsCostPrice"] = entity.GoodsCostPrice;//商品成本价
                    row["GoodsCostOrder"] = entity.GoodsCostOrder; 

                    row["GoodsNumber"] = entity.GoodsNumber;
                    row["ProduceDate"] = entity.ProduceDate;//生产日期
                    row["ValidDate"] = entity.ValidDate;    //有效日期
                    row["IsGift"] = entity.IsGift;

                    row["CargoID"] = entity.CargoID; //货位ID
                    row["PriceSource"] = entity.PriceSource;
                    row["ShowOrder"] = entity.__RowIndex; //原始行号
                    row["FromCombineIndex"] = entity.FromCombineIndex;

                    // FromCombinePID appears only in the pre-combination set, next to
                    // FromCombineIndex, which both sets carry.
                    row["FromCombinePID"] = entity.FromCombinePID;
                    row["ReachDate"] = string.IsNullOrEmpty(entity.ReachDate) ? (object)null : entity.ReachDate;
                    row["PriceDetailID"] = entity.PriceDetailID;
                    row["PriceRuleID"] = entity.PriceRuleID;

                    //往下赋值
                    dt.Rows.Add(row);
                }
            }

            // The table is returned unsent; BillDetailDTSave passes it to the matching procedure.
            return dt;
        }

        /// <summary>
        /// 处理虚拟库存的订货量
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        private void BillDealOrderQTY(long billnumberid, int billtype)
        {
            // Order quantities are adjusted only when virtual stock is enabled. The procedure
            // receives "+" as its effect flag for this bill. This runs after the details are
            // saved, so the procedure can read the rows just written.
            if (UserConfigSetting.isVirtualStock)
            {
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@BillNumberID", billnumberid);
                sqlParams.Add("@BillType", billtype);
                sqlParams.Add("@EffectFlag", "+");
                this.IDbContext.Execute("GP_Deal_OrderQTY", sqlParams, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
        }
        /// <summary>
        /// Decides whether to auto-create a linked receipt or payment bill, and creates it through
        /// GP_OrderBill_CreateBill. The result starts as WithError with an empty message, and each
        /// early return keeps that state. Save calls it with the combination type, but the sale and
        /// buy-order types are also handled here.
        /// </summary>
        public BillHandleResult BuyOrSaleCreateOrder(long billnumberid, int billtype)
        {
            BillHandleResult returnvalue = new BillHandleResult();
            returnvalue.Type = MsgType.WithError;
            string description = "";


            int returnValue = 0;
            string returnBillcode = "";

            #region 联动单据判断
            // The query runs inside the open transaction, so it sees the index row just saved. A
            // bill whose Deposit is zero, or with no index row, returns at once with no message.
            var returnValueStr = this.IDbContext.QueryFirstOrDefault("SELECT BillNumberID FROM dbo.Bill_OrderIndex WHERE BillNumberID=@BillNumberID And Deposit<>0", new { BillNumberID = billnumberid }, this.IDbContext.Transaction);
            if (returnValueStr == null)
            {
                return returnvalue;
            }

            // Each bill type has its own auto-create setting. When the setting for the passed type
            // is off, nothing is created and no message is given.
            if (billtype == (int)BillType.COMBINATION_ORDERBILL_VCHTYPE && !UserConfigSetting.AllowAutoCreatCombin)
            {
                return returnvalue;
            }
            if (billtype == (int)BillType.SALE_VCHTYPE && !UserConfigSetting.AllowAutoCreatSale)
            {
                return returnvalue;
            }
            if (billtype == (int)BillType.BUYORDER_VCHTYPE && !UserConfigSetting.AllowAutoCreatBuy)
            {
                return returnvalue;
            }

            // For buy orders, AllowAutoCreatBuyItem 0 selects a payment bill, which needs
            // LIMIT_PAY_BILL. Any other value selects a prepayment bill, which needs
            // LIMIT_PREPAY_BILL. A missing right returns WithError with a message that starts with
            // a newline, so Save can append it to its success text.
            if ((int)billtype == (int)BillType.BUYORDER_VCHTYPE)
            {
                description = UserConfigSetting.AllowAutoCreatBuyItem == 0 ? "付款单" : "预付款单";
                if (UserConfigSetting.AllowAutoCreatBuyItem == 0 && !LimitSetting.LIMIT_PAY_BILL)
                {
                    returnvalue.Message = "\n因没有付款单录入权限，无法自动生单";
                    return returnvalue;
                }
                if (UserConfigSetting.AllowAutoCreatBuyItem != 0 && !LimitSetting.LIMIT_PREPAY_BILL)
                {

                    returnvalue.Message = "\n因没有预付款单录入权限，无法自动生单！";
                    return returnvalue;
                }

            }
            else if ((int)billtype == (int)BillType.SALE_VCHTYPE)
            {
                // Sale bills follow the same pattern with receipt bills. AllowAutoCreatSaleItem 0
                // needs LIMIT_GATHERING_BILL; any other value needs LIMIT_PREGATHER_BILL.
                description = UserConfigSetting.AllowAutoCreatSaleItem == 0 ? "收款单" : "预收款单";
                if (UserConfigSetting.AllowAutoCreatSaleItem == 0 && !LimitSetting.LIMIT_GATHERING_BILL)
                {
                    returnvalue.Message = "\n因没有收款单录入权限，无法自动生单！";
                    return returnvalue;
                }
                if (UserConfigSetting.AllowAutoCreatSaleItem != 0 && !LimitSetting.LIMIT_PREGATHER_BILL)
                {
                    returnvalue.Message = "\n因没有预收款单录入权限，无法自动生单！";
                    return returnvalue;
                }

            }
            else if ((int)billtype == (int)BillType.COMBINATION_ORDERBILL_VCHTYPE)
            {
                // Combination order bills use the receipt pattern too, switched by their own
                // AllowAutoCreatCombinItem setting against the same two receipt rights.
                description = UserConfigSetting.AllowAutoCreatCombinItem == 0 ? "收款单" : "预收款单";
                if (UserConfigSetting.AllowAutoCreatCombinItem == 0 && !LimitSetting.LIMIT_GATHERING_BILL)
                {
                    returnvalue.Message = "\n因没有收款单录入权限，无法自动生单！";
                    return returnvalue;
                }
                if (UserConfigSetting.AllowAutoCreatCombinItem != 0 && !LimitSetting.LIMIT_PREGATHER_BILL)
                {
                    returnvalue.Message = "\n因没有预收款单录入权限，无法自动生单！";
                    return returnvalue;
                }

            }
            #endregion
            // intReturnID and strReturnBillCode are output parameters. They are read back after
            // the call and decide both the result type and the message.
            SqlDbParameters sqlParams = new SqlDbParameters();
            sqlParams.Add("@nBillID", billnumberid);
            sqlParams.Add("@nBillType", billtype);
            sqlParams.Add("@intReturnID", returnValue, DbType.Int32, ParameterDirection.Output);
            sqlParams.Add("@strReturnBillCode", "", DbType.String, ParameterDirection.Output);
            sqlParams.Add("@OperatorID", SessionManager.EID);
            // reslut is the value Execute returns for the procedure call, and it alone decides
            // success. The output parameters are read afterwards either way.
            int reslut = this.IDbContext.Execute("GP_OrderBill_CreateBill", sqlParams, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
            returnBillcode = sqlParams.Get<string>("strReturnBillCode");
            returnValue = sqlParams.Get<int>("intReturnID");

            // A positive value counts as success, and the returned bill code goes to MetaData,
            // which Save adds to its message.
            if (reslut > 0)
            {
                returnvalue.Type = MsgType.WithOk;
                returnvalue.MetaData = returnBillcode;
            }
            else
            {
                returnvalue.Type = MsgType.WithError;
                // On failure, a returned id of 1 gives "生成单据:" plus the code. Any other id gives
                // the chosen bill kind plus the code, for example "收款单" followed by whatever code
                // the procedure returned.
                if (returnValue == 1)
                {
                    returnvalue.Message = "生成单据:" + returnBillcode;
                }
                else
                {
                    returnvalue.Message = description + returnBillcode;
                }
            }
            // BillNumberid is set on every path that reaches the procedure call. The early returns
            // above leave it unset.
            returnvalue.BillNumberid = billnumberid;
            return returnvalue;
        }


    }
}
