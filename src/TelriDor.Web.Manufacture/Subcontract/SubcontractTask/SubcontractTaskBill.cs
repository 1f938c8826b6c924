/*
 * Serves the page for the subcontract processing task bill. It is a login-protected controller
 * whose Initialize fills the page Context with permission flags, user settings and the bill to
 * show. Its web methods answer the page's later calls. Most web methods pass their arguments
 * straight to IPublicAppService, ISubcontractTaskAppService or BillUISearchUtil, all created in
 * the constructor. Loading, saving and auditing go through a bill manager resolved per call, with
 * a mapper tagged with BillTypes. BOM expansion, audit reversal and deletion run their own SQL or
 * stored procedures on a new IDbContext and catch errors from that database work, reporting them
 * through result codes or a null list.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.BillPublicService.UIServices.Dtos;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using InSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.InSearchPTypeDto;
using OutSearchPTypeDto = TelriDor.Web.BillPublicService.Common.Dto.OutSearchPTypeDto;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractTask
{
    /// <summary>
    /// 委外加工任务
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SubcontractTaskBillLimitValidator), SubcontractTaskBillPagePowerItem.SeePage)]
    public class SubcontractTaskBill : BillBaseController<SubcontractTaskBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Bill type that tags every mapper, load input and stored procedure call in this
        /// controller; the reverse-audit log writes the same enum value directly.
        /// </summary>
        public BillType BillTypes => BillType.SUBCONTRACT_TASKBILL_VCHTYPE;

        /// <summary>
        /// Task-specific application service; the plan, task and order loads and the four push-down
        /// checks pass their arguments to it unchanged.
        /// </summary>
        public ISubcontractTaskAppService appSerivce { get; }

        /// <summary>
        /// 公共应用服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 查询工具方法
        /// </summary>
        protected BillUISearchUtil billUISearchUtils = null;

        /// <summary>
        /// Resolves both services and creates the search helper once per controller instance, so
        /// every web method below finds them already set.
        /// </summary>
        public SubcontractTaskBill()
        {
            this.PublicAppService = Resolve<IPublicAppService>();
            this.appSerivce = Resolve<ISubcontractTaskAppService>();
            billUISearchUtils = new BillUISearchUtil();
        }

 

        /// <summary>
		///这个方法根据右值加载单据明细，获取设置中抬头隐藏字段是否显示的设置
		/// </summary>
		/// <param name="configParams">参数类</param>
		/// <returns></returns>
		public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection configCollection = new FxGridColumnsConfigCollection();
            // Reads the visibility rights for the grid named by ConfigID and the current session
            // employee; column 0 of each row is the field name and column 1 its setting.
            DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string field = dt.Rows[i][0].ToString();
                    var setting = dt.Rows[i][1].ToString();
                    // An empty setting is skipped, so that field gets no entry; a non-numeric
                    // setting makes Convert.ToInt32 throw, and this method does not catch it.
                    if (!string.IsNullOrEmpty(setting))
                    {
                        int value = Convert.ToInt32(setting);
                        // Setting 0 hides the field, 1 makes it visible and editable, and 2 makes
                        // it visible and read-only; any other number adds nothing. For example,
                        // the row ("Qty", "2") ends as Visible plus ReadOnly.
                        if (value == 0)
                        {
                            configCollection.AddVisible(field, false);
                        }
                        else if (value == 1)
                        {
                            configCollection.Add(field, DatafieldStatus.Visible, DatafieldStatus.Editable);
                        }
                        else if (value == 2)
                        {
                            configCollection.Add(field, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                        }
                    }
                }
            }

            return configCollection;
        }

        public override void Initialize()
        {
            base.Initialize();
            #region 基本参数设置

            // Copies the user's rights for the material, material-back and receive bills into
            // Context for the page script.
            Context["isHaveMaterialLimit"] = LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL;
            Context["isHaveMaterialBackLimit"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_BILL;
            Context["isHaveReceiveLimit"] = LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL;

            Context["isUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // HasTax is true only when Gridtype is 1 or 4; Gridtype 2, for example, gives false.
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            // Batch number, production date and valid date are offered only when the user setting
            // is on and AllowDateGoodsnumberCosting also returns true; that service call is made
            // once for each of the three flags.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();

            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;

            #endregion 基本参数设置

            #region 单据载入

            {
                ISubcontractBillManager manager = Resolve<ISubcontractBillManager>();

                var dto = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);

                // A positive BillNumberId loads an existing bill; zero or a negative value builds
                // a new one from the same mapper.
                if (pageParams.BillNumberId > 0)
                {
                    try
                    {
                        Context["Bill"] = manager.LoadBill<SubcontractTaskOrderIndex_LoadBillDto, LoadBillInputDto>(dto);
                    }
                    catch
                    {
                        // Any exception from LoadBill, including one not caused by a missing bill,
                        // is replaced by this message, so the original cause is not passed on.
                        throw new Exception("单据不存在或者被删除！");
                    }
                }
                else
                {
                    Context["Bill"] = manager.NewBill<SubcontractTaskOrderIndex_LoadBillDto, LoadBillInputDto>(dto);
                }
            }
            #endregion 单据载入
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;

            PriceNameSetUtils priceNameSetUtils = base.Resolve<PriceNameSetUtils>();
            // Puts the buy price type list into PrePrices; the argument 2 is passed to
            // GetBuyPriceTypeList as it stands.
            Context["PrePrices"] = priceNameSetUtils.GetBuyPriceTypeList(2);
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // Reuses the GetAccountCurrency web method, so the first currency list comes from the
            // same service call the page can make later.
            Context["Currencies"] = GetAccountCurrency();


            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

            // Subcontract quality checking is on only when the user setting allows it and the
            // running version is not S1; the float variant also needs double units.
            bool allowsubcontractqc = UserConfigSetting.AllowSubcontractQC && !VersionInfo.IsS1Version();

            Context["allowsubcontractqc"] = allowsubcontractqc;
            Context["allowsubcontractqcFloat"] = allowsubcontractqc && UserConfigSetting.DoubleUnit;
        }

        #region  web调用方法

        /// <summary>
		/// 保存
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		[WebMethod()]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractTaskOrderIndex_SaveDto dto)
        {
            ISubcontractBillManager manager = Resolve<ISubcontractBillManager>();

            // The mapper pairs the posted dto with BillTypes, and the manager's Save produces the
            // result; the attribute tags the call as an Add in the operation log.
            var bill = new DefaultBillObjectMapper<SubcontractTaskOrderIndex_SaveDto>(dto, BillTypes);

            return manager.Save<SubcontractTaskOrderIndex_SaveDto>(bill);
        }

        /// <summary>
        /// 获取业务员信息
        /// </summary>
        /// <param name="bid">往来单位ID</param>
        /// <param name="eid">人员ID</param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            // Passes the partner ID and the employee ID to the public service unchanged.
            return this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 载入单据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractTaskOrderIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Same load path Initialize uses for a positive id, but no id check is made here; any
            // exception comes back as the generic not-found message.
            try
            {
                ISubcontractBillManager manager = Resolve<ISubcontractBillManager>();

                var dto = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillTypes }, BillTypes);

                return manager.LoadBill<SubcontractTaskOrderIndex_LoadBillDto, LoadBillInputDto>(dto);
            }
            catch
            {
                throw new Exception("单据不存在或者被删除！");
            }
        }

        /// <summary>
        /// 载入计划单
        /// </summary>
        /// <param name="billnumberID">追单Id</param>
        /// <param name="DetailID">选中的计划单明细ID</param>
        /// <param name="IfGetLastMatr">是否提取物料清单中上次反写的采购价顺序取价Y:是  N:否</param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractTaskOrderIndex_LoadBillDto LoadPlanBill(long billnumberID, string DetailID, int IfGetLastMatr)
        {
            // IfGetLastMatr is an int here and in LoadOrderBill but a bool in LoadTaskBill; each
            // value goes to the matching app service method unchanged.
            return this.appSerivce.LoadPlanBill(billnumberID, DetailID, IfGetLastMatr);
        }

        /// <summary>
        /// 载入计划单
        /// </summary>
        /// <param name="billnumberID">追单Id</param>
        /// <param name="DetailID">选中的计划单明细ID</param>
        /// <param name="IfGetLastMatr">是否提取物料清单中上次反写的采购价顺序取价Y:是  N:否</param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractTaskOrderIndex_LoadBillDto LoadTaskBill(long billnumberID, string DetailID, bool IfGetLastMatr)
        {
            // Same parameters as LoadPlanBill except that IfGetLastMatr is a bool.
            return this.appSerivce.LoadTaskBill(billnumberID, DetailID, IfGetLastMatr);
        }

        /// <summary>
        /// 载入产销单
        /// </summary>
        /// <param name="billnumberID">追单Id</param>
        /// <param name="DetailID">选中的产销单明细ID</param>
        /// <param name="IfGetLastMatr">是否提取物料清单中上次反写的采购价顺序取价Y:是  N:否</param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractTaskOrderIndex_LoadBillDto LoadOrderBill(long billnumberID, string DetailID, int IfGetLastMatr)
        {
            // DetailID stays a string here and is passed to the app service without parsing.
            return this.appSerivce.LoadOrderBill(billnumberID, DetailID, IfGetLastMatr);
        }

        /// <summary>
        /// 获取币别信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }


        /// <summary>
        /// 委外加工任务单执行BOM分解
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<SubcontractTaskBill_LoadBillDto> SubcontractTypeChange(int billtype, int PID, int Qty)
        {
            // The list starts empty, so a query with no rows returns an empty list while a failure
            // returns null; callers must handle both cases.
            List<SubcontractTaskBill_LoadBillDto> list = new List<SubcontractTaskBill_LoadBillDto>();
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "";
                try
                {

                    // Bill type 300 reads the order BOM, taking child products from
                    // Bas_OrderBomDetail rows whose ParDetailID is the DetailID of any row for the
                    // given PID; every other type reads Bas_BomDetail, where children have ParPID
                    // equal to PID.
                    if (billtype == 300)
                    {
                        // Every row gets the passed Qty as both qty and mqty, not scaled by any
                        // BOM quantity. floatqty is Qty divided by the float unit rate and passed
                        // through f_roundqty. When no assist row matches, the LEFT JOIN leaves the
                        // rate null, so floatqty is null as well.
                        sql = @"SELECT 
	                            d.PID
	                            ,p.FullName
	                            ,p.UserCode 
                                ,@qty as qty
                                ,@qty as mqty
                                ,dbo.f_roundqty(@qty/pua.UnitRate)  as floatqty  
	                            ,p.BaseUnitId AS uid
	                            ,p.BaseUnitId AS muid  
	                            ,p.FloatUID
	                            ,bpu.FullName AS munit
	                            ,bpuf.FullName AS floatunit 
	                            ,pua.UnitRate AS  FloatUnitRate
	                            FROM  Bas_OrderBomDetail d
	                            INNER JOIN dbo.Bas_PType p ON p.PID = d.PID  
	                            INNER  JOIN (SELECT p.PID,p.FullName,p.UserCode,o.Qty FROM Bas_OrderBomDetail o INNER JOIN dbo.Bas_PType p ON p.PID = o.PID 
                                           WHERE  ParDetailID IN (SELECT DetailID FROM dbo.Bas_OrderBomDetail WHERE PID = @PID)) c ON c.PID = d.PID 
	                            LEFT JOIN dbo.Bas_PType_Unit bpu ON bpu.UID=p.BaseUnitId  --基本单位
	                            LEFT JOIN dbo.Bas_PType_Unit bpuf ON bpuf.UID=p.FloatUID   --浮动单位 
	                            LEFT JOIN Bas_PType_Unit_Assist pua ON p.pid=pua.PID AND pua.UId=p.FloatUID";

                    }
                    else
                    {
                        // Same column list as the order BOM query, so both branches map onto
                        // SubcontractTaskBill_LoadBillDto the same way; only the source table and
                        // the parent filter differ.
                        sql = @"
                                SELECT 
                                d.PID
                                ,p.FullName
                                ,p.UserCode 
                                ,@qty as qty
                                ,@qty as mqty
                                ,dbo.f_roundqty(@qty/pua.UnitRate)  as floatqty  
                                ,p.BaseUnitId AS uid  
                                ,p.BaseUnitId AS muid  
                                ,p.FloatUID
                                ,bpu.FullName AS munit
                                ,bpuf.FullName AS floatunit 
                                ,pua.UnitRate AS FloatUnitRate 
                                FROM  Bas_BomDetail d
                                INNER JOIN dbo.Bas_PType p ON p.PID = d.PID 
                                INNER JOIN (SELECT p.PID,p.FullName,p.UserCode FROM Bas_BomDetail INNER JOIN dbo.Bas_PType p ON p.PID = Bas_BomDetail.PID 
                                            WHERE Bas_BomDetail.ParPID = @PID) c ON c.PID = d.PID 
                                LEFT JOIN dbo.Bas_PType_Unit bpu ON bpu.UID=p.BaseUnitId  --基本单位
                                LEFT JOIN dbo.Bas_PType_Unit bpuf ON bpuf.UID=p.FloatUID   --浮动单位
                                LEFT JOIN Bas_PType_Unit_Assist pua ON p.pid=pua.PID AND pua.UId=p.FloatUID 
                                ";
                    }

                    // The anonymous object supplies the values for the @PID and @qty parameters,
                    // and ToList reads the whole result before the context is disposed.
                    list = context.Query<SubcontractTaskBill_LoadBillDto>(sql, new { PID, Qty }).ToList();


                }
                catch (Exception ex)
                {
                    // Errors from building or running the query are logged, and the caller gets
                    // null instead of an exception.
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;
                }
            };

            return list;
        }

        /// <summary>
        /// 获取单据编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }


        /// <summary>
        /// 点击搜索按钮时，获取满足商品带出和选多行后故障多行带出，获取选中商品的明细数据
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 取商品价格
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 表格配件查找记录，同时进行物料概率及联合概率和物料均摊成本的计算，并将成本反写给父项
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="ifGetLastMatr">配置项：是否载入上次物料时取表头本次是否提取上次物料清单控制开关(true取,flase不取)</param>
        /// <param name="inSearchPType">物料查找需要穿给后台的参数</param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPtypeMaterialDto> GetPTypeMaterials(BillType billtype, int ifGetLastMatr, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            // Unlike most lookups here, material search goes through the controller's own
            // BillUISearchUtil instance, not through the public service.
            return billUISearchUtils.GetPTypeMaterials(billtype, ifGetLastMatr, inSearchPType);
        }

        /// <summary>
        /// 查询商品仓位
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <param name="kid">仓库ID</param>
        /// <param name="itemid">属性ID</param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, TelriDor.Web.Models.BillType billtype = 0)
        {
            // billtype defaults to 0 when the page leaves it out.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 单据预览时更新表头
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractTaskOrderIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            ISubcontractBillManager manager = Resolve<ISubcontractBillManager>();

            // The result comes from NewBill keyed by the page's own BillNumberId, not from
            // LoadBill.
            var dto = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = (long)pageParams.BillNumberId, BillType = BillTypes }, BillTypes);

            return manager.NewBill<SubcontractTaskOrderIndex_LoadBillDto, LoadBillInputDto>(dto);
        }

        /// <summary>
        /// 保存时前台自动审核
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod()]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Audit(SubcontractTaskOrderIndex_SaveDto dto)
        {
            ISubcontractBillManager manager = Resolve<ISubcontractBillManager>();

            // An ImportType of 0 is changed to -999 before the dto is wrapped; any other value is
            // kept.
            if (dto.ImportType == 0)
                dto.ImportType = -999;

            var bill = new DefaultBillObjectMapper<SubcontractTaskOrderIndex_SaveDto>(dto, BillTypes);

            // The audit flag, time and auditor (the session employee) are set on the dto after the
            // mapper is created, and then the same manager Save as in Save runs; the attribute
            // tags this as AuditedPass.
            dto.IfAudit = 1;
            dto.AuditTime = DateTime.Now;
            dto.Auditor = SessionManager.EID;
            return manager.Save<SubcontractTaskOrderIndex_SaveDto>(bill);
        }

        /// <summary>
        /// 取消审核
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo ReturnAudit(long BillNumberID)
        {
            ResultInfo resultOutput = new ResultInfo();
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // The procedure gets the bill id and this controller's bill type, and reports
                    // back through two output parameters: a return code and a message.
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@billNumberID", BillNumberID);
                    param.Add("@billType", (int)BillTypes);

                    param.AddOutParams("@intReturnValue", 0, DbType.Int32);
                    param.AddOutParams("@strMsg", "", DbType.String);

                    context.Execute("GP_SubcontractTaskBill_ReturnAudit", param, context.Transaction, commandType: CommandType.StoredProcedure);

                    Int32 intReturnValue = param.Get<Int32>("@intReturnValue");
                    String strMsg = param.Get<String>("@strMsg");
                    // Any non-zero return code is a failure: the procedure's message goes back to
                    // the page, and the reverse-audit log is not written.
                    if (intReturnValue != 0)
                    {
                        resultOutput.Code = "FAILURE";
                        resultOutput.Msg = strMsg;
                        return resultOutput;
                    }
                }

                //记录单据修改记录
                BillOperationLogHandler.RecordBillOperationLog(BillNumberID, (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE, "dbo.Bill_SubcontractOrderIndex", true, BillOperationType.ReverseAudit);

                // Reaching here means the procedure returned 0 and the reverse-audit entry against
                // Bill_SubcontractOrderIndex has been written, so success is reported with an
                // empty message.
                resultOutput.Success("");
                return resultOutput;
            }
            catch (Exception ex)
            {
                // Exceptions from the procedure or from writing the log are logged and returned as
                // FAILURE with their message instead of being thrown on.
                IocInstance.Log.Error(ex);
                resultOutput.Code = "FAILURE";
                resultOutput.Msg = ex.Message;
                return resultOutput;
            }

        }

        /// <summary>
        /// 得到弹出页面Url
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to the selector service with the bill type unchanged.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 获取往来单位、经手人、品牌单位数据
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 判断单据明细是否存在促销数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }


        /// <summary>
        /// 修改计量单位重设载入信息
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 取单据表头自定义栏位
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取当前商品帐类属性
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 获取是否有采购调价单
        /// </summary>
        /// <param name="BID"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            return PublicAppService.GetPriceTrackEnable(BID);
        }

        /// <summary>
        /// 获取新建载入信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractTaskOrderIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // Uses ISelfMadeBillManager rather than ISubcontractBillManager and fixes BillNumberID
            // at 0, so a new bill is always built whatever param holds.
            ISelfMadeBillManager manager = Resolve<ISelfMadeBillManager>();

            var dto = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = 0, BillType = BillTypes }, BillTypes);

            return manager.NewBill<SubcontractTaskOrderIndex_LoadBillDto, LoadBillInputDto>(dto);
        }

        /// <summary>
        /// 获取单据上一个或者下一个的值
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to -1 for the current bill and 1 for the direction; the key
            // names, falg included, must match what the page sends.
            long currentBillNumbermId = param.GetValue<long>("billNumberID", -1);//当前单据编号
            int falg = param.GetValue<int>("falg", 1);//标志：1=下一个2=上一个 

            //根据配置开关，查询当前类型的已审未审单据，判断标识
            bool IsIni = param.GetValue<bool>("IsIni", false);

            // IsIni defaults to false when absent; all three values go to the public service
            // together with this controller's bill type.
            var dt = PublicAppService.GetLastOrNextBillInfo(BillTypes, currentBillNumbermId, falg, IsIni);



            return dt;
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo DeleteBill(long billnumberid, int billtype, string billcode)
        {
            var result = new ResultInfo();
            BillDeleteService billDelete = new BillDeleteService();

            // A bill that no longer exists is reported with code SUCCESS and a notice, so
            // repeating a delete is not treated as an error.
            if (!billDelete.IfBillExist(billnumberid, billtype))
            {
                result.Msg = "该单据不存在或已被删除，请确认后重试！";
                result.Code = "SUCCESS";
                return result;
            }

            // Deletion needs the delete right and a billtype equal to this controller's; if either
            // check fails, ERROR is returned before the database is touched.
            if (!LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_DELETE || billtype != (int)BillTypes)
            {
                result.Code = "ERROR";
                result.Msg = "单据删除失败，没有“委外加工任务删除”的权限！";
                return result;
            }

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The history insert and the delete procedure share one transaction, so when
                    // the delete is rolled back the history row goes with it.
                    context.BeginTransaction();
                    //插入历史表
                    billDelete.InsertHistoryBill(billnumberid, billtype, billcode, 0, 0, SessionManager.EID, context);

                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@billnumberid", billnumberid);
                    parameters.Add("@billtype", billtype);
                    parameters.Add("@OperatoreId", SessionManager.EID);
                    parameters.Add("@Ip", BillOperationLogHandler.GetIP());

                    // Status 0 commits. Status -1 rolls back and reports that another bill has
                    // already used this one. Any other status rolls back with the generic failure
                    // message.
                    int status = context.ExecuteReturnValueProcedure("Gp_DelManufactureOrderBill", parameters, context.Transaction);
                    if (status == 0)
                    {
                        context.Commit();
                        result.Msg = "单据删除成功！";
                        result.Code = "SUCCESS";
                    }
                    else if (status == -1)
                    {
                        context.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据已被调用过，不能删除！";
                    }
                    else
                    {
                        context.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据删除失败！";
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // Any exception rolls back the whole transaction, is logged, and gives the
                    // generic failure message.
                    context.Rollback();
                    result.Code = "ERROR";
                    result.Msg = "单据删除失败！";
                    this.Log.Log(LogLevel.Error, ex.Message, ex);
                    return result;
                }
            }
        }

        /// <summary>
        /// 查询多条商品库存数量和虚拟库存数量
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Sends the whole list in one call to the variant that also returns virtual stock;
            // MultGoodsStocksQTY below uses the variant without it.
            return PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(ptypeList);
        }

        /// <summary>
        /// 查询多条商品库存数量
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
        }

        /// <summary>
        /// 查询商品成本组成
        /// </summary>
        /// <param name="PID">商品ID</param>
        /// <param name="KID">仓库ID</param>
        /// <param name="Qty">数量</param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            // Qty is a decimal here, unlike the int Qty taken by SubcontractTypeChange.
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        /// <summary>
        /// 获取多个商品的正在委外量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsSubcontractQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsSubcontractQty(ptypeList);
        }

        /// <summary>
        /// 校验是否可以下推生成委外加工领料单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput CheckGenSubcontractMaterialBill(int billNumberID)
        {
            // The four push-down checks each pass the bill id to the app service; they take it as
            // an int, while LoadBill and ReturnAudit take a long.
            return this.appSerivce.CheckGenSubcontractMaterialBill(billNumberID);
        }

        /// <summary>
        /// 校验是否可以下推生成委外加工退料单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput CheckGenSubcontractMaterialBackBill(int billNumberID)
        {
            return this.appSerivce.CheckGenSubcontractMaterialBackBill(billNumberID);
        }

        /// <summary>
        /// 校验是否可以下推生成委外加工收货单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput CheckGenSubcontractReceiveBill(int billNumberID)
        {
            return this.appSerivce.CheckGenSubcontractReceiveBill(billNumberID);
        }

        /// <summary>
        /// 校验是否可以下推生成委外加工送检单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput CheckGenSubcontractPQSendBill(int billNumberID)
        {
            return this.appSerivce.CheckGenSubcontractPQSendBill(billNumberID);
        }

        /// <summary>
        /// 回车从bom清单中载入BOM子项
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        [WebMethod]
        public PTypeInfoDto GetPTypeInfo(int PID)
        {
            // Delegates to the public service with the product ID unchanged.
            return this.PublicAppService.GetPTypeInfo(PID);
        }
        #endregion  web调用方法
    }
}
