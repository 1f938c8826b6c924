/*
 * Runs the subcontract overflow bill page and answers its ajax calls. Initialize decides whether
 * to load an existing bill or open a new one from the page parameters, then places display flags
 * in Context for rendering. GridColumnsConfig turns per-user visibility rows into column settings.
 * Each bill web method resolves its manager per call, copies the session tenant and EID onto the
 * DTO, and wraps the DTO in a mapper that carries BillTypes before handing it off. Most lookup
 * methods delegate directly to PublicAppService, which the constructor resolves once.
 * GetDefaultCargo is the exception and queries the database itself.
 */
using AutoMapper;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.UIServices;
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
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractOverFlow
{
    /// <summary>
    /// Access to the page requires a login and the SeePage power item, which is checked through
    /// SubcontractOverFlowBillLimitValidator.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SubcontractOverFlowBillLimitValidator), SubcontractOverFlowBillPagePowerItem.SeePage)]
    public class SubcontractOverFlowBill : BillBaseController<SubcontractOverFlowBillPageParams>, IBillPages, IGridConfigColumns
    {
        #region 字段
        /// <summary>
        /// Fixed bill type for this page. Every mapper built below and GetLastOrNextBillInfo use
        /// it, so all operations here act on subcontract overflow bills.
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                return BillType.SUBCONTRACT_OVERFLOW_VCHTYPE;
            }
        }

        /// <summary>
        /// 公共的业务服务类
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        protected BillUISearchUtil billUISearchUtils;
        #endregion
        #region 构造函数
        public SubcontractOverFlowBill()
        {
            // Resolved once per controller instance. Every lookup web method and Initialize share
            // this service.
            PublicAppService = Resolve<IPublicAppService>();
            billUISearchUtils = new BillUISearchUtil();
        }
        #endregion

        #region 中间层内容
        /// <summary>
        /// Builds the render context after base initialization. Context["Bill"] holds either the
        /// loaded bill or a new one, and the remaining keys are feature switches read by the page.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            var bManager = this.Resolve<ISubcontractBillManager>();
            var loadBillMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            // Case trace: BillNumberId=42 and ModifyAuditBill=0 loads bill 42. BillNumberId=0 and
            // ModifyAuditBill=0 opens a new bill. BillNumberId=42 and ModifyAuditBill=2 also opens
            // a new bill. ModifyAuditBill=1 with any id that does not load leaves Context["Bill"]
            // unset.
            if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                Context["Bill"] = bManager.LoadBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(loadBillMapper);
            }
            else
            {
                //新开单
                if (pageParams.ModifyAuditBill != 1)
                {
                    Context["Bill"] = bManager.NewBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(loadBillMapper);
                }
            }


            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Goods number, produce date and valid date each need both the user setting and
            // AllowDateGoodsnumberCosting to be true. If either is off, the flag is false. The
            // service call is repeated for each of the three flags.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;

            //显示双单位
            Context["IsUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            //是否在表格显示账存数
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            // Only IsShow equal to 1 selects MyFlexBlock with isshow false. Every other value,
            // including 0, selects MyFlexBlock2 with isshow true.
            if (pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }

            // Default price list for the page, taken from PriceNameSetUtils for goods cost price.
            Context["DefaultPrices"] = this.Resolve<PriceNameSetUtils>().GetStockPriceTypeList(1, PriceNameEnum.GoodsCostPrice);
        }

        /// <summary>
        /// 表格可见性控制
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            //设置行格子列集合
            FxGridColumnsConfigCollection columsConfigCollection = new FxGridColumnsConfigCollection();

            //从数据库获取当前用户是否有控制当前应用表格的相关权限配置
            DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            var virtualstock = UserConfigSetting.PtypeVirtualStock;
            //如果相应配置项记录存在
            if (dt.Rows.Count > 0)
            {
                //对其赋值
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Column 0 of each row holds the grid column code, and column 1 holds its
                    // visibility level as text.
                    string code = dt.Rows[i][0].ToString();
                    string visibleLevel = dt.Rows[i][1].ToString();

                    // An empty level adds nothing, so that column keeps its default grid state.
                    if (!string.IsNullOrEmpty(visibleLevel))
                    {
                        // Convert.ToInt32 throws on non-numeric text. Levels 0, 1 and 2 map to
                        // hidden, visible-editable and visible-read-only. Any other number is
                        // ignored, like an empty level.
                        int ColumnVisibles = Convert.ToInt32(visibleLevel);
                        if (ColumnVisibles == 0)
                        {
                            columsConfigCollection.AddVisible(code, false);
                        }
                        else if (ColumnVisibles == 1)
                        {
                            columsConfigCollection.Add(code, DatafieldStatus.Visible, DatafieldStatus.Editable);
                        }
                        else if (ColumnVisibles == 2)
                        {
                            columsConfigCollection.Add(code, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                        }
                    }
                }
            }
            // Returns an empty collection when the user has no configuration rows.
            return columsConfigCollection;
        }


        #endregion

        #region WebMehods
        /// <summary>
        /// Loads a bill by id with the same mapper shape as Initialize, but with no ModifyAuditBill
        /// check.
        /// </summary>
        [WebMethod]
        public SubcontractStockBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            var bManager = this.Resolve<ISubcontractBillManager>();
            var loadBillMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillTypes }, BillTypes);
            return bManager.LoadBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(loadBillMapper);
        }
        /// <summary>
        /// Session tenant and EID overwrite any values the client sent, so the save runs under the
        /// logged-in user. The record is logged as an Add operation.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractStockBillIndex_SaveDto dto)
        {
            var bManager = this.Resolve<ISubcontractBillManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var saveMapper = new DefaultBillObjectMapper<SubcontractStockBillIndex_SaveDto>(dto, BillTypes);
            return bManager.SaveWithNull<SubcontractStockBillIndex_SaveDto>(saveMapper);
        }
        /// <summary>
        /// Goes through IPassVchManager with a PassBillObjectMapper instead of the subcontract bill
        /// manager. It is logged under the draft-save operation type.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.保存草稿)]
        public BillResultOutput Pass(SubcontractStockBillIndex_SaveDto dto)
        {
            var bManager = this.Resolve<IPassVchManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var saveMapper = new PassBillObjectMapper<SubcontractStockBillIndex_SaveDto>(dto, BillTypes);
            return bManager.SavePassWithNull<SubcontractStockBillIndex_SaveDto>(saveMapper);
        }
        /// <summary>
        /// Stamps the session tenant and EID like Save, then passes the DTO to the subcontract
        /// auditing manager.
        /// </summary>
        [WebMethod]
        public BillResultOutput Auditing(SubcontractStockBillIndex_SaveDto dto)
        {
            var bManager = this.Resolve<ISubcontractBillAuditingManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var signBillMapper = new DefaultBillObjectMapper<SubcontractStockBillIndex_SaveDto>(dto, BillTypes);
            return bManager.Auditing<SubcontractStockBillIndex_SaveDto>(signBillMapper);
        }
        /// <summary>
        /// Only the bill id and bill type come from the client entity, and the EID comes from the
        /// session. The bill type here is the client's value, not BillTypes.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Modify)]
        public ResultOutput RevokeAuditBill(SubcontractStockBillIndex_SaveDto enity)
        {
            RevokeAuditParams param = new RevokeAuditParams();
            param.BillnumberID = enity.BillNumberID;
            param.BillType = enity.BillType;
            param.EID = SessionManager.EID;
            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(param);
        }
        /// <summary>
        /// The refreshparams argument is not read. A fresh bill is built from the page's
        /// BillNumberId with NewBill, giving the page a blank bill after a save.
        /// </summary>
        [WebMethod]
        public SubcontractStockBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            var bManager = this.Resolve<ISubcontractBillManager>();
            var loadBillMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            return bManager.NewBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(loadBillMapper);
        }
        /// <summary>
        /// 用于匹配，以传入参数多个商品
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            if (ptypeList[0].IsProduct)
            {
                //采购计划匹配用总库存
                return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            }
            else
            {
                return PublicAppService.MultGoodsStocksQTY(ptypeList);
            }
        }
        /// <summary>
        /// Passes typeid and type straight through to PublicAppService.GetBaseData and returns
        /// whatever object it produces.
        /// </summary>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }
        /// <summary>
        /// Passes the goods list to PublicAppService.MultGoodsSubcontractQty unchanged and returns
        /// its result.
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsSubcontractQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsSubcontractQty(ptypeList);
        }
        /// <summary>
        /// Bill number generation is delegated to PublicAppService.GetBillCode.
        /// </summary>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }
        /// <summary>
        /// The goods search list and the bill header go through together, so the service can
        /// resolve entries against the header.
        /// </summary>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }
        /// <summary>
        /// 用于匹配，以传入参数多个商品    虚仓
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        /// 获取商品 有效天数属性
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }

        /// <summary>
        /// 根据往来单位和员工获取 员工信息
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
        /// 委外加工获取商品成本价
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="BID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetSubcontractCostPrice(int PID, int BID, decimal Qty)
        {
            return PublicAppService.GetSubcontractCostPrice(PID, BID, Qty);
        }


        /// <summary>
        /// 获取虚仓账存、实存、车间实存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty)
        {
            return PublicAppService.MultGoodsQty(ptypeList, hasAccountqty, hasFactqty, hasWorkshopqty);
        }

        /// <summary>
        /// 获取移动平均成本价
        /// </summary>
        /// <param name="PID">商品编号</param>
        /// <param name="KID">仓库编号</param>
        /// <param name="Qty">计算成本的数量</param>
        /// <returns>移动平均成本价</returns>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        /// <summary>
        /// 根据仓库id查询默认库位
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            // The parameterized query takes the cargo rows marked IsDefault=1 for warehouse kid.
            const string sql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";
            // The using block disposes the connection even when the query throws.
            using (IDbContext conn = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // FirstOrDefault returns null when the warehouse has no default cargo. If several
                // rows are flagged, the first one returned wins.
                return conn.Query<CargoStockDto>(sql, new { kid }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取可用车间实存
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsWorkShopsQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsWorkShopsQTY(ptypeList);
        }

        /// <summary>
        /// 序列号
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// The param argument is not read. BillNumberID 0 always yields a new bill template.
        /// </summary>
        [WebMethod]
        public SubcontractStockBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            var bManager = this.Resolve<ISubcontractBillManager>();
            var loadBillMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = 0, BillType = BillTypes }, BillTypes);
            return bManager.NewBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(loadBillMapper);
        }
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to defaults: billNumberID -1, falg 1 and IsIni false. The
            // values are then passed on with this page's bill type.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, IsIni);
        }
        /// <summary>
        /// Takes the BillAssist object from the client and returns the version filled in by the
        /// service.
        /// </summary>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion
    }
}
