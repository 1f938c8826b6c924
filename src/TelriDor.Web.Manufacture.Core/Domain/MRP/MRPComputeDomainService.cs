/*
 * Saves an MRP computation bill through one stored procedure call. Save checks that the context
 * carries a database context and an entity, and that the tenant's account is active. It then goes
 * through SaveCore to BillIndexSave, which packs the bill header, the MRPConfig settings and six
 * detail lists into scalar parameters and DataTables. These go to GP_InsertMRPBill inside the
 * transaction held by the context. The procedure's integer output is stored on the entity as
 * BillNumberID, and Save reports it together with the entity's BillCode. The session field
 * supplies the tenant id for the account check and the user id recorded as Maker.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;
using System;
using System.Data;
using System.Data.SqlClient;
using static JalviTec.ORM.SqlParameters;

namespace TelriDor.Web.Manufacture.Core.Domain.MRP
{
    /// <summary>
    /// Domain service for saving MRP bills. It builds on BillBaseDominService and is registered as
    /// a transient dependency.
    /// </summary>
    public class MRPComputeDomainService : BillBaseDominService, IMRPComputeDomainService, ISaveBillDomainProvider<MRPIndexEntity>, ITransientDependency
    {
        /// <summary>
        /// Ambient session. TenantId is read for the account check and UserId for the Maker
        /// parameter, so the caller never supplies the maker on the entity.
        /// </summary>
        readonly ITelriDorSession session;

        /// <summary>
        /// The dogs service only goes to the base class; this class keeps just the session.
        /// </summary>
        public MRPComputeDomainService(ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            this.session = session;
        }

        /// <summary>
        /// Settable logger that defaults to IocInstance.Log. Both catch blocks in BillIndexSave
        /// write the caught exception here before reporting an error.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        #region 单据保存

        /// <summary>
        /// 单据保存统一入口
        /// 1，检查账户是否有效动
        /// 2，保存单据
        /// </summary>
        /// <param name="context">领域实体上下文</param>
        /// <returns></returns>
        public BillHandleResult Save(DomainEntityContext<MRPIndexEntity> context)
        {
            var dbCtx = context.dbContext;
            var model = context.Entity;
            // Both the database context and the entity are needed later. A missing one stops the
            // save with a NullReferenceException whose message is "Save", before any database call
            // is made.
            if (dbCtx == null || model == null)
            {
                throw new NullReferenceException("Save");
            }
            //1，检查账户是否有效动
            BillPublicService.CommonDomain.CommonDomainValidator commonDomain = new BillPublicService.CommonDomain.CommonDomainValidator(context.dbContext);
            // This validation runs before SaveCore, so the account check comes before the stored
            // procedure inserts anything.
            commonDomain.CheckAccountActived(session.TenantId);

            //2，保存单据
            SaveCore(context);

            // BillCode is read after SaveCore, but SaveCore only assigns BillNumberID. The message
            // therefore shows the code the entity already carried when it was passed in.
            string str = string.Format("保存成功！系统自动生成MRP运算单据编号{0}", model.BillCode);
            // BillNumberid here is the value the stored procedure returned, which SaveCore wrote
            // onto the entity.
            return new BillHandleResult()
            {
                BillNumberid = model.BillNumberID,
                BillDate = model.BillDate,
                Type = MsgType.WithOk,
                Message = str
            };
        }

        void SaveCore(DomainEntityContext<MRPIndexEntity> context)
        {
            var dbCtx = context.dbContext;
            // The procedure's output code becomes the entity's BillNumberID, so Save can return it
            // to the caller.
            context.Entity.BillNumberID = BillIndexSave(context);
        }

        /// <summary>
        /// 创建MRP单据
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private long BillIndexSave(DomainEntityContext<MRPIndexEntity> context)
        {
            var dbCtx = context.dbContext;
            var info = context.Entity;
            // Holds the procedure's @returnValue. It stays 0 until the Execute call sets the
            // output parameter.
            int r = 0;
            try
            {
                //准备参数
                var para = new SqlDbParameters();

                para.Add("@BillNumberID", info.BillNumberID);
                para.Add("@BillDate", info.BillDate);
                para.Add("@BillCode", info.BillCode);
                para.Add("@BillType", info.BillType);
                // Maker comes from the session user, not from the entity.
                para.Add("@Maker", this.session.UserId);
                para.Add("@IfSelfMade", info.IfSelfMade);
                para.Add("@IfSubcontract", info.IfSubcontract);
                para.Add("@IfBuy", info.IfBuy);
                para.Add("@IsAdjust", info.IsAdjust);
                // The entity's MRPConfig must be non-null from here on, because every
                // configuration flag is read from it and passed as its own parameter.
                para.Add("@ExpandLevel", info.MRPConfig.ExpandLevel);
                para.Add("@AheadDay", info.MRPConfig.AheadDay);
                para.Add("@IfUseMaterial", info.MRPConfig.IfUseMaterial);
                para.Add("@IfAccountQty", info.MRPConfig.IfAccountQty);
                para.Add("@IfWorkShopQty", info.MRPConfig.IfWorkShopQty);
                para.Add("@IfSubcontractQty", info.MRPConfig.IfSubcontractQty);
                para.Add("@IfBuyOrderQty", info.MRPConfig.IfBuyOrderQty);
                para.Add("@IfProductQty", info.MRPConfig.IfProductQty);
                para.Add("@IfAllotQty", info.MRPConfig.IfAllotQty);
                para.Add("@IfSaleOrderQty", info.MRPConfig.IfSaleOrderQty);
                para.Add("@IfOccupyQty", info.MRPConfig.IfOccupyQty);
                para.Add("@IfWasteQty", info.MRPConfig.IfWasteQty);
                para.Add("@IfReachDate", info.MRPConfig.IfReachDate);
                para.Add("@IfEndDate", info.MRPConfig.IfEndDate);
                para.Add("@IfBuyOverDue", info.MRPConfig.IfBuyOverDue);
                para.Add("@IfSaleOverDue", info.MRPConfig.IfSaleOverDue);
                para.Add("@IfUseMaterialItem", info.MRPConfig.IfUseMaterialItem);
                para.Add("@IfSameCombine", info.MRPConfig.IfSameCombine);
                para.Add("@CombineRule", info.MRPConfig.CombineRule);
                // The id-list strings KIDs, SubcontractBIDs and WIDs become "0" when they are
                // empty or the literal text "undefined". For example, KIDs "" is sent as "0". A
                // null value is not replaced, and the change is written back onto the entity's
                // MRPConfig.
                if (info.MRPConfig.KIDs == "undefined" || info.MRPConfig.KIDs == "")
                    info.MRPConfig.KIDs = "0";
                if (info.MRPConfig.SubcontractBIDs == "undefined" || info.MRPConfig.SubcontractBIDs == "")
                    info.MRPConfig.SubcontractBIDs = "0";
                if (info.MRPConfig.WIDs == "undefined" || info.MRPConfig.WIDs == "")
                    info.MRPConfig.WIDs = "0";
                para.Add("@kids", info.MRPConfig.KIDs);
                para.Add("@wids", info.MRPConfig.WIDs);
                para.Add("@subcontractbids", info.MRPConfig.SubcontractBIDs);

                // Sent as a fixed constant for every save, not read from the entity.
                para.Add("@ImportType", -999);

                //计算需求
                string[] computeBillCols = { "FromBillNumberId", "FromBillType", "FromBillID", "FromBillCode", "RequireDate", "PID", "ItemID", "RequireQty", "BOMType", "Qty" };
                DataTable computebill = new DataTable();
                foreach (var col in computeBillCols)
                {
                    computebill.Columns.Add(col);
                }
                foreach (var item in info.ComputeBill)
                {
                    var t = computebill.NewRow();
                    t["FromBillNumberId"] = item.FromBillnumberID;
                    t["FromBillType"] = item.FromBillType;
                    t["FromBillID"] = item.FromBillID;
                    t["FromBillCode"] = item.FromBillCode;
                    t["RequireDate"] = item.RequireDate;
                    t["PID"] = item.PID;
                    t["ItemID"] = item.ItemID;
                    t["RequireQty"] = item.RequireQty;
                    // BOMType is an enum and is cast so the row holds its numeric value.
                    t["BOMType"] = (int)item.BOMType;
                    t["Qty"] = item.Qty;
                    computebill.Rows.Add(t);
                }
                // Computation demand rows, one per ComputeBill item. An empty list still sends a
                // table with its columns and no rows.
                para.Add("@computebill", computebill);

                //展开需求
                string[] reportBillCols = { "FromBillNumberId", "FromBillType", "FromBillID", "BOMID", "BOMType", "Level", "PID", "IsReplace", "ItemID", "Qty",  "AvailableQty","RequireQty", "AccountQty", "WorkShopQty", "SubcontractQty", "BuyOrderQty", "ProductQty", "AllotQty", "SaleOrderQty", "OccupyQty", "WasteQty", "MaterialPID", "MaterialQty", "ParDetailID", "DetailID", "LossRate" };
                DataTable reportBill = new DataTable();
                foreach (var col in reportBillCols)
                {
                    reportBill.Columns.Add(col);
                }
                foreach (var item in info.ReportBill)
                {
                    var t = reportBill.NewRow();
                    t["FromBillNumberId"] = item.FromBillnumberID;
                    t["FromBillType"] = item.FromBillType;
                    t["FromBillID"] = item.FromBillID;
                    t["BOMID"] = item.BOMID;
                    t["BOMType"] = (int)item.BOMType;
                    t["Level"] = item.Level;
                    t["PID"] = item.PID;
                    t["IsReplace"] = item.IsReplace;
                    t["ItemID"] = item.ItemID;
                    t["Qty"] = item.Qty;
                    t["AvailableQty"] = item.AvailableQty;
                    t["RequireQty"] = item.RequireQty;                     
                    t["AccountQty"] = item.AccountQty;
                    t["WorkShopQty"] = item.WorkShopQty;
                    t["SubcontractQty"] = item.SubcontractQty;
                    t["BuyOrderQty"] = item.BuyOrderQty;
                    t["ProductQty"] = item.ProductQty;
                    t["AllotQty"] = item.AllotQty;
                    t["SaleOrderQty"] = item.SaleOrderQty;
                    t["OccupyQty"] = item.OccupyQty;
                    t["WasteQty"] = item.WasteQty;
                    t["MaterialPID"] = item.MaterialPID;
                    t["MaterialQty"] = item.MaterialQty;
                    t["ParDetailID"] = item.ParDetailID;
                    t["DetailID"] = item.DetailID;
                    t["LossRate"] = item.LossRate;
                    reportBill.Rows.Add(t);
                }
                // Expanded-demand rows, one per ReportBill item.
                para.Add("@reportbill", reportBill);

                //调整计算
                string[] adjustBillCols = { "FromBillNumberId", "FromBillType", "FromBillID", "BOMID", "BOMType", "Level", "PID", "IsReplace", "ItemID", "Qty",  "AvailableQty","RequireQty", "AccountQty", "WorkShopQty", "SubcontractQty", "BuyOrderQty", "ProductQty", "AllotQty", "SaleOrderQty", "OccupyQty", "WasteQty", "MaterialPID", "MaterialQty", "ParDetailID", "DetailID", "LossRate" };
                DataTable adjustBill = new DataTable();
                foreach (var col in adjustBillCols)
                {
                    adjustBill.Columns.Add(col);
                }
                foreach (var item in info.AdjustBill)
                {
                    var t = adjustBill.NewRow();
                    t["FromBillNumberId"] = item.FromBillnumberID;
                    t["FromBillType"] = item.FromBillType;
                    t["FromBillID"] = item.FromBillID;
                    t["BOMID"] = item.BOMID;
                    t["BOMType"] = (int)item.BOMType;
                    t["Level"] = item.Level;
                    t["PID"] = item.PID;
                    t["IsReplace"] = item.IsReplace;
                    t["ItemID"] = item.ItemID;
                    t["Qty"] = item.Qty;
                    t["AvailableQty"] = item.AvailableQty;
                    t["RequireQty"] = item.RequireQty;
                    t["AccountQty"] = item.AccountQty;
                    t["WorkShopQty"] = item.WorkShopQty;
                    t["SubcontractQty"] = item.SubcontractQty;
                    t["BuyOrderQty"] = item.BuyOrderQty;
                    t["ProductQty"] = item.ProductQty;
                    t["AllotQty"] = item.AllotQty;
                    t["SaleOrderQty"] = item.SaleOrderQty;
                    t["OccupyQty"] = item.OccupyQty;
                    t["WasteQty"] = item.WasteQty;
                    t["MaterialPID"] = item.MaterialPID;
                    t["MaterialQty"] = item.MaterialQty;
                    t["ParDetailID"] = item.ParDetailID;
                    t["DetailID"] = item.DetailID;
                    t["LossRate"] = item.LossRate;
                    adjustBill.Rows.Add(t);
                }
                // Adjustment rows, one per AdjustBill item, mapped field for field like the report
                // rows.
                para.Add("@adjustbill", adjustBill);

                //自制
                string[] selfMade = { "MaterialPID", "ItemID", "UpMaterialPID", "PID", "BOMType", "AccountQty", "WorkShopQty", "SubcontractQty", "RequireQty", "Qty", "RequireDate", "StartDate", "EndDate", "WID", "ReachQty", "IsAdjust", "BOMID", "FromBillNumberId", "FromBillType", "FromBillID", "ID", "Level", "ParDetailID", "DetailID", "Remarks", "ShowOrder" };
                DataTable dtbl = new DataTable();
                foreach (var col in selfMade)
                {
                    dtbl.Columns.Add(col);
                }
                // Counter for the ShowOrder column. It records each row's position in the entity's
                // list, so three self-made items get 0, 1 and 2.
                int showorder = 0;
                foreach (var item in info.SelfMadeBill)
                {
                    var t = dtbl.NewRow();
                    t["MaterialPID"] = item.MaterialPID;
                    t["ItemID"] = item.ItemID;
                    t["UpMaterialPID"] = item.UpMaterialPID;
                    t["PID"] = item.PID;
                    t["BOMType"] = (int)item.BOMType;
                    t["AccountQty"] = item.AccountQty;
                    t["WorkShopQty"] = item.WorkShopQty;
                    t["SubcontractQty"] = item.SubcontractQty;
                    t["RequireQty"] = item.RequireQty;
                    t["Qty"] = item.Qty;
                    t["RequireDate"] = item.RequireDate;
                    t["StartDate"] = item.StartDate;
                    t["EndDate"] = item.EndDate;
                    t["WID"] = item.WID;
                    // ReachQty is written as zero on every new row, whatever the item holds.
                    t["ReachQty"] = 0m;
                    t["IsAdjust"] = item.IsAdjust;
                    t["BOMID"] = item.BOMID;
                    t["FromBillNumberId"] = item.FromBillnumberID;
                    t["FromBillType"] = item.FromBillType;
                    t["FromBillID"] = item.FromBillID;
                    t["ID"] = item.ID;
                    t["Level"] = item.Level;
                    t["ParDetailID"] = item.ParDetailID;
                    t["DetailID"] = item.DetailID;
                    t["Remarks"] = item.Remarks;
                    // The counter is written and then incremented, so numbering starts at 0 for
                    // the first item.
                    t["ShowOrder"] = showorder;
                    showorder++;
                    dtbl.Rows.Add(t);
                }
                para.Add("@selfmadebill", dtbl);

                //外协
                string[] subcontract = { "ItemID", "PID", "UpPID", "BOMType", "AccountQty", "WorkShopQty", "SubcontractQty", "RequireQty", "Qty", "Tax", "Price", "NPrice", "Total", "NTotal", "CID", "RequireDate", "StartDate", "EndDate", "BID", "ReachQty", "IsAdjust", "BOMID", "FromBillNumberId", "FromBillType", "FromBillID", "ID", "Level", "ParDetailID", "DetailID","Remarks", "ShowOrder" };
                DataTable subcontractbill = new DataTable();
                foreach (var col in subcontract)
                {
                    subcontractbill.Columns.Add(col);
                }
                // Reset so the subcontract rows number their ShowOrder from 0 again, not after the
                // last self-made row.
                showorder = 0;
                foreach (var item in info.SubcontractBill)
                {
                    var t = subcontractbill.NewRow();
                    t["ItemID"] = item.ItemID;
                    t["PID"] = item.PID;
                    // The UpPID column is filled from the item's UpMaterialPID property.
                    t["UpPID"] = item.UpMaterialPID;
                    t["BOMType"] = (int)item.BOMType;
                    t["AccountQty"] = item.AccountQty;
                    t["WorkShopQty"] = item.WorkShopQty;
                    t["SubcontractQty"] = item.SubcontractQty;
                    t["RequireQty"] = item.RequireQty;
                    t["Qty"] = item.Qty;
                    t["Tax"] = item.Tax;
                    t["Price"] = item.Price;
                    t["NPrice"] = item.NPrice;
                    t["Total"] = item.Total;
                    t["NTotal"] = item.NTotal;
                    t["CID"] = item.CID;
                    t["RequireDate"] = item.RequireDate;
                    t["StartDate"] = item.StartDate;
                    t["EndDate"] = item.EndDate;
                    // The BID column is filled from the item's WorkBID property.
                    t["BID"] = item.WorkBID;
                    t["ReachQty"] = 0m;
                    t["IsAdjust"] = item.IsAdjust;
                    t["BOMID"] = item.BOMID;
                    t["FromBillNumberId"] = item.FromBillnumberID;
                    t["FromBillType"] = item.FromBillType;
                    t["FromBillID"] = item.FromBillID;
                    t["ID"] = item.ID;
                    t["Level"] = item.Level;
                    t["ParDetailID"] = item.ParDetailID;
                    t["DetailID"] = item.DetailID;
                    t["Remarks"] = item.Remarks;
                    t["ShowOrder"] = showorder;
                    showorder++;
                    subcontractbill.Rows.Add(t);
                }
                para.Add("@subcontractbill", subcontractbill);

                //采购
                string[] buyBill = { "ItemID", "PID", "BOMType", "AccountQty", "WorkShopQty", "SubcontractQty", "RequireQty", "RequireMQty", "UID", "Qty", "MQty", "MUID", "MUnitMsg", "MUnitRate", "Tax", "Discount", "Price", "NPrice", "MPrice", "NMPrice", "Total", "NTotal", "DiscountPrice", "MDiscountPrice", "DiscountTotal", "NDiscountPrice", "NMDiscountPrice", "NDiscountTotal", "TaxPrice", "MTaxPrice", "TaxTotal", "NTaxPrice", "NMTaxPrice", "NTaxTotal", "TaxMoney", "NTaxMoney", "PriceSource", "CID", "RequireDate", "StartDate", "BID", "KID", "ReachQty", "IsAdjust", "BOMID", "FromBillNumberId", "FromBillType", "FromBillID", "ID", "Level", "ParDetailID", "DetailID","Remarks", "ShowOrder" };
                DataTable buybill = new DataTable();
                foreach (var col in buyBill)
                {
                    buybill.Columns.Add(col);
                }
                // Reset so the purchase rows number their ShowOrder from 0.
                showorder = 0;
                foreach (var item in info.BuyBill)
                {
                    var t = buybill.NewRow();
                    t["ItemID"] = item.ItemID;
                    t["PID"] = item.PID;
                    t["BOMType"] = (int)item.BOMType;
                    t["AccountQty"] = item.AccountQty;
                    t["WorkShopQty"] = item.WorkShopQty;
                    t["SubcontractQty"] = item.SubcontractQty;
                    t["RequireQty"] = item.RequireQty;
                    // A zero unit rate is replaced by 1 before the division on the next lines, so
                    // the division cannot be by zero. The replacement is kept on the item and is
                    // also what goes into the MUnitRate column.
                    if (item.MUnitRate == 0) item.MUnitRate = 1;
                    // RequireMQty is derived only when it is zero, so a value the caller set is
                    // kept. For example, RequireQty 12 with MUnitRate 6 gives 2 through ToQty.
                    // With a rate that was 0 and is now 1, it gives 12.
                    if (item.RequireMQty == 0)
                        item.RequireMQty = (item.RequireQty / item.MUnitRate).ToQty();
                    t["RequireMQty"] = item.RequireMQty;
                    t["UID"] = item.UID;
                    t["Qty"] = item.Qty;
                    t["MQty"] = item.MQty;
                    t["MUID"] = item.MUID;
                    t["MUnitMsg"] = item.MUnitMsg;
                    t["MUnitRate"] = item.MUnitRate;
                    t["Tax"] = item.Tax;
                    t["Discount"] = item.Discount;
                    t["Price"] = item.Price;
                    t["NPrice"] = item.Price;
                    // A zero MPrice is derived from the base price times the unit rate through
                    // ToPrice. For example, Price 2.5 with MUnitRate 6 gives 15. A non-zero MPrice
                    // is kept as supplied.
                    if (item.MPrice == 0)
                    {
                        item.MPrice = (item.Price * item.MUnitRate).ToPrice();
                        item.NMPrice = item.MPrice;
                    }
                    t["MPrice"] = item.MPrice;
                    t["NMPrice"] = item.MPrice;
                    t["Total"] = item.Total;
                    t["NTotal"] = item.Total;
                    // The discount, tax and tax-money fields are compared with null. Each null
                    // becomes 0, so the row never holds a null for them.
                    t["DiscountPrice"] = item.DiscountPrice != null ? item.DiscountPrice : 0;
                    t["MDiscountPrice"] = item.MDiscountPrice != null ? item.MDiscountPrice : 0;
                    t["DiscountTotal"] = item.DiscountTotal != null ? item.DiscountTotal : 0;
                    t["NDiscountPrice"] = item.NDiscountPrice != null ? item.NDiscountPrice : 0;
                    t["NMDiscountPrice"] = item.NMDiscountPrice != null ? item.NMDiscountPrice : 0;
                    t["NDiscountTotal"] = item.NDiscountTotal != null ? item.NDiscountTotal : 0;
                    t["TaxPrice"] = item.TaxPrice != null ? item.TaxPrice : 0;
                    t["MTaxPrice"] = item.MTaxPrice != null ? item.MTaxPrice : 0;
                    t["TaxTotal"] = item.TaxTotal != null ? item.TaxTotal : 0;
                    t["NTaxPrice"] = item.NTaxPrice != null ? item.NTaxPrice : 0;
                    t["NMTaxPrice"] = item.NMTaxPrice != null ? item.NMTaxPrice : 0;
                    t["NTaxTotal"] = item.NTaxTotal != null ? item.NTaxTotal : 0;
                    t["TaxMoney"] = item.TaxMoney != null ? item.TaxMoney : 0;
                    t["NTaxMoney"] = item.NTaxMoney != null ? item.NTaxMoney : 0;
                    // A null PriceSource becomes an empty string in the row.
                    t["PriceSource"] = item.PriceSource == null ? string.Empty : item.PriceSource;
                    t["CID"] = item.CID;
                    t["RequireDate"] = item.RequireDate;
                    t["StartDate"] = item.StartDate;
                    t["BID"] = item.BID;
                    t["KID"] = item.KID;
                    t["ReachQty"] = 0m;
                    t["IsAdjust"] = item.IsAdjust;
                    t["BOMID"] = item.BOMID;
                    t["FromBillNumberId"] = item.FromBillnumberID;
                    t["FromBillType"] = item.FromBillType;
                    t["FromBillID"] = item.FromBillID;
                    t["ID"] = item.ID;
                    t["Level"] = item.Level;
                    t["ParDetailID"] = item.ParDetailID;
                    t["DetailID"] = item.DetailID;
                    t["Remarks"] = item.Remarks;
                    t["ShowOrder"] = showorder;
                    showorder++;
                    buybill.Rows.Add(t);
                }
                // Purchase rows go last, followed by the output parameter that carries the
                // procedure's result.
                para.Add("@buybill", buybill);


                // Int32 output parameter. It is only readable after Execute returns, which is why
                // the read comes on the line after the call.
                para.Add("@returnValue", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                // Runs on the context's open transaction, so the insert commits or rolls back with
                // the rest of the caller's work.
                dbCtx.Execute("GP_InsertMRPBill", para, dbCtx.Transaction, commandType: CommandType.StoredProcedure);
                r = para.Get<int>("@returnValue");

                // A negative output counts as failure, and the code is added to the message. For
                // example, r = -3 gives a message ending in "-3". Zero or above is kept as the new
                // bill's id.
                if (r < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建MRP单据失败，请确认后重试！ {0}", r));
                }
            }
            catch (SqlException ex)
            {
                // Every SqlException is logged before it is turned into a bill error.
                this.Logger.Error(ex);
                // Class is the SQL Server error severity, and 16 is the level used for user-raised
                // errors. Errors at that level with a message pass the server's own message
                // through. Any other severity, or an empty message, gets the generic failure text.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建MRP单据失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged and reported with the generic failure text,
                // without its own message.
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建MRP单据失败，请确认后重试！");
            }
            // Returned to SaveCore, which stores it on the entity as BillNumberID.
            return r;
        }

        #endregion 单据保存
    }
}
