/*
 * Serves the purchase-order bill page and its web methods. Initialize decides which bill goes into
 * Context: a new bill, an existing bill loaded by id, or a bill generated from a purchase QC
 * rejection. It then fills Context with display and permission flags taken from user config, limit
 * settings and the version check. Most web methods forward straight to PublicAppService or to the
 * order app service, which the constructor resolves and binds to the purchase-order bill type.
 * Stopping and resuming detail lines call stored procedures directly and turn their return codes
 * into messages. GridColumnsConfig turns per-employee column rights into grid column states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.UI;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application;
using System.Data;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;
using System.ComponentModel.DataAnnotations;
using TelriDor;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.MultipleAccount;
using Newtonsoft.Json;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyOrderBill
{
	/// <summary>
	/// Page access is tied to the SeePage power item, checked through BuyOrderBillLimitValidator.
	/// </summary>
	[AuthorityProviderAttribute(typeof(BuyOrderBillLimitValidator), BuyOrderBillPagePowerItem.SeePage)]
	public class BuyOrderBill : BillBaseController<BuyOrderPageParams>, IBillPages, IGridConfigColumns
	{
		public BillType BillTypes
		{
			get
			{
				return BillType.BUYORDER_VCHTYPE;
			}
		}

		public IBuyOrderBillAppService buyOrderAppService { get; }

		public IPublicAppService PublicAppService { get; }

		public BuyOrderBill()
		{
			// The app service is bound to this page's bill type as soon as it is resolved, before
			// Initialize or any web method uses it.
			this.buyOrderAppService = Resolve<IBuyOrderBillAppService>();
            buyOrderAppService.Bind(this.BillTypes);
			this.PublicAppService = Resolve<IPublicAppService>();
		}

		public override void Initialize()
		{
			///初始化
			base.Initialize();
			// Defaults to false. Only the QC-rejection branch below replaces it with the
			// FormulaRecalc user setting.
			Context["FirstRefreshFormula"] = false;
			// Branch order matters. Null params give a new bill. A positive BillNumberId loads
			// that bill. Otherwise a QC-rejection flag generates a bill, and anything else, such
			// as id 0 with no flag, gives a new bill.
			if (pageParams == null)
			{
				Context["Bill"] = NewBill();
			}
			else if (pageParams.BillNumberId > 0)
			{
				// Example: BillNumberId 120 with ModifyAuditBill 1 calls LoadBill(120, true). Any
				// other ModifyAuditBill value passes false.
				Context["Bill"] = LoadBill(pageParams.BillNumberId, pageParams.ModifyAuditBill == 1);
			}
			else if (pageParams.IsBuyQCRejectGenBill)
			{
				Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
				// The source bill id and the int source type, cast to BillType, identify the QC
				// rejection that the order is built from.
				var dto = buyOrderAppService.GenBillByBuyQCReject(pageParams.FromBillNumberId, (BillType)pageParams.FromBillType);
				Context["Bill"] = dto;
			}
			else
			{
				Context["Bill"] = NewBill();
			}
			// A null pageParams is handled here as well and takes the IsShow-not-1 branch.
			if (pageParams != null && pageParams.IsShow == 1)
			{
				Context["style"] = "MyFlexBlock";
				Context["isshow"] = false;
			}
			else
			{
				Context["style"] = "MyFlexBlock2";
				Context["isshow"] = true;
			}
			Context["historybuyprice"] = LimitSetting.LIMIT_PTYPEHISTORYPURCHASEPRICE_VIEW;
			Context["GridReadOnly"] = false;
			Context["IsMngSerial"] = UserConfigSetting.mngSerial;
			Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
			Context["Costing"] = UserConfigSetting.Costing;
			Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
			Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
			Context["IFBuyOrderBuyPrice"] = UserConfigSetting.IFBuyOrderBuyPrice;
			Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)BillTypes);

			// Gridtype 1 shows tax columns, 2 shows discount columns and 4 shows both. Any other
			// value, such as 3, shows neither. The foreign-currency variants also require
			// IsForeignCurrency, so Gridtype 4 without foreign currency gives HasTax true and
			// HasCTax false.
			Context["HasTax"] = (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
			Context["HasDiscount"] = (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
			Context["HasCTax"] = (UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4));
			Context["HasCDiscount"] = (UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4));
			Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
			Context["LIMIT_SALE_ORDER_VIEW"] = LimitSetting.LIMIT_SALE_ORDER_VIEW;
			// On the S1 version the buy request and ask price views are off, whatever the limit
			// setting says.
			Context["LIMIT_BUY_REQUEST_VIEW"] = (!VersionInfo.IsS1Version() && LimitSetting.LIMIT_BUY_REQUEST_VIEW);
			Context["LIMIT_ASK_PRICE_VIEW"] = (!VersionInfo.IsS1Version() && LimitSetting.LIMIT_ASK_PRICE_VIEW);

			var priceNameSetUtil = Resolve<PriceNameSetUtils>();
			Context["PrePrices"] = priceNameSetUtil.GetBuyPriceTypeListBill(2, new PriceNameEnum[] { });
			// Reuses the GetAccountCurrency web method, so the initial page data and later client
			// calls get the same currency list.
			Context["Currencies"] = GetAccountCurrency();

			Context["ShowARTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL;                            //显示往来单位总欠款
			Context["ShowAPTotal"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL;
			// True only when both the receivable and the payable balance limits are granted.
			Context["ShowARAPTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL;//是否同时显示应收和应付

			Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;                  //是否显示虚拟库存数量
			Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;                       //是否显示帐面库存数量
			Context["ShowBuyPriceAnsys"] = true;                  //显示商品最近几次采购价格
			Context["ShowVkInfo"] = true;                         //显示商品最近几次领料厂价格
			Context["ShowHisSaleInfo"] = true;                    //显示销售价格分析
			Context["ShowHisSaleOrder"] = false;                  //显示此商品的销售欠货记录
			Context["preSettle"] = LimitSetting.LIMIT_PREPAY_BILL;                          //预收付款

			Context["ShowBillUpFileVisible"] = true;              //显示单据附件
			Context["ShowCanimport"] = true;                      //是否导入单据
			Context["ShowIsCustom"] = true;                       //是否是客供商品
			Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin; //允许修改开单员
			Context["ShowBillIsCustom"] = true;                   //单据级别是否客供
			// The multi-stock setting is looked up by the numeric bill type as a string key. Only
			// a stored value of exactly 1 enables multiple warehouses.
			Context["IfUseMulKtype"] = (MulStockSetting.Setting.GetValue<int>(((int)BillTypes).ToString()) == 1); //启用多仓库
			Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;            //启用多货位
			Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;               //启用自由项
			// Each of the three date and batch options needs its own user setting and also
			// AllowDateGoodsnumberCosting, which is called once per option.
			Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();           //启用入库批次号
			Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();           //启用生产日期
			Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();               //启用有效日期
			Context["IfStopDetails"] = false;                     //允许单据明细中止
			Context["ShowAuditBillProcess"] = false;              //显示单据审批进度
			Context["ShowPrintOrder"] = true;						//显示叫号提示
			Context["CloseVisible"] = false;						//订单关闭不可见

			Context["BasicUnitVisible"] = false; //基本单位列不可见
			Context["BasicUnitNumVisible"] = false; //基本数量列不可见
			// True only when params exist and IsStop equals 1.
			Context["IsStopDetails"] = pageParams != null && pageParams.IsStop == 1 ? true : false;//打开单据时是否为中止明细
			Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
			Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
			//启用采购质检成品缺陷
			var allowbuyqc = UserConfigSetting.AllowBuyQC && !VersionInfo.IsS1Version();
			// QC is off on the S1 version, and the decimal QC option below also needs double
			// units. So allowbuyqcFloat can only be true when allowbuyqc is true.
			Context["allowbuyqc"] = allowbuyqc;
			
			//启用采购质检小数类型
			Context["allowbuyqcFloat"] = allowbuyqc && UserConfigSetting.DoubleUnit;

			Context["isPrint"] = LimitSetting.LIMIT_BUY_ORDER_PRINT;
			Context["isExport"] = LimitSetting.LIMIT_BUY_ORDER_EXPORT;
		}

		/// <summary>
		/// Builds a header through PublicAppService. When BuyOrderSysDate is on, ReachDate is
		/// overwritten with the current system date. Initialize and RefreshUIAfterSave use this
		/// path. GetNewBillData calls PublicAppService.NewBill directly and does not get the
		/// ReachDate override.
		/// </summary>
		BillHeaderDto NewBill(BillHeaderDto refreshparams = null)
		{
			var input = PublicAppService.NewBill(BillTypes, refreshparams);
			if (UserConfigSetting.BuyOrderSysDate)
			{
				input.ReachDate = UserConfigSetting.NowDate;
			}
			return input;
		}

		[WebMethod]
		public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
		{
			// The just-saved header is handed on as refreshparams so the next new bill is built
			// from it, with the same ReachDate rule.
			return NewBill(refreshparams);
		}

		[WebMethod]
		public List<AcCurrencyDto> GetAccountCurrency()
		{
			return PublicAppService.GetAccountCurrency();
		}

		[WebMethod]
		public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
		{
			return PublicAppService.GetAtypeInfo(sid, billType);
		}

		[WebMethod]
		public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
		{
			return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
		}

		[WebMethod]
		public string GetBillCode(BillCodeDto bill)
		{
			return PublicAppService.GetBillCode(bill);
		}

		[WebMethod]
		public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
		{
			return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
		}

		[WebMethod]
		public BtypeDto GetBtypeInfo(int bid)
		{
			return PublicAppService.GetBtypeInfo(bid);
		}

		[WebMethod]
		public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
		{
			return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
		}

		[WebMethod]
		public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
		{
			return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
		}

		[WebMethod]
		public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
		{
			return PublicAppService.MultGoodsStocksQTY(ptypeList);
		}

		[WebMethod]
		public EmployeeDto GetEmployeeInfo(int eid)
		{
			return PublicAppService.GetEmployeeInfo(eid);
		}

		[WebMethod]
		public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
		{
			return PublicAppService.GetGoodsNumberDataSource(param);
		}

		[WebMethod]
		public string GetAccounIsUse(string aids, string afullnames)
		{
			return PublicAppService.GetAccounIsUse(aids, afullnames);
		}

		[WebMethod]
		public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
		{
			return PublicAppService.GetBillHearderDiyData(billtype);
		}

		[WebMethod]
		public object GetBaseData(int typeid, string type)
		{
			return PublicAppService.GetBaseData(typeid, type);
		}
		[WebMethod]
		public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
		{
			return PublicAppService.GetPtypePrice(queryParam);
		}


		[WebMethod]
		public PtypeUnitsDto GetPtypeUnitInfo(int pid)
		{
            // Always asks for unit info in the context of the purchase-order type, whatever page
            // called it.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.BUYORDER_VCHTYPE);
		}

		[WebMethod]
		public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
		{
			return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
		}

		[WebMethod]
		public bool GetExistPromotionData()
		{
			return PublicAppService.GetExistPromotionData();
		}


		[WebMethod]
		public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
		{
			return PublicAppService.GetPtypeMainDataEntry(dto, param);
		}

		[WebMethod]
		public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
		{
			return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
		}

		[WebMethod]
		public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
		{
			return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
		}

		[WebMethod]
		public List<PtypeCodeDto> GetPTypeCode(string inputCode)
		{
			return PublicAppService.GetPTypeCode(inputCode);
		}

		[WebMethod]
		public ResultInfo CheckDiscount(decimal discount)
		{
			// The discount is checked against this page's bill type, not one sent by the client.
			return PublicAppService.CheckDiscount(BillTypes, discount);
		}
		[WebMethod]
		public BillAssist GetBillAssist(BillAssist billAssist)
		{
			return PublicAppService.GetBillAssist(billAssist);
		}
		[WebMethod]
		public int GetPriceTrackEnable(int BID)
		{
			return PublicAppService.GetPriceTrackEnable(BID);
		}
		#region 采购订单增删改查

		[WebMethod]
		[BillOperationLog(BillOperationType.Pass)]
		public BillResultOutput Auditing(BuyOrderBillInput buyOrderBill)
		{
			// The explicit cast means the bound service has to implement IBillAuditingAppService
			// for this input type, otherwise the call throws InvalidCastException.
			return ((IBillAuditingAppService<BuyOrderBillInput>)this.buyOrderAppService).Auditing(buyOrderBill);
		}

		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="buyOrderBill"></param>
		/// <returns></returns>
		[WebMethod]
		[MethodAuthorityAttribute(BuyOrderBillPagePowerItem.SaveDraft)]
		[BillOperationLog(BillOperationType.Modify)]
		public BillResultOutput Save(BuyOrderBillInput buyOrderBill)
		{
			try
			{
				// Saving goes through the service's ISaveBillCoreAppProvider implementation, so
				// the same cast rule applies as in Auditing.
				return ((ISaveBillCoreAppProvider<BuyOrderBillInput>)this.buyOrderAppService).Save(buyOrderBill);
			}
			catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
			{
				// A validation exception is not rethrown. The errors of every ValidationObject are
				// flattened into one list and returned as a result. Exceptions of any other type
				// propagate to the caller.
				return new List<System.ComponentModel.DataAnnotations.ValidationResult>(ex.Objects.SelectMany((TelriDor.Web.FrameWorks.Runtime.Validation.ValidationObject i) => i.Errors)).AsResult();
			}
		}

		/// <summary>
		/// 撤销审批
		/// </summary>
		/// <param name="buyOrderBill"></param>
		/// <returns></returns>
		[WebMethod]
		[BillOperationLog(BillOperationType.ReverseAudit)]
		public ResultOutput RevokeAuditBill(BuyOrderBillInput buyOrderBill)
		{
			// The revoke request carries the bill id and type from the input plus the current
			// session employee. IsContainAudit below builds the same parameters without the
			// employee.
			var obj = new RevokeAuditParams();
			obj.BillnumberID = buyOrderBill.BillNumberId;
			obj.BillType = buyOrderBill.Billtype;
			obj.EID = SessionManager.EID;
			return Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>().RevokeAuditBill(obj);
		}

		[WebMethod]
		public bool IsContainAudit(BuyOrderBillInput buyOrderBill)
		{
			var obj = new RevokeAuditParams();
			obj.BillnumberID = buyOrderBill.BillNumberId;
			obj.BillType = buyOrderBill.Billtype;
			return Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>().IsContainAudit(obj);
		}


		[WebMethod]
		public BuyOrderBillOutput LoadBill(long billNumberID)
		{
			try
			{
				// Any failure is rethrown as a plain Exception whose message is a not-found prefix
				// followed by the original message. Only the message text is carried over.
				return buyOrderAppService.LoadBill(billNumberID);
			}
			catch (Exception ex)
			{
				throw new Exception("单据不存在或者被删除！" + ex.Message);
			}
		}

		public BuyOrderBillOutput LoadBill(long billNumberID, bool modifyauditbill)
		{
			// Used by Initialize. The loaded output is marked with whether it was opened for
			// modifying an audited bill.
			var dto = LoadBill(billNumberID);
			dto.ModifyAuditBill = modifyauditbill;
			return dto;
		}


		#endregion

		#region 明细中止

		/// <summary>
		///明细中止
		/// </summary>
		/// <param name="BillNumberID">主表id</param>
		/// <param name="ID">明细id</param>
		/// <param name="Reason">中止原因</param>
		/// <returns></returns>
		[WebMethod]
		[MethodAuthority(BuyOrderBillPagePowerItem.Stop)]
		public string StopDetails(Int64 BillNumberID, int ID, string Reason)
		{
			// Each call opens its own database context from the default factory and disposes it
			// when the method ends.
			using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
			{
				int rtv = 0;
				SqlDbParameters dbparas = new SqlDbParameters();

				dbparas.Add("@BillNumberID", BillNumberID);
				dbparas.Add("@ID", ID);
				dbparas.Add("@BillType", BillTypes);
				dbparas.Add("@Reason", Reason);

				try
				{
					// The procedure's return value picks the message. Codes 1, 2, 3, 6 and 7 map
					// to the texts below, and any other value, such as 0, yields an empty string.
					// A thrown exception is not propagated; its message is returned as the result
					// string instead.
					rtv = db.ExecuteReturnValueProcedure("Gp_StopOrderBillDetails", dbparas);
					switch (rtv)
					{
						case 1:
							return "已是中止订单，不用再中止！";
						case 2:
							return "已完成订单！";
						case 3:
							return "已中止明细！";
						case 6:
							return "这行商品已完成，不能中止！";
						case 7:
							return "订单已完成，不用再中止！";
						default:
							return string.Empty;
					}
				}
				catch (Exception ex)
				{
					return ex.Message;
				}
			}
		}

		/// <summary>
		/// 解除中止
		/// </summary>
		/// <param name="BillNumberID">主表id</param>
		/// <param name="ID">明细id</param>
		/// <returns></returns>
		[WebMethod]
		[MethodAuthority(BuyOrderBillPagePowerItem.Stop)]
		public string FreeStopBillDetails(Int64 BillNumberID, int ID)
		{
			// Uses the same pattern as StopDetails, without a reason parameter.
			using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
			{
				int rtv = 0;
				SqlDbParameters dbparas = new SqlDbParameters();

				dbparas.Add("@BillNumberID", BillNumberID);
				dbparas.Add("@ID", ID);
				dbparas.Add("@BillType", BillTypes);
				try
				{
					// Codes 1 to 3 explain why resuming was refused: the line was not stopped, or
					// quantity or deposit limits block it. Any other value yields an empty string,
					// and an exception's message is returned as text.
					rtv = db.ExecuteReturnValueProcedure("Gp_FreeStopOrderBillDetails", dbparas);
					switch (rtv)
					{
						case 1:
							return "非已中止的明细，无法解除中止！";
						case 2:
							return "订单数量大于请购单数量，无法解除中止！";
						case 3:
							return "定金金额大于总金额，无法解除中止！";
						default:
							return string.Empty;
					}
				}
				catch (Exception ex)
				{
					return ex.Message;
				}
			}
		}
		#endregion

		[WebMethod]
		public bool IsPrintTipRequired(int billtype, int draft)
		{
			var billstatus = 0;
			// Only draft 1 maps to status 0. Every other value, such as 0 or 2, maps to status 1
			// before the print-tip lookup.
			if (draft == 1)
			{
				billstatus = 0;
			}
			else
			{
				billstatus = 1;
			}
			return this.PublicAppService.IsPrintTipRequired(billtype, billstatus);
		}

		[WebMethod]
		public List<ATypeDetailEntity> GetMultAtype(Int64 billNumberID, Int32 billtype)
		{
			return PublicAppService.GetMultAtype(billNumberID, billtype);
		}

        //获取销售订单信息
        [WebMethod]
        public BuyOrderWithSaleOrderBillDto LoadSaleOrderBill(OrderBillInputDto dto)
        {
            return buyOrderAppService.LoadSaleOrderBill(dto);
        }

        //获取请购单
        [WebMethod]
        public BuyOrderWithRequestBillDto LoadRequestBill(RequestBillInputDto dto)
        {
            return buyOrderAppService.LoadRequestBill(dto);
        }

        //获取询价单
        [WebMethod]
        public BuyOrderWithAskPriceBillDto LoadAskPriceBill(AskPriceBillInputDto dto)
        {
            return buyOrderAppService.LoadAskPriceBill(dto);
        }

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection result = new FxGridColumnsConfigCollection();

            // The rights table is read for the grid's config id and the session employee.
            System.Data.DataTable dt = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            bool IsShowVirtualStockQty = UserConfigSetting.PtypeVirtualStock;
            // Only these column names can be restricted. Rows naming any other column are ignored.
            var billRightList = "munit,mqty,nmprice,unit,qty,nprice,conversionrelationship,floatunitrate,floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,tax,nmtaxprice,ntaxtotal,total,discounttotal,ntaxmoney,taxmoney,taxtotal,reachqty,remarks,accountqty,virtualstockqty".Split(',').ToList();
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Column 0 of each row holds the grid column name and column 1 holds the right
                    // value. A row with an empty right is skipped. A non-numeric right makes
                    // Convert.ToInt32 throw.
                    string dataColumn = dt.Rows[i][0].ToString();
                    string giveRight = dt.Rows[i][1].ToString();

                    if (!string.IsNullOrEmpty(giveRight))
                    {
                        int value = Convert.ToInt32(giveRight);

                        //没有权限
                        if (billRightList.Contains(dataColumn))
                        {
                            // A right of 1 makes the column read-only in both states passed to
                            // Add. A right of 2 passes Editable and then ReadOnly. Any other
                            // number adds nothing, so the column keeps its default.
                            if (value == 1)
                            {
                                result.Add(dataColumn, DatafieldStatus.ReadOnly, DatafieldStatus.ReadOnly);
                            }
                            else if (value == 2)
                            {
                                result.Add(dataColumn, DatafieldStatus.Editable, DatafieldStatus.ReadOnly);
                            }
                        }
                    }
                }
            }
            else if (!IsShowVirtualStockQty)
            {
                result.AddVisible("virtualstockqty", false);
            }
            return result;
        }


        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }

        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            return PublicAppService.GetCustomerCode(bid, pid);
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The IsIni flag, false when missing, is written onto the service instance before
            // NewBill runs and is not reset afterwards.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false. The bill type is
            // always this page's type.
            var billNumberID = param.GetValue<Int64>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }

        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return PublicAppService.LoadOtherBillDetails(dto);
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Resolved through SelectorUtilsService rather than the app services used elsewhere.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        [WebMethod]
        public ResultOutput CheckGenPQSendBill(long billnumberID)
        {
            return this.buyOrderAppService.CheckGenPQSendBill(billnumberID);
        }
        [WebMethod]
        public ResultOutput CheckGenBuyBill(long billnumberID)
        {
            return this.buyOrderAppService.CheckGenBuyBill(billnumberID);
        }

        /// <summary>
        /// 根据采购质检成品缺陷生成采购订单
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public BuyOrderBillOutput GenBillByBuyQCReject(long billNumberId,BillType billType)
        {
            // The same generation as Initialize's QC-rejection branch, but callable from the
            // client. It returns the output without setting FirstRefreshFormula.
            return this.buyOrderAppService.GenBillByBuyQCReject(billNumberId, billType);
        }

        [WebMethod]
        public PTypeInfoDto GetPTypeInfo(int PID)
        {
            return PublicAppService.GetPTypeInfo(PID);
        }
    }
}
