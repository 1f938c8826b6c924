/*
 * Saves and loads purchase invoice bills through stored procedures. Save opens a context, starts a
 * transaction and hands the entity to SaveCore. SaveCore validates the bill, inserts or updates
 * the header, inserts the detail rows, saves custom columns and, depending on configuration, the
 * code seed. The header must be written before the details, because a new bill gets its
 * BillNumberID from the header insert and every detail row carries that ID. Failures raised as
 * BillHandleResultException are rolled back and returned as results; any other exception is rolled
 * back and rethrown. LoadBill reads a bill's header and lines with two query procedures and no
 * transaction.
 */
using System;

namespace TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain
{
    using TelriDor.DbConnection;
    using TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Validation;
    using TelriDor.Web.CoreModules.Core.Common.Domain;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Models;
    using Galbenia.Dependency;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using TelriDor.Web.Config;

    /// <summary>
    /// The context, entity, helper and validator properties hold the state of the Save call in
    /// progress, so calls on one instance must not overlap.
    /// </summary>
    public class BuyInvoiceBillDomainService : IBuyInvoiceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Save sets this to the context it opens, and SaveCore, BillIndexSave and BillDetailDTSave
        /// all read it from here.
        /// </summary>
        protected TelriDor.DbConnection.DbContext DbContext { get; set; }
        /// <summary>
        /// The bill being saved. BillIndexSave writes a new BillNumberID back into it, and Save
        /// reads that ID for its result.
        /// </summary>
        protected BuyInvoiceBillEntity BuyInvoiceBillEntity { get; set; }
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Defaults to the shared log from IocInstance. The helpers log the original exception here
        /// before replacing it with a fixed bill message.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// BaseUtil and Validator are rebuilt by SaveCore on each save so that they work on that
        /// save's context.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        protected IBuyInvoiceBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Only the context factory is injected; Save and LoadBill each create their own context
        /// from it.
        /// </summary>
        public BuyInvoiceBillDomainService(TelriDor.DbConnection.IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Returns a result instead of throwing for failures raised as BillHandleResultException.
        /// On success the result carries the bill's ID, which for a new bill is the one assigned by
        /// the header insert.
        /// </summary>
        public BillHandleResult Save(BuyInvoiceBillEntity entity)
        {
            // A null entity stops here with a NullReferenceException, before any context or
            // transaction exists.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The new context goes into the property as well as the local so the helpers can reach
            // it; the using block disposes it after commit or rollback.
            using (TelriDor.DbConnection.DbContext dbContext = this.DbContext = this.DbContextFacotry.Create(""))
            {
                // The header and detail procedures run under DbContext.Transaction, so a later
                // failure also undoes an earlier header write.
                DbContext.BeginTransaction();
                try
                {
                    // Stored before SaveCore runs because the helpers read the bill from this
                    // property rather than from a parameter.
                    this.BuyInvoiceBillEntity = entity;
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Header and detail failures reported through BillHandleResultException land
                    // here; the rollback undoes anything written before the handle result is
                    // returned.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other exception, such as a NullReferenceException from a null Details
                    // list, is rolled back and rethrown unchanged.
                    DbContext.Rollback();
                    throw;
                }
                // Reached only after Commit, since both catch blocks leave the method. An input
                // BillNumberID of 0 is reported here as the ID the insert procedure returned.
                return new BillHandleResult { BillNumberid = this.BuyInvoiceBillEntity.BillNumberID, Type = MsgType.Info, Message = "编号为：" + entity.BillCode + "的单据保存成功！" };
            }
        }

        /// <summary>
        /// Throws MessageException when the header query returns no row, so the caller never
        /// receives null.
        /// </summary>
        public BuyInvoiceBillOutputEntity LoadBill(long billNumberID)
        {
            BuyInvoiceBillOutputEntity model = new BuyInvoiceBillOutputEntity();
            using (var conn = this.DbContextFacotry.Create(""))
            {
                SqlDbParameters parames = new SqlDbParameters();
                parames.Add("@billNumberID", billNumberID);
                // The same parameter set, with the bill type fixed to BuyInvoice, feeds both the
                // header and the detail procedure.
                parames.Add("@BillType", BillType.BuyInvoice);
                model = conn.Query<BuyInvoiceBillOutputEntity>("[Web_Stat_InvoiceIndexQuery]", parames, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // Only the first header row is used; with none, the call ends before details are
                // queried.
                if (model == null)
                {
                    throw new TelriDor.MessageException("单据不存在");
                }
                // This list replaces the empty Details list the model starts with, keeping the
                // order the procedure returns.
                List<BuyInvoiceBillDetailOutputEntity> detailList = conn.Query<BuyInvoiceBillDetailOutputEntity>("[Web_Stat_InvoiceBillDetailQuery]", parames, null, true, null, CommandType.StoredProcedure).ToList();
                model.Details = detailList;
            }
            return model;
        }

        /// <summary>
        /// The order matters. Validation sees the entity before anything is written, and the header
        /// save fills in BillNumberID. Only then are the detail rows, custom columns and seed
        /// written against that ID.
        /// </summary>
        private void SaveCore()
        {
            BaseUtil = new BaseDomainService(this.DbContext);
            Validator = new BuyInvoiceBillDomainValidator(this.DbContext, this.BuyInvoiceBillEntity);
            Validator.ProcessValidation();

            // For a new bill this assigns the BillNumberID that every following step reads.
            BillIndexSave();
            BillDetailDTSave();

            BaseUtil.CustomColumnsSave(this.BuyInvoiceBillEntity.BillNumberID, (int)this.BuyInvoiceBillEntity.BillType, this.BuyInvoiceBillEntity.UserDefineIndex, this.BuyInvoiceBillEntity.UserDefineDetail);

            // The code seed is saved only when the BillCodeCreateTime setting is the string "0";
            // any other value skips it.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(this.BuyInvoiceBillEntity.BillNumberID, this.BuyInvoiceBillEntity.BillDate, this.BuyInvoiceBillEntity.BillType, this.BuyInvoiceBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Chooses between insert and update by BillNumberID: zero or negative means a new bill,
        /// and anything above zero updates the existing header.
        /// </summary>
        private void BillIndexSave()
        {
            if (this.BuyInvoiceBillEntity.BillNumberID <= 0)
            {
                int returnValue = 0;
                try
                {
                    SqlDbParameters parames = new SqlDbParameters();
                    parames.Add("@BillDate", this.BuyInvoiceBillEntity.BillDate);
                    parames.Add("@BillCode", this.BuyInvoiceBillEntity.BillCode);
                    parames.Add("@BillType", this.BuyInvoiceBillEntity.BillType);
                    parames.Add("@InvoiceType", this.BuyInvoiceBillEntity.InvoiceType);
                    parames.Add("@InvoiceCode", this.BuyInvoiceBillEntity.InvoiceCode);
                    parames.Add("@Comment", this.BuyInvoiceBillEntity.Comment);
                    parames.Add("@Explain", this.BuyInvoiceBillEntity.Explain);
                    parames.Add("@BID", this.BuyInvoiceBillEntity.BID);
                    parames.Add("@EID", this.BuyInvoiceBillEntity.EID);
                    parames.Add("@DID", this.BuyInvoiceBillEntity.DID);
                    parames.Add("@SID", this.BuyInvoiceBillEntity.SID);
                    parames.Add("@CID", this.BuyInvoiceBillEntity.CID);
                    parames.Add("@Rate", this.BuyInvoiceBillEntity.Rate);
                    parames.Add("@DealBID", this.BuyInvoiceBillEntity.DealBID);
                    // Maker and Reviser both come from the session's EID rather than from the
                    // entity, and the auditor is taken from CheckerId.
                    parames.Add("@Maker", SessionManager.EID);
                    parames.Add("@Reviser", SessionManager.EID);
                    parames.Add("@Auditor", this.BuyInvoiceBillEntity.CheckerId);
                    parames.Add("@Tax", this.BuyInvoiceBillEntity.Tax);
                    parames.Add("@TotalQty", this.BuyInvoiceBillEntity.TotalQty);
                    parames.Add("@TotalMoney", this.BuyInvoiceBillEntity.TotalMoney);
                    parames.Add("@TaxTotalMoney", this.BuyInvoiceBillEntity.TaxTotalMoney);
                    parames.Add("@OtherTotal", this.BuyInvoiceBillEntity.OtherTotal);
                    parames.Add("@NTotalMoney", this.BuyInvoiceBillEntity.NTotalMoney);
                    parames.Add("@NTotalInMoney", this.BuyInvoiceBillEntity.NTotalInMoney);
                    parames.Add("@NTaxTotalMoney", this.BuyInvoiceBillEntity.NTaxTotalMoney);
                    parames.Add("@IfYearBill", this.BuyInvoiceBillEntity.IfYearBill);
                    // The insert procedure reports its outcome in this output parameter, which is
                    // read back after Execute.
                    parames.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output, null); //返回值给@returnValue参数
                    this.DbContext.Execute("Gp_InsertInvoiceIndex", parames, this.DbContext.Transaction,
                            commandType: CommandType.StoredProcedure);
                    returnValue = parames.Get<int>("@returnValue"); //返回返回值@returnValue参数
                }
                catch (Exception ex)
                {
                    // Only the log keeps the original exception; the caller gets the fixed message
                    // passed to ThrowError.
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative return is reported as a failure with the number appended, so -2 gives
                // a message ending in " -2". A return of 0 or above passes and becomes the bill's
                // ID.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }
                this.BuyInvoiceBillEntity.BillNumberID = returnValue;
            }
            else
            {
                // The update path sends the same header fields plus BillNumberID and
                // LastUpdateTime, with no output value to check.
                try
                {
                    SqlDbParameters parames = new SqlDbParameters();
                    parames.Add("@BillNumberID", this.BuyInvoiceBillEntity.BillNumberID);
                    parames.Add("@BillDate", this.BuyInvoiceBillEntity.BillDate);
                    parames.Add("@BillCode", this.BuyInvoiceBillEntity.BillCode);
                    parames.Add("@BillType", this.BuyInvoiceBillEntity.BillType);
                    parames.Add("@InvoiceType", this.BuyInvoiceBillEntity.InvoiceType);
                    parames.Add("@InvoiceCode", this.BuyInvoiceBillEntity.InvoiceCode);
                    parames.Add("@Comment", this.BuyInvoiceBillEntity.Comment);
                    parames.Add("@Explain", this.BuyInvoiceBillEntity.Explain);
                    parames.Add("@BID", this.BuyInvoiceBillEntity.BID);
                    parames.Add("@EID", this.BuyInvoiceBillEntity.EID);
                    parames.Add("@DID", this.BuyInvoiceBillEntity.DID);
                    parames.Add("@SID", this.BuyInvoiceBillEntity.SID);
                    parames.Add("@CID", this.BuyInvoiceBillEntity.CID);
                    parames.Add("@Rate", this.BuyInvoiceBillEntity.Rate);
                    parames.Add("@DealBID", this.BuyInvoiceBillEntity.DealBID);
                    parames.Add("@Maker", SessionManager.EID);
                    parames.Add("@Reviser", SessionManager.EID);
                    parames.Add("@Auditor", this.BuyInvoiceBillEntity.CheckerId);
                    // Taken from the web server's clock at save time, not from the entity's
                    // LastUpdateTime.
                    parames.Add("@LastUpdateTime", DateTime.Now);
                    parames.Add("@Tax", this.BuyInvoiceBillEntity.Tax);
                    parames.Add("@TotalQty", this.BuyInvoiceBillEntity.TotalQty);
                    parames.Add("@TotalMoney", this.BuyInvoiceBillEntity.TotalMoney);
                    parames.Add("@TaxTotalMoney", this.BuyInvoiceBillEntity.TaxTotalMoney);
                    parames.Add("@OtherTotal", this.BuyInvoiceBillEntity.OtherTotal);
                    parames.Add("@NTotalMoney", this.BuyInvoiceBillEntity.NTotalMoney);
                    parames.Add("@NTotalInMoney", this.BuyInvoiceBillEntity.NTotalInMoney);
                    parames.Add("@NTaxTotalMoney", this.BuyInvoiceBillEntity.NTaxTotalMoney);
                    parames.Add("@IfYearBill", this.BuyInvoiceBillEntity.IfYearBill);
                    this.DbContext.Execute("Gp_UpdateInvoiceIndex", parames, this.DbContext.Transaction,
                           commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// Sends every line of the bill in one procedure call by packing the lines into a
        /// DataTable.
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names must match the keys assigned for each row below. A row key missing from
            // this list makes the DataRow indexer throw, and a column left unassigned stays
            // DBNull.
            string[] cols ={
                              "BillNumberID",                             //单据ID
                              "BillType",                                 //单据类型
                              "FromBillNumberID",                          //来源订单ID
                              "FromBillType",                             //来源单据类型
                              "FromBillID",                               //来源订单明细ID
                              "KID",                                      //发货仓库
                              "PID",
                              "Remarks",                                  //明细摘要
                              "SID",                                      //供应商ID
                              "RedWord",                                  //是否红字
                              "CargoID",                                  //货物ID
                              "ItemID",                                   //货物规格ID
                              "GoodsNumber",                              //商品编码
                              "UID",                                      //基本单位ID
                              "Qty",                                      //基本单位数量
                              "Price",                                    //基本单位含税单价
                              "NPrice",                                   //基本单位不含税单价
                              "Total",                                    //基本单位含税金额
                              "NTotal",                                   //基本单位不含税金额
                              "Discount",                                 //折扣率
                              "DiscountPrice",                            //含税进价
                              "NDiscountPrice",                           //不含税进价
                              "DiscountTotal",                            //含税金额
                              "NDiscountTotal",                           //不含税金额
                              "Tax",                                      //税率   
                              "TaxPrice",                                 //基本单位含税单价
                              "NTaxPrice",                                //基本单位不含税单价
                              "TaxTotal",                                 //基本单位含税金额
                              "NTaxTotal",                                //基本单位不含税金额
                              "TaxMoney",                                 //税额
                              "NTaxMoney",                                //不含税金额
                              "MUID",                                     //主辅单位ID
                              "IsBaseUnitID",                             //数量单价金额开关
                              "MQty",                                     //主单位数量
                              "MUnitRate",                                //主单位换算率
                              "MUnitMsg",                                 //主单位换算关系
                              "MPrice",                                   //主单位含税单价
                              "NMPrice",                                  //主单位不含税单价
                              "MDiscountPrice",                           //含税进价
                              "NMDiscountPrice",                          //不含税进价
                              "MTaxPrice",                                //主单位含税单价
                              "NMTaxPrice",                               // 主单位不含税单价
                              "FloatUID",                                 //辅单位ID
                              "FloatUnitRate",                            //辅单位换算率
                              "FloatUnitMsg",                             //辅单位换算关系
                              "FloatQty",                                 //辅单位数量	
                              "ShowOrder",                                //单据显示顺序
                              "ProduceDate",                              //生产日期
                              "ValidDate"                                 //有效日期
            };

            DataTable dtDetail = new DataTable();
            foreach (var col in cols)
            {
                // Columns are added without a type, so DataTable makes them string columns and
                // every value below is stored converted to a string.
                dtDetail.Columns.Add(col);
            }
            // Builds one row per line in list order. An empty Details list still sends an empty
            // table, and a null list throws here, outside the try below.
            foreach (var item in this.BuyInvoiceBillEntity.Details)
            {
                DataRow dataRowDetail = dtDetail.NewRow();
                // Every row takes the header's ID and type, which is why BillIndexSave must run
                // first for a new bill.
                dataRowDetail["BillNumberID"] = this.BuyInvoiceBillEntity.BillNumberID;
                dataRowDetail["BillType"] = Convert.ToInt32(this.BuyInvoiceBillEntity.BillType);
                dataRowDetail["FromBillNumberID"] = item.FromBillNumberID;
                dataRowDetail["FromBillType"] = item.FromBillType;
                dataRowDetail["FromBillID"] = item.FromBillID;
                dataRowDetail["KID"] = item.KID;
                dataRowDetail["PID"] = item.PID;
                dataRowDetail["Remarks"] = item.Remarks;
                dataRowDetail["SID"] = (item.SID == 0) ? this.BuyInvoiceBillEntity.SID : item.SID;
                dataRowDetail["RedWord"] = item.RedWord;
                dataRowDetail["CargoID"] = item.CargoID;
                dataRowDetail["ItemID"] = item.ItemID;
                dataRowDetail["GoodsNumber"] = item.GoodsNumber;
                dataRowDetail["UID"] = item.UID;
                dataRowDetail["Qty"] = item.Qty;
                dataRowDetail["Price"] = item.Price;
                dataRowDetail["NPrice"] = item.NPrice;
                dataRowDetail["Total"] = item.Total;
                dataRowDetail["NTotal"] = item.NTotal;
                dataRowDetail["Discount"] = item.Discount;
                dataRowDetail["DiscountPrice"] = item.DiscountPrice;
                dataRowDetail["NDiscountPrice"] = item.NDiscountPrice;
                dataRowDetail["DiscountTotal"] = item.DiscountTotal;
                dataRowDetail["NDiscountTotal"] = item.NDiscountTotal;
                dataRowDetail["Tax"] = item.Tax;
                dataRowDetail["TaxPrice"] = item.TaxPrice;
                dataRowDetail["NTaxPrice"] = item.NTaxPrice;
                dataRowDetail["TaxTotal"] = item.TaxTotal;
                dataRowDetail["NTaxTotal"] = item.NTaxTotal;
                dataRowDetail["TaxMoney"] = item.TaxMoney;
                dataRowDetail["NTaxMoney"] = item.NTaxMoney;
                dataRowDetail["MUID"] = item.MUID;
                dataRowDetail["IsBaseUnitID"] = item.IsBaseUnitID;
                dataRowDetail["MQty"] = item.MQty;
                dataRowDetail["MUnitRate"] = item.MUnitRate;
                dataRowDetail["MUnitMsg"] = item.MUnitMsg;
                dataRowDetail["MPrice"] = item.MPrice;
                dataRowDetail["NMPrice"] = item.NMPrice;
                dataRowDetail["MDiscountPrice"] = item.MDiscountPrice;
                dataRowDetail["NMDiscountPrice"] = item.NMDiscountPrice;
                dataRowDetail["MTaxPrice"] = item.MTaxPrice;
                dataRowDetail["NMTaxPrice"] = item.NMTaxPrice;
                dataRowDetail["FloatUID"] = item.FloatUID;
                dataRowDetail["FloatUnitRate"] = item.FloatUnitRate;
                dataRowDetail["FloatUnitMsg"] = item.FloatUnitMsg;
                dataRowDetail["FloatQty"] = item.FloatQty;
                dataRowDetail["ShowOrder"] = item.ShowOrder;
                dataRowDetail["ProduceDate"] = item.ProduceDate;
                dataRowDetail["ValidDate"] = item.ValidDate;
                dtDetail.Rows.Add(dataRowDetail);
            }
            try
            {
                SqlDbParameters parames = new SqlDbParameters();
                // Passed as a single parameter inside the save transaction, so a failure here also
                // rolls back the header written earlier.
                parames.Add("@details", dtDetail);
                this.DbContext.Execute("Gp_InsertInvoiceBillDT", parames, this.DbContext.Transaction,
                            commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // As with the header, the exception is logged and replaced by a fixed message that
                // Save returns after rolling back.
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
