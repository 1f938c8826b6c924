/*
 * Serves the web page for self-made material-return bills: it prepares page state, loads and
 * creates bills, saves them, passes them and audits them, and answers many lookup calls from the
 * page. Initialize fills Context with the bill to show and the feature switches that the page
 * reads. The page's save, pass and audit calls build a mapper around the DTO and hand it to a
 * resolved manager. The two app entry points take a JSON bill and fill in its header defaults,
 * department, business type and cargo slots, then derive procedure materials. They then save or
 * pass the bill and, on a WithOk result, log it and run Auditing on the saved id. Most other web
 * methods only forward their arguments to PublicAppService, appSerivce or billUISearchUtils.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.BillPublicService.UIServices.Dtos;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using InSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.InSearchPTypeDto;
using OutSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.OutSearchPTypeDto;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeMaterialBack
{
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadeMaterialBackBillLimitValidator), SelfMadeMaterialBackBillPagePowerItem.SeePage)]
    public partial class SelfMadeMaterialBackBill : BillBaseController<SelfMadeMaterialBackBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes
        {
            // Every mapper, load call and operation log in this page uses this fixed bill type, so
            // the page only ever handles one kind of bill.
            get
            {
                return BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE;
            }
        }

        /// <summary>
        /// 公共服务接口
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 退料单服务接口
        /// </summary>
        public ISelfMadeMaterialBackAppService appSerivce { get; }

        /// <summary>
        /// Created in the constructor and used only by GetPTypeMaterials.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;

        /// <summary>
        /// Context keys set here are what the page reads on first render, so the bill must be
        /// placed in Context before the page is built.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The value stays false unless the bill is generated from a self-made task, where the
            // user's formula-recalc setting takes its place.
            Context["FirstRefreshFormula"] = false;

            ISelfMadeBillManager manager = Resolve<ISelfMadeBillManager>();
            // One mapper, built from the page's BillNumberId, serves both the load path and the
            // new-bill path below.
            DefaultLoadBillObjectMapper<LoadBillInputDto> mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            // An existing id with ModifyAuditBill 0 loads the saved bill; any other case with
            // ModifyAuditBill not 1 builds a new or generated bill. For example, id 0 with flag 0
            // gives a new bill, while id 5 with flag 1 takes neither branch and leaves
            // Context["Bill"] unset here.
            if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                Context["Bill"] = manager.LoadBill<SelfMadeMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }
            else if (pageParams.ModifyAuditBill != 1)
            {
                //编辑已经保存的单据。加载单据 则为非已经保存的单据则调用新增方法 新增的时候要加载默认编制人
                if (this.pageParams.IsSelfMadeTaskGenBill)
                {
                    Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                    // The bill is generated from the task bill named by FromBillNumberId rather
                    // than starting blank.
                    Context["Bill"] = this.appSerivce.GenSelfMadeMaterialBackBill(this.pageParams.FromBillNumberId);
                }
                else
                {
                    Context["Bill"] = manager.NewBill<SelfMadeMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
                }
            }

            //附件相关
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

            // The switches that follow are copied from the user settings. The batch, produce-date
            // and valid-date switches are true only when the user setting is on and
            // AllowDateGoodsnumberCosting also returns true. The serial-print list offers the
            // values 0 (no printing) through 10 serials per row.
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            //如果用户选择使用商品批号管理则获取批次相关信息
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();

            //如果用户选择启用商品生产日期
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();

            //如果用户选择启用商品有效期
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();

            //如果用户打开的是货位管理开关就显示货位信息,货位字段的赋值,单元格的编辑在自定义视图模型
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            //是否双单位
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;

            //商品档案账存数量显示
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;

            //序列号打印下拉框显示
            Context["SerialDropDown"] = "0=不打印,1=1个/行,2=2个/行,3=3个/行,4=4个/行,5=5个/行,6=6个/行,7=7个/行,8=8个/行,9=9个/行,10=10个/行";
            // Last page switch; it is read straight from the user setting, with no further check.
            Context["allowprocessfunction"] = UserConfigSetting.allowprocessfunction;
        }

        /// <summary>
        /// The constructor resolves both services and creates the search helper, so they exist
        /// before Initialize or any web method runs on this instance.
        /// </summary>
        public SelfMadeMaterialBackBill()
        {
            PublicAppService = base.Resolve<IPublicAppService>();
            appSerivce = base.Resolve<ISelfMadeMaterialBackAppService>();
            billUISearchUtils = new BillUISearchUtil();
        }

        #region 列表查询

        /// <summary>
		///列表查询
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Columns that have no row, or no usable state, are never added, so they keep whatever
            // default the grid uses.
            FxGridColumnsConfigCollection collection = new FxGridColumnsConfigCollection();
            // Each row gives the column id in its first cell and the visibility state in its
            // second, looked up by ConfigID and the session employee.
            DataTable table = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            _ = UserConfigSetting.PtypeVirtualStock;
            //给配置文件里的数据绑定状态  0:不可见 1:可见可编辑 2:只读
            if (table.Rows.Count > 0)
            {
                // An empty table skips the loop and an empty collection is returned.
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    string columnId = table.Rows[i][0].ToString();
                    string columnVisible = table.Rows[i][1].ToString();
                    // Rows whose state text is empty are skipped. A state outside 0, 1 and 2 adds
                    // nothing either.
                    if (!string.IsNullOrEmpty(columnVisible))
                    {
                        int visibleState = Convert.ToInt32(columnVisible);
                        if (visibleState == 0)
                        {
                            collection.AddVisible(columnId, false);
                        }
                        else if (visibleState == 1)
                        {
                            // State 1 makes the column editable in both positions.
                            collection.Add(columnId, DatafieldStatus.Editable, DatafieldStatus.Editable);
                        }
                        else if (visibleState == 2)
                        {
                            // State 2 keeps the first status Editable but makes the second
                            // ReadOnly.
                            collection.Add(columnId, DatafieldStatus.Editable, DatafieldStatus.ReadOnly);
                        }
                    }
                }
            }
            return collection;
        }

        #endregion 列表查询

        #region 保存审核其他操作

        /// <summary>
        /// 保存已经封装好的数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeMaterialBackBillIndexDto dto)
        {
            // A plain save only; no audit is run. The operation log comes from the attribute.
            ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
            DefaultBillObjectMapper<SelfMadeMaterialBackBillIndexDto> map = new DefaultBillObjectMapper<SelfMadeMaterialBackBillIndexDto>(dto, BillTypes);
            return manager.Save<SelfMadeMaterialBackBillIndexDto>(map);
        }

        /// <summary>
        /// 单据保存进并且直接审核单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SelfMadeMaterialBackBillIndexDto dto)
        {
            // Saves the bill and passes it in one call through the pass-voucher manager instead of
            // the bill manager.
            IPassVchManager vchManager = base.Resolve<IPassVchManager>();
            PassBillObjectMapper<SelfMadeMaterialBackBillIndexDto> map = new PassBillObjectMapper<SelfMadeMaterialBackBillIndexDto>(dto, BillTypes);
            return vchManager.SavePass<SelfMadeMaterialBackBillIndexDto>(map);
        }

        /// <summary>
        /// App entry point: the bill arrives as a JSON string and gets its server-side defaults
        /// before saving. A WithOk save goes straight on to auditing.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput SaveBackBillByApp(int EID, string bill)
        {
            // Every field that the JSON omits keeps the DTO's default until it is filled in below.
            var dto = JsonConvert.DeserializeObject<SelfMadeMaterialBackBillIndexDto>(bill);

            ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
            // Only new bills (id zero or below) ask for a bill code; an existing bill keeps the
            // code it carries.
            if (dto.BillNumberID <= 0)
            {
                var billcode = new GetBillCodeEntity();
                billcode.BillType = dto.BillType;
                billcode.BillNumberID = dto.BillNumberID;
                billcode.BillDate = dto.BillDate;
                billcode.SID = 2;
                var code = appSerivce.GetBillCode(billcode);
                dto.BillCode = code;
            }

            // The header values set here overwrite whatever the JSON sent. The maker is the
            // session employee, while the department below comes from dto.EID.
            dto.ImportType = -900;
            dto.MakerName = "制单人";
            dto.SID = 2;
            dto.Maker = SessionManager.EID;
            dto.SFullName = "默认分支机构";

            // One database context serves the department, business-type and cargo lookups and is
            // also handed to GenerateProcedureMaterial. It is disposed before the save, which runs
            // through the manager.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The same parameter collection is reused for every later query in this block.
                var param = new SqlDbParameters();
                param.Add("@EID", dto.EID);
                // Finds the department of the employee in dto.EID by joining employee to
                // department, and copies its id and full name to the header.
                var dept = db.SelectFirstRow(@"select A.did,A.fullname From Bas_Department A inner join Bas_Employee B ON A.DID = B.DID where B.EID = @EID ", param);
                dto.DID = dept.GetValue<int>("did");
                dto.DFullName = dept.GetValue<string>("fullname");

                param.Add("@billtype", dto.BillType);
                // Takes the first business-type id for this bill type; QueryFirstOrDefault gives 0
                // when none exists.
                var actionCode = db.QueryFirstOrDefault<int>("select top 1 id from Sys_BusinessType where BillType=@billtype", param);
                dto.OtherInOutType = actionCode;

                // Each detail gets its list position as row index and the header SID. A detail
                // with no cargo slot (CargoID 0 or below) takes the slot found for its KID, or 0
                // if none is found.
                dto.Details.ForEach(item =>
                {
                    item.__RowIndex = dto.Details.IndexOf(item);
                    item.SID = dto.SID;
                    param.Add("@kid", item.KID);
                    if(item.CargoID <= 0)
					{
                        item.CargoID = db.QueryFirstOrDefault<int>("select CargoID from Bas_CargoType where KID=@kid ", param);
                    }                     
                });

                // Products only get a row index and the SID; they get no cargo lookup.
                dto.Products.ForEach(item =>
                {
                    item.__RowIndex = dto.Products.IndexOf(item);
                    item.SID = dto.SID;
                });

                //获取工序用料反算单据
                appSerivce.GenerateProcedureMaterial(dto, db);
            }

            // The log type comes from the incoming id, so a new bill is logged as 保存草稿 even after
            // the save gives it an id.
            var logType = dto.BillNumberID > 0 ? BillOperationType.Modify : BillOperationType.保存草稿;

            DefaultBillObjectMapper<SelfMadeMaterialBackBillIndexDto> map = new DefaultBillObjectMapper<SelfMadeMaterialBackBillIndexDto>(dto, BillTypes);
            var result = manager.Save<SelfMadeMaterialBackBillIndexDto>(map);
            // Logging and auditing happen only when there are no errors and the result type is
            // WithOk. Any other result, including one with errors, is returned as the save
            // produced it.
            if (result.Errors == null || result.Errors.Count == 0)
            {
                if (result.Result.Type == MsgType.WithOk || result.Result.Type == MsgType.WithOk)
                {
                    //保存审核日志
                    BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE, "dbo.Bill_SelfMadeIndex", true, logType);
                    if (result.Result.Type == MsgType.WithOk)
                    {
                        // The id from the save replaces the incoming one so Auditing works on the
                        // stored bill. For example, a new bill saved as 1234 is audited as 1234,
                        // and the audit result is returned in place of the save result.
                        dto.BillNumberID = result.Result.BillNumberid;
                        return this.Auditing(dto);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Prepares the JSON bill the same way as SaveBackBillByApp but saves it through SavePass,
        /// and always logs it as Pass.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput PassBackBillByApp(int EID, string bill)
        {
            var dto = JsonConvert.DeserializeObject<SelfMadeMaterialBackBillIndexDto>(bill);
            var logType = BillOperationType.Pass;
            IPassVchManager vchManager = base.Resolve<IPassVchManager>();
            // As in the save path, only new bills ask for a code.
            if (dto.BillNumberID <= 0)
            {
                var billcode = new GetBillCodeEntity();
                billcode.BillType = dto.BillType;
                billcode.BillNumberID = dto.BillNumberID;
                billcode.BillDate = dto.BillDate;
                billcode.SID = 2;
                var code = appSerivce.GetBillCode(billcode);
                dto.BillCode = code;
            }

            // The fixed header values here match the save path; the maker is still the session
            // employee.
            dto.ImportType = -900;
            dto.Maker = SessionManager.EID;
            dto.SID = 2;
            dto.MakerName = "制单人";
            dto.SFullName = "默认分支机构";

            // The context is shared by the lookups and procedure-material generation and is closed
            // before SavePass runs.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var param = new SqlDbParameters();
                param.Add("@EID", dto.EID);
                var dept = db.SelectFirstRow(@"select A.did,A.fullname From Bas_Department A inner join Bas_Employee B ON A.DID = B.DID where B.EID = @EID ", param);
                dto.DID = dept.GetValue<int>("did");
                dto.DFullName = dept.GetValue<string>("fullname");

                param.Add("@billtype", dto.BillType);
                var actionCode = db.QueryFirstOrDefault<int>("select top 1 id from Sys_BusinessType where BillType=@billtype", param);
                dto.OtherInOutType = actionCode;

                // Cargo defaulting follows the same rule as the save path; the SID is set after
                // the cargo lookup.
                dto.Details.ForEach(item =>
                {
                    item.__RowIndex = dto.Details.IndexOf(item);
                    param.Add("@kid", item.KID);
                    if(item.CargoID <= 0)
					{
                        item.CargoID = db.QueryFirstOrDefault<int>("select CargoID from Bas_CargoType where KID=@kid ", param);
                    }
                    item.SID = dto.SID;
                });

                dto.Products.ForEach(item =>
                {
                    item.__RowIndex = dto.Products.IndexOf(item);
                    item.SID = dto.SID;
                });

                //获取工序用料反算单据
                appSerivce.GenerateProcedureMaterial(dto, db);
            }

            // A pass mapper is used here, not the plain bill mapper, so the save and the pass
            // happen together.
            PassBillObjectMapper<SelfMadeMaterialBackBillIndexDto> map = new PassBillObjectMapper<SelfMadeMaterialBackBillIndexDto>(dto, BillTypes);

            var result = vchManager.SavePass<SelfMadeMaterialBackBillIndexDto>(map);
            // On a clean WithOk result, the log is written and the bill is then audited under the
            // id returned by SavePass.
            if (result.Errors == null || result.Errors.Count == 0)
            {
                if (result.Result.Type == MsgType.WithOk || result.Result.Type == MsgType.WithOk)
                {
                    //保存审核日志
                    BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE, "dbo.Bill_SelfMadeIndex", true, logType);
                    if (result.Result.Type == MsgType.WithOk)
                    {
                        dto.BillNumberID = result.Result.BillNumberid;
                        return this.Auditing(dto);
                    }
                }
            }

            // Reached when there are errors or the result is not WithOk; the pass result is
            // returned unchanged.
            return result;
        }

        #endregion 保存审核其他操作

        #region 其他操作

        /// <summary>
        /// 第一次载入单据根据billnumberID加载单据数据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeMaterialBackBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Loads an existing bill by the id the caller passes, not by the page parameter.
            ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
            DefaultLoadBillObjectMapper<LoadBillInputDto> mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = billnumberID,
                BillType = BillTypes
            }, BillTypes);

            return manager.LoadBill<SelfMadeMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 单据审核方法,重新加载审核之前的所有数据并进行判断
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SelfMadeMaterialBackBillIndexDto dto)
        {
            // Called by the page and also at the end of both app entry points once a save or pass
            // returns WithOk.
            ISelfMadeBillAuditingManager manager = base.Resolve<ISelfMadeBillAuditingManager>();
            DefaultBillObjectMapper<SelfMadeMaterialBackBillIndexDto> map = new DefaultBillObjectMapper<SelfMadeMaterialBackBillIndexDto>(dto, BillTypes);
            return manager.Auditing<SelfMadeMaterialBackBillIndexDto>(map);
        }

        /// <summary>
        /// 撤消审核
        /// </summary>
        /// <param name="enity"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SelfMadeMaterialBackBillIndexDto enity)
        {
            // Only the id and type come from the entity; the employee undoing the audit is always
            // the session user.
            RevokeAuditParams input = new RevokeAuditParams();
            input.BillnumberID = enity.BillNumberID;
            input.BillType = enity.BillType;
            input.EID = SessionManager.EID;
            return base.Resolve<IBillAuditingProvider>().RevokeAuditBill(input);
        }

        [WebMethod]
        public SelfMadeMaterialBackBillIndex_LoadBillDto LoadTaskBill(string billnumberIDs, string DetailIDs, int Kid, int CargoId)
        {
            // Builds the bill from the chosen task bills and detail rows, using the given
            // warehouse and cargo slot.
            return this.appSerivce.LoadTaskBill(billnumberIDs, DetailIDs, Kid, CargoId);
        }

        /// <summary>
        /// 保存单据获取单据号码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // Forwards to the public service; the bill keeps no code of its own here.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 保存刷新方法
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeMaterialBackBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Returns a new-bill DTO from NewBill, using a mapper built from the page's
            // BillNumberId, so the page can start its next entry.
            ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
            DefaultLoadBillObjectMapper<LoadBillInputDto> mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            return manager.NewBill<SelfMadeMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 获取单据保存加载其他单据的url
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The load url depends only on the bill type given.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        ///商品数据
        /// </summary>
        /// <param name="inSearchPType">入参</param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Returns the full goods records for the goods the user has chosen.
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        [WebMethod]
        public List<OutSearchPtypeMaterialDto> GetPTypeMaterials(BillType billtype, int ifGetLastMatr, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            // The only use of the search helper; ifGetLastMatr is passed through as it was given.
            return this.billUISearchUtils.GetPTypeMaterials(billtype, ifGetLastMatr, inSearchPType);
        }
        #region 商品库存、注意切换分支机构不需要刷新UI数据、载入单据时刷新UI数据

        /// <summary>
        /// 获取商品仓位库存数量专用注意换分支机构如果涉及到仓位数据同样要请后后台数据一并刷新
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            // With no billtype given, the default value 0 is passed on.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 获取多个商品的车间库存数量和账存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsWorkShopsQTY(List<PtypeStockDto> ptypeList)
        {
            // Results come back as the same DTO type that was sent in.
            return PublicAppService.MultGoodsWorkShopsQTY(ptypeList);
        }

        /// <summary>
        /// 根据商品车间获取车间成本价
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="WID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetWorkShopCostPrice(int PID, int WID, decimal Qty)
        {
            // Cost is asked for per goods item, workshop and quantity.
            return PublicAppService.GetWorkShopCostPrice(PID, WID, Qty);
        }

        /// <summary>
        /// 获取默认仓位
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            // The aliases match the CargoStockDto properties, so Query can map the rows onto it.
            string sql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";
            using (IDbContext c = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Returns the first default slot of the warehouse, or null if it has none.
                return c.Query<CargoStockDto>(sql, new { kid = kid }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 取生产批号数据源(库存查询)
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            // The filter values in param are what the batch list is drawn from.
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        #endregion 商品库存、注意切换分支机构不需要刷新UI数据、载入单据时刷新UI数据

        /// <summary>
        /// 是否存在促销数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            // A plain yes/no from the public service, with no input.
            return PublicAppService.GetExistPromotionData();
        }
        /// <summary>
        /// 取商品档案库存金额
        /// </summary>
        /// <param name="param">入参,参数为空的不需要查询该数据</param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // Entries left empty in the input mean that data is not queried.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 取序列号商品数据用以录入
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            // Serial goods come back ready for entry.
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// 取员工、产线数据详细
        /// </summary>
        /// <param name="wid">产线ID</param>
        /// <param name="eid">员工ID</param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetWtypeEmployeeInfo(int wid, int eid)
        {
            // Returns details for the given production line and employee.
            return PublicAppService.GetWtypeEmployeeInfo(wid, eid);
        }

        /// <summary>
        /// 前台专用
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Both arguments go to the service unchanged, and the result comes back as an untyped
            // object.
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
		///根据单据依赖关系获取其他单据ID
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // The same BillAssist object type is sent and returned.
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
		///是否月结判断
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public long CkeackBillIfMonthProc(long BillNumberID, int BillType)
        {
            // The returned long is passed on from the service as it comes.
            return PublicAppService.CkeackBillIfMonthProc(BillNumberID, BillType);
        }

        /// <summary>
		///获取条码查询数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // The barcode text goes to the service unchanged.
            return PublicAppService.GetPTypeCode(inputCode);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            // Custom header data is fetched by the given bill type.
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty)
        {
            // The three flags pick which quantities the service fills in.
            return PublicAppService.MultGoodsQty(ptypeList, hasAccountqty, hasFactqty, hasWorkshopqty);
        }

        /// <summary>
        ///取新单数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeMaterialBackBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // Always builds a blank bill with id 0; the param argument plays no part.
            ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
            DefaultLoadBillObjectMapper<LoadBillInputDto> mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = 0, BillType = BillTypes }, BillTypes);
            return manager.NewBill<SelfMadeMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            //获取参数
            var billNumberId = param.GetValue("billNumberID", -1L);
            // Missing keys fall back to id -1, falg 1 and IsIni false before the call.
            var falg = param.GetValue("falg", 1);
            var isIni = param.GetValue("IsIni", false);

            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberId, falg, isIni);
        }

        /// <summary>
        /// 获取多个商品的库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // The first entry's IsProduct flag chooses the stock query for the whole list.
            if (ptypeList[0].IsProduct)
            {
                return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            }
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }


        /// <summary>
        /// 获取多个商品的库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // As above, the first entry decides; the non-product query is called with false.
            if (ptypeList[0].IsProduct)
            {
                return PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(ptypeList);
            }
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }


        /// <summary>
        /// 根据商品批号获取商品成本价，用于批次库存更改数量的时候更新商品批号成本价
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            // Returns the cost price for the given goods, warehouse and quantity.
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        #endregion 其他方法
    }
}
