/*
 * Builds and submits two kinds of stock bills, one moving goods between an out-stock and an
 * in-stock (allot) and one recording prices for such moves. Both methods resolve their app service
 * and bind it to the bill type. For a normal bill they turn the head into an input and each body
 * row into a detail. Missing cargo ids are filled from GetStockCargoInfo for the row's stock, and
 * the request rows are updated in place. The bill is then saved as draft or passed, and when the
 * result is a Success message it is audited under the id the service returned. A red-word request
 * skips all of this and calls RedWord with the request's red-word parameters and false. The two
 * differ in pricing: AllotBill falls back to a cost price from GetCostPrice and sums detail totals
 * into the head, while AllotPriceBill uses the entered prices and the head total as given.
 */
using Galbenia.Dependency;
using TelriDor.PushMessageSDK;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Invoker.WLT;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;

namespace TelriDor.VelraLia.Invoker.WLT
{
    using System = global::System;
	public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
	{
		/// <summary>
		/// A non-red-word request must carry BillHeadData and BillBodyData. A red-word request
		/// needs only BillAuditRedWordParam, which goes to RedWord after the normal branch.
		/// </summary>
		public BillResultOutput AllotBill(SubmitBillReqData model)
		{
			BillType billType = (BillType)model.BillType;
			IAllotBillAppService allotBillAppService = Manger.Resolve<IAllotBillAppService>();
			// Binding comes first because every Save, Pass, Auditing and RedWord call below goes
			// through this bound service.
			allotBillAppService.Bind(billType, null);

			// 正票，调用保存方法
			if (!model.IsRedWord)
			{
				// SID defaults to 2 when empty. It is used for the period lookup, the head and
				// every detail row.
				int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : System.Int32.Parse(model.BillHeadData.SID);
				// CreateDate is the current time written out to milliseconds and parsed back,
				// which drops any finer ticks. PrePriceNum parses PriceType as a SalePriceTypeEnum
				// name or number and throws if it matches neither.
				AllotBillInput input = new AllotBillInput
				{
					BillNumberId = model.BillHeadData.IfEditBill == "1" ? System.Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
					ModifyAuditBill = 0,
					RedWord = 0,
					Poster = 0,
					Reviser = 0,
					WriteOff = 0,
					RedReason = "",
					CreateDate = System.Convert.ToDateTime(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
					SkipVirtualStock = model.SkipVirtualStock,
					PrePriceNum = (int)System.Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),
					Period = GetPeriod(model.ZTDBName, sid),
					Draft = model.Draft,
					DID = System.Convert.ToInt32(model.BillHeadData.DID),
					DFullName = model.BillHeadData.DTypeName,
					Maker = System.Convert.ToInt32(model.BillHeadData.UserID),
					MakerName = model.BillHeadData.UserName,
					BillDate = model.BillHeadData.BillDate,
					SID = sid, // 业务类型
					SFullName = model.BillHeadData.STypeName,
					KInID = System.Convert.ToInt32(model.BillHeadData.KIDIn),// 转入机构
					KInFullName = model.BillHeadData.KTypeNameIn,
					KOutID = System.Convert.ToInt32(model.BillHeadData.KIDOut),// 转出机构
					KOutFullName = model.BillHeadData.KTypeNameOut,
					EID = System.Convert.ToInt32(model.BillHeadData.EID),// 业务员
					IfCargo = model.BillHeadData.CargoAdjust == "1" ? true : false, // 是否调整货位
					EFullName = model.BillHeadData.ETypeName,
					BillType = billType,
					BillCode = model.BillHeadData.BillCode, // 单据编号
					ATID = 0,

					TotalQty = System.Convert.ToDecimal(model.BillHeadData.BillQty),// 数量
					TotalMoney = System.Convert.ToDecimal(model.BillHeadData.BillTotal),//总金额
					FileIDList = "",
					Explain = model.BillHeadData.Explain,
					Comment = model.BillHeadData.Comment
				};
				// A non-positive id becomes -1, so editing with EditBillNumberID "0" behaves like
				// a new bill.
				input.ImportType = 1000;
				if (input.BillNumberId <= 0)
				{
					input.BillNumberId = -1;
				}
				List<AllotBillInputDetail> Details = new List<AllotBillInputDetail>();
				StockCargoModel CargoModel = new StockCargoModel();
				StockCargoModel CargoModel2 = new StockCargoModel();
				var index = 0;
				foreach (var item in model.BillBodyData)
				{
					// An empty or "0" in-cargo is replaced by the cargo GetStockCargoInfo finds
					// for the in-stock, written back into the request row. If the lookup gives
					// null, the value stays, and below it becomes cargo id 0.
					if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
					{
						CargoModel = GetStockCargoInfo(model.ZTDBName, item.KIDIn);
						if (CargoModel != null)
						{
							item.CargoIDIn = CargoModel.CargoID;
							item.CargoNameIn = CargoModel.CargoFullName;
						}
					}
					// The out side works the same way, using the out-stock id.
					if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
					{
						CargoModel2 = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
						if (CargoModel2 != null)
						{
							item.CargoIDOut = CargoModel2.CargoID;
							item.CargoNameOut = CargoModel2.CargoFullName;
						}
					}
					//成本价或进价
					decimal cost = GetCostPrice(model.ZTDBName, int.Parse(item.PID), System.Convert.ToInt32(item.KIDOut), System.Decimal.Parse(item.BaseQty));
					// Converts the unit price to a base-unit price. For example, UnitPrice 12 with
					// UnitRate 6 gives 2. A UnitRate of 0 throws DivideByZeroException.
					decimal price = System.Decimal.Parse(item.UnitPrice) / System.Decimal.Parse(item.UnitRate);
					decimal prices = System.Decimal.Parse(item.NUnitPrice) / System.Decimal.Parse(item.UnitRate);
					// An edit row's ID comes from int.Parse(EditDetailID), which throws when it is
					// empty. A zero price falls back to the cost price. A zero Total falls back to
					// BaseQty times cost; for example, BaseQty 3 at cost 2.5 gives 7.5. CostTotal
					// is always BaseQty times cost.
					Details.Add(new AllotBillInputDetail
					{
						ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(item.EditDetailID) : -1,
						BillNumberId = model.BillHeadData.IfEditBill == "1" ? System.Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
						__RowIndex = index,
						KInID = System.Convert.ToInt32(item.KIDIn),// 转入机构
						KInFullName = item.KTypeNameIn,
						KOutID = System.Convert.ToInt32(item.KIDOut),// 转出机构
						KOutFullName = item.KTypeNameOut,
						InCargoID = string.IsNullOrEmpty(item.CargoIDIn) ? 0 : System.Convert.ToInt32(item.CargoIDIn),// 转入货位
						InCargoFullName = item.CargoNameIn,
						OutCargoID = string.IsNullOrEmpty(item.CargoIDOut) ? 0 : System.Convert.ToInt32(item.CargoIDOut),// 转出货位
						OutCargoFullName = item.CargoNameOut,
						// 基本数据
						PID = int.Parse(item.PID),
						FullName = item.PTypeName,
						UserCode = item.PTypeCode,
						IsBaseUnitID = item.MUID == item.UID ? true : false, // 是否使用基本单位
						CostingMethod = int.Parse(item.CostingMethod),
						// 数量，单价，金额
						Qty = System.Decimal.Parse(item.BaseQty),
						MQty = System.Decimal.Parse(item.UnitQty),
						Price = price == 0 ? cost : price,
						MPrice = System.Decimal.Parse(item.UnitPrice),
						Total = System.Decimal.Parse(item.Total) == 0 ? System.Decimal.Parse(item.BaseQty) * cost : System.Decimal.Parse(item.Total),
						UID = int.Parse(item.UID),
						MUID = int.Parse(item.MUID),
						MUnitRate = System.Decimal.Parse(item.UnitRate),
						MUnitMsg = "",
						CostPrice = cost,
						CostTotal = System.Decimal.Parse(item.BaseQty) * cost,
						GoodsNumber = item.GoodsNumber,
						GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? 0 : System.Decimal.Parse(item.GoodsCostPrice),
						ProduceDate = item.ProduceDate,
						ValidDate = item.ValidDate,
						FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
						FloatUnit = item.SideUnitName ?? "",
						FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : System.Decimal.Parse(item.SideUnitRate),
						FloatUnitMsg = "",
						FloatQty = string.IsNullOrEmpty(item.SideUID) ? 0 : System.Decimal.Parse(item.SideUnitQty),
						Serial = item.Serial,
						Remarks1 = "",
						Remarks2 = "",
						Remarks = item.Comment,
						RedWord = 0,
						Draft = model.Draft,
						SID = sid, // 业务类型
						SFullName = model.BillHeadData.STypeName,
						ShowOrder = int.Parse(item.RowNum)
					});
					// index is the zero-based __RowIndex, while ShowOrder comes from the client's
					// RowNum.
					index++;
				}
				// The head total is recomputed from the detail totals and replaces BillTotal. For
				// example, rows of 7.5 and 10 give 17.5.
				input.TotalMoney = Details.Sum(x => x.Total);
				input.Details = Details;
				// Draft true saves the bill; draft false passes it.
				if (model.Draft)
				{
					_BillResultOutput = allotBillAppService.Save(input);
				}
				else
				{
					_BillResultOutput = allotBillAppService.Pass(input);
				}
				// Errors return before auditing, so a bill that failed is never audited.
				if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
				{
					return _BillResultOutput;
				}
				// Only a Success message leads to auditing, under the id the service assigned. Any
				// other message type is returned as it is.
				if (_BillResultOutput.Result.Type == MsgType.Success)
				{
					input.BillNumberId = _BillResultOutput.Result.BillNumberid;
					_BillResultOutput = allotBillAppService.Auditing(input);
				}
				return _BillResultOutput;
			}
			// 负票，调用红冲方法

			return allotBillAppService.RedWord(model.BillAuditRedWordParam, false);

		}


		// allotpricebill
		public BillResultOutput AllotPriceBill(SubmitBillReqData model)
		{
			BillType billType = (BillType)model.BillType;
			IAllotPriceBillAppService allotPriceBillAppService = Manger.Resolve<IAllotPriceBillAppService>();
			// Binding with a null second argument comes before every service call below, the
			// red-word path included.
			allotPriceBillAppService.Bind(billType, null);

			// 正票，调用保存方法
			if (!model.IsRedWord)
			{
				// SID defaults to 2 when empty, as in AllotBill.
				int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
				// The head is built the same way as in AllotBill, including the round-tripped
				// CreateDate and the PrePriceNum enum parse.
				AllotPriceBillInput input = new AllotPriceBillInput
				{
					BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
					ModifyAuditBill = 0,
					RedWord = 0,
					Poster = 0,
					Reviser = 0,
					WriteOff = 0,
					RedReason = "",
					CreateDate = System.Convert.ToDateTime(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
					SkipVirtualStock = model.SkipVirtualStock,
					PrePriceNum = (int)System.Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),
					Period = GetPeriod(model.ZTDBName, sid),
					Draft = model.Draft,
					DID = System.Convert.ToInt32(model.BillHeadData.DID),
					DFullName = model.BillHeadData.DTypeName,
					Maker = System.Convert.ToInt32(model.BillHeadData.UserID),
					MakerName = model.BillHeadData.UserName,
					BillDate = model.BillHeadData.BillDate,
					SID = sid, // 业务类型
					SFullName = model.BillHeadData.STypeName,
					KInID = System.Convert.ToInt32(model.BillHeadData.KIDIn),// 转入机构
					KInFullName = model.BillHeadData.KTypeNameIn,
					KOutID = System.Convert.ToInt32(model.BillHeadData.KIDOut),// 转出机构
					KOutFullName = model.BillHeadData.KTypeNameOut,
					EID = System.Convert.ToInt32(model.BillHeadData.EID),// 业务员
					IfCargo = model.BillHeadData.CargoAdjust == "1" ? true : false, // 是否调整货位
					EFullName = model.BillHeadData.ETypeName,
					BillType = billType,
					BillCode = model.BillHeadData.BillCode, // 单据编号
					ATID = 0,

					TotalQty = System.Convert.ToDecimal(model.BillHeadData.BillQty),// 数量
					TotalMoney = System.Convert.ToDecimal(model.BillHeadData.BillTotal),//总金额
					FileIDList = "",
					Explain = model.BillHeadData.Explain,
					Comment = model.BillHeadData.Comment
				};
				input.ImportType = 1000;
				if (input.BillNumberId <= 0)
				{
					input.BillNumberId = -1;
				}
				List<AllotPriceBillInputDetail> Details = new List<AllotPriceBillInputDetail>();
				StockCargoModel CargoModel = new StockCargoModel();
				StockCargoModel CargoModel2 = new StockCargoModel();
				var index = 0;
				foreach (var item in model.BillBodyData)
				{
					// Missing in-cargo and out-cargo ids are filled from each row's own stock ids,
					// although the detail's stock ids below come from the head.
					if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
					{
						CargoModel = GetStockCargoInfo(model.ZTDBName, item.KIDIn);
						if (CargoModel != null)
						{
							item.CargoIDIn = CargoModel.CargoID;
							item.CargoNameIn = CargoModel.CargoFullName;
						}
					}
					if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
					{
						CargoModel2 = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
						if (CargoModel2 != null)
						{
							item.CargoIDOut = CargoModel2.CargoID;
							item.CargoNameOut = CargoModel2.CargoFullName;
						}
					}

					// Every detail takes its in-stock and out-stock from the head, not from the
					// row. Price is UnitPrice divided by UnitRate with no cost fallback, and Total
					// is taken from the row, with Convert.ToDecimal giving 0 for null.
					Details.Add(new AllotPriceBillInputDetail
					{
						ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(item.EditDetailID) : -1,
						BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
						__RowIndex = index,
						KInID = System.Convert.ToInt32(model.BillHeadData.KIDIn),// 转入机构
						KInFullName = model.BillHeadData.KTypeNameIn,
						KOutID = System.Convert.ToInt32(model.BillHeadData.KIDOut),// 转出机构
						KOutFullName = model.BillHeadData.KTypeNameOut,
						InCargoID = string.IsNullOrEmpty(item.CargoIDIn) ? 0 : System.Convert.ToInt32(item.CargoIDIn),// 转入货位
						InCargoFullName = item.CargoNameIn,
						OutCargoID = string.IsNullOrEmpty(item.CargoIDOut) ? 0 : System.Convert.ToInt32(item.CargoIDOut),// 转出货位
						OutCargoFullName = item.CargoNameOut,
						// 基本数据
						PID = int.Parse(item.PID),
						FullName = item.PTypeName,
						UserCode = item.PTypeCode,
						IsBaseUnitID = item.MUID == item.UID ? true : false, // 是否使用基本单位
						CostingMethod = int.Parse(item.CostingMethod),
						// 数量，单价，金额
						Qty = System.Decimal.Parse(item.BaseQty),
						MQty = System.Decimal.Parse(item.UnitQty),
						Price = System.Decimal.Parse(item.UnitPrice) / System.Decimal.Parse(item.UnitRate),
						MPrice = System.Decimal.Parse(item.UnitPrice),
						UID = int.Parse(item.UID),
						MUID = int.Parse(item.MUID),
						MUnitRate = System.Decimal.Parse(item.UnitRate),
						MUnitMsg = "",
						GoodsNumber = item.GoodsNumber,
						GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? 0 : System.Decimal.Parse(item.GoodsCostPrice),
						ProduceDate = item.ProduceDate,
						ValidDate = item.ValidDate,
						FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
						FloatUnit = item.SideUnitName ?? "",
						FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : System.Decimal.Parse(item.SideUnitRate),
						FloatUnitMsg = "",
						FloatQty = string.IsNullOrEmpty(item.SideUID) ? 0 : System.Decimal.Parse(item.SideUnitQty),
						Serial = item.Serial,
						Remarks1 = "",
						Remarks2 = "",
						Remarks = item.Comment,
						RedWord = 0,
						Draft = model.Draft,
						SID = sid, // 业务类型
						SFullName = model.BillHeadData.STypeName,
						Total = System.Convert.ToDecimal(item.Total),
						ShowOrder = int.Parse(item.RowNum)
					});
					index++;
				}
				// Unlike AllotBill, the head total stays the BillTotal sent by the client and is
				// not summed from the details.
				input.Details = Details;
				if (model.Draft)
				{
					_BillResultOutput = allotPriceBillAppService.Save(input);
				}
				else
				{
					_BillResultOutput = allotPriceBillAppService.Pass(input);
				}
				// Errors return before auditing; a Success message leads to Auditing under the
				// returned id.
				if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
				{
					return _BillResultOutput;
				}
				if (_BillResultOutput.Result.Type == MsgType.Success)
				{
					input.BillNumberId = _BillResultOutput.Result.BillNumberid;
					_BillResultOutput = allotPriceBillAppService.Auditing(input);
				}
				return _BillResultOutput;
			}
			// 负票，调用红冲方法

			return allotPriceBillAppService.RedWord(model.BillAuditRedWordParam, false);

		}

	}
}
