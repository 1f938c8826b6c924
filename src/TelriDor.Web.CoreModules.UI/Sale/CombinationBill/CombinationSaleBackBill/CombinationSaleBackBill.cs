/*
 * Serves the combination-pack sale-return bill page. The constructor resolves two application
 * services. Initialize fills Context with the bill to show and a long set of display flags. The
 * [WebMethod] endpoints let the browser call back for lookups, saves and audits. Save, Pass,
 * LoadBill and LoadDetail go to CombinationSaleBackBillAppService; the remaining web methods call
 * PublicAppService, a few of them adding this page's bill type or mapping an argument first.
 * Initialize needs PublicAppService from the constructor, and it calls this class's own LoadBill
 * when a bill number is given. GridColumnsConfig turns per-employee column rights into read-only
 * or hidden grid columns.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill.Dtos;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Billings.Validation;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationSaleBackBill
{
	/// <summary>
	/// 组合装销售退货单
	/// </summary>
	[NeedLogin]
	[AuthorityProvider(typeof(CombinationSaleBackBillLimitValidator), CombinationSaleBackBillPagePowerItem.SeePage)]
	public partial class CombinationSaleBackBill : BillBaseController<CombinationSaleBackBillPageParams>, IBillPages, IGridConfigColumns
	{
		#region Properties

		/// <summary>
		/// 单据类型
		/// </summary>
		public BillType BillTypes => BillType.COMBINATION_SALEBACKBILL_VCHTYPE;

		/// <summary>
		/// 组合装销售退货单服务
		/// </summary>
		public ICombinationSaleBackBillAppService CombinationSaleBackBillAppService { get; }

		/// <summary>
		/// 单据公共服务
		/// </summary>
		public IPublicAppService PublicAppService { get; }

		#endregion

		#region Constructor

		/// <summary>
		/// 构造函数
		/// </summary>
		public CombinationSaleBackBill()
		{
			// The query string is read here in the constructor because its value decides how
			// PublicAppService is resolved; only the exact string "1" sets isRef, and any other
			// value or a missing key leaves it false.
			var ini = Request.QueryString["ini"];//ini=1代表从下单表引用过来的组合装销货单
			bool isRef = false;
			if (ini == "1")
			{
				isRef = true;
			}
			// This service is resolved without arguments and handles saving, passing and loading
			// this bill type.
			CombinationSaleBackBillAppService = Resolve<ICombinationSaleBackBillAppService>();
			// isRef reaches the resolver as a property of an anonymous object, so the property
			// name is what carries the value; renaming it changes what the resolver receives.
			PublicAppService = Resolve<IPublicAppService>(new
			{
				//是否从下单引用
				isRef = isRef
			});
		}

		#endregion

		#region Method

		#region web method

		/// <summary>
		/// 获取促销折扣
		/// </summary>
		/// <param name="PID"></param>
		/// <param name="DealBID"></param>
		/// <returns></returns>
		[WebMethod]
		public decimal GetBrandSaleDiscount(int PID, int DealBID)
		{
			return PublicAppService.GetBrandSaleDiscount(PID, DealBID);
		}
		#endregion
		/// <summary>
		/// 初始化
		/// </summary>
		public override void Initialize()
		{
			// After the base setup, pageParams may still be null, and that case is treated like
			// opening a new bill.
			base.Initialize();

			//条形码方式开单是否从未审核转到已审核
			var isloadbill = false;
			// Three cases: null params or a BillNumberId of zero or less open a fresh bill from
			// NewBill, and a positive BillNumberId loads that stored bill. For example,
			// BillNumberId 0 gives a new bill, while 1024 gives LoadBill(1024).
			if (pageParams == null)
			{
				Context["Bill"] = PublicAppService.NewBill(BillTypes);
			}
			else if (pageParams.BillNumberId > 0)
			{
				//装载已审核数据
				var billnumberId = pageParams.BillNumberId;

				// LoadBill is this class's own web method, so opening an existing bill goes
				// through CombinationSaleBackBillAppService.LoadBill.
				var bill = LoadBill(billnumberId);

				Context["Bill"] = bill;

				var billOut = bill;

				// isloadbill becomes true only for a non-draft bill whose RedWord is 0. Draft
				// false with RedWord 0 gives true; a draft, or RedWord 1, keeps it false.
				if (!billOut.Draft && billOut.RedWord == 0)
				{
					isloadbill = true;
				}
			}
			else
			{
				Context["Bill"] = PublicAppService.NewBill(BillTypes);
			}

			// Every key from here on is written on all three paths, whichever way Bill was
			// obtained.
			Context["IsIni"] = false;
			Context["RedWordColor"] = string.Empty;
			Context["RedWord"] = string.Empty;
			Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)BillTypes);
			// Gridtype picks which price columns exist: 2 enables discount, 1 enables tax, 4
			// enables both, and any other value enables neither. The foreign-currency keys on the
			// next lines run the same test and also require IsForeignCurrency.
			Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
			Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
			Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
			Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
			Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
			Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
			Context["NoBillCode"] = false; //默认启用开单设置
			// The employee can be changed only when the setting allows it and the user is not an
			// administrator; for admins this is always false.
			Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
			Context["Currencies"] = PublicAppService.GetAccountCurrency();
			Context["ShowStockInDeadline"] = false; //是否显示库龄明细
			// Reads key "11" from MulStockSetting as an int; the multi-warehouse flag is on only
			// when that value equals 1.
			Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(11.ToString()) == 1;
			Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
			Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
			Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
			Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT;
			Context["IfUseSerial"] = true;
			// The production date, valid date and goods-number flags each need both their own user
			// setting and AllowDateGoodsnumberCosting, which is called once per line, three times
			// in all.
			Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
			Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
			Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
			Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit; // 副数量 ，副件数
			Context["ShowAfterPreference"] = true;
			Context["ShowAuditBillProcess"] = false; //审核流程
			Context["ShowPrintOrder"] = true; //打印次数
			Context["ShowExpressPrint"] = false; //是否显示快印
			Context["SerialPrintVisible"] = false; // 允许序列号打印
			Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();  // 序列号打印下拉菜单
			Context["QueryAtypeVisible"] = true;
			Context["QueryAtypeSaleCostVisible"] = false; //查询账户列的时候决定是否显示实际成本金额
			Context["PerformanceVisible"] = false;
			Context["CloseVisible"] = false;
			Context["BasicUnitVisible"] = false;
			Context["BasicUnitNumVisible"] = false;
			// isloadbill and isNoLoadbill are always opposites, so either form can be bound
			// without negating it.
			Context["isloadbill"] = isloadbill;  //是否从未审核数据库装载到已审核状态
			Context["isNoLoadbill"] = !isloadbill;
			Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
			Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
			Context["GridReadOnly"] = false;
			Context["IsMngSerial"] = UserConfigSetting.mngSerial;
			Context["IsPosBill"] = false;
			Context["IsPass"] = false;
			Context["IsVipVisible"] = true;
			Context["ShowShareFee"] = false;
			Context["ShowNoCompleteQty"] = false;
			Context["ShowGridComment"] = false;
			Context["IsUserTransport"] = UserConfigSetting.UseTransport;

			// Price style is looked up by the numeric bill type, the same way PriceInfo is above.
			Context["PriceStyle"] = PublicAppService.GetPriceStyle((int)BillTypes);
			Context["PrePrices"] = PublicAppService.GetPriceTypeList();

			// The same ini key the constructor used is read again, now to size the page. Exactly
			// "1" gives minimum height 195, height 525 and hidden lines. Any other value,
			// including a missing key, gives 175, 550 and shown lines.
			var ini = Request.QueryString["ini"];//ini=1代表所有列都不显示，最小高度是195*    ini=2代表一行模式，上下滚动

			if (!string.IsNullOrEmpty(ini) && (ini.Equals("1")))
			{
				Context["mminPagehight"] = 195;
				Context["mPagehight"] = 525;
				Context["isShowLine"] = false;
			}
			else
			{
				Context["mminPagehight"] = 175;
				Context["mPagehight"] = 550;
				Context["isShowLine"] = true;
			}
		}

		/// <summary>
		/// 保存完后刷新界面数据
		/// </summary>
		/// <param name="refreshparams"></param>
		/// <returns></returns>
		[WebMethod]
		public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
		{
			// Builds a new bill header for this page's bill type from the header the client sends
			// back after saving.
			return PublicAppService.NewBill(BillTypes, refreshparams);
		}

		/// <summary>
		/// 需要打印
		/// </summary>
		/// <param name="billtype"></param>
		/// <param name="draft"></param>
		/// <returns></returns>
		[WebMethod]
		public bool IsPrintTipRequired(int billtype, int draft)
		{
			// Maps the client's draft flag to a status. Draft 1 gives status 0; any other draft
			// value, such as 0, 2 or -1, gives status 1.
			int status = 0;
			if (draft == 1)
			{
				status = 0;
			}
			else
			{
				status = 1;
			}

			// The bill type comes from the caller, not from BillTypes, so this endpoint answers
			// for whatever type is passed.
			return PublicAppService.IsPrintTipRequired(billtype, status);
		}

		/// <summary>
		/// 获得扩展后的客户编码
		/// </summary>
		/// <param name="bid"></param>
		/// <param name="pid"></param>
		/// <returns></returns>
		[WebMethod]
		public IHashObject GetCustomerCode(int bid, int pid)
		{
			return PublicAppService.GetCustomerCode(bid, pid);
		}
		/// <summary>
		/// 获取组合装商品明细
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		[WebMethod]
		public List<CombinationDetailDto> QueryCombinationPtypeInfo(int pid)
		{
			return PublicAppService.QueryCombinationPtypeInfo(pid);
		}

		/// <summary>
		/// 连续开单账户多账户数据获取
		/// </summary>
		/// <param name="billNumberID"></param>
		/// <param name="billtype"></param>
		/// <returns></returns>
		[WebMethod]
		public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
		{
			return PublicAppService.GetMultAtype(billNumberID, billtype);
		}

		/// <summary>
		/// 获取账户信息
		/// </summary>
		/// <param name="sid"></param>
		/// <param name="billType"></param>
		/// <returns></returns>
		[WebMethod]
		public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
		{
			return PublicAppService.GetAtypeInfo(sid, billType);
		}

		/// <summary>
		/// 获取客户往来信息
		/// </summary>
		/// <param name="bid"></param>
		/// <param name="sid"></param>
		/// <param name="cid"></param>
		/// <param name="billType"></param>
		/// <returns></returns>
		[WebMethod]
		public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
		{
			return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
		}

		/// <summary>
		/// 获取单据编码
		/// </summary>
		/// <param name="bill"></param>
		/// <returns></returns>
		[WebMethod]
		public string GetBillCode(BillCodeDto bill)
		{
			return PublicAppService.GetBillCode(bill);
		}

		/// <summary>
		/// 获取员工信息
		/// </summary>
		/// <param name="bid"></param>
		/// <param name="eid"></param>
		/// <returns></returns>
		[WebMethod]
		public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
		{
			return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
		}

		/// <summary>
		/// 获取客户信息
		/// </summary>
		/// <param name="bid"></param>
		/// <returns></returns>
		[WebMethod]
		public BtypeDto GetBtypeInfo(int bid)
		{
			return PublicAppService.GetBtypeInfo(bid);
		}

		/// <summary>
		/// 获取商品货位库存
		/// </summary>
		/// <param name="pid"></param>
		/// <param name="kid"></param>
		/// <param name="itemid"></param>
		/// <returns></returns>
		[WebMethod]
		public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid)
		{
			return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, default(BillType));
		}

		#region 用于获取商品属性的库存数量，客户端使用
		/// <summary>
		/// 批处理添加商品（同时查可用库存和虚仓库存）
		/// </summary>
		/// <param name="ptypeList"></param>
		/// <returns></returns>
		[WebMethod]
		public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
		{
			// These three batch stock endpoints take the same PtypeStockDto list and differ only
			// in which PublicAppService query they run.
			return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList);
		}
		/// <summary>
		/// 批处理添加商品（只查可用库存）
		/// </summary>
		/// <param name="ptypeList"></param>
		/// <returns></returns>
		[WebMethod]
		public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
		{
			return PublicAppService.MultGoodsStocksQTY(ptypeList);
		}
		/// <summary>
		/// 获取ptype的虚仓可用库存数量
		/// </summary>
		/// <param name="ptypeList"></param>
		/// <returns></returns>
		[WebMethod]
		public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
		{
			return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
		}
		#endregion

		/// <summary>
		/// 获取职员信息
		/// </summary>
		/// <param name="eid"></param>
		/// <returns></returns>
		[WebMethod]
		public EmployeeDto GetEmployeeInfo(int eid)
		{
			return PublicAppService.GetEmployeeInfo(eid);
		}

		/// <summary>
		/// 获取临时产量列表
		/// </summary>
		/// <param name="param"></param>
		/// <returns></returns>
		[WebMethod]
		public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
		{
			return PublicAppService.GetGoodsNumberDataSource(param);
		}
		/// <summary>
		/// 判断账户是否被使用
		/// </summary>
		/// <param name="aids"></param>
		/// <param name="afullnames"></param>
		/// <returns></returns>
		[WebMethod]
		public string GetAccounIsUse(string aids, string afullnames)
		{
			return PublicAppService.GetAccounIsUse(aids, afullnames);
		}

		/// <summary>
		/// 获取单据表头自定义项数据
		/// </summary>
		/// <param name="billtype"></param>
		/// <returns></returns>
		[WebMethod]
		public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
		{
			return PublicAppService.GetBillHearderDiyData(billtype);
		}
		/// <summary>
		/// 获取职员单位往来等基层数据
		/// </summary>
		/// <param name="typeid"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		[WebMethod]
		public object GetBaseData(int typeid, string type)
		{
			return PublicAppService.GetBaseData(typeid, type);
		}

		/// <summary>
		/// 获取商品单位列表
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		[WebMethod]
		public PtypeUnitsDto GetPtypeUnitInfo(int pid)
		{
			// Unlike GetPtypeUnitInfoByMUID, this call passes the page's bill type along with the
			// product id.
			return PublicAppService.GetPtypeUnitInfo(pid, BillTypes);
		}

		/// <summary>
		/// 批量选择商品选用参照文档明细后获取商品信息
		/// </summary>
		/// <param name="inSearchPType"></param>
		/// <returns></returns>
		[WebMethod]
		public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
		{
			return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
		}

		/// <summary>
		/// 判断单据中是否存在促销策略
		/// </summary>
		/// <returns></returns>
		[WebMethod]
		public bool GetExistPromotionData()
		{
			return PublicAppService.GetExistPromotionData();
		}

		/// <summary>
		/// 批量获得选择的商品信息
		/// </summary>
		/// <param name="dto"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		[WebMethod]
		public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
		{
			return PublicAppService.GetPtypeMainDataEntry(dto, param);
		}


		/// <summary>
		/// 根据条件获取最新扩展后的价格信息
		/// </summary>
		/// <param name="queryParam"></param>
		/// <returns></returns>
		[WebMethod]
		public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
		{
			return PublicAppService.GetPtypePrice(queryParam);
		}

		/// <summary>
		/// 获得序列号信息
		/// </summary>
		/// <returns></returns>
		[WebMethod]
		public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
		{
			return PublicAppService.GetSerialInfos(serialParam);
		}

		/// <summary>
		/// 账期
		/// </summary>
		/// <param name="bid"></param>
		/// <returns></returns>
		[WebMethod]
		public BtypeMonthDayDto GetBtypeMonthDay(int bid)
		{
			return PublicAppService.GetBtypeMonthDay(bid);
		}

		/// <summary>
		/// 获取vip卡信息
		/// </summary>
		/// <param name="vipid"></param>
		/// <returns></returns>
		[WebMethod]
		public VipCardInfoDto GetBillVIPInfo(int vipid)
		{
			return PublicAppService.GetBillVIPInfo(vipid);
		}

		/// <summary>
		/// 获得单位价格
		/// </summary>
		/// <param name="param"></param>
		/// <returns></returns>
		[WebMethod]
		public IHashObject GetRowPriceFormPriceRule(IHashObject param)
		{
			return PublicAppService.GetRowPriceFormPriceRule(param);
		}

		/// <summary>
		/// 获取商品单位信息
		/// </summary>
		/// <param name="pid"></param>
		/// <param name="muid"></param>
		/// <returns></returns>
		[WebMethod]
		public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
		{
			return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
		}

		/// <summary>
		/// 获取商品编码
		/// </summary>
		/// <param name="inputCode"></param>
		/// <returns></returns>
		[WebMethod]
		public List<PtypeCodeDto> GetPTypeCode(string inputCode)
		{
			return PublicAppService.GetPTypeCode(inputCode);
		}
		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="CombinationSaleBackBill"></param>
		/// <returns></returns>
		[WebMethod]
		[MethodAuthority(CombinationSaleBackBillPagePowerItem.SaveDraft)]
		[BillOperationLog(BillOperationType.Modify)]
		public BillResultOutput Save(CombinationSaleBackBillInput CombinationSaleBackBill)
		{
			// A ValidationException does not propagate; it is turned into a BillResultOutput. The
			// errors of every object in ex.Objects are flattened into one list, so two objects
			// with 2 and 1 errors give a three-entry result. Any other exception still propagates
			// to the caller.
			try
			{
				return CombinationSaleBackBillAppService.Save(CombinationSaleBackBill);
			}
			catch (ValidationException ex)
			{
				return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
			}
		}

		/// <summary>
		/// 未审核转审核
		/// </summary>
		/// <param name="CombinationSaleBackBill"></param>
		/// <returns></returns>
		[WebMethod]
		[MethodAuthority(CombinationSaleBackBillPagePowerItem.Pass)]
		[BillOperationLog(BillOperationType.Pass)]
		public BillResultOutput Pass(CombinationSaleBackBillInput CombinationSaleBackBill)
		{
			// Error handling is the same as in Save; only the required authority and the logged
			// operation type differ.
			try
			{
				return CombinationSaleBackBillAppService.Pass(CombinationSaleBackBill);
			}
			catch (ValidationException ex)
			{
				return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
			}
		}

		/// <summary>
		/// 根据条件获取组合装退货单表信息
		/// </summary>
		/// <param name="billnumberId"></param>
		/// <returns></returns>
		[WebMethod]
		public CombinationSaleBackBillOutput LoadBill(long billnumberId)
		{
			// Called by the browser and also by Initialize when a positive BillNumberId is given.
			return CombinationSaleBackBillAppService.LoadBill(billnumberId);
		}

		/// <summary>
		/// 界面装载时调用
		/// </summary>
		/// <param name="inputList"></param>
		/// <returns></returns>
		[WebMethod]
		public List<CombinationSaleBackBillDetailOutput> LoadDetail(List<int> inputList)
		{
			// The ids go to the service as one comma-separated string, so [3, 5, 8] becomes
			// "3,5,8". An empty list gives an empty string, and a null list makes string.Join
			// throw.
			var inputString = string.Join(",", inputList);
			return CombinationSaleBackBillAppService.LoadDetail(inputString);
		}

		#region 读取列表权限
		/// <summary>
		///  简报开单GRID的Columns权限
		/// </summary>
		/// <returns></returns>
		public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
		{
			FxGridColumnsConfigCollection config = new FxGridColumnsConfigCollection();

			// dx holds the current employee's column rights for this grid config: column 0 is the
			// field code and column 1 its status.
			var dx = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);

			// Only these field codes can be restricted; any code in dx that is missing from this
			// list is ignored. Contains matches exact strings, so case must agree.
			List<string> priceslist = "munit,mqty,nmprice,unit,qty,nprice,conversionrelationship,floatunitrate,floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,tax,nmtaxprice,ntaxtotal,total,discounttotal,ntaxmoney,taxmoney,taxtotal,remarks,afterpreference,comment".Split(',').ToList();

			// A null result leaves the collection empty, so no column is restricted.
			if (dx != null)
			{
				for (int i = 0; i < dx.Rows.Count; i++)
				{

					string codes = dx.Rows[i][0].ToString();
					string statusCode = dx.Rows[i][1].ToString();
					// Rows with an empty status are skipped, and a non-numeric status makes
					// Convert.ToInt32 throw.
					if (!string.IsNullOrEmpty(statusCode))
					{
						int status = Convert.ToInt32(statusCode);

						// Status 1 keeps the column visible but read-only, and status 2 hides it.
						// Any other status adds no entry, so status 0 leaves the column at its
						// defaults.
						if (priceslist.Contains(codes))
						{
							//可见、只读
							if (status == 1)
							{
								config.Add(codes, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
							}
							//不可见
							else if (status == 2)
							{
								config.Add(codes, DatafieldStatus.Hidden, DatafieldStatus.ReadOnly);
							}
						}

					}


				}
			}
			return config;
		}
		#endregion
		#endregion
	}
}
