/*
 * Serves the subcontract receive bill page as a controller marked with NeedLogin and an
 * AuthorityProvider tied to the SeePage power item. Initialize fills the page Context with a bill
 * that is loaded, generated from another bill or new, plus the feature flags the page needs. Most
 * web methods pass straight through to IPublicAppService, ISubcontractReceiveAppService or a
 * resolved bill manager, so beyond pageParams and the services set in the constructor the
 * controller keeps no bill state. Save, Pass, Auditing and RevokeAuditBill wrap the posted bill in
 * a mapper tagged with the fixed bill type and hand it to a manager. CanAllModify, the two
 * related-bill lookups, DelQcItemsBill and GetDefaultCargo run SQL themselves, opening a fresh db
 * context for each statement, and ResultDto carries the linked-bill lookups back to the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using Galbenia.Web;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.BillPublicService.UIServices.Dtos;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models.Auditing;
using TelriDor.DbConnection;
using JalviTec.ORM;
using InSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.InSearchPTypeDto;
using OutSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.OutSearchPTypeDto;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractReceive
{
    /// <summary>
    /// 委外加工产品领料入库单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SubcontractReceiveBillLimitValidator), SubcontractReceiveBillPagePowerItem.SeePage)]
    public class SubcontractReceiveBill : BillBaseController<SubcontractReceiveBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Helper created once in the constructor; GetPTypeMaterials is the only method that uses
        /// it.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SubcontractReceiveBill()
        {
            // The constructor resolves both services, so every web method and Initialize can use
            // them without null checks; this object is the target of nearly all pass-through calls
            // below.
            this.PublicAppService = Resolve<IPublicAppService>();
            // Holds the receive-bill application service, used for the generated-bill paths in
            // Initialize, LoadTaskBill, LoadQCBill and LoadAllModifyBill.
            this.appSerivce = Resolve<ISubcontractReceiveAppService>();
            // Plain construction rather than container resolution; the helper holds no page state
            // from this controller.
            this.billUISearchUtils = new BillUISearchUtil();

        }

        /// <summary>
        /// 单据类别
        /// </summary>
        public BillType BillTypes
        {
            // A fixed value, so every mapper, query parameter and lookup built from BillTypes in
            // this controller targets the same bill type.
            get
            {
                return BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
            }
        }

        /// <summary>
        /// 商品主控接口
        /// </summary>
        public IPublicAppService PublicAppService { get; private set; }
        /// <summary>
        /// 服务对象
        /// </summary>
        public ISubcontractReceiveAppService appSerivce { get; private set; }

        /// <summary>
        /// 获取列表可见性
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Starts empty; rows that are skipped or carry an unknown code add nothing, so those
            // columns keep whatever default the grid applies.
            FxGridColumnsConfigCollection fx = new FxGridColumnsConfigCollection();

            // Each row pairs a column key (column 0) with a visibility code (column 1), scoped to
            // the config id and the session's EID.
            DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // With no rows the loop is skipped and an empty collection is returned.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Column 0 is passed unchanged to the collection as the column key.
                    string json = dt.Rows[i][0].ToString();
                    string vch = dt.Rows[i][1].ToString();
                    // A null or empty code skips the row, so Convert.ToInt32 never sees an empty
                    // string; a non-numeric code would still throw a FormatException.
                    if (string.IsNullOrEmpty(vch)) continue;
                    // Codes map as follows: 0 hides the column, 1 shows it read-only and 2 shows
                    // it editable. For example, a row ("Qty", "2") adds Qty as Visible and
                    // Editable, while a row with code 3 matches no branch and is ignored.
                    int v = Convert.ToInt32(vch);
                    if (v == 0)
                        fx.AddVisible(json, false);
                    else if (v == 1)
                        fx.Add(json, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                    else if (v == 2)
                        fx.Add(json, DatafieldStatus.Visible, DatafieldStatus.Editable);
                }
            }
            // The collection keeps the order of the rows returned by the service.
            return fx;
        }

        /// <summary>
        /// 单据提供者
        /// </summary>
        public override void Initialize()
        {
            // Runs the base initialisation first so pageParams and Context exist before they are
            // read below.
            base.Initialize();

            var billInfoService = this.Resolve<ISubcontractBillManager>();
            // The load input carries the page's BillNumberId and this controller's bill type; both
            // the LoadBill and NewBill branches use it.
            DefaultLoadBillObjectMapper<LoadBillInputDto> BillInput = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = this.pageParams.BillNumberId, BillType = this.BillTypes }, this.BillTypes);

            // Defaults to false; only the two generated-bill branches switch it to the user's
            // FormulaRecalc setting.
            this.Context["FirstRefreshFormula"] = false;
            // An existing bill id wins over every generation flag, so generation is considered
            // only when BillNumberId is zero or negative.
            if (this.pageParams.BillNumberId > 0)
            {
                // A positive ModifyAuditBill loads the full-modify DTO through LoadAllModifyBill
                // instead of the normal load DTO, so Context["Bill"] holds a different type in
                // this branch.
                if (this.pageParams.ModifyAuditBill > 0)
                {
                    Context["Bill"] = this.LoadAllModifyBill(this.pageParams.BillNumberId);
                }
                else
                {
                    Context["Bill"] = billInfoService.LoadBill<Core.Application.SubcontractReceive.Dtos.LoadBill.SubcontractReceiveBillIndex_LoadBillDto, LoadBillInputDto>(BillInput);
                }

            }
            else if (this.pageParams.IsQCGenBill)//质检单生成
            {
                // Generated bills may need the page to recalculate formulas on first display, so
                // the flag follows the user setting here.
                this.Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // Builds the bill from the quality-check source bills and the chosen row ids
                // carried in the page params.
                Context["Bill"] = this.appSerivce.QCGenReceiveBill(this.pageParams.FromBillnumberIds, this.pageParams.FromIds);
            }
            else if (this.pageParams.IsSubcontractTaskGenBill)//委外加工生成
            {
                this.Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // Builds the bill from the single subcontract task bill id in the page params.
                Context["Bill"] = this.appSerivce.GenSubcontractReceiveBill(this.pageParams.FromBillNumberId);
            }
            else
            {
                // With no id and no generation flag, a blank bill is created through the same
                // manager and input used by the load branch.
                Context["Bill"] = billInfoService.NewBill<Core.Application.SubcontractReceive.Dtos.LoadBill.SubcontractReceiveBillIndex_LoadBillDto, LoadBillInputDto>(BillInput);
            }


            // The values from here on are feature flags and lookup data placed in Context; they
            // are set the same way whatever the bill branch above.
            Context["IsShowBarcodePrint"] = LimitSetting.LIMIT_BARCODEPRINT;

            // Serial print options, read from SerialPrintDto.GetSerialPrint.
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            // Goods-number handling needs both the user setting and the service's
            // AllowDateGoodsnumberCosting check to be true; the two date flags below use the same
            // pair of tests.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();

            //开启批次和序列号并且关账日期大于开启日期时，启用日期批次
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            // Same rule as IfUseProduceDate: the user setting and AllowDateGoodsnumberCosting must
            // both be true.
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();

            // Cargo-space management and free custom items come straight from user config.
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // The side-product switch only adds one entry to the action list; the other four
            // actions are the same in both branches.
            if (UserConfigSetting.allowsideproductfunction)
            {
                // A comma-separated list of label=icon-class pairs; this branch adds the
                // side-product selection entry at the end.
                Context["ActionListItems"] = "删除=aicon-shanchu,添加=aicon-add,商品详情=aicon-bianji1,展开子级=aicon-sublevel,选择副产品=ts-xuanzemulu-xianxing";
            }
            else
            {
                Context["ActionListItems"] = "删除=aicon-shanchu,添加=aicon-add,商品详情=aicon-bianji1,展开子级=aicon-sublevel";
            }

            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // Calls this controller's own GetAccountCurrency web method, which forwards to
            // IPublicAppService.
            Context["Currencies"] = this.GetAccountCurrency();

            // Tax columns appear only for grid types 1 and 4; foreign-currency tax also needs
            // foreign currency to be turned on.
            Context["HasTax"] = (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["HasCTax"] = (UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4));

            //取往来的应收余额和应付余额
            Context["ShowARTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && !PublicAppService._IsIni;
            // The receivable and payable totals are shown only when the matching limit is granted
            // and _IsIni on the service is false; the combined flag needs both limits.
            Context["ShowAPTotal"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !PublicAppService._IsIni;
            Context["ShowARAPTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !PublicAppService._IsIni;
            // Without the sale-price limit the page receives a four-asterisk mask instead of an
            // empty string.
            Context["BillSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            // IsShow equal to 1 selects the MyFlexBlock style with isshow false; any other value
            // selects MyFlexBlock2 with isshow true.
            if (this.pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // The month-processing date comes from StypeMonthProcSetting.
            Context["MonthProcDate"] = StypeMonthProcSetting.MonthProcDate;
            this.Context["allowsubcontractqc"] = UserConfigSetting.AllowSubcontractQC;
            // Viewing subcontract QC needs both the QC bill limit and the AllowSubcontractQC user
            // setting.
            this.Context["LIMIT_SUBCONTRACT_QC_VIEW"] = LimitSetting.LIMIT_SUBCONTRACT_QC_BILL && UserConfigSetting.AllowSubcontractQC;
        }

        /// <summary>
        /// 获取商品多包装搜索
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPtypeMaterialDto> GetPTypeMaterials(BillType billtype, int ifGetLastMatr, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            // Passes through to the search helper made in the constructor.
            return this.billUISearchUtils.GetPTypeMaterials(billtype, ifGetLastMatr, inSearchPType);
        }

        /// <summary>
        /// 通过任务单ID载入单据,任务单生成
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractReceiveBillIndex_LoadBillDto LoadTaskBill(string billnumberID, string orderID, string ProductDetailID)
        {
            // The three ids arrive as strings and are passed on unchanged; any parsing happens in
            // the app service.
            return appSerivce.LoadTaskBill(billnumberID, orderID, ProductDetailID);
        }

        /// <summary>
        /// 通过质检ID载入单据,质检生成
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractReceiveBillIndex_LoadBillDto LoadQCBill(string billnumberIDs, string ProductDetailID, int maxRelativeId)
        {
            // billnumberIDs is a single string passed through together with maxRelativeId; how it
            // is split is up to the app service.
            return appSerivce.LoadQCBill(billnumberIDs, ProductDetailID, maxRelativeId);
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="buyBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SubcontractReceiveBillIndex_SaveDto buyBill)
        {
            // Auditing uses a separate auditing manager, but wraps the DTO in the same kind of
            // mapper as Save, tagged with BillTypes.
            var manager = base.Resolve<ISubcontractBillAuditingManager>();
            var mapper = new DefaultBillObjectMapper<SubcontractReceiveBillIndex_SaveDto>(buyBill, this.BillTypes);
            return manager.Auditing(mapper);
        }


        /// <summary>
        /// 撤销审核
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SubcontractReceiveBillIndex_SaveDto enity)
        {
            // Only the bill number and bill type are taken from the posted entity; EID comes from
            // the session, so callers cannot pass another EID.
            var provider = Resolve<IBillAuditingProvider>();
            RevokeAuditParams revokeParam = new RevokeAuditParams();
            revokeParam.BillnumberID = enity.BillNumberID;
            revokeParam.BillType = enity.BillType;
            revokeParam.EID = SessionManager.EID;
            return provider.RevokeAuditBill(revokeParam);
        }

        /// <summary>
        /// 载入单据
        /// </summary>
        /// <param name="eventOrderID"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractReceiveBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Identical to the existing-bill path of Initialize without the ModifyAuditBill
            // branch, so this always returns the normal load DTO.
            var billInfoService = this.Resolve<ISubcontractBillManager>();
            DefaultLoadBillObjectMapper<LoadBillInputDto> BillInput = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = billnumberID, BillType = this.BillTypes }, this.BillTypes);
            var billInfo = billInfoService.LoadBill<SubcontractReceiveBillIndex_LoadBillDto, LoadBillInputDto>(BillInput);
            return billInfo;
        }

        /// <summary>
        /// 根据btypeID获取往来应收应付
        /// </summary>
        /// <param name="bid"></param>
        /// <pparam name="sid"></pparam>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Receivable/payable totals for a business partner, passed through unchanged.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="billCode"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // The bill code is produced by the public service from the posted BillCodeDto.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取币种
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 根据商品ID,仓库ID获取商品库区存货数
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            // billtype defaults to 0 when the caller leaves it out.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 获取相应的载入类型的网址
        /// return: 实体, LoadType:1:实体,2:采购任务单,3:采购入库任务单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Resolved through the static SelectorUtilsService rather than an injected service.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 选择商品后,刷新明细
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 获取商品价格
        /// </summary>
        /// <param name="BID"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            // Price lookups are fully handled by the public service.
            return PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractReceiveBillIndex_SaveDto dto)
        {
            // A missing AlertDay becomes 9999 before mapping; a value already set is kept. For
            // example, null becomes 9999 and 30 stays 30.
            dto.AlertDay = (!dto.AlertDay.HasValue ? dto.AlertDay = 9999 : dto.AlertDay);

            var manager = Resolve<ISubcontractBillManager>();
            // The mapper ties the DTO to BillTypes so the manager saves it as this bill type.
            var mapper = new DefaultBillObjectMapper<SubcontractReceiveBillIndex_SaveDto>(dto, this.BillTypes);
            // SetBillPhysicalMemory is called with the DTO only after Save returns, whatever the
            // result says; an exception from Save skips it.
            var result = manager.Save(mapper);

            //设置物理内存单据条数
            PublicAppService.SetBillPhysicalMemory(dto);

            return result;
        }

        /// <summary>
        /// 乐观锁保存+冲销（保存+审核）/调用冲销的保存方法
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.RedWord)]
        public BillResultOutput Pass(SubcontractReceiveBillIndex_SaveDto dto)
        {
            // Same AlertDay default as Save, so both save paths store 9999 when no alert day is
            // given.
            dto.AlertDay = (!dto.AlertDay.HasValue ? dto.AlertDay = 9999 : dto.AlertDay);

            IPassVchManager manager = base.Resolve<IPassVchManager>();
            // Unlike Save, this uses the pass mapper and IPassVchManager.SavePass, the combined
            // save-and-reverse path given in the summary.
            var mapper = new PassBillObjectMapper<SubcontractReceiveBillIndex_SaveDto>(dto, this.BillTypes);
            // As in Save, the physical-memory call follows the pass save and is skipped only if
            // SavePass throws.
            var result = manager.SavePass(mapper);

            //设置物理内存单据条数
            PublicAppService.SetBillPhysicalMemory(dto);

            return result;
        }

        /// <summary>
        /// 获取移动平均、全月平均商品的进价和最后进价
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            // Cost price for a product in a warehouse at the given quantity, taken from the public
            // service.
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        /// <summary>
        /// 保存后刷新界面
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public SubcontractReceiveBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            var billInfoService = this.Resolve<ISubcontractBillManager>();
            // Builds the input from pageParams.BillNumberId, not from the posted header, and then
            // calls NewBill, so the page gets a fresh blank bill after saving.
            DefaultLoadBillObjectMapper<LoadBillInputDto> BillInput = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = this.pageParams.BillNumberId, BillType = this.BillTypes }, this.BillTypes);
            var bill = billInfoService.NewBill<SubcontractReceiveBillIndex_LoadBillDto, LoadBillInputDto>(BillInput);
            return bill;
        }

        /// <summary>
        /// 多选商品点确定刷新界面获取库存数
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty)
        {
            // The three flags are passed on to choose which stock figures the service fills in.
            return PublicAppService.MultGoodsQty(ptypeList, hasAccountqty, hasFactqty, hasWorkshopqty);
        }

        /// <summary>
        /// 获取车间商品进价
        /// </summary>
        /// <param name="PID">商品ID</param>
        /// <param name="WID">车间ID</param>
        /// <param name="Qty">商品入库数量</param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetWorkShopCostPrice(int PID, int WID, decimal Qty)
        {
            // Same pattern as GetCostPrice, but keyed by workshop instead of warehouse.
            decimal price = PublicAppService.GetWorkShopCostPrice(PID, WID, Qty);

            return price;
        }

        /// <summary>
        /// 获取商品批号来源
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 多商品车间库存数
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsWorkShopsQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsWorkShopsQTY(ptypeList);
        }

        /// <summary>
        /// 获取商品的序列号数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// 获取商品isstock&NoStockCout计算,通过参数控制
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="glist"></param>
        /// <param name="ifrefreshQty"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // The second argument is fixed at false for this page; callers cannot change it.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        /// 获取业务员信息
        /// </summary>
        /// <param name="BID"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 检测科目是否停用，停用需返回提示
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            // Returns the service's message string for the given account ids and names.
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// Subcontract stock quantities for several products, passed through.
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsSubcontractQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsSubcontractQty(ptypeList);
        }

        /// <summary>
        /// The third argument is passed on as the price selector of GetSubcontractStockCostPrice.
        /// </summary>
        [WebMethod]
        public decimal GetSubcontractCostPrice(int PID, int BID, int Pricedto)
        {
            return PublicAppService.GetSubcontractStockCostPrice(PID, BID, Pricedto);
        }

        /// <summary>
        /// 判斷是否存在促銷信息數據
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            // Only reports whether promotion data exists; the data itself is not returned.
            var result = PublicAppService.GetExistPromotionData();
            return result;
        }

        /// <summary>
        /// 用键盘向后拆入商品
        /// return:明细表数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // Detail rows for products entered from the keyboard, resolved by the service with the
            // current bill header.
            var result = PublicAppService.GetPtypeMainDataEntry(dto, param);
            return result;
        }

        /// <summary>
        /// 获取多个商品的账存数
        /// </summary>
        /// <param name="slist"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 获取各种基础档案信息
        /// return:实体
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // typeid and type are passed on unchanged; the returned object's shape depends on
            // type.
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 根据条形码获取商品ID
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // Returns every product code match for the typed barcode; an empty list means no
            // match.
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// Reads the warehouse's default cargo space directly from Bas_cargotype.
        /// </summary>
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            // Only rows flagged IsDefault=1 for the given Kid are read, with fullname aliased to
            // cargofullname so it maps onto CargoStockDto.
            string sql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // FirstOrDefault returns null when the warehouse has no default cargo space, and
                // picks the first row if several are flagged.
                return db.Query<CargoStockDto>(sql, new { kid = kid }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取商品的有效天数
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            // Useful-life days for one product, passed through.
            int days = PublicAppService.GetPtypeUsefullifeday(pid);
            return days;
        }

        /// <summary>
        /// 获取表头自定义项
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            // Header user-defined fields for the given bill type.
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取商品套装辅助数据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 获取结账情况
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public long CkeackBillIfMonthProc(long BillNumberID, int BillType)
        {
            // Reports month-end processing for a bill id and type, as computed by the public
            // service.
            return PublicAppService.CkeackBillIfMonthProc(BillNumberID, BillType);
        }

        /// <summary>
        /// 当直接录单日期时，刷新UI界面
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractReceiveBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // Unlike the other new-bill paths, this resolves ISelfMadeBillManager and always
            // passes BillNumberID 0, so the result is a blank bill regardless of the page's bill
            // id.
            var billinfoservice = this.Resolve<ISelfMadeBillManager>();
            DefaultLoadBillObjectMapper<LoadBillInputDto> BillInput = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = 0, BillType = this.BillTypes }, this.BillTypes);
            var bill = billinfoservice.NewBill<Core.Application.SubcontractReceive.Dtos.LoadBill.SubcontractReceiveBillIndex_LoadBillDto, LoadBillInputDto>(BillInput);
            return bill;
        }

        /// <summary>
        /// 获取上一张下一张
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to -1 for the bill id, 1 for the direction flag and false for
            // IsIni.
            Int64 billnumberid = param.GetValue<Int64>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool isIni = param.GetValue<bool>("IsIni", false);
            // The bill type always comes from this controller, so navigation stays within this
            // bill type.
            var result = PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billnumberid, falg, isIni);

            return result;
        }

        /// <summary>
        /// 获取成本跟踪
        /// </summary>
        /// <param name="BID"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            // Cost-tracking setting for the given partner id.
            return PublicAppService.GetPriceTrackEnable(BID);
        }

        /// <summary>
        /// 判断单据是否能全面修改
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // An empty result means full modification is allowed; any non-empty string is the
            // message for the first failed check.
            var result = string.Empty;
            // These three dates are filled by the queries below and then compared to the bill
            // date.
            DateTime IniStartDate, MonthStartDate, FrozenDate;
            // Every check sits in one try block, so a failing query or conversion returns the
            // exception message as the result instead of throwing to the page.
            try
            {
                //年结存保留下来的单据
                if (result == string.Empty)
                {
                    // Matches only a non-reversed bill (RedWord=0) kept over from the year-end
                    // close (IfYearBill=1).
                    var sql = @"SELECT  BillNumberID
                                        FROM Bill_SubcontractIndex
			                            WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
			                            AND RedWord=0 AND IfYearBill=1";
                    // Each query opens and disposes its own db context.
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {


                        var parames = new SqlDbParameters();
                        parames.Add("@intBillNumberID", billnumberId);
                        parames.Add("@intBillType", BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
                        // SelectFirstRow may return null, so both null and an empty row count as
                        // "not a year-end bill".
                        var dt = db.SelectFirstRow(sql, parames);
                        if (dt != null && dt.Count > 0)
                        {
                            // The bill-date checks below still run after this message is set.
                            result = "年结存保留下来的单据，不能全面修改！";
                        }
                    }

                    //本期未开启
                    sql = "SELECT billdate FROM Bill_SubcontractIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                    // The bill's own date is read next; if no row exists the method returns "bill
                    // not found" at once, skipping every later check and any message set above.
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var param = new SqlDbParameters();
                        param.Add("@billnumberid", billnumberId);
                        param.Add("@billtype", this.BillTypes);
                        var dt = db.SelectFirstRow(sql, param);
                        if (dt == null)
                        {
                            return "单据不存在！";
                        }
                        // Despite the variable name, this holds the bill's billdate and is
                        // compared to both the period start and the freeze date.
                        IniStartDate = Convert.ToDateTime(dt["billdate"]);
                    }

                    // Reads the start date of the current period row for the user's SID; if that
                    // row is missing, indexing the null row throws and the catch returns the
                    // exception text.
                    sql = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var param = new SqlDbParameters();
                        param.Add("@SID", UserInfoSetting.SID);
                        var dt = db.SelectFirstRow(sql, param);
                        MonthStartDate = Convert.ToDateTime(dt["startdate"]);
                    }
                    //单据开启日期小于本期开始日期
                    if (IniStartDate < MonthStartDate)
                    {
                        // This runs regardless of result, so a bill earlier than the period start
                        // replaces the year-end message set above. For example, a bill dated
                        // before a period that starts on the 1st gets this message.
                        result = "单据录单日期小于本期开始日期，不能全面修改!";
                    }
                //单据日期小于业务冻结时间
                if (result == string.Empty)
                {
                    // MAX with HAVING returns no row when no freeze date is stored, so the check
                    // is skipped in that case.
                    sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                    using (var db1 = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        // The null result is replaced by an empty row, so Count 0 means no freeze
                        // date is set.
                        var dt1 = db1.SelectFirstRow(sql) ?? new HashObject();
                        if (dt1.Count != 0)
                        {
                            FrozenDate = Convert.ToDateTime(dt1["frozendate"]);
                            // Only a bill dated strictly before the latest freeze date is blocked;
                            // a bill dated on the freeze date passes.
                            if (IniStartDate < FrozenDate)
                            {
                                result = "单据日期小于业务冻结时间，不能全面修改!";
                            }
                        }
                    }
                }
                //商品核算方式只能是移动加权或全月平均
                if (result == string.Empty)
                {
                    // Gathers up to three product names from each of the two detail tables whose
                    // CostingMethod is neither 0 nor 2, joins them with tabs and trims the ends. A
                    // bill with no such products returns an empty FullName and passes the check.
                    sql = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)
                                    SELECT @a=''
                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_SubcontractReceiveBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                        Union All
	                                    SELECT TOP 3 b.FullName  FROM Bill_SubcontractReceiveBill_Product a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a
                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))
                                   SELECT @a FullName
                                    ";
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var param = new SqlDbParameters();
                        param.Add("@billnumberid", billnumberId);
                        param.Add("@billtype", this.BillTypes);
                        // The script always selects one row, so the empty-row fallback only covers
                        // a null from SelectFirstRow.
                        var dt = db.SelectFirstRow(sql, param) ?? new HashObject();
                        if (dt.Count != 0)
                        {
                            var fullName = string.Empty;
                            fullName = Convert.ToString(dt["fullname"]);
                            // A non-empty list means at least one product fails the costing rule;
                            // the message names at most six products followed by "etc.".
                            if (fullName != "")
                            {
                                result = "单据中存在不是移动加权/全月平均的商品【" + fullName + "】等，不能全面修改!";
                            }
                        }
                    }
                }

                // 往来结算
                if (result == string.Empty)
                {
                    // The settlement check runs only when both settlement-modify config entries
                    // have Value=1; otherwise the script returns an empty BillCode and the check
                    // passes.
                    sql = @"
                                   IF EXISTS(
                                        SELECT ConfigNo
                                        FROM Sys_Userconfig
                                        WHERE ConfigName='subcontractbillsettlementmodify' AND Value=1
                                    )
                                    AND EXISTS(
                                        SELECT ConfigNo
                                        FROM Sys_Userconfig
                                        WHERE ConfigName='subcontractbillsettlementmodifyoption' AND Value=1
                                    )
                                    BEGIN
                                        SELECT Top 1 c.BillCode
                                        FROM Bill_SubcontractIndex a
                                        INNER JOIN Bill_CompleteTotal b
                                        ON a.BillNumberID=b.GoodsBillNumberID
                                        AND a.BillType=b.BillType
                                        INNER JOIN Bill_ARAPIndex c
                                        ON b.MoneyBillNumberID=c.BillNumberID
                                        WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType AND c.RedWord=0
	                                    ORDER BY c.BillDate
                                    END
                                    ELSE
                                    BEGIN
                                        SELECT '' BillCode
                                    END
                                    ";
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var param = new SqlDbParameters();
                        param.Add("@BillNumberID", billnumberId);
                        // The bill type here is the constant itself rather than BillTypes, but
                        // both name the same value.
                        param.Add("@BillType", BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
                        var dt = db.SelectFirstRow(sql, param) ?? new HashObject();
                        if (dt.Count != 0)
                        {
                            var billCode = string.Empty;
                            billCode = Convert.ToString(dt["billcode"]);
                            if (billCode != "")
                            {
                                // The message names the earliest non-reversed settlement bill,
                                // ordered by BillDate, linked through Bill_CompleteTotal.
                                result = "单据已经被【" + billCode + "】结算了，请取消结算后再执行全面修改";
                            }
                        }
                    }
                }

                // 开票
                if (result == string.Empty)
                {
                    // Like the settlement check, this runs only when both invoice-modify config
                    // entries have Value=1. It then takes the earliest invoice from either invoice
                    // detail table and reports it only when the bill's MakeOutMode is not 0.
                    sql = @"
                            IF EXISTS(
                                SELECT Value

                                FROM SYS_UserConfig

                                WHERE ConfigName = 'subcontractbillinvoicemodify' AND Value = 1
                            )
                            AND EXISTS(
                                SELECT Value

                                FROM SYS_UserConfig

                                WHERE ConfigName = 'subcontractbillinvoicemodifyoption' AND Value = 1
                            )
                            BEGIN
                                SELECT b.BillCode
                                FROM Bill_SubcontractIndex a
                                INNER JOIN
                                (
	                                SELECT TOP 1 b.FromBillNumberID,b.FromBillType,b.BillCode
	                                FROM
	                                (
		                                SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate 
		                                FROM Bill_Invoice_PType b
		                                INNER JOIN Bill_InvoiceIndex c
		                                ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                                WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
		                                UNION
		                                SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate
		                                FROM Bill_InvoiceBill b
		                                INNER JOIN Bill_InvoiceIndex c
		                                ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                                WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
	                                ) b
	                                ORDER BY b.BillDate
                                ) b
                                ON a.BillNumberId=b.FromBillNumberID AND a.BillType=b.FromBillType
                                WHERE a.BillNumberID = @billnumberid AND a.BillType=@billtype
                                AND a.MakeOutMode<> 0
                            END
                            ELSE
                            BEGIN
                                SELECT '' BillCode
                            END 
                            
                            ";
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var param = new SqlDbParameters();
                        param.Add("@billnumberid", billnumberId);
                        param.Add("@billtype", BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
                        // When the config gate passes but no invoice matches, the query returns no
                        // row and the empty-row fallback lets the check pass.
                        var dt = db.SelectFirstRow(sql, param) ?? new HashObject();
                        if (dt.Count != 0)
                        {
                            var billCode = string.Empty;
                            billCode = Convert.ToString(dt["billcode"]);
                            if (billCode != "")
                            {
                                // Names the earliest linked invoice by BillDate.
                                result = "单据已经被【" + billCode + "】开票了，请取消开票后再执行全面修改";
                            }
                        }
                    }
                }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null row or a bad date conversion in the checks
                // above, becomes the returned message.
                result = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// 载入单据用于全面修改
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public Core.Application.SubcontractReceive.Dtos.LoadBill.SubcontractReceiveBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberID)
        {
            // Passes BillTypes so the app service loads the full-modify view of this bill type.
            return this.appSerivce.LoadAllModifyBill(billnumberID, this.BillTypes);
        }

        /// <summary>
        /// 获取业务员部门信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            // Forwards the partner id and returns the service's BtypeMonthDayDto unchanged.
            return PublicAppService.GetBtypeMonthDay(bid);
        }

        /// <summary>
        /// 根据当前质检/生产入库单号获取质检/生产入库数单号、委外加工单号、质检/生产库数单单据类型
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billType"></param>
        /// <param name="billID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultDto GetRelativeBillInfo(long billNumberID, long billType, long billID)
        {
            // Returned with its field defaults (ids 0, BillNumberID -1, empty codes) when no row
            // matches.
            ResultDto result = new ResultDto();

            // Local copies of the ids and codes read from the row; each is copied into the result
            // just below.
            long subcontractQCBillNumberID = 0, subcontractSendBillNumberID = 0, subcontractTaskBillNumberID = 0, subcontractQCItemsBillNumberID = 0;
            string subcontractQCBillCode = string.Empty, subcontractSendBillCode = string.Empty, subcontractTaskBillCode = string.Empty;
            // Starts from one receive product row and joins back through the QC bill and its send
            // bill, and across to the task bill and any QC items bill. The QC and send ids are
            // filled only when the row's FromBillType is 828; otherwise they are 0.
            var sql = @"
                    SELECT DISTINCT CASE WHEN a.FromBillType=828 THEN a.FromBillNumberID ELSE 0 END SubcontractQCBillNumberID,
                    CASE WHEN a.FromBillType=828 THEN cc.BillNumberID ELSE 0 END SubcontractSendBillNumberID,
                    CASE WHEN a.TaskBillType>0 THEN a.TaskBillNumberID ELSE 0 END SubcontractTaskBillNumberID,
                    ISNULL(bb.BillCode,'') SubcontractQCBillCode,ISNULL(cc.BillCode,'') SubcontractSendBillCode,
                    ISNULL(dd.BillCode,'') SubcontractTaskBillCode,
                    ISNULL(qc.BillNumberID,-1) SubcontractQCItemsBillNumberID,
                    a.FromBillNumberID,a.FromBillType,a.FromBillID
                    FROM Bill_SubcontractReceiveBill_Product a
                    LEFT JOIN Bill_SubcontractQCBill b
                    ON a.FromBillNumberID=b.BillNumberID AND a.FromBillType=b.BillType AND a.FromBillID=b.ID
                    LEFT JOIN Bill_SubcontractPQIndex bb
                    ON b.BillNumberId=bb.BillNumberId AND b.BillType=bb.BillType
                    LEFT JOIN Bill_SubcontractPQSendBill c
                    ON b.FromBillNumberID=c.BillNumberID AND b.FromBillType=c.BillType AND b.FromBillID=c.ID
                    LEFT JOIN Bill_SubcontractPQIndex cc
                    ON c.BillNumberId=cc.BillNumberId AND c.BillType=cc.BillType
                    LEFT JOIN Bill_SubcontractTaskBill_Product d
                    ON a.TaskBillNumberID=d.BillNumberID AND a.TaskBillType=d.BillType AND a.TaskBillID=d.ID
                    LEFT JOIN Bill_SubcontractOrderIndex dd
                    ON d.BillNumberId=dd.BillNumberId AND d.BillType=dd.BillType
                    LEFT JOIN Bill_SubcontractQCItemsBill qc
                    ON 
                    (
                        (ISNULL(qc.FromBillNumberID,0)=a.BillNumberID AND ISNULL(qc.FromBillType,0)=a.BillType AND ISNULL(qc.FromBillID,0)=a.ID) 
                        OR (ISNULL(qc.BillNumberID,0)=ISNULL(b.BillNumberID,0) AND ISNULL(qc.BillType,0)=ISNULL(b.BillType,0) AND ISNULL(qc.BillID,0)=ISNULL(b.ID,0))
                    )
                    WHERE (@intBillType=804 AND a.BillNumberID=@intBillNumberID AND a.ID=@intBillID) 
                    
                 ";
            // The WHERE clause matches only when the billType argument is 804, so any other bill
            // type returns the default result.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@intBillNumberID", billNumberID);
                param.Add("@intBillType", billType);
                param.Add("@intBillID", billID);
                // DISTINCT may still leave several rows when more than one QC items bill is
                // linked, but only the first row is read.
                var model = db.SelectFirstRow(sql, param);
                if (model != null)
                {
                    //入库单的质检报告可能有多条记录
                    subcontractQCBillNumberID = model.GetValue<long>("subcontractqcbillnumberid", 0);
                    subcontractSendBillNumberID = model.GetValue<long>("subcontractsendbillnumberid", 0);
                    subcontractTaskBillNumberID = model.GetValue<long>("subcontracttaskbillnumberid", 0);
                    subcontractQCBillCode = model.GetValue<string>("subcontractqcbillcode", string.Empty);
                    subcontractSendBillCode = model.GetValue<string>("subcontractsendbillcode", string.Empty);
                    subcontractTaskBillCode = model.GetValue<string>("subcontracttaskbillcode", string.Empty);
                    // ISNULL in the SQL gives -1 when no QC items bill is joined, so -1 here means
                    // "no QC report" and is different from the class default of 0.
                    subcontractQCItemsBillNumberID = model.GetValue<long>("subcontractqcitemsbillnumberid", -1);
                    result.SubcontractQCBillNumberID = subcontractQCBillNumberID;
                    result.SubcontractSendBillNumberID = subcontractSendBillNumberID;
                    result.SubcontractTaskBillNumberID = subcontractTaskBillNumberID;
                    result.SubcontractQCBillCode = subcontractQCBillCode;
                    result.SubcontractSendBillCode = subcontractSendBillCode;
                    result.SubcontractTaskBillCode = subcontractTaskBillCode;
                    result.SubcontractQCItemsBillNumberID = subcontractQCItemsBillNumberID;
                    // The row's own source link is also returned, so the page can find the bill
                    // the receive row came from.
                    result.FromBillNumberID = model.GetValue<long>("frombillnumberid", 0);
                    result.FromBillType = model.GetValue<int>("frombilltype", 0);
                    result.FromBillID = model.GetValue<long>("frombillid", 0);
                }
            }
            return result;
        }

        /// <summary>
        /// 根据质检单号获取委外加工入库单商品明细
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="billid"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultDto GetRelativeBillInfoFromQCBillNumberID(long billNumberID, long billType, long billID)
        {
            // Returned with field defaults when no row matches.
            ResultDto resultDto = new ResultDto();

            // Local copies of the ids and codes read from the row; each is copied into resultDto
            // below.
            long subcontractQCBillNumberID = 0, subcontractSendBillNumberID = 0, subcontractTaskBillNumberID = 0, subcontractQCItemsBillNumberID = 0, subcontractReceiveBillNumberID = 0;
            string subcontractQCBillCode = string.Empty, subcontractSendBillCode = string.Empty, subcontractTaskBillCode = string.Empty, subcontractReceiveBillCode = string.Empty;
            // Starts from the QC items bill row, joins its QC bill, QC header, send bill and send
            // header, and the order bill row behind the send bill for product, batch and dates. It
            // also joins the task order header, any non-reversed receive product row generated
            // from the QC bill, and the maker's employee record.
            var sql = @"
                    SELECT DISTINCT a.BillNumberID SubcontractQCBillNumberID,a.FromBillNumberID SubcontractSendBillNumberID,ISNULL(b.TaskBillNumberID,0) SubcontractTaskBillNumberID,
                    ISNULL(qcindex.BillCode,'') SubcontractQCBillCode,
                    ISNULL(sendindex.BillCode,'') SubcontractSendBillCode,
                    ISNULL(ordindex.BillCode,'') SubcontractTaskBillCode,
                    a.BillNumberID SubcontractQCItemsBillNumberID,
                    a.BillNumberID FromBillNumberID,a.BillType FromBillType,a.BillID FromBillID,
                    ISNULL(d.PID,0) PID,ISNULL(d.ItemID,0) ItemID,
                    ISNULL(d.GoodsNumber,'') GoodsNumber,ISNULL(d.ProduceDate,'') ProduceDate,ISNULL(d.ValidDate,'') ValidDate,
                    ISNULL(pp.FullName,'') PFullName,ISNULL(pp.UserCode,'') PUserCode,
                    ISNULL(ii.FullName,'') IFullName,ISNULL(ii.UserCode,'') IUserCode,
                    a.BillNumberID,a.BillType,ISNULL(pp.PID,0) PID,
                    ISNULL(e.BillNumberId,-1) SubcontractReceiveBillNumberID,ISNULL(subcontractindex.BillCode,'') SubcontractReceiveBillCode,
                    qcindex.Maker,ISNULL(ee.FullName,'') MakerName,
                    a.BillNumberID,a.BillType
                    FROM Bill_SubcontractQCItemsBill a
                    INNER JOIN Bill_SubcontractQCBill b
                    ON b.BillNumberId=a.BillNumberId AND b.BillType=a.BillType AND b.ID=a.BillID
                    INNER JOIN Bill_SubcontractPQIndex qcindex
                    ON qcindex.BillNumberId=b.BillNumberId AND qcindex.BillType=b.BillType
                    LEFT JOIN Bill_SubcontractPQSendBill c
                    ON b.FromBillNumberID=c.BillNumberId AND b.FromBillType=c.BillType AND b.FromBillID=c.ID
                    LEFT JOIN Bill_SubcontractPQIndex sendindex
                    ON sendindex.BillNumberId=c.BillNumberId AND sendindex.BillType=c.BillType
                    LEFT JOIN Bill_OrderBill d
                    ON c.FromBillNumberID=d.BillNumberID AND c.FromBillType=d.BillType AND c.FromBillID=d.ID
                    LEFT JOIN Bas_PType pp
                    ON pp.PID=d.PID
                    LEFT JOIN Bas_PType_Item ii
                    ON ii.ItemID=d.ItemID
                    LEFT JOIN Bill_SubcontractOrderIndex ordindex
                    ON b.TaskBillNumberID=ordindex.BillNumberId AND b.TaskBillType=ordindex.Billtype
                    LEFT JOIN Bill_SubcontractReceiveBill_Product e
                    ON e.FromBillNumberID=b.BillNumberID AND e.FromBillType=b.BillType AND e.FromBillID=b.ID AND e.RedWord=0
                    LEFT JOIN Bill_SubcontractIndex subcontractindex
                    ON subcontractindex.BillNumberID=e.BillNumberId AND subcontractindex.BillType=e.BillType AND subcontractindex.RedWord=0
                    LEFT JOIN Bas_Employee ee
                    ON qcindex.Maker=ee.EID
                    WHERE (@intBillType=828 AND a.BillNumberID=@intBillNumberID AND a.BillID=@intBillID) 
                    
                 ";
            // The WHERE clause matches only when the billType argument is 828, so other bill types
            // return the default result.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@intBillNumberID", billNumberID);
                param.Add("@intBillType", billType);
                param.Add("@intBillID", billID);
                // Only the first row is read; several rows are possible when more than one
                // non-reversed receive row refers to the same QC bill row.
                var model = db.SelectFirstRow(sql, param);
                if (model != null)
                {
                    //入库单的质检报告可能有多条记录
                    subcontractQCBillNumberID = model.GetValue<long>("subcontractqcbillnumberid", 0);
                    subcontractSendBillNumberID = model.GetValue<long>("subcontractsendbillnumberid", 0);
                    subcontractTaskBillNumberID = model.GetValue<long>("subcontracttaskbillnumberid", 0);
                    // The SQL gives -1 when no non-reversed receive row exists for the QC bill, so
                    // -1 means "not received yet".
                    subcontractReceiveBillNumberID = model.GetValue<long>("subcontractreceivebillnumberid", 0);
                    subcontractQCBillCode = model.GetValue<string>("subcontractqcbillcode", string.Empty);
                    subcontractSendBillCode = model.GetValue<string>("subcontractsendbillcode", string.Empty);
                    subcontractTaskBillCode = model.GetValue<string>("subcontracttaskbillcode", string.Empty);
                    subcontractReceiveBillCode = model.GetValue<string>("subcontractreceivebillcode", string.Empty);
                    // The QC items id and the from-bill fields come from the QC items row itself,
                    // so FromBillNumberID here is the QC bill number and not a receive bill.
                    subcontractQCItemsBillNumberID = model.GetValue<long>("subcontractqcitemsbillnumberid", -1);
                    resultDto.SubcontractQCBillNumberID = subcontractQCBillNumberID;
                    resultDto.SubcontractSendBillNumberID = subcontractSendBillNumberID;
                    resultDto.SubcontractTaskBillNumberID = subcontractTaskBillNumberID;
                    resultDto.SubcontractReceiveBillNumberID = subcontractReceiveBillNumberID;
                    resultDto.SubcontractQCBillCode = subcontractQCBillCode;
                    resultDto.SubcontractSendBillCode = subcontractSendBillCode;
                    resultDto.SubcontractReceiveBillCode = subcontractReceiveBillCode;
                    resultDto.SubcontractTaskBillCode = subcontractTaskBillCode;
                    resultDto.SubcontractQCItemsBillNumberID = subcontractQCItemsBillNumberID;
                    // FromBillType is the QC items row's own bill type, and FromBillID is its
                    // BillID.
                    resultDto.FromBillNumberID = model.GetValue<long>("frombillnumberid", 0);
                    resultDto.FromBillType = model.GetValue<int>("frombilltype", 0);
                    resultDto.FromBillID = model.GetValue<long>("frombillid", 0);
                    resultDto.PFullName = model.GetValue<string>("pfullname", string.Empty);
                    resultDto.PUserCode = model.GetValue<string>("pusercode", string.Empty);
                    resultDto.IFullName = model.GetValue<string>("ifullname", string.Empty);
                    resultDto.GoodsNumber = model.GetValue<string>("goodsnumber", string.Empty);
                    resultDto.ProduceDate = model.GetValue<string>("producedate", string.Empty);
                    resultDto.ValidDate = model.GetValue<string>("validdate", string.Empty);
                    resultDto.Maker = model.GetValue<int>("maker", 0);
                    resultDto.MakerName = model.GetValue<string>("makername", string.Empty);
                    // PID appears twice in the select list with the same ISNULL fallback of 0; the
                    // reader takes the pid column.
                    resultDto.PID = model.GetValue<int>("pid",0);
                    resultDto.BillNumberID = model.GetValue<long>("billnumberid", 0);
                    resultDto.BillType = model.GetValue<int>("billtype", 0);
                }
            }
            return resultDto;
        }

        /// <summary>
        /// 删除质检报告
        /// </summary>
        [WebMethod]
        public void DelQcItemsBill(long fromBillNumberID, int fromBillType, long fromBillID)
        {
            // The batch first clears IsExistsQCItems on the receive product row that has a QC
            // items bill, then deletes the log, attachment, attachment-log, print and user-defined
            // rows of the type 830 header generated from that row. It deletes the QC items rows
            // and the header last, because every EXISTS lookup above finds its rows through that
            // header. Every statement except the first UPDATE also requires the from-bill type to
            // be 804, so other types only clear the flag.
            var sql = @"

                UPDATE a
                SET IsExistsQCItems=0
                FROM Bill_SubcontractReceiveBill_Product a
                INNER JOIN Bill_SubcontractQCItemsBill b
                ON b.FromBillNumberID=a.BillNumberID AND b.FromBillType=a.BillType AND b.FromBillID=a.ID
                WHERE a.BillNumberID=@intFromBillNumberID AND a.BillType=@intFromBillType AND a.ID=@intFromBillID
                
                DELETE Bill_OperateLog
                WHERE BillType=830
                AND @intFromBillType=804
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SubcontractPQIndex b
	                WHERE Bill_OperateLog.BillNumberID=b.BillNumberID AND Bill_OperateLog.BillType=b.BillType
	                AND b.BillType=830 AND b.FromBillType=804 AND @intFromBillType=804 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )

                --只有采购入库生成的质检报告才有附件，才需要删除
                DELETE Bill_AttachFiles
                WHERE BillType=830
                AND @intFromBillType=804
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SubcontractPQIndex b
	                WHERE Bill_AttachFiles.BillNumberID=b.BillNumberID AND Bill_AttachFiles.BillType=b.BillType
	                AND b.BillType=830 AND b.FromBillType=804 AND @intFromBillType=804 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )



                DELETE Bill_AttachFiles_Log
                WHERE BillType=830
                AND @intFromBillType=804
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SubcontractPQIndex b
	                WHERE Bill_AttachFiles_Log.BillNumberID=b.BillNumberID AND Bill_AttachFiles_Log.BillType=b.BillType
	                AND b.BillType=830 AND b.FromBillType=804 AND @intFromBillType=804 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )


                DELETE Bill_PrintRecord
                WHERE BillType=830
                AND @intFromBillType=804
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SubcontractPQIndex b
	                WHERE Bill_PrintRecord.BillNumberID=b.BillNumberID AND Bill_PrintRecord.BillType=b.BillType
	                AND b.BillType=830 AND b.FromBillType=804 AND @intFromBillType=804 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )
                
                --只能删除采购入库单生成的质检报告自定义（因为质检单生成的质检报告没有表头自定义）
                DELETE Bill_SubcontractPQIndex_UserDefine
                WHERE  BillType=830 
                AND @intFromBillType=804
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SubcontractPQIndex b
	                WHERE Bill_SubcontractPQIndex_UserDefine.BillNumberID=b.BillNumberID AND Bill_SubcontractPQIndex_UserDefine.BillType=b.BillType
	                AND b.BillType=830 AND b.FromBillType=804 AND @intFromBillType=804 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )
                

                --删除采购入库单生成的质检报告明细自定义
                DELETE Bill_SubcontractQCBill_UserDefine
                WHERE BillType=830
                AND @intFromBillType=804
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SubcontractPQIndex b
	                WHERE Bill_SubcontractQCBill_UserDefine.BillNumberID=b.BillNumberID AND Bill_SubcontractQCBill_UserDefine.BillType=b.BillType
	                AND b.BillType=830 AND b.FromBillType=804 AND b.FromBillType=@intFromBillType AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )
                
                


                --删除采购入库单生成的质检报告
                Delete  Bill_SubcontractQCItemsBill
                WHERE @intFromBillType=804 AND FromBillNumberID=@intFromBillNumberID AND FromBillType=@intFromBillType AND FromBillID=@intFromBillID AND BillType=830

               

                --删除采购入库单生成的质检报告表头
                Delete  Bill_SubcontractPQIndex
                WHERE  BillType=830 AND FromBillType=804 AND FromBillType=@intFromBillType AND  FromBillNumberID=@intFromBillNumberID AND FromBillID=@intFromBillID

                
                 ";
            // All statements are sent as one batch through a single Execute call.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@intFromBillNumberID", fromBillNumberID);
                param.Add("@intFromBillType", fromBillType);
                // The three from-bill values identify one receive product row; they are matched
                // against the QC header's FromBillNumberID, FromBillType and FromBillID.
                param.Add("@intFromBillID", fromBillID);
                db.Execute(sql, param);
            }
        }

        /// <summary>
        /// 关联单据信息DTO
        /// </summary>
        [Serializable]
        public class ResultDto : IModel, IDto
        {

            /// <summary>
            /// Fields start at 0 or an empty string, which is what the page receives when a lookup
            /// finds no row; BillNumberID alone starts at -1.
            /// </summary>
            public int BillType = 0;

            /// <summary>
            /// GetRelativeBillInfoFromQCBillNumberID sets this to -1 when no non-reversed receive
            /// row exists; otherwise it stays 0 unless a row is found.
            /// </summary>
            public long SubcontractReceiveBillNumberID = 0;

            /// <summary>
            /// Both lookups set this to -1 when the row has no QC items bill, while the default 0
            /// means no row was found at all.
            /// </summary>
            public long SubcontractQCItemsBillNumberID = 0;

            public long SubcontractQCBillNumberID = 0;

            public long SubcontractSendBillNumberID = 0;

            public long SubcontractTaskBillNumberID = 0;

            public int SubcontractQCBillType = 0;

            public int SubcontractSendType = 0;

            public int SubcontractTaskBillType = 0;

            public int PID = 0;

            public int Maker = 0;
            
            /// <summary>
            /// The source link of the row that was looked up: the receive row's source in
            /// GetRelativeBillInfo, and the QC items row itself in the QC lookup.
            /// </summary>
            public long FromBillNumberID = 0;

            public int FromBillType = 0;

            public long FromBillID = 0;




            /// <summary>
            /// 单号
            /// </summary> 
            public long BillNumberID = -1;
            public string SubcontractReceiveBillCode = string.Empty;
            public string SubcontractQCBillCode = string.Empty;
            public string SubcontractSendBillCode = string.Empty;
            public string SubcontractTaskBillCode = string.Empty;
           
            public string PFullName = string.Empty;
            public string PUserCode = string.Empty;
            public string IFullName = string.Empty;
            public string GoodsNumber = string.Empty;
            /// <summary>
            /// The dates are carried as strings just as the SQL returns them, with an empty string
            /// when the order row is missing.
            /// </summary>
            public string ProduceDate = string.Empty;
            public string ValidDate = string.Empty;
            /// <summary>
            /// Filled from the employee joined on the QC header's Maker, and empty when no employee
            /// matches.
            /// </summary>
            public string MakerName = string.Empty;
            
        }
    }
}
