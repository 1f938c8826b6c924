/*
 * Serves the page for allot price adjustment bills (调拨调价单). When the page loads, the
 * AllotPriceBill controller fills the page Context with the bill and many display and feature
 * switches. After that it answers the page's web methods: bill work such as save, pass, audit and
 * load goes to IAllotPriceBillAppService, and shared lookups such as stock, units, serials,
 * batches and prices go to IPublicAppService. A few methods query the database directly through a
 * context from IDbContextFactory. AllotPriceBillLimitValidator, named in the controller's
 * AuthorityProvider attribute, maps each page power item to a LimitSetting right and binds those
 * rights for the page.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Stocks.AllotPriceBill
{
    /// <summary>
    /// 调拨调价单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(AllotPriceBillLimitValidator), AllotPriceBillPagePowerItem.SeePage)]
    public class AllotPriceBill : BillBaseController<AllotPriceBillPageParams>, IBillPages, IGridConfigColumns
    {
        #region 页面属性

        /***************************相关属性*******************************************/
        /// <summary>
        /// 该页面为调拨调价单的操作界面，所以下面BillType只能为一个值；
        /// </summary>
        public BillType BillTypes
        {
            // The page handles only this bill type, and every call below that needs a bill type
            // gets this one value, whether through BillTypes or by naming the constant directly.
            get { return BillType.PRICE_ALLOT_VCHTYPE; }
        }

        /// <summary>
        /// 调拨调价单业务Service，直接写属性；
        /// </summary>
        public IAllotPriceBillAppService AllotPriceBillAppService { get; }

        /// <summary>
        /// 通用的公用Service；
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        #endregion 页面属性

        #region 页面方法

        /// <summary>
        /// 构造函数；通用实现方式就是这样实现；
        /// </summary>
        public AllotPriceBill()
        {
            //初始化
            AllotPriceBillAppService = this.Resolve<IAllotPriceBillAppService>();  //操作实现类
            // Bind must run before any web method uses the service, so the service knows which
            // bill type's header format it is working with; doing it in the constructor guarantees
            // this for every request.
            AllotPriceBillAppService.Bind(BillTypes);                                    //表头格式设置

            // Resolved after the bill service; every method that calls PublicAppService relies on
            // this property, so it is never null once construction succeeds.
            PublicAppService = this.Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 页面加载初始化，此事件具体实现单据相关信息的初始化；
        /// </summary>
        public override void Initialize()
        {
            //隐藏或显示审核区域（审核具体操作和有没有审核权限在此方法中）
            base.Initialize();

            // Three cases choose Context["Bill"]: no page parameters gives a fresh bill, a
            // positive BillNumberId loads that saved bill, and a zero or negative id also gives a
            // fresh bill.
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.PRICE_ALLOT_VCHTYPE);
            }
            else if (pageParams.BillNumberId > 0)
            {
                long BillNumberId = pageParams.BillNumberId;
                // Uses the same LoadBill web method the page can call later, so the first load and
                // later reloads return the same output shape.
                AllotPriceBillOutput outobj = LoadBill(BillNumberId);
                Context["Bill"] = outobj;
            }
            else
            {
                // Reached when parameters exist but BillNumberId is 0 or less, for example when
                // the list page opens a blank bill with display options only.
                Context["Bill"] = PublicAppService.NewBill(this.BillTypes);
            }

            // IsShow equal to 1 switches the page to the MyFlexBlock style and sets isshow to
            // false; any other value, or no parameters at all, gives MyFlexBlock2 with isshow
            // true.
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

            // The grid starts as not read-only in the page Context whatever the loaded bill holds.
            Context["GridReadOnly"] = false;//在单据表体添加以前，始终为不可编辑状态；
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            // MinValue and MaxValue leave the header date query unbounded on both sides.
            Context["StartDate"] = DateTime.MinValue;//表头时间查询的最小值，通用设计，外部进来的参数写到上下文中；从列表页面传递过来的
            Context["EndDate"] = DateTime.MaxValue;//表头时间查询的最大值，通用设计，外部进来的参数写到上下文中；从列表页面传递过来的
            Context["IsPass"] = false;//是否为控制过度调价，只影响供应商中的本单欠款，是否考虑进去的功能，参数没了，以前的调拨调价单存在的，废弃了就行了；

            /******************外部参数设置************************************/
            Context["IsUserTransport"] = UserConfigSetting.UseTransport;//资金录入区中物流开单按钮的显示控制
            // Most of the following keys copy user configuration switches straight into Context so
            // the page script can show or hide columns and buttons.
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;//虚拟库存是否显示，参数
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;//账存数是否显示，参数
            Context["ShowBillCustom"] = false;//审核区是否显示投诉单按钮
            Context["ShowGridComment"] = true;//客户说明
            // The price style and the price info list below are both fetched with the same
            // argument, 21, so the style and the list describe the same price set.
            Context["PriceStyle"] = PublicAppService.GetPriceStyle(21);

            var prices = PublicAppService.GetPriceInfo(21);
            Context["PriceInfo"] = prices;

            // PriceNameSetUtils is resolved on demand rather than held in a property, because it
            // is used only here.
            Context["PrePrices"] = this.Resolve<PriceNameSetUtils>().GetSalePriceTypeList(2);//手动调价价格集 通用除瓶盖价格类型和库位价；
            Context["Costing"] = UserConfigSetting.Costing;//是否启用仓位成本法核算，参数
            // True only when bill-editing of the employee is configured and the current user is
            // not an administrator; an administrator always gets false here.
            Context["IfChangeEmployee"] = (UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin);//是否允许修改单据上的经办人，参数
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;//是否启用商品多单位，参数
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;//是否启用商品多编码，参数
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;//是否启用多仓位，参数
            // Batch number, production date and valid date each need both their user switch and
            // AllowDateGoodsnumberCosting to be true; if either is false the feature is off.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();//是否启用批号，参数
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();//是否启用生产日期，参数
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();//是否启用保质期，参数
            // The multi-warehouse setting is keyed by the bill type's numeric value as a string,
            // and the feature is on only when that stored value is exactly 1.
            Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(((int)BillType.PRICE_ALLOT_VCHTYPE).ToString()) == 1;//是否启用多仓库，参数
            Context["IfUsePAssistantUnit"] = UserConfigSetting.DoubleUnit && UserConfigSetting.IfUsePAssistantUnit;//是否启用副数量，参数
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;//启用自由项，参数
            Context["IfUseSerial"] = ApplicationSetting.CheckCanSerial();//是否启用序列号，参数
            // Reads back IsAccountQtyVisible, which was set a few lines earlier, so that
            // assignment must stay above this one; the unit account quantity shows only when
            // double units are on and account quantity is visible.
            Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit && Convert.ToBoolean(Context["IsAccountQtyVisible"]);//是否显示包装账存数量，参数

            // SerialPrintDto supplies the drop-down items for switching serial number display.
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();//序列号切换下翻列表项，通用类设计；
            Context["SerialPrintVisible"] = true;//浏览器设置选项；
            Context["ShowAuditBillProcess"] = false;//是否启用订货管理流程（是否显示待审核），参数
            Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit;//商品编码中是否显示主单位，参数
            Context["ShowPrintOrder"] = true;//是否允许按打印顺序排序，（单据设置）
            Context["IsPass"] = false;//是否为进价控价考虑本次亏损
            Context["ShowStockInDeadline"] = UserConfigSetting.UseOnShelves;//商品表格截止上架日是否显示，参数
            Context["ShowWareHouseOutDay"] = UserConfigSetting.UsePickGoods;//商品表格缺货日是否显示，参数
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;//LIMIT_BILL_UPLOADFILES权限选项
            // Turns on receiving by the outgoing warehouse for this bill when goods allot intake
            // and check is configured.
            Context["IfUseAllotAccept"] = UserConfigSetting.UseGoodsAllotIntranAndCheck;//E3登入参数设置一调出仓验收启用调拨调价单调出仓接收
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="buyBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(AllotPriceBillInput buyBill)
        {
            // No try/catch here, unlike Save and Pass, so a ValidationException from the service
            // reaches the caller as an exception rather than as a result list.
            return AllotPriceBillAppService.Auditing(buyBill);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="allotBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(AllotPriceBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.保存草稿)]
        public BillResultOutput Save(AllotPriceBillInput allotBill)
        {
            try
            {
                // The service does validation and saving; the page gets its BillResultOutput when
                // saving succeeds.
                return AllotPriceBillAppService.Save(allotBill);
            }
            catch (ValidationException vex)
            {
                // Validation failures become an ordinary result: the errors of every failed object
                // are flattened into one list, so the page shows all messages at once instead of
                // receiving an exception.
                return vex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 过账单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(AllotPriceBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(AllotPriceBillInput saleBill)
        {
            try
            {
                // Passing posts the bill; same error handling as Save, so validation errors come
                // back in the result and other exceptions still propagate.
                return AllotPriceBillAppService.Pass(saleBill);
            }
            catch (ValidationException vex)
            {
                return vex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 取消审核调拨调价单
        /// </summary>
        /// <param name="allotPriceBill">单据</param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(AllotPriceBillInput allotPriceBill)
        {
            // Only the bill id and type are taken from the input; EID comes from the session, so
            // the revoke is recorded against the logged-in user rather than anything the page
            // sends.
            RevokeAuditParams revoke = new RevokeAuditParams();
            revoke.BillnumberID = allotPriceBill.BillNumberId;
            revoke.BillType = allotPriceBill.BillType;
            revoke.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revoke);
        }

        /// <summary>
        /// 判断该单据下游是否有审核数据
        /// </summary>
        /// <param name="allotPriceBill"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(AllotPriceBillInput allotPriceBill)
        {
            // Same parameters as RevokeAuditBill but without EID; the provider only checks whether
            // later bills have audit data, which tells the page whether revoking is allowed.
            RevokeAuditParams revoke = new RevokeAuditParams();
            revoke.BillnumberID = allotPriceBill.BillNumberId;
            revoke.BillType = allotPriceBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(revoke);
        }

        /******************************页面自定义方法****************************************/

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public AllotPriceBillOutput LoadBill(long billnumberId)
        {
            // Also called from Initialize when the page opens with a positive bill id.
            return AllotPriceBillAppService.LoadBill(billnumberId);
        }

        /// <summary>
        /// 加载调拨申请单
        /// </summary>
        [WebMethod]
        public AllotPriceBillOutput LoadAllotApplyBill(long billnumberId, List<int> OrderIds)
        {
            // OrderIds selects which allot application bills to pull in alongside the given bill
            // id.
            return AllotPriceBillAppService.LoadAllotApplyBill(billnumberId, OrderIds);
        }

        /// <summary>
        /// 刷新前端数据；
        /// 此方法的调用时机都是保存成功后才调用，可以参考基类中的SaveComplete方法，可以改写saveComplete方法，切记勿动基类；
        /// 刷新单据单号，单据时间，操作员等信息，按需传递int[需要刷新的功能区域],作为数组如果为空或NULL的话刷新全部区域；
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a new bill header from the saved one, giving the page a fresh number, time
            // and operator to show after a successful save.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 批量取各商品专属仓位信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutBatchGetGoodsOnlyCargoDto> BatchGetGoodsOnlyCargo(List<BatchGetGoodsOnlyCargoDto> dtos)
        {
            // One call covers many goods, so the page avoids one request per row when it looks up
            // each goods item's dedicated cargo space.
            return PublicAppService.BatchGetGoodsOnlyCargo(dtos);
        }

        /// <summary>
        /// 生成编码
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 选择商品后批量获取信息
        /// 账存数量，生产日期，可售限价，批号，二级单位，副单位，分仓库存，随机号，虚拟库存，暂估单价，仓位，仓位账存数量，库位，账面负库存，主数量，最后批发
        /// </summary>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Called once after goods are chosen to fill every detail field for the chosen rows in
            // a single round trip.
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 是否存在促销系统？
        /// </summary>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 计算商品成本及商品库存
        /// </summary>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // The header DTO goes along with the goods list, because cost and stock depend on
            // header values such as the warehouse.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 取商品的专属仓位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 批量拿取可售库存及虚拟库存；
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // The false argument is passed to the shared service alongside the goods list;
            // MultGoodsStocksQTY and MultGoodsVirtualStockQty below are the separate calls for
            // sellable stock alone and virtual stock alone.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        /// 批量拿取可售库存(不含虚拟库存)；
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 批量拿取虚拟库存
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }

        /// <summary>
        /// 取商品的批号数据，在单据界面做批号查询下拉框之用
        /// </summary>
        /// <param name="param">查询参数</param>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 取单据表头自定义信息下拉框相关数据
        /// </summary>
        /// <param name="billtype">单据类型ID</param>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            // The bill type is passed in by the page rather than taken from BillTypes, so the
            // caller decides which bill type's header options are returned.
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 根据单号查询所有信息
        /// </summary>
        /// <param name="typeid">单据编号信息表typeInforId</param>
        /// <param name="type">操作类型(Last,Next)上一张或下一张单据</param>
        [WebMethod]
        public dynamic GetBaseData(int typeid, string type)
        {
            // type selects the neighbour to fetch, Last or Next, relative to typeid.
            return PublicAppService.GetBaseData(typeid, type);
        }
        /// <summary>
        /// 取得商品单位的成本价(公共)
        /// </summary>
        /// <param name="queryParam">查询参数</param>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 批量操作取商品单位的成本价(公共)
        /// </summary>
        [WebMethod]
        public IHashObjectList GetPtypePriceList(string pids, int sid)
        {
            // Both values go to the stored procedure as parameters; pids is one string and is
            // passed as it is.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@pids", pids);
            parameters.Add("@sid", sid);
            // A new database context is created per call and disposed by the using block when the
            // result has been read.
            using(var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The stored procedure returns conversion unit prices as a hash object list for
                // the page to read directly.
                return db.Select("Web_QueryConvertUnitPriceQuery", parameters, null, null, CommandType.StoredProcedure, true);
            }
        }

        /// <summary>
        /// 取商品的计量单位信息
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // The bill type constant is passed so unit information follows this bill type.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.PRICE_ALLOT_VCHTYPE);
        }

        /// <summary>
        /// 取商品的序列号信息
        /// </summary>
        /// <param name="serialParam"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }

        /// <summary>
        /// 取商品成本价
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <param name="Qty"></param>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            // Quantity is passed because the cost price can depend on how much is taken from the
            // warehouse, not only on goods and warehouse.
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        /// <summary>
        /// 取打印提示选项
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="draft">1：保存草稿 其他：过账</param>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the page's draft flag to the service's flag: draft 1 (save draft) sends 0, and
            // any other value, such as 2 for pass, sends 1.
            int Flag = 0;
            if (draft == 1)
            {
                Flag = 0;
            }
            else
            {
                Flag = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, Flag);
        }

        /// <summary>
        /// 取商品的计量单位信息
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
        /// 取编码按最小匹配模式输入商品编码所得到的部分编码结果集
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 序列号窗口查看所看商品的序列号信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// 获取单据辅助值；
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 取仓库的默认仓位
        /// </summary>
        /// <param name="kid"></param>
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            // The warehouse id is a bound parameter, so the query text never changes; IsDefault=1
            // picks the warehouse's default cargo space.
            var sql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Returns the first default cargo space, or the type's default value when the
                // warehouse has none.
                return db.Query<CargoStockDto>(sql, new { kid }).FirstOrDefault();
            }
        }


        /// <summary>
        /// 动态自定义区域（往自定义清单网格中添加列信息）
        ///需要在有权限时设置单元格可用性 增加保存时必填验证
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Builds per-column visibility and edit settings for the goods grid from the current
            // user's grid control rights.
            FxGridColumnsConfigCollection configCollection = new FxGridColumnsConfigCollection();
            var limitColumnDatas = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);//商品网格编辑相关限制
            bool isVirtualstockqtyVisible = UserConfigSetting.PtypeVirtualStock;//虚拟库存是否显示，参数
            // Only these column keys have their visibility and editing driven by the rights table;
            // rows for any other key are ignored.
            var ColumnsNeedEdition = "mqty,msaleprice,conversionrelationship,floatunitrate,floatunit,floatqty,qty,price,total,remarks,accountqty,virtualstockqty".Split(',').ToList();//需要动态化编辑权限于可见性的字段集合
            if (limitColumnDatas != null)
            {
                // Column 0 of each row is the column key and column 1 its control value; rows with
                // an empty value are skipped.
                for (var i = 0; i < limitColumnDatas.Rows.Count; i++)
                {
                    string controlKey = limitColumnDatas.Rows[i][0].ToString(); //dgv控件表中的controlKey
                    var controlValue = limitColumnDatas.Rows[i][1].ToString(); //dgv控件表中的controlValue
                    if (!string.IsNullOrEmpty(controlValue))
                    {
                        // The control value must be an integer string; Convert.ToInt32 throws on
                        // anything else.
                        var numberControlValue = Convert.ToInt32(controlValue);
                        if (ColumnsNeedEdition.Contains(controlKey))
                        {
                            // Value 1 makes the column visible and editable, and value 2 hides it
                            // but keeps it editable; for example, the row (price, 2) hides price.
                            // Any other value adds no entry, so the grid keeps its default for
                            // that column.
                            if (numberControlValue == 1)
                            {
                                configCollection.Add(controlKey, DatafieldStatus.Visible, DatafieldStatus.Editable);
                            }
                            else if (numberControlValue == 2)
                            {
                                configCollection.Add(controlKey, DatafieldStatus.Hidden, DatafieldStatus.Editable);
                            }
                        }
                    }
                }
            }
            else if (!isVirtualstockqtyVisible)
            {
                // The virtual stock switch is applied only when there is no rights table; when a
                // rights table exists, virtualstockqty follows that table alone.
                configCollection.AddVisible("virtualstockqty", false);
            }
            return configCollection;
        }

        /// <summary>
        /// 获得新单据初始数据
        /// </summary>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            //是否期初建档
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 自动取上一张或下一张单据信息
        /// </summary>
        /// <param name="param">billNumberID：本张单据单号；falg：1取下一张信息，2取上一张信息；IsIni：是否期初建档</param>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to defaults: billNumberID -1, falg 1 (next bill) and IsIni
            // false, so an empty parameter set asks for the next bill after no bill.
            var billNumberID = param.GetValue<long>("billNumberID", -1L);
            var falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 动态版本获取联系单数据信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            // Loads details of linked bills for the given request.
            return PublicAppService.LoadOtherBillDetails(dto);
        }
        #endregion
    }

    #region 接口权限扩展

    /// <summary>
    /// 调拨调价单权限协助类
    /// </summary>
    public class AllotPriceBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        /// <summary>
        /// Nothing extra to set up; the base class ValidatorIsVisit supplies IsVisit used below.
        /// </summary>
        public AllotPriceBillLimitValidator() : base()
        {
        }
        public bool Invoke(ILimitData data)
        {
            // Each page power item maps to one answer, checked in order; the first matching branch
            // returns.
            var currentpageLimit = (AllotPriceBillPagePowerItem)data.LimitEnum;
            if (currentpageLimit == AllotPriceBillPagePowerItem.SeePage)
            {
                // Page visibility depends on the bill id as well as the create, load and view
                // rights; IsVisit takes the bill type, the bill id, an index name and those three
                // rights.
                var pageparams = data.PageParams as AllotPriceBillPageParams;
                //1.查看该页面是否有限制,控制单据权限的处理,所有单据页面都要加载权限(public为默认单据权限)
                return IsVisit((int)BillType.PRICE_ALLOT_VCHTYPE,
                                    pageparams.BillNumberId,
                                    "Bill_StockIndex",
                                    LimitSetting.LIMIT_PRICE_ALLOT_BILL,
                                    LimitSetting.LIMIT_PRICE_ALLOT_LOAD,
                                    LimitSetting.LIMIT_PRICE_ALLOT_VIEW,
                                    true);
            }

            if (currentpageLimit == AllotPriceBillPagePowerItem.SaveDraft)
            {
                // Saving a draft of a bill that already has a positive id needs the modify right;
                // a new bill needs only the create right.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_PRICE_ALLOT_MODIFY;
                }
                return LimitSetting.LIMIT_PRICE_ALLOT_BILL;
            }

            // Modify, Pass, Load, Delete, Print and Export each map straight to their own
            // LimitSetting right.
            if (currentpageLimit == AllotPriceBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_PRICE_ALLOT_MODIFY;
            }

            if (currentpageLimit == AllotPriceBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_PRICE_ALLOT_PASS;
            }

            if (currentpageLimit == AllotPriceBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_PRICE_ALLOT_LOAD;
            }

            if (currentpageLimit == AllotPriceBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_PRICE_ALLOT_DELETE;
            }

            if (currentpageLimit == AllotPriceBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_PRICE_ALLOT_PRINT;
            }

            if (currentpageLimit == AllotPriceBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_PRICE_ALLOT_EXPORT;
            }

            // Export has already returned above, so this condition is always true here, and any
            // power item not listed is granted.
            return currentpageLimit != AllotPriceBillPagePowerItem.Export || LimitSetting.LIMIT_PRICE_ALLOT_EXPORT;
        }

        /// <summary>
        /// 绑定权限
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public BinderLimitList DataBind(IPageController controller)
        {
            // Each right is exposed to the page under a fixed key so the page script can enable or
            // disable its buttons; a key name change must be matched in the page.
            var limitList = new BinderLimitList();
            limitList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_PRICE_ALLOT_BILL);
            limitList.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_PRICE_ALLOT_PASS);
            limitList.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_PRICE_ALLOT_LOAD);
            limitList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_PRICE_ALLOT_PRINT);
            limitList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_PRICE_ALLOT_EXPORT);
            limitList.AddItems("LimitSetting_IMPORT", LimitSetting.LIMIT_PRICE_ALLOT_IMPORT);
            limitList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_PRICE_ALLOT_MODIFY);
            limitList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_PRICE_ALLOT_VIEW);
            limitList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_PRICE_ALLOT_DELETE);
            return limitList;
        }
    }

    #endregion
}
