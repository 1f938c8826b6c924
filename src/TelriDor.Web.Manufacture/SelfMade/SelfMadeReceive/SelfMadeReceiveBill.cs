/*
 * Serves the self-made receive bill page. Initialize picks how the bill placed in Context is
 * built: a normal load, a full-modify load, generation from a QC, task or dispatch source, or a
 * new bill. It also sets the page flags. Most web methods load, save, pass, audit or revoke that
 * bill by delegating to resolved services. The app path deserializes a posted JSON bill in
 * GetBillByApp, fills header defaults, attaches material rows to each product group, rescales
 * them, and splits material cost between side products and main products; SaveBillByApp or
 * PassBillByApp then hands it to the same managers. Other methods read linked bills with SQL,
 * check whether a full modify is allowed, and delete generated QC report records.
 */
using AutoMapper;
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
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TelriDor.Web.Core;
using ResultDto = TelriDor.Web.Manufacture.SelfMade.SelfMadeQCItems.SelfMadeQCItemsBill.ResultDto;
using InSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.InSearchPTypeDto;
using OutSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.OutSearchPTypeDto;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeReceive
{
    /// <summary>
    /// 自制品入库单打开页面
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadeReceiveBillLimitValidator), SelfMadeReceiveBillPagePowerItem.SeePage)]
    public class SelfMadeReceiveBill : BillBaseController<SelfMadeReceiveBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Shared lookup helper, created once in the constructor. GetSideProducts uses it for image
        /// URLs; GetBillByApp and GetPTypeMaterials use it for default material lookups.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SelfMadeReceiveBill()
        {
            // Both services are resolved once per controller instance and kept in get-only
            // properties. Every web method on the same instance therefore works with the same
            // service objects.
            PublicAppService = Resolve<IPublicAppService>();
            appSerivce = Resolve<ISelfMadeReceiveAppService>();
            billUISearchUtils = new BillUISearchUtil();
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes => BillType.SELFMADE_RECEIVEBILL_VCHTYPE;

        /// <summary>
        /// 公用的appService
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 自制品入库服务
        /// </summary>
        public ISelfMadeReceiveAppService appSerivce { get; }

        /// <summary>
        /// 设置GridColumn权限
        /// </summary>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Starts empty. A grid with no rights rows gets an empty collection, which leaves
            // every column at its default.
            FxGridColumnsConfigCollection columnsConfig = new FxGridColumnsConfigCollection();

            // Rights are read for the grid named by configParams.ConfigID and for the session user
            // only.
            DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);

            if (dt.Rows.Count > 0)
            {
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    // Column 0 of each row is the control id and column 1 is the permission code.
                    var controlID = dt.Rows[i][0].ToString();
                    var stateless = dt.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(stateless))
                    {
                        // Convert.ToInt32 throws on a non-numeric code, so one malformed row fails
                        // the whole call.
                        int auth = Convert.ToInt32(stateless);
                        // Code 0 hides the column. Code 1 adds it with both states Visible. Code 2
                        // adds it with the second state ReadOnly. Any other code, or an empty
                        // value, adds no entry.
                        if (auth == 0)
                        {
                            columnsConfig.AddVisible(controlID, false);
                        }
                        else if (auth == 1)
                        {
                            columnsConfig.Add(controlID, DatafieldStatus.Visible, DatafieldStatus.Visible);
                        }
                        else if (auth == 2)
                        {
                            columnsConfig.Add(controlID, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                        }
                    }
                }
            }

            return columnsConfig;
        }

        /// <summary>
        /// 初始化页面参数
        /// </summary>
        public override void Initialize()
        {
            // The base initialization runs first; the branches below then read pageParams and fill
            // Context.
            base.Initialize();

            // Defaults to false. Only the three generate-from-source branches replace it with the
            // user's FormulaRecalc setting, so a bill that is loaded or newly created is not
            // recalculated on its first refresh.
            this.Context["FirstRefreshFormula"] = false;

            var billManager = Resolve<ISelfMadeBillManager>();

            // One input and one mapper serve both the load branch and the new-bill branch. The
            // new-bill branch runs only when BillNumberId is 0 or below and no generate flag is
            // set.
            var queryParams = new LoadBillInputDto() { BillNumberID = pageParams.BillNumberId, BillType = this.BillTypes };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(queryParams, this.BillTypes);
            //修改单据
            if (pageParams.BillNumberId > 0)
            {
                // Branch order matters. An existing bill id wins over every generate flag, and
                // among the flags QC comes before task, which comes before dispatch. A
                // ModifyAuditBill of 0 gives a normal load; any other value loads the full-modify
                // data instead.
                if (pageParams.ModifyAuditBill == 0)
                {
                    // Context["Bill"] holds the load DTO here but the full-modify DTO in the other
                    // branch, so the page must cope with both shapes.
                    this.Context["Bill"] = billManager.LoadBill<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
                }
                else
                {
                    this.Context["Bill"] = LoadAllModifyBill(pageParams.BillNumberId);
                }
            }
            //质检生成自制品入库单
            else if (pageParams.IsQCGenBill)
            {
                this.Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // QC generation takes lists of source bill numbers and row ids, while the task and
                // dispatch branches below take a single source bill number.
                this.Context["Bill"] = appSerivce.QCGenReceiveBill(pageParams.FromBillnumberIds, pageParams.FromIds);
            }
            //自制品生产指令生成自制品入库单
            else if (pageParams.IsSelfMadeTaskGenBill)
            {
                this.Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                this.Context["Bill"] = appSerivce.GenSelfMadeReceiveBill(pageParams.FromBillNumberId);
            }
            //自制品派工单生成自制品入库单
            else if (pageParams.IsSelfMadeDispatchGenBill)
            {
                this.Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // The dispatch source id is passed as a string, together with the selected detail
                // ids and the source bill code.
                this.Context["Bill"] = appSerivce.GenSelfMadeReceiveBillByDispatch(pageParams.FromBillNumberId.ToString(), pageParams.DetailIDs, pageParams.FromBillCode);
            }
            else
            {
                this.Context["Bill"] = billManager.NewBill<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }

            this.Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            //获取子级功能栏中按钮权限
            if (UserConfigSetting.allowsideproductfunction)
            {
                // The action list is a comma-separated list of label=icon pairs. The side-product
                // choice entry is added only when the side-product feature is on.
                this.Context["ActionListItems"] = @"删除=aicon-shanchu,添加=aicon-add,商品详情=aicon-bianji1,展开子级=aicon-sublevel,选择副产品=ts-xuanzemulu-xianxing";
            }
            else
            {
                this.Context["ActionListItems"] = @"删除=aicon-shanchu,添加=aicon-add,商品详情=aicon-bianji1,展开子级=aicon-sublevel";
            }

            //是否启用批次开关
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            //是否启用生产日期开关
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            //是否启用失效日期开关
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            //是否启用货位管理
            this.Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            //是否启用自定义商品
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            //是否启用双计量单位
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            this.Context["actionlistitems"] = UserConfigSetting.DoubleUnit;
            //是否启用工序
            this.Context["allowprocessfunction"] = UserConfigSetting.allowprocessfunction;
            this.Context["allowselfmadeqc"] = UserConfigSetting.AllowSelfMadeQC;

            if (pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyFlexBlock";
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }
            this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            this.Context["IsShowBarcodePrint"] = LimitSetting.LIMIT_BARCODEPRINT;
            this.Context["IsShowSerialPrint"] = LimitSetting.LIMIT_BILLHELPER_SERIAL_PRINT;
            this.Context["LIMIT_SELFMADETASK_BILL_VIEW"] = LimitSetting.LIMIT_SELFMADETASK_BILL_VIEW;
            // The dispatch and QC view rights are also gated by their feature switches, so a user
            // who holds the right still cannot see them while the feature is off.
            this.Context["LIMIT_SELFMADEDISPATCH_BILL_VIEW"] = LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_VIEW && UserConfigSetting.allowprocessfunction;
            this.Context["LIMIT_SELFMADE_QC_VIEW"] = LimitSetting.LIMIT_SELFMADE_QC_VIEW && UserConfigSetting.AllowSelfMadeQC;
            // The current period date is passed to the page as it stands.
            this.Context["MonthProcDate"] = StypeMonthProcSetting.MonthProcDate;
        }

        /// <summary>
        /// 获取成品固定成本
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetFixedCost(int pid)
        {
            return appSerivce.GetFixedCost(pid);
        }

        /// <summary>
        /// 加载生础品生产指令数据
        /// </summary>
        /// <param name="billnumberIDs"></param>
        /// <param name="DetailIDs"></param>
        /// <param name="ProductDetailID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeReceiveBillIndex_LoadBillDto LoadTaskBill(string billnumberIDs, string DetailIDs, string ProductDetailID)
        {
            // The source ids arrive as strings from the client and are passed on unparsed for the
            // service to split.
            return appSerivce.LoadTaskBill(billnumberIDs, DetailIDs, ProductDetailID);
        }

        /// <summary>
        /// 加载成品派工单
        /// </summary>
        /// <param name="billnumberIDs"></param>
        /// <param name="ProductDetailID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeReceiveBillIndex_LoadBillDto LoadDispatchBill(string billnumberIDs,string ProductDetailID)
        {
            return appSerivce.LoadDispatchBill(billnumberIDs, ProductDetailID);
        }

        /// <summary>
        /// 加载质检单生成自制品入库单
        /// </summary>
        /// <param name="billnumberIDs"></param>
        /// <param name="ProductDetailID"></param>
        /// <param name="maxRelativeId"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeReceiveBillIndex_LoadBillDto LoadQCBill(string billnumberIDs, string ProductDetailID,int maxRelativeId)
        {
            // maxRelativeId is handed to the service alongside the source ids.
            return appSerivce.LoadQCBill(billnumberIDs, ProductDetailID, maxRelativeId);
        }

        /// <summary>
        /// 获取单据数据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeReceiveBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Builds the same input and mapper as the load branch of Initialize, so both return
            // the same DTO shape for a given id. GetBillByApp also calls this method to read the
            // stored main-product quantities.
            var billManager = Resolve<ISelfMadeBillManager>();

            var queryParams = new LoadBillInputDto() { BillNumberID = billnumberID, BillType = this.BillTypes };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(queryParams, this.BillTypes);
            return billManager.LoadBill<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 获取单据数据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeReceiveBillIndex_LoadBillDto LoadBillToApp(long billnumberID)
        {
            var billManager = Resolve<ISelfMadeBillManager>();

            var queryParams = new LoadBillInputDto() { BillNumberID = billnumberID, BillType = this.BillTypes };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(queryParams, this.BillTypes);
            // The rows are then sorted by RelativeProductRowID and, within a group, by Producttype
            // descending, so the type 1 main row comes before the type 0 side rows. OrderBy is a
            // stable sort, so rows that tie keep their stored order.
            var result = billManager.LoadBill<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            //排序   商品 主商品，副产品 
            result.products = result.products.OrderBy(t => t.RelativeProductRowID).ThenByDescending(t => t.Producttype).ToList();
            return result;
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="dto"></param>
        [WebMethod]
        public BillResultOutput Auditing(SelfMadeReceiveBillIndex_SaveDto dto)
        {
            var auditingManager = Resolve<ISelfMadeBillAuditingManager>();
            // Auditing wraps the posted DTO in the default mapper, the same one that Save uses.
            // The audit manager does all the work.
            var mapper = new DefaultBillObjectMapper<SelfMadeReceiveBillIndex_SaveDto>(dto, this.BillTypes);
            return auditingManager.Auditing(mapper);
        }

        /// <summary>
        /// 撤销审核方法
        /// </summary>
        /// <param name="enity"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SelfMadeReceiveBillIndex_SaveDto enity)
        {
            // Only the bill number id and the bill type are taken from the posted DTO. The
            // operator comes from the session, so the rest of the DTO does not affect the revoke.
            RevokeAuditParams param = new RevokeAuditParams();

            param.BillnumberID = enity.BillNumberID;
            param.BillType = enity.BillType;
            param.EID = SessionManager.EID;

            var appservice = Resolve<IBillAuditingProvider>();
            return appservice.RevokeAuditBill(param);
        }

        /// <summary>
        /// 通过单据主键查找单据情况
        /// </summary>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取商品是否有唯一上架货位
        /// </summary>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            // billtype defaults to 0 when the client omits it.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 获取单据关联时选择商品的加载地址
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 选择商品后查询商品信息
        /// </summary>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeReceiveBillIndex_SaveDto dto)
        {
            var billManager = Resolve<ISelfMadeBillManager>();
            // The bill type passed to the mapper is always this page's type, whatever type the DTO
            // carries.
            var mapper = new DefaultBillObjectMapper<SelfMadeReceiveBillIndex_SaveDto>(dto, this.BillTypes);

            var result = billManager.Save(mapper);

            // SetBillPhysicalMemory runs after Save whatever the save result was, as long as Save
            // did not throw. It receives the posted DTO, not the saved result.
            PublicAppService.SetBillPhysicalMemory(dto);

            return result;
        }

        /// <summary>
        /// 保存并通过
        /// </summary>
        /// <param name="dto"></param>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SelfMadeReceiveBillIndex_SaveDto dto)
        {
            var passvchManager = Resolve<IPassVchManager>();
            // Pass uses PassBillObjectMapper and SavePass, so saving and passing happen in one
            // manager call. The order after it is the same as in Save.
            var mapper = new PassBillObjectMapper<SelfMadeReceiveBillIndex_SaveDto>(dto, this.BillTypes);

            var result = passvchManager.SavePass(mapper);

            PublicAppService.SetBillPhysicalMemory(dto);

            return result;
        }

        /// <summary>
        ///根据物料获取副产品
        /// </summary>
        /// <param name="pids"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetSideProducts(string pids)
        {

            // pids is a comma-separated list of product ids, split on the SQL side by f_split. The
            // LEFT JOINs keep a BOM that has no side products as one row whose side-product
            // columns are null.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameterList = new SqlDbParameters();
                parameterList.Add("@PIDs", pids);

                string sql = @"SELECT B.Qty AS ParQty,B.PID as ParPID,A.*,C.FullName,C.UserCode,C.BaseUnitID as UID,U.FullName AS Unit
                                FROM Bas_BomIndex B
                                LEFT JOIN Bas_BomDetail_SideProduct A ON A.BomID = B.BomID
                                LEFT JOIN Bas_Ptype C ON C.PID = A.PID
                                LEFT JOIN Bas_Ptype_Unit U ON C.BaseUnitID = U.UID
                                Where B.PID IN (select * from dbo.f_split(@PIDs,',')) ";

                var data = db.Select(sql, parameterList);

                foreach (var item in data)
                {

                    // The pid key comes from A.*, which is the side-product row; the BOM owner is
                    // aliased ParPID. GetValue falls back to 0 when the value is absent.
                    int pid = item.GetValue<int>("pid", 0);
                    // An imageurl field is added to each row in place before the rows are
                    // returned.
                    item["imageurl"] = billUISearchUtils.GetImageUrl(pid);

                }

                return data;
            }
        }

        /// <summary>
        /// 根据移动端提交的数据组装自制品入库单据
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="aguid"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        public SelfMadeReceiveBillIndex_SaveDto GetBillByApp(int EID, string aguid, string bill)
        {
            // The bill string must be JSON that fits SelfMadeReceiveBillIndex_SaveDto. A malformed
            // body throws here, and SaveBillByApp and PassBillByApp turn that exception into a
            // failed result.
            var dto = JsonConvert.DeserializeObject<SelfMadeReceiveBillIndex_SaveDto>(bill);

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                #region 单据头

                // Maps material search results to material save rows. A mapper is created from
                // this config for each material in the BOM branch below.
                MapperConfiguration config = new MapperConfiguration(
                    configExpression => configExpression.CreateMap<OutSearchPtypeMaterialDto, SelfMadeReceiveBill_Material_SaveDto>());

                // Only a new bill (id 0 or below) gets these defaults: today's date if the date is
                // blank, a new bill code, a fixed maker name, Maker set to the EID argument, SID 2
                // when it is unset, and an empty Details list. Any materials posted with a new
                // bill are therefore discarded and rebuilt below.
                if (dto.BillNumberID <= 0)
                {

                    if (string.IsNullOrEmpty(dto.BillDate))
                    {
                        dto.BillDate = DateTime.Now.FormatCN();
                    }

                    GetBillCodeEntity getBillCodeEntit = new GetBillCodeEntity();
                    getBillCodeEntit.BillType = dto.BillType;
                    getBillCodeEntit.BillNumberID = dto.BillNumberID;
                    getBillCodeEntit.BillDate = dto.BillDate;
                    // The bill code is always requested for SID 2, even when the DTO already
                    // carries a different SID.
                    getBillCodeEntit.SID = 2;
                    var aa = appSerivce.GetBillCode(getBillCodeEntit);

                    dto.BillCode = aa;
                    dto.MakerName = "制单人";
                    dto.Maker = EID;

                    if (dto.SID == 0)
                    {
                        dto.SID = 2;
                    }
                    dto.SFullName = "默认分支机构";

                    // Every new bill from this path gets these two fixed values.
                    dto.ImportType = -900;
                    dto.OtherInOutType = 7;

                    dto.Details = new List<SelfMadeReceiveBill_Material_SaveDto>();
                }

                SqlDbParameters pFamily = new SqlDbParameters();
                pFamily.Add("@EID", dto.EID);
                // The department is looked up for dto.EID, the employee on the bill, not for the
                // EID argument used as maker. The employee must have a department, because the
                // reads below use the returned row directly.
                var department = db.SelectFirstRow(
                             "select A.did,A.fullname From Bas_Department A inner join Bas_Employee B ON A.DID = B.DID where B.EID = @EID ",
                             pFamily);

                dto.DID = department.GetValue<int>("did");
                dto.DFullName = department.GetValue<string>("fullname");

                #endregion

                #region 商品表体
                foreach (var item in dto.Products)
                {
                    // Each product row takes the header SID and its position in Products as
                    // __RowIndex.
                    item.SID = dto.SID;
                    item.__RowIndex = dto.Products.IndexOf(item);
                    // A new row (ID 0 or below) gets the warehouse's default cargo slot, when one
                    // exists, and a float quantity of Qty / FloatUnitRate when the rate is
                    // nonzero. For example, Qty 12 at rate 4 gives 3. Existing rows keep their
                    // posted values.
                    if (item.ID <= 0)
                    {
                        var dr = GetCargoInfo(item.KID, db);
                        if (dr != null)
                        {
                            item.CargoID = dr.GetValue<int>("cargoid", 0);
                            item.CargoFullName = dr.GetValue<string>("fullname", "");
                        }

                        if (item.FloatUnitRate != 0)
                        {
                            item.FloatQty = (item.Qty / item.FloatUnitRate).ToQty();
                        }
                    }

                    // parentQty is the total of every main row (type 1) in this row's group.
                    // Materials are therefore scaled by the sum: main rows of 30 and 20 give 50. A
                    // group with no main row gives 0.
                    decimal parentQty = dto.Products.Where(t => t.RelativeProductRowID == item.RelativeProductRowID && t.ProductType == 1).Sum(t => t.Qty);
                    // Materials are added only once per group. The first product row of a group
                    // that has no Details yet, whether main or side, decides the source. When the
                    // posted Details of an existing bill already cover a group, nothing is
                    // reloaded for it.
                    if (!dto.Details.Any(t => t.RelativeProductRowID == item.RelativeProductRowID))
                    {
                        // The sources are tried in order. A task-bill row not yet tied to a
                        // from-bill loads that task's material detail. A row that came from a
                        // dispatch bill loads the dispatch's materials. Any other row uses the
                        // product's default BOM materials.
                        if (item.TaskBillType == (int)BillType.SELFMADE_TASKBILL_VCHTYPE && item.FromBillNumberID == 0)
                        {
                            pFamily = new SqlDbParameters();
                            pFamily.Add("@OperatorId", EID);
                            pFamily.Add("@BillID", item.TaskBillID);
                            pFamily.Add("@BillType", (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
                            pFamily.Add("@TaskStatus", "");
                            pFamily.Add("@MaterialPIDs", "");
                            pFamily.Add("@MaterialRemarks", "");

                            // Empty filter strings are passed, so the procedure is asked for the
                            // task's material rows without those filters.
                            var materials = db.Query<SelfMadeReceiveBill_Material_SaveDto>("Web_LoadSelfMadeTaskBillDetail", pFamily, commandType: CommandType.StoredProcedure);
                            foreach (var material in materials)
                            {
                                material.BillNumberID = dto.BillNumberID;
                                material.BillType = (int)dto.BillType;
                                // Task materials are scaled by parentQty / item.TaskQty. For
                                // example, material 10 on a task of 100 with parentQty 50 gives 5.
                                // TaskQty must be nonzero here.
                                material.Qty = (material.Qty * (parentQty / item.TaskQty)).ToQty();
                                material.WID = item.WID;
                                material.RelativeProductRowID = item.RelativeProductRowID;
                                dto.Details.Add(material);
                            }
                        }
                        else if (item.FromBillType == (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE)
                        {
                            // The dispatch materials are loaded by the row's FromBillID with a
                            // BillType argument of 1.
                            var materials = db.Query<SelfMadeReceiveBill_Material_SaveDto>("Gp_LoadUpBill_Material_TaskBillDetail", new { UPBillID = item.FromBillID, BillType = 1 }, commandType: CommandType.StoredProcedure).ToList();
                            foreach (var material in materials)
                            {
                                material.BillNumberID = dto.BillNumberID;
                                material.BillType = (int)dto.BillType;
                                // Dispatch materials scale from their own TaskQty rather than Qty,
                                // using the same parentQty / item.TaskQty ratio.
                                material.Qty = (material.TaskQty * (parentQty / item.TaskQty)).ToQty();
                                material.WID = item.WID;
                                material.RelativeProductRowID = item.RelativeProductRowID;
                                dto.Details.Add(material);
                            }
                        }
                        else
                        {
                            var pTypeList = new List<InSearchPtypeMaterialDto>();
                            // The BOM lookup covers this one product only, keyed by its group, so
                            // the results can be matched back to the group.
                            var newItem = new InSearchPtypeMaterialDto() { PID = item.PID, RelativeProductRowID = item.RelativeProductRowID };
                            pTypeList.Add(newItem);

                            //自动加载物料
                            var materials = billUISearchUtils.GetPTypeMaterials(BillType.SELFMADE_RECEIVEBILL_VCHTYPE, 0, pTypeList);
                            foreach (var material in materials)
                            {
                                // Mapped fields are copied from the search result; the ownership
                                // and quantity fields are then overwritten.
                                var dtoMaterial = config.CreateMapper().Map<SelfMadeReceiveBill_Material_SaveDto>(material);
                                dtoMaterial.BillNumberID = dto.BillNumberID;
                                dtoMaterial.BillType = (int)dto.BillType;
                                // BOM materials scale by BomQty per ParBomQty units of parent. For
                                // example, BomQty 2 per ParBomQty 1 with parentQty 50 gives 100.
                                dtoMaterial.Qty = (material.BomQty * (parentQty / material.ParBomQty)).ToQty();
                                dtoMaterial.RelativeProductRowID = item.RelativeProductRowID;
                                dtoMaterial.WID = item.WID;
                                dto.Details.Add(dtoMaterial);
                            }
                        }
                    }
                }
                #endregion

                #region 物料表体

                // Groups whose main rows already exist (ID above 0) are the candidates for
                // rescaling against the stored bill.
                var pidList = dto.Products.Where(t => t.ProductType == 1 && t.ID > 0)
                    .Select(t => t.RelativeProductRowID).Distinct().ToList();

                //修改单据时，主产品数量变化后物料数量按比例调整
                if (dto.BillNumberID > 0)
                {
                    // The stored bill is reloaded to compare main-product totals per group. A
                    // group is rescaled only when its stored total is positive and differs from
                    // the posted total.
                    var oldBill = LoadBill(dto.BillNumberID);
                    foreach (var RelativeProductRowID in pidList)
                    {
                        decimal oldQty = oldBill.products.Where(t => t.Producttype == 1 && t.RelativeProductRowID == RelativeProductRowID).Sum(t => t.Qty);
                        if (oldQty > 0)
                        {
                            decimal newQty = dto.Products.Where(t => t.ProductType == 1 && t.RelativeProductRowID == RelativeProductRowID).Sum(t => t.Qty);
                            if (oldQty != newQty)
                            {
                                foreach (var item in dto.Details.Where(t => t.RelativeProductRowID == RelativeProductRowID).ToList())
                                {
                                    // Every material of the group is multiplied by new/old. For
                                    // example, stored 50 and posted 60 turn material 100 into 120.
                                    // The ToList copy lets rows be updated while Details is
                                    // filtered.
                                    item.Qty = (item.Qty * (newQty / oldQty)).ToQty();
                                }
                            }
                        }
                    }
                }

                // Material rows get the same derived fields as new product rows, plus a
                // second-unit quantity. A zero rate leaves that field as it was.
                foreach (var detail in dto.Details)
                {
                    if (detail.FloatUnitRate != 0)
                    {
                        // For example, Qty 10 at FloatUnitRate 2.5 gives FloatQty 4.
                        detail.FloatQty = (detail.Qty / detail.FloatUnitRate).ToQty();
                    }
                    if (detail.MUnitRate != 0)
                    {
                        detail.MQty = (detail.Qty / detail.MUnitRate).ToQty();
                    }
                    // The row index follows the final order of Details, after every group has been
                    // appended.
                    detail.__RowIndex = dto.Details.IndexOf(detail);
                    detail.SID = dto.SID;
                }

                //副产品按分摊比例分摊物料成本
                var sideList = dto.Products.Where(t => t.ProductType == 0).Select(t => t.RelativeProductRowID).Distinct().ToList();
                // Maps each group to the summed ShareRate of its side products. The main-product
                // split below reads it to find the share that remains.
                var keyValues = new Dictionary<int, decimal>();
                foreach (var RelativeProductRowID in sideList)
                {
                    var sideProducts = dto.Products.Where(t => t.RelativeProductRowID == RelativeProductRowID && t.ProductType == 0).ToList();
                    var details = dto.Details.Where(t => t.RelativeProductRowID == RelativeProductRowID).ToList();
                    // Side products take sumShareRate percent of the group's material cost. For
                    // example, materials costing 1000 with side rates of 10 and 20 give sideTotal
                    // 300.
                    decimal sumShareRate = sideProducts.Sum(t => t.ShareRate);
                    decimal sideTotal = (details.Sum(t => t.CostTotal) * (sumShareRate / 100M)).ToTotal();
                    // When IfTrashInStock is set, rows with FinishType "2" are left out of
                    // sideQty.
                    var sideQty = sideProducts.Sum(t => dto.IfTrashInStock ? (t.FinishType != "2" ? t.Qty : 0) : t.Qty);
                    // Each group is processed once, because sideList is distinct, so this key is
                    // added only on first sight.
                    if (!keyValues.ContainsKey(RelativeProductRowID))
                    {
                        keyValues.Add(RelativeProductRowID, sumShareRate);
                    }

                    foreach (var product in sideProducts)
                    {
                        // Every side product is given ProcedureType 1 unconditionally.
                        product.ProcedureType = 1;
                        if (sideQty != 0)
                        {
                            // Each side product's Total is its share of sideTotal by quantity. For
                            // example, 300 over quantities 10 and 20 gives 100 and 200. When
                            // sideQty is 0, Total stays as posted.
                            product.Total = (sideTotal * (product.Qty / sideQty)).ToTotal();
                        }
                        if (product.Qty != 0)
                        {
                            if (product.Total != null)
                            {
                                // Price is Total / Qty, for example 100 / 10 = 10. A zero Qty or a
                                // null Total leaves Price as posted.
                                product.Price = (product.Total.Value / product.Qty).ToPrice();
                            }
                        }
                        // Takes the PID and workshop of the first main row in the same group.
                        // Without a main row, both stay as posted.
                        var mainProduct = dto.Products.Find(t => t.RelativeProductRowID == product.RelativeProductRowID && t.ProductType == 1);
                        if (mainProduct != null)
                        {
                            product.MainProductPID = mainProduct.PID;
                            product.WID = mainProduct.WID;
                        }
                        product.GoodsNumber = product.GoodsNumber.AsEmptyIfNull();
                    }
                }

                //主产品分摊扣除副产品比例后的剩余物料成本
                pidList = dto.Products.Where(t => t.ProductType == 1).Select(t => t.RelativeProductRowID).Distinct().ToList();
                // Main products share whatever the side products did not take.
                foreach (var RelativeProductRowID in pidList)
                {
                    var productList = dto.Products.Where(t => t.RelativeProductRowID == RelativeProductRowID && t.ProductType == 1).ToList();
                    var details = dto.Details.Where(t => t.RelativeProductRowID == RelativeProductRowID).ToList();
                    // The remaining percentage is 100 minus the group's side rate, for example 100
                    // - 30 = 70. A group with no side products keeps 100.
                    decimal sumProductRate = new decimal(100) - (keyValues.ContainsKey(RelativeProductRowID) ? keyValues[RelativeProductRowID] : 0);
                    // For example, 70 percent of materials costing 1000 gives costTotal 700.
                    decimal costTotal = (details.Sum(t => t.CostTotal) * (sumProductRate / 100M)).ToTotal();
                    var allQty = productList.Sum(t => dto.IfTrashInStock ? (t.FinishType != "2" ? t.Qty : 0) : t.Qty);

                    foreach (var product in productList)
                    {
                        // Side rates that add up to more than 100 make sumProductRate negative and
                        // abort the whole build with this message. In the app path that message
                        // returns as a failed result.
                        if (sumProductRate < 0)
                        {
                            throw new Exception($"[{product.FullName}]的副产品分摊比例合计不能超过100！");
                        }

                        if (allQty != 0)
                        {
                            // ShareRate is the row's part of sumProductRate by quantity, rounded
                            // by ToPercentage.
                            product.ShareRate = (sumProductRate * (product.Qty / allQty)).ToPercentage();
                        }
                        if (productList.Last() == product)
                        {
                            // The last row takes whatever its group's rates leave, so the group's
                            // rates add up to exactly sumProductRate after rounding. For example,
                            // 70 split over three equal rows gives two rounded values plus the
                            // remainder.
                            product.ShareRate = sumProductRate - productList.Where(t => t != product).Sum(t => t.ShareRate);
                        }
                        product.MainProductPID = product.PID;
                        // These zero values are written after ShareRate was computed, so
                        // FinishType "2" rows under IfTrashInStock carry no cost at all.
                        if (dto.IfTrashInStock && product.FinishType == "2")
                        {
                            product.Total = 0;
                            product.Price = 0;
                            product.ShareRate = 0;
                        }
                        else
                        {
                            if (allQty != 0)
                            {
                                // allQty excludes those rows, so the remaining rows split
                                // costTotal in full. For example, 700 over 30 and 40 units gives
                                // 300 and 400.
                                product.Total = (costTotal * (product.Qty / allQty)).ToTotal();
                            }
                            if (product.Qty != 0)
                            {
                                if (product.Total != null)
                                {
                                    product.Price = (product.Total.Value / product.Qty).ToPrice();
                                }
                            }
                        }

                    }
                }
                #endregion
            }

            return dto;
        }
        /// <summary>
        /// 获取商品默认仓位
        /// </summary>
        /// <param name="KID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public Galbenia.Web.Script.IHashObject GetCargoInfo(int? KID, IDbContext db)
        {
            // Reads the default cargo slot of warehouse KID through the caller's context, so it
            // uses the caller's open connection. GetBillByApp checks the returned row for null
            // before reading it.
            string sql = "";
            SqlDbParameters pFamily = new SqlDbParameters();
            pFamily.Add("@KID", KID);
            sql = "select CargoID,FullName from Bas_CargoType where IsDefault =1 and KID =@KID";
            var dr = db.SelectFirstRow(sql, pFamily);
            return dr;
        }

        /// <summary>
        /// 获取商品默认仓位
        /// </summary>
        /// <param name="KID"></param>
        /// <returns></returns>
        [WebMethod]
        public Galbenia.Web.Script.IHashObject GetDefaultCargoInfo(int KID)
        {
            // Runs the same query as GetCargoInfo, but opens and disposes its own context.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string sql = "";
                SqlDbParameters pFamily = new SqlDbParameters();
                pFamily.Add("@KID", KID);
                sql = "select CargoID,FullName from Bas_CargoType where IsDefault =1 and KID =@KID";
                var dr = db.SelectFirstRow(sql, pFamily);
                return dr;
            }
        }

        /// <summary>
        /// 保存自制品入库单据
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="aguid"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput SaveBillByApp(int EID, string aguid, string bill)
        {
            try
            {
                // GetBillByApp does all the assembling. Any exception from it or from the save is
                // caught below, so the app always receives a BillResultOutput.
                var dto = GetBillByApp(EID, aguid, bill);

                // A positive id means the posted bill already existed, so the log records a modify
                // instead of an add.
                var ifadd = dto.BillNumberID > 0 ? BillOperationType.Modify : BillOperationType.Add;

                var billManager = Resolve<ISelfMadeBillManager>();

                var mapper = new DefaultBillObjectMapper<SelfMadeReceiveBillIndex_SaveDto>(dto, this.BillTypes);

                var result = billManager.Save(mapper);

                // Runs before the result is checked, so it also runs after a save that returns
                // errors.
                PublicAppService.SetBillPhysicalMemory(dto);

                // The operation log is written only when there are no errors and the result type
                // is WithOk, using the bill number id that the save returned.
                if (result.Errors == null || result.Errors.Count == 0)
                {
                    if (result.Result.Type == MsgType.WithOk)
                    {
                        BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE, "dbo.Bill_SelfMadeIndex", true, ifadd);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the client.
                return BillResultOutput.Failed(ex.Message);
            }
        }

        /// <summary>
        /// 保存并通过
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="aguid"></param>
        /// <param name="bill"></param>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput PassBillByApp(int EID, string aguid, string bill)
        {
            try
            {
                var dto = GetBillByApp(EID, aguid, bill);

                var passvchManager = Resolve<IPassVchManager>();
                var mapper = new PassBillObjectMapper<SelfMadeReceiveBillIndex_SaveDto>(dto, this.BillTypes);

                // Saving and passing happen in one manager call, as in Pass.
                var result = passvchManager.SavePass(mapper);


                PublicAppService.SetBillPhysicalMemory(dto);

                if (result.Errors == null || result.Errors.Count == 0)
                {
                    if (result.Result.Type == MsgType.WithOk)
                    {
                        // Always logged as Add, whatever the posted bill id was.
                        BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE, "dbo.Bill_SelfMadeIndex", true, BillOperationType.Add);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                return BillResultOutput.Failed(ex.Message);
            }
        }

        /// <summary>
        /// 保存成功执行刷新
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeReceiveBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            var billMananger = Resolve<ISelfMadeBillManager>();
            // Builds the DTO through NewBill from the page's BillNumberId, as the last branch of
            // Initialize does.
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = this.BillTypes }, this.BillTypes);
            return billMananger.NewBill<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 批量获得商品的可用库存、账面库存、实物库存为当前每条商品添加数量选择列
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty)
        {
            return PublicAppService.MultGoodsQty(ptypeList, hasAccountqty, hasFactqty, hasWorkshopqty);
        }

        /// <summary>
        /// 获取商品的车间成本价
        /// </summary>
        [WebMethod]
        public decimal GetWorkShopCostPrice(int PID, int WID, decimal Qty)
        {
            return PublicAppService.GetWorkShopCostPrice(PID, WID, Qty);
        }

        /// <summary>
        /// 根据商品和车间获取车间成本价
        /// </summary>
        /// <param name="dto">商品集合</param>
        [WebMethod]
        public IHashObjectList GetWorkShopCostPriceBatch(List<PtypeWtypeDto> dto)
        {
            return PublicAppService.GetWorkShopCostPriceBatch(dto);
        }

        /// <summary>
        /// 获得批次类型为当前每条商品添加数量选择列
        /// </summary>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 批量获得商品的所有车间的账面库存、实物库存为当前每条商品添加数量选择列
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsWorkShopsQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsWorkShopsQTY(ptypeList);
        }

        /// <summary>
        /// 获取条码数据
        /// </summary>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// 获取该商品下默认的物料
        /// </summary>
        [WebMethod]
        public List<OutSearchPtypeMaterialDto> GetPTypeMaterials(BillType billtype, int ifGetLastMatr, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            return billUISearchUtils.GetPTypeMaterials(billtype, ifGetLastMatr, inSearchPType);
        }

        /// <summary>
        /// 判断系统是否存在团购表
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 获取商品资料单录入所需要数据
        ///   <param name="dto"> 搜索商品列表:批次，商品条码，商品，形态项目入参</param>
        ///   <param name="param">BillType单据类型，billNumberID单据号，isOpenWorkShop是否启用车间</param>
        /// </summary>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        ///批量获得商品的所有仓库的账面库存、实物库存可用库存合计为当前每条商品添加数量选择列
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        ///批量获得商品的所有仓库的账面库存、实物库存、可用净库存、可用库存合计、虚拟库存为当前每条商品添加数量选择列
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        ///获取商品成本
        /// </summary>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        /// <summary>
        ///获取基础资料名称放入缓存，不在单据列表里的项显示为红色
        /// </summary>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 是否存在结账单据返回大于0的值
        /// </summary>
        [WebMethod]
        public long CkeackBillIfMonthProc(long BillNumberID, int BillType)
        {
            return PublicAppService.CkeackBillIfMonthProc(BillNumberID, BillType);
        }

        /// <summary>
        /// 编码查询条件匹配模块缓存
        /// </summary>
        /// <param name="inputCode">输入的形态商品编码</param>
        /// <returns>形态商品集合</returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 获取商品加载的默认仓位
        /// </summary>
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            // Same default-slot query as GetDefaultCargoInfo, with fullname aliased as
            // cargofullname to fit CargoStockDto.
            var sql =
                @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // FirstOrDefault returns null when the warehouse has no default slot.
                return db.Query<CargoStockDto>(sql, new { @kid = kid }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取商品的有效天数
        /// </summary>
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }

        /// <summary>
        /// 获取自制品入库单据表头自定义列对应基础资料
        /// </summary>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取单据辅助数据：单据类型、单据模式、单据启用条码控制
        /// </summary>     
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 打开单据全新获取数据
        /// </summary>
        [WebMethod]
        public SelfMadeReceiveBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            var billManager = Resolve<ISelfMadeBillManager>();

            // Always passes id 0 to NewBill.
            var queryParams = new LoadBillInputDto() { BillNumberID = 0, BillType = this.BillTypes };
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(queryParams, this.BillTypes);
            return billManager.NewBill<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 获取最后或下一单据信息,如果是参照入口则需要INI标识
        /// @Falg=0,获取最后一张单据，否则获取下一张单据；IsIni参照入口的话获取最后一张单据
        /// </summary>
        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false.
            var billNumberID = param.GetValue("billNumberID", -1L);
            var falg = param.GetValue("falg", 1);
            var IsIni = param.GetValue("IsIni", false);
            var result = PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
            return result;
        }

        /// <summary>
        /// 判断是否符合全面修改单据
        /// </summary>
        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // Returns an empty string when a full modify is allowed, or otherwise the first reason
            // it is not. Each later check runs only while msg is still empty. Any exception is
            // caught and its message returned.
            string msg = string.Empty;

            try
            {
                string sql = string.Empty;

                if (msg == string.Empty)
                {
                    sql = "SELECT billdate FROM Bill_SelfMadeIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                    DateTime month;
                    DateTime billdate;
                    using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        var p = new SqlDbParameters();
                        p.Add("@billnumberid", billnumberId);
                        p.Add("@billtype", BillTypes);
                        // No row for this id and type ends the check at once with a not-found
                        // message.
                        var dr = db.SelectFirstRow(sql, p);
                        if (dr == null)
                        {
                            return "单据不存在！";//单据不存在
                        }
                        billdate = Convert.ToDateTime(dr["billdate"]);
                    }
                    // The start of the current period comes from the Sys_MonthProc row with
                    // MonthNo '本期' for the user's SID. If that row is missing, reading it throws,
                    // and the caught message is returned.
                    sql = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        var p = new SqlDbParameters();
                        p.Add("@SID", UserInfoSetting.SID);
                        var dr = db.SelectFirstRow(sql, p);

                        month = Convert.ToDateTime(dr["startdate"]);
                    }

                    // A bill dated before the start of the current period is refused.
                    if (billdate < month)
                    {
                        msg = "单据录单日期小于本期开始日期，不能全面修改!";
                    }
                    if (msg == string.Empty)
                    {

                        //表示判断日期有没有被冻结
                        DateTime date;
                        // HAVING makes the query return no row when no frozen date exists. The
                        // null row is swapped for an empty HashObject, and its Count of 0 skips
                        // the comparison.
                        sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                        using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                        {
                            var dr = db.SelectFirstRow(sql);

                            if (dr == null)
                            {
                                dr = new HashObject();
                            }
                            if (dr.Count != 0)
                            {
                                date = Convert.ToDateTime(dr["frozendate"]);
                                // A bill dated before the latest frozen date is refused.
                                if (billdate < date)
                                {
                                    msg = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }
                        }
                    }
                    if (msg == string.Empty)
                    {
                        // Collects up to three names from each of the two row tables for products
                        // whose CostingMethod is not 0 or 2. The names are joined by tabs and then
                        // trimmed, so the message lists at most six names.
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
                        using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                        {
                            var p = new SqlDbParameters();
                            p.Add("@billnumberid", billnumberId);
                            p.Add("@billtype", BillTypes);
                            var dr = db.SelectFirstRow(sql, p);

                            if (dr == null)
                            {
                                dr = new HashObject();
                            }
                            if (dr.Count != 0)
                            {
                                string fullname = string.Empty;

                                fullname = Convert.ToString(dr["fullname"]);

                                // An empty name list means no such product, and the check passes.
                                if (fullname != "")
                                {
                                    msg = "单据中存在不是移动加权/全月平均的商品【" + fullname + "】等，不能全面修改!";
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }

            return msg;
        }

        /// <summary>
        /// 加载全面修改单据数据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeReceiveBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberID)
        {

            return appSerivce.LoadAllModifyBill(billnumberID, BillTypes);
        }


        /// <summary>
        /// 获取相关联单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billType"></param>
        /// <param name="billID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultDto GetRelativeBillInfo(long billNumberID, long billType, long billID)
        {
            // Returns a ResultDto with its defaults when no row matches.
            ResultDto resultDto = new ResultDto();

            long selfMadeQCBillID = 0;
            long selfMadeSendBillID = 0;
            long selfMadeTaskBillID = 0;
            long selfMadeQCItemsBillID = 0;

            string selfMadeQCBillCode = string.Empty;
            string selfMadeSendBillCode = string.Empty;
            string selfMadeTaskBillCode = string.Empty;

            // Follows one receive product row back through its QC row, and that QC row's send row,
            // when FromBillType is 728; and through its task row when TaskBillType is positive. A
            // QC items bill matches if it was generated from this receive row or belongs to the
            // linked QC row. The WHERE clause matches only when billType is 705.
            var sql = @"
                    SELECT DISTINCT CASE WHEN a.FromBillType=728 THEN a.FromBillNumberID ELSE 0 END SelfMadeQCBillNumberID,
                    CASE WHEN a.FromBillType=728 THEN cc.BillNumberID ELSE 0 END SelfMadeSendBillNumberID,
                    CASE WHEN a.TaskBillType>0 THEN a.TaskBillNumberID ELSE 0 END SelfMadeTaskBillNumberID,
                    ISNULL(bb.BillCode,'') SelfMadeQCBillCode,ISNULL(cc.BillCode,'') SelfMadeSendBillCode,
                    ISNULL(dd.BillCode,'') SelfMadeTaskBillCode,
                    ISNULL(qc.BillNumberID,-1) SelfMadeQCItemsBillNumberID,
                    a.FromBillNumberID,a.FromBillType,a.FromBillID
                    FROM Bill_SelfMadeReceiveBill_Product a
                    LEFT JOIN Bill_SelfMadeQCBill b
                    ON a.FromBillNumberID=b.BillNumberID AND a.FromBillType=b.BillType AND a.FromBillID=b.ID
                    LEFT JOIN Bill_SelfMadePQIndex bb
                    ON b.BillNumberId=bb.BillNumberId AND b.BillType=bb.BillType
                    LEFT JOIN Bill_SelfMadePQSendBill c
                    ON b.FromBillNumberID=c.BillNumberID AND b.FromBillType=c.BillType AND b.FromBillID=c.ID
                    LEFT JOIN Bill_SelfMadePQIndex cc
                    ON c.BillNumberId=cc.BillNumberId AND c.BillType=cc.BillType
                    LEFT JOIN Bill_SelfMadeTaskBill_Product d
                    ON a.TaskBillNumberID=d.BillNumberID AND a.TaskBillType=d.BillType AND a.TaskBillID=d.ID
                    LEFT JOIN Bill_SelfMadeOrderIndex dd
                    ON d.BillNumberId=dd.BillNumberId AND d.BillType=dd.BillType
                    LEFT JOIN Bill_SelfMadeQCItemsBill qc
                    ON 
                    (
                        (ISNULL(qc.FromBillNumberID,0)=a.BillNumberID AND ISNULL(qc.FromBillType,0)=a.BillType AND ISNULL(qc.FromBillID,0)=a.ID) 
                        OR (ISNULL(qc.BillNumberID,0)=ISNULL(b.BillNumberID,0) AND ISNULL(qc.BillType,0)=ISNULL(b.BillType,0) AND ISNULL(qc.BillID,0)=ISNULL(b.ID,0))
                    )
                    WHERE (@intBillType=705 AND a.BillNumberID=@intBillNumberID AND a.ID=@intBillID) 
                    
                 ";

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                p.Add("@intBillNumberID", billNumberID);
                p.Add("@intBillType", billType);
                p.Add("@intBillID", billID);
                // DISTINCT may leave several rows; only the first is used.
                var dr = db.SelectFirstRow(sql, p);

                if (dr != null)
                {
                    // The defaults mirror the SQL: 0 ids and empty codes for missing links, and -1
                    // when there is no QC items bill.
                    selfMadeQCBillID = dr.GetValue<long>("selfmadeqcbillnumberid", 0L);
                    selfMadeSendBillID = dr.GetValue<long>("selfmadesendbillnumberid", 0L);
                    selfMadeTaskBillID = dr.GetValue<long>("selfmadetaskbillnumberid", 0L);
                    selfMadeQCBillCode = dr.GetValue<string>("selfmadeqcbillcode", string.Empty);
                    selfMadeSendBillCode = dr.GetValue<string>("selfmadesendbillcode", string.Empty);
                    selfMadeTaskBillCode = dr.GetValue<string>("selfmadetaskbillcode", string.Empty);
                    selfMadeQCItemsBillID = dr.GetValue<long>("selfmadeqcitemsbillnumberid", -1L);

                    resultDto.SelfMadeQCBillNumberID = selfMadeQCBillID;
                    resultDto.SelfMadeSendBillNumberID = selfMadeSendBillID;
                    resultDto.SelfMadeTaskBillNumberID = selfMadeTaskBillID;
                    resultDto.SelfMadeQCBillCode = selfMadeQCBillCode;
                    resultDto.SelfMadeSendBillCode = selfMadeSendBillCode;
                    resultDto.SelfMadeTaskBillCode = selfMadeTaskBillCode;
                    resultDto.SelfMadeQCItemsBillNumberID = selfMadeQCItemsBillID;
                    resultDto.FromBillNumberID = dr.GetValue<long>("frombillnumberid", 0L);
                    resultDto.FromBillType = dr.GetValue<int>("frombilltype", 0);
                    resultDto.FromBillID = dr.GetValue<long>("frombillid", 0L);
                }
            }

            return resultDto;
        }

        /// <summary> 
        /// 获取相关联单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billType"></param>
        /// <param name="billID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultDto GetRelativeBillInfoFromQCBillNumberID(long billNumberID, long billType, long billID)
        {
            // Starts from a QC items row instead and matches only when billType is 728. It also
            // returns the task product, item, batch, maker and the non-red receive bill generated
            // from the QC row, or -1 when there is none.
            ResultDto resultDto = new ResultDto();

            long selfMadeQCBillID = 0;
            long selfMadeSendBillID = 0;
            long selfMadeTaskBillID = 0;
            long selfMadeQCItemsBillID = 0;
            long selfMadeReceiveBillID = 0;
            string selfMadeQCBillCode = string.Empty;
            string selfMadeSendBillCode = string.Empty;
            string selfMadeReceiveBillCode = string.Empty;
            string selfMadeTaskBillCode = string.Empty;

            // The inner joins require the QC row and its header to exist; the send, task, product
            // and receive links are optional. Both PID columns come from the task product row,
            // because pp is joined on d.PID, and ProduceDate and ValidDate always come back empty.
            var sql = @"
                    SELECT DISTINCT a.BillNumberID SelfMadeQCBillNumberID,a.FromBillNumberID SelfMadeSendBillNumberID,ISNULL(b.TaskBillNumberID,0) SelfMadeTaskBillNumberID,
                    ISNULL(qcindex.BillCode,'') SelfMadeQCBillCode,
                    ISNULL(sendindex.BillCode,'') SelfMadeSendBillCode,
                    ISNULL(ordindex.BillCode,'') SelfMadeTaskBillCode,
                    a.BillNumberID SelfMadeQCItemsBillNumberID,
                    a.BillNumberID FromBillNumberID,a.BillType FromBillType,a.BillID FromBillID,
                    ISNULL(d.PID,0) PID,ISNULL(d.ItemID,0) ItemID,
                    ISNULL(d.GoodsNumber,'') GoodsNumber,ISNULL('','') ProduceDate,ISNULL('','') ValidDate,
                    ISNULL(pp.FullName,'') PFullName,ISNULL(pp.UserCode,'') PUserCode,
                    ISNULL(ii.FullName,'') IFullName,ISNULL(ii.UserCode,'') IUserCode,
                    a.BillNumberID,a.BillType,ISNULL(pp.PID,0) PID,
                    ISNULL(e.BillNumberId,-1) SelfMadeReceiveBillNumberID,ISNULL(selfmadeindex.BillCode,'') SelfMadeReceiveBillCode,
                    qcindex.Maker,ISNULL(ee.FullName,'') MakerName,
                    a.BillNumberID,a.BillType
                    FROM Bill_SelfMadeQCItemsBill a
                    INNER JOIN Bill_SelfMadeQCBill b
                    ON b.BillNumberId=a.BillNumberId AND b.BillType=a.BillType AND b.ID=a.BillID
                    INNER JOIN Bill_SelfMadePQIndex qcindex
                    ON qcindex.BillNumberId=b.BillNumberId AND qcindex.BillType=b.BillType
                    LEFT JOIN Bill_SelfMadePQSendBill c
                    ON b.FromBillNumberID=c.BillNumberId AND b.FromBillType=c.BillType AND b.FromBillID=c.ID
                    LEFT JOIN Bill_SelfMadePQIndex sendindex
                    ON sendindex.BillNumberId=c.BillNumberId AND sendindex.BillType=c.BillType
                    LEFT JOIN Bill_SelfMadeTaskBill_Product d
                    ON c.TaskBillNumberID=d.BillNumberID AND c.TaskBillType=d.BillType AND c.TaskBillID=d.ID
                    LEFT JOIN Bas_PType pp
                    ON pp.PID=d.PID
                    LEFT JOIN Bas_PType_Item ii
                    ON ii.ItemID=d.ItemID
                    LEFT JOIN Bill_SelfMadeOrderIndex ordindex
                    ON b.TaskBillNumberID=ordindex.BillNumberId AND b.TaskBillType=ordindex.Billtype
                    LEFT JOIN Bill_SelfMadeReceiveBill_Product e
                    ON e.FromBillNumberID=b.BillNumberID AND e.FromBillType=b.BillType AND e.FromBillID=b.ID AND e.RedWord=0
                    LEFT JOIN Bill_SelfMadeIndex selfmadeindex
                    ON selfmadeindex.BillNumberID=e.BillNumberId AND selfmadeindex.BillType=e.BillType AND selfmadeindex.RedWord=0
                    LEFT JOIN Bas_Employee ee
                    ON qcindex.Maker=ee.EID
                    WHERE (@intBillType=728 AND a.BillNumberID=@intBillNumberID AND a.BillID=@intBillID) 
                    
                 ";

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                p.Add("@intBillNumberID", billNumberID);
                p.Add("@intBillType", billType);
                p.Add("@intBillID", billID);
                // Only the first matching row is used.
                var dr = db.SelectFirstRow(sql, p);

                if (dr != null)
                {
                    selfMadeQCBillID = dr.GetValue<long>("selfmadeqcbillnumberid", 0L);
                    selfMadeSendBillID = dr.GetValue<long>("selfmadesendbillnumberid", 0L);
                    selfMadeTaskBillID = dr.GetValue<long>("selfmadetaskbillnumberid", 0L);
                    selfMadeReceiveBillID = dr.GetValue<long>("selfmadereceivebillnumberid", 0L);
                    selfMadeQCBillCode = dr.GetValue<string>("selfmadeqcbillcode", string.Empty);
                    selfMadeSendBillCode = dr.GetValue<string>("selfmadesendbillcode", string.Empty);
                    selfMadeTaskBillCode = dr.GetValue<string>("selfmadetaskbillcode", string.Empty);
                    selfMadeReceiveBillCode = dr.GetValue<string>("selfmadereceivebillcode", string.Empty);
                    selfMadeQCItemsBillID = dr.GetValue<long>("selfmadeqcitemsbillnumberid", -1L);

                    resultDto.SelfMadeQCBillNumberID = selfMadeQCBillID;
                    resultDto.SelfMadeSendBillNumberID = selfMadeSendBillID;
                    resultDto.SelfMadeTaskBillNumberID = selfMadeTaskBillID;
                    resultDto.SelfMadeReceiveBillNumberID = selfMadeReceiveBillID;
                    resultDto.SelfMadeQCBillCode = selfMadeQCBillCode;
                    resultDto.SelfMadeSendBillCode = selfMadeSendBillCode;
                    resultDto.SelfMadeReceiveBillCode = selfMadeReceiveBillCode;
                    resultDto.SelfMadeTaskBillCode = selfMadeTaskBillCode;
                    resultDto.SelfMadeQCItemsBillNumberID = selfMadeQCItemsBillID;
                    resultDto.FromBillNumberID = dr.GetValue<long>("frombillnumberid", 0L);
                    resultDto.FromBillType = dr.GetValue<int>("frombilltype", 0);
                    resultDto.FromBillID = dr.GetValue<long>("frombillid", 0L);
                    resultDto.PFullName = dr.GetValue<string>("pfullname", string.Empty);
                    resultDto.PUserCode = dr.GetValue<string>("pusercode", string.Empty);
                    resultDto.IFullName = dr.GetValue<string>("ifullname", string.Empty);
                    resultDto.GoodsNumber = dr.GetValue<string>("goodsnumber", string.Empty);
                    resultDto.ProduceDate = dr.GetValue<string>("producedate", string.Empty);
                    resultDto.ValidDate = dr.GetValue<string>("validdate", string.Empty);
                    // Maker is read from the QC header, and MakerName from the matching employee,
                    // or an empty string when there is none.
                    resultDto.Maker = dr.GetValue<int>("maker", 0);
                    resultDto.MakerName = dr.GetValue<string>("makername", string.Empty);
                    resultDto.PID = dr.GetValue<int>("pid", 0);
                    resultDto.BillNumberID = dr.GetValue<long>("billnumberid", 0L);
                    resultDto.BillType = dr.GetValue<int>("billtype", 0);
                }
            }

            return resultDto;
        }

        /// <summary>
        /// 删除质检放行时生成的质检报告
        /// </summary>
        /// <param name="fromBillNumberID"></param>
        /// <param name="fromBillType"></param>
        /// <param name="fromBillID"></param>
        [WebMethod]
        public void DelQcItemsBill(long fromBillNumberID,int fromBillType, long fromBillID)
        {
            // Runs as one batch. It first clears IsExistsQCItems on the receive row that has a
            // generated QC items bill. It then deletes the operation log, attachments, attachment
            // log, print records and user-defined header and detail data of the type 730 headers
            // generated from that row. Last, it deletes the QC items rows and those headers. The
            // headers go last because every earlier EXISTS clause finds its targets through them.
            // Each statement also requires fromBillType to be 705, so any other type changes
            // nothing.
            var sql = @"

                UPDATE a
                SET IsExistsQCItems=0
                FROM Bill_SelfMadeReceiveBill_Product a
                INNER JOIN Bill_SelfMadeQCItemsBill b
                ON b.FromBillNumberID=a.BillNumberID AND b.FromBillType=a.BillType AND b.FromBillID=a.ID
                WHERE a.BillNumberID=@intFromBillNumberID AND a.BillType=@intFromBillType AND a.ID=@intFromBillID
                
                DELETE Bill_OperateLog
                WHERE BillType=730
                AND @intFromBillType=705
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SelfMadePQIndex b
	                WHERE Bill_OperateLog.BillNumberID=b.BillNumberID AND Bill_OperateLog.BillType=b.BillType
	                AND b.BillType=730 AND b.FromBillType=705 AND @intFromBillType=705 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )

                --只有采购入库生成的质检报告才有附件，才需要删除
                DELETE Bill_AttachFiles
                WHERE BillType=730
                AND @intFromBillType=705
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SelfMadePQIndex b
	                WHERE Bill_AttachFiles.BillNumberID=b.BillNumberID AND Bill_AttachFiles.BillType=b.BillType
	                AND b.BillType=730 AND b.FromBillType=705 AND @intFromBillType=705 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )



                DELETE Bill_AttachFiles_Log
                WHERE BillType=730
                AND @intFromBillType=705
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SelfMadePQIndex b
	                WHERE Bill_AttachFiles_Log.BillNumberID=b.BillNumberID AND Bill_AttachFiles_Log.BillType=b.BillType
	                AND b.BillType=730 AND b.FromBillType=705 AND @intFromBillType=705 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )


                DELETE Bill_PrintRecord
                WHERE BillType=730
                AND @intFromBillType=705
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SelfMadePQIndex b
	                WHERE Bill_PrintRecord.BillNumberID=b.BillNumberID AND Bill_PrintRecord.BillType=b.BillType
	                AND b.BillType=730 AND b.FromBillType=705 AND @intFromBillType=705 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )
                
                --只能删除采购入库单生成的质检报告自定义（因为质检单生成的质检报告没有表头自定义）
                DELETE Bill_SelfMadePQIndex_UserDefine
                WHERE  BillType=730 
                AND @intFromBillType=705
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SelfMadePQIndex b
	                WHERE Bill_SelfMadePQIndex_UserDefine.BillNumberID=b.BillNumberID AND Bill_SelfMadePQIndex_UserDefine.BillType=b.BillType
	                AND b.BillType=730 AND b.FromBillType=705 AND @intFromBillType=705 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )
                

                --删除采购入库单生成的质检报告明细自定义
                DELETE Bill_SelfMadeQCBill_UserDefine
                WHERE BillType=730
                AND @intFromBillType=705
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_SelfMadePQIndex b
	                WHERE Bill_SelfMadeQCBill_UserDefine.BillNumberID=b.BillNumberID AND Bill_SelfMadeQCBill_UserDefine.BillType=b.BillType
	                AND b.BillType=730 AND b.FromBillType=705 AND b.FromBillType=@intFromBillType AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )
                
                
                

                --删除采购入库单生成的质检报告
                Delete  Bill_SelfMadeQCItemsBill
                WHERE @intFromBillType=705 AND FromBillNumberID=@intFromBillNumberID AND FromBillType=@intFromBillType AND FromBillID=@intFromBillID AND BillType=730

               

                --删除采购入库单生成的质检报告表头
                Delete  Bill_SelfMadePQIndex
                WHERE  BillType=730 AND FromBillType=705 AND FromBillType=@intFromBillType AND  FromBillNumberID=@intFromBillNumberID AND FromBillID=@intFromBillID

                
                 ";

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                p.Add("@intFromBillNumberID",fromBillNumberID);
                p.Add("@intFromBillType", fromBillType);
                p.Add("@intFromBillID", fromBillID);
                // Execute returns nothing to the caller, so the client cannot tell whether any
                // rows were affected.
                db.Execute(sql, p); 
            }
        }

        /// <summary>
        /// 主产品
        /// </summary>
        public class MainProduct
        {
            /// <summary>
            /// 商品ID
            /// </summary>
            public int PID { get; set; }
        }
    }
}
