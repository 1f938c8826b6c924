/*
 * Saves and loads purchase invoice bills through stored procedures. Save opens a context and a
 * transaction and puts both the context and the entity on instance properties. SaveCore then reads
 * those properties for each step in a fixed order: validation, header insert or update, detail
 * rows sent as one table parameter, custom columns, and an optional seed. The steps log their own
 * failures and report them through BillHandleResultException, which Save catches to roll back and
 * return its result; any other exception is rolled back and rethrown. LoadBill uses its own
 * context with no transaction and reads the header and its lines through two query procedures.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using System;
using System.Linq;
using TelriDor.Web.Config;
using System.Data;
using JalviTec.ORM;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain
{
    /// <summary>
    /// 购货发票；领域服务
    /// </summary>
    public class BuyInvoiceBillDomainService : IBuyInvoiceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Holds the context that Save creates for one save. SaveCore, BillIndexSave and
        /// BillDetailDTSave read it and its Transaction, so Save must set it before any of them
        /// runs.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill being saved. BillIndexSave writes a new BillNumberID back into it, and the
        /// detail rows, custom columns, seed and success result all read that value afterwards.
        /// </summary>
        protected BuyInvoiceBillEntity BuyInvoiceBillEntity { get; set; }
        /// <summary>
        /// The only source of contexts here. Each Save call and each LoadBill call creates its own
        /// context and disposes it.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Rebuilt on every SaveCore call around the current context rather than injected.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Rebuilt in SaveCore for the current context and entity, so it always validates the bill
        /// of the running save.
        /// </summary>
        protected IBuyInvoiceBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Defaults to the shared IocInstance.Log and can be replaced through the public setter.
        /// Only the catch blocks of the save steps write to it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public BuyInvoiceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns> 返回保存结果 </returns>
        public BillHandleResult Save(BuyInvoiceBillEntity entity)
        {
            // A null entity is rejected before any context is opened, so no transaction is started
            // for it.
            if (entity == null) throw new NullReferenceException(nameof(entity));
            // The new context goes into both the local, which the using block disposes, and the
            // IDbContext property, which the save steps use. Both refer to the same object.
            using (IDbContext dbContext = IDbContext = DbContextFacotry.Create())
            {
                // The header, detail, custom column and seed writes all run in this one
                // transaction, so a failure in any of them rolls back the rest.
                IDbContext.BeginTransaction();
                try
                {
                    this.BuyInvoiceBillEntity = entity;
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other exception is rolled back and rethrown unchanged, so the caller
                    // gets the exception rather than a BillHandleResult.
                    IDbContext.Rollback();
                    throw;
                }

                // Reached only after the commit. BillNumberid is read from the entity, so for a
                // new bill it is the id the insert procedure assigned.
                return new BillHandleResult()
                {
                    BillNumberid = BuyInvoiceBillEntity.BillNumberID,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// 获取购货发票
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public BuyInvoiceBillOutputEntity LoadBill(long billNumberID)
        {
            // This initial object is replaced by the queried header below. If no header is found,
            // it is discarded.
            BuyInvoiceBillOutputEntity result = new BuyInvoiceBillOutputEntity();

            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                // The same parameter set, holding the bill id and the purchase invoice bill type,
                // is passed to both the header procedure and the detail procedure.
                var parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);
                parameters.Add("@BillType", BillType.INVOICE_BUY_VCHTYPE);

                var indexModel = dbContext.Query<BuyInvoiceBillOutputEntity>("[Web_Stat_InvoiceIndexQuery]", parameters, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // A missing header raises MessageException, and the detail query is then skipped.
                if (indexModel == null) throw new MessageException("单据不存在");
                result = indexModel;

                // ToList reads all detail rows inside the using block. A bill with no lines still
                // returns its header with an empty Details list.
                var details = dbContext.Query<BuyInvoiceBillDetailOutputEntity>("[Web_Stat_InvoiceBillDetailQuery]", parameters, commandType: CommandType.StoredProcedure).ToList();
                result.Details = details;
            }
            return result;
        }
        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore()
        {
            // Both helpers are built here, after Save has set the context and the entity, because
            // their constructors take them.
            BaseUtil = new BaseDomainService(IDbContext);

            Validator = new BuyInvoiceBillDomainValidator(IDbContext, BuyInvoiceBillEntity);
            // Validation runs before any write and inside the open transaction.
            Validator.ProcessValidation(true, false);

            //插入或更新单据索引
            BillIndexSave();
            //插入单据明细表
            BillDetailDTSave();        
            //编辑自定义列
            BaseUtil.CustomColumnsSave(BuyInvoiceBillEntity.BillNumberID, (int) BuyInvoiceBillEntity.BillType, BuyInvoiceBillEntity.UserDefineIndex,
                BuyInvoiceBillEntity.UserDefineDetail);            
            //保存种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // Runs only when BillCodeCreateTime is exactly the string "0"; any other value
                // skips the seed. It uses BillNumberID, so it must come after BillIndexSave.
                BaseUtil.SaveSeed(BuyInvoiceBillEntity.BillNumberID, BuyInvoiceBillEntity.BillDate, BuyInvoiceBillEntity.BillType, BuyInvoiceBillEntity.BillCode);
            }
        }

        #region BillIndex

        /// <summary>
        /// Inserts a new header when BillNumberID is zero or negative and updates the existing one
        /// otherwise. For example, 0 leads to an insert, and 125 leads to an update of bill 125.
        /// </summary>
        private void BillIndexSave()
        {
            if (BuyInvoiceBillEntity.BillNumberID <= 0)
            {
                // Stays 0 if the insert throws before the output parameter is read.
                int result = 0;
                try
                {
                    var  parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", BuyInvoiceBillEntity.BillDate);                   
                    parameters.Add("@BillCode", BuyInvoiceBillEntity.BillCode);                    
                    parameters.Add("@BillType", BuyInvoiceBillEntity.BillType);
                    parameters.Add("@InvoiceType", BuyInvoiceBillEntity.InvoiceType);
                    parameters.Add("@InvoiceCode", BuyInvoiceBillEntity.InvoiceCode);                     
                    parameters.Add("@Comment", BuyInvoiceBillEntity.Comment);
                    parameters.Add("@Explain", BuyInvoiceBillEntity.Explain);

                    parameters.Add("@BID", BuyInvoiceBillEntity.BID);
                    parameters.Add("@EID", BuyInvoiceBillEntity.EID);
                    parameters.Add("@DID", BuyInvoiceBillEntity.DID);
                    parameters.Add("@SID", BuyInvoiceBillEntity.SID);                    

                    parameters.Add("@CID", BuyInvoiceBillEntity.CID);
                    parameters.Add("@Rate", BuyInvoiceBillEntity.Rate);

                    parameters.Add("@DealBID", BuyInvoiceBillEntity.DealBID);

                    // Maker and Reviser both come from the session's EID, not from the entity's
                    // Maker and Reviser properties. Auditor comes from CheckerId, not from the
                    // entity's Auditor.
                    parameters.Add("@Maker", SessionManager.EID);             
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@Auditor", BuyInvoiceBillEntity.CheckerId);             

                    parameters.Add("@Tax", BuyInvoiceBillEntity.Tax);
                    parameters.Add("@TotalQty", BuyInvoiceBillEntity.TotalQty);
                    parameters.Add("@TotalMoney", BuyInvoiceBillEntity.TotalMoney);
                    parameters.Add("@TaxTotalMoney", BuyInvoiceBillEntity.TaxTotalMoney);
                    parameters.Add("@OtherTotal", BuyInvoiceBillEntity.OtherTotal);
                    parameters.Add("@NTotalMoney", BuyInvoiceBillEntity.NTotalMoney);
                    parameters.Add("@NTotalInMoney", BuyInvoiceBillEntity.NTotalInMoney);
                    parameters.Add("@NTaxTotalMoney", BuyInvoiceBillEntity.NTaxTotalMoney);
                    parameters.Add("@IfYearBill", BuyInvoiceBillEntity.IfYearBill);
                    // The insert procedure reports the new bill id, or a negative code, through
                    // this output parameter.
                    parameters.Add("@returnValue", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);

                    IDbContext.Execute("Gp_InsertInvoiceIndex", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
  
                    // The output value can only be read after Execute has returned.
                    result = parameters.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // The original exception is only logged. The caller gets the generic message
                    // through BillHandleResultException.
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // Only negative values count as failure, and the code is appended to the message,
                // so -2 gives a message ending in " -2". Zero passes this check.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", result));
                }
                // Writing the id back here gives the detail rows, custom columns and seed their
                // BillNumberID.
                BuyInvoiceBillEntity.BillNumberID = result;

            }
            else
            {
                try
                {
                    var parameters = new SqlDbParameters();
                    // The update finds the header by its existing BillNumberID, which stays
                    // unchanged.
                    parameters.Add("@BillNumberID", BuyInvoiceBillEntity.BillNumberID);

                    parameters.Add("@BillDate", BuyInvoiceBillEntity.BillDate);
                    parameters.Add("@BillCode", BuyInvoiceBillEntity.BillCode);
                    parameters.Add("@BillType", BuyInvoiceBillEntity.BillType);
                    parameters.Add("@InvoiceType", BuyInvoiceBillEntity.InvoiceType);
                    parameters.Add("@InvoiceCode", BuyInvoiceBillEntity.InvoiceCode);                  

                    parameters.Add("@Comment", BuyInvoiceBillEntity.Comment);
                    parameters.Add("@Explain", BuyInvoiceBillEntity.Explain);

                    parameters.Add("@BID", BuyInvoiceBillEntity.BID);
                    parameters.Add("@EID", BuyInvoiceBillEntity.EID);
                    parameters.Add("@DID", BuyInvoiceBillEntity.DID);

                    parameters.Add("@SID", BuyInvoiceBillEntity.SID);
                    parameters.Add("@CID", BuyInvoiceBillEntity.CID);
                    parameters.Add("@Rate", BuyInvoiceBillEntity.Rate);

                    parameters.Add("@DealBID", BuyInvoiceBillEntity.DealBID);

                    parameters.Add("@Maker", SessionManager.EID);                
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@Auditor", BuyInvoiceBillEntity.CheckerId);             

                    // Sends the server's local current time as the update time. The entity's
                    // LastUpdateTime is not used.
                    parameters.Add("@LastUpdateTime", DateTime.Now);
                    parameters.Add("@Tax", BuyInvoiceBillEntity.Tax);
                    parameters.Add("@TotalQty", BuyInvoiceBillEntity.TotalQty);
                    parameters.Add("@TotalMoney", BuyInvoiceBillEntity.TotalMoney);
                    parameters.Add("@TaxTotalMoney", BuyInvoiceBillEntity.TaxTotalMoney);

                    parameters.Add("@OtherTotal", BuyInvoiceBillEntity.OtherTotal);
                    parameters.Add("@NTotalMoney", BuyInvoiceBillEntity.NTotalMoney);
                    parameters.Add("@NTotalInMoney", BuyInvoiceBillEntity.NTotalInMoney);
                    parameters.Add("@NTaxTotalMoney", BuyInvoiceBillEntity.NTaxTotalMoney);
                    parameters.Add("@IfYearBill", BuyInvoiceBillEntity.IfYearBill);

                    // No return value is read on update, so only an exception counts as failure
                    // here.
                    IDbContext.Execute("Gp_UpdateInvoiceIndex", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
            }
        }
        #endregion

        #region BillDetail

        /// <summary>
        /// Copies every detail line into a DataTable and sends it as one table parameter. All lines
        /// are written in one call inside the save transaction.
        /// </summary>
        private void BillDetailDTSave()
        {            
            // This list sets the table's columns and their order. A column added here needs a
            // matching row assignment below and a matching field in what the procedure reads. A
            // name assigned below but missing here makes the row indexer throw.
            var columnsName = new[] { "BillNumberID", "BillType", "FromBillNumberID", "FromBillType", "FromBillID"
                , "KID","PID","Remarks","SID","RedWord","CargoID","ItemID","GoodsNumber","UID","Qty","Price","NPrice"
                ,"Total","NTotal","Discount","DiscountPrice","NDiscountPrice","DiscountTotal","NDiscountTotal","Tax"
                ,"TaxPrice","NTaxPrice","TaxTotal","NTaxTotal","TaxMoney","NTaxMoney","MUID","IsBaseUnitID","MQty"
                ,"MUnitRate","MUnitMsg","MPrice","NMPrice","MDiscountPrice","NMDiscountPrice","MTaxPrice","NMTaxPrice"
                ,"FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","ShowOrder","ProduceDate","ValidDate",
            };

            var dtDetails = new DataTable();
            foreach (var columnsname in columnsName)
            {
                // Columns are added by name only, so each one gets the DataTable default type of
                // string.
                dtDetails.Columns.Add(columnsname);
            }

            // An empty Details list still produces a table with no rows, and the procedure is
            // still called with it.
            foreach (var item in BuyInvoiceBillEntity.Details)
            {
                var dr = dtDetails.NewRow();

                // Every row takes its id and type from the header, not from the line, so each row
                // matches the header just saved. For a new bill this is the id the insert
                // assigned.
                dr["BillNumberID"] = BuyInvoiceBillEntity.BillNumberID;
                dr["BillType"] = Convert.ToInt32(BuyInvoiceBillEntity.BillType);

                dr["FromBillNumberID"] = item.FromBillNumberID;
                dr["FromBillType"] = item.FromBillType;
                dr["FromBillID"] = item.FromBillID;
                dr["KID"] = item.KID;

                dr["PID"] = item.PID;
                dr["Remarks"] = item.Remarks;
                dr["SID"] = item.SID == 0 ? BuyInvoiceBillEntity.SID : item.SID;
                dr["RedWord"] = item.RedWord;
                dr["CargoID"] = item.CargoID;
                dr["ItemID"] = item.ItemID;
                dr["GoodsNumber"] = item.GoodsNumber;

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
                dr["IsBaseUnitID"] = item.IsBaseUnitID;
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
                dr["ShowOrder"] = item.ShowOrder;

                dr["ProduceDate"] = item.ProduceDate;
                dr["ValidDate"] = item.ValidDate;
                dtDetails.Rows.Add(dr);
            }

            try
            {
                var parameters = new SqlDbParameters();
                // The whole table goes into one parameter, so the procedure receives every line
                // together.
                parameters.Add("@details", dtDetails);
                IDbContext.Execute("Gp_InsertInvoiceBillDT", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                // Like the header steps, this logs the real exception and reports only a generic
                // message to Save.
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
        #endregion
    }
}
