/*
 * Serves the page for the self-made product profit trial-calculation bill. It is a controller
 * whose web methods the page calls to create, load, save, audit and reverse-audit the bill, and to
 * fetch materials, procedures, stock quantities and cost prices. Initialize picks the starting
 * bill from the page parameters and fills Context with display flags taken from user
 * configuration, limit settings and version checks. Save and Audit both go through the bill
 * manager with a mapper built from the input and the fixed bill type. Most other methods forward
 * to the public app service, the profit app service or the bill UI search utility. Material
 * lookups get cost price and price source added afterwards, matched on PID and UID.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.BillPublicService.UIServices.Dtos;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save;
using TelriDor;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using InSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.InSearchPTypeDto;
using OutSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.OutSearchPTypeDto;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeProfit
{
    /// <summary>
    /// 自制品利润试算
    /// </summary>
    [AuthorityProvider(typeof(SelfMadeProfitBillPageLimit), SelfMadeProfitBillPagePowerItem.SeePage)]
    public class SelfMadeProfitBill : BillBaseController<SelfMadeProfitPageParams>, IBillPages, ILimitPageID
    {
        /// <summary>
        /// Resolves the services from the container. The profit service is bound to BillTypes right
        /// after it is resolved, before any web method can call it.
        /// </summary>
        public SelfMadeProfitBill()
        {
            billManager = base.Resolve<ISelfMadeBillManager>();
            this.SelfMadeProfitBillAppService = base.Resolve<ISelfMadeProfitAppService>();
            //要绑定单据类型
            this.SelfMadeProfitBillAppService.Bind(this.BillTypes);
            PublicAppService = base.Resolve<IPublicAppService>();
            billUISearchUtils = new BillUISearchUtil();
        }
        /// <summary>
        /// Created directly rather than resolved. It handles the material and procedure lookups.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;
        /// <summary>
        /// Save and Audit both persist through this manager, so an audit is a save with the audit
        /// fields set.
        /// </summary>
        protected ISelfMadeBillManager billManager;

        /// <summary>
        /// 页面传参
        /// </summary>
        public SelfMadeProfitPageParams PageParams { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes
        {
            // Always SELFMADEPROFIT. Methods that take their own billtype argument, such as
            // ReverseAudit, GetPTypeMaterials and GetPTypeProcedures, use that argument instead of
            // this value.
            get { return BillType.SELFMADEPROFIT; }
        }

        /// <summary>
        /// 自制品利润试算的业务类
        /// </summary>
		public ISelfMadeProfitAppService SelfMadeProfitBillAppService { get; }
               
        /// <summary>
        /// 单据操作服务
        /// </summary>
		public IPublicAppService PublicAppService { get; }

        private BillType billType { get; }

        /// <summary>
        /// 页面打开的时候，必须加载的数据
        /// </summary>
        public override void Initialize()
        {
            // Runs the base initialization before any branch below reads pageParams.
            base.Initialize();
            // Defaults to false. Only the sale-order and BOM branches replace it with the user's
            // FormulaRecalc setting.
            Context["FirstRefreshFormula"] = false;
            // The order of the branches matters. Missing params give a new profit bill. A
            // sale-order generation request wins over any BillNumberId. An existing bill loads
            // only when BillNumberId > 0 and ModifyAuditBill == 0. Otherwise a BOM list, if
            // present, is used, and the last resort is a blank bill from the public service. For
            // example, BillNumberId 120 with ModifyAuditBill 1 and no bomptypes falls through to
            // the blank bill.
            if (base.pageParams == null)
            {
                Context["Bill"] = SelfMadeProfitBillAppService.NewBill(new LoadBillBaseDto { BillNumberID = -1, BillType = BillTypes.ToInt() });
            }
            else if (pageParams.IsSaleOrderGenBill)
            {
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // Builds the profit bill from the chosen sale order rows. FromBillnumberId and
                // FromIds pass through unchanged, and OrderBillType is fixed at 300.
                var dto = SelfMadeProfitBillAppService.SaleOrderGenProfitBill(new OrderBillInputDto
                {
                    BillNumberId = pageParams.FromBillnumberId,
                    OrderIds = pageParams.FromIds,
                    OrderBillType = 300,
                    BillType = BillTypes.ToInt()
                });
                Context["Bill"] = dto;
            }
            else if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                long BillNumberId = pageParams.BillNumberId;
                // Uses the web method below, so a failed load throws its "bill does not exist or
                // was deleted" exception and stops Initialize.
                var dto = LoadBill(BillNumberId);
                Context["Bill"] = dto;
            }
            else if (pageParams.bomptypes != null)
            {
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // Loads the bill from the BOM list for the current session's EID, the same way
                // GetPTypeMaterialsByOrderBom does.
                Context["Bill"] = LoadBillByBom(pageParams.bomptypes, SessionManager.EID);
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            // True only when editing the salesperson is enabled and the user is not an admin.
            Context["IfChangeEmployee"] = TelriDor.Web.Config.UserConfigSetting.BillEditEmployee
                && !TelriDor.Web.Config.UserInfoSetting.IsAdmin;//是否允许修改单据的业务员
			// Uses the same currency list that the GetAccountCurrency web method returns.
			Context["Currencies"] = GetAccountCurrency();
			// Gridtype 2 or 4 shows discount and 1 or 4 shows tax, so 4 shows both. The
			// foreign-currency versions also need IsForeignCurrency. For example, Gridtype 4 with
			// foreign currency on sets all four flags true, while Gridtype 3 sets none.
			Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;//是否存在折扣款                        
			Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;//是否存在税额                        
			Context["HasCTax"] = UserConfigSetting.IsForeignCurrency
				&& (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);//是否存在外币税额                        
			Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency
				&& (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);//是否存在外币折扣额                        
			Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;//是否启用了外币                        
			Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty; //多计量单位核算数量展示                        
			Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES; //单据上传附件
			// True only when the version is not S1, the user holds the price-response limit, and
			// price response is enabled in the configuration.
			Context["LIMIT_PRICE_RESPONSE_VIEW"] = !VersionInfo.IsS1Version()&&LimitSetting.LIMIT_PRICE_RESPONSE_VIEW
                                 && TelriDor.Web.Config.UserConfigSetting.IsPriceResponse;
			Context["IsPriceResponse"] = UserConfigSetting.IsPriceResponse;
			Context["LIMIT_SALE_ORDER_VIEW"] = LimitSetting.LIMIT_SALE_ORDER_VIEW;
			Context["IsS3Version"] = VersionInfo.IsS3Version();
            Context["IsS1Version"] = VersionInfo.IsS1Version();
			Context["allowprocessfunction"] = UserConfigSetting.allowprocessfunction;//页面配置的工序自动从后往前计算开关
            Context["EnableBomVersion"] = UserConfigSetting.EnableBomVersion;// 使用BOM版本号  按照该标志进行页面显示还是隐藏
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(SelfMadeProfitBillPagePowerItem.SaveDraft, null)]
        [BillOperationLog(BillOperationType.保存草稿)]
        public BillResultOutput Save(SelfMadeProfitBillIndex_SaveDto input)
        {
            try
            {
                // Reviser is set only for an existing bill (BillNumberID > 0). A new bill keeps
                // whatever Reviser the page sent.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                // The mapper pairs the input with this page's bill type. The manager's result is
                // returned as it is.
                DefaultBillObjectMapper<SelfMadeProfitBillIndex_SaveDto> refreshParams = new DefaultBillObjectMapper<SelfMadeProfitBillIndex_SaveDto>(input, this.BillTypes);
                var result = this.billManager.Save(refreshParams);
                return result;
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException e)
            {
                // Validation failures become a normal result rather than an error. The errors of
                // every failed object are flattened into one list. Any other exception propagates
                // to the caller.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Audit(SelfMadeProfitBillIndex_SaveDto input)
        {
            try
            {
                // Marks the bill audited by the current EID at the server's local time. The record
                // is then saved through the same path as Save.
                input.IfAudit = 1;
                input.Auditor = SessionManager.EID;
                input.AuditTime = DateTime.Now;
                // As in Save, Reviser is stamped only for a bill that already exists.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                DefaultBillObjectMapper<SelfMadeProfitBillIndex_SaveDto> refreshParams = new DefaultBillObjectMapper<SelfMadeProfitBillIndex_SaveDto>(input, this.BillTypes);
                var result = this.billManager.Save(refreshParams);
                return result;
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException e)
            {
                // Validation errors are returned as a result, just as in Save.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 反审核
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput ReverseAudit(long billnumberid, BillType billType)
        {
            // Passes the caller's billType, not BillTypes, together with the current session EID
            // as the operator.
            var result = this.SelfMadeProfitBillAppService.ReverseAudit(billnumberid, SessionManager.EID, billType);
            return result;
        }

        /// <summary>
        /// 获取一张空白单据
        /// </summary>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets the initialization flag on the service instance before NewBill runs. A missing
            // IsIni key gives false.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 根据单据编号获取单据的详细信息
        /// </summary>
        /// <param name="billnumberId">单据编号</param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeProfitBillIndex_LoadBillDto LoadBill(long billnumberId)
        {
            try
            {
                // Loads the bill through the profit service for this page's bill type.
                var result = this.SelfMadeProfitBillAppService.LoadBill(billnumberId, BillTypes);
                return result;
            }
            catch (Exception e)
            {
                // Any failure is logged with its details. The caller then gets a new exception
                // carrying only the message, because the original is not attached as its inner
                // exception.
                this.Log.Log(LogLevel.Error, "LoadBill错误", e);
                throw (new Exception("单据不存在或者被删除！"));
            }
        }

        /// <summary>
        /// 根据bom加载单据
        /// </summary>
        /// <param name="bomtypes"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeProfitBillIndex_LoadBillDto LoadBillByBom(List<BomProfitParams> bomtypes, int eid)
        {
            // eid is taken as an argument here. Internal callers pass SessionManager.EID.
            return this.SelfMadeProfitBillAppService.LoadBillByBom(bomtypes, eid);
        }

        /// <summary>
        /// 获取单据的上一条或者下一条信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // A missing billNumberID gives -1. falg is 1 for the next bill and -1 for the previous
            // one, and defaults to 1 when absent.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1); //1:下一条 -1：上一条
            bool IsIni = param.GetValue<bool>("IsIni", false); //初始化
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 返回单据的LoadBill 的URL 和参数【流程版打开指定单据】
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Resolves the URL and parameters from the numeric bill type alone. It does not depend
            // on this page's bill type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 为了取使用天数
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return this.PublicAppService.GetPtypeUsefullifeday(pid);
        }

        /// <summary>
        ///  加载生产计划单据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeProfitBillIndex_LoadBillDto LoadPlanBill(long billnumberID, string DetailID, int KID)
        {
            // Fills the profit bill from a production plan bill. DetailID and KID pass through
            // unchanged.
            return this.SelfMadeProfitBillAppService.LoadPlanBill(billnumberID, DetailID, KID);
        }
        /// <summary>
        ///  加载销售订单单据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeProfitBillIndex_LoadBillDto LoadOrderBill(long billnumberID, string DetailID, int KID)
        {
            // Does the same for a sale order bill, with the same pass-through arguments.
            return this.SelfMadeProfitBillAppService.LoadOrderBill(billnumberID, DetailID, KID);
        }
        /// <summary>
        /// 获取所有的币种信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return this.PublicAppService.GetAccountCurrency();
        }


        /// <summary>
        /// 单据保存后刷新信息Dto
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Hands the header that was just saved to NewBill, which produces the header for the
            // next bill.
            return this.PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 获取单据号
        /// </summary>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取单据表头自定义字段信息
        /// </summary>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 根据基础资料ID 获取相关类型的基础资料信息
        /// </summary>
        /// <param name="typeid">基础资料ID</param>
        /// <param name="type">Bill_Type 或者是K3_BillType</param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 是否打印确认提示
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the page's draft flag to an audit state. draft 1 means a plain save and gives
            // ifaudit 0. Any other value, such as 0 or 2, is treated as audit-and-save and gives
            // 1.
            var ifaudit = 0;//0代表未审核
            if (draft == 1)
            {
                ifaudit = 0; //保存
            }
            else
            {
                ifaudit = 1;//审核并保存
            }
            return PublicAppService.IsPrintTipRequired(billtype, ifaudit);
        }

        /// <summary>
        /// 获取单据辅助信息
        /// </summary>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 根据BID，EID，获取业务员姓名和职员类型
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(
            int bid,
            int eid)
        {
            // Looks up the salesperson's name and employee type from the given BID and EID.
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 选择后获取商品信息详情
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Cost prices are added only for materials (IsMaterial == 1). For other goods the
            // lookup result is returned as it is.
            List<OutSearchPTypeDto> result = this.PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
            // 材料才需要加载工序成本
            if (inSearchPType.IsMaterial == 1)
            {
                // Sends one request row per result item with CostPrice left null, so the service
                // fills it in for each PID/UID pair.
                List<PtypeCostPriceDto> dto = result.Select(t => new PtypeCostPriceDto()
                {
                    PID = t.PID,
                    UID = t.UId,
                    CostPrice = null
                }).ToList();
                List<PtypeCostPriceDto> cost = this.PublicAppService.GetProfitCostPrice(dto);
                foreach (var material in result)
                {
                    // Takes the first cost row with the same PID and UID. For example, PID 7 with
                    // UID 2 matches only a cost row for 7/2. An item with no match keeps the cost
                    // price and price source from the original lookup.
                    var item = cost.Find(t => t.PID == material.PID && t.UID == material.UId);
                    if (item != null)
                    {
                        material.CostPrice = item.CostPrice;
                        material.PriceSource = item.PriceSource;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 返回物料列表
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="ifGetLastMatr"></param>
        /// <param name="inSearchPType"></param>
        /// <param name="BomID"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPtypeMaterialDto> GetPTypeMaterials(BillType billtype, int ifGetLastMatr, List<InSearchPtypeMaterialDto> inSearchPType, int BomID = 0)
        {
            // Unlike GetPTypeDetailsAfterChoose, every material returned here gets the cost-price
            // enrichment. A BomID of 0 is the default when the page sends none.
            var materials = this.billUISearchUtils.GetPTypeMaterials(billtype, ifGetLastMatr, inSearchPType, BomID);
            List<PtypeCostPriceDto> dto = materials.Select(t => new PtypeCostPriceDto()
            {
                PID = t.PID,
                UID = t.UId,
                CostPrice = null
            }).ToList();
            List<PtypeCostPriceDto> cost = this.PublicAppService.GetProfitCostPrice(dto);
            foreach (var material in materials)
            {
                // Matches on both PID and UID, like GetPTypeDetailsAfterChoose. Unmatched
                // materials keep their original values.
                var item = cost.Find(t => t.PID == material.PID && t.UID == material.UId);
                if (item != null)
                {
                    material.CostPrice = item.CostPrice;
                    material.PriceSource = item.PriceSource;
                }
            }
            return materials;
        }

        /// <summary>
        /// 通过Bom获取材料
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetPTypeMaterialsByOrderBom(List<BomProfitParams> BomTypes)
        {
            // Builds the whole bill from the BOM list for the session EID and returns it untyped.
            // The page reads the materials from that bill.
            var result = this.LoadBillByBom(BomTypes, SessionManager.EID);
            return result;
        }

        /// <summary>
        /// 根据BomID选择工序（可加载自带工序）
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPtypeProcedureDto> GetProcedureByBomIDAfterChoose(int BomID, int PID)
        {
            // Includes the procedures that come with the chosen BOM for the given PID.
            return billUISearchUtils.GetProcedureByBomIDAfterChoose(BomID, PID);
        }

        /// <summary>
        /// 返回工序材料
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPtypeProcedureDto> GetPTypeProcedures(BillType billtype, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            return this.billUISearchUtils.GetPTypeProcedures(billtype, inSearchPType);
        }

        /// <summary>
        /// 返回工序材料
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="ProcedureFlowID"></param>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPtypeProcedureDto> GetProcedures(BillType billtype, int ProcedureFlowID, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            // Narrows the procedures to the given procedure flow for the materials passed in.
            return this.billUISearchUtils.GetProcedures(billtype, ProcedureFlowID, inSearchPType);
        }

        /// <summary>
        /// 选择后返回工序详情
        /// </summary>
        /// <param name="ProcedureID"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPtypeProcedureDto> GetProcedureAfterChoose(List<int> ProcedureID)
        {
            return this.billUISearchUtils.GetProcedureAfterChoose(ProcedureID);
        }

        /// <summary>
        /// 返回物料的成本信息、工序成本信息以及制造费用
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetProfitCostPrice(List<PtypeCostPriceDto> dto, List<InSearchPtypeMaterialDto> inSearchPType, long BillNumberID)
        {
            // Only a saved bill (BillNumberID > 0) gets its last trial time updated and an
            // operation log entry recorded. For an unsaved bill only the prices are computed.
            if (BillNumberID > 0)
            {
                this.SelfMadeProfitBillAppService.UpdateLastEstimateTime(BillNumberID);
                //更新试算时间 后面记录记录操作
                BillOperationLogHandler.RecordBillOperationLog(BillNumberID, BillType.SELFMADEPROFIT.ToInt(), "dbo.Bill_SelfMadeProfitIndex", true, BillOperationType.AuditedPass);
            }
            // Computes the material costs first. The procedures for the same materials are then
            // added with this page's bill type fixed.
            var result = this.PublicAppService.GetProfitCostPrice(dto);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var ProcedureList = this.billUISearchUtils.GetPTypeProcedures(BillType.SELFMADEPROFIT, inSearchPType);
                // The page receives an anonymous object with the cost rows under cost and the
                // procedure list under proce.
                return new { cost = result, proce = ProcedureList };
            }
        }

        /// <summary>
        /// 获取物料明细仓库信息（新方法）
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // Fills warehouse and cargo data for the detail rows, using the bill header as
            // context.
            return this.PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 获取商品唯一的仓位信息
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="itemid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = default(BillType))
        {
            // If billtype is omitted, the enum's default value is passed.
            return this.PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }
        /// <summary>
        /// 获取商品的在手量和虚拟在手量（即可用数量和虚拟库存数量）
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            if (ptypeList != null)
            {
                foreach (var item in ptypeList)
                {
                    // Clears CargoID on every item so quantities are never split by cargo
                    // location.
                    item.CargoID = 0;
                }
            }
            // 判断是按仓库汇总还是按仓位汇总
            if (ptypeList.Exists(t => t.KID > 0))
            {
                return this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
            }
            else
            {
                return this.PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(ptypeList);
            }
        }

        /// <summary>
        /// 获取商品的在手量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            if (ptypeList != null)
            {
                foreach (var item in ptypeList)
                {
                    // Clears the cargo location here too, just as in
                    // MultGoodsStocksQTYAndVirtualStockQty.
                    item.CargoID = 0;
                }
            }
            // 判断是按仓库汇总还是按仓位汇总
            if (ptypeList.Exists(t => t.KID > 0))
            {
                return this.PublicAppService.MultGoodsStocksQTY(ptypeList);
            }
            else
            {
                return this.PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            }
        }

        /// <summary>
        /// 更新最新试算时间
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public void UpdateLastEstimateTime(long BillNumberID)
        {
            // Does nothing for an unsaved bill (ID 0 or less). For a saved bill it updates the
            // last trial time and records an operation log entry against the profit index table.
            if (BillNumberID > 0)
            {
                this.SelfMadeProfitBillAppService.UpdateLastEstimateTime(BillNumberID);
                //更新试算时间 后面记录记录操作
                BillOperationLogHandler.RecordBillOperationLog(BillNumberID, BillType.SELFMADEPROFIT.ToInt(), "dbo.Bill_SelfMadeProfitIndex", true, BillOperationType.Add);
            }
        }

        /// <summary>
        /// 检查能否生成目标单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput CheckGenSelfMadeProfit(long billnumberID,int ToBillType)
        {
            // Asks the profit service whether this bill can produce a bill of the target type. It
            // gives the answer as a result and does not throw.
            return this.SelfMadeProfitBillAppService.CheckGenSelfMadeProfit(billnumberID, ToBillType);
        }

        [WebMethod]
        public IHashObject GetProcedureInfo(int procedureid)
        { 
          // Returns the procedure's data as a hash object for the page to read by key.
          return  this.PublicAppService.GetProcedure(procedureid);
        }
        /// <summary>
        /// 返回LimitPage对应的PageID
        /// </summary>
        /// <returns></returns>
        public string GetLimitPageID()
        {
            // A fixed string equal to the class name, through which the page limit settings find
            // this page.
            return "SelfMadeProfitBill";
        }
    }
}
