/*
 * Serves the self-made overflow bill page. Initialize fills Context with the loaded or new bill
 * and the user-configuration flags the page renders with. Web methods then save, pass, audit,
 * revoke audit and reload the bill through managers resolved per call. Every bill call is keyed by
 * the fixed BillTypes value. Most lookups forward to PublicAppService, which the constructor
 * resolves before any other member runs. Two methods query the database directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeOverFlow
{
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadeOverFlowBillLimitValidator), SelfMadeOverFlowBillPagePowerItem.SeePage)]
    public class SelfMadeOverFlowBill : BillBaseController<SelfMadeOverFlowBillPageParams>, IBillPages, IGridConfigColumns
    {
        protected BillUISearchUtil billUISearchUtils;
        /// <summary>
        /// Fixed bill type handed to every bill mapper, the revoke-audit parameters and the
        /// previous/next bill lookup in this controller.
        /// </summary>
        public TelriDor.Web.Models.BillType BillTypes
        {
            get
            {
                return TelriDor.Web.Models.BillType.SELFMADE_OVERFLOW_VCHTYPE;
            }
        }
        /// <summary>
        /// Get-only, so it is set only in the constructor and is shared by Initialize and the web
        /// methods.
        /// </summary>
        public IPublicAppService PublicAppService
        {
            get;
        }
        /// <summary>
        /// Builds the page state in Context from pageParams. The "Bill" entry depends on
        /// BillNumberId and ModifyAuditBill, and the remaining entries come from user
        /// configuration.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var manager = Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);

            // Id 7 with ModifyAuditBill 0 loads bill 7. Id 0 with ModifyAuditBill 0 creates a new
            // bill. Any id with ModifyAuditBill 1 leaves "Bill" unset, so the mapper built above
            // goes unused.
            if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                Context["Bill"] = manager.LoadBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }
            else if (pageParams.ModifyAuditBill != 1)///款式且审核单据进行修改单据时不初始化
            {
                Context["Bill"] = manager.NewBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // These three flags need both the user setting and the service's permission for date
            // and goods-number costing, so either one can switch them off.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["IfUseWorkShop"] = UserConfigSetting.SelfMadeUseMultipleWorkShop;
            Context["IsUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;

            //输入框可见性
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

            Context["DefaultPrices"] = Resolve<BillPublicService.Common.Dto.PrePrice.PriceNameSetUtils>().GetStockPriceTypeList(1, BillPublicService.Common.Dto.PrePrice.PriceNameEnum.GoodsCostPrice);
        }

        /// <summary>
        /// Runs before Initialize or any web method, so PublicAppService is already resolved when
        /// they call it.
        /// </summary>
        public SelfMadeOverFlowBill()
        {
            PublicAppService = this.Resolve<IPublicAppService>();
            this.billUISearchUtils = new BillUISearchUtil();
        }

        /// <summary>
        /// Builds per-column visibility from the service's table, reading the field name from
        /// column 0 and a visibility code from column 1.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection configCollection = new FxGridColumnsConfigCollection();
            DataTable dataTable = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            var virtualStockVisible = UserConfigSetting.PtypeVirtualStock;
            if (dataTable.Rows.Count > 0)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    string ptypefield = dataTable.Rows[i][0].ToString();
                    string ptypefieldvisiblenum = dataTable.Rows[i][1].ToString();
                    // Rows with an empty code are skipped. A code other than 0, 1 or 2 adds
                    // nothing, and a non-numeric code makes Convert.ToInt32 throw.
                    if (!string.IsNullOrEmpty(ptypefieldvisiblenum))
                    {
                        int ptypevisiblenum = Convert.ToInt32(ptypefieldvisiblenum);
                        if (ptypevisiblenum == 0)
                        {
                            //当商品列中不显示，则不显示
                            configCollection.AddVisible(ptypefield, false);
                        }
                        else if (ptypevisiblenum == 1)
                        {
                            //当商品列中显示
                            configCollection.Add(ptypefield, DatafieldStatus.Visible, DatafieldStatus.Visible);
                        }
                        else if (ptypevisiblenum == 2)
                        {
                            //当商品列中显示，新建不显示
                            configCollection.Add(ptypefield, DatafieldStatus.Visible, DatafieldStatus.Hidden);
                        }
                    }
                }
            }
            return configCollection;
        }

        /// <summary>
        /// Loads the given bill id directly and does not look at ModifyAuditBill, unlike
        /// Initialize.
        /// </summary>
        [WebMethod]
        public SelfMadeStockBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            var manager = Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillTypes }, BillTypes);
            return manager.LoadBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeStockBillIndex_SaveDto dto)
        {
            // Tenant and operator are overwritten from the session, so values posted by the client
            // are never used for them.
            var manager = Resolve<ISelfMadeBillManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var mapper = new DefaultBillObjectMapper<SelfMadeStockBillIndex_SaveDto>(dto, BillTypes);

            return manager.SaveWithNull<SelfMadeStockBillIndex_SaveDto>(mapper);
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SelfMadeStockBillIndex_SaveDto dto)
        {
            // Passing goes through IPassVchManager and PassBillObjectMapper instead of the
            // self-made bill manager, with the same session stamping as Save.
            var manager = this.Resolve<IPassVchManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var mapper = new PassBillObjectMapper<SelfMadeStockBillIndex_SaveDto>(dto, BillTypes);
            return manager.SavePassWithNull<SelfMadeStockBillIndex_SaveDto>(mapper);
        }

        [WebMethod]
        public BillResultOutput Auditing(SelfMadeStockBillIndex_SaveDto dto)
        {
            // Auditing uses its own auditing manager but the same session stamping and mapper type
            // as Save.
            var manager = this.Resolve<ISelfMadeBillAuditingManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var mapper = new DefaultBillObjectMapper<SelfMadeStockBillIndex_SaveDto>(dto, BillTypes);
            return manager.AuditingWithNull<SelfMadeStockBillIndex_SaveDto>(mapper);
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SelfMadeStockBillIndex_SaveDto enity)
        {
            // Only the bill id is read from the posted bill; the type is this page's bill type and
            // the operator comes from the session.
            var param = new RevokeAuditParams();
            param.BillnumberID = enity.BillNumberID;
            param.BillType = BillTypes;
            param.EID = SessionManager.EID;
            var manager = this.Resolve<BillPublicService.Auditing.IBillAuditingProvider>();
            return manager.RevokeAuditBill(param);
        }

        [WebMethod]
        public SelfMadeStockBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)//刷新
        {
            var manager = Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            return manager.NewBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            if (ptypeList[0].IsProduct)
            {
                return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            }
            else
            {
                return PublicAppService.MultGoodsStocksQTY(ptypeList);
            }
        }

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

        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
                return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }

        [WebMethod]
        public decimal? GetWorkShopCostPrice(int PID, int WID, decimal Qty)
        {
            var bmstrSQL = "SELECT dbo.F_GetWorkShopCostingPrice(@pid,@wid,@qty) AS costprice";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var list = dbContext.Query(bmstrSQL, new { pid = PID, wid = WID, qty = Qty }).FirstOrDefault();
                return list.costprice;
            }
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty)
        {
            return PublicAppService.MultGoodsQty(ptypeList, hasAccountqty, hasFactqty, hasWorkshopqty);
        }

        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            var bmstrSQL = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var cargo = dbContext.Query<CargoStockDto>(bmstrSQL, new { kid = kid }).FirstOrDefault();
                return cargo;
            }
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsWorkShopsQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsWorkShopsQTY(ptypeList);
        }

        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        [WebMethod]
        public SelfMadeStockBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            var manager = Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = 0, BillType = BillTypes }, BillTypes);
            return manager.NewBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
    }
}
