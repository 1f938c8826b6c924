/*
 * Serves the subcontract loss bill page (bill type SUBCONTRACT_LOSS_VCHTYPE) and its Ajax calls.
 * Initialize either loads an existing bill or makes a blank one into Context, based on
 * BillNumberId and ModifyAuditBill. It then adds feature flags and a layout style. Save, Pass and
 * Auditing each write the session's tenant and employee IDs onto the incoming DTO. They wrap that
 * DTO in a mapper tied to BillTypes and pass it to a manager resolved for that call. Most other
 * web methods forward their arguments unchanged to PublicAppService, which the constructor
 * resolves once. GridColumnsConfig turns per-column visibility codes into grid column settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.Save;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractLoss
{
    /// <summary>
    /// The page needs a logged-in user and the see-page power item, which
    /// SubcontractLossBillLimitValidator checks.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SubcontractLossBillLimitValidator), SubcontractLossBillPagePowerItem.SeePage)]
    public class SubcontractLossBill : BillBaseController<SubcontractLossBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes
        {
            // Fixed bill type used by every mapper in this class and by the last/next bill lookup.
            get { return BillType.SUBCONTRACT_LOSS_VCHTYPE; }
        }

        /// <summary>
        /// 公开服务类
        /// </summary>
        public IPublicAppService PublicAppService { get; private set; }

        /// <summary>
        /// 单据搜索Util
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;

        public override void Initialize()
        {
            base.Initialize();

            // The subcontract bill manager is resolved for each call. The mapper carries the bill
            // ID from the page parameters.
            var SubcontractStockBillManager = base.Resolve<ISubcontractBillManager>();
            var loadBillInputDto = new LoadBillInputDto()
            {
                BillNumberID = pageParams.BillNumberId,
                BillType = BillTypes,
            };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadBillInputDto, this.BillTypes);
            // Chooses what Context["Bill"] holds. With BillNumberId 15 and ModifyAuditBill 0, the
            // existing bill is loaded. With BillNumberId 0 and ModifyAuditBill 0, a blank bill is
            // made. With ModifyAuditBill 2, a blank bill is made whatever the ID. With
            // ModifyAuditBill 1, Context["Bill"] is not set here at all.
            if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                Context["Bill"] = SubcontractStockBillManager.LoadBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }
            else if (pageParams.ModifyAuditBill != 1)
            {
                Context["Bill"] = SubcontractStockBillManager.NewBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }


            // Puts the serial print options, upload limit and user configuration flags into the
            // client context.
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Goods number, produce date and valid date are enabled only when the user setting is
            // on and PublicAppService also allows date and goods-number costing; that service call
            // is made once for each of the three flags.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["IsUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;

            //弹出界面不显示菜单
            if (pageParams.IsShow == 1)
            {
                // Any IsShow value other than 1, including 0, takes the second style and shows the
                // menu.
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public SubcontractLossBill()
        {
            // The constructor resolves the public service and creates the search helper, so every
            // web method below can rely on PublicAppService being set.
            PublicAppService = Resolve<IPublicAppService>();

            billUISearchUtils = new BillUISearchUtil();
        }

        #region <---
        /// <summary>
        /// 获取编辑中要加载的数据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public SubcontractStockBillIndex_LoadBillDto LoadBill(Int64 billnumberID)
        {
            var SubcontractStockBillManager = base.Resolve<ISubcontractBillManager>();
            var loadBillInputDto = new LoadBillInputDto()
            {
                BillNumberID = billnumberID,
                BillType = BillTypes,
            };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadBillInputDto, this.BillTypes);
            return SubcontractStockBillManager.LoadBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractStockBillIndex_SaveDto dto)
        {
            var manager = base.Resolve<ISubcontractBillManager>();

            // Tenant and current employee always come from the session. Any values the client put
            // in the DTO are overwritten before saving.
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;

            var mapper = new DefaultBillObjectMapper<SubcontractStockBillIndex_SaveDto>(dto, this.BillTypes);
            // Returns the manager's result unchanged. The BillOperationLog attribute records this
            // as an Add operation.
            var result = manager.Save<SubcontractStockBillIndex_SaveDto>(mapper);


            return result;
        }

        /// <summary>
        /// 保存并结单
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SubcontractStockBillIndex_SaveDto dto)
        {
            // "Pass" uses a separate manager and a PassBillObjectMapper instead of the default
            // mapper; the DTO is stamped with session IDs first, as in Save.
            var PassVchManager = base.Resolve<IPassVchManager>();

            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;

            var mapper = new PassBillObjectMapper<SubcontractStockBillIndex_SaveDto>(dto, this.BillTypes);
            var result = PassVchManager.SavePass<SubcontractStockBillIndex_SaveDto>(mapper);

            return result;
        }

        /// <summary>
        /// 保存并审核
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillResultOutput Auditing(SubcontractStockBillIndex_SaveDto dto)
        {
            // Save-and-audit is handled by ISelfMadeBillAuditingManager with the default mapper,
            // after the same session stamping.
            var manager = base.Resolve<ISelfMadeBillAuditingManager>();

            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;

            var mapper = new DefaultBillObjectMapper<SubcontractStockBillIndex_SaveDto>(dto, this.BillTypes);
            var result = manager.Auditing<SubcontractStockBillIndex_SaveDto>(mapper);

            return result;
        }

        /// <summary>
        /// 撤销审核
        /// </summary>
        /// <param name="enity"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SubcontractStockBillIndex_SaveDto enity)
        {
            // The bill ID and bill type to revoke come from the client DTO, not from BillTypes.
            // Only the operator ID comes from the session.
            var revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = enity.BillNumberID;
            revokeAuditParams.BillType = enity.BillType;
            revokeAuditParams.EID = SessionManager.EID;

            // The auditing provider is resolved for each call, and its result is returned
            // unchanged.
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditParams);
        }

        /// <summary>
        /// 二次开发刷新主界面
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public SubcontractStockBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a blank bill through ISelfMadeBillManager.NewBill. The mapper carries the
            // page's BillNumberId rather than any value from refreshparams.
            var SelfMadeBillManager = base.Resolve<Core.Application.ISelfMadeBillManager>();
            var loadBillInputDto = new LoadBillInputDto()
            {
                BillNumberID = pageParams.BillNumberId,
                BillType = BillTypes,
            };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadBillInputDto, this.BillTypes);
            return SelfMadeBillManager.NewBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }
        #endregion

        #region//网格列设置         
        /// <summary>
        /// 获取网格列设置器
        /// </summary>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Each row from the visibility query gives a column name in field 0 and a visibility
            // code in field 1. Rows with an empty code are skipped. Code 0 hides the column. Code
            // 1 makes it editable in both states. Code 2 keeps the first state editable and makes
            // the second read-only. For example, row ("Qty","2") adds Qty as Editable/ReadOnly.
            // Any other code adds nothing, and a code that is not numeric throws in
            // Convert.ToInt32.
            var collection = new FxGridColumnsConfigCollection();

            DataTable dtVisibleInterface = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            if (dtVisibleInterface.Rows.Count > 0)
            {
                for (int i = 0; i < dtVisibleInterface.Rows.Count; i++)
                {
                    string name = dtVisibleInterface.Rows[i][0].ToString();
                    string value = dtVisibleInterface.Rows[i][1].ToString();

                    if (string.IsNullOrEmpty(value))
                        continue;

                    int visible = Convert.ToInt32(value);

                    if (visible == 0)
                    {
                        //隐藏列
                        collection.AddVisible(name, false);
                    }
                    else if (visible == 1)
                    {
                        //可编辑
                        collection.Add(name, DatafieldStatus.Editable, DatafieldStatus.Editable);
                    }
                    else if (visible == 2)
                    {
                        //只读
                        collection.Add(name, DatafieldStatus.Editable, DatafieldStatus.ReadOnly);
                    }
                }
            }
            return collection;
        }
        #endregion

        #region 初始化

        /// <summary>
        /// 获取商品库存数量，单据保存时刷新商品库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // Only the first item's IsProduct flag picks the stock source for the whole list, so a
            // list that mixes product types is all read one way. An empty list throws on the index
            // before either service is called.
            if (ptypeList[0].IsProduct)//散货从生产批次表取库存数
                return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            else
                return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 根据ID获取相应资料
        /// </summary>
        /// <param name="typeid">编号</param>
        /// <param name="type">存储类型</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Object GetBaseData(int typeid, string type)
        {
            // Returns whatever object the service builds for the ID and type name; nothing is
            // converted here.
            var dt = PublicAppService.GetBaseData(typeid, type);
            return dt;
        }

        /// <summary>
        /// 自定义查询选择商品带出开启条码的商品
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="bill">单据编辑所选中行的信息</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 商品选择回来的赋值操作
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            List<OutSearchPTypeDto> outSearchPTypeDto = new List<OutSearchPTypeDto>();
            // The empty list made on the line above is replaced by the service result.
            outSearchPTypeDto = PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
            return outSearchPTypeDto;
        }

        /// <summary>
        /// 多商品查询
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            // The goods-number lookup parameters are passed straight through to the service.
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 判断是否存在促销数据
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 获取商品主要信息录入时的相关信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // The item entry rows and the bill header are both passed to the service, which
            // returns the stock, cargo and account details for each entered item.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 获取商品库存数量和虚拟库存数量，单据选择商品获取相应库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Always calls the service with false as its second argument.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        /// 获取制单人信息
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取委外加工成本单价
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public decimal GetSubcontractCostPrice(int PID, int BID, decimal Qty)
        {
            // Passes PID, BID and Qty to the service unchanged to get the cost unit price for
            // subcontract processing.
            return PublicAppService.GetSubcontractCostPrice(PID, BID, Qty);
        }

        /// <summary>
        /// 多商品查询商品的四大数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <param name="hasAccountqty"></param>
        /// <param name="hasFactqty"></param>
        /// <param name="hasWorkshopqty"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty)
        {
            // The three flags pick which quantity kinds the service fills in for each item in the
            // list.
            return PublicAppService.MultGoodsQty(ptypeList, hasAccountqty, hasFactqty, hasWorkshopqty);
        }

        #endregion

        #region-保存前修改成本价
        /// <summary>
        /// 获取成本
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            // Used before saving to refresh cost prices. PID, KID and Qty are forwarded unchanged.
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }
        #endregion

        #region 默认仓位
        /// <summary>
        /// 根据仓库Id查询仓库名称与仓位Id
        /// </summary>
        /// <param name="kid">仓库Id</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            // The warehouse ID is bound as the @kid parameter. Only cargo spaces marked
            // IsDefault=1 are read.
            var strSql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns null when the warehouse has no default cargo space. If several are
                // marked default, the first row returned is used. The context is disposed after
                // the row is read.
                return db.Query<CargoStockDto>(strSql, new { kid }).FirstOrDefault();
            }
        }
        #endregion

        #region-委外订单加载数量
        /// <summary>
        /// 多商品查询商品的委外订单加载数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeStockDto> MultGoodsSubcontractQty(List<PtypeStockDto> ptypeList)
        {
            // Forwards the item list to the service, which fills in the subcontract order load
            // quantities.
            return PublicAppService.MultGoodsSubcontractQty(ptypeList);
        }
        #endregion

        #region 按序列号加载
        /// <summary>
        /// 根据序列号加载加工（委外）领取单
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            // The serial-number search DTO is forwarded unchanged.
            return PublicAppService.GetSerialPtypeData(serialin);
        }
        #endregion


        /// <summary>
        /// 获取空白单据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractStockBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // Always asks for a new bill with BillNumberID 0. The param argument is not read.
            var SubcontractStockBillManager = base.Resolve<ISubcontractBillManager>();
            var loadBillInputDto = new LoadBillInputDto()
            {
                BillNumberID = 0,
                BillType = BillTypes,
            };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadBillInputDto, this.BillTypes);

            return SubcontractStockBillManager.NewBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 获取最后一张或下一张单据，如果上下张都不存在，用当前单据替换
        /// </summary>
        /// <param name="param">falg 1：最后一张，2：下一张</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Reads the current bill ID, direction flag and initial-load flag from the client
            // hash, with -1, 1 and false given as the defaults.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue<bool>("IsIni", false);

            // The fixed BillTypes limits the lookup to subcontract loss bills.
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // The bill assist data is passed through to the service, and the service's result is
            // returned.
            return PublicAppService.GetBillAssist(billAssist);
        }
    }
}
