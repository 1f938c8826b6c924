/*
 * Saves and loads sale invoice bills through stored procedures. Save opens a context, keeps it and
 * the incoming entity on the instance, starts a transaction and runs SaveCore. SaveCore validates
 * the bill, inserts or updates the header, writes the detail lines as one DataTable parameter,
 * then saves custom columns and the numbering seed; Save commits only after all of these return. A
 * BillHandleResultException is rolled back and returned as a result, while any other exception is
 * rolled back and rethrown. LoadBill reads a header row and its lines, outside any transaction,
 * into the output entities declared at the end.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia;

namespace TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain
{
    /// <summary>
    /// Keeps the state of the save in progress (context, entity, helper and validator) in
    /// properties, and each Save call overwrites them. The private helpers read that state instead
    /// of taking parameters, so they only work after Save has set it.
    /// </summary>
    public class SaleInvoiceBillDomainService : ISaleInvoiceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// The factory is the only dependency injected; every other collaborator is built per save
        /// from the context the factory creates.
        /// </summary>
        public SaleInvoiceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Set by Save to the context it opens, then read by SaveCore, BillIndexSave and
        /// BillDetailDTSave for executing commands and for its Transaction. After Save returns it
        /// still refers to the disposed context.
        /// </summary>
        protected DbContext DbContext
        {
            get; set;
        }

        /// <summary>
        /// The bill being saved. BillIndexSave writes the new BillNumberID back into it, and the
        /// later detail, custom column and seed steps and the success message read that id.
        /// </summary>
        protected SaleInvoiceBillEntity SaleInvoiceBillEntity
        {
            get; set;
        }

        /// <summary>
        /// Used by both Save and LoadBill; each call creates and disposes its own context.
        /// </summary>
        protected IDbContextFactory DbContextFacotry
        {
            get;
        }

        /// <summary>
        /// Rebuilt in SaveCore around the current DbContext so its custom column and seed writes
        /// run on the same connection as the rest of the save.
        /// </summary>
        protected BaseDomainService BaseUtil
        {
            get; set;
        }
        /// <summary>
        /// Rebuilt in SaveCore with the current context and entity; its validation runs before
        /// anything is written.
        /// </summary>
        protected ISaleInvoiceBillDomainValidator Validator
        {
            get; set;
        }

        /// <summary>
        /// Defaults to the container-provided log and can be replaced. Only the catch blocks of the
        /// index and detail writes use it, right before turning the error into a bill result.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        public BillHandleResult Save(SaleInvoiceBillEntity entity)
        {
            // The null check runs before a context is created, so a null entity opens no
            // connection and starts no transaction.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // Assigning the new context to the DbContext property inside the using header is what
            // lets SaveCore and its helpers reach it. The using block disposes it on every exit,
            // including the early return and the rethrow.
            using (DbContext context = this.DbContext = this.DbContextFacotry.Create(""))
            {
                try
                {
                    // The transaction must start before SaveCore runs. The index and detail
                    // procedures are given this.DbContext.Transaction, so rollback and commit
                    // cover them.
                    this.DbContext.BeginTransaction();

                    this.SaleInvoiceBillEntity = entity;

                    this.SaveCore();

                    this.DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    this.DbContext.Rollback();

                    return e.HandleResult;
                }
                catch
                {
                    this.DbContext.Rollback();

                    throw;
                }

                // Reached only after Commit. BillNumberid comes from the entity and not from the
                // input, because for a new bill BillIndexSave replaced the non-positive id with
                // the one the insert procedure returned.
                return new BillHandleResult()
                {
                    BillNumberid = this.SaleInvoiceBillEntity.BillNumberID,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// Builds the bill from two stored procedures run on a fresh context with no transaction.
        /// The header procedure picks the bill, and the detail procedure fills Details. A missing
        /// header raises MessageException before the detail query runs.
        /// </summary>
        public SaleInvoiceBillOutputEntity LoadBill(long billNumberID)
        {
            var bill = new SaleInvoiceBillOutputEntity();
            using (DbContext context = this.DbContextFacotry.Create(""))
            {
                // One parameter set holding the id and BillType.SaleInvoice is passed to both
                // procedures below, so header and lines are selected by the same two values.
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);
                param.Add("@BillType", BillType.SaleInvoice);
                // FirstOrDefault takes only the first header row; extra rows are ignored and an
                // empty result gives null.
                var model = context.Query<SaleInvoiceBillOutputEntity>("[Web_Stat_InvoiceIndexQuery]", param, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (model == null)
                {
                    throw new MessageException("单据不存在");
                }
                // The placeholder created above is replaced by the queried header, so the returned
                // object always comes from the database.
                bill = model;
                // Lines are loaded only once the header exists. Assigning them overwrites the
                // empty list the header object starts with, so a bill with no lines returns an
                // empty list.
                var detail = context.Query<SaleInvoiceBillDetailOutputEntity>("[Web_Stat_InvoiceBillDetailQuery]", param, commandType: CommandType.StoredProcedure).ToList();
                bill.Details = detail;
            }

            return bill;
        }

        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore()
        {
            // The helper and validator are created here, not in the constructor, because both need
            // the context that Save has just opened.
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.Validator = new SaleInvoiceBillDomainValidator(this.DbContext, SaleInvoiceBillEntity);

            // Validation runs first so that a rejected bill writes nothing before the rollback.
            this.Validator.ProcessValidation();
            // The header is saved before the lines because BillDetailDTSave stamps every row with
            // the BillNumberID that this step sets for a new bill.
            this.BillIndexSave();

            this.BillDetailDTSave();

            // Custom columns and the seed run last, keyed by the final BillNumberID; before the
            // index save a new bill has no valid id.
            this.BaseUtil.CustomColumnsSave(this.SaleInvoiceBillEntity.BillNumberID, (int)this.SaleInvoiceBillEntity.BillType, this.SaleInvoiceBillEntity.UserDefineIndex, this.SaleInvoiceBillEntity.UserDefineDetail);
            this.BaseUtil.SaveSeed(this.SaleInvoiceBillEntity.BillNumberID, this.SaleInvoiceBillEntity.BillDate, this.SaleInvoiceBillEntity.BillType, this.SaleInvoiceBillEntity.BillCode);
        }

        /// <summary>
        /// 保存索引
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberID of zero or below means a new bill and takes the insert branch; a
            // positive id takes the update branch. For example, 0 inserts a header, while 5021
            // updates the header with that id.
            if (this.SaleInvoiceBillEntity.BillNumberID <= 0)
            {
                // Starts at 0 and is overwritten only if the insert procedure returns; the failure
                // path sends the error through ThrowError instead of storing anything.
                int billNumberid = 0;

                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillDate", this.SaleInvoiceBillEntity.BillDate);
                    param.Add("@BillCode", SaleInvoiceBillEntity.BillCode);
                    param.Add("@BillType",SaleInvoiceBillEntity.BillType);
                    param.Add("@InvoiceType", SaleInvoiceBillEntity.InvoiceType);
                    param.Add("@InvoiceCode", SaleInvoiceBillEntity.InvoiceCode);
                    param.Add("@Comment", this.SaleInvoiceBillEntity.Comment);
                    param.Add("@Explain", this.SaleInvoiceBillEntity.Explain);
                    param.Add("@BID", this.SaleInvoiceBillEntity.BID);
                    param.Add("@EID", this.SaleInvoiceBillEntity.EID);
                    param.Add("@DID", this.SaleInvoiceBillEntity.DID);
                    param.Add("@SID", this.SaleInvoiceBillEntity.SID);
                    param.Add("@CID", this.SaleInvoiceBillEntity.CID);
                    param.Add("@Rate", this.SaleInvoiceBillEntity.Rate);
                    param.Add("@DealBID", this.SaleInvoiceBillEntity.DealBID);
                    // Both Maker and Reviser come from the session's EID on insert and on update.
                    // The Maker and Reviser properties of the entity are not sent.
                    param.Add("@Maker", SessionManager.EID);
                    param.Add("@Reviser", SessionManager.EID);
                    // The auditor parameter is taken from CheckerId, not from the entity's Auditor
                    // property.
                    param.Add("@Auditor", this.SaleInvoiceBillEntity.CheckerId);
                    param.Add("@Tax", this.SaleInvoiceBillEntity.Tax);
                    param.Add("@TotalQty", this.SaleInvoiceBillEntity.TotalQty);
                    param.Add("@TotalMoney", this.SaleInvoiceBillEntity.TotalMoney);
                    param.Add("@TaxTotalMoney", this.SaleInvoiceBillEntity.TaxTotalMoney);
                    param.Add("@OtherTotal", this.SaleInvoiceBillEntity.OtherTotal);
                    param.Add("@NTotalMoney", this.SaleInvoiceBillEntity.NTotalMoney);
                    param.Add("@NTotalInMoney", this.SaleInvoiceBillEntity.NTotalInMoney);
                    param.Add("@NTaxTotalMoney", this.SaleInvoiceBillEntity.NTaxTotalMoney);
                    param.Add("@IfYearBill", SaleInvoiceBillEntity.IfYearBill);
                    // The procedure's result comes back through this output parameter, declared as
                    // Int32, and is read after Execute.
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    // Passing the context's transaction enlists the insert in the transaction
                    // started by Save.
                    this.DbContext.Execute("Gp_InsertInvoiceIndex", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    //return返回值为单据号码
                    billNumberid = param.Get<int>("@returnValue");
                }
                catch (Exception e)
                {
                    this.Logger.Error(e);

                    // Any exception from building or running the insert is logged here, then
                    // reported through BillHandleResultException.ThrowError with a fixed message,
                    // so the caller sees a bill result, not the database error.
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative value from the procedure is treated as a failure code and appended to
                // the message; for example -3 yields a message ending in " -3".
                if (billNumberid < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {billNumberid}");
                }

                // Writes the new id back into the shared entity; the detail rows, custom columns,
                // seed and success message all read it from there.
                this.SaleInvoiceBillEntity.BillNumberID = billNumberid;
            }
            else
            {
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    // The update names the existing header by BillNumberID, and the id is left
                    // unchanged.
                    param.Add("@BillNumberID", this.SaleInvoiceBillEntity.BillNumberID);
                    param.Add("@BillDate", this.SaleInvoiceBillEntity.BillDate);
                    param.Add("@BillCode", SaleInvoiceBillEntity.BillCode);
                    // Unlike the insert branch, the update branch casts BillType to int before
                    // adding it.
                    param.Add("@BillType", (int)this.SaleInvoiceBillEntity.BillType);
                    param.Add("@InvoiceType", SaleInvoiceBillEntity.InvoiceType);
                    param.Add("@InvoiceCode", SaleInvoiceBillEntity.InvoiceCode);
                    param.Add("@Comment", this.SaleInvoiceBillEntity.Comment);
                    param.Add("@Explain", this.SaleInvoiceBillEntity.Explain);
                    param.Add("@BID", this.SaleInvoiceBillEntity.BID);
                    param.Add("@EID", this.SaleInvoiceBillEntity.EID);
                    param.Add("@DID", this.SaleInvoiceBillEntity.DID);
                    param.Add("@SID", this.SaleInvoiceBillEntity.SID);
                    param.Add("@CID", this.SaleInvoiceBillEntity.CID);
                    param.Add("@Rate", this.SaleInvoiceBillEntity.Rate);
                    param.Add("@DealBID", this.SaleInvoiceBillEntity.DealBID);
                    param.Add("@Maker", SessionManager.EID);
                    param.Add("@Reviser", SessionManager.EID);
                    param.Add("@Auditor", this.SaleInvoiceBillEntity.CheckerId);
                    // Only the update sends a last-update time, taken from the server's local
                    // clock when this line runs.
                    param.Add("@LastUpdateTime", DateTime.Now);
                    param.Add("@Tax", this.SaleInvoiceBillEntity.Tax);
                    param.Add("@TotalQty", this.SaleInvoiceBillEntity.TotalQty);
                    param.Add("@TotalMoney", this.SaleInvoiceBillEntity.TotalMoney);
                    param.Add("@TaxTotalMoney", this.SaleInvoiceBillEntity.TaxTotalMoney);
                    param.Add("@OtherTotal", this.SaleInvoiceBillEntity.OtherTotal);
                    param.Add("@NTotalMoney", this.SaleInvoiceBillEntity.NTotalMoney);
                    param.Add("@NTotalInMoney", this.SaleInvoiceBillEntity.NTotalInMoney);
                    param.Add("@NTaxTotalMoney", this.SaleInvoiceBillEntity.NTaxTotalMoney);
                    param.Add("@IfYearBill", SaleInvoiceBillEntity.IfYearBill);
                    // Runs in the same transaction as the rest of the save; it does not read an
                    // output value.
                    this.DbContext.Execute("Gp_UpdateInvoiceIndex", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);

                    // The update failure is logged and reported the same way as an insert failure,
                    // with its own message.
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 保存明细
        /// </summary>
        private void BillDetailDTSave()
        {
            #region 构造详细表数据

            // The order of these names is the column order of the DataTable sent as @details, and
            // each name is used again as a row key below. Renaming, adding or reordering a field
            // changes the table the procedure receives.
            string[] detailFields = new string[]
            {
                "BillNumberID", "BillType",

                "FromBillNumberID", "FromBillType", "FromBillID",

                "KID", "PID", "Remarks", "SID", "RedWord",

                "CargoID", "ItemID", "GoodsNumber",

                "UID", "Qty",
                "Price", "NPrice", "Total", "NTotal",
                "Discount", "DiscountPrice", "NDiscountPrice", "DiscountTotal", "NDiscountTotal",
                "Tax", "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney",

                "MUID", "IsBaseUnitID", "MQty", "MUnitRate", "MUnitMsg",
                "MPrice", "NMPrice", "MDiscountPrice", "NMDiscountPrice", "MTaxPrice", "NMTaxPrice",

                "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty",

                "ShowOrder",

                "ProduceDate", "ValidDate"

            };

            // Columns added by name only get the DataTable default type of string, so every value
            // assigned below is stored in its string form.
            DataTable detailsTable = new DataTable();

            foreach (string field in detailFields)
            {
                detailsTable.Columns.Add(field);
            }

            // One row per entry in Details, in list order. An empty list sends a table with
            // columns and no rows.
            foreach (SaleInvoiceBillDetailEntity Details in this.SaleInvoiceBillEntity.Details)
            {
                DataRow dr = detailsTable.NewRow();
                // BillNumberID and BillType come from the header entity, not from the line. Any
                // values set on the line's own BillNumberID and BillType are ignored here.
                dr["BillNumberID"] = this.SaleInvoiceBillEntity.BillNumberID;
                dr["BillType"] = Convert.ToInt32(this.SaleInvoiceBillEntity.BillType);
                dr["FromBillNumberID"] = Details.FromBillNumberID;
                dr["FromBillType"] = Details.FromBillType;
                dr["FromBillID"] = Details.FromBillID;
                dr["KID"] = Details.KID;
                dr["PID"] = Details.PID;
                dr["Remarks"] = Details.Remarks;
                // A line SID of 0 falls back to the header SID. For example, header SID 12 with
                // line SID 0 stores 12, while line SID 7 stores 7.
                dr["SID"] = Details.SID == 0 ? this.SaleInvoiceBillEntity.SID : Details.SID;
                dr["RedWord"] = Details.RedWord;
                dr["CargoID"] = Details.CargoID;
                dr["ItemID"] = Details.ItemID;
                dr["GoodsNumber"] = Details.GoodsNumber;
                dr["UID"] = Details.UID;
                dr["Qty"] = Details.Qty;
                dr["Price"] = Details.Price;
                dr["NPrice"] = Details.NPrice;
                dr["Total"] = Details.Total;
                dr["NTotal"] = Details.NTotal;
                dr["Discount"] = Details.Discount;
                dr["DiscountPrice"] = Details.DiscountPrice;
                dr["NDiscountPrice"] = Details.NDiscountPrice;
                dr["DiscountTotal"] = Details.DiscountTotal;
                dr["NDiscountTotal"] = Details.NDiscountTotal;
                dr["Tax"] = Details.Tax;
                dr["TaxPrice"] = Details.TaxPrice;
                dr["NTaxPrice"] = Details.NTaxPrice;
                dr["TaxTotal"] = Details.TaxTotal;
                dr["NTaxTotal"] = Details.NTaxTotal;
                dr["TaxMoney"] = Details.TaxMoney;
                dr["NTaxMoney"] = Details.NTaxMoney;
                dr["MUID"] = Details.MUID;
                // A bool stored in a string column becomes its string form, "True" or "False".
                dr["IsBaseUnitID"] = Details.IsBaseUnitID;
                dr["MQty"] = Details.MQty;
                dr["MUnitRate"] = Details.MUnitRate;
                dr["MUnitMsg"] = Details.MUnitMsg;
                dr["MPrice"] = Details.MPrice;
                dr["NMPrice"] = Details.NMPrice;
                dr["MDiscountPrice"] = Details.MDiscountPrice;
                dr["NMDiscountPrice"] = Details.NMDiscountPrice;
                dr["MTaxPrice"] = Details.MTaxPrice;
                dr["NMTaxPrice"] = Details.NMTaxPrice;
                dr["FloatUID"] = Details.FloatUID;
                dr["FloatUnitRate"] = Details.FloatUnitRate;
                dr["FloatUnitMsg"] = Details.FloatUnitMsg;
                dr["FloatQty"] = Details.FloatQty;
                dr["ShowOrder"] = Details.ShowOrder;
                // Both dates are strings on the line entity and are copied as given, with no
                // parsing.
                dr["ProduceDate"] = Details.ProduceDate;
                dr["ValidDate"] = Details.ValidDate;

                detailsTable.Rows.Add(dr);
            }
            #endregion
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                // All lines go to the database in one call, as a single table parameter.
                param.Add("@details", detailsTable);

                // The same procedure is called whether the header was inserted or updated, inside
                // the save transaction.
                this.DbContext.Execute("Gp_InsertInvoiceBillDT", param, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                this.Logger.Error(e);

                // Any error building or running the detail write is logged and reported through
                // ThrowError with a fixed message.
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }

    /// <summary>
    /// Input to Save. Only some properties are sent to the header procedures. ARAPACID, IsIni,
    /// Maker, Reviser, LastUpdateTime, CheckTime, Auditor and Draft are not read by the save code
    /// here, though the validator receives the whole entity.
    /// </summary>
    public class SaleInvoiceBillEntity
    {
        public SaleInvoiceBillEntity()
        {
        }

        /// <summary>
        /// Selects insert or update: zero or below inserts and is then replaced with the new id; a
        /// positive value updates that header.
        /// </summary>
        public long BillNumberID { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// Sent as the BillType parameter and as the BillType column of every detail row, and
        /// passed to the custom column and seed saves.
        /// </summary>
        public BillType BillType { get; set; }
        public int InvoiceType { get; set; }
        public string InvoiceCode { get; set; }
        public int ARAPACID { get; set; }
        public bool IsIni { get; set; }

        public string Comment { get; set; }
        public string Explain { get; set; }
        public int BID { get; set; }
        public int EID { get; set; }
        public int DID { get; set; }
        public int Maker { get; set; }
        public int Reviser { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public decimal Tax { get; set; }
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TaxTotalMoney { get; set; }
        /// <summary>
        /// Header-level SID, also used as the default for any line whose own SID is 0.
        /// </summary>
        public int SID { get; set; }
        public decimal OtherTotal { get; set; }
        public int CID { get; set; }
        public decimal Rate { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal NTaxTotalMoney { get; set; }
        public int DealBID { get; set; }
        public int Auditor { get; set; }
        /// <summary>
        /// The value written as Auditor in both header procedures.
        /// </summary>
        public int CheckerId { get; set; }
        public int IfYearBill { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// Passed together with UserDefineDetail to CustomColumnsSave after the header and lines
        /// are written.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// A field, not a property, initialised to an empty list, so a bill with no lines still
        /// builds an empty detail table.
        /// </summary>
        public List<SaleInvoiceBillDetailEntity> Details = new List<SaleInvoiceBillDetailEntity>();
    }

    /// <summary>
    /// One line of the input bill. BillDetailDTSave copies the fields named in its column list and
    /// fills BillNumberID and BillType from the header.
    /// </summary>
    public class SaleInvoiceBillDetailEntity
    {
        public SaleInvoiceBillDetailEntity()
        {
        }

        /// <summary>
        /// fc_billindex.BillNumberID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// fc_billindex.BillType
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// FullName, UserCode, IsCombined, KFullName, CargoFullName, CostingMethod and similar name
        /// fields are not copied into the detail table.
        /// </summary>
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int ItemID { get; set; }
        public string IsCombined { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 源单BillNumberID，用于单据的转换。
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 源单BillType
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 源单BillID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// fc_kemu.KID
        /// </summary>
        public int KID { get; set; }
        public string KFullName { get; set; }
        public string CargoFullName { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 是否为红字的商品明细
        /// True表示为红字 False表示为蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 财物ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int UID { get; set; }
        public string Unit { get; set; }

        /// <summary>
        /// 辅助单位数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅助单位单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 辅助单位单价（未税）
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 辅助单位金额(价税合计)
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// Line Rate is not one of the detail table's columns.
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 辅助单位金额(未税)
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 折扣率
        ///（不含税）
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 换算关系
        /// </summary>
        public string ConversionRelationShip { get; set; }

        /// <summary>
        /// 辅助单位
        /// </summary>
        public string AssistantUnit { get; set; }

        /// <summary>
        /// 辅助单位
        /// </summary>
        public int CustomerAssistantUnit { get; set; }

        /// <summary>
        ///折后单价（含税）
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 折后单价（不含税）
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 折后金额（含税）
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 折后金额（不含税）
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 不含税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 不含税金额
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 不含税金额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 基本单位计量单位
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 基本单位计量单位
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 是否为基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 基本单位数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 换算公式
        /// </summary>
        public decimal MUnitMsg { get; set; }

        /// <summary>
        /// 基本单位含税单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 基本单位不含税单价
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        /// 基本单位折扣后含税单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 基本单位折扣后不含税单价
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        /// 基本单位成交价含税单价
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 基本单位成交价不含税单价
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        /// <summary>
        /// 浮动单位的单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动单位的换算比例
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位的换算公式
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// FloatUnit is not copied; the float unit is saved through FloatUID, FloatUnitRate,
        /// FloatUnitMsg and FloatQty.
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 转换公式辅助数量参与计算的实际数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 输出顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>	
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>	
        public string ValidDate { get; set; }
        /// <summary>
        /// Not read by the detail save.
        /// </summary>
        public bool Draft { get; set; }
    }


    /// <summary>
    /// Header shape returned by LoadBill, filled from the first row of the header query. The name
    /// fields next to each id come from the query and are not written by Save.
    /// </summary>
    public class SaleInvoiceBillOutputEntity
    {
        /// <summary>
        /// fc_billindex.BillNumberID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// LoadBill passes BillType.SaleInvoice as a query parameter.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 开票方式
        /// </summary>
        public int InvoiceType { get; set; }

        /// <summary>
        /// 发票号码
        /// </summary>
        public string InvoiceCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// Display name for BID. EFullName, DFullName, MakerName, SFullName, CFullName, DealBName
        /// and AuditorName likewise pair with their ids.
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 业务员ID
        /// </summary>
        public int EID { get; set; }
        public string EFullName { get; set; }

        /// <summary>
        /// 发货仓库
        /// </summary>
        public int DID { get; set; }
        public string DFullName { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 最后编辑时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 整单税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 合计含税金额
        /// </summary>
        public decimal TaxTotalMoney { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        public string SFullName { get; set; }

        /// <summary>
        /// 其他费用，现金折扣
        /// </summary>
        public decimal OtherTotal { get; set; }

        /// <summary>
        /// 币别
        /// </summary>
        public int CID { get; set; }
        public string CFullName { get; set; }

        /// <summary>
        /// 本位币兑外币的汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 不含税金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 不含税外币金额
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 不含税金额
        /// </summary>
        public decimal NTaxTotalMoney { get; set; }

        /// <summary>
        /// 往来业务ID
        /// </summary>
        public int DealBID { get; set; }
        public string DealBName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int Auditor { get; set; }
        public string AuditorName { get; set; }

        /// <summary>
        /// Read back alongside the other header fields; the save procedures receive the same value
        /// from the input entity.
        /// </summary>
        public int IfYearBill { get; set; }

        /// <summary>
        /// A field initialised to an empty list; LoadBill replaces it with the rows of the detail
        /// query.
        /// </summary>
        public List<SaleInvoiceBillDetailOutputEntity> Details = new List<SaleInvoiceBillDetailOutputEntity>();
    }
    /// <summary>
    /// One line returned by LoadBill from the detail procedure. It carries the same stored columns
    /// as the input line plus display names.
    /// </summary>
    public class SaleInvoiceBillDetailOutputEntity
    {
        public SaleInvoiceBillDetailOutputEntity()
        {
        }

        /// <summary>
        /// fc_billindex.BillNumberID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// fc_billindex.BillType
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 源单BillNumberID，用于单据的转换。
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 源单BillType
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 源单BillID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// fc_kemu.KID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// KFullName, UserCode, FullName, CargoName, ItemName and SFullName are read-only display
        /// values from the query.
        /// </summary>
        public string KFullName { get; set; }

        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        public string SFullName { get; set; }

        /// <summary>
        /// 是否为红字的商品明细
        /// True表示为红字 False表示为蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 财物ID
        /// </summary>
        public int CargoID { get; set; }
        public string CargoName { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// ItemTypeID appears only on the output line, not on the input line used for saving.
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 辅助单位名称
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 辅助单位数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅助单位单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 辅助单位单价（未税）
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 辅助单位金额(价税合计)
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 辅助单位金额(未税)
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 折扣率
        ///（不含税）
        /// </summary>
        public decimal Discount { get; set; }

        ///<summary>
        ///折后单价（含税）
        ///</summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 折后单价（不含税）
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 折后金额（含税）
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 折后金额（不含税）
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 不含税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 不含税金额
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 不含税金额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 基本单位计量单位
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 基本单位计量单位
        /// </summary>
        public string MUnit { get; set; }

        /// <summary>
        /// 是否为基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 基本单位数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 换算公式
        /// </summary>
        public decimal MUnitMsg { get; set; }

        /// <summary>
        /// 基本单位含税单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 基本单位不含税单价
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        /// 基本单位折扣后含税单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 基本单位折扣后不含税单价
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        /// 基本单位成交价含税单价
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 基本单位成交价不含税单价
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        /// <summary>
        /// 浮动单位的单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动单位的换算比例
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位的换算公式
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 浮动单位
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 转换公式辅助数量参与计算的实际数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 输出顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>	
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>	
        public string ValidDate { get; set; }
    }
}
