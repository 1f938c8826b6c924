using Galbenia.Dependency;
using TelriDor.Infrastructure.Storage.Model;
using TelriDor.PushMessageSDK;
using TelriDor.Utilitys;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Enums;
using TelriDor.Web.Core.PromptMessages;
using TelriDor.Web.Core.SmsMessages;
using TelriDor.Web.CoreModules.Application.Advertisements;
using TelriDor.Web.CoreModules.Application.Basic.AccessControls;
using TelriDor.Web.CoreModules.Application.Basic.Agencys;
using TelriDor.Web.CoreModules.Application.Basic.AgencysContacts;
using TelriDor.Web.CoreModules.Application.Basic.AgencysSaleFlows;
using TelriDor.Web.CoreModules.Application.Basic.AgencysService;
using TelriDor.Web.CoreModules.Application.Basic.AgencysSetting;
using TelriDor.Web.CoreModules.Application.Basic.AgencysVisitAddress;
using TelriDor.Web.CoreModules.Application.Basic.Annex;
using TelriDor.Web.CoreModules.Application.Basic.ClientCategorys;
using TelriDor.Web.CoreModules.Application.Basic.Cargos;
using TelriDor.Web.CoreModules.Application.Basic.Companys;
using TelriDor.Web.CoreModules.Application.Basic.Companys.Dtos;
using TelriDor.Web.CoreModules.Application.Basic.CostItems;
using TelriDor.Web.CoreModules.Application.Basic.Customers;
using TelriDor.Web.CoreModules.Application.Basic.Customers.Dtos;
using TelriDor.Web.CoreModules.Application.Basic.CustomersAddresses;
using TelriDor.Web.CoreModules.Application.Basic.CustomersBanks;
using TelriDor.Web.CoreModules.Application.Basic.CustomersContacts;
using TelriDor.Web.CoreModules.Application.Basic.CustomersDelivery;
using TelriDor.Web.CoreModules.Application.Basic.CustomersEvent;
using TelriDor.Web.CoreModules.Application.Basic.CustomersVisitAddress;
using TelriDor.Web.CoreModules.Application.Basic.Departments;
using TelriDor.Web.CoreModules.Application.Basic.Employees;
using TelriDor.Web.CoreModules.Application.Basic.Exchanges;
using TelriDor.Web.CoreModules.Application.Basic.Industrys;
using TelriDor.Web.CoreModules.Application.Basic.Ints;
using TelriDor.Web.CoreModules.Application.Basic.IntsPayIns;
using TelriDor.Web.CoreModules.Application.Basic.IntsPayIns.Dtos;
using TelriDor.Web.CoreModules.Application.Basic.IntsRule;
using TelriDor.Web.CoreModules.Application.Basic.Jobs;
using TelriDor.Web.CoreModules.Application.Basic.Ledgers;
using TelriDor.Web.CoreModules.Application.Basic.MallActivitys;
using TelriDor.Web.CoreModules.Application.Basic.PayItems;
using TelriDor.Web.CoreModules.Application.Basic.Prices;
using TelriDor.Web.CoreModules.Application.Basic.Products;
using TelriDor.Web.CoreModules.Application.Basic.Products.Dtos;
using TelriDor.Web.CoreModules.Application.Basic.Purviews;
using TelriDor.Web.CoreModules.Application.Basic.Ranks;
using TelriDor.Web.CoreModules.Application.Basic.Region;
using TelriDor.Web.CoreModules.Application.Basic.Stores;
using TelriDor.Web.CoreModules.Application.Basic.Suppliers;
using TelriDor.Web.CoreModules.Application.Basic.Suppliers.Dtos;
using TelriDor.Web.CoreModules.Application.Basic.SuppliersAddresses;
using TelriDor.Web.CoreModules.Application.Basic.SuppliersBanks;
using TelriDor.Web.CoreModules.Application.Basic.SuppliersContacts;
using TelriDor.Web.CoreModules.Application.Basic.SuppliersEvent;
using TelriDor.Web.CoreModules.Application.Basic.SuppliersVisitAddress;
using TelriDor.Web.CoreModules.Application.Basic.Taxs;
using TelriDor.Web.CoreModules.Application.Basic.WareHouses;
using TelriDor.Web.CoreModules.Application.Basic.WeChatMallManager;
using TelriDor.Web.CoreModules.Application.CallCenters;
using TelriDor.Web.CoreModules.Application.Charts;
using TelriDor.Web.CoreModules.Application.Customers;
using TelriDor.Web.CoreModules.Application.ExChangeApply;
using TelriDor.Web.CoreModules.Application.FlowRates;
using TelriDor.Web.CoreModules.Application.Flows;
using TelriDor.Web.CoreModules.Application.Flows.Dtos;
using TelriDor.Web.CoreModules.Application.MallPushMessages;
using TelriDor.Web.CoreModules.Application.MallSalesConsultations;
using TelriDor.Web.CoreModules.Application.ManageAccount.MedievalAccountBooksApp;
using TelriDor.Web.CoreModules.Application.ManageAccount.MedievalAccountBooksApp.Dtos;
using TelriDor.Web.CoreModules.Application.ManageAccount.YearInitAccountBooksApp;
using TelriDor.Web.CoreModules.Application.ManageAccount.YearInitAccountBooksApp.Dtos;
using TelriDor.Web.CoreModules.Application.MarketActivitys;
using TelriDor.Web.CoreModules.Application.Marketing;
using TelriDor.Web.CoreModules.Application.OrderOverTime;
using TelriDor.Web.CoreModules.Application.PaymentShare;
using TelriDor.Web.CoreModules.Application.PaymentShare.Dtos;
using TelriDor.Web.CoreModules.Application.Pays.AccountWithSuppliers;
using TelriDor.Web.CoreModules.Application.Pays.CashLockingFunds;
using TelriDor.Web.CoreModules.Application.Pays.DealEntrustBillApp;
using TelriDor.Web.CoreModules.Application.Pays.DepositCollectionApp;
using TelriDor.Web.CoreModules.Application.Pays.DepositCollectionApp.Dtos;
using TelriDor.Web.CoreModules.Application.Pays.OtherCollectionApp;
using TelriDor.Web.CoreModules.Application.Pays.OtherCollectionApp.Dtos;
using TelriDor.Web.CoreModules.Application.Pays.OtherPayApp;
using TelriDor.Web.CoreModules.Application.Pays.OtherPayApp.Dtos;
using TelriDor.Web.CoreModules.Application.Pays.PaymentApp;
using TelriDor.Web.CoreModules.Application.Pays.PaymentApp.Dtos;
using TelriDor.Web.CoreModules.Application.Pays.ReceiptApp;
using TelriDor.Web.CoreModules.Application.Pays.RefundApp;
using TelriDor.Web.CoreModules.Application.Pays.RefundApp.Dtos;
using TelriDor.Web.CoreModules.Application.Pays.RequisitionApp;
using TelriDor.Web.CoreModules.Application.Pays.RequisitionApp.Dtos;
using TelriDor.Web.CoreModules.Application.Pays.SupplierDebtAccountApp;
using TelriDor.Web.CoreModules.Application.Pays.SupplierDebtAccountApp.Dtos;
using TelriDor.Web.CoreModules.Application.Positions;
using TelriDor.Web.CoreModules.Application.Projects;
using TelriDor.Web.CoreModules.Application.QueryApp;
using TelriDor.Web.CoreModules.Application.RechargesConfig;
using TelriDor.Web.CoreModules.Application.Regulations;
using TelriDor.Web.CoreModules.Application.Rules;
using TelriDor.Web.CoreModules.Application.RuleAddress;
using TelriDor.Web.CoreModules.Application.Sales.BusinessOpportunity;
using TelriDor.Web.CoreModules.Application.Sales.CustomerClues;
using TelriDor.Web.CoreModules.Application.Sales.SalesFolloUp_Tasks;
using TelriDor.Web.CoreModules.Application.Sales.SalesLeads;
using TelriDor.Web.CoreModules.Application.Sales.SalesLeadsMore;
using TelriDor.Web.CoreModules.Application.Sales.SalesLeadsMore.Dtos;
using TelriDor.Web.CoreModules.Application.SalesActivitys;
using TelriDor.Web.CoreModules.Application.SalesAftermarketAchievements;
using TelriDor.Web.CoreModules.Application.SalesForcastDataManageAppService;
using TelriDor.Web.CoreModules.Application.SalesOrders;
using TelriDor.Web.CoreModules.Application.SalesState;
using TelriDor.Web.CoreModules.Application.SellerSettings;
using TelriDor.Web.CoreModules.Application.ShoppingGuides;
using TelriDor.Web.CoreModules.Application.Shops.Dtos;
using TelriDor.Web.CoreModules.Application.SmsMessages.Cachers;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AssembleBill;
using TelriDor.Web.CoreModules.Application.Stocks.AssembleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AssemblyBusinessBill;
using TelriDor.Web.CoreModules.Application.Stocks.AssemblyBusinessBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.CostingBill;
using TelriDor.Web.CoreModules.Application.Stocks.CostingBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.InitializationBill;
using TelriDor.Web.CoreModules.Application.Stocks.InitializationBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.PayInBill;
using TelriDor.Web.CoreModules.Application.Stocks.PayInBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.SalesBill;
using TelriDor.Web.CoreModules.Application.Stocks.SalesBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.SalesRetailBill;
using TelriDor.Web.CoreModules.Application.Stocks.SalesRetailBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.ScrapBill;
using TelriDor.Web.CoreModules.Application.Stocks.ScrapBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.StockAdjustBill;
using TelriDor.Web.CoreModules.Application.Stocks.StockAdjustBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBillResult;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBillResult.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.StockDetailsApp;
using TelriDor.Web.CoreModules.Application.Stocks.StockDetailsApp.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.StockGetApp;
using TelriDor.Web.CoreModules.Application.Stocks.StockGetApp.Dtos;
using TelriDor.Web.CoreModules.SystemManages.AccountAuditLogs;
using TelriDor.Web.CoreModules.WeChatMall.UserCenters;
using TelriDor.Web.CoreModules.WeChatMallMig.HomeArticles;
using TelriDor.Web.CoreModules.WeChatMallMig.HomeQuestions;
using TelriDor.Web.CoreModules.WeChatMallMig.HomeSettings;
using TelriDor.Web.Domain.Core.WaxApp.WeChatMall.UserCenters;
using TelriDor.Web.Invoices;
using TelriDor.Web.Invoices.Models.Params.Authentications;
using TelriDor.Web.Invoices.Models.Params.Invoicing;
using TelriDor.Web.Invoices.Models.Params.Machine;
using TelriDor.Web.Invoices.Models.Params.Qx;
using TelriDor.Web.Invoices.Requests;
using TelriDor.Web.Manufacture.Core.ProcessRoute;
using TelriDor.Web.Models;
using TelriDor.Web.Rerport.Dtos.RequestDtos.WltRequest;
using TelriDor.Web.ReportModules.ListSelectors;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Input.Basic.CustomerAccount;
using TelriDor.VelraLia.Dto.Input.CustomerOrder;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Input.MobilePay;
using TelriDor.VelraLia.Dto.Input.QueryService;
using TelriDor.VelraLia.Dto.Input.SalesManage;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Dto.Model.BaseSetting;
using TelriDor.VelraLia.Dto.Model.Dingding;
using TelriDor.VelraLia.Dto.Model.Printer;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Invoker.WLT;
using TelriDor.VelraLia.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using IKeyValue = TelriDor.Web.CoreModules.Application.Stocks.CostingBill.Dtos.IKeyValue;

namespace TelriDor.VelraLia.Invoker.WLT
{
	public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
	{
		public BillResultOutput AllotBill(SubmitBillReqData model)
		{
			BillType billType = (BillType)model.BillType;
			IAllotBillAppService allotBillAppService = Manger.Resolve<IAllotBillAppService>();
			allotBillAppService.Bind(BillType, null);

			// 正票，调用保存方法
			if (!model.IsRedWord)
			{
				int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : System.Int32.Parse(model.BillHeadData.SID);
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
					//成本价或进价
					decimal cost = GetCostPrice(model.ZTDBName, int.Parse(item.PID), System.Convert.ToInt32(item.KIDOut), System.Decimal.Parse(item.BaseQty));
					decimal price = System.Decimal.Parse(item.UnitPrice) / System.Decimal.Parse(item.UnitRate);
					decimal prices = System.Decimal.Parse(item.NUnitPrice) / System.Decimal.Parse(item.UnitRate);
					Details.Add(new AllotBillInputDetail
					{
						ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(item.EditDetailID) : -1,
						BillNumberId = model.BillHeadData.IfEditBill == "1" ? System.Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
						__RowIndex = index,
						KInID = System.Convert.ToInt32(item.KIDIn),// 转入机构
						KInFullName = item.KTypeNameIn,
						KOutID = System.Convert.ToInt32(item.KIDOut),// 转出机构
						KOutFullName = item.KTypeNameOut,
						InCargoID = System.Convert.ToInt32(item.CargoIDIn),// 转入货位
						InCargoFullName = item.CargoNameIn,
						OutCargoID = System.Convert.ToInt32(item.CargoIDOut),// 转出货位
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
					index++;
				}
				input.TotalMoney = Details.Sum(x => x.Total);
				input.Details = Details;
				if (model.Draft)
				{
					_BillResultOutput = allotBillAppService.Save(input);
				}
				else
				{
					_BillResultOutput = allotBillAppService.Pass(input);
				}
				if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
				{
					return _BillResultOutput;
				}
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
			allotPriceBillAppService.Bind(BillType, null);

			// 正票，调用保存方法
			if (!model.IsRedWord)
			{
				int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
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

					Details.Add(new AllotPriceBillInputDetail
					{
						ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(item.EditDetailID) : -1,
						BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
						__RowIndex = index,
						KInID = System.Convert.ToInt32(model.BillHeadData.KIDIn),// 转入机构
						KInFullName = model.BillHeadData.KTypeNameIn,
						KOutID = System.Convert.ToInt32(model.BillHeadData.KIDOut),// 转出机构
						KOutFullName = model.BillHeadData.KTypeNameOut,
						InCargoID = System.Convert.ToInt32(item.CargoIDIn),// 转入货位
						InCargoFullName = item.CargoNameIn,
						OutCargoID = System.Convert.ToInt32(item.CargoIDOut),// 转出货位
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
				input.Details = Details;
				if (model.Draft)
				{
					_BillResultOutput = allotPriceBillAppService.Save(input);
				}
				else
				{
					_BillResultOutput = allotPriceBillAppService.Pass(input);
				}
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
