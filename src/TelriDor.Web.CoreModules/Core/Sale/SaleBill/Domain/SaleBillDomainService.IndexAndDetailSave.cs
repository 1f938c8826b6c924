/*
 * Persists the sale bill held in SaleBillEntity through stored procedures that run inside
 * IDbContext.Transaction. BillIndexSave writes the bill header. When BillNumberId is -1 it inserts
 * a new header and stores the returned id on the entity; otherwise it updates the existing header.
 * BillDetailDTSave then sends the detail lines, serial numbers, promotions and fee lines, all
 * stamped with that BillNumberId, so for a new bill the header save has to run first. In both
 * methods, database and other errors are logged and turned into BillHandleResultException
 * messages.
 */
using Galbenia;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.FrameWorks;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using JalviTec.ORM;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    public partial class SaleBillDomainService : ISaleBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 单据索引保存
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 marks a bill with no header row yet, so it takes the insert
            // path. Any other value is treated as an existing header id and takes the update path.
            if (SaleBillEntity.BillNumberId == -1)
            {
                // Result stays 0 unless the procedure sets its output, and it becomes the new
                // BillNumberId after the checks below.
                int Result = 0;
                try
                {
                    // The insert list differs from the update list: it sends @Maker from the
                    // entity, @Draft and @BeforePromoBillnumberID. It does not send @BillNumberId,
                    // @Reviser, @isAllModify or @strMsg.
                    var param = new SqlDbParameters();
                    param.Add("@BillDate", SaleBillEntity.BillDate);
                    param.Add("@BillCode", SaleBillEntity.BillCode);
                    param.Add("@BillType", SaleBillEntity.BillType);
                    param.Add("@Comment", SaleBillEntity.Comment);
                    param.Add("@AID", SaleBillEntity.AID);
                    param.Add("@BID", SaleBillEntity.BID);
                    param.Add("@EID", SaleBillEntity.EID);
                    param.Add("@KOutID", SaleBillEntity.KOutID);
                    param.Add("@DID", SaleBillEntity.DID);
                    param.Add("@SID", SaleBillEntity.SID);
                    param.Add("@DealBID", SaleBillEntity.DealBID);
                    param.Add("@CID", SaleBillEntity.CID);
                    param.Add("@Rate", SaleBillEntity.Rate);
                    param.Add("@Maker", SaleBillEntity.Maker);
                    param.Add("@TotalMoney", SaleBillEntity.TotalMoney);
                    param.Add("@ntotalmoney", SaleBillEntity.NTotalMoney);
                    param.Add("@TotalInMoney", SaleBillEntity.TotalInMoney);
                    param.Add("@ntotalinmoney", SaleBillEntity.NTotalInMoney);
                    param.Add("@IniCompleteTotal", SaleBillEntity.IniCompleteTotal);
                    param.Add("@IniNCompleteTotal", SaleBillEntity.IniNCompleteTotal);
                    param.Add("@CompleteTotal", SaleBillEntity.CompleteTotal);
                    param.Add("@NCompleteTotal", SaleBillEntity.NCompleteTotal);
                    param.Add("@preferencemoney", SaleBillEntity.PreferenceMoney);
                    param.Add("@npreferencemoney", SaleBillEntity.NPreferenceMoney);
                    param.Add("@TotalQty", SaleBillEntity.TotalQty);
                    param.Add("@Discount", SaleBillEntity.Discount);
                    param.Add("@Tax", SaleBillEntity.Tax);
                    param.Add("@Period", SaleBillEntity.Period);
                    param.Add("@Explain", SaleBillEntity.Explain);
                    // The header is always inserted with the draft flag set to true, whatever the
                    // entity holds.
                    param.Add("@Draft", true);
                    param.Add("@WayBillCode", SaleBillEntity.WayBillcode);
                    param.Add("@ArticlesNumber", SaleBillEntity.ArticlesNumber);
                    param.Add("@PackWay", SaleBillEntity.PackWay);
                    param.Add("@CarrierUnitID", SaleBillEntity.CarrierUnitID);
                    param.Add("@AlertDay", SaleBillEntity.AlertDay);
                    param.Add("@IfAudit", SaleBillEntity.IfAudit);
                    param.Add("@VipCardID", SaleBillEntity.VipId);
                    param.Add("@FromBillNumberID", SaleBillEntity.FromBillNumberID);
                    param.Add("@FromBillType", SaleBillEntity.FromBillType);
                    param.Add("@CostSale", SaleBillEntity.CostSale);
                    // The multi-account flag is derived rather than stored. It is true only when
                    // MultAType has more than one entry, so a count of 1 or 0 sends false.
                    param.Add("@IfMulAccount", SaleBillEntity.MultAType.Count > 1);
                    param.Add("@isini", SaleBillEntity.IsIni);
                    param.Add("@SettleStyle", SaleBillEntity.SettleStyle);
                    param.Add("@SettleState", SaleBillEntity.SettleState);
                    param.Add("@ARAPACID", SaleBillEntity.ARAPACID);
                    param.Add("@ATID", SaleBillEntity.Atid);
                    param.Add("@DeliveryAddress", SaleBillEntity.DeliveryAddress);
                    param.Add("@IsLend", SaleBillEntity.IsLend);
                    param.Add("@importtype", SaleBillEntity.ImportType);
                    param.Add("@DiscountMoney", SaleBillEntity.DiscountMoney);
                    param.Add("@NDiscountMoney", SaleBillEntity.NDiscountMoney);
                    param.Add("@ServiceDiscountMoney", SaleBillEntity.ServiceDiscountMoney);
                    param.Add("@NServiceDiscountMoney", SaleBillEntity.NServiceDiscountMoney);
                    param.Add("@TaxMoney", SaleBillEntity.TaxMoney);
                    param.Add("@NTaxMoney", SaleBillEntity.NTaxMoney);
                    param.Add("@PrePriceNum", SaleBillEntity.PrePriceNum);
                    param.Add("@BeforePromoBillnumberID", SaleBillEntity.BeforePromoteBillnumberId);
                    param.Add("@feepaytype", SaleBillEntity.FeePayType);
                    param.Add("@totalfee", SaleBillEntity.TotalFee);
                    param.Add("@ntotalfee", SaleBillEntity.NTotalFee);
                    param.Add("@feetotalinmoney", SaleBillEntity.FeeTotalInMoney);
                    param.Add("@nfeetotalinmoney", SaleBillEntity.NFeeTotalInMoney);
                    // The output parameter receives the procedure's result, which is the new
                    // header id or a negative failure code. Its initial 0 is only a placeholder
                    // for the output slot.
                    param.Add("@returnValue", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    // The call is enlisted in the shared transaction, so if a later step of the
                    // save fails, the inserted header can be rolled back with the rest.
                    IDbContext.Execute("Gp_InsertSaleIndex", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // The output value can be read only after Execute has returned. A negative
                    // value is handled below rather than here.
                    Result = param.Get<int>("@returnValue");
                }
                catch (SqlException e)
                {
                    // The exception is logged before it is replaced, because the message thrown
                    // next may hide the original error detail from the caller.
                    Logger.Error(e);
                    // Severity 16 is the level SQL Server uses for user-raised errors such as
                    // RAISERROR from a procedure. Those messages are passed straight to the user,
                    // while other SQL failures get the fixed creation-failure text.
                    if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    // Non-SQL failures, such as parameter binding errors, always get the fixed
                    // creation-failure message.
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative return code becomes an error that includes the number, for example
                // "... {0}" with -3 shows -3. Zero and positive values pass this check.
                if (Result < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", Result));
                }
                // Writing the id back onto the entity is what lets BillDetailDTSave and its
                // appenders stamp every child row with this header.
                SaleBillEntity.BillNumberId = Result;
            }
            else
            {
                // In the update path, the procedure reports success or failure through @intReturn
                // and gives a text reason through @strMsg.
                int Result = 0;
                string strMsg = string.Empty;
                try
                {
                    // The update list adds @BillNumberId, sends @Reviser from the session instead
                    // of @Maker, and adds @isAllModify. It leaves out @Draft and
                    // @BeforePromoBillnumberID.
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberId", SaleBillEntity.BillNumberId);
                    param.Add("@BillDate", SaleBillEntity.BillDate);
                    param.Add("@BillCode", SaleBillEntity.BillCode);
                    param.Add("@BillType", SaleBillEntity.BillType);
                    param.Add("@Comment", SaleBillEntity.Comment);
                    param.Add("@AID", SaleBillEntity.AID);
                    param.Add("@BID", SaleBillEntity.BID);
                    param.Add("@EID", SaleBillEntity.EID);
                    param.Add("@KOutID", SaleBillEntity.KOutID);
                    param.Add("@DID", SaleBillEntity.DID);
                    param.Add("@SID", SaleBillEntity.SID);
                    param.Add("@DealBID", SaleBillEntity.DealBID);
                    param.Add("@CID", SaleBillEntity.CID);
                    param.Add("@Rate", SaleBillEntity.Rate);
                    // The reviser is the current session user (SessionManager.EID), not a value
                    // taken from the entity.
                    param.Add("@Reviser", SessionManager.EID);
                    param.Add("@TotalMoney", SaleBillEntity.TotalMoney);
                    param.Add("@ntotalmoney", SaleBillEntity.NTotalMoney);
                    param.Add("@TotalInMoney", SaleBillEntity.TotalInMoney);
                    param.Add("@ntotalinmoney", SaleBillEntity.NTotalInMoney);
                    param.Add("@IniCompleteTotal", SaleBillEntity.IniCompleteTotal);
                    param.Add("@IniNCompleteTotal", SaleBillEntity.IniNCompleteTotal);
                    param.Add("@CompleteTotal", SaleBillEntity.CompleteTotal);
                    param.Add("@NCompleteTotal", SaleBillEntity.NCompleteTotal);
                    param.Add("@preferencemoney", SaleBillEntity.PreferenceMoney);
                    param.Add("@npreferencemoney", SaleBillEntity.NPreferenceMoney);
                    param.Add("@TotalQty", SaleBillEntity.TotalQty);
                    param.Add("@Discount", SaleBillEntity.Discount);
                    param.Add("@Tax", SaleBillEntity.Tax);
                    param.Add("@Period", SaleBillEntity.Period);
                    param.Add("@Explain", SaleBillEntity.Explain);
                    param.Add("@WayBillCode", SaleBillEntity.WayBillcode);
                    param.Add("@ArticlesNumber", SaleBillEntity.ArticlesNumber);
                    param.Add("@PackWay", SaleBillEntity.PackWay);
                    param.Add("@CarrierUnitID", SaleBillEntity.CarrierUnitID);
                    param.Add("@AlertDay", SaleBillEntity.AlertDay);
                    param.Add("@IfAudit", SaleBillEntity.IfAudit);
                    param.Add("@VipCardID", SaleBillEntity.VipId);
                    param.Add("@FromBillNumberID", SaleBillEntity.FromBillNumberID);
                    param.Add("@FromBillType", SaleBillEntity.FromBillType);
                    param.Add("@CostSale", SaleBillEntity.CostSale);
                    // As in the insert path, the flag is true only when MultAType holds more than
                    // one entry.
                    param.Add("@IfMulAccount", SaleBillEntity.MultAType.Count > 1);
                    param.Add("@isini", SaleBillEntity.IsIni);
                    param.Add("@SettleStyle", SaleBillEntity.SettleStyle);
                    param.Add("@SettleState", SaleBillEntity.SettleState);
                    param.Add("@ARAPACID", SaleBillEntity.ARAPACID);
                    param.Add("@ATID", SaleBillEntity.Atid);
                    param.Add("@DeliveryAddress", SaleBillEntity.DeliveryAddress);
                    param.Add("@IsLend", SaleBillEntity.IsLend);
                    param.Add("@importtype", SaleBillEntity.ImportType);
                    param.Add("@DiscountMoney", SaleBillEntity.DiscountMoney);
                    param.Add("@NDiscountMoney", SaleBillEntity.NDiscountMoney);
                    param.Add("@ServiceDiscountMoney", SaleBillEntity.ServiceDiscountMoney);
                    param.Add("@NServiceDiscountMoney", SaleBillEntity.NServiceDiscountMoney);
                    param.Add("@TaxMoney", SaleBillEntity.TaxMoney);
                    param.Add("@NTaxMoney", SaleBillEntity.NTaxMoney);
                    param.Add("@PrePriceNum", SaleBillEntity.PrePriceNum);
                    param.Add("@feepaytype", SaleBillEntity.FeePayType);
                    param.Add("@totalfee", SaleBillEntity.TotalFee);
                    param.Add("@ntotalfee", SaleBillEntity.NTotalFee);
                    param.Add("@feetotalinmoney", SaleBillEntity.FeeTotalInMoney);
                    param.Add("@nfeetotalinmoney", SaleBillEntity.NFeeTotalInMoney);
                    // IsAllModify is passed here and again to the detail procedure, so both calls
                    // see the same modification mode for one save.
                    param.Add("@isAllModify", SaleBillEntity.IsAllModify);
                    param.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    // The string output carries the procedure's own failure text, which is shown
                    // to the user when the return code is negative.
                    param.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateSaleIndex", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // Both outputs are read after the call. Result tells success from failure, and
                    // strMsg gives the reason.
                    Result = param.Get<int>("@intReturn");
                    strMsg = param.Get<string>("@strMsg");
                }
                catch (SqlException e)
                {
                    // The logging and severity-16 pass-through work the same way as in the insert
                    // branch, but the fallback text refers to updating the index.
                    Logger.Error(e);
                    if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // The update path does not change BillNumberId; the entity keeps its existing id.
                if (Result < 0)
                {
                    // The first argument is the condition. A return of -1 gives the specific
                    // message that the draft bill is invalid or deleted. Any other negative value,
                    // such as -2, goes on to the next line and shows strMsg from the procedure.
                    BillHandleResultException.ThrowError(Result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    // This generic update failure is reached for negative codes other than -1,
                    // with the procedure's message added in place of {0}.
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", strMsg));
                }
            }
        }

        /// <summary>
        /// 单据明细保存
        /// </summary>
        private void BillDetailDTSave()
        {
            //处理费用单据明细
            BaseUtil.AppendFeeToTable(SaleBillEntity.FeeDetails, SaleBillEntity.BillType, SaleBillEntity.BillNumberId);
            // These are the names of the detail table columns; every key written to a row below
            // must appear in this list. Each key a row sets must be in this list, or DataRow
            // raises an error when the value is assigned.
            string[] Columns = new string[]{"BillNumberID","PID","Qty","Price","Discount","DiscountPrice","Total"
                                            ,"TaxPrice","TaxTotal","Remarks","OrderBillNumberID","OrderBillID"
                                            ,"OrderBillType","IsBaseUnitID","InputCostPrice","GoodsCostOrder","GoodsNumber"
                                            ,"ProduceDate","ValidDate","GoodsCostPrice","IniCompleteQTY","IniCompleteTotal"
                                            ,"IniNCompleteTotal","CompleteQTY","CompleteTotal","NCompleteTotal","IsInputCostPrice"
                                            ,"Tax","DiscountTotal","KID","SID","TaxMoney","NPrice","NTotal","NDiscountPrice","NDiscountTotal"
                                            ,"NTaxPrice","NTaxTotal","NTaxMoney","CargoId","UID","FloatUID","FloatQty","FloatUnitRate","FloatUnitMsg"
                                            ,"MUID","MQty","MUnitRate","MUnitMsg","MPrice","MDiscountPrice","MTaxPrice","NMPrice","NMDiscountPrice"
                                            ,"NMTaxPrice","ItemId","InvoiceQty","InvoiceMoney","NInvoiceMoney","PriceSource","IsGift","IfPromotion"
                                            ,"ReferCostPrice","PriceStyle","LendBillID","LendBillNumberID","ID","ShowOrder","EID","IsService","PriceDetailID"
                                            ,"PriceRuleID","IsIni","TotalFee","NTotalFee","ShareFee","NShareFee","PBUsercodeID","FromBillNumberID","FromBillID"
                                            ,"FromBillType"};
            // Because the columns are added by name only, each one is typed as string, and each
            // value assigned below is stored in that form.
            var ds = new DataTable();
            // The serial and promotion lists are filled for all lines during the loop, then sent
            // once as separate table parameters beside the detail table.
            var serials = new List<SerialEntity>();
            var promotions = new List<PromotionEntity>();
            foreach (var item in Columns)
            {
                ds.Columns.Add(item);
            }
            // Each detail line adds one row to ds and may add entries to serials and promotions.
            // All of them share the line's __RowIndex, which the detail row also stores as
            // ShowOrder.
            foreach (SaleBillDetailEntity entity in SaleBillEntity.Details)
            {
                //处理序列号单据明细
                BaseUtil.AppendSerialToTable(serials, entity.Serial, entity.Remarks1, entity.Remarks2, SaleBillEntity.BillNumberId, entity.__RowIndex);
                //处理促销单据明细
                BaseUtil.AppendPromotionToTable(promotions, entity.PromotionIDs, SaleBillEntity.BillNumberId, entity.__RowIndex);
                // Every detail row is stamped with the header id set by BillIndexSave. For a new
                // bill, that id exists only after the insert has run.
                DataRow row = ds.NewRow();
                row["BillNumberID"] = SaleBillEntity.BillNumberId;
                row["PID"] = entity.PID;
                row["Qty"] = entity.Qty;
                row["Price"] = entity.Price;
                row["Discount"] = entity.Discount;
                row["DiscountPrice"] = entity.DiscountPrice;
                row["Total"] = entity.Total;
                row["TaxPrice"] = entity.TaxPrice;
                row["TaxTotal"] = entity.TaxTotal;
                row["Remarks"] = entity.Remarks;
                row["OrderBillNumberID"] = entity.OrderBillNumberID;
                row["OrderBillID"] = entity.OrderBillID;
                row["OrderBillType"] = entity.OrderBillType;
                // Example: MUID 5 and UID 5 give 1; MUID 5 and UID 7 give 0.
                row["IsBaseUnitID"] = (entity.MUID == entity.UID) ? 1 : 0; //是否基本计量单位数量
                row["InputCostPrice"] = entity.InputCostPrice;
                row["GoodsCostOrder"] = entity.GoodsCostOrder;
                row["GoodsNumber"] = entity.GoodsNumber;
                row["ProduceDate"] = entity.ProduceDate;
                row["ValidDate"] = entity.ValidDate;
                // The entered cost is sent only when Costing is 3, or when Costing is 4 and this
                // line's CostingMethod is 3; otherwise -1 is sent. For example, Costing 4 with
                // CostingMethod 1 sends -1.
                row["GoodsCostPrice"] = ((UserConfigSetting.Costing == 3) || (UserConfigSetting.Costing == 4 && entity.CostingMethod == 3)) ? entity.GoodsCostPrice : -1;
                row["IniCompleteQTY"] = entity.IniCompleteQTY;
                row["IniCompleteTotal"] = entity.IniCompleteTotal;
                row["IniNCompleteTotal"] = entity.IniNCompleteTotal;
                row["CompleteQTY"] = entity.CompleteQTY;
                row["CompleteTotal"] = entity.CompleteTotal;
                row["NCompleteTotal"] = entity.NCompleteTotal;
                row["IsInputCostPrice"] = entity.IsInputCostPrice;
                row["Tax"] = entity.Tax;
                row["DiscountTotal"] = entity.DiscountTotal;
                row["KID"] = entity.KID;
                row["SID"] = SaleBillEntity.SID;//明细营业员与单据营业员相同
                row["TaxMoney"] = entity.TaxMoney;
                row["NPrice"] = entity.NPrice;
                row["NTotal"] = entity.NTotal;
                row["NDiscountPrice"] = entity.NDiscountPrice;
                row["NDiscountTotal"] = entity.NDiscountTotal;
                row["NTaxPrice"] = entity.NTaxPrice;
                row["NTaxTotal"] = entity.NTaxTotal;
                row["NTaxMoney"] = entity.NTaxMoney;
                row["CargoId"] = entity.CargoID;
                row["UID"] = entity.UID;
                row["FloatUID"] = entity.FloatUID;
                row["FloatQty"] = entity.FloatQty;
                row["FloatUnitRate"] = entity.FloatUnitRate;
                row["FloatUnitMsg"] = entity.FloatUnitMsg;
                row["MUID"] = entity.MUID;
                row["MQty"] = entity.MQty;
                row["MUnitRate"] = entity.MUnitRate;
                row["MUnitMsg"] = entity.MUnitMsg;
                row["MPrice"] = entity.MPrice;
                row["MDiscountPrice"] = entity.MDiscountPrice;
                row["MTaxPrice"] = entity.MTaxPrice;
                row["NMPrice"] = entity.NMPrice;
                row["NMDiscountPrice"] = entity.NMDiscountPrice;
                row["NMTaxPrice"] = entity.NMTaxPrice;
                row["ItemId"] = entity.ItemId;
                row["InvoiceQty"] = entity.InvoiceQty;
                row["InvoiceMoney"] = entity.InvoiceMoney;
                row["NInvoiceMoney"] = entity.NInvoiceMoney;
                row["PriceSource"] = entity.PriceSource;
                // The boolean gift flag is written as 1 or 0 rather than true or false.
                row["IsGift"] = entity.IsGift ? 1 : 0;
                row["IfPromotion"] = entity.IfPromotion;
                row["ReferCostPrice"] = entity.ReferCostPrice;
                row["PriceStyle"] = entity.PriceStyle;
                row["LendBillID"] = entity.LendBillId;
                row["LendBillNumberID"] = entity.LendBillNumberId;
                row["ID"] = entity.ID;
                // ShowOrder holds the same __RowIndex that was passed to the serial and promotion
                // appenders, which ties those entries to this line.
                row["ShowOrder"] = entity.__RowIndex;
                // The handler (EID) and the IsIni flag on each line come from the header, not from
                // the detail entity, so every line carries the header's values.
                row["EID"] = SaleBillEntity.EID;
                row["IsService"] = entity.IsService;
                row["PriceDetailID"] = entity.PriceDetailID;
                row["PriceRuleID"] = entity.PriceRuleID;
                row["IsIni"] = SaleBillEntity.IsIni;
                row["TotalFee"] = entity.TotalFee;
                row["NTotalFee"] = entity.NTotalFee;
                row["ShareFee"] = entity.ShareFee;
                row["NShareFee"] = entity.NShareFee;
                row["PBUsercodeID"] = entity.PBUsercodeID;
                row["FromBillNumberID"] = entity.FromBillNumberID;
                row["FromBillID"] = entity.FromBillID;
                row["FromBillType"] = entity.FromBillType;
                // Each row is added as soon as it is filled. Lines without serials or promotions
                // still produce a detail row.
                ds.Rows.Add(row);
            }
            try
            {
                var param = new SqlDbParameters();
                // The two modification flags let the procedure handle a full-edit save differently
                // from a save where key data changed.
                param.Add("@isAllModify", SaleBillEntity.IsAllModify);
                param.Add("@IsCruxDataModify", SaleBillEntity.IsCruxDataModify);
                // Details, serials, promotions and fee lines go in a single procedure call, so one
                // database failure rejects them all together inside the current transaction.
                param.Add("@details", ds);
                // The lists are turned into DataTables only here, after the loop has filled them.
                param.Add("@serials", serials.ToDataTable<SerialEntity>());
                param.Add("@promotions", promotions.ToDataTable<PromotionEntity>());
                // FeeDetails is passed here after AppendFeeToTable was given the header's bill
                // type and number at the start of this method.
                param.Add("@FeeDetails", SaleBillEntity.FeeDetails.ToDataTable<FeeDetailEntity>());
                IDbContext.Execute("Gp_InsertSaleBillDT", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException e)
            {
                // The exception is logged first, and then the error is mapped in the same way as
                // in BillIndexSave: severity 16 messages from the procedure reach the user
                // unchanged.
                Logger.Error(e);
                if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                {
                    BillHandleResultException.ThrowError(true, e.Message);
                }
                else
                {
                    // Other SQL errors get the fixed detail-creation failure message.
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // Any non-SQL failure during the procedure call, for example while preparing its
                // parameters, is logged and replaced with the fixed detail-creation message.
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
