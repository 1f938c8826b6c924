/*
 * Saves a batch of sale bills in one database transaction and provides the stored-procedure writes
 * for a bill's header and detail lines. BatchGenerateSave places each bill in the shared
 * SaleBillEntity field and saves it. It then copies user-defined fields from the bill's source
 * order bill, updates audit state and logs the operation, committing only after the whole list
 * succeeds. The private helpers take no parameters: they read SaleBillEntity and run on the shared
 * IDbContext transaction, so both must be set before they are called. Errors in the header and
 * detail writes are logged and passed to BillHandleResultException.ThrowError with the server's
 * message or a fixed one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using JalviTec.ORM;
using BillHandleState = TelriDor.Web.Core.Billings.BillHandleState;
using SerialEntity = TelriDor.Web.CoreModules.Core.Common.Entities.SerialEntity;
using PromotionEntity = TelriDor.Web.CoreModules.Core.Common.Entities.PromotionEntity;
using TelriDor;
using AutoMapper;
using TelriDor.Web.Config;
namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    public partial class SaleBillDomainService 
    {
        /// <summary>
        /// Saves every bill in the list inside one transaction, so the batch is all-or-nothing: an
        /// exception in any bill rolls back all earlier bills and returns an Error result with an
        /// empty id list. An empty list commits nothing and returns Success with empty lists. On
        /// success BillNumberid and MetaData line up by index, e.g. bills coded A1 and A2 give ids
        /// [n1, n2] and MetaData ["【A1】", "【A2】"].
        /// </summary>
        public BillBatchHandleResult BatchGenerateSave(IList<SaleBillEntity> entity)
        {

            // A null list is rejected before any connection is opened; an empty list is not
            // rejected.
            if (entity == null)
            {
                throw new System.NullReferenceException("entity");
            }
           
            // The context is assigned to the shared IDbContext member so that SaveCore and the
            // private helpers run their commands on this connection and transaction; the using
            // block disposes it after commit or rollback.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();

                try
                {
                    var billNumberList = new List<long>();
                    var billCodeList=new List<string>();
                    foreach(var saleBill in entity)
                    {
                        // Each bill is loaded into the shared SaleBillEntity field because the
                        // calls below read the current bill from that field, not from a parameter.
                        // Order matters: the user-defined copy joins to the new bill's detail rows
                        // by its BillNumberId, so it finds nothing unless the save has already
                        // written them.
                        SaleBillEntity = saleBill;
                        this.SaveCore(false);
                        this.BatchGenerateCopyUserDefine();
                        billNumberList.Add(SaleBillEntity.BillNumberId);
                        // Codes are wrapped in 【】 brackets, e.g. code S001 becomes "【S001】", and
                        // are returned as MetaData only on success.
                        billCodeList.Add(string.Format("【{0}】", saleBill.BillCode));
                        this.UpdateBillAuditState(IDbContext,this.SaleBillEntity);
                        // Both ByQtyOption settings log the operation as a batch generation.
                        this.RecordBillOperationLog(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, saleBill.BillCode, saleBill.BillDate, SaleBillEntity.DealBID, SaleBillEntity.BID, SaleBillEntity.EID, SaleBillEntity.DID, SaleBillEntity.NTotalMoney, UserConfigSetting.ByQtyOption==0? TelriDor.Web.Logger.BillOperationLog.BillOperationType.BatchGenBill: TelriDor.Web.Logger.BillOperationLog.BillOperationType.BatchGenBill, true);
                    }
                    // Commit happens once, after the whole list; nothing is committed per bill.
                    IDbContext.Commit();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = billNumberList,
                        Message = "",
                        State = BillHandleState.Success,
                        MetaData= billCodeList
                    };
                }
                catch (BillHandleResultException ex)
                {
                    // Rollback undoes every bill saved so far in this call; a domain error returns
                    // the message carried in its HandleResult.
                    IDbContext.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = ex.HandleResult.Message,
                        State = BillHandleState.Error
                    };
                }
                catch (Exception ex)
                {
                    // Any other exception also rolls back the whole batch and returns the
                    // exception's own Message text.
                    IDbContext.Rollback();
                    return new BillBatchHandleResult
                    {
                        BillNumberid = new List<long>(),
                        Message = ex.Message,
                        State = BillHandleState.Error
                    };
                }

            }
        }


        /// <summary>
        /// Copies user-defined fields from the source order bill (FromBillNumberID and FromBillType
        /// on the current bill) to the newly saved bill, then clears that source link on the new
        /// bill's sale index. Target tables are chosen by BillType; the source detail table used
        /// for matching is chosen by FromBillType.
        /// </summary>
        private void BatchGenerateCopyUserDefine()
        {
            // The first insert copies one header row of UD1–UD50 from the source's index row,
            // stamped with the new bill's number and type. The second copies detail rows: for each
            // new detail row c that points back through orderbillnumberid, orderbilltype and
            // orderbillid at a source detail row b, it copies b's UD1–UD50 from
            // Bill_OrderBill_UserDefine under c.ID. Source rows are also limited by id, type and
            // number to the comma lists built from Details, each column tested against its own
            // list.
            var sql =
                $@"insert into {Models.BillTypeOfTable.GetUserdefineIndexTable((Models.BillType)this.SaleBillEntity.BillType)} 
                       select @billnumberid as BillNumberID,@billtype as BillType,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from Bill_OrderIndex_UserDefine where billnumberid=@frombillnumberid and billtype=@frombilltype;
                       insert into {Models.BillTypeOfTable.GetUserDefineDetailTable((Models.BillType)this.SaleBillEntity.BillType)} 
                       select @billnumberid as BillNumberID,@billtype as BillType,c.ID,1,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from Bill_OrderBill_UserDefine a
                       inner join {Models.BillTypeOfTable.GetDetailTable((Models.BillType)this.SaleBillEntity.FromBillType)} b on a.Billnumberid=b.billnumberid and a.billtype=b.billtype and a.id=b.id
                       inner join (select * from {Models.BillTypeOfTable.GetDetailTable((Models.BillType)this.SaleBillEntity.BillType)} where billnumberid=@billnumberid and billtype=@billtype) c on c.orderbillnumberid=b.billnumberid and c.orderbilltype=b.billtype and c.orderbillid=b.id
                       where a.id in (select a from dbo.f_split(@frombillids,',')) and a.billtype in (select a from dbo.f_split(@frombilltypes,',')) and a.billnumberid in (select a from dbo.f_split(@frombillnumberids,','));";
            IDbContext.Execute(sql, new
            {
                billnumberid = this.SaleBillEntity.BillNumberId,
                billtype = this.SaleBillEntity.BillType,
                frombillnumberid = this.SaleBillEntity.FromBillNumberID,
                frombilltype = this.SaleBillEntity.FromBillType,
                frombillids=string.Join(",",this.SaleBillEntity.Details.Select(a=>a.OrderBillID)),
                frombillnumberids=string.Join(",",this.SaleBillEntity.Details.Select(a=>a.OrderBillNumberID)),
                frombilltypes=string.Join(",",this.SaleBillEntity.Details.Select(a=>a.OrderBillType))
            },transaction:IDbContext.Transaction);
            // Runs after the copy in the same transaction and sets the new bill's source number
            // and type on Bill_SaleIndex to 0. The copy took its source values from the entity,
            // not this table, so it is unaffected, and a rollback restores them.
            sql = @"update  Bill_SaleIndex set frombillnumberid = 0,frombilltype = 0
                     where billnumberid =@billnumberid";
            IDbContext.Execute(sql, new
            {
                billnumberid = this.SaleBillEntity.BillNumberId
            }, transaction: IDbContext.Transaction);
        }
        /// <summary>
        /// Writes the current bill's header through stored procedure Gp_UpdateModSaleIndex on the
        /// open transaction and routes any failure to BillHandleResultException.ThrowError.
        /// </summary>
        private void PreBillIndexSave()
        {
            // Stays 0 unless the procedure runs and sets @intReturn; only negative values count as
            // failure in the check at the end.
            var intReturnValue = 0;
            var strMessage = string.Empty;
            try
            {
                var par = new SqlDbParameters();
                par.Add("@BillNumberId", SaleBillEntity.BillNumberId);
                par.Add("@BillDate", SaleBillEntity.BillDate);
                par.Add("@BillCode", SaleBillEntity.BillCode);
                par.Add("@BillType", SaleBillEntity.BillType);
                par.Add("@Comment", SaleBillEntity.Comment);
                par.Add("@AID", SaleBillEntity.AID);
                par.Add("@BID", SaleBillEntity.BID);
                par.Add("@EID", SaleBillEntity.EID);
                par.Add("@KOutID", SaleBillEntity.KOutID);
                par.Add("@DID", SaleBillEntity.DID);
                par.Add("@SID", SaleBillEntity.SID);
                par.Add("@DealBID", SaleBillEntity.DealBID);
                par.Add("@CID", SaleBillEntity.CID);
                par.Add("@Rate", SaleBillEntity.Rate);
                // Reviser is the session's employee id, not a field of the bill.
                par.Add("@Reviser", SessionManager.EID);
                par.Add("@TotalMoney", SaleBillEntity.TotalMoney);
                par.Add("@ntotalmoney", SaleBillEntity.NTotalMoney);
                par.Add("@TotalInMoney", SaleBillEntity.TotalInMoney);
                par.Add("@ntotalinmoney", SaleBillEntity.NTotalInMoney);
                par.Add("@IniCompleteTotal", SaleBillEntity.IniCompleteTotal);
                par.Add("@IniNCompleteTotal", SaleBillEntity.IniNCompleteTotal);
                par.Add("@CompleteTotal", SaleBillEntity.CompleteTotal);
                par.Add("@NCompleteTotal", SaleBillEntity.NCompleteTotal);
                par.Add("@preferencemoney", SaleBillEntity.PreferenceMoney);
                par.Add("@npreferencemoney", SaleBillEntity.NPreferenceMoney);
                par.Add("@TotalQty", SaleBillEntity.TotalQty); 
                par.Add("@Discount", SaleBillEntity.Discount);
                par.Add("@Tax", SaleBillEntity.Tax);
                par.Add("@Period", SaleBillEntity.Period);
                par.Add("@Explain", SaleBillEntity.Explain);
                par.Add("@WayBillCode", SaleBillEntity.WayBillcode);
                par.Add("@ArticlesNumber", SaleBillEntity.ArticlesNumber);
                par.Add("@PackWay", SaleBillEntity.PackWay);
                par.Add("@CarrierUnitID", SaleBillEntity.CarrierUnitID);
                par.Add("@AlertDay", SaleBillEntity.AlertDay);
                par.Add("@IfAudit", SaleBillEntity.IfAudit);
                par.Add("@VipCardID", SaleBillEntity.VipId);//会员智能导单的会员ID
                par.Add("@FromBillNumberID", SaleBillEntity.FromBillNumberID);
                par.Add("@FromBillType", SaleBillEntity.FromBillType);
                par.Add("@CostSale", SaleBillEntity.CostSale);
                // Sent as a flag that is true only when more than one multi-account entry exists,
                // e.g. Count 2 gives true, 1 or 0 gives false.
                par.Add("@IfMulAccount", SaleBillEntity.MultAType.Count>1);             
                par.Add("@isini", SaleBillEntity.IsIni);
                par.Add("@SettleStyle", SaleBillEntity.SettleStyle);
                par.Add("@SettleState", SaleBillEntity.SettleState);
                par.Add("@ARAPACID", SaleBillEntity.ARAPACID);
                par.Add("@ATID", SaleBillEntity.Atid);
                par.Add("@DeliveryAddress", SaleBillEntity.DeliveryAddress);
                par.Add("@IsLend", SaleBillEntity.IsLend);
                par.Add("@importtype", SaleBillEntity.ImportType);
                par.Add("@DiscountMoney", SaleBillEntity.DiscountMoney);
                par.Add("@NDiscountMoney", SaleBillEntity.NDiscountMoney);
                par.Add("@ServiceDiscountMoney", SaleBillEntity.ServiceDiscountMoney);
                par.Add("@NServiceDiscountMoney", SaleBillEntity.NServiceDiscountMoney);
                par.Add("@TaxMoney", SaleBillEntity.TaxMoney);
                par.Add("@NTaxMoney", SaleBillEntity.NTaxMoney);
                par.Add("@PrePriceNum",SaleBillEntity.PrePriceNum);         

                par.Add("@feepaytype", SaleBillEntity.FeePayType);
                par.Add("@totalfee", SaleBillEntity.TotalFee);
                par.Add("@ntotalfee", SaleBillEntity.NTotalFee);
                par.Add("@feetotalinmoney", SaleBillEntity.FeeTotalInMoney);
                par.Add("@nfeetotalinmoney", SaleBillEntity.NFeeTotalInMoney);
                par.Add("@isAllModify",this.SaleBillEntity.IsAllModify);

                // Output parameters are read back with par.Get after the procedure returns.
                par.Add("@intReturn", direction: ParameterDirection.Output, dbType: DbType.Int32,value:0);
                par.Add("@strMsg", direction: ParameterDirection.Output, dbType: DbType.String,value:string.Empty);
                IDbContext.Execute("Gp_UpdateModSaleIndex",par, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturnValue = par.Get<int>("@intReturn");
                strMessage = par.Get<string>("@strMsg");
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // SQL Server errors of severity (Class) 16 that carry text pass their message on.
                // Any other SqlException, and any non-SQL exception below, gets a fixed message
                // meaning the system failed to update the bill index and the user should check and
                // retry. Each is logged first.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message)) BillHandleResultException.ThrowError(true, ex.Message);
                else BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
            }
            // A zero or positive return value is success. For a negative one, the first call is
            // conditioned on the value being -1 and carries a fixed message that the draft bill is
            // invalid or deleted. The second call is unconditioned and carries the procedure's
            // @strMsg text.
            if (intReturnValue < 0)
            {
                BillHandleResultException.ThrowError(intReturnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                BillHandleResultException.ThrowError(true, string.Format("{0}", strMessage));
            }
        }

        /// <summary>
        /// Writes the current bill's detail rows, serial numbers and fee details in one call to
        /// Gp_InsertModSaleBillDT on the open transaction. Errors follow the same pattern as
        /// PreBillIndexSave, with a fixed fallback message meaning bill detail creation failed.
        /// </summary>
        private void PreBillDetailDTSave()
        {
            // Fee details go to AppendFeeToTable with the bill's type and number before they are
            // sent as @FeeDetails at the end.
            BaseUtil.AppendFeeToTable(this.SaleBillEntity.FeeDetails,this.SaleBillEntity.BillType,this.SaleBillEntity.BillNumberId);
            // These names and their order define the columns of the table sent as @details; a
            // column added here also needs a value set per row, or it is sent as DBNull.
            var colls = new[]
            {
                "BillNumberID", "PID", "Qty", "Price", "Discount", "DiscountPrice", "Total", "TaxPrice", "TaxTotal", "Remarks","OrderBillNumberID","OrderBillID","OrderBillType","IsBaseUnitID",
                "InputCostPrice","GoodsCostOrder", "GoodsNumber", "ProduceDate", "ValidDate", "GoodsCostPrice",
                "IniCompleteQTY", "IniCompleteTotal", "IniNCompleteTotal", "CompleteQTY", "CompleteTotal","NCompleteTotal", "IsInputCostPrice", "Tax", "DiscountTotal","KID","SID","TaxMoney","NPrice","NTotal","NDiscountPrice","NDiscountTotal","NTaxPrice","NTaxTotal","NTaxMoney","CargoId","UID","FloatUID","FloatQty","FloatUnitRate","FloatUnitMsg","MUID","MQty","MUnitRate","MUnitMsg","MPrice","MDiscountPrice","MTaxPrice","NMPrice","NMDiscountPrice","NMTaxPrice","ItemId","InvoiceQty","InvoiceMoney","NInvoiceMoney","PriceSource","IsGift","IfPromotion","ReferCostPrice","PriceStyle","LendBillID","LendBillNumberID","ID","ShowOrder","EID","IsService","PriceDetailID","PriceRuleID","IsIni",
                "TotalFee","NTotalFee","ShareFee","NShareFee","PBUsercodeID","FromBillNumberID","FromBillID","FromBillType"
            };
            var dt = new DataTable();
            var serialData = new List<SerialEntity>();
            var promotionData = new List<PromotionEntity>();
            // Columns are added by name only, so each takes the DataColumn default type string,
            // and row values are converted on assignment.
            foreach (var coll in colls)
                dt.Columns.Add(coll);
            foreach (var item in SaleBillEntity.Details)
            {
                // Serial entries are collected per detail line, keyed by the bill number and the
                // line's __RowIndex; the same index is written to ShowOrder, which links serials
                // to their line.
                BaseUtil.AppendSerialToTable(serialData, item.Serial, item.Remarks1,item.Remarks2, SaleBillEntity.BillNumberId, item.__RowIndex);
                BaseUtil.AppendPromotionToTable(promotionData, item.PromotionIDs, this.SaleBillEntity.BillNumberId, item.__RowIndex);
                var dr = dt.NewRow();
                dr["BillNumberID"] = SaleBillEntity.BillNumberId;
                dr["PID"] = item.PID;
                dr["Qty"] = item.Qty;
                dr["Price"] = item.Price;
                dr["Discount"] = item.Discount;
                dr["DiscountPrice"] = item.DiscountPrice;
                dr["Total"] = item.Total;
                dr["TaxPrice"] = item.TaxPrice;
                dr["TaxTotal"] = item.TaxTotal;
                dr["Remarks"] = item.Remarks;
                dr["OrderBillNumberID"] = item.OrderBillNumberID;
                dr["OrderBillID"] = item.OrderBillID;
                dr["OrderBillType"] = item.OrderBillType;
                // 1 when the line's unit (UID) equals MUID, otherwise 0.
                dr["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                dr["InputCostPrice"] = item.InputCostPrice;
                dr["GoodsCostOrder"] = item.GoodsCostOrder;
                dr["GoodsNumber"] = item.GoodsNumber;
                dr["ProduceDate"] = item.ProduceDate;
                dr["ValidDate"] = item.ValidDate;
                // Cost price is sent only when Costing is 3, or when Costing is 4 and the item's
                // CostingMethod is 3; otherwise -1 is sent. E.g. Costing 4 with CostingMethod 1
                // gives -1.
                dr["GoodsCostPrice"] = (UserConfigSetting.Costing==3||(UserConfigSetting.Costing==4&&item.CostingMethod==3))? item.GoodsCostPrice : -1;
                dr["IniCompleteQTY"] = item.IniCompleteQTY;
                dr["IniCompleteTotal"] = item.IniCompleteTotal;
                dr["IniNCompleteTotal"] = item.IniNCompleteTotal;
                dr["CompleteQTY"] = item.CompleteQTY;
                dr["CompleteTotal"] = item.CompleteTotal;
                dr["NCompleteTotal"] = item.NCompleteTotal;
                dr["IsInputCostPrice"] = item.IsInputCostPrice;
                dr["Tax"] = item.Tax;
                dr["DiscountTotal"] = item.DiscountTotal;
                dr["KID"] = item.KID;
                // SID, EID and IsIni come from the bill header and are repeated on every line.
                dr["SID"] = this.SaleBillEntity.SID;
                dr["TaxMoney"] = item.TaxMoney;
                dr["NPrice"] = item.NPrice;
                dr["NTotal"] = item.NTotal;
                dr["NDiscountPrice"] = item.NDiscountPrice;
                dr["NDiscountTotal"] = item.NDiscountTotal;
                dr["NTaxPrice"] = item.NTaxPrice;
                dr["NTaxTotal"] = item.NTaxTotal;
                dr["NTaxMoney"] = item.NTaxMoney;
                dr["CargoId"] = item.CargoID;
                dr["UID"] = item.UID;
                dr["FloatUID"] = item.FloatUID;
                dr["FloatQty"] = item.FloatQty;
                dr["FloatUnitRate"] = item.FloatUnitRate;
                dr["FloatUnitMsg"] = item.FloatUnitMsg;
                dr["MUID"] = item.MUID;
                dr["MQty"] = item.MQty;
                dr["MUnitRate"] = item.MUnitRate;
                dr["MUnitMsg"] = item.MUnitMsg;
                dr["MPrice"] = item.MPrice;
                dr["MDiscountPrice"] = item.MDiscountPrice;
                dr["MTaxPrice"] = item.MTaxPrice;
                dr["NMPrice"] = item.NMPrice;
                dr["NMDiscountPrice"] = item.NMDiscountPrice;
                dr["NMTaxPrice"] = item.NMTaxPrice;
                dr["ItemId"] = item.ItemId;
                dr["InvoiceQty"] = item.InvoiceQty;
                dr["InvoiceMoney"] = item.InvoiceMoney;
                dr["NInvoiceMoney"] = item.NInvoiceMoney;
                dr["PriceSource"] = item.PriceSource;
                // The bool is stored as 1 or 0.
                dr["IsGift"] = item.IsGift ? 1 : 0;
                dr["IfPromotion"] = item.IfPromotion;
                dr["ReferCostPrice"] = item.ReferCostPrice;
                dr["PriceStyle"] = item.PriceStyle;
                dr["LendBillID"] = item.LendBillId;
                dr["LendBillNumberID"] = item.LendBillNumberId;
                dr["ID"] = item.ID;
                dr["ShowOrder"] = item.__RowIndex;
                dr["EID"] = this.SaleBillEntity.EID;
                dr["IsService"] = item.IsService;
                dr["PriceDetailID"] = item.PriceDetailID;
                dr["PriceRuleID"] = item.PriceRuleID;
                dr["IsIni"] = this.SaleBillEntity.IsIni;
                dr["TotalFee"] = item.TotalFee;
                dr["NTotalFee"] = item.NTotalFee;
                dr["ShareFee"] = item.ShareFee;
                dr["NShareFee"] = item.NShareFee;
                dr["PBUsercodeID"] = item.PBUsercodeID;
                dr["FromBillNumberID"] = item.FromBillNumberID;
                dr["FromBillID"] = item.FromBillID;
                dr["FromBillType"] = item.FromBillType;                
                dt.Rows.Add(dr);
            }
            try
            {
                var par = new SqlDbParameters();
                par.Add("@details", dt);
                par.Add("@serials", serialData.ToDataTable());
                par.Add("@FeeDetails",this.SaleBillEntity.FeeDetails.ToDataTable());

                IDbContext.Execute("Gp_InsertModSaleBillDT",par, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // Same severity-16 rule as the index save, with the detail-creation message as the
                // fallback.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message)) BillHandleResultException.ThrowError(true, ex.Message);
                else BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
