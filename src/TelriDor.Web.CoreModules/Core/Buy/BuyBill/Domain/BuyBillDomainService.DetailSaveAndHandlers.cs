/*
 * Part of the buy bill domain service that saves the current bill's detail lines and does the work
 * around saving and approval, all through the shared BuyBillEntity, IDbContext with its open
 * transaction, and BaseUtil. BillDetailDTSave flattens every detail into a table and sends it to a
 * stored procedure together with serial and fee data. ResetCompleteTotal and HandleCostPrice copy
 * completion figures and stored cost prices back onto already saved lines. BeforSaveHandle and
 * AfterPassHandle run the request-plan, payment-record, fee, voucher and price follow-ups, while
 * AfterPassCommitHandle refreshes a cache once the transaction is committed.
 * RecordBillOperationLog writes an operation log entry that includes the client IP from GetIP, and
 * ExistsGenerateBuyBill looks up bills whose source is a given bill.
 */
namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    using Galbenia.Dependency;
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using TelriDor.Repository;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.BillPublicService.FeeAccount;
    using TelriDor.Web.CommonModules.BillHelper;
    using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
    using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
    using TelriDor.Web.CoreModules.Core.Common.Domain;
    using TelriDor.Web.CoreModules.Core.Common.Entities;
    using TelriDor.Web.Logger;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using TelriDor.Web.Core.Billings.Exceptions;

    /// <summary>
    /// 采购单业务逻辑
    /// </summary>
    public partial class BuyBillDomainService : IBuyBillDomainService, ITransientDependency
    {
        #region 辅助方法
        /// <summary>
        /// 辅助服务
        /// </summary>
        private void BillDetailDTSave()
        {
            //列出所有的明细列
            string[] Columns = {
                                   
                     "BillNumberId","PID","Remarks","TeamNo","ID","OrderBillNumberID"          
                    ,"OrderBillID","OrderBillType","InputCostPrice","GoodsCostOrder","BackQty"
                    ,"BackFloatQty","GoodsNumber","ProduceDate","ValidDate"
                    ,"IniCompleteQTY","IniCompleteTotal","IniNCompleteTotal"
                    ,"CompleteQTY","CompleteTotal","NCompleteTotal","GoodsCostPrice"
                    ,"IsInputCostPrice","KID"
                    ,"SID","FromBillNumberID","FromBillID","FromBillType"
                    ,"UID","Qty","Price","NPrice","Total","NTotal"
                    ,"Discount","DiscountPrice","NDiscountPrice","DiscountTotal","NDiscountTotal"
                    ,"Tax","TaxPrice","NTaxPrice","TaxTotal","NTaxTotal"
                    ,"TaxMoney","NTaxMoney"
                    //多单位
                    ,"MUID","IsBaseUnitID","MQty","MUnitRate","MUnitMsg"
                    ,"MPrice","NMPrice","MDiscountPrice","NMDiscountPrice"
                    ,"MTaxPrice","NMTaxPrice"
                    //子母单位
                    ,"FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty"

                    //货位批次ID
                    ,"CargoID","ItemID"
                    ,"InvoiceQty","InvoiceMoney","NInvoiceMoney","IsGift"
                    ,"ShowOrder","InFlowQty","InFactQty","Draft","IsIni"
                    ,"RedWord","PriceSource","AskBillNumberID"
                    ,"AskBillID"
                    ,"LendBillNumberID","LendBillID"
                    ,"IsService"
                    //分摊
                    ,"TotalFee","NTotalFee","ShareFee","NShareFee","SumSharedPrice"
                    ,"SumSharedTotal","NSumSharedPrice","NSumSharedTotal","PBUsercodeID","FromFailBillID"                  
            };

            // The Columns array sets the names and order of the table sent as @tb. Columns added
            // by name alone are string-typed by default, so each value assigned below is stored in
            // string form.
            DataTable standardcolumns = new DataTable();
            // The serials list is handed to the serial helper for every detail and is then sent
            // whole as @Serials.
            var serials = new List<SerialEntity>();
            foreach (string str in Columns)
            {
                standardcolumns.Columns.Add(str);
            }
            // Fee details are passed to the helper once for the whole bill, together with the
            // header bill type and bill number. They are later sent unchanged as @FeeDetails.
            BaseUtil.AppendFeeToTable(this.BuyBillEntity.FeeDetails, this.BuyBillEntity.BillType, this.BuyBillEntity.BillNumberId);
            foreach (BuyBillEntityDetail d in this.BuyBillEntity.Details)
            {
                // The detail's serial text, its two extra remarks and its __RowIndex go to the
                // serial helper. __RowIndex is the same value written to ShowOrder below.
                BaseUtil.AppendSerialToTable(serials, d.Serial, d.Remarks1, d.Remarks2, this.BuyBillEntity.BillNumberId, d.__RowIndex);
                DataRow row = standardcolumns.NewRow();
                // BillNumberId comes from the bill header, so every row carries the number of the
                // bill being saved.
                row["BillNumberId"] = this.BuyBillEntity.BillNumberId;
                row["PID"] = d.PID;
                row["Remarks"] = d.Remarks;
                row["TeamNo"] = d.TeamNo;
                row["ID"] = d.ID;
                row["OrderBillNumberID"] = d.OrderBillNumberID;
                row["OrderBillID"] = d.OrderBillID;
                row["OrderBillType"] = d.OrderBillType;
                row["InputCostPrice"] = d.InputCostPrice;
                row["GoodsCostOrder"] = d.GoodsCostOrder;
                row["BackQty"] = d.BackQty;
                row["BackFloatQty"] = d.BackFloatQty;
                row["GoodsNumber"] = d.GoodsNumber;
                row["ProduceDate"] = d.ProduceDate;
                row["ValidDate"] = d.ValidDate;
                row["IniCompleteQTY"] = d.IniCompleteQTY;
                row["IniCompleteTotal"] = d.IniCompleteTotal;
                row["IniNCompleteTotal"] = d.IniNCompleteTotal;
                row["CompleteQTY"] = d.CompleteQTY;
                row["CompleteTotal"] = d.CompleteTotal;
                // The GoodsCostPrice value that follows is computed, not copied. When Costing is
                // 3, or Costing is 4 and the line's CostingMethod is 3, it is (DiscountTotal +
                // TotalFee) / Qty, and 0 when Qty is 0 so the division is never reached. For
                // example, 100 + 20 over a Qty of 4 gives 30. In every other case -1 is written.
                row["NCompleteTotal"] = d.NCompleteTotal;
                //成本单价字段特殊处理
                row["GoodsCostPrice"] = (TelriDor.Web.Config.UserConfigSetting.Costing == 3 || (TelriDor.Web.Config.UserConfigSetting.Costing == 4 && d.CostingMethod == 3)) ?
                    (d.Qty == 0 ? 0 : (d.DiscountTotal + d.TotalFee) / d.Qty) : -1;
                row["IsInputCostPrice"] = d.IsInputCostPrice;
                row["KID"] = d.KID;

                // SID is taken from the bill header, not from the detail, so all rows share it.
                row["SID"] = this.BuyBillEntity.SID;
                row["FromBillNumberID"] = d.FromBillNumberID;
                row["FromBillID"] = d.FromBillID;
                row["FromBillType"] = d.FromBillType;
                row["UID"] = d.UID;
                row["Qty"] = d.Qty;
                row["Price"] = d.Price;
                row["NPrice"] = d.NPrice;
                row["Total"] = d.Total;
                row["NTotal"] = d.NTotal;
                row["Discount"] = d.Discount;
                row["DiscountPrice"] = d.DiscountPrice;
                row["NDiscountPrice"] = d.NDiscountPrice;
                row["DiscountTotal"] = d.DiscountTotal;
                row["NDiscountTotal"] = d.NDiscountTotal;
                row["Tax"] = d.Tax;
                row["TaxPrice"] = d.TaxPrice;
                row["NTaxPrice"] = d.NTaxPrice;
                row["TaxTotal"] = d.TaxTotal;
                row["NTaxTotal"] = d.NTaxTotal;
                row["TaxMoney"] = d.TaxMoney;
                row["NTaxMoney"] = d.NTaxMoney;
                //多单位
                row["MUID"] = d.MUID;
                // IsBaseUnitID is 1 only when the line's unit MUID equals its base unit UID;
                // otherwise it is 0.
                row["IsBaseUnitID"] = (d.MUID == d.UID ? 1 : 0);
                row["MQty"] = d.MQty;
                row["MUnitRate"] = d.MUnitRate;
                row["MUnitMsg"] = d.MUnitMsg;
                row["MPrice"] = d.MPrice;
                row["NMPrice"] = d.NMPrice;
                row["MDiscountPrice"] = d.MDiscountPrice;
                row["NMDiscountPrice"] = d.NMDiscountPrice;
                row["MTaxPrice"] = d.MTaxPrice;
                row["NMTaxPrice"] = d.NMTaxPrice;
                //子母单位
                row["FloatUID"] = d.FloatUID;
                row["FloatUnitRate"] = d.FloatUnitRate;
                row["FloatUnitMsg"] = d.FloatUnitMsg;
                row["FloatQty"] = d.FloatQty;
               
                //货位批次ID
                row["CargoID"] = d.CargoID;
                row["ItemID"] = d.ItemID;
                row["InvoiceQty"] = d.InvoiceQty;
                row["InvoiceMoney"] = d.InvoiceMoney;
                row["NInvoiceMoney"] = d.NInvoiceMoney;
                row["IsGift"] = d.IsGift;
                // ShowOrder keeps the line's position in the grid (__RowIndex) rather than any
                // stored order.
                row["ShowOrder"] = d.__RowIndex;
                row["InFlowQty"] = d.InFlowQty;
                row["InFactQty"] = d.InFactQty;
                // Every row written here is marked Draft = true with RedWord = 0, whatever the
                // state of the bill header.
                row["Draft"] = true;
                // IsIni is copied from the header, so all lines share the header's flag.
                row["IsIni"] = this.BuyBillEntity.IsIni;
                row["RedWord"] = 0;
                row["PriceSource"] = d.PriceSource;
                row["AskBillNumberID"] = d.AskBillNumberID;
                row["AskBillID"] = d.AskBillID;
                row["LendBillNumberID"] = d.LendBillNumberID;
                row["LendBillID"] = d.LendBillID;
                row["IsService"] = d.IsService;
                //分摊
                row["TotalFee"] = d.TotalFee;
                row["NTotalFee"] = d.NTotalFee;
                row["ShareFee"] = d.ShareFee;
                row["NShareFee"] = d.NShareFee;
                row["SumSharedPrice"] = d.SumSharedPrice;
                row["SumSharedTotal"] = d.SumSharedTotal;
                row["NSumSharedPrice"] = d.NSumSharedPrice;
                row["NSumSharedTotal"] = d.NSumSharedTotal;
                row["PBUsercodeID"] = d.PBUsercodeID;
                row["FromFailBillID"] = d.FromFailBillID;
                standardcolumns.Rows.Add(row);
            }

            // The procedure runs on IDbContext.Transaction, so the detail write belongs to the
            // same transaction as the rest of the save. It receives both modify flags together
            // with the detail, serial and fee tables.
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@isAllModify", this.BuyBillEntity.IsAllModify);
                param.Add("@IsCruxDataModify", this.BuyBillEntity.IsCruxDataModify);
                param.Add("@tb", standardcolumns);
                param.Add("@Serials",serials.ToDataTable());
                param.Add("@FeeDetails", this.BuyBillEntity.FeeDetails.ToDataTable());
                IDbContext.Execute("GP_InsertBuyBillDT", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                this.Logger.Error(e);
                // A SqlException of severity 16 that carries a message has that message passed
                // through to ThrowError. Any other SqlException is reported with the generic
                // "failed to create bill details" text.
                if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                {
                    BillHandleResultException.ThrowError(true, e.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception e)
            {
                // Errors that are not SQL errors are logged first and then reported with the same
                // generic text, so the user never sees their message.
                this.Logger.Error(e);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 初始初始化数据加载，更新状态，完成信息为远程加载结果
        /// </summary>
        /// <param name="outDateBill"></param>
        private void ResetCompleteTotal(BuyBill_LoadBillEntity outDateBill)
        {
            // The header completion totals are replaced with the values from the loaded bill,
            // overwriting whatever the entity held.
            this.BuyBillEntity.CompleteTotal = outDateBill.CompleteTotal;
            this.BuyBillEntity.NCompleteTotal = outDateBill.NCompleteTotal;

            // Only lines with ID > 0 are matched, which means lines already stored. New lines keep
            // their own completion values.
            foreach (var item in this.BuyBillEntity.Details.Where(x => x.ID > 0))
            {
                var fromBillDetails = outDateBill.Details.FirstOrDefault(x => ((BillBase_DetailsModel)x).ID == item.ID);
                // A line that has no detail with the same ID in the loaded bill is skipped and
                // keeps its current CompleteQTY and totals.
                if (fromBillDetails == default(BuyBill_LoadBill_DetailEntity)) continue;

                item.CompleteQTY = fromBillDetails.CompleteQTY;
                item.CompleteTotal = fromBillDetails.CompleteTotal;
                item.NCompleteTotal = fromBillDetails.NCompleteTotal;
            }
        }
        #endregion

        /// <summary>
        /// For every saved line (ID &gt; 0), one query per line reads CostPrice from
        /// Main_InOutStockTable by bill number, bill type and line ID. When no row is found or the
        /// price is 0, InputCostPrice stays as it was; otherwise the stored price replaces it.
        /// </summary>
        private void HandleCostPrice()
        {
            foreach (var item in this.BuyBillEntity.Details.Where(item => item.ID > 0))
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BillNumberID", this.BuyBillEntity.BillNumberId);
                param.Add("@BillType", this.BuyBillEntity.BillType);
                param.Add("@ID", item.ID);
                dynamic r = this.IDbContext.QueryFirstOrDefault("SELECT CostPrice FROM Main_InOutStockTable WHERE BillNumberID=@BillNumberID AND ID=@ID AND BillType=@BillType", param, this.IDbContext.Transaction);
                if (r == null || r.GetValue<decimal>("costprice") == 0M) continue;
                item.InputCostPrice = r.GetValue<decimal>("costprice");
            }
        }

        /// <summary>
        /// 采购单日志记录
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <param name="BillCode"></param>
        /// <param name="BillDate"></param>
        /// <param name="dealbid"></param>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <param name="did"></param>
        /// <param name="ntotalmoney"></param>
        /// <param name="type"></param>
        /// <param name="draft"></param>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, long dealbid, long bid, long eid, long did, decimal ntotalmoney, BillOperationType type, bool draft)
        {
            // The logger is resolved by name on each call. Nothing is written when it cannot be
            // resolved or when IsWrite reports that logging of this kind is off.
            ILoggerAction log = TelriDor.Web.FrameWorks.IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (log != null && log.IsWrite("BillOperationLogExecute"))
            {
                IHashObject item = new HashObject();
                item.Add("billnumberid", BillNumberID);
                item.Add("billtype", BillType);
                item.Add("billcode", BillCode);
                item.Add("billdate", BillDate);
                item.Add("dealbid", dealbid);
                item.Add("bid", bid);
                item.Add("eid", eid);
                item.Add("did", did);
                item.Add("ntotalmoney", ntotalmoney);
                item.Add("operationtype", type);
                // operateeid is the session user doing the action, kept apart from the eid
                // argument describing the bill.
                item.Add("operateeid", SessionManager.EID);
                item.Add("draft", draft);
                // The IP comes from GetIP and is always a dotted IPv4 string, or empty when there
                // is no HTTP context.
                item.Add("ip", this.GetIP());
                LogWrite.BillOperation(item);
            }
        }

        /// <summary>
        /// 获取客户端真实IP
        /// </summary>
        /// <returns></returns>
        private string GetIP()
        {
            // With no current HTTP context or no request, an empty string is returned before any
            // header is read.
            if (HttpContext.Current == null) return string.Empty;
            if (HttpContext.Current.Request == null) return string.Empty;
            // Sources are tried in order: the X-Forwarded-For header first, then REMOTE_ADDR, then
            // UserHostAddress, each used only when the one before it is null or empty.
            string ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(ip))
            {
                ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = HttpContext.Current.Request.UserHostAddress;
            }

            // The pattern accepts exactly four dot-separated numbers from 0 to 255. A value of 256
            // in any part, an IPv6 address, or a forwarded header holding several comma-separated
            // addresses will not match.
            string ipRegex = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";

            if (!string.IsNullOrEmpty(ip) &&
                System.Text.RegularExpressions.Regex.IsMatch(ip, ipRegex))
            {
                return ip;
            }
            // Anything that is empty or does not match the pattern falls back to the loopback
            // address.
            return "127.0.0.1";
        }

        /// <summary>
        /// 前置处理请购单检查
        /// </summary>
        private void BeforSaveHandle(bool IsCruxDataModify)
        {
            // This request-plan state call runs before every save. It receives the bill type, the
            // bill number cast to int, the bill code and the current context.
            BillDeleteService billDeleteService = new BillDeleteService();
            billDeleteService.HandleBuyRequestPlanState(this.BuyBillEntity.BillType, (int)this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillCode, this.IDbContext);

            // Payment records are reversed only for an existing bill (BillNumberId > 0) whose key
            // data changed. Each current line is sent with its ID, the header DealBID, its
            // discount total, PID, price and quantity.
            if (this.BuyBillEntity.BillNumberId > 0 && IsCruxDataModify)
            {
                BtypeRecordAppService _BtypeRecordAppService = new BtypeRecordAppService();
                _BtypeRecordAppService.BtypeRecordByPidDeduction(this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType, this.BuyBillEntity.BillDate, this.BuyBillEntity.Details.Select(a => new BtypeRemenberByPidDto()
                {
                    BillID = a.ID,
                    DealBID = this.BuyBillEntity.DealBID,
                    DiscountMoney = a.DiscountTotal,
                    PID = a.PID,
                    Price = a.Price,
                    Qty = a.Qty
                }).ToList(), false, this.IDbContext);
            }
        }

        /// <summary>
        /// 采购单审核处理
        /// </summary>
        /// <param name="isAllModify"></param>
        private void AfterPassHandle(bool isAllModify)
        {
            //生成单据操作
            if (this.BuyBillEntity.BillType == BillType.BUY_VCHTYPE)
            {

                // Fee and voucher generation and the follow-ups below run only for bills of type
                // BUY_VCHTYPE.
                this.AutoGenerateFeeCore();
                this.AutoGenerateCredenceCore();
                //处理随货相关
                this._ibuyRequestBillDomainService.WriteDetail(IDbContext,this.BuyBillEntity);
                //处理采购协议集
                this._iaskPriceBillDomainService.WriteBuyData(IDbContext, this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);

                // BaseUtil is created here on the shared context when it is still null, so the
                // price update can run even if it was never set up earlier.
                if(BaseUtil == null) BaseUtil = new BaseDomainService(IDbContext);
                // The sale price update is skipped when isAllModify is true.
                if (!isAllModify) this.BaseUtil.BuyBillUpdatePtypePreSalePrice(this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);
            }

            //付款计划
            BtypeRecordAppService _BtypeRecordAppService = new BtypeRecordAppService();
            // The payment record call runs for every bill type, passing null instead of a line
            // list and forwarding isAllModify.
            _BtypeRecordAppService.BtypeRecordByPid(this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType, this.BuyBillEntity.BillDate, null, isAllModify, this.IDbContext);

        }

        /// <summary>
        /// 采购单审核事务提交后续处理
        /// </summary>
        private void AfterPassCommitHandle()
        {
            //更新临时的零售价缓存
            if (this.BuyBillEntity.BillType == BillType.BUY_VCHTYPE && TelriDor.Web.Config.UserConfigSetting.buybillpassautoupdatesaleprice == "1") Config.BaseInfoCache.Ptype.PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
        }
        /// <summary>
        /// 采购单单据是否已生成对应的收货单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public IHashObject ExistsGenerateBuyBill(long billnumberID)
        {
            // The query returns the code and number of any Bill_BuyBill whose FromBillNumberID is
            // the given bill, joined to its index row. Only the first match is used.
            string sql = @"SELECT i.BillCode,i.BillNumberID FROM Bill_BuyBill b INNER JOIN Bill_BuyIndex i ON b.BillNumberID=i.BillNumberId  where b.FromBillNumberID=@billnumberid";

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", billnumberID);

            // A new context is taken from the factory rather than IDbContext. The lookup therefore
            // runs outside the current transaction, and the context is disposed once the row is
            // read.
            using (var db = this.DbContextFacotry.Create())
            {
               return db.SelectFirstRow(sql, param);
            }
        }
    }
}
