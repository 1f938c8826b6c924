/*
 * Runs the self-made loss bill page. Initialize fills the page context with a bill and with
 * settings flags, and the web methods load, create, save, pass, audit and revoke audit on bills.
 * Each bill operation resolves a manager from the container, wraps an input DTO and the fixed bill
 * type in a mapper, and hands the mapper over. Save, pass and audit first stamp the session tenant
 * and EID onto the DTO. Most lookup methods forward to the public app service resolved in the
 * constructor, while GetDefaultCargo queries the database itself. Entry to the page is checked by
 * SelfMadeLossBillLimitValidator with the SeePage power item.
 */
namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeLoss
{
	using Galbenia.Web.Ajax;
	using Galbenia.Web.Script;
	using TelriDor.DbConnection;
	using TelriDor.Web.BillPublicService.Auditing;
	using TelriDor.Web.BillPublicService.Common;
	using TelriDor.Web.BillPublicService.Common.Dto;
	using TelriDor.Web.BillPublicService.UIServices;
	using TelriDor.Web.Config;
	using TelriDor.Web.Core.Billings;
	using TelriDor.Web.Core.Billings.PassVch;
	using TelriDor.Web.Core.Operator;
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
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	[NeedLogin]
    [AuthorityProvider(typeof(SelfMadeLossBillLimitValidator), SelfMadeLossBillPagePowerItem.SeePage)]
    public class SelfMadeLossBill : BillBaseController<SelfMadeLossBillPageParams>, IBillPages, IGridConfigColumns
    {
        #region 公共方法
        /// <summary>
        /// Fixed bill type passed to every mapper built in this class and to the previous/next bill
        /// lookup, so those calls all address self-made loss bills.
        /// </summary>
        public BillType BillTypes { get { return BillType.SELFMADE_LOSS_VCHTYPE; } }
        /// <summary>
        /// Getter-only, so it is assigned once in the constructor and every web method shares that
        /// instance.
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        protected BillUISearchUtil billUISearchUtils;

        #endregion
        [WebMethod]
        public SelfMadeStockBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            var manager = this.Resolve<ISelfMadeBillManager>();
            // The bill type goes into both the input DTO and the mapper, so the manager sees it
            // wherever it reads it from.
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = billnumberID,
                BillType = this.BillTypes
            }, this.BillTypes);
            return manager.LoadBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeStockBillIndex_SaveDto dto)
        {
            var manager = this.Resolve<ISelfMadeBillManager>();
            // Overwrites any tenant and EID sent by the client with the logged-in session's values
            // before the manager sees the DTO.
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var mapper = new DefaultBillObjectMapper<SelfMadeStockBillIndex_SaveDto>(dto, this.BillTypes);
            return manager.Save(mapper);
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SelfMadeStockBillIndex_SaveDto dto)
        {
            // Passing goes through the pass-voucher manager and a PassBillObjectMapper rather than
            // the self-made bill manager used by Save.
            var manager = this.Resolve<IPassVchManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var mapper = new PassBillObjectMapper<SelfMadeStockBillIndex_SaveDto>(dto, this.BillTypes);
            return manager.SavePass(mapper);
        }

        [WebMethod]
        public BillResultOutput Auditing(SelfMadeStockBillIndex_SaveDto dto)
        {
            // Auditing uses its own manager but the same default mapper and session stamping as
            // Save.
            var manager = this.Resolve<ISelfMadeBillAuditingManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var mapper = new DefaultBillObjectMapper<SelfMadeStockBillIndex_SaveDto>(dto, this.BillTypes);
            return manager.Auditing<SelfMadeStockBillIndex_SaveDto>(mapper);
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public ResultOutput RevokeAuditBill(SelfMadeStockBillIndex_SaveDto enity)
        {
            // Unlike the other bill operations, the bill type here comes from the incoming DTO and
            // not from BillTypes; only the EID comes from the session.
            RevokeAuditParams revokeAuditParam = new RevokeAuditParams();
            revokeAuditParam.BillnumberID = enity.BillNumberID;
            revokeAuditParam.BillType = enity.BillType;
            revokeAuditParam.EID = SessionManager.EID;
            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditParam);
        }

        [WebMethod]
        public SelfMadeStockBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            var manager = this.Resolve<ISelfMadeBillManager>();
            // The refresh ignores refreshparams, takes the bill id from the page parameters and
            // calls NewBill, so the page gets new-bill data rather than the saved bill reloaded.
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = this.pageParams.BillNumberId,
                BillType = this.BillTypes
            }, this.BillTypes);
            return manager.NewBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }
        /// <summary>
        /// Builds column visibility from rows of (column name, status) returned for the config ID
        /// and current EID: status 0 hides the column, 1 adds it as Visible/Visible, 2 as
        /// Visible/ReadOnly, and any other number adds nothing.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            var vcols = new FxGridColumnsConfigCollection();
            var dt = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            var virtualStock = UserConfigSetting.PtypeVirtualStock;
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Column 0 of each row holds the grid column name and column 1 its status
                    // code.
                    var colName = dt.Rows[i][0].ToString();
                    var status = dt.Rows[i][1].ToString();
                    // A DB-null status prints as an empty string, so such rows are skipped and the
                    // column gets no entry.
                    if (string.IsNullOrEmpty(status)) continue;
                    // Non-numeric status text makes Convert.ToInt32 throw a FormatException, which
                    // ends the whole method.
                    var statusnum = Convert.ToInt32(status);
                    // For example, a row ("Qty", "2") adds Qty as Visible with ReadOnly, and a row
                    // ("Qty", "5") adds nothing for Qty.
                    if (statusnum == 0)
                    {
                        vcols.AddVisible(colName, false);
                    }
                    else if (statusnum == 1)
                    {
                        vcols.Add(colName, DatafieldStatus.Visible, DatafieldStatus.Visible);
                    }
                    else if (statusnum == 2)
                    {
                        vcols.Add(colName, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                    }

                }
            }
            return vcols;
        }

        #region 商品相关业务
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // Only the first item's IsProduct is read, and it picks the service call for the whole
            // list; an empty list throws ArgumentOutOfRangeException here.
            if (ptypeList[0].IsProduct)
                return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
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
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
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
        public decimal GetWorkShopCostPrice(int PID, int WID, decimal Qty)
        {
            return PublicAppService.GetWorkShopCostPrice(PID, WID, Qty);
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
            // Selects the warehouse's default cargo space, with the warehouse id bound as the @kid
            // parameter.
            string sql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";

            // The database context is created for this call only, and the using block disposes it
            // after the query.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var cargo = db.Query<CargoStockDto>(sql, new
                {
                    kid = kid
                });
                // Returns null when the warehouse has no default cargo row, and the first row when
                // several are flagged default.
                return cargo.FirstOrDefault();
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
            var manager = this.Resolve<ISelfMadeBillManager>();
            // A bill number of 0 asks the manager for a blank bill; the param argument is not
            // read.
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = 0L,
                BillType = this.BillTypes
            }, this.BillTypes);
            return manager.NewBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Keys read from the client hash, with defaults when absent: billNumberID -1, falg 1,
            // IsIni false.
            long kid = param.GetValue("billNumberID", -1L);
            int falg = param.GetValue("falg", 1);
            bool IsIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, kid, falg, IsIni);
        }
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion

        #region 初始化设置
        /// <summary>
        /// Runs on page load: picks which bill goes into the context, then copies user and limit
        /// settings into context entries for the page.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var manager = this.Resolve<ISelfMadeBillManager>();
            // One mapper, built from the page's bill id, is shared by both the load and the
            // new-bill branches below.
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = this.pageParams.BillNumberId,
                BillType = this.BillTypes
            }, this.BillTypes);
            // For example, BillNumberId 15 with ModifyAuditBill 0 loads bill 15, BillNumberId 0 or
            // ModifyAuditBill 2 creates a new bill, and ModifyAuditBill 1 sets no Bill entry at
            // all.
            if (this.pageParams.BillNumberId > 0 && this.pageParams.ModifyAuditBill == 0)
            {
                base.Context["Bill"] = manager.LoadBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }
            else if (this.pageParams.ModifyAuditBill != 1)
            {
                base.Context["Bill"] = manager.NewBill<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }
            base.Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            base.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            base.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Goods number, production date and valid date flags each need both the user setting
            // and AllowDateGoodsnumberCosting, which is called once per flag.
            base.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && this.PublicAppService.AllowDateGoodsnumberCosting();
            base.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && this.PublicAppService.AllowDateGoodsnumberCosting();
            base.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && this.PublicAppService.AllowDateGoodsnumberCosting();
            base.Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            base.Context["IfUseWorkShop"] = UserConfigSetting.SelfMadeUseMultipleWorkShop;
            base.Context["IsUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            base.Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            // IsShow equal to 1 selects MyFlexBlock and sets isshow to false; any other value
            // selects MyFlexBlock2 and sets isshow to true.
            if (this.pageParams.IsShow == 1)
            {
                base.Context["style"] = "MyFlexBlock";
                base.Context["isshow"] = false;
            }
            else
            {
                base.Context["style"] = "MyFlexBlock2";
                base.Context["isshow"] = true;
            }
        }
        #endregion

        /// <summary>
        /// The service is resolved here so PublicAppService is set before Initialize or any web
        /// method reads it.
        /// </summary>
        public SelfMadeLossBill()
        {
            this.PublicAppService = this.Resolve<IPublicAppService>();
            this.billUISearchUtils = new BillUISearchUtil();
        }
    }
}
