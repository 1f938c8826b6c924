/*
 * Serves the self-made material bill page: web methods that create, load, save, pass, audit and
 * reverse-audit a bill, plus lookups for goods, stock, cargo spaces, costs, serials and base data.
 * Initialize runs before the page renders and fills the Context dictionary with the bill object
 * and a set of feature flags. Save and audit calls wrap the incoming DTO in an object mapper
 * tagged with BillTypes and hand it to a resolved manager. The two app entry points deserialize a
 * JSON bill, fill header and row fields from the session and the database, save or save-pass it,
 * and on a WithOk result chain into Auditing. Most lookup methods forward to PublicAppService,
 * while CanAllModify and GetDefaultCargo query the database themselves.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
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
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using InSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.InSearchPTypeDto;
using OutSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.OutSearchPTypeDto;
using SqlParameters = JalviTec.ORM.SqlParameters;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeMaterial
{
    /// <summary>
    /// The attributes require a login and gate the page on the SeePage power item, which
    /// SelfMadeMaterialBillLimitValidator checks.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadeMaterialBillLimitValidator), SelfMadeMaterialBillPagePowerItem.SeePage)]
    public class SelfMadeMaterialBill : BillBaseController<SelfMadeMaterialBillPageParams>, IBillPages, IGridConfigColumns
    {
        #region [====字段====]
        /// <summary>
        /// Created in the constructor and read only by GetPTypeMaterials.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;
        #endregion

        /// <summary>
        /// Every mapper, load input, operation-log record and next/previous lookup in this class
        /// passes this constant, so all operations act on the self-made material bill type only.
        /// </summary>
        public Models.BillType BillTypes
        {
            get
            {
                return Models.BillType.SELFMADE_MATERIALBILL_VCHTYPE;
            }
        }

        /// <summary>
        /// 其他模块对系統模塊的服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 单据应用服务
        /// </summary>
        public ISelfMadeMaterialAppService appSerivce { get; }

        /// <summary>
        /// Picks one of three ways to get the bill: load an existing one, load it for full
        /// modification, or build a new one from a task or from scratch. The feature flags are set
        /// after that, whichever path ran.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Defaults to false; only the task-generated path below replaces it with the user's
            // formula-recalculation setting, so the page recalculates formula quantities only for
            // bills built from a task.
            Context["FirstRefreshFormula"] = false;
            var _billManager = Resolve<Manufacture.Core.Application.ISelfMadeBillManager>();
            var _dto = new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes };
            var _handler = new DefaultLoadBillObjectMapper<LoadBillInputDto>(_dto, BillTypes);
            // Any BillNumberId above zero is treated as an existing bill; zero or a negative id
            // means a new bill.
            if (pageParams.BillNumberId > 0)
            {
                // A ModifyAuditBill of 0 is a normal load. Any other value goes through
                // LoadAllModifyBill, which returns a different DTO type,
                // SelfMadeMeterialBillIndex_AllModifyLoadBillDto, under the same "Bill" key.
                if (pageParams.ModifyAuditBill == 0)
                {
                    Context["Bill"] = _billManager.LoadBill<SelfMadeMeterialBillIndex_LoadBillDto, LoadBillInputDto>(_handler);
                }
                else
                {
                    Context["Bill"] = LoadAllModifyBill(pageParams.BillNumberId);
                }
            }
            else
            {
                if (pageParams.IsSelfMadeTaskGenBill)
                {
                    Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;//配方量重算标记
                    // The new bill is generated from the source task bill given by
                    // FromBillNumberId rather than from a blank template.
                    Context["Bill"] = appSerivce.GenSelfMadeMaterialBill(pageParams.FromBillNumberId);
                }
                else
                {
                    Context["Bill"] = _billManager.NewBill<SelfMadeMeterialBillIndex_LoadBillDto, LoadBillInputDto>(_handler);
                }
            }
            // 上传文件数
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

            //是否自动生成自定义编码
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // The goods-number, production-date and valid-date flags each need both the user
            // setting and AllowDateGoodsnumberCosting to be true. The service call is made once
            // for each of the three flags.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();//是否启用批次管理
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();//是否启用生产日期
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();//是否启用有效日期
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;//是否启用仓位管理
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;     //是否启用双计量单位管理
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;//商品档案是否启动台账数量
            // A literal "value=text" list for the page's serial-print dropdown: 0 means no
            // printing, and 1 to 10 give that many serials per printed line.
            Context["SerialDropDown"] = "0=不打印,1=1个/行,2=2个/行,3=3个/行,4=4个/行,5=5个/行,6=6个/行,7=7个/行,8=8个/行,9=9个/行,10=10个/行";
            Context["allowprocessfunction"] = UserConfigSetting.allowprocessfunction;

            // The month-end closing date is passed to the page along with the other settings.
            Context["MonthProcDate"] = StypeMonthProcSetting.MonthProcDate; //月结日期
        }

        /// <summary>
        /// The services are resolved here. The constructor always runs before Initialize or any web
        /// method, so PublicAppService and appSerivce are already set when those members use them.
        /// </summary>
        public SelfMadeMaterialBill()
        {
            this.PublicAppService = Resolve<IPublicAppService>();
            this.billUISearchUtils = new BillUISearchUtil();
            this.appSerivce = Resolve<ISelfMadeMaterialAppService>();
        }

        /// <summary>
        /// 字段控制
        /// </summary>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            var _config = new FxGridColumnsConfigCollection();
            // Each returned row carries the column name in field 0 and a visibility code in field
            // 1. The rows are read for the grid config ID and the current session's EID.
            var dtSourceData = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            //虚拟库存是否启用
            var virtualStockEnable = UserConfigSetting.PtypeVirtualStock;
            if (dtSourceData.Rows.Count > 0)
            {
                for (int i = 0; i < dtSourceData.Rows.Count; i++)
                {
                    var _columnName = dtSourceData.Rows[i][0].ToString();
                    var _vol = dtSourceData.Rows[i][1].ToString();
                    // Rows with an empty code are skipped, and Convert.ToInt32 throws on a
                    // non-numeric code.
                    if (!string.IsNullOrEmpty(_vol))
                    {
                        // Code 0 hides the column, 1 makes it editable and visible, and 2 makes it
                        // editable but hidden; any other number adds nothing. For example, the row
                        // ("Qty","2") becomes Add("Qty", Editable, Hidden).
                        var vol = Convert.ToInt32(_vol);
                        if (vol == 0)
                            _config.AddVisible(_columnName, false);
                        else if (vol == 1)
                            _config.Add(_columnName, DatafieldStatus.Editable, DatafieldStatus.Visible);
                        else if (vol == 2)
                            _config.Add(_columnName, DatafieldStatus.Editable, DatafieldStatus.Hidden);
                    }
                }
            }
            return _config;
        }

        #region 单据操作方法

        #region [====Pass审核单据====]

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Pass(SelfMadeMaterialBillIndexDto dto)
        {
            // Passing goes through IPassVchManager.SavePass with a PassBillObjectMapper, unlike
            // Save, which uses the self-made bill manager. The log attribute records it as a
            // Modify.
            var _manager = Resolve<IPassVchManager>();
            var _handler = new PassBillObjectMapper<SelfMadeMaterialBillIndexDto>(dto, BillTypes);

            return _manager.SavePass<SelfMadeMaterialBillIndexDto>(_handler);
        }

        #endregion [====Pass审核单据====]

        #region [====Save保存单据====]

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeMaterialBillIndexDto dto)
        {
            var _manager = Resolve<Manufacture.Core.Application.ISelfMadeBillManager>();
            // The mapper pairs the DTO with BillTypes so the manager knows which bill kind it is
            // saving.
            var _handler = new DefaultBillObjectMapper<SelfMadeMaterialBillIndexDto>(dto, BillTypes);
            return _manager.Save<SelfMadeMaterialBillIndexDto>(_handler);
        }
        #endregion [====Save保存单据====]

        #region [====保存并审核(PC单据)====]

        /// <summary>
        /// 保存并审核单据
        /// </summary>
        /// <param name="EID">操作员Id</param>
        /// <param name="bill">要操作的单据数据</param>
        /// <returns>客户端数据返回供客户端解析处理</returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput SaveBillByApp(int EID, string bill)
        {
            //是 新增别 或 修改
            SelfMadeMaterialBillIndexDto dto = JsonConvert.DeserializeObject<SelfMadeMaterialBillIndexDto>(bill);
            // The log type is fixed here, before saving, because dto.BillNumberID is later
            // overwritten with the saved id. An id above 0 logs as Modify and 0 or below as Add.
            var _operationType = dto.BillNumberID > 0 ? BillOperationType.Modify : BillOperationType.Add;
            var _manager = Resolve<Manufacture.Core.Application.ISelfMadeBillManager>();

            // Only new bills get a generated code, always requested with SID 2. An existing bill
            // keeps the code it came with.
            if (dto.BillNumberID <= 0)
            {
                var _dtoGetBillCode = new GetBillCodeEntity();
                _dtoGetBillCode.BillType = dto.BillType;
                _dtoGetBillCode.BillNumberID = dto.BillNumberID;
                _dtoGetBillCode.BillDate = dto.BillDate;
                _dtoGetBillCode.SID = 2;
                string _billCode = appSerivce.GetBillCode(_dtoGetBillCode);
                dto.BillCode = _billCode;

            }

            // These header fields are overwritten whatever the client sent. SID is set to 2 only
            // when it arrived as 0.
            dto.ImportType = -900;
            dto.MakerName = "制单人";
            if (dto.SID == 0)
            {
                dto.SID = 2;
            }
            // The maker comes from the session EID. The department lookup below uses dto.EID from
            // the JSON instead.
            dto.Maker = SessionManager.EID;
            dto.SFullName = "默认分支机构";

            // One database context serves the department, business-type and cargo lookups and
            // GenerateProcedureMaterial. It is disposed before the save, which goes through the
            // manager.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The same parameter collection is reused and keeps growing, so each later query
                // receives @EID and @billtype as well as its own parameter.
                SqlDbParameters _param = new SqlDbParameters();
                _param.Add("@EID", dto.EID);
                // 职员部门
                var department = db.SelectFirstRow("select A.did,A.fullname From Bas_Department A inner join Bas_Employee B ON A.DID = B.DID where B.EID = @EID ", _param);
                // DID and DFullName come from the department of the employee named by dto.EID.
                dto.DID = department.GetValue<int>("did");
                dto.DFullName = department.GetValue<string>("fullname");

                _param.Add("@billtype", dto.BillType);
                // 业务类别
                dto.OtherInOutType = db.QueryFirstOrDefault<int>(@"select top 1 id from Sys_BusinessType where BillType=@billtype", _param);

                // Each detail row gets its list position as __RowIndex (three rows become 0, 1 and
                // 2). Its CargoID is replaced by the cargo found for its warehouse KID, and it
                // takes the header SID.
                dto.Details.ForEach(item =>
                {
                    item.__RowIndex = dto.Details.IndexOf(item);
                    _param.Add("@kid", item.KID);
                    item.CargoID = db.QueryFirstOrDefault<int>(@"select CargoID from Bas_CargoType where KID=@kid ", _param);
                    item.SID = dto.SID;
                });

                // Product rows get their list position and the header SID but no cargo lookup.
                dto.Products.ForEach(item =>
                {
                    item.__RowIndex = dto.Products.IndexOf(item);
                    item.SID = dto.SID;
                });

                // Runs on the fully prepared DTO, after row indexes and SIDs are set, and on the
                // same open context.
                appSerivce.GenerateProcedureMaterial(dto, db);
            }


            var _handler = new DefaultBillObjectMapper<SelfMadeMaterialBillIndexDto>(dto, BillTypes);
            // The save uses the self-made bill manager, the same as the Save web method.
            BillResultOutput result = _manager.Save<SelfMadeMaterialBillIndexDto>(_handler);

            // Only an error-free WithOk result is logged against dbo.Bill_SelfMadeIndex with the
            // type chosen earlier. The bill then takes its saved id and goes to Auditing, whose
            // result replaces the save result; any other outcome returns the save result as is.
            if (result.Errors == null || result.Errors.Count == 0)
            {
                if (result.Result.Type == MsgType.WithOk || result.Result.Type == MsgType.WithOk)
                {
                    BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)this.BillTypes, "dbo.Bill_SelfMadeIndex", true, _operationType);
                    if (result.Result.Type == MsgType.WithOk)
                    {
                        dto.BillNumberID = result.Result.BillNumberid;
                        return this.Auditing(dto);
                    }
                }
            }

            return result;
        }
        #endregion [====保存并审核(PC单据)====]

        #region [====保存并审核(手机App单据)====]

        /// <summary>
        /// 保存并审核单据
        /// </summary>
        /// <param name="EID">操作员Id</param>
        /// <param name="bill">要操作的单据数据</param>
        /// <returns>手机App的数据返回格式</returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput PassBillByApp(int EID, string bill)
        {
            //序列化单据数据
            SelfMadeMaterialBillIndexDto billDto = JsonConvert.DeserializeObject<SelfMadeMaterialBillIndexDto>(bill);
            // Follows the same steps as SaveBillByApp, with these differences: SID is always
            // forced to 2, CargoID is looked up only when missing, rows get no SID, and the bill
            // is saved through SavePass.
            var _manager = Resolve<IPassVchManager>();

            // As in SaveBillByApp, only a bill without an id (0 or below) gets a newly generated
            // code, requested with SID 2.
            if (billDto.BillNumberID <= 0)
            {
                var _billCodeDto = new GetBillCodeEntity();
                _billCodeDto.BillType = billDto.BillType;
                _billCodeDto.BillNumberID = billDto.BillNumberID;
                _billCodeDto.BillDate = billDto.BillDate;
                _billCodeDto.SID = 2;
                string _billCode = appSerivce.GetBillCode(_billCodeDto);
                billDto.BillCode = _billCode;

            }

            billDto.ImportType = -900;
            billDto.Maker = SessionManager.EID;
            // Unlike SaveBillByApp, this overwrites SID unconditionally.
            billDto.SID = 2;
            billDto.MakerName = "制单人";
            billDto.SFullName = "默认分支机构";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters _param = new SqlDbParameters();
                _param.Add("@EID", billDto.EID);
                // 职员部门
                var department = db.SelectFirstRow("select A.did,A.fullname From Bas_Department A inner join Bas_Employee B ON A.DID = B.DID where B.EID = @EID ", _param);
                billDto.DID = department.GetValue<int>("did");
                billDto.DFullName = department.GetValue<string>("fullname");

                _param.Add("@billtype", billDto.BillType);
                // 业务类别
                billDto.OtherInOutType = db.QueryFirstOrDefault<int>(@"select top 1 id from Sys_BusinessType where BillType=@billtype", _param);

                billDto.Details.ForEach(item =>
                {
                    item.__RowIndex = billDto.Details.IndexOf(item);
                    _param.Add("@kid", item.KID);
                    // A cargo space the client already chose (above 0) is kept; only a row without
                    // one falls back to the warehouse's cargo.
                    if (item.CargoID <= 0)
                    {
                        item.CargoID = db.QueryFirstOrDefault<int>(@"select CargoID from Bas_CargoType where KID=@kid ", _param);
                    }
                });

                billDto.Products.ForEach(item =>
                {
                    item.__RowIndex = billDto.Products.IndexOf(item);
                });

                // The material generation runs on the prepared DTO before it is passed.
                appSerivce.GenerateProcedureMaterial(billDto, db);
            }
            var _handler = new PassBillObjectMapper<SelfMadeMaterialBillIndexDto>(billDto, BillTypes);
            // Saving and passing happen in one call through the pass manager.
            BillResultOutput result = _manager.SavePass<SelfMadeMaterialBillIndexDto>(_handler);
            if (result.Errors == null || result.Errors.Count == 0)
            {
                if (result.Result.Type == MsgType.WithOk || result.Result.Type == MsgType.WithOk)
                {
                    // A successful pass is logged as AuditedPass rather than as Add or Modify, and
                    // then chains into Auditing with the returned id.
                    BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)this.BillTypes, "dbo.Bill_SelfMadeIndex", true, BillOperationType.AuditedPass);
                    if (result.Result.Type == MsgType.WithOk)
                    {
                        billDto.BillNumberID = result.Result.BillNumberid;
                        return this.Auditing(billDto);
                    }
                }
            }
            return result;
        }
        #endregion [====保存并审核(手机App单据)====]

        #region [====加载单据====]
        [WebMethod]
        public SelfMadeMeterialBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Uses the same load path as Initialize's normal branch, but takes the id from the
            // argument instead of pageParams.
            var _billManager = Resolve<Manufacture.Core.Application.ISelfMadeBillManager>();

            var _dto = new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillTypes };
            var _handler = new DefaultLoadBillObjectMapper<LoadBillInputDto>(_dto, BillTypes);

            return _billManager.LoadBill<SelfMadeMeterialBillIndex_LoadBillDto, LoadBillInputDto>(_handler);
        }

        [WebMethod]
        public SelfMadeMeterialBillIndex_LoadBillDto LoadTaskBill(string billnumberIDs, string DetailIDs, int Kid, int CargoId)
        {

            // Resolves the app service again instead of using the appSerivce property. The bill
            // type is passed as its int value.
            var _manager = Resolve<ISelfMadeMaterialAppService>();
            return _manager.LoadTaskBill(billnumberIDs, (int)BillTypes, DetailIDs, Kid, CargoId);
        }
        #endregion [====加载单据====]

        #region [====PC单据新增、修改、删除、审核、显示/复制，弃审====]

        #region [====新增、修改、复制====]
        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="enity"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SelfMadeMaterialBillIndexDto enity)
        {
            // The auditing step that SaveBillByApp and PassBillByApp call after a successful save;
            // the page can also call it directly.
            var _auditingManager = Resolve<Manufacture.Core.Application.ISelfMadeBillAuditingManager>();
            var _handler = new DefaultBillObjectMapper<SelfMadeMaterialBillIndexDto>(enity, BillTypes);
            return _auditingManager.Auditing<SelfMadeMaterialBillIndexDto>(_handler);
        }

        /// <summary>
        /// 反审单据
        /// </summary>
        /// <param name="enity"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SelfMadeMaterialBillIndexDto enity)
        {
            // Only the bill id and type are taken from the DTO, and the operator comes from the
            // session. The type is the DTO's own BillType, not the BillTypes constant.
            var _handler = new RevokeAuditParams();
            _handler.BillnumberID = enity.BillNumberID;
            _handler.BillType = enity.BillType;
            _handler.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(_handler);
        }
        #endregion [====新增、修改、复制====]

        #region [====获取单据编码====]

        /// <summary>
        /// 获取单据编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // Forwards to the shared service; the app entry points use appSerivce.GetBillCode
            // instead.
            return PublicAppService.GetBillCode(bill);
        }
        #endregion [====获取单据编码====]

        /// <summary>
        /// 刷新单据参数
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeMeterialBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            var _billManager = Resolve<Manufacture.Core.Application.ISelfMadeBillManager>();
            // Builds from pageParams.BillNumberId and calls NewBill, so after a save the page
            // receives a fresh new-bill DTO.
            var _dto = new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes };
            var _handler = new DefaultLoadBillObjectMapper<LoadBillInputDto>(_dto, BillTypes);
            return _billManager.NewBill<SelfMadeMeterialBillIndex_LoadBillDto, LoadBillInputDto>(_handler);
        }

        #endregion [====PC单据新增、修改、删除、审核、显示，弃审====]

        #endregion 单据操作方法

        #region 单据功能方法

        #region [=====查找账单源字段=====]

        /// <summary>
        /// 查找账单源字段
        /// </summary>
        /// <param name="billtype">账单类型</param>
        /// <returns>账单数据</returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Forwards to the static selector service with the caller's bill type, not BillTypes.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion [=====通过账单类型找到字段=====]

        #region [=====查找明细商品的档案数据=====]

        /// <summary>
        /// 多选商品（操作商品代码）
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        /// <summary>
        /// 获取商品的材质下拉相关
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPtypeMaterialDto> GetPTypeMaterials(BillType billtype, int ifGetLastMatr, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            // The only member that uses billUISearchUtils.
            return billUISearchUtils.GetPTypeMaterials(billtype, ifGetLastMatr, inSearchPType);
        }
        #endregion [=====查找账单源字段=====]

        #region [=====数据最优仓位及库存数据部分=====]

        /// <summary>
        /// 指定仓库下指定商品的唯一仓位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="itemid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]

        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {

            // The bill type defaults to 0 when the caller leaves it out.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 获取符合库存条件的商品的库存信息,根据单据类型获取库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            //最后一笔库存属性为商品时，使用商品库存方法结算
            if (ptypeList[0].IsProduct)
            {
                // Only the first element's IsProduct decides which stock method handles the whole
                // list. An empty list throws ArgumentOutOfRangeException at ptypeList[0].
                return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            }
            else
            {
                // Non-product lists use the plain stock-quantity method.
                return PublicAppService.MultGoodsStocksQTY(ptypeList);
            }
        }
        #endregion [=====获取友情提示的库存数据=====]

        #region [=====当前商品获取成本价=====]

        /// <summary>
        /// 获取成本价格(普通商品，配件商品)
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        /// <summary>
        /// 获取成本价格(批量)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetCostPriceBatch(List<PtypeKtypeDto> dto)
        {
            return PublicAppService.GetCostPriceBatch(dto);
        }
        #endregion [=====当前商品获取成本价=====]

        #region [=====获取仓库的默认仓位=====]

        /// <summary>
        /// 根据仓库Id获取该仓库下的默认仓位
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            // The column aliases match the CargoStockDto property names. Only the row flagged
            // IsDefault=1 for the warehouse is wanted.
            string Sql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Returns null when the warehouse has no default cargo space. If several rows are
                // flagged, the first one returned is used, since the query has no ORDER BY.
                return db.Query<CargoStockDto>(Sql, new { kid = kid }).FirstOrDefault();
            }
        }
        #endregion [=====获取仓库的默认仓位=====]

        #region [====批次代号取出批次信息====]

        /// <summary>
        /// 取出批次信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            // The batch list is built entirely by the shared service from the given filter.
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 检查系统是否有使用促销单据的业务场景
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        #endregion [====批次代号取出批次信息====]

        #region [====商品数据录入====]

        /// <summary>
        /// 根据 PTypeCodeOrBarCode 获取商品的相关基本信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // Resolves typed codes or barcodes, together with the header, into goods, stock and
            // cargo data in one call.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }


        #endregion [=====商品数据录入=====]

        #region [=====序列号数据源=====]
        /// <summary>
        /// 获取商品对应的序列号数据源
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }
        #endregion [====商品序列号数据源====]

        #region [=====获取职员资料=====]
        /// <summary>
        /// 获取商员资料
        /// </summary>
        /// <param name="wid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetWtypeEmployeeInfo(int wid, int eid)
        {
            return PublicAppService.GetWtypeEmployeeInfo(wid, eid);
        }
        #endregion [=====获取职员资料=====]

        #region [=====多商品QTY=====]
        /// <summary>
        /// 获取符合库存条件的商品的库存信息,根据单据类型获取库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            //最后一笔库存属性为商品时，使用商品库存方法结算
            if (ptypeList[0].IsProduct)
            {
                // Uses the same first-element IsProduct rule as
                // MultGoodsStocksQTYAndVirtualStockQty, so an empty list throws here too.
                return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            }
            else
            {
                return PublicAppService.MultGoodsStocksQTY(ptypeList);
            }
        }
        #endregion [====多商品QTY====]

        #region [========基础数据源=======]
        /// <summary>
        /// 异步获取单据资料数据源
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // The result is typed as object, so its shape depends on typeid and type in the shared
            // service.
            return PublicAppService.GetBaseData(typeid, type);
        }
        #endregion [=========基础数据源========]

        #region [====辅助信息提示====]
        /// <summary>
        /// 获取账单辅助信息
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion [=========辅助信息提示========]

        #region [============检查账单是否超出月结日期============]
        /// <summary>
        /// 检查账单是否超出月结日期
        /// </summary>
        /// <param name="BillNumberID">账单编号</param>
        /// <param name="BillType">账单类型</param>
        /// <returns>超出月结日期返回账单编号，会超出返回0</returns>
        [WebMethod]
        public long CkeackBillIfMonthProc(long BillNumberID, int BillType)
        {
            // Per the doc comment, a nonzero return is the bill id of a bill past the month-end
            // date.
            return PublicAppService.CkeackBillIfMonthProc(BillNumberID, BillType);
        }
        #endregion [============检查账单是否超出月结日期============]



        #region [====获取商品编号与条码的匹配====]
        /// <summary>
        /// 获取商品编号与条码的匹配
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // Matches the input against goods codes and barcodes through the shared service.
            return PublicAppService.GetPTypeCode(inputCode);
        }

        #endregion [====获取商品编号与条码的匹配====]

        #region [====获取自定义【账户、客户、供应商、商品、商品材质】下拉框内容（通用）====]
        /// <summary>
        /// 获取自定义【账户、客户、供应商、商品、商品材质】下拉框内容（通用）
        /// </summary>
        /// <param name="billtype">账单类型值</param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            // The bill type is passed as the caller's int value.
            return PublicAppService.GetBillHearderDiyData(billtype);
        }
        #endregion [====获取账户下拉框内容（通用）====]    

        #region [===获取空白单据===]
        [WebMethod]
        public SelfMadeMeterialBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            var _billManager = Resolve<Manufacture.Core.Application.ISelfMadeBillManager>();

            // The id is always 0, so NewBill returns a blank bill whatever the page is showing.
            var _dto = new LoadBillInputDto { BillNumberID = 0, BillType = BillTypes };
            var _handler = new DefaultLoadBillObjectMapper<LoadBillInputDto>(_dto, BillTypes);

            return _billManager.NewBill<SelfMadeMeterialBillIndex_LoadBillDto, LoadBillInputDto>(_handler);
        }
        #endregion 加载空白单据

        #region [========查找当前账单的上一个、下一个单据========]

        /// <summary>
        /// 查找当前账单的上一个、下一个单据数据集
        /// </summary>
        /// <param name="param">指定账单编号，-1==上一张，1==下一张</param>
        /// <returns>数据集</returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // A missing key falls back to -1 for the id, 1 (next bill) for the direction and false
            // for the initial-audit filter. For example, {billNumberID:10, falg:-1} asks for the
            // bill before 10. The key "falg" must be spelled exactly that way.
            var _BillNumberID = param.GetValue<long>("billNumberID", -1);       //获取指定账单编号
            var _falg = param.GetValue<int>("falg", 1);                         //判断是上一个还是下一个单据，-1==上一个，1==下一个
            var _IsIni = param.GetValue<bool>("IsIni", false);                  //默认查询的单据是否已经初审

            return PublicAppService.GetLastOrNextBillInfo(BillTypes, _BillNumberID, _falg, _IsIni);
        }
        #endregion [========查找当前账单的上一个、下一个单据========]

        #region [===============检查账单是否允许全面修改===============]

        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // Returns an empty string when the bill may be fully modified; otherwise it returns
            // the first reason found. The checks run in order: the bill must exist and must not
            // have been generated from another bill, then the date against the current period, the
            // business freeze and the goods' costing methods. Each later check runs only while
            // _sColumn is still empty.
            string _sColumn = string.Empty;
            try
            {
                //判断账单是否允许全面修改。逻辑是继承PC后台
                string sql = string.Empty;
                #region 第一砖：不存在的限制。1、单据已存在
                if (_sColumn == string.Empty)
                {

                    sql = @"SELECT billdate,importtype FROM Bill_SelfMadeIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                    DateTime startDate;
                    DateTime billDate;
                    using (IDbContext dbf = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        SqlDbParameters _param = new SqlDbParameters();
                        _param.Add("@billnumberid", billnumberId);
                        _param.Add("@billtype", BillTypes);

                        // The bill must exist with this id and type. If no row comes back, the
                        // method returns the "not found" message at once.
                        var _qrlSummaryd = dbf.SelectFirstRow(sql, _param);
                        if (_qrlSummaryd == null)
                        {
                            return "单据不存在！";
                        }
                        // A bill with importtype -610 is refused. A self-join through
                        // FromBillNumberID and FromBillType finds the source bill, and its code
                        // goes into the returned message.
                        if (Convert.ToInt32(_qrlSummaryd["importtype"]) == -610)
                        {
                            sql = @"SELECT b.billcode FROM Bill_SelfMadeIndex a inner join Bill_SelfMadeIndex b on a.frombillnumberid=b.billnumberid and a.FromBillType=b.billtype WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype ";
                            _sColumn = string.Format("本单由完工验收单【{0}】生成，不能全面修改!", dbf.QueryFirstOrDefault(sql, _param).billcode);
                            return _sColumn;
                        }
                        // billDate is kept for both date checks that follow.
                        billDate = Convert.ToDateTime(_qrlSummaryd["billdate"]);
                    }
                    //在上期

                    sql = @"SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    using (IDbContext dbf = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        SqlDbParameters _param = new SqlDbParameters();
                        _param.Add("@SID", UserInfoSetting.SID);
                        // The start date comes from the '本期' (current period) row of Sys_MonthProc
                        // for the user's SID.
                        startDate = Convert.ToDateTime(dbf.SelectFirstRow(sql, _param)["startdate"]);
                    }
                    // A bill dated even one day before the current period's start is refused; a
                    // bill dated on the start day passes.
                    if (billDate < startDate)
                    {
                        _sColumn = "单据录单日期小于本期开始日期，不能全面修改!";
                    }
                #endregion 第一砖：不存在的限制。1、单据已存在

                    #region 第二砖：冻结的限制 2、冻结日期已设置业务冻结止日期
                    if (_sColumn == string.Empty)
                    {
                        // The HAVING clause makes the query return no row when no freeze date is
                        // set. The null row then becomes an empty HashObject, and Count 0 skips
                        // the check.
                        sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                        using (IDbContext dbf = IocInstance.Resolve<IDbContextFactory>("").Create())
                        {
                            var _sysFrozenBusiness = dbf.SelectFirstRow(sql);
                            if (_sysFrozenBusiness == null)
                            { _sysFrozenBusiness = new HashObject(); }
                            var _sysFrozenBusinessList = _sysFrozenBusiness;
                            if (_sysFrozenBusinessList.Count != 0)
                            {
                                var _frozendate = Convert.ToDateTime(_sysFrozenBusinessList["frozendate"]);
                                // Only a date strictly before the latest freeze date is refused.
                                if (billDate < _frozendate)
                                {
                                    _sColumn = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }
                        }
                    }
                    #endregion 第二砖：冻结的限制 2、冻结日期已设置业务冻结止日期

                    #region 第三砖：计价方式的限制3、【移动加权】【全月平均】两种计价方式下的商品
                    if (_sColumn == string.Empty)
                    {
                        #region 材料
                        // Collects up to three names from the material rows and up to three from
                        // the product rows whose CostingMethod is not 0 or 2. The names are joined
                        // with tabs and trimmed, so one such material "A" gives "A\t", which
                        // becomes "A".
                        sql = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)
                                    SELECT @a=''
                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_SelfMadeReceiveBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                        Union All
	                                    SELECT TOP 3 b.FullName  FROM Bill_SelfMadeReceiveBill_Product a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a
                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))
                                   SELECT @a FullName
                                    ";
                        using (IDbContext dbf = IocInstance.Resolve<IDbContextFactory>("").Create())
                        {
                            SqlDbParameters _param = new SqlDbParameters();
                            _param.Add("@billnumberid", billnumberId);
                            _param.Add("@billtype", BillTypes);
                            var _sourceDefine = dbf.SelectFirstRow(sql, _param);
                            if (_sourceDefine == null)
                            { _sourceDefine = new HashObject(); }
                            var _ds = _sourceDefine;
                            if (_ds.Count != 0)
                            {
                                var _fullname = string.Empty;
                                _fullname = Convert.ToString(_ds["fullname"]);
                                // An empty name list means every goods item uses an allowed
                                // costing method, and the bill may be fully modified.
                                if (_fullname != "")
                                {
                                    _sColumn = "单据中存在不是移动加权/全月平均的商品【" + _fullname + "】等，不能全面修改!";
                                }
                            }
                        }
                        #endregion 材料
                    }
                    #endregion 第三砖：计价方式的限制3、【移动加权】【全月平均】两种计价方式下的商品
                }
            }
            catch (Exception exp)
            {
                // Any exception, including a failed date conversion or a missing period row,
                // becomes the returned text, so the caller treats it as a refusal.
                _sColumn = exp.Message;
            }
            //返回结果
            return _sColumn;
        }
        #endregion [=======检查账单是否允许进行全面修改=======]

        #region [===全面修改获取单据===]
        /// <summary>
        /// 加载订单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeMeterialBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberID)
        {
            // Initialize also calls this when ModifyAuditBill is nonzero; the bill type is always
            // BillTypes.
            return appSerivce.LoadAllModifyBill(billnumberID, BillTypes);
        }
        #endregion [===全面修改获取单据===]

        #endregion 单据功能方法

    }
}
