/*
 * Saves and posts a sale send bill inside one database transaction. Save validates the entity,
 * inserts or updates its index row, and writes its detail rows and serials through stored
 * procedures; it then processes quantities and, depending on the bill-code setting, saves the code
 * seed. Pass may run that same save first and then calls the posting procedure. Both entry points
 * create the DbContext, store the entity in a property, and commit or roll back; the private steps
 * read that shared state, so they can only run inside Save or Pass. A new bill gets its id from
 * the index insert, and every later step uses that id.
 */
namespace TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain
{
    using Galbenia.Dependency;
    using Common.Domain;
    using AutoMapper;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using Validation;
    using TelriDor.Web.FrameWorks;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using CoreModules.Core.Common.Entities;

    /// <summary>
    /// Holds per-operation state in properties rather than passing it as arguments: DbContext, the
    /// entity, BaseUtil and Validator are set during Save or Pass and read by the private steps.
    /// </summary>
    public class WtSendBillDomainService : Galbenia.Dependency.ITransientDependency, IWtSendBillDomainService
    {

        /// <summary>
        /// Set by the using statement in Save and Pass and disposed when it ends; every
        /// stored-procedure call in this class runs on its Transaction.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being processed; BillIndexSave writes a newly assigned id back into it, so
        /// later steps and the success result see that number.
        /// </summary>
        protected WtSendBillEntity WtSendBillEntity { get; set; }

        /// <summary>
        /// Source of the per-call DbContext; Create is called with an empty string each time.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt in SaveCore and PassCore over the current DbContext, so each step uses a helper
        /// bound to the open transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        protected IWtSendBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to IocInstance.Log; used only where the index or detail writes fail, before the
        /// error is turned into a bill error.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        public WtSendBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(WtSendBillEntity entity)
        {
            // A null entity is rejected before any connection or transaction is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // The context is stored in a property so the private steps can reach it; the using
            // disposes it after commit, rollback or return.
            using (this.DbContext = this.DbContextFacotry.Create(""))
            {
                this.DbContext.BeginTransaction();
                try
                {
                    // Must be set before SaveCore, which reads the bill only through this
                    // property.
                    this.WtSendBillEntity = entity;
                    this.SaveCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Handled bill errors undo every write made so far, including a newly inserted
                    // index row, and their result is returned to the caller instead of being
                    // thrown.
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure is also rolled back, then rethrown to the caller.
                    this.DbContext.Rollback();
                    throw ex;
                }
                // Built after commit, so for a new bill BillNumberid is the id returned by the
                // index insert rather than the -1 that came in.
                return new BillHandleResult { BillNumberid = this.WtSendBillEntity.BillNumberId, Type = MsgType.Success, Message = "编号为：" + entity.BillCode + "的单据保存成功！" };
            }
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(WtSendBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            using (this.DbContext = this.DbContextFacotry.Create(""))
            {
                this.DbContext.BeginTransaction();
                try
                {
                    this.WtSendBillEntity = entity;
                    // When either commission limit setting is on, the bill is saved in the same
                    // transaction before posting, so the posting procedure sees the submitted data
                    // and a failure in either step rolls back both.
                    if (LimitSetting.LIMIT_COMMISSION_SALE_SEND_BILL || LimitSetting.LIMIT_COMMISSION_SALE_SEND_MODIFY)
                    {
                        SaveCore();
                    }
                    this.PassCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    this.DbContext.Rollback();
                    throw ex;
                }
                // Reports the bill code from the passed entity; BillNumberid reflects any id
                // assigned during the save step.
                return new BillHandleResult { BillNumberid = this.WtSendBillEntity.BillNumberId, Type = MsgType.Success, Message = "编号为：" + entity.BillCode + "的单据过账成功！" };
            }
        }

        private void SaveCore()
        {
            // BaseUtil and Validator are created here because they need the open DbContext from
            // Save or Pass.
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.Validator = new WtSendBillDomainValidator(this.DbContext, this.WtSendBillEntity);
            // Validation runs before any write this method makes.
            this.Validator.ProcessValidation();
            // Order matters: BillIndexSave may replace BillNumberId with a new id, and the detail
            // save, quantity processing and seed save all use that id.
            this.BillIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.BillDealQTY(this.WtSendBillEntity.IsIni, this.WtSendBillEntity.BillNumberId, this.WtSendBillEntity.BillType);
            // The code seed is saved here only when BillCodeCreateTime is "0"; PassCore does the
            // same when it is "2", and for other values neither step saves it.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.WtSendBillEntity.BillNumberId, this.WtSendBillEntity.BillDate, this.WtSendBillEntity.BillType, this.WtSendBillEntity.BillCode);
            }
        }

        private void PassCore()
        {
            // PassCore builds its own validator and BaseUtil, since in Pass it may run without
            // SaveCore having created them first.
            this.Validator = new WtSendBillDomainValidator(this.DbContext, this.WtSendBillEntity);
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.DbContext);
            int returnValue = 0;
            string msg = string.Empty;
            try
            {
                var parameters = new SqlDbParameters();
                // The poster is the session user, not the entity's Poster value.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", this.WtSendBillEntity.BillNumberId);
                // The enum is sent as its integer value.
                parameters.Add("@intBillType", (int)this.WtSendBillEntity.BillType);
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                this.DbContext.Execute("GP_Post_Sale", parameters, this.DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                returnValue = parameters.Get<Int32>("@intReturn");
                msg = parameters.Get<String>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call becomes a bill error of type Other
                // carrying the original exception.
                BillHandleResultException.ThrowError(true, ErrorType.Other, ex);
            }
            // A negative return signals failure: the procedure's message is used when present,
            // otherwise a generic message with the code, so -3 with an empty message gives one
            // ending in 【-3】.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnValue));
            }
            // Seed saving for the "2" setting happens only after a successful post.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(this.WtSendBillEntity.BillNumberId, this.WtSendBillEntity.BillDate, this.WtSendBillEntity.BillType, this.WtSendBillEntity.BillCode);
            }
        }

        private void BillIndexSave()
        {
            // -1 marks a bill that has no index row yet; any other id is updated in place.
            if (this.WtSendBillEntity.BillNumberId == -1)
            {
                //新建
                var intReturn = 0;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", this.WtSendBillEntity.BillDate);
                    parameters.Add("@BillCode", this.WtSendBillEntity.BillCode);
                    parameters.Add("@BillType", this.WtSendBillEntity.BillType);
                    parameters.Add("@Comment", this.WtSendBillEntity.Comment);
                    parameters.Add("@BID", this.WtSendBillEntity.BID);
                    parameters.Add("@EID", this.WtSendBillEntity.EID);
                    parameters.Add("@KOutID", this.WtSendBillEntity.KOutID);
                    parameters.Add("@DID", this.WtSendBillEntity.DID);
                    parameters.Add("@SID", this.WtSendBillEntity.SID);
                    parameters.Add("@DealBID", this.WtSendBillEntity.DealBID);
                    parameters.Add("@CID", this.WtSendBillEntity.CID);
                    parameters.Add("@Rate", this.WtSendBillEntity.Rate);
                    parameters.Add("@Maker", this.WtSendBillEntity.Maker);
                    parameters.Add("@TotalMoney", this.WtSendBillEntity.TotalMoney);
                    parameters.Add("@ntotalmoney", this.WtSendBillEntity.NTotalMoney);
                    parameters.Add("@TotalInMoney", this.WtSendBillEntity.TotalInMoney);
                    parameters.Add("@ntotalinmoney", this.WtSendBillEntity.NTotalInMoney);
                    parameters.Add("@preferencemoney", this.WtSendBillEntity.PreferenceMoney);
                    parameters.Add("@npreferencemoney", this.WtSendBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalQty", this.WtSendBillEntity.TotalQty);
                    parameters.Add("@Discount", this.WtSendBillEntity.Discount);
                    parameters.Add("@Tax", this.WtSendBillEntity.Tax);
                    parameters.Add("@Period", this.WtSendBillEntity.Period);
                    parameters.Add("@Explain", this.WtSendBillEntity.Explain);
                    // New bills are inserted as drafts whatever the entity's Draft flag says.
                    parameters.Add("@Draft", true);
                    parameters.Add("@IfAudit", this.WtSendBillEntity.IfAudit);
                    parameters.Add("@FromBillNumberID", this.WtSendBillEntity.FromBillNumberID);
                    parameters.Add("@FromBillType", this.WtSendBillEntity.FromBillType);
                    parameters.Add("@ATID", this.WtSendBillEntity.ATID);
                    parameters.Add("@importtype", this.WtSendBillEntity.ImportType);
                    parameters.Add("@DiscountMoney", this.WtSendBillEntity.DiscountMoney);
                    parameters.Add("@NDiscountMoney", this.WtSendBillEntity.NDiscountMoney);
                    parameters.Add("@ServiceDiscountMoney", this.WtSendBillEntity.ServiceDiscountMoney);
                    parameters.Add("@NServiceDiscountMoney", this.WtSendBillEntity.NServiceDiscountMoney);
                    parameters.Add("@TaxMoney", this.WtSendBillEntity.TaxMoney);
                    parameters.Add("@NTaxMoney", this.WtSendBillEntity.NTaxMoney);
                    // The procedure returns the new bill id here; zero or above is accepted.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.DbContext.Execute("Gp_InsertSaleIndex", parameters, this.DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                    intReturn = parameters.Get<Int32>("@returnValue");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    // The underlying exception is logged, and the caller gets a general message
                    // instead.
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                if (intReturn < 0)
                {
                    // A return of -2, for example, aborts the save with that code in the message,
                    // so no details are written for a bill without an index row.
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intReturn));
                }
                // From here on the entity carries the real id, say 1052, which the detail rows,
                // serials, quantity processing and code seed reuse.
                this.WtSendBillEntity.BillNumberId = intReturn;
            }
            else
            {
                var intReturn = 0;
                string msg = string.Empty;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", this.WtSendBillEntity.BillNumberId);
                    parameters.Add("@BillDate", this.WtSendBillEntity.BillDate);
                    parameters.Add("@BillCode", this.WtSendBillEntity.BillCode);
                    parameters.Add("@BillType", this.WtSendBillEntity.BillType);
                    parameters.Add("@Comment", this.WtSendBillEntity.Comment);
                    parameters.Add("@BID", this.WtSendBillEntity.BID);
                    parameters.Add("@EID", this.WtSendBillEntity.EID);
                    parameters.Add("@KOutID", this.WtSendBillEntity.KOutID);
                    parameters.Add("@DID", this.WtSendBillEntity.DID);
                    parameters.Add("@SID", this.WtSendBillEntity.SID);
                    parameters.Add("@DealBID", this.WtSendBillEntity.DealBID);
                    parameters.Add("@CID", this.WtSendBillEntity.CID);
                    parameters.Add("@Rate", this.WtSendBillEntity.Rate);
                    // The reviser comes from the session user, not from the entity's Reviser.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", this.WtSendBillEntity.TotalMoney);
                    parameters.Add("@ntotalmoney", this.WtSendBillEntity.NTotalMoney);
                    parameters.Add("@TotalInMoney", this.WtSendBillEntity.TotalInMoney);
                    parameters.Add("@ntotalinmoney", this.WtSendBillEntity.NTotalInMoney);
                    parameters.Add("@preferencemoney", this.WtSendBillEntity.PreferenceMoney);
                    parameters.Add("@npreferencemoney", this.WtSendBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalQty", this.WtSendBillEntity.TotalQty);
                    parameters.Add("@Discount", this.WtSendBillEntity.Discount);
                    parameters.Add("@Tax", this.WtSendBillEntity.Tax);
                    parameters.Add("@Period", this.WtSendBillEntity.Period);
                    parameters.Add("@Explain", this.WtSendBillEntity.Explain);
                    parameters.Add("@IfAudit", this.WtSendBillEntity.IfAudit);
                    parameters.Add("@FromBillNumberID", this.WtSendBillEntity.FromBillNumberID);
                    parameters.Add("@FromBillType", this.WtSendBillEntity.FromBillType);
                    // Unlike the insert, the update also sends IsIni and PrePriceNum and reads
                    // back a message along with the code.
                    parameters.Add("@isini", this.WtSendBillEntity.IsIni);
                    parameters.Add("@ATID", this.WtSendBillEntity.ATID);
                    parameters.Add("@importtype", this.WtSendBillEntity.ImportType);
                    parameters.Add("@DiscountMoney", this.WtSendBillEntity.DiscountMoney);
                    parameters.Add("@NDiscountMoney", this.WtSendBillEntity.NDiscountMoney);
                    parameters.Add("@ServiceDiscountMoney", this.WtSendBillEntity.ServiceDiscountMoney);
                    parameters.Add("@NServiceDiscountMoney", this.WtSendBillEntity.NServiceDiscountMoney);
                    parameters.Add("@TaxMoney", this.WtSendBillEntity.TaxMoney);
                    parameters.Add("@NTaxMoney", this.WtSendBillEntity.NTaxMoney);
                    parameters.Add("@PrePriceNum", this.WtSendBillEntity.PrePriceNum);
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    this.DbContext.Execute("Gp_UpdateSaleIndex", parameters, this.DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                    intReturn = parameters.Get<Int32>("@intReturn");
                    msg = parameters.Get<String>("@strMsg");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // If the procedure returns a negative code with an empty message, a generic error
                // with the code is raised instead.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！【{0}】", intReturn));
                }
            }
        }

        private void BillDetailDTSave()
        {
            // Column names for the detail table; each name assigned through row[...] below must
            // appear here, because DataRow throws ArgumentException for an unknown column, so the
            // list and the assignments must change together.
            var propertys = new string[] {"BillNumberId","BillType","PID","CostPrice","Remarks",
                                      "OrderBillNumberID","OrderBillID","OrderBillType","ID","TeamNo",
                                      "InputCostPrice","GoodsCostOrder","OldBillID","OldBillNumberID","OldBillType",
                                      "BackQty","IniCompleteQTY","IniCompleteTotal","IniNCompleteTotal","CompleteQTY",
                                      "CompleteTotal","NCompleteTotal","GoodsNumber","ProduceDate","ValidDate",
                                      "GoodsCostPrice","GoodsCostTotal","IsInputCostPrice","BQTY","KID",
                                      "SID","UID","Qty", "Price", "NPrice",
                                       "Total","NTotal","Discount","DiscountPrice", "NDiscountPrice",
                                       "DiscountTotal","NDiscountTotal","Tax", "TaxPrice", "NTaxPrice" ,
                                         "TaxTotal", "NTaxTotal","TaxMoney", "NTaxMoney", "MUID",
                                       "IsBaseUnitID","MQty","MUnitRate","MUnitMsg","MPrice",
                                       "NMPrice","MDiscountPrice","NMDiscountPrice","MTaxPrice","NMTaxPrice",
                                       "FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","CargoID",
                                       "ItemID","InvoiceQty","InvoiceMoney","NInvoiceMoney","ReferCostPrice",
                                       "PriceStyle","ShowOrder","SentQty","PickedQty","InflowQty",
                                       "InFactQty","OutFactQty",
                                       "Draft","IsIni","RedWord",
                                       "PriceSource"
                                      };
            // Display order starts at 1 and advances once per detail.
            int order = 1;
            var table = new System.Data.DataTable();
            // Serials of all details are collected here and sent alongside the detail table in one
            // call.
            var serialList = new List<SerialEntity>();
            foreach (var item in propertys)
            {
                table.Columns.Add(item);
            }
            // If Details is null this loop throws outside the try below, so the error reaches Save
            // or Pass as a general exception and is rolled back and rethrown; an empty list sends
            // a table with no rows.
            foreach (var item in this.WtSendBillEntity.Details)
            {
                // Called with the current order before it is incremented below, so a detail's
                // serials share its ShowOrder; the first detail uses 1 for both.
                this.BaseUtil.AppendSerialToTable(serialList, item.Serial, item.Remarks1, item.Remarks2, this.WtSendBillEntity.BillNumberId, order);
                var row = table.NewRow();
                // Bill id, type, SID, Draft, IsIni and RedWord come from the header, so every row
                // carries the same values.
                row["BillNumberId"] = this.WtSendBillEntity.BillNumberId;
                row["BillType"] = this.WtSendBillEntity.BillType;
                row["PID"] = item.PID;
                row["CostPrice"] = item.CostPrice;
                row["Remarks"] = item.Remarks;
                row["OrderBillNumberID"] = item.OrderBillNumberID;
                row["OrderBillID"] = item.OrderBillID;
                row["OrderBillType"] = item.OrderBillType;
                row["ID"] = item.ID;
                row["TeamNo"] = item.TeamNo;
                row["InputCostPrice"] = item.InputCostPrice;
                row["GoodsCostOrder"] = item.GoodsCostOrder;
                row["OldBillID"] = item.OldBillID;
                row["OldBillNumberID"] = item.OldBillNumberID;
                row["OldBillType"] = item.OldBillType;
                row["BackQty"] = item.BackQty;
                row["IniCompleteQTY"] = item.IniCompleteQTY;
                row["IniCompleteTotal"] = item.IniCompleteTotal;
                row["IniNCompleteTotal"] = item.IniNCompleteTotal;
                row["CompleteQTY"] = item.CompleteQTY;
                row["CompleteTotal"] = item.CompleteTotal;
                row["NCompleteTotal"] = item.NCompleteTotal;
                row["GoodsNumber"] = item.GoodsNumber;
                row["ProduceDate"] = item.ProduceDate;
                row["ValidDate"] = item.ValidDate;
                row["GoodsCostPrice"] = item.GoodsCostPrice;
                row["GoodsCostTotal"] = item.GoodsCostTotal;
                row["IsInputCostPrice"] = item.IsInputCostPrice;
                row["BQTY"] = item.BQTY;
                row["KID"] = item.KID;
                row["SID"] = this.WtSendBillEntity.SID;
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
                // 1 when the detail's MUID equals its UID: both 3 gives 1, while MUID 5 with UID 3
                // gives 0.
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
                // Post-increment: this row gets the current order, the next row one more.
                row["ShowOrder"] = order++;
                row["SentQty"] = item.SentQty;
                row["PickedQty"] = item.PickedQty;
                row["InflowQty"] = item.InflowQty;
                row["InFactQty"] = item.InFactQty;
                row["OutFactQty"] = item.OutFactQty;
                row["Draft"] = this.WtSendBillEntity.Draft;
                row["IsIni"] = this.WtSendBillEntity.IsIni;
                row["RedWord"] = this.WtSendBillEntity.RedWord;
                row["PriceSource"] = item.PriceSource;
                table.Rows.Add(row);
            }
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", table);
                // Both tables go to one procedure in the bill transaction, so details and serials
                // are stored or rolled back together.
                parameters.Add("@Serials", serialList.ToDataTable());
                this.DbContext.Execute("Gp_InsertCommissionBillDT", parameters, this.DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                // The logged exception is replaced by a general message for the caller.
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
