/*
 * Saves an ask-price bill inside one database transaction. Save opens a context from the factory
 * and stores it and the entity in properties. SaveCore then validates, writes the header through
 * an insert or update stored procedure, writes all detail rows as one table parameter, then saves
 * custom columns and, when configured, the code seed. A BillHandleResultException raised during
 * these steps rolls back and is returned as the result; any other exception rolls back and is
 * rethrown. The steps read shared properties rather than parameters, and every Save reassigns
 * them.
 */
namespace TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain
{
    using System;
    using System.Data;
    using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Validation;
    using TelriDor.Web.CoreModules.Core.Common.Domain;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.DbHelperLib;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Config;
    using Galbenia.Dependency;
    using TelriDor.DbConnection;

    public class AskPriceBillDomainService : IAskPriceBillDomainService, ITransientDependency
    {
        protected DbContext DbContext { get; set; }

        protected AskPriceBillEntity AskPriceBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        protected IAskPriceBillDomainValidator Validator { get; set; }

        public AskPriceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        public BillHandleResult Save(AskPriceBillEntity entity)
        {
            if (entity == null)
            {
                // This fails before any connection or transaction is opened.
                throw new NullReferenceException("entity");
            }

            // The using assigns the DbContext property, so every later step reads this same
            // context and transaction until it is disposed here.
            using (DbContext = DbContextFacotry.Create(""))
            {
                this.DbContext.BeginTransaction();
                try
                {
                    this.AskPriceBillEntity = entity;
                    this.SaveCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Validation failures and the wrapped stored-procedure failures arrive here.
                    // They become the returned result instead of propagating.
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Unexpected exceptions still undo the partial header and detail writes before
                    // being rethrown.
                    this.DbContext.Rollback();
                    throw;
                }

                // For a new bill, BillNumberId has been replaced by the id from the insert
                // procedure, so the caller receives the generated id.
                return new BillHandleResult
                {
                    BillNumberid = this.AskPriceBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        private void SaveCore()
        {
            // The helper and validator are rebuilt on each save so they use the current context
            // and entity.
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.Validator = new AskPriceBillDomainValidator(this.DbContext, this.AskPriceBillEntity);
            // Validation runs before any write, so a rejected bill leaves nothing to roll back.
            this.Validator.ProcessValidation();
            this.BillIndexSave();
            // The header is saved before the details because each detail row copies BillNumberId.
            // For a new bill that id is only known after the insert: -1 becomes, say, 57, and
            // every row gets 57.
            this.BillDetailDTSave();

            //保存常规字段
            this.BaseUtil.CustomColumnsSave(this.AskPriceBillEntity.BillNumberId, (int)this.AskPriceBillEntity.BillType, this.AskPriceBillEntity.UserDefineIndex, this.AskPriceBillEntity.UserDefineDetail);

            //保存编号种子
            if (UserConfigSetting.BillCodeCreateTime == "0") this.BaseUtil.SaveSeed(this.AskPriceBillEntity.BillNumberId, this.AskPriceBillEntity.BillDate, this.AskPriceBillEntity.BillType, this.AskPriceBillEntity.BillCode);
        }

        private void BillIndexSave()
        {
            // BillNumberId -1 marks a bill not yet stored. Any other value updates the existing
            // header.
            if(this.AskPriceBillEntity.BillNumberId == -1)
            {
                int result = 0;
                var dp = new SqlDbParameters();
                try
                {
                    dp.Add("BillDate", this.AskPriceBillEntity.BillDate);
                    dp.Add("BillCode", this.AskPriceBillEntity.BillCode);
                    dp.Add("BillType", this.AskPriceBillEntity.BillType);
                    dp.Add("Comment", this.AskPriceBillEntity.Comment);
                    dp.Add("Explain", this.AskPriceBillEntity.Explain);

                    dp.Add("BID", this.AskPriceBillEntity.BID);
                    dp.Add("DealBID", this.AskPriceBillEntity.DealBID);
                    dp.Add("DID", this.AskPriceBillEntity.DID);
                    dp.Add("EID", this.AskPriceBillEntity.EID);
                    dp.Add("Maker", this.AskPriceBillEntity.Maker);
                    dp.Add("TotalQty", this.AskPriceBillEntity.TotalQty);

                    dp.Add("CID", this.AskPriceBillEntity.CID);
                    dp.Add("RATE", this.AskPriceBillEntity.RATE);
                    dp.Add("Discount", this.AskPriceBillEntity.Discount);
                    dp.Add("Tax", this.AskPriceBillEntity.Tax);
                    dp.Add("TotalMoney", this.AskPriceBillEntity.TotalMoney);
                    dp.Add("NTotalMoney", this.AskPriceBillEntity.NTotalMoney);

                    dp.Add("Period", this.AskPriceBillEntity.Period);
                    dp.Add("SID", this.AskPriceBillEntity.SID);

                    dp.Add("IfAudit", this.AskPriceBillEntity.IfAudit);
                    dp.Add("IfBargainOn", this.AskPriceBillEntity.IfBargainOn);

                    dp.Add("ImportType", this.AskPriceBillEntity.ImportType);

                    // The procedure reports the new header id, or a failure code, through this
                    // output parameter.
                    dp.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    this.DbContext.Execute("Gp_InsertQuotePriceIndex", dp, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    result = dp.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // The database error is logged and replaced with a bill error, so Save returns
                    // a message instead of rethrowing.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative return value counts as failure and is shown in the message. A return
                // of -2, for example, yields a message ending in -2.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {result}");
                }

                // Writing the id back on the entity is what lets BillDetailDTSave and Save use the
                // new id.
                this.AskPriceBillEntity.BillNumberId = result;
            }
            else
            {
                try
                {
                    var dp = new SqlDbParameters();
                    // The update finds the header by this id. Maker is not sent, so the original
                    // maker is not changed.
                    dp.Add("@BillNumberId", this.AskPriceBillEntity.BillNumberId);
                    dp.Add("BillDate", this.AskPriceBillEntity.BillDate);
                    dp.Add("BillCode", this.AskPriceBillEntity.BillCode);
                    dp.Add("BillType", this.AskPriceBillEntity.BillType);
                    dp.Add("Comment", this.AskPriceBillEntity.Comment);
                    dp.Add("Explain", this.AskPriceBillEntity.Explain);

                    dp.Add("BID", this.AskPriceBillEntity.BID);
                    dp.Add("DealBID", this.AskPriceBillEntity.DealBID);
                    dp.Add("DID", this.AskPriceBillEntity.DID);
                    dp.Add("EID", this.AskPriceBillEntity.EID);
                    // The reviser comes from the current session, not from the entity's Reviser
                    // property.
                    dp.Add("Reviser", SessionManager.EID);
                    dp.Add("TotalQty", this.AskPriceBillEntity.TotalQty);

                    dp.Add("CID", this.AskPriceBillEntity.CID);
                    dp.Add("RATE", this.AskPriceBillEntity.RATE);
                    dp.Add("Discount", this.AskPriceBillEntity.Discount);
                    dp.Add("Tax", this.AskPriceBillEntity.Tax);
                    dp.Add("TotalMoney", this.AskPriceBillEntity.TotalMoney);
                    dp.Add("NTotalMoney", this.AskPriceBillEntity.NTotalMoney);

                    dp.Add("Period", this.AskPriceBillEntity.Period);
                    dp.Add("SID", this.AskPriceBillEntity.SID);

                    dp.Add("IfAudit", this.AskPriceBillEntity.IfAudit);
                    dp.Add("IfBargainOn", this.AskPriceBillEntity.IfBargainOn);

                    dp.Add("ImportType", this.AskPriceBillEntity.ImportType);

                    this.DbContext.Execute("Gp_UpdateQuotePriceIndex", dp, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
            }
        }

        private void BillDetailDTSave()
        {
            // These names define the columns of the DataTable passed as @details, and each row
            // below is filled by the same names.
            var columns = new[] {
                "BillNumberID",
                "PID",
                "Remarks",
                "SID",
                "RedWord",
                "UID",
                "Qty",
                "Price",
                "NPrice",
                "Total",
                "NTotal",
                "Discount",
                "DiscountPrice",
                "NDiscountPrice",
                "DiscountTotal",
                "NDiscountTotal",
                "Tax",
                "TaxPrice",
                "NTaxPrice",
                "TaxTotal",
                "NTaxTotal",
                "TaxMoney",
                "NTaxMoney",

                "MUID",
                "IsBaseUnitID",
                "MQty",
                "MUnitRate",
                "MUnitMsg",
                "MPrice",
                "NMPrice",
                "MDiscountPrice",
                "NMDiscountPrice",
                "MTaxPrice",
                "NMTaxPrice",

                "FloatUID",
                "FloatUnitRate",
                "FloatUnitMsg",
                "FloatQty",
                "ItemID",
                "ShowOrder",
                "UseQty",
                "Draft",

                "PriceSource",
                "BillType",
                "StartDate",
                "ExpiryDate"
            };

            // Display order follows the list position: three details get 1, 2 and 3, whatever
            // their own ShowOrder holds.
            int showOrder = 1;

            //表体
            DataTable table = new DataTable();

            foreach(string col in columns)
            {
                // Columns are added without a type, so DataTable gives each one the default string
                // type and converts the assigned values to text.
                table.Columns.Add(col);
            }

            // A null Details list throws here. An empty list still sends an empty table to the
            // procedure.
            foreach(var detail in this.AskPriceBillEntity.Details)
            {
                DataRow row = table.NewRow();
                // The header id and SID are copied from the header onto every row; the detail's
                // own BillNumberID and SID are not used.
                row["BillNumberID"] = this.AskPriceBillEntity.BillNumberId;
                row["PID"] = detail.PID;
                row["Remarks"] = detail.Remarks;
                row["SID"] = this.AskPriceBillEntity.SID;
                row["RedWord"] = detail.RedWord;
                row["UID"] = detail.UID;
                row["Qty"] = detail.Qty;
                row["Price"] = detail.Price;
                row["NPrice"] = detail.NPrice;
                row["Total"] = detail.Total;
                row["NTotal"] = detail.NTotal;
                row["Discount"] = detail.Discount;
                row["DiscountPrice"] = detail.DiscountPrice;
                row["NDiscountPrice"] = detail.NDiscountPrice;
                row["DiscountTotal"] = detail.DiscountTotal;
                row["NDiscountTotal"] = detail.NDiscountTotal;
                row["Tax"] = detail.Tax;
                row["TaxPrice"] = detail.TaxPrice;
                row["NTaxPrice"] = detail.NTaxPrice;
                row["TaxTotal"] = detail.TaxTotal;
                row["NTaxTotal"] = detail.NTaxTotal;
                row["TaxMoney"] = detail.TaxMoney;
                row["NTaxMoney"] = detail.NTaxMoney;

                row["MUID"] = detail.MUID;
                // This is derived rather than taken from the detail: MUID 4 with UID 4 gives 1,
                // and MUID 4 with UID 2 gives 0.
                row["IsBaseUnitID"] = detail.MUID == detail.UID ? 1 : 0;
                row["MQty"] = detail.MQty;
                row["MUnitRate"] = detail.MUnitRate;
                row["MUnitMsg"] = detail.MUnitMsg;
                row["MPrice"] = detail.MPrice;
                row["NMPrice"] = detail.NMPrice;
                row["MDiscountPrice"] = detail.MDiscountPrice;
                row["NMDiscountPrice"] = detail.NMDiscountPrice;
                row["MTaxPrice"] = detail.MTaxPrice;
                row["NMTaxPrice"] = detail.NMTaxPrice;

                row["FloatUID"] = detail.FloatUID;
                row["FloatUnitRate"] = detail.FloatUnitRate;
                row["FloatUnitMsg"] = detail.FloatUnitMsg;
                row["FloatQty"] = detail.FloatQty;
                row["ItemID"] = detail.ItemID;
                row["ShowOrder"] = showOrder++;
                row["UseQty"] = detail.UseQty;
                // Every row is written as a draft whatever the detail's Draft holds.
                row["Draft"] = true;

                row["PriceSource"] = detail.PriceSource;
                row["BillType"] = detail.BillType;
                row["StartDate"] = detail.StartDate;
                row["ExpiryDate"] = detail.ExpiryDate;

                table.Rows.Add(row);
            }

            try
            {
                var dp = new SqlDbParameters();
                // All rows go to the procedure in one call as a single table parameter.
                dp.Add("@details", table);
                this.DbContext.Execute("Gp_InsertAskPriceBillDT", dp, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
