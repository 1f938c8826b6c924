/*
 * Saves a purchase bill's draft detail lines and its index record through stored procedures. Both
 * run on IDbContext inside its current transaction. PreBillDetailDTSave turns every entry of
 * BuyBillEntity.Details into a row of an untyped DataTable and gathers serial entries through
 * BaseUtil. It then sends the rows, the serials and BuyBillEntity.FeeDetails as table parameters
 * in a single procedure call. BillIndexSave inserts a new index when BillNumberId is -1 and writes
 * the returned id back to the entity; otherwise it updates the existing index. Detail rows take
 * BillNumberId as it stands when they are built, so a new bill's details carry the assigned id
 * only if BillIndexSave has already run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using SqlSugar;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    public partial class BuyBillDomainService : IBuyBillDomainService, ITransientDependency
    {
        #region #创建单据主体行
        /// <summary>
        /// Builds the detail table for the whole bill in memory, then writes it in one procedure
        /// call. Any exception raised inside the try block is logged and passed to
        /// BillHandleResultException.ThrowError with a message. Exceptions raised while the rows
        /// are built, before the try block, reach the caller without going through these handlers.
        /// </summary>
        private void PreBillDetailDTSave()
        {
            #region #创建dataset
            // Every key assigned to a row below must appear in this list, because setting a
            // DataRow item by a name the table lacks throws ArgumentException. The columns are
            // added without a type, so each one is a string column, and every value assigned below
            // is stored under that column type.
            var arrcloums = new[]
            {"BillNumberId","PID","Remarks","TeamNo",
                "ID","OrderBillNumberID","OrderBillID","OrderBillType","InputCostPrice",
                "GoodsCostOrder","BackQty","BackFloatQty","GoodsNumber","ProduceDate",
                "ValidDate","IniCompleteQTY","IniCompleteTotal","IniNCompleteTotal",
                "CompleteQTY","CompleteTotal","NCompleteTotal","GoodsCostPrice",
                "IsInputCostPrice","KID","SID","FromBillNumberID","FromBillID","FromBillType","UID",
                "Qty","Price","NPrice","Total","NTotal","Discount","DiscountPrice","NDiscountPrice",
                "DiscountTotal","NDiscountTotal","Tax","TaxPrice","NTaxPrice","TaxTotal","NTaxTotal",
                "TaxMoney","NTaxMoney","MUID","IsBaseUnitID","MQty","MUnitRate","MUnitMsg","MPrice","NMPrice",
                "MDiscountPrice","NMDiscountPrice","MTaxPrice","NMTaxPrice","FloatUID","FloatUnitRate",
                "FloatUnitMsg","FloatQty","CargoID","ItemID","InvoiceQty","InvoiceMoney","NInvoiceMoney","IsGift",
                "ShowOrder","InFlowQty","InFactQty","Draft","IsIni","RedWord","PriceSource","AskBillNumberID",
                "AskBillID","LendBillNumberID","LendBillID","IsService","TotalFee","NTotalFee","ShareFee","NShareFee",
                "SumSharedPrice","SumSharedTotal","NSumSharedPrice","NSumSharedTotal","PBUsercodeID","FromFailBillID"
            };
            // The table is built fresh on each call, so rows from an earlier save are never
            // carried into this one.
            var table = new DataTable();
            // Collects the serial entries of every detail line, so that all serials for the bill
            // go to the procedure together as @Serials.
            var serialList = new List<SerialEntity>();
            foreach (var arrcloum in arrcloums)
            {
                table.Columns.Add(arrcloum);
            }
            
            // Runs once, before the detail loop, and receives the bill's BillNumberId as it stands
            // at this point. FeeDetails is converted to a table only later, inside the try block,
            // so this call acts on that collection first.
            BaseUtil.AppendFeeToTable(BuyBillEntity.FeeDetails,BuyBillEntity.BillType,BuyBillEntity.BillNumberId);
            #endregion

            // One table row is produced per detail, in the order of the Details collection.
            foreach (var item in this.BuyBillEntity.Details)
            {
                // The detail's __RowIndex goes both here and into ShowOrder below, which lets the
                // serial rows be matched to their detail row by position.
                BaseUtil.AppendSerialToTable(serialList, item.Serial,item.Remarks1,item.Remarks2, BuyBillEntity.BillNumberId,item.__RowIndex);
                var tb = table.NewRow();
                // The header id is stamped on every row, so all details of one call share one
                // BillNumberId.
                tb["BillNumberId"] = BuyBillEntity.BillNumberId;
                tb["PID"] = item.PID;
                tb["Remarks"] = item.Remarks;
                tb["TeamNo"] = item.TeamNo;
                tb["ID"] = item.ID;
                tb["OrderBillNumberID"] = item.OrderBillNumberID;
                tb["OrderBillID"] = item.OrderBillID;
                tb["OrderBillType"] = item.OrderBillType;
                tb["InputCostPrice"] = item.InputCostPrice;
                tb["GoodsCostOrder"] = item.GoodsCostOrder;
                tb["BackQty"] = item.BackQty;
                tb["BackFloatQty"] = item.BackFloatQty;
                tb["GoodsNumber"] = item.GoodsNumber;
                tb["ProduceDate"] = item.ProduceDate;
                tb["ValidDate"] = item.ValidDate;
                tb["IniCompleteQTY"] = item.IniCompleteQTY;
                tb["IniCompleteTotal"] = item.IniCompleteTotal;
                tb["IniNCompleteTotal"] = item.IniNCompleteTotal;
                tb["CompleteQTY"] = item.CompleteQTY;
                tb["CompleteTotal"] = item.CompleteTotal;
                tb["NCompleteTotal"] = item.NCompleteTotal;
                // The cost price is derived only when Costing is 3, or when Costing is 4 and the
                // item's CostingMethod is 3; in every other case it is -1. For example, with
                // DiscountTotal 100, TotalFee 20 and Qty 4, the value is (100 + 20) / 4 = 30. A
                // Qty of zero in the derived branch throws DivideByZeroException here, outside the
                // try block.
                tb["GoodsCostPrice"] = !(UserConfigSetting.Costing != 3 && (UserConfigSetting.Costing != 4 || item.CostingMethod != 3)) ? (item.DiscountTotal + item.TotalFee) / item.Qty : -1M;
                tb["IsInputCostPrice"] = item.IsInputCostPrice;
                tb["KID"] = item.KID;
                // SID comes from the bill header, not from the item, so every row carries the same
                // SID.
                tb["SID"] = this.BuyBillEntity.SID;
                tb["FromBillNumberID"] = item.FromBillNumberID;
                tb["FromBillID"] = item.FromBillID;
                tb["FromBillType"] = item.FromBillType;
                tb["UID"] = item.UID;
                tb["Qty"] = item.Qty;
                tb["Price"] = item.Price;
                tb["NPrice"] = item.NPrice;
                tb["Total"] = item.Total;
                tb["NTotal"] = item.NTotal;
                tb["Discount"] = item.Discount;
                tb["DiscountPrice"] = item.DiscountPrice;
                tb["NDiscountPrice"] = item.NDiscountPrice;
                tb["DiscountTotal"] = item.DiscountTotal;
                tb["NDiscountTotal"] = item.NDiscountTotal;
                tb["Tax"] = item.Tax;
                tb["TaxPrice"] = item.TaxPrice;
                tb["NTaxPrice"] = item.NTaxPrice;
                tb["TaxTotal"] = item.TaxTotal;
                tb["NTaxTotal"] = item.NTaxTotal;
                tb["TaxMoney"] = item.TaxMoney;
                tb["NTaxMoney"] = item.NTaxMoney;
                tb["MUID"] = item.MUID;
                // Stored as 1 when MUID equals UID and as 0 otherwise. For example, MUID 5 and UID
                // 5 give 1, while MUID 5 and UID 7 give 0.
                tb["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                tb["MQty"] = item.MQty;
                tb["MUnitRate"] = item.MUnitRate;
                tb["MUnitMsg"] = item.MUnitMsg;
                tb["MPrice"] = item.MPrice;
                tb["NMPrice"] = item.NMPrice;
                tb["MDiscountPrice"] = item.MDiscountPrice;
                tb["NMDiscountPrice"] = item.NMDiscountPrice;
                tb["MTaxPrice"] = item.MTaxPrice;
                tb["NMTaxPrice"] = item.NMTaxPrice;
                tb["FloatUID"] = item.FloatUID;
                tb["FloatUnitRate"] = item.FloatUnitRate;
                tb["FloatUnitMsg"] = item.FloatUnitMsg;
                tb["FloatQty"] = item.FloatQty;
                tb["CargoID"] = item.CargoID;
                tb["ItemID"] = item.ItemID;
                tb["InvoiceQty"] = item.InvoiceQty;
                tb["InvoiceMoney"] = item.InvoiceMoney;
                tb["NInvoiceMoney"] = item.NInvoiceMoney;
                tb["IsGift"] = item.IsGift;
                // ShowOrder is not taken from a display field on the item. It comes from
                // __RowIndex, the same index given to the serials.
                tb["ShowOrder"] = item.__RowIndex;
                tb["InFlowQty"] = item.InFlowQty;
                tb["InFactQty"] = item.InFactQty;
                // Every detail written here is a draft, whatever the item holds.
                tb["Draft"] = true;
                tb["IsIni"] = BuyBillEntity.IsIni;
                // RedWord is fixed at 0 for every detail row, whatever the item holds.
                tb["RedWord"] = 0;
                tb["PriceSource"] = item.PriceSource;
                tb["AskBillNumberID"] = item.AskBillNumberID;
                tb["AskBillID"] = item.AskBillID;
                tb["LendBillNumberID"] = item.LendBillNumberID;
                tb["LendBillID"] = item.LendBillID;
                tb["IsService"] = item.IsService;
                tb["TotalFee"] = item.TotalFee;
                tb["NTotalFee"] = item.NTotalFee;
                tb["ShareFee"] = item.ShareFee;
                tb["NShareFee"] = item.NShareFee;

                // The shared price and total fields are copied from the item unchanged; none of
                // them is recomputed here.
                tb["SumSharedPrice"] = item.SumSharedPrice;
                tb["SumSharedTotal"] = item.SumSharedTotal;
                tb["NSumSharedPrice"] = item.NSumSharedPrice;
                tb["NSumSharedTotal"] = item.NSumSharedTotal;
                tb["PBUsercodeID"] = item.PBUsercodeID;
                tb["FromFailBillID"] = item.FromFailBillID;

                // A row must be added to the table before the parameters are built, or it will not
                // appear in @tb.
                table.Rows.Add(tb);
            }
            try
            {
                var parameters = new SqlDbParameters();

                // @tb carries the detail rows, @Serials the rows built by AppendSerialToTable, and
                // @FeeDetails the bill's fee list converted to a table.
                parameters.Add("@tb", table);
                parameters.Add("@Serials", serialList.ToDataTable());
                parameters.Add("@FeeDetails", BuyBillEntity.FeeDetails.ToDataTable());
                // Runs inside IDbContext.Transaction, the same transaction used by both index
                // procedures in BillIndexSave.
                IDbContext.Execute("GP_InsertModBuyBillDT",
                    parameters,
                    IDbContext.Transaction, commandType: CommandType.StoredProcedure);

            }
            catch (SqlException ex)
            {
                // The exception is logged before ThrowError is called, so the original SQL error
                // is kept even when the user sees only a generic message.
                this.Logger.Error(ex);

                // Severity class 16 is the level SQL Server uses for errors raised with
                // RAISERROR's usual severity. For such an error the server's own message is passed
                // through when it is non-empty. Any other class, or an empty message, gets the
                // fixed Chinese text instead.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据明细失败，请确认后重试！"));
                }
            }
            catch (Exception ex)
            {
                // Any failure other than a SqlException, raised inside the try block, is logged
                // and replaced by the same fixed message.
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, string.Format("创建单据明细失败，请确认后重试！"));
            }

        }
        #endregion

        #region #单据索引

        private void BillIndexSave()
        {
            if (BuyBillEntity.BillNumberId == -1)
            {
                // result starts at 0 and is replaced by the procedure's @returnValue only after a
                // successful call.
                var result = 0;
                try
                {
                    var parameters = new SqlDbParameters();

                    parameters.Add("@BillDate", BuyBillEntity.BillDate);
                    parameters.Add("@BillCode", BuyBillEntity.BillCode);
                    parameters.Add("@BillType", BuyBillEntity.BillType);
                    parameters.Add("@Comment", BuyBillEntity.Comment);
                    parameters.Add("@AID", BuyBillEntity.AID);
                    parameters.Add("@BID", BuyBillEntity.BID);
                    parameters.Add("@EID", BuyBillEntity.EID);
                    parameters.Add("@KInID", BuyBillEntity.KInID);
                    parameters.Add("@DID", BuyBillEntity.DID);
                    parameters.Add("@SID", BuyBillEntity.SID);
                    parameters.Add("@DealBID", BuyBillEntity.DealBID);
                    parameters.Add("@CID", BuyBillEntity.CID);
                    parameters.Add("@Rate", BuyBillEntity.Rate);
                    parameters.Add("@Maker", BuyBillEntity.Maker);
                    parameters.Add("@TotalMoney", BuyBillEntity.TotalMoney);
                    parameters.Add("@ntotalmoney", BuyBillEntity.NTotalMoney);
                    parameters.Add("@TotalInMoney", BuyBillEntity.TotalInMoney);
                    parameters.Add("@ntotalinmoney", BuyBillEntity.NTotalInMoney);
                    parameters.Add("@IniCompleteTotal", BuyBillEntity.IniCompleteTotal);
                    parameters.Add("@IniNCompleteTotal", BuyBillEntity.IniNCompleteTotal);
                    parameters.Add("@CompleteTotal", BuyBillEntity.CompleteTotal);
                    parameters.Add("@NCompleteTotal", BuyBillEntity.NCompleteTotal);
                    parameters.Add("@preferencemoney", BuyBillEntity.PreferenceMoney);
                    parameters.Add("@npreferencemoney", BuyBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalQty", BuyBillEntity.TotalQty);
                    parameters.Add("@Discount", BuyBillEntity.Discount);
                    parameters.Add("@Tax", BuyBillEntity.Tax);
                    parameters.Add("@Period", BuyBillEntity.Period);
                    parameters.Add("@Explain", BuyBillEntity.Explain);
                    // The insert always creates the index as a draft. The update path passes no
                    // @Draft parameter.
                    parameters.Add("@Draft", true);
                    parameters.Add("@WayBillCode", BuyBillEntity.WayBillcode);
                    parameters.Add("@ArticlesNumber", BuyBillEntity.ArticlesNumber);
                    parameters.Add("@PackWay", BuyBillEntity.PackWay);
                    parameters.Add("@CarrierUnitID", BuyBillEntity.CarrierUnitID);
                    parameters.Add("@AlertDay", BuyBillEntity.AlertDay);
                    parameters.Add("@IfAudit", BuyBillEntity.IfAudit);
                    parameters.Add("@FromBillNumberID", BuyBillEntity.FromBillNumberID);
                    parameters.Add("@FromBillType", BuyBillEntity.FromBillType);
                    // The flag is true only when MultAType holds more than one entry. Zero or one
                    // entry both give false.
                    parameters.Add("@IfMulAccount", BuyBillEntity.MultAType.Count > 1);
                    parameters.Add("@isini", BuyBillEntity.IsIni);
                    parameters.Add("@SettleStyle", BuyBillEntity.SettleStyle);
                    parameters.Add("@SettleState", BuyBillEntity.SettleState);
                    parameters.Add("@ATID", BuyBillEntity.ATID);
                    parameters.Add("@ARAPACID", BuyBillEntity.ARAPACID);
                    parameters.Add("@DeliveryAddress", BuyBillEntity.DeliveryAddress);
                    parameters.Add("@IsLend", BuyBillEntity.IsLend);
                    parameters.Add("@importtype", BuyBillEntity.ImportType);
                    parameters.Add("@DiscountMoney", BuyBillEntity.DiscountMoney);
                    parameters.Add("@NDiscountMoney", BuyBillEntity.NDiscountMoney);
                    parameters.Add("@ServiceDiscountMoney", BuyBillEntity.ServiceDiscountMoney);
                    parameters.Add("@NServiceDiscountMoney", BuyBillEntity.NServiceDiscountMoney);
                    parameters.Add("@TaxMoney", BuyBillEntity.TaxMoney);
                    parameters.Add("@NTaxMoney", BuyBillEntity.NTaxMoney);
                    parameters.Add("@PrePriceNum", BuyBillEntity.PrePriceNum);
                    parameters.Add("@totalfee", BuyBillEntity.TotalFee);
                    parameters.Add("@ntotalfee", BuyBillEntity.NTotalFee);
                    parameters.Add("@feetotalinmoney", BuyBillEntity.FeeTotalInMoney);
                    parameters.Add("@nfeetotalinmoney", BuyBillEntity.NFeeTotalInMoney);
                    // The procedure reports its outcome through this Int32 output parameter. A
                    // negative value means failure; any other value becomes the new bill id.
                    parameters.Add("@returnValue", 0, dbType: System.Data.DbType.Int32, direction: ParameterDirection.Output);

                    IDbContext.Execute("Gp_InsertBuyIndex",
                        parameters,
                        IDbContext.Transaction,
                        commandType: CommandType.StoredProcedure);

                    // The output value can be read only after Execute returns.
                    result = parameters.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    // Same SQL error handling as the detail save: a class-16 error with a message
                    // is shown as the server's message, and every other case gets the fixed
                    // index-creation message.
                    this.Logger.Error(ex);

                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, string.Format("系统创建单据索引失败，请确认后重试！"));
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, string.Format("系统创建单据索引失败，请确认后重试！"));
                }

                // A negative result is turned into an error, and the code is appended to the
                // message. For example, -3 produces the Chinese text followed by " -3".
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", result));
                }

                // The new id is written back to the entity. A detail save that runs after this
                // call then stamps its rows with this id instead of -1.
                this.BuyBillEntity.BillNumberId = result;

            }
            else
            {
                // result and msg receive the two output parameters of Gp_UpdateBuyIndex, so that
                // both the status and the server's text are available after the call.
                var result = 0;
                var msg = string.Empty;
                try
                {
                    var parameters = new SqlDbParameters();

                    parameters.Add("@BillNumberId", this.BuyBillEntity.BillNumberId);
                    parameters.Add("@BillDate", BuyBillEntity.BillDate);
                    parameters.Add("@BillCode", BuyBillEntity.BillCode);
                    parameters.Add("@BillType", BuyBillEntity.BillType);
                    parameters.Add("@Comment", BuyBillEntity.Comment);
                    parameters.Add("@AID", BuyBillEntity.AID);
                    parameters.Add("@BID", BuyBillEntity.BID);
                    parameters.Add("@EID", BuyBillEntity.EID);
                    parameters.Add("@KInID", BuyBillEntity.KInID);
                    parameters.Add("@DID", BuyBillEntity.DID);
                    parameters.Add("@SID", BuyBillEntity.SID);
                    parameters.Add("@DealBID", BuyBillEntity.DealBID);
                    parameters.Add("@CID", BuyBillEntity.CID);
                    parameters.Add("@Rate", BuyBillEntity.Rate);
                    // The update records the current session's EID as reviser, while the insert
                    // sends the bill's Maker. The Maker value is not passed on this path.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", BuyBillEntity.TotalMoney);
                    parameters.Add("@ntotalmoney", BuyBillEntity.NTotalMoney);
                    parameters.Add("@TotalInMoney", BuyBillEntity.TotalInMoney);
                    parameters.Add("@ntotalinmoney", BuyBillEntity.NTotalInMoney);
                    parameters.Add("@IniCompleteTotal", BuyBillEntity.IniCompleteTotal);
                    parameters.Add("@IniNCompleteTotal", BuyBillEntity.IniNCompleteTotal);
                    parameters.Add("@CompleteTotal", BuyBillEntity.CompleteTotal);
                    parameters.Add("@NCompleteTotal", BuyBillEntity.NCompleteTotal);
                    parameters.Add("@preferencemoney", BuyBillEntity.PreferenceMoney);
                    parameters.Add("@npreferencemoney", BuyBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalQty", BuyBillEntity.TotalQty);
                    parameters.Add("@Discount", BuyBillEntity.Discount);
                    parameters.Add("@Tax", BuyBillEntity.Tax);
                    parameters.Add("@Period", BuyBillEntity.Period);
                    parameters.Add("@Explain", BuyBillEntity.Explain);
                    parameters.Add("@WayBillCode", BuyBillEntity.WayBillcode);
                    parameters.Add("@ArticlesNumber", BuyBillEntity.ArticlesNumber);
                    parameters.Add("@PackWay", BuyBillEntity.PackWay);
                    parameters.Add("@CarrierUnitID", BuyBillEntity.CarrierUnitID);
                    parameters.Add("@AlertDay", BuyBillEntity.AlertDay);
                    parameters.Add("@IfAudit", BuyBillEntity.IfAudit);
                    parameters.Add("@FromBillNumberID", BuyBillEntity.FromBillNumberID);
                    parameters.Add("@FromBillType", BuyBillEntity.FromBillType);
                    parameters.Add("@IfMulAccount", BuyBillEntity.MultAType.Count > 1);
                    parameters.Add("@isini", BuyBillEntity.IsIni);
                    parameters.Add("@SettleStyle", BuyBillEntity.SettleStyle);
                    parameters.Add("@SettleState", BuyBillEntity.SettleState);
                    parameters.Add("@ATID", BuyBillEntity.ATID);
                    parameters.Add("@ARAPACID", BuyBillEntity.ARAPACID);
                    parameters.Add("@DeliveryAddress", BuyBillEntity.DeliveryAddress);
                    parameters.Add("@IsLend", BuyBillEntity.IsLend);
                    parameters.Add("@importtype", BuyBillEntity.ImportType);
                    parameters.Add("@DiscountMoney", BuyBillEntity.DiscountMoney);
                    parameters.Add("@NDiscountMoney", BuyBillEntity.NDiscountMoney);
                    parameters.Add("@ServiceDiscountMoney", BuyBillEntity.ServiceDiscountMoney);
                    parameters.Add("@NServiceDiscountMoney", BuyBillEntity.NServiceDiscountMoney);
                    parameters.Add("@TaxMoney", BuyBillEntity.TaxMoney);
                    parameters.Add("@NTaxMoney", BuyBillEntity.NTaxMoney);
                    parameters.Add("@PrePriceNum", BuyBillEntity.PrePriceNum);
                    parameters.Add("@totalfee", BuyBillEntity.TotalFee);
                    parameters.Add("@ntotalfee", BuyBillEntity.NTotalFee);
                    parameters.Add("@feetotalinmoney", BuyBillEntity.FeeTotalInMoney);
                    parameters.Add("@nfeetotalinmoney", BuyBillEntity.NFeeTotalInMoney);

                    // IsAllModify is sent only on the update path. The insert procedure takes no
                    // such parameter.
                    parameters.Add("@isAllModify", this.BuyBillEntity.IsAllModify);
                    // @intReturn carries the status code and @strMsg carries the server's
                    // explanation; both are read once Execute returns.
                    parameters.Add("@intReturn", 0, dbType: System.Data.DbType.Int32, direction: ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, dbType: System.Data.DbType.String, direction: ParameterDirection.Output);

                    IDbContext.Execute(
                        "Gp_UpdateBuyIndex",
                       parameters,
                        IDbContext.Transaction,
                        commandType: CommandType.StoredProcedure);
                    // If Execute throws, both reads are skipped, and result stays 0 and msg stays
                    // empty.
                    result = parameters.Get<int>("@intReturn");
                    msg = parameters.Get<string>("@strMsg");


                }
                catch (SqlException ex)
                {
                    // The SQL error handling matches the insert path, but the fixed message refers
                    // to updating the index rather than creating it.
                    this.Logger.Error(ex);

                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, string.Format("系统更新单据索引失败，请确认后重试！"));
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, string.Format("系统更新单据索引失败，请确认后重试！"));
                }

                // Only a negative status is treated as failure here; zero and positive values pass
                // silently.
                if (result < 0)
                {
                    // For -1, ThrowError gets a true flag with the message for an invalid or
                    // deleted draft. For any other negative value that flag is false, and the next
                    // call reports the server's @strMsg text.
                    BillHandleResultException.ThrowError(result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", msg));
                }
            }
        }
        #endregion
    }
}
