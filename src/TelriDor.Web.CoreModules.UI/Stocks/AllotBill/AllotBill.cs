/*
 * Serves the transfer-bill page: a page controller fills the page Context with either a blank or a
 * loaded bill, plus many display and edit flags derived from user configuration. It then answers
 * AJAX web methods, nearly all of which hand the request straight to the bill app service or the
 * shared public app service. The constructor must resolve and bind those services before
 * Initialize or any web method uses them. A limit validator maps each page power item to a
 * LimitSetting right for the page and for methods marked with MethodAuthority, and it publishes
 * the same rights to the page. An empty params class carries the shared bill page parameters.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using SessionManager = TelriDor.Web.SessionManager;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.UI.Stocks.AllotBill {
    /// <summary>
    /// 调拨单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(AllotBillLimitValidator), AllotBillPagePowerItem.SeePage)]
    public class AllotBill : BillBaseController<AllotBillPageParams>, IBillPages, IGridConfigColumns {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes => BillType.ALLOT_VCHTYPE;
        /// <summary>
        /// 调拨单
        /// </summary>
        public IAllotBillAppService AllotBillAppService { get; }
        /// <summary>
        /// 调拨单
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        /// <summary>
        /// 调拨单
        /// </summary>
        public AllotBill() {
            // The service is bound to this page's bill type right after it is resolved, so every
            // later call through AllotBillAppService, including LoadBill during Initialize, uses
            // an instance already bound to ALLOT_VCHTYPE.
            AllotBillAppService = Resolve<IAllotBillAppService>();
            AllotBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 参数初始化
        /// </summary>
        public override void Initialize() {
            // The base setup runs first, before pageParams is read by the branches below.
            base.Initialize();
            // Null parameters and a BillNumberId of zero or less both produce a new blank bill,
            // and only a positive id loads a saved one; BillTypes is ALLOT_VCHTYPE, so the two
            // NewBill calls are the same request.
            if (pageParams == null) {
                Context["Bill"] = PublicAppService.NewBill(BillType.ALLOT_VCHTYPE);
            }
            else if (pageParams.BillNumberId > 0) {
                long billnumberId = pageParams.BillNumberId;
                // Goes through this class's own LoadBill web method, which forwards to the bill
                // app service, so the page and the client load bills the same way.
                var bill = LoadBill(billnumberId);
                Context["Bill"] = bill;
            }
            else {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            // Only IsShow equal to 1 selects MyFlexBlock with isshow false; any other value, or
            // missing parameters, gives MyFlexBlock2 with isshow true.
            if (pageParams != null && pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;

            }
            else {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            // 用于关联代码查询条目的查询条件
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)BillTypes);

            Context["GridReadOnly"] = false;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            var priceNameSetUtils = Resolve<PriceNameSetUtils>();
            //价格体系
            Context["PrePrices"] = priceNameSetUtils.GetSalePriceTypeList(2);
            // 最晚上架期限
            Context["ShowStockInDeadline"] = UserConfigSetting.UseOnShelves;
            // 最晚出库期限
            Context["ShowWareHouseOutDay"] = UserConfigSetting.UsePickGoods;
            //调入价
            Context["PriceVisible"] = (UserConfigSetting.IfUsePAllotCostPrice != "1") ? true : false;
            //成本价
            Context["CostPriceVisible"] = (UserConfigSetting.IfUsePAllotCostPrice == "1" && LimitSetting.LIMIT_CHECKCOSTPRICE) ? true : false;
            //调入额
            Context["TotalVisible"] = (UserConfigSetting.IfUsePAllotCostPrice != "1") ? true : false;
            //成本额
            Context["CostTotalVisible"] = (UserConfigSetting.IfUsePAllotCostPrice == "1" && LimitSetting.LIMIT_CHECKCOSTPRICE) ? true : false;
            //虚仓库存
            Context["IsVirtualStockQtyVisible"] = (UserConfigSetting.PtypeVirtualStock);
            //账面库存
            Context["IsAccountQtyVisible"] = (UserConfigSetting.PtypeAccountqty);
            //辅助单位
            Context["ShowGridMUnitCode"] = (UserConfigSetting.DoubleUnit);
            //自定义栏目
            Context["ShowBillCustom"] = false;
            //明细行备注
            Context["ShowGridComment"] = true;
            // 配送
            Context["IsUserTransport"] = UserConfigSetting.UseTransport;//是否启用配送

            // Only in mode "2" is the default price choice derived from SetPriceName + 1; every
            // other mode uses the fixed value 1.
            Context["DefaultSelectValue"] = UserConfigSetting.IfUsePAllotCostPrice == "2" ? UserConfigSetting.SetPriceName + 1 : 1;

            string ifUsePAllotCostPrice = UserConfigSetting.IfUsePAllotCostPrice;
            // IfUsePAllotCostPrice selects one of three modes, "1", "2", or anything else (null
            // and empty included), and each branch sets the full group of price-related flags so
            // no flag keeps a stale value.
            if (ifUsePAllotCostPrice == "1") {
                // 调拨价设置为调出成本价的情况
                Context["UseCostPrice"] = true;
                // In mode "1", price and total cannot be edited on the grid, and the price-type
                // selector is hidden.
                Context["PriceReadOnly"] = true;
                Context["TotalReadOnly"] = true;
                Context["PriceTypeVisible"] = false;
                Context["CaclPriceVisible"] = false;
                Context["IfUsePrice"] = true;
            }
            else if (ifUsePAllotCostPrice == "2") {
                // 调拨价设置为自定义价格体系的情况
                Context["UseCostPrice"] = false;
                // Mode "2" is the only mode where price and total are editable and the price-type
                // selector is shown.
                Context["PriceReadOnly"] = false;
                Context["TotalReadOnly"] = false;
                Context["PriceTypeVisible"] = true;
                Context["CaclPriceVisible"] = false;
                Context["IfUsePrice"] = true;
            }
            else {
                // 未设置启用调拨价
                Context["UseCostPrice"] = false;
                // The fallback mode keeps price fields read-only and also hides them, overriding
                // the visibility values set earlier in this method.
                Context["PriceReadOnly"] = true;
                Context["TotalReadOnly"] = true;
                Context["PriceVisible"] = false;
                Context["TotalVisible"] = false;
                Context["PriceTypeVisible"] = false;
                Context["CaclPriceVisible"] = false;
                Context["IfUsePrice"] = false;
            }
            Context["Costing"] = UserConfigSetting.Costing;
            // Changing the employee is offered only when BillEditEmployee is on and the user is
            // not an administrator; an administrator always gets false here.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            // Goods number, production date and valid date each need their own user setting and a
            // true result from AllowDateGoodsnumberCosting; that service method is called once for
            // each of the three flags.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            // The multi-warehouse setting is looked up with the numeric bill type converted to a
            // string as the key, and only a stored value of exactly 1 turns it on.
            Context["IfUseMulKtype"] = (MulStockSetting.Setting.GetValue<int>(((int)BillTypes).ToString()) == 1) ? true : false;
            Context["IfUsePAssistantUnit"] = (UserConfigSetting.DoubleUnit && UserConfigSetting.IfUsePAssistantUnit) ? true : false;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IfUseSerial"] = ApplicationSetting.CheckCanSerial();
            // Reads back the IsAccountQtyVisible value stored earlier in Context, so that
            // assignment has to stay above this line; both double units and account quantity must
            // be on.
            Context["IsUnitAccoutQtyVisible"] = (UserConfigSetting.DoubleUnit && Convert.ToBoolean(Context["IsAccountQtyVisible"])) ? true : false;
            Context["QueryAtypeVisible"] = true;
            Context["RedWord"] = "";
            //序列号打印下拉框
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            Context["SerialPrintVisible"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            // The raw mode string is sent to the client as well as the flags derived from it
            // above.
            Context["IfUsePAllotCostprice"] = UserConfigSetting.IfUsePAllotCostPrice;
            Context["IsPass"] = false;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["IfUseAllotAccept"] = UserConfigSetting.UseGoodsAllotIntranAndCheck;
        }

        /// <summary>
        /// 调拨单审核
        /// </summary>
        /// <param name="buyBill">The buy bill.</param>
        /// <returns>BillResultOutput.</returns>
        [WebMethod]
        public BillResultOutput Auditing(AllotBillInput buyBill) {
            // The call depends on the resolved bill service also implementing the auditing
            // interface for AllotBillInput. Unlike Save and Pass, a ValidationException is not
            // turned into a result here.
            return (AllotBillAppService as IBillAuditingAppService<AllotBillInput>).Auditing(buyBill);
        }
        /// <summary>
        /// 调拨单
        /// </summary>
        /// <param name="allotBill">The buy bill.</param>
        [WebMethod]
        [MethodAuthority(AllotBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(AllotBillInput allotBill) {
            try {
                // The SaveDraft authority is checked by the validator below: saving a bill whose
                // number id is positive needs the modify right, and saving a new one needs the
                // create right.
                return (AllotBillAppService as ISaveBillCoreAppProvider<AllotBillInput>).Save(allotBill);
            }
            catch (ValidationException ex) {
                // The errors of every failed object are flattened into one list, so two objects
                // with two errors and one error become a result carrying three errors.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        /// <summary>
        /// 撤销单据审核app服务
        /// </summary>
        /// <param name="allotBill">The allot bill.</param>
        /// <returns>ResultOutput.</returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(AllotBillInput allotBill) {
            // The bill id and type come from the client input, but EID is taken from the session
            // rather than the request.
            RevokeAuditParams request = new RevokeAuditParams();
            request.BillnumberID = allotBill.BillNumberId;
            request.BillType = allotBill.BillType;
            request.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(request);
        }

        /// <summary>
        /// 判断单据有审核记录
        /// </summary>
        [WebMethod]
        public bool IsContainAudit(AllotBillInput allotBill) {
            // Builds the same parameter object as RevokeAuditBill but leaves EID unset, because
            // only the id and bill type are passed for this check.
            var request = new RevokeAuditParams();
            request.BillnumberID = allotBill.BillNumberId;
            request.BillType = allotBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(request);
        }

        /// <summary>
        /// 调拨单审核
        /// </summary>
        /// <param name="saleBill">The sale bill.</param>
        /// <returns>BillResultOutput.</returns>
        [WebMethod]
        [MethodAuthority(AllotBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(AllotBillInput saleBill) {
            try {
                // Follows the same pattern as Save through the pass interface, and the Pass
                // authority is checked by the validator before this runs.
                return (AllotBillAppService as IPassBillCoreAppProvider<AllotBillInput>).Pass(saleBill);
            }
            catch (ValidationException ex) {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        /// <summary>
        /// 加载单据详情
        /// </summary>
        /// <param name="billnumberId">The billnumber identifier.</param>
        /// <returns>AllotBillOutput.</returns>
        [WebMethod]
        public AllotBillOutput LoadBill(long billnumberId) {
            // Also used by Initialize, so page load and client reload return the same output
            // shape.
            return AllotBillAppService.LoadBill(billnumberId);
        }
        /// <summary>
        /// Loads the allot apply bill.
        /// </summary>
        /// <param name="billnumberId">The billnumber identifier.</param>
        /// <param name="OrderIds">The order ids.</param>
        /// <returns>AllotBillOutput.</returns>
        /// <remarks>查询调拨申请单详情</remarks>
        [WebMethod]
        public AllotBillOutput LoadAllotApplyBill(long billnumberId, List<int> OrderIds) {
            return AllotBillAppService.LoadAllotApplyBill(billnumberId, OrderIds);
        }
        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="refreshparams">The refreshparams.</param>
        /// <returns>BillHeaderDto.</returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams) {
            // Builds a fresh bill header seeded from the header the client sends after saving, so
            // the next bill can start from the previous values.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }
        /// <summary>
        /// 获取单据号码
        /// </summary>
        /// <param name="bill">The bill.</param>
        /// <returns>System.String.</returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill) {
            return PublicAppService.GetBillCode(bill);
        }
        /// <summary>
        /// 打印提示
        /// </summary>
        /// <param name="billtype">The billtype.</param>
        /// <param name="draft">The draft.</param>
        /// <returns>bool.</returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft) {
            // The draft flag is inverted into sysv: draft 1 gives 0, and any other value, such as
            // 0 or 2, gives 1.
            int sysv = 0;
            if (draft == 1) {
                sysv = 0;
            }
            else {
                sysv = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, sysv);
        }
        /// <summary>
        /// 商品选定后获取明细数据
        /// </summary>
        /// <param name="inSearchPType">The in search p type.</param>
        /// <returns>List&lt;OutSearchPTypeDto&gt;.</returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType) {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        //查询是否促销数据
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }
        /// <summary>
        /// 新增单据时，预取指定商品附加数据，用于减少AJAX请求次数，加速用户操作。
        /// </summary>
        /// <param name="dto">The dto.</param>
        /// <param name="param">The param.</param>
        /// <returns>List&lt;OutPtypeStockCargoAccountDto&gt;.</returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }
        /// <summary>
        /// 获取指定商品的库存数量下限和总数。
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <param name="kid">仓库ID</param>
        /// <param name="itemid">默认货位ID，传入-1表示获取仓库总数，传入其它值则获取指定货位的数据</param>
        /// <param name="billtype"></param>
        /// <returns>CargoStockDto.</returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE) {
            // When the client omits billtype, NOT_VCHTYPE is sent to the service rather than this
            // page's bill type.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }
        /// <summary>
        /// 同时获取多个仓库商品库存下限和总数量
        /// </summary>
        /// <param name="dtos">The dtos.</param>
        /// <returns>List&lt;OutBatchGetGoodsOnlyCargoDto&gt;.</returns>
        [WebMethod]
        public List<OutBatchGetGoodsOnlyCargoDto> BatchGetGoodsOnlyCargo(List<BatchGetGoodsOnlyCargoDto> dtos) {
            return PublicAppService.BatchGetGoodsOnlyCargo(dtos);
        }
        /// <summary>
        /// 指定商品仓库的数量
        /// </summary>
        /// <param name="ptypeList">The ptype list.</param>
        /// <returns>List&lt;PtypeStockDto&gt;.</returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList) {
            // Combines real and virtual stock in one call, with the service's second argument
            // fixed at false; the next two methods fetch each quantity on its own.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList) {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList) {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }

        /// <summary>
        /// 获取商品序列号序列号备注网格数据
        /// </summary>
        /// <param name="param">商品序列备注传入参数</param>
        /// <returns>List&lt;GoodsNumberDto&gt;.</returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param) {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }
        /// <summary>
        /// 获得单据头部自定义数据
        /// </summary>
        /// <param name="billtype">The billtype.</param>
        /// <returns>List&lt;BillHeaderDiyDto&gt;.</returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype) {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }
        /// <summary>
        /// 选择基础信息填充单据信息
        /// </summary>
        /// <param name="typeid">The typeid.</param>
        /// <param name="type">The type.</param>
        /// <returns>System.Object.</returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type) {
            return PublicAppService.GetBaseData(typeid, type);
        }
        /// <summary>
        /// Gets the ptype price.销售价
        /// </summary>
        /// <param name="queryParam">The query parameter.</param>
        /// <returns>PtypePriceDto.</returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam) {
            return PublicAppService.GetPtypePrice(queryParam);
        }
        /// <summary>
        /// 获得商品主副单位信息
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <returns>PtypeUnitsDto.</returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid) {
            // The bill type is fixed to ALLOT_VCHTYPE here, so callers cannot ask for unit info
            // for another bill type.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.ALLOT_VCHTYPE);
        }
        /// <summary>
        /// 获得序列号信息
        /// </summary>
        /// <param name="serialParam">The serial parameter.</param>
        /// <returns>List&lt;SerialDto&gt;.</returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam) {
            return PublicAppService.GetSerialInfos(serialParam);
        }
        /// <summary>
        /// 获得成本价
        /// </summary>
        /// <returns>decimal.</returns>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty) {
            // Cost price is asked for one product, warehouse and quantity at a time;
            // BatchGetCostPrice below does the same for a list in one request.
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }
        [WebMethod]
        public List<OutBatchGetCostPriceDto> BatchGetCostPrice(List<BatchGetCostPriceDto> dtos) {
            return PublicAppService.BatchGetCostPrice(dtos);
        }

        /// <summary>
        /// 根据商品ID和单位ID获得其基本信息
        /// </summary>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid) {
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }
        /// <summary>
        /// 获得商品代码和简码
        /// </summary>
        /// <param name="inputCode">The input code.</param>
        /// <returns>List&lt;PtypeCodeDto&gt;.</returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode) {
            return PublicAppService.GetPTypeCode(inputCode);
        }
        /// <summary>
        /// 条码查询商品序列号产地查询
        /// </summary>
        /// <param name="serialin">The serialin.</param>
        /// <returns>List&lt;SerialPtypeDto&gt;.</returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin) {
            return PublicAppService.GetSerialPtypeData(serialin);
        }
        /// <summary>
        /// 装卸货信息
        /// </summary>
        /// <param name="billAssist">The bill assist.</param>
        /// <returns>BillAssist.</returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist) {
            return PublicAppService.GetBillAssist(billAssist);
        }
        /// <summary>
        /// 取仓库执行的默认货位
        /// </summary>
        /// <param name="kid">The kid.</param>
        /// <returns>CargoStockDto.</returns>
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid) {
            // Queries the cargo table directly with a bound @kid parameter instead of going
            // through a service; the query has no ORDER BY, so if several rows are marked default,
            // which one comes first is not fixed.
            string sql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";

            // A connection is created for each call and disposed by the using block;
            // FirstOrDefault returns null when the warehouse has no default cargo space.
            using (var connection = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                return connection.Query<CargoStockDto>(sql, new { kid = kid }).FirstOrDefault();
            }

        }

        /// <summary>
        /// 获取表格列配置
        /// </summary>
        /// <param name="configParams">表格列配置参数</param>
        /// <returns>表格列配置集合</returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams) {
            var result = new FxGridColumnsConfigCollection();
            // Each row is read by position: column 0 is the column alias and column 1 is the
            // visibility code.
            var dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            bool showVirtualstockqty = UserConfigSetting.PtypeVirtualStock;

            // Only these aliases can be hidden or made read-only; rows for any other alias are
            // ignored.
            List<string> hideLst = "mqty,qty,conversionrelationship,floatunitrate,floatunit,floatqty,price,total,remarks,accountqty,virtualstockqty".Split(',').ToList();
            if (dt != null) {
                for (var i = 0; i < dt.Rows.Count; i++) {
                    string itemalias = dt.Rows[i][0].ToString();
                    string itemvisible = dt.Rows[i][1].ToString();
                    // Rows with an empty code are skipped, and any other code must be numeric for
                    // the Convert.ToInt32 below.
                    if (string.IsNullOrEmpty(itemvisible))
                        continue;
                    int itemVal = Convert.ToInt32(itemvisible);
                    if (hideLst.Contains(itemalias)) {
                        // Code 1 hides the column and code 2 makes it read-only; any other number
                        // adds nothing. For example, a row ("price", "2") adds price as ReadOnly
                        // with Hidden as the second status.
                        if (itemVal == 1) {
                            // 隐藏
                            result.Add(itemalias, DatafieldStatus.Hidden, DatafieldStatus.Hidden);
                        }
                        else if (itemVal == 2) {
                            // 只读
                            result.Add(itemalias, DatafieldStatus.ReadOnly, DatafieldStatus.Hidden);
                        }
                    }
                }
            }
            else {
                // The virtual-stock user setting is applied only when no rights table comes back;
                // when a table exists, virtualstockqty follows that table alone.
                if (!showVirtualstockqty)
                    result.AddVisible("virtualstockqty", false);
            }
            return result;
        }

        /// <summary>
        /// 获取新单据信息
        /// </summary>
        /// <param name="param">新增参数</param>
        /// <returns>BillHeaderDto.</returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param) {
            // The IsIni flag (false when the key is missing) is set on the shared service instance
            // before NewBill, so that call runs with this request's value.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }
        /// <summary>
        /// 获取上一张和下一张单据信息（单号查询)
        /// </summary>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param) {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false; the service
            // decides the direction from falg.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 加载单据详情
        /// </summary>
        /// <param name="dto">查询参数</param>
        /// <returns></returns>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            // Forwards the query unchanged; this page adds no filtering.
            return PublicAppService.LoadOtherBillDetails(dto);
        }
    }


    /// <summary>
    /// 调拨单 权限参数验证器
    /// </summary>
    public class AllotBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings {
        /// <summary>
        /// Invokes the specified source.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>System.Boolean.</returns>
        public bool Invoke(ILimitData data) {
            // Maps the requested power item to one right; SeePage is the only item that also looks
            // at the page parameters.
            var item = (AllotBillPagePowerItem)data.LimitEnum;
            if (item == AllotBillPagePowerItem.SeePage) {
                var pageParams = data.PageParams as AllotBillPageParams;
                // Page visits are checked with the bill type, the requested bill number and the
                // create, load and view rights together, so viewing a saved bill and opening a new
                // one can be allowed differently.
                return IsVisit((int)BillType.ALLOT_VCHTYPE, pageParams.BillNumberId, "Bill_StockIndex",
                    LimitSetting.LIMIT_ALLOT_BILL,
                    LimitSetting.LIMIT_ALLOT_LOAD,
                    LimitSetting.LIMIT_ALLOT_VIEW);
            }
            else if (item == AllotBillPagePowerItem.SaveDraft) {
                // A positive bill number id means an existing bill and needs the modify right;
                // zero or a negative id means a new bill and needs the create right.
                if (getBillNumberID(data) > 0) {
                    return LimitSetting.LIMIT_ALLOT_MODIFY;
                }
                else {
                    return LimitSetting.LIMIT_ALLOT_BILL;
                }
            }
            else if (item == AllotBillPagePowerItem.Modify) {
                return LimitSetting.LIMIT_ALLOT_MODIFY;
            }
            else if (item == AllotBillPagePowerItem.Pass) {
                return LimitSetting.LIMIT_ALLOT_PASS;
            }
            else if (item == AllotBillPagePowerItem.Load) {
                return LimitSetting.LIMIT_ALLOT_LOAD;
            }
            else if (item == AllotBillPagePowerItem.Delete) {
                return LimitSetting.LIMIT_ALLOT_DELETE;
            }
            else if (item == AllotBillPagePowerItem.Print) {
                return LimitSetting.LIMIT_ALLOT_PRINT;
            }
            else if (item == AllotBillPagePowerItem.Import) {
                return LimitSetting.LIMIT_ALLOT_IMPORT;
            }
            else if (item == AllotBillPagePowerItem.Export) {
                return LimitSetting.LIMIT_ALLOT_EXPORT;
            }
            // Any power item not listed above, such as a future enum value, is allowed.
            return true;
        }
        /// <summary>
        /// 权限列表导入
        /// </summary>
        /// <returns>BinderLimitList.</returns>
        public BinderLimitList DataBind(IPageController controller) {
            // Publishes the page's nine allot rights under fixed LimitSetting_ keys.
            BinderLimitList limitList = new BinderLimitList();
            //限制权限导入
            limitList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_ALLOT_BILL);
            limitList.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_ALLOT_PASS);
            limitList.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_ALLOT_LOAD);
            limitList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_ALLOT_PRINT);
            limitList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_ALLOT_EXPORT);
            limitList.AddItems("LimitSetting_IMPORT", LimitSetting.LIMIT_ALLOT_IMPORT);
            limitList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_ALLOT_MODIFY);
            limitList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_ALLOT_VIEW);
            limitList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_ALLOT_DELETE);
            return limitList;
        }
    }


    /// <summary>
    /// 调拨单 页面参数
    /// </summary>
    public class AllotBillPageParams : BillPageBaseParams {

    }
}
