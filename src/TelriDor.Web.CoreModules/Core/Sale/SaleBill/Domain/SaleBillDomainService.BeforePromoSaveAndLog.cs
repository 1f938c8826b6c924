/*
 * Saves a pre-promotion copy of a sale bill, refreshes detail rows from stored data, writes bill
 * operation logs, and runs fee generation for a batch of bills, all on the shared SaleBillEntity
 * and IDbContext fields. BeforePromoBillIndexSave must run before BeforePromoBillDetailDTSave,
 * because the index id it stores in BeforePromoteBillnumberId becomes the BillNumberID of every
 * detail and serial row. The database steps pass IDbContext.Transaction, so they run inside
 * whatever transaction the caller opened. RecordBillOperationLog and GetIP only read the bill
 * values they are given and request data.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using JalviTec.ORM;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using Galbenia.Web.Script;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
	public partial class SaleBillDomainService : ISaleBillDomainService, Galbenia.Dependency.ITransientDependency
	{
		#region Promo
		private void BeforePromoBillIndexSave()
		{
			var result = 0;
			try
			{
				// A BillNumberId of -1 is sent to the procedure as 0; any other value is passed
				// unchanged.
				if (this.SaleBillEntity.BillNumberId == -1L)
				{
					this.SaleBillEntity.BillNumberId = 0;
				}
				var param = new SqlDbParameters();
				param.Add("@BillCode", SaleBillEntity.BillCode);
				param.Add("@BillType", SaleBillEntity.BillType);
				param.Add("@SaleBillnumberId", SaleBillEntity.BillNumberId);
				// The procedure reports its outcome through this output parameter. A negative
				// value is a failure code, and anything else is taken as the new index id.
				param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
				IDbContext.Execute("Gp_InsertBeforePromoSaleIndex", param, IDbContext.Transaction, null,
					CommandType.StoredProcedure);
				result = param.Get<Int32>("@returnValue");
			}
			catch (Exception ex)
			{
				this.Logger.Error(ex);
				// A database or driver error is logged in full first, then handed to ThrowError
				// with its condition set to true.
				BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
			}
			if (result < 0)
			{
				// The negative code is appended to the message, so a result of -2 appears at the
				// end of the error text.
				BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {result}");
			}
			// BeforePromoBillDetailDTSave reads this id for every row it builds.
			this.SaleBillEntity.BeforePromoteBillnumberId = result;
		}

		private void BeforePromoBillDetailDTSave()
		{
			// These names and their order set the shape of the @details table. The columns are
			// added without a type, so each one takes the DataColumn default type of string.
			var columns = new[] {
			"BillNumberID", "PID", "Qty", "Price", "Discount", "DiscountPrice",
			"Total", "TaxPrice", "TaxTotal", "Remarks", "OrderBillNumberID",
			"OrderBillID", "OrderBillType", "IsBaseUnitID", "InputCostPrice",
			"GoodsNumber", "ProduceDate", "ValidDate", "GoodsCostPrice",
			"IsInputCostPrice", "Tax", "DiscountTotal", "KID", "SID", "TaxMoney",
			"NPrice", "NTotal", "NDiscountPrice", "NDiscountTotal", "NTaxPrice",
			"NTaxTotal", "NTaxMoney", "CargoId", "UID", "FloatUID", "FloatQty",
			"FloatUnitRate", "FloatUnitMsg", "MUID", "MQty", "MUnitRate",
			"MUnitMsg", "MPrice", "MDiscountPrice", "MTaxPrice", "NMPrice",
			"NMDiscountPrice", "NMTaxPrice", "ItemId", "completeqty",
			"completetotal", "ncompletetotal", "InvoiceQty", "InvoiceMoney",
			"NInvoiceMoney", "PriceSource", "IsGift", "IfPromotion",
			"ReferCostPrice", "PriceStyle", "LendBillID", "LendBillNumberID",
			"ID", "ShowOrder","EID","IsService"};
			var detailTable = new DataTable();
			var serialList = new List<SerialEntity>();
			foreach (var column in columns)
			{
				detailTable.Columns.Add(column);
			}
			foreach (var item in SaleBillEntity.Details)
			{
				// Serial numbers for the row are gathered under the same index id and row index,
				// then sent as the separate @serials table.
				BaseUtil.AppendSerialToTable(serialList, item.Serial, item.Remarks1, item.Remarks2, SaleBillEntity.BeforePromoteBillnumberId, item.__RowIndex);
				var row = detailTable.NewRow();
				row["BillNumberID"] = SaleBillEntity.BeforePromoteBillnumberId;
				row["PID"] = item.PID;
				row["Qty"] = item.Qty;
				row["Price"] = item.Price;
				row["Discount"] = item.Discount;
				row["DiscountPrice"] = item.DiscountPrice;
				row["Total"] = item.Total;
				row["TaxPrice"] = item.TaxPrice;
				row["TaxTotal"] = item.TaxTotal;
				row["Remarks"] = item.Remarks;
				row["OrderBillNumberID"] = item.OrderBillNumberID;
				row["OrderBillID"] = item.OrderBillID;
				row["OrderBillType"] = item.OrderBillType;
				// A row is flagged as base unit when its MUID equals its UID. For example, UID 3
				// and MUID 3 give 1, and UID 3 and MUID 5 give 0.
				row["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
				row["InputCostPrice"] = item.InputCostPrice;
				row["GoodsNumber"] = item.GoodsNumber;
				row["ProduceDate"] = item.ProduceDate;
				row["ValidDate"] = item.ValidDate;
				row["GoodsCostPrice"] = item.GoodsCostPrice;
				row["IsInputCostPrice"] = item.IsInputCostPrice;
				row["Tax"] = item.Tax;
				row["DiscountTotal"] = item.DiscountTotal;
				row["KID"] = item.KID;
				// SID comes from the bill header, so every detail row carries the same value.
				row["SID"] = SaleBillEntity.SID;
				row["TaxMoney"] = item.TaxMoney;
				row["NPrice"] = item.NPrice;
				row["NTotal"] = item.NTotal;
				row["NDiscountPrice"] = item.NDiscountPrice;
				row["NDiscountTotal"] = item.NDiscountTotal;
				row["NTaxPrice"] = item.NTaxPrice;
				row["NTaxTotal"] = item.NTaxTotal;
				row["NTaxMoney"] = item.NTaxMoney;
				row["CargoId"] = item.CargoID;
				row["UID"] = item.UID;
				row["FloatUID"] = item.FloatUID;
				row["FloatQty"] = item.FloatQty;
				row["FloatUnitRate"] = item.FloatUnitRate;
				row["FloatUnitMsg"] = item.FloatUnitMsg;
				row["MUID"] = item.MUID;
				row["MQty"] = item.MQty;
				row["MUnitRate"] = item.MUnitRate;
				row["MUnitMsg"] = item.MUnitMsg;
				row["MPrice"] = item.MPrice;
				row["MDiscountPrice"] = item.MDiscountPrice;
				row["MTaxPrice"] = item.MTaxPrice;
				row["NMPrice"] = item.NMPrice;
				row["NMDiscountPrice"] = item.NMDiscountPrice;
				row["NMTaxPrice"] = item.NMTaxPrice;
				row["ItemId"] = item.ItemId;
				row["completeqty"] = item.CompleteQTY;
				row["completetotal"] = item.CompleteTotal;
				row["ncompletetotal"] = item.NCompleteTotal;
				row["InvoiceQty"] = item.InvoiceQty;
				row["InvoiceMoney"] = item.InvoiceMoney;
				row["NInvoiceMoney"] = item.NInvoiceMoney;
				row["PriceSource"] = item.PriceSource;
				row["IsGift"] = item.IsGift ? 1 : 0;
				row["IfPromotion"] = item.IfPromotion;
				row["ReferCostPrice"] = item.ReferCostPrice;
				row["PriceStyle"] = item.PriceStyle;
				row["LendBillID"] = item.LendBillId;
				row["LendBillNumberID"] = item.LendBillNumberId;
				row["ID"] = item.ID;
				// The row index becomes the display order and also keys the row's serials.
				row["ShowOrder"] = item.__RowIndex;
				row["EID"] = item.EID;
				row["IsService"] = item.IsService;
				detailTable.Rows.Add(row);
			}
			try
			{
				var param = new SqlDbParameters();
				param.Add("@details", detailTable);
				param.Add("@serials", serialList.ToDataTable());
				// The details and serials are sent in one call, within the caller's transaction.
				IDbContext.Execute("Gp_InsertBeforePromoSaleBillDT", param, IDbContext.Transaction, null,
					CommandType.StoredProcedure);
			}
			catch (Exception ex)
			{
				this.Logger.Error(ex);
				BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
			}
		}
		#endregion

		/// <summary>
		///     原单数量赋值到新单据
		/// </summary>
		/// <param name="outDateBill"></param>
		private void ResetCompleteTotal(SaleBill_LoadBillOutputEntity outDateBill)
		{
			SaleBillEntity.CompleteTotal = outDateBill.CompleteTotal;
			SaleBillEntity.NCompleteTotal = outDateBill.NCompleteTotal;
			// Only rows with a positive ID are matched. Rows with ID 0 or below keep their own
			// completion values.
			foreach (var item in SaleBillEntity.Details.Where(x => x.ID > 0))
			{
				var matchedDetail =
					outDateBill.Details.FirstOrDefault(
						x => x.ID == item.ID);
				// If a row has no match in the loaded bill, it keeps its current values. When IDs
				// repeat in the loaded bill, the first match is used.
				if (matchedDetail == null)
				{
					continue;
				}
				item.CompleteQTY = matchedDetail.CompleteQty;
				item.CompleteTotal = matchedDetail.CompleteTotal;
				item.NCompleteTotal = matchedDetail.NCompleteTotal;
			}
		}

		/// <summary>
		///     调入调出单 调入方成本价
		/// </summary>
		private void HandleCostPrice()
		{
			var billNumberID = SaleBillEntity.BillNumberId;
			var billType = SaleBillEntity.BillType;
			// One query is run per detail row with a positive ID, inside the current transaction.
			foreach (var item in SaleBillEntity.Details.Where(o => o.ID > 0))
			{
				var param = new SqlDbParameters();
				param.Add("@BillNumberID", billNumberID);
				param.Add("@BillType", billType);
				param.Add("@ID", item.ID);
				dynamic costPriceObj = IDbContext.QueryFirstOrDefault(
					"SELECT CostPrice FROM Main_InOutStockTable WHERE BillNumberID=@BillNumberID AND ID=@ID AND BillType=@BillType",
					param, IDbContext.Transaction);
				// InputCostPrice is overwritten only when a stock row exists and its cost is
				// nonzero. A missing row, or a cost of 0, leaves the value already on the detail.
				if (!(costPriceObj == null || costPriceObj.GetValue<decimal>("costprice") == decimal.Zero))
				{
					item.InputCostPrice = (decimal)costPriceObj.GetValue<decimal>("costprice");
				}
			}
		}

		#region "BillLogRecord"
		public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int dealbid, int bid, int eid,
		   int did, decimal ntotalmoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType type, bool draft)
		{
			var exe =
				FrameWorks.IocInstance
					.Resolve<ILoggerAction>("BillOperationLogExecute");

			// Logging is skipped when the named logger is not registered or reports that writing
			// is off.
			if (exe == null || !exe.IsWrite("BillOperationLogExecute"))
				return;

			HashObject row = new HashObject();
			row.Add("billnumberid", BillNumberID);
			row.Add("billtype", BillType);
			row.Add("billcode", BillCode);
			row.Add("billdate", BillDate);
			row.Add("dealbid", dealbid);
			row.Add("bid", bid);
			row.Add("eid", eid);
			row.Add("did", did);
			row.Add("ntotalmoney", ntotalmoney);
			row.Add("operationtype", type);
			// The operator comes from the session, not from the eid parameter, which is stored
			// separately.
			row.Add("operateeid", SessionManager.EID);
			row.Add("draft", draft);
			// The client address is resolved at the time of the call, so a call made outside an
			// HTTP request records an empty string.
			row.Add("ip", GetIP());

			LogWrite.BillOperation(row);

		}
		private String GetIP()
		{
			if (HttpContext.Current == null) return String.Empty;

			var request = HttpContext.Current.Request;
			if (request == null) return String.Empty;

			// The forwarded header is tried first, then REMOTE_ADDR, then UserHostAddress, and the
			// first non-empty value is used.
			var ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
			if (string.IsNullOrEmpty(ip))
			{
				ip = request.ServerVariables["REMOTE_ADDR"];
			}
			if (string.IsNullOrEmpty(ip))
			{
				ip = request.UserHostAddress;
			}
			var regIP = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
			if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, regIP))
			{
				return ip;
			}
			return "127.0.0.1";
		}
		#endregion

		public void BatchAutoGenerateData(Int64 billNumberID, IDbContext db)
		{
			// Replacing the shared context means that every later call in this method runs on the
			// connection and transaction of the caller.
			IDbContext = db;
			SaleBillEntity = LoadBacthBill(billNumberID);
			// Posting is blocked when any fee line names a settlement unit and a pay account but
			// has a zero fee. For example, TotalFee 0 with FeeBID 5 and FeePayAID 3 is rejected,
			// while the same line with FeeBID 0 passes.
			BillHandleResultException.ThrowError(SaleBillEntity.FeeAccount != null && SaleBillEntity.FeeAccount.Any(a => a.TotalFee == 0 && a.FeeBID != 0 && a.FeePayAID != 0), "有费用结算单位或者费用付款账户或者费用付款金额，但费用金额为0，不能过账！");
			// For any bill type other than sale, the method ends after this check.
			if (SaleBillEntity.BillType == BillType.SALE_VCHTYPE)
			{
				//代垫
				if (SaleBillEntity.FeePayType == FeePayType.ValetAdvances)
					AutoGenerateGatherAndPayCore(false);
				else //购费
				{
					AutoGenerateFeeCore();
				}
				// This runs after either fee branch has finished.
				WritePriceResponseData();
			}
		}
	}
}
