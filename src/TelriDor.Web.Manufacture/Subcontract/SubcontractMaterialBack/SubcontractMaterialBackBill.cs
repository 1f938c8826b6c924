/*
 * Serves the subcontract material return bill page. Initialize fills the page Context with the
 * bill to show and the user settings the page reads. The [WebMethod] members answer the page's
 * calls to save, audit, pass, reload and look up data. Save, Pass, Auditing and the load methods
 * wrap their input in a bill object mapper tagged with BillTypes and hand it to a manager resolved
 * at call time. Most lookup methods forward their arguments unchanged to PublicAppService.
 * Services resolved in the constructor are shared by all calls on one instance, while pageParams
 * ties Initialize and RefreshUIAfterSave to the page's bill.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.BillPublicService.UIServices.Dtos;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.Save;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos;
using InSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.InSearchPTypeDto;
using OutSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.OutSearchPTypeDto;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractMaterialBack
{
    /// <summary>
    /// Login is required, and access to the page is checked through
    /// SubcontractMaterialBackBillLimitValidator with the SeePage item.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SubcontractMaterialBackBillLimitValidator), SubcontractMaterialBackBillPagePowerItem.SeePage)]
    public class SubcontractMaterialBackBill : BillBaseController<SubcontractMaterialBackBillPageParams>, IBillPages
    {
        /// <summary>
        /// The fixed bill type tags every mapper built here and selects the bills that
        /// GetLastOrNextBillInfo walks through.
        /// </summary>
        public BillType BillTypes { get { return BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE; } }

        /// <summary>
        /// 单据公共方法
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;

        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 委外退料服务
        /// </summary>
        public ISubcontractMaterialBackAppService appSerivce { get; }

        /// <summary>
        /// The services are resolved once per controller instance and reused by every web method
        /// that calls them.
        /// </summary>
        public SubcontractMaterialBackBill()
        {
            //数据查询
            PublicAppService = this.Resolve<IPublicAppService>();
            appSerivce = this.Resolve<ISubcontractMaterialBackAppService>();
            billUISearchUtils = new BillUISearchUtil();
        }
        public override void Initialize()
        {
            base.Initialize();

            // Set first so the key exists on every path; only the task-generated path below
            // replaces it with the user's formula setting.
            Context["FirstRefreshFormula"] = false;

            //绑定表头数据
            ISubcontractBillManager manager = this.Resolve<ISubcontractBillManager>();
            // Built before the branch so both the load path and the new-bill path share the same
            // bill id and type.
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
              new LoadBillInputDto
              {
                  BillNumberID = pageParams.BillNumberId,
                  BillType = BillTypes
              }, BillTypes);
            // Decision table: an id above 0 with ModifyAuditBill 0 loads the saved bill; with id 0
            // and ModifyAuditBill 0 a new or task-generated bill is built; when ModifyAuditBill is
            // 1, Context["Bill"] is left unset.
            if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                Context["Bill"] = manager.LoadBill<SubcontractMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }
            else if (pageParams.ModifyAuditBill != 1)
            {
                if (pageParams.IsSubcontractTaskGenBill)
                {
                    Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                    // The bill is generated from the upstream bill given by FromBillNumberId, not
                    // from BillNumberId.
                    Context["Bill"] = appSerivce.GenSubcontractMaterialBackBill(pageParams.FromBillNumberId);
                }
                else
                {
                    Context["Bill"] = manager.NewBill<SubcontractMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
                }
            }

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

            // 用户参数信息
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;//是否开启自由项 为true显示自由项
            // Because of &&, AllowDateGoodsnumberCosting is only called when the user setting is
            // on; each of the three lines below calls it again separately.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();//启用批号
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();//启用生产日期
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();//启用有效期
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;//是否启用库位管理
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;//启用辅助单位
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;//商品采用账务计价数量（是否显示账务数量）
            // Comma-separated value=label pairs for values 0 to 10, used as a drop-down source.
            Context["SerialDropDown"] = "0=不打印,1=1个/行,2=2个/行,3=3个/行,4=4个/行,5=5个/行,6=6个/行,7=7个/行,8=8个/行,9=9个/行,10=10个/行";
        }
        #region IBillPage 成员


        /// <summary>
        /// 冲红单据保存
        /// </summary>
        /// <param name="buyBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SubcontractMaterialBackBillIndex_SaveDto buyBill)
        {
            // The dto and this page's bill type are wrapped in a mapper, and the auditing
            // manager's result is returned unchanged.
            ISubcontractBillAuditingManager auditingManager = this.Resolve<ISubcontractBillAuditingManager>();
            var auditingmapper = new DefaultBillObjectMapper<SubcontractMaterialBackBillIndex_SaveDto>(buyBill, BillTypes);
            return auditingManager.Auditing(auditingmapper);
        }


        /// <summary>
        /// 取消单据审核
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SubcontractMaterialBackBillIndex_SaveDto enity)
        {
            // Unlike the other save paths, the id and bill type come from the posted entity rather
            // than BillTypes, and the enterprise id from the session.
            var model = new RevokeAuditParams();
            model.BillnumberID = enity.BillNumberID;
            model.BillType = enity.BillType;
            model.EID = SessionManager.EID;
            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(model);
        }

        /// <summary>
        /// 保存单据 包括新增/修改/冲销
        /// </summary>
        /// <param name="buyBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractMaterialBackBillIndex_SaveDto dto)
        {


            // New, modified and reversal saves all go through this one manager call; the manager
            // is resolved per request.
            ISubcontractBillManager manager = this.Resolve<ISubcontractBillManager>();
            var mapper = new DefaultBillObjectMapper<SubcontractMaterialBackBillIndex_SaveDto>(dto, BillTypes);
            return manager.Save(mapper);
        }


        [WebMethod]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Pass(SubcontractMaterialBackBillIndex_SaveDto dto)
        {
            // Approval uses the pass manager with the same mapper shape as Save, so the page can
            // send the same dto to either.
            IPassVchManager passManager = this.Resolve<IPassVchManager>();
            var mapper = new DefaultBillObjectMapper<SubcontractMaterialBackBillIndex_SaveDto>(dto, BillTypes);
            return passManager.SavePass(mapper);
        }

        [WebMethod]
        public SubcontractMaterialBackBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Same mapper as in Initialize, but the bill id comes from the argument, so the page
            // can reload any bill of this type.
            ISubcontractBillManager manager = this.Resolve<ISubcontractBillManager>();
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
             new LoadBillInputDto
             {
                 BillNumberID = billnumberID,
                 BillType = BillTypes
             }, BillTypes);
            return manager.LoadBill<SubcontractMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 从委外任务生单
        /// </summary>
        /// <param name="billnumberIDs">上游单据ID集合</param>
        /// <param name="DetailIDs">上游单据明细ID集合</param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractMaterialBackBillIndex_LoadBillDto LoadTaskBill(string billnumberIDs, string DetailIDs)
        {
            // Both id lists are passed through as strings, with the bill type sent as its integer
            // value.
            return (base.Resolve<ISubcontractMaterialBackAppService>()).LoadTaskBill(billnumberIDs, (int)BillTypes, DetailIDs);
        }

        /// <summary>
        /// 取得编号
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 保存后刷新UI数据
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractMaterialBackBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Returns a fresh bill from the self-made bill manager's NewBill, keyed to the page's
            // own BillNumberId rather than to the posted header.
            ISelfMadeBillManager manager = this.Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
             new LoadBillInputDto
             {
                 BillNumberID = pageParams.BillNumberId,
                 BillType = BillTypes
             }, BillTypes);
            return manager.NewBill<SubcontractMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 根据单据类型获取单据URL
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Resolved through the static SelectorUtilsService rather than the injected services.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        ///  选择商品后 加载商品的相关数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Like most lookups below, this forwards the argument to PublicAppService and returns
            // its result unchanged.
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 选择商品物料后 加载物料相关数据
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="ifGetLastMatr">是否获取上次物料配比</param>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPtypeMaterialDto> GetPTypeMaterials(BillType billtype, int ifGetLastMatr, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            // Handled by the BillUISearchUtil created in the constructor, not by PublicAppService.
            return billUISearchUtils.GetPTypeMaterials(billtype, ifGetLastMatr, inSearchPType);
        }

        /// <summary>
        /// 获取商品的库存（可用量）
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <param name="ItemID"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            // When the caller omits billtype, 0 is passed on.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 获取商品数量（基本辅助数量）基本单位-可用数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsSubcontractQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsSubcontractQty(ptypeList);
        }

        /// <summary>
        /// 获取成本价(怎么取怎么有)
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="qty">发料</param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            // Takes a warehouse id, whereas GetSubcontractCostPrice below takes a business unit id
            // for the same kind of lookup.
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        /// <summary>
        /// 默认仓库的默认货位
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            // Finds the cargo space flagged IsDefault=1 in the given warehouse, with kid sent as a
            // query parameter.
            string strSql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";
            // The using block disposes the context once the first row has been read.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // FirstOrDefault gives null when the warehouse has no default cargo space and the
                // first row when several are flagged.
                return dbContext.Query<CargoStockDto>(strSql, new
                {
                    kid = kid
                }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取批号信息
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="GoodsNumbers"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 查实否是促销单
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 获取主表数据  批量录入子表数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 系列号选择 获取系列号基础信息
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// 获取职员信息（销售人员，采购人员……）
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
        /// 获取成本价(怎么取怎么有)
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="qty">发料</param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetSubcontractCostPrice(int PID, int BID, decimal Qty)
        {
            return PublicAppService.GetSubcontractCostPrice(PID, BID, Qty);
        }

        /// <summary>
        /// 序列化DropDown   获取州信息，城市信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取项目
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 根据输入条码查询商品
        /// </summary>
        /// <param name="inputCode">输入的条码代码</param>
        /// <returns>返回对应的商品</returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 获取单据表头自定义
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// #277920 单据管理期间已结单，单据管理单据由删除变为弃审
        /// 单据保存时判断错误，月结触发的弃审应该不判断，前端也写一个判断
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public long CkeackBillIfMonthProc(long BillNumberID, int BillType)
        {
            // The id returned by the service is passed back as is; the page uses it to check
            // month-end processing before saving.
            return PublicAppService.CkeackBillIfMonthProc(BillNumberID, BillType);
        }

        /// <summary>
        /// 获取新单参照数据 
        /// </summary>
        /// <param name="paraHash"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractMaterialBackBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // A bill id of 0 always asks for a brand-new bill of this type, whatever is in param.
            ISelfMadeBillManager manager = this.Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
             new LoadBillInputDto
             {
                 BillNumberID = 0,
                 BillType = BillTypes
             }, BillTypes);
            return manager.NewBill<SubcontractMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }


        /// <summary>
        /// 获取上一张或下一张单据信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Each read supplies a fallback, -1, 1 and false, for a key the page did not send.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 获取商品数量库存，虚拟库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            //计划模式匹配的成品
            if (ptypeList[0].IsProduct)
            {
                // The first entry's IsProduct chooses the routine for the whole list, so the list
                // must hold at least one entry, and mixed lists follow their first item.
                return PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(ptypeList);
            }
            // The second argument is fixed at false for every non-product list sent from this
            // page.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        /// 获取商品数量库存（基本辅助数量）基本单位
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            //计划模式匹配的成品
            if (ptypeList[0].IsProduct)
            {
                // Same rule as above: the first entry decides whether all stock or plain stock
                // quantities are fetched.
                return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            }
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        #endregion

    }//SubcontractMaterialBackBill
}
