/*
 * Writes a sales send bill and optionally posts it, inside one database transaction per call. Save
 * and Pass each open a fresh context, begin a transaction, store the entity in an instance
 * property and run the private core steps. A BillHandleResultException is rolled back and returned
 * as the result, and any other exception is rolled back and rethrown. Saving validates the bill,
 * then inserts or updates the header, then sends all detail rows and serials in one
 * stored-procedure call, then adjusts quantities. Posting runs the posting procedure. The core
 * methods read the context and entity from properties rather than parameters, so they only work
 * inside Save or Pass after those are set.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain
{
    /// <summary>
    /// Holds per-call state in its properties (context, entity, helper, validator), which Save and
    /// Pass reassign on every call.
    /// </summary>
    public class WtSendBillDomainService : IWtSendBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Used only on the header and detail failure paths, to record the original exception
        /// before it is replaced by a generic bill error.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Reassigned by the using block in Save or Pass and disposed when that block ends; every
        /// stored-procedure call passes its Transaction so the steps commit or roll back together.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill being processed. BillIndexSave writes the new BillNumberId back into it, and
        /// the details, serials, seed and returned result then read that id.
        /// </summary>
        protected WtSendBillEntity WtSendBillEntity { get; set; }
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Rebuilt around the current context at the start of SaveCore and PassCore, so it never
        /// carries a context from an earlier call.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        protected IWtSendBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Only the factory is injected; the context, entity, helper and validator are created per
        /// call.
        /// </summary>
        public WtSendBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }
        public BillHandleResult Save(WtSendBillEntity entity)
        {
            // A null entity is rejected before any context or transaction is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The using block disposes the context on every exit path, including the early return
            // of an error result.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // Must be set before SaveCore, which reads the entity only through this
                    // property.
                    this.WtSendBillEntity = entity;
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Validation and procedure failures arrive as BillHandleResultException; after
                    // the rollback the caller receives them as a returned result, not as an
                    // exception.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure still rolls back the transaction before it propagates to
                    // the caller.
                    IDbContext.Rollback();
                    throw ex;
                }

                // For a new bill this id is the one assigned by the header insert, not the -1 the
                // caller sent in.
                return new BillHandleResult()
                {
                    BillNumberid = this.WtSendBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！",
                };
            }
        }

        /// <summary>
        /// Posts a bill, first saving it in the same transaction when either limit setting is on. A
        /// failed post therefore also undoes that save.
        /// </summary>
        public BillHandleResult Pass(WtSendBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    this.WtSendBillEntity = entity;
                    // When both settings are off, the bill is posted as it already exists in the
                    // database and the caller's edits are not written.
                    if (LimitSetting.LIMIT_COMMISSION_SALE_SEND_BILL || LimitSetting.LIMIT_COMMISSION_SALE_SEND_MODIFY)
                    {
                        SaveCore();
                    }
                    PassCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw ex;
                }
                return new BillHandleResult()
                {
                    BillNumberid = this.WtSendBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！",
                };
            }
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        private void SaveCore()
        {
            // The order matters: validate, write the header (which assigns the id), write the
            // details that carry that id, then adjust quantities and maybe save the code seed.
            this.BaseUtil = new BaseDomainService(IDbContext);
            this.Validator = new WtSendBillDomainValidator(IDbContext, WtSendBillEntity);
            this.Validator.ProcessValidation(true, false);

            // A new bill has BillNumberId -1 until the header insert returns its id, so the
            // details must come after this call or they would be stamped with -1.
            BillIndexSave();
            BillDetailDTSave();

            // Runs after the detail rows exist, using the id that is now final.
            this.BaseUtil.BillDealQTY(WtSendBillEntity.IsIni, WtSendBillEntity.BillNumberId, WtSendBillEntity.BillType);

            // With setting "0" the code seed is saved at save time; PassCore saves it only for
            // "2", so for any other value neither method saves it.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(WtSendBillEntity.BillNumberId, WtSendBillEntity.BillDate, WtSendBillEntity.BillType, WtSendBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 过账单据
        /// </summary>
        private void PassCore()
        {
            // Builds a fresh validator over the current entity, which SaveCore may just have given
            // a new id.
            this.Validator = new WtSendBillDomainValidator(IDbContext, WtSendBillEntity);
            this.Validator.PassProcessValidation();

            this.BaseUtil = new BaseDomainService(IDbContext);
            // Zero by default. The catch below raises an error, so a failed call never reaches the
            // negative-return check with this default.
            int intRes = 0;
            string strMsg = string.Empty;

            try
            {
                var parameters = new SqlDbParameters();
                // The poster is the session user, not a field of the entity.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", WtSendBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)WtSendBillEntity.BillType);
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // Runs inside the caller's transaction, so a later rollback in Pass also undoes
                // the posting.
                IDbContext.Execute("GP_Post_Sale", parameters, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);

                intRes = parameters.Get<int>("@intReturn");
                strMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call becomes a PassError bill exception, which
                // Pass then returns as its result.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A negative return means the post failed. The procedure's own message is used when it
            // sent one; otherwise a generic message carries the code, e.g. -3 gives a message
            // ending in 【-3】.
            if (intRes < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intRes));
            }
            // Setting "2" defers saving the code seed to posting, after the post has succeeded.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(WtSendBillEntity.BillNumberId, WtSendBillEntity.BillDate, WtSendBillEntity.BillType, WtSendBillEntity.BillCode);
            }
        }
        /// <summary>
        /// 保存单据头
        /// </summary>
        private void BillIndexSave()
        {
            // BillNumberId -1 marks a bill that has no header yet, so it is inserted; any other
            // value updates the existing header.
            if (WtSendBillEntity.BillNumberId == -1)
            {
                int intRes = 0;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", WtSendBillEntity.BillDate);
                    parameters.Add("@BillCode", WtSendBillEntity.BillCode);
                    parameters.Add("@BillType", WtSendBillEntity.BillType);
                    parameters.Add("@Comment", WtSendBillEntity.Comment);
                    parameters.Add("@BID", WtSendBillEntity.BID);
                    parameters.Add("@EID", WtSendBillEntity.EID);
                    parameters.Add("@KOutID", WtSendBillEntity.KOutID);
                    parameters.Add("@DID", WtSendBillEntity.DID);
                    parameters.Add("@SID", WtSendBillEntity.SID);
                    parameters.Add("@DealBID", WtSendBillEntity.DealBID);
                    parameters.Add("@CID", WtSendBillEntity.CID);
                    parameters.Add("@Rate", WtSendBillEntity.Rate);
                    parameters.Add("@Maker", WtSendBillEntity.Maker);
                    parameters.Add("@TotalMoney", WtSendBillEntity.TotalMoney);
                    parameters.Add("@ntotalmoney", WtSendBillEntity.NTotalMoney);
                    parameters.Add("@TotalInMoney", WtSendBillEntity.TotalInMoney);
                    parameters.Add("@ntotalinmoney", WtSendBillEntity.NTotalInMoney);
                    parameters.Add("@preferencemoney", WtSendBillEntity.PreferenceMoney);
                    parameters.Add("@npreferencemoney", WtSendBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalQty", WtSendBillEntity.TotalQty);
                    parameters.Add("@Discount", WtSendBillEntity.Discount);
                    parameters.Add("@Tax", WtSendBillEntity.Tax);
                    parameters.Add("@Period", WtSendBillEntity.Period);
                    parameters.Add("@Explain", WtSendBillEntity.Explain);
                    // New headers are always inserted as drafts, whatever entity.Draft holds; the
                    // detail rows still take entity.Draft.
                    parameters.Add("@Draft", true);
                    parameters.Add("@IfAudit", WtSendBillEntity.IfAudit);
                    parameters.Add("@FromBillNumberID", WtSendBillEntity.FromBillNumberID);
                    parameters.Add("@FromBillType", WtSendBillEntity.FromBillType);
                    parameters.Add("@ATID", WtSendBillEntity.ATID);
                    parameters.Add("@importtype", WtSendBillEntity.ImportType);
                    parameters.Add("@DiscountMoney", WtSendBillEntity.DiscountMoney);
                    parameters.Add("@NDiscountMoney", WtSendBillEntity.NDiscountMoney);
                    parameters.Add("@ServiceDiscountMoney", WtSendBillEntity.ServiceDiscountMoney);
                    parameters.Add("@NServiceDiscountMoney", WtSendBillEntity.NServiceDiscountMoney);
                    parameters.Add("@TaxMoney", WtSendBillEntity.TaxMoney);
                    parameters.Add("@NTaxMoney", WtSendBillEntity.NTaxMoney);
                    // Receives the new header id, or a negative value on failure.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertSaleIndex", parameters, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);

                    intRes = parameters.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // The original exception is logged, then replaced by a fixed user message.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // Only negative values are rejected here, so a return of 0 passes and becomes the
                // bill's id.
                if (intRes < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intRes));
                }
                // From here on the details, serials, seed and returned result all use this id
                // instead of -1.
                this.WtSendBillEntity.BillNumberId = intRes;
            }
            else
            {
                // The update sends the session user as reviser instead of a maker. Unlike the
                // insert, it also sends isini and PrePriceNum and sends no Draft flag.
                int intRes = 0;
                string strMsg = string.Empty;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", WtSendBillEntity.BillNumberId);
                    parameters.Add("@BillDate", WtSendBillEntity.BillDate);
                    parameters.Add("@BillCode", WtSendBillEntity.BillCode);
                    parameters.Add("@BillType", WtSendBillEntity.BillType);
                    parameters.Add("@Comment", WtSendBillEntity.Comment);
                    parameters.Add("@BID", WtSendBillEntity.BID);
                    parameters.Add("@EID", WtSendBillEntity.EID);
                    parameters.Add("@KOutID", WtSendBillEntity.KOutID);
                    parameters.Add("@DID", WtSendBillEntity.DID);
                    parameters.Add("@SID", WtSendBillEntity.SID);
                    parameters.Add("@DealBID", WtSendBillEntity.DealBID);
                    parameters.Add("@CID", WtSendBillEntity.CID);
                    parameters.Add("@Rate", WtSendBillEntity.Rate);
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", WtSendBillEntity.TotalMoney);
                    parameters.Add("@ntotalmoney", WtSendBillEntity.NTotalMoney);
                    parameters.Add("@TotalInMoney", WtSendBillEntity.TotalInMoney);
                    parameters.Add("@ntotalinmoney", WtSendBillEntity.NTotalInMoney);
                    parameters.Add("@preferencemoney", WtSendBillEntity.PreferenceMoney);
                    parameters.Add("@npreferencemoney", WtSendBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalQty", WtSendBillEntity.TotalQty);
                    parameters.Add("@Discount", WtSendBillEntity.Discount);
                    parameters.Add("@Tax", WtSendBillEntity.Tax);
                    parameters.Add("@Period", WtSendBillEntity.Period);
                    parameters.Add("@Explain", WtSendBillEntity.Explain);
                    parameters.Add("@IfAudit", WtSendBillEntity.IfAudit);
                    parameters.Add("@FromBillNumberID", WtSendBillEntity.FromBillNumberID);
                    parameters.Add("@FromBillType", WtSendBillEntity.FromBillType);
                    parameters.Add("@isini", WtSendBillEntity.IsIni);
                    parameters.Add("@ATID", WtSendBillEntity.ATID);
                    parameters.Add("@importtype", WtSendBillEntity.ImportType);
                    parameters.Add("@DiscountMoney", WtSendBillEntity.DiscountMoney);
                    parameters.Add("@NDiscountMoney", WtSendBillEntity.NDiscountMoney);
                    parameters.Add("@ServiceDiscountMoney", WtSendBillEntity.ServiceDiscountMoney);
                    parameters.Add("@NServiceDiscountMoney", WtSendBillEntity.NServiceDiscountMoney);
                    parameters.Add("@TaxMoney", WtSendBillEntity.TaxMoney);
                    parameters.Add("@NTaxMoney", WtSendBillEntity.NTaxMoney);
                    parameters.Add("@PrePriceNum", WtSendBillEntity.PrePriceNum);
                    // Unlike the insert, the update reports failure through both a code and an
                    // optional message.
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateSaleIndex", parameters, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);

                    intRes = parameters.Get<int>("@intReturn");
                    strMsg = parameters.Get<string>("@strMsg");
                }
                catch (Exception ex)
                {
                    // The original exception is logged, then replaced by a fixed user message.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                if (intRes < 0)
                {
                    // As in posting, a negative return with an empty @strMsg raises a generic
                    // message with the code.
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！【{0}】", intRes));
                }
            }
        }
        /// <summary>
        /// Sends every detail line of the bill, together with its serials, to one stored procedure
        /// as two tables.
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names are both the columns of the @details table and the keys set on each row
            // below. A name set on a row but missing here would make that row assignment fail.
            var detailColumns = new[] {
                    "BillNumberId",
"BillType",
"PID",
"CostPrice",
"Remarks",
"OrderBillNumberID",
"OrderBillID",
"OrderBillType",
"ID",
"TeamNo",
"InputCostPrice",

"GoodsCostOrder",//成本排序
"OldBillID", //源单明细ID
"OldBillNumberID",//源单ID
"OldBillType",//源单类别
"BackQty",//已退数量

"IniCompleteQTY",//期初劳务成本完成数量
"IniCompleteTotal",//期初劳务完成金额
"IniNCompleteTotal",//期初劳务完成本位币金额

"CompleteQTY",//劳务成本完成数量
"CompleteTotal",//劳务完成金额
"NCompleteTotal",//劳务完成本位币金额



"GoodsNumber",//批号管理
"ProduceDate",//生产日期
"ValidDate",//有效期至

"GoodsCostPrice",//销售成本价

"GoodsCostTotal",//销售成本金额
"IsInputCostPrice",//是否标记入库成本
"BQTY",//考核Qty


"KID",//仓库ID
"SID",//供应商ID
"UID",//单位ID
"Qty",//数量
"Price",//单价
"NPrice",//本位币原币单价
"Total",//总价
"NTotal",//本位币原币金额
"Discount",//单品折扣
"DiscountPrice",//折扣后单价
"NDiscountPrice",//折扣后本位币原币单价
"DiscountTotal",//折扣后总价
"NDiscountTotal",//折扣后本位币原币金额
"Tax",//税率
"TaxPrice",//含税单价
"NTaxPrice",//本位币原币含税单价
"TaxTotal",//价税合计
"NTaxTotal",//本位币价税合计
"TaxMoney",//税额
"NTaxMoney",//本位币原币税额
"MUID",//核算单位
"IsBaseUnitID",//是否是基本单位
"MQty",//核算数量
"MUnitRate",//核算单位比率
"MUnitMsg",//核算单位比率说明
"MPrice",//核算单位单价
"NMPrice",//核算单位本位币原币
"MDiscountPrice",//核算折扣后单价
"NMDiscountPrice",//核算折扣本位币原币
"MTaxPrice",//核算含税单价
"NMTaxPrice",//含税本位币原币
"FloatUID",//浮动单位
"FloatUnitRate",//浮动单位比率
"FloatUnitMsg",//浮动单位显示
"FloatQty",//浮动数量
"CargoID",//货位ID
"ItemID",//排序
"InvoiceQty",//未开票数量
"InvoiceMoney",//未开票原币金额
"NInvoiceMoney",//未开票本位币金额

"ReferCostPrice",//参考成本价
"PriceStyle",//定价方式编号
"ShowOrder",//显示排序
"SentQty",//发出数量
"PickedQty",//并单数量
"InflowQty",//资金流数量
"InFactQty",//入库实发数量
"OutFactQty", //出库实发数量


"Draft", //是否为草稿
"IsIni",
"RedWord", //红蓝字
"PriceSource"

            };
            // Columns added by name alone are string columns, so every value below is stored in
            // the row as text.
            var detailTable = new DataTable();
            // Collects the serials of all lines so they can go in the same procedure call as the
            // lines.
            var serials = new List<SerialEntity>();
            foreach (var item in detailColumns)
            {
                detailTable.Columns.Add(item);
            }
            // An empty Details collection still reaches the procedure, with an empty table.
            foreach (var item in WtSendBillEntity.Details)
            {
                // Each line's serials are tagged with the bill id and the line's __RowIndex, the
                // same index later stored as ShowOrder, which ties serials to their line.
                BaseUtil.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2, WtSendBillEntity.BillNumberId, item.__RowIndex);

                var row = detailTable.NewRow();
                // The bill id, bill type, SID, Draft, IsIni and RedWord come from the header, so
                // all lines share the same values for them.
                row["BillNumberId"] = WtSendBillEntity.BillNumberId;
                row["BillType"] = WtSendBillEntity.BillType;
                row["PID"] = item.PID;
                row["CostPrice"] = item.CostPrice;
                row["Remarks"] = item.Remarks;
                row["OrderBillNumberID"] = item.OrderBillNumberID;
                row["OrderBillID"] = item.OrderBillID;
                row["OrderBillType"] = item.OrderBillType;
                row["ID"] = item.ID;
                row["TeamNo"] = item.TeamNo;
                row["InputCostPrice"] = item.InputCostPrice;

                row["GoodsCostOrder"] = item.GoodsCostOrder;//成本排序
                row["OldBillID"] = item.OldBillID;
                row["OldBillNumberID"] = item.OldBillNumberID;
                row["OldBillType"] = item.OldBillType;
                row["BackQty"] = item.BackQty;

                row["IniCompleteQTY"] = item.IniCompleteQTY;//期初劳务成本完成数量
                row["IniCompleteTotal"] = item.IniCompleteTotal;//期初劳务完成金额
                row["IniNCompleteTotal"] = item.IniNCompleteTotal;//期初劳务完成本位币金额

                row["CompleteQTY"] = item.CompleteQTY;//劳务成本完成数量
                row["CompleteTotal"] = item.CompleteTotal;//劳务完成金额
                row["NCompleteTotal"] = item.NCompleteTotal;//劳务完成本位币金额

                row["GoodsNumber"] = item.GoodsNumber;//批号管理
                row["ProduceDate"] = item.ProduceDate;//生产日期
                row["ValidDate"] = item.ValidDate;//有效期至

                row["GoodsCostPrice"] = item.GoodsCostPrice;//销售成本价

                row["GoodsCostTotal"] = item.GoodsCostTotal;//销售成本金额
                row["IsInputCostPrice"] = item.IsInputCostPrice;//是否标记入库成本
                row["BQTY"] = item.BQTY;//考核Qty

                row["KID"] = item.KID;
                // The supplier comes from the header, not from the line.
                row["SID"] = WtSendBillEntity.SID;
                row["UID"] = item.UID;
                row["Qty"] = item.Qty;
                row["Price"] = item.Price;
                row["NPrice"] = item.NPrice;
                row["Total"] = item.Total;
                row["NTotal"] = item.NTotal;
                row["Discount"] = item.Discount;
                row["DiscountPrice"] = item.DiscountPrice;
                row["NDiscountPrice"] = item.NDiscountPrice;
                row["DiscountTotal"] = item.DiscountTotal;
                row["NDiscountTotal"] = item.NDiscountTotal;
                row["Tax"] = item.Tax;
                row["TaxPrice"] = item.TaxPrice;
                row["NTaxPrice"] = item.NTaxPrice;
                row["TaxTotal"] = item.TaxTotal;
                row["NTaxTotal"] = item.NTaxTotal;
                row["TaxMoney"] = item.TaxMoney;
                row["NTaxMoney"] = item.NTaxMoney;
                row["MUID"] = item.MUID;
                // Flags whether the accounting unit is the line's own unit: MUID 5 with UID 5
                // gives 1, MUID 7 with UID 5 gives 0.
                row["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                row["MQty"] = item.MQty;
                row["MUnitRate"] = item.MUnitRate;
                row["MUnitMsg"] = item.MUnitMsg;
                row["MPrice"] = item.MPrice;
                row["NMPrice"] = item.NMPrice;
                row["MDiscountPrice"] = item.MDiscountPrice;
                row["NMDiscountPrice"] = item.NMDiscountPrice;
                row["MTaxPrice"] = item.MTaxPrice;
                row["NMTaxPrice"] = item.NMTaxPrice;
                row["FloatUID"] = item.FloatUID;
                row["FloatUnitRate"] = item.FloatUnitRate;
                row["FloatUnitMsg"] = item.FloatUnitMsg;
                row["FloatQty"] = item.FloatQty;
                row["CargoID"] = item.CargoID;
                row["ItemID"] = item.ItemID;
                row["InvoiceQty"] = item.InvoiceQty;
                row["InvoiceMoney"] = item.InvoiceMoney;
                row["NInvoiceMoney"] = item.NInvoiceMoney;
                row["ReferCostPrice"] = item.ReferCostPrice;
                row["PriceStyle"] = item.PriceStyle;
                // Display order is the line's __RowIndex rather than any stored order field.
                row["ShowOrder"] = item.__RowIndex;
                row["SentQty"] = item.SentQty;
                row["PickedQty"] = item.PickedQty;
                row["InflowQty"] = item.InflowQty;
                row["InFactQty"] = item.InFactQty;
                row["OutFactQty"] = item.OutFactQty;
                row["Draft"] = WtSendBillEntity.Draft;
                row["IsIni"] = WtSendBillEntity.IsIni;
                row["RedWord"] = WtSendBillEntity.RedWord;
                row["PriceSource"] = item.PriceSource;

                detailTable.Rows.Add(row);
            }
            try
            {
                var parameters = new SqlDbParameters();
                // Both tables go in a single call, so lines and serials are written within the
                // same transaction step.
                parameters.Add("@details", detailTable);
                parameters.Add("@Serials", serials.ToDataTable());
                IDbContext.Execute("Gp_InsertCommissionBillDT", parameters, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // The original exception is logged, then replaced by a fixed user message, which
                // Save or Pass returns as the result.
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
