/*
 * Serves the AllotApplyBill page. The constructor resolves two application services, and
 * Initialize puts either a loaded or a new bill header, plus page flags, into Context. Most web
 * methods forward client calls unchanged to PublicAppService or AllotApplyBillAppService.
 * GridColumnsConfig turns per-column codes from a settings table into visibility and edit states.
 * DeleteBill checks existence and permission, then runs a delete procedure inside a transaction.
 * AllotApplyBillLimitValidator maps each AllotApplyBillPagePowerItem to a LimitSetting flag for
 * the authority attributes, and binds the same flags for the page.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using NPOI.HSSF.Record;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.SessionState;

namespace TelriDor.Web.CoreModules.UI.Stocks.AllotApplyBill
{
    /// <summary>
    /// 调拨申请单
    /// </summary>
    [NeedLogin, AuthorityProvider(typeof(AllotApplyBillLimitValidator), AllotApplyBillPagePowerItem.SeePage)]
    public class AllotApplyBill : BillBaseController<AllotApplyBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// The one bill type this controller works with; it is passed to Bind, to NewBill in
        /// several methods and to GetPtypeUnitInfo, so those calls all use the same type.
        /// </summary>
        public BillType BillTypes { get { return BillType.ALLOT_APPLY_VCHTYPE; } }//业务流程订单类型
        /// <summary>
        /// 应用层
        /// </summary>
        public IAllotApplyBillAppService AllotApplyBillAppService { get; }
        /// <summary>
        /// Shared service behind most web methods; GetNewBillData also sets its _IsIni field, which
        /// then stays set on this instance until changed.
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        private BillType billType { get; }

        public AllotApplyBill()
        {
            // Both services are resolved once per controller instance, and Bind is called on the
            // AllotApplyBill service with this page's bill type and null before any web method can
            // use it.
            AllotApplyBillAppService = Resolve<IAllotApplyBillAppService>();
            AllotApplyBillAppService.Bind(this.BillTypes, null);
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Runs base.Initialize first, then fills Context with the bill header and the flags the
        /// page is built from.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //单据主表
            if (pageParams != null)
            {
                // A positive BillNumberId opens an existing bill through the app service; zero, a
                // negative id or no page params at all give a blank header, e.g. BillNumberId 0
                // leads to NewBill(ALLOT_APPLY_VCHTYPE).
                if (pageParams.BillNumberId > 0)
                {
                    Context["Bill"] = AllotApplyBillAppService.LoadBill(pageParams.BillNumberId);
                }
                else
                {
                    Context["Bill"] = PublicAppService.NewBill(BillType.ALLOT_APPLY_VCHTYPE);
                }
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.ALLOT_APPLY_VCHTYPE);
            }

            // IsShow equal to 1 selects MyFlexBlock with isshow false; any other value, and
            // missing page params, select MyFlexBlock2 with isshow true.
            if (pageParams != null && pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            // These flags have fixed values for this page, whatever the account settings are.
            Context["GridReadOnly"] = true;
            Context["IfChangeEmployee"] = false;                 //是否允许切换业务员，账套参数:控制开单员、审核人能否切换为非登录账户
            Context["IfNeedsDtype"] = true;                      //是否需往来/客户资料[账号是否启用部门/往来]
            Context["IfUserFreeCustom"] = true;                  //是否使用自由项 
            Context["NoBillCode"] = true;
            Context["ShowPrintOrder"] = true;
            // The remaining flags are copied from account and permission settings on each
            // Initialize.
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;//是否启用双单位
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;//是否启用库位
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;//是否启用商品自由项	
            // MulStockSetting is keyed by the bill type's integer value written as a string, and
            // the flag is true only when that entry reads exactly 1.
            Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(((int)BillType.ALLOT_APPLY_VCHTYPE).ToString()) == 1;//是否启用多仓库
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES; //是否允许上传附件：单据是否允许“附件上传”  
        }

        /// <summary>
        /// 刷新UI界面
        /// </summary>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Passes the client's header back through NewBill with this page's bill type to
            // produce the header shown after a save.
            return PublicAppService.NewBill(this.BillTypes, refreshparams);
        }

        /// <summary>
        /// 选择商品后返回商品明细
        /// </summary>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 获取是否存在优惠活动
        /// </summary>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 批量根据表体录入区输入的商品信息获取商品库存、明细科目等信息
        /// </summary>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return this.PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 获取会计科目信息
        /// </summary>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 获取往来客户余额
        /// </summary>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }


        /// <summary>
        /// 获取单据编码
        /// </summary>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 批发销售单返回往来联系人
        /// </summary>
        /// <param name="bid">往来单位ID</param>
        /// <param name="eid">业务员ID</param>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取往来单位信息
        /// </summary>
        /// <param name="bid">往来单位ID</param>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 获取库位
        /// </summary>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            // billtype defaults to 0 when the client omits it and is forwarded as is, unlike
            // GetPtypeUnitInfo, which always uses this page's type.
            return this.PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 根据编码获取商品
        /// </summary>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 批量查询存货编码(商品ID)和商品仓库ID(Ktype)对应的商品总库存
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Forwards the list with false as the extra argument of the shared call.
            return this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        /// 批量查询存货编码(商品ID)和商品仓库ID(Ktype)对应的商品库存
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return this.PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 批量查询存货编码(商品ID)和商品仓库ID(Ktype)对应的商品虚拟库存
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return this.PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }

        /// <summary>
        /// 获取职员信息
        /// </summary>
        /// <param name="eid">业务员ID</param>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        /// <summary>
        /// 获取库存明细
        /// </summary>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return this.PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 判断账号是否使用现金、银行账户
        /// </summary>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return this.PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 获取单据头多余列数据
        /// </summary>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 根据关联往来单位ID获取往来账户、往来品牌、往来分类、往来结算方式
        /// </summary>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return this.PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取往来价格
        /// </summary>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return this.PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 获取常用单位信息
        /// </summary>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Uses this page's bill type rather than one supplied by the client.
            return this.PublicAppService.GetPtypeUnitInfo(pid, this.BillTypes);
        }


        /// <summary>
        /// 验证“录单员”是否已被软删除.
        /// </summary>
        /// <returns>已被软删除：true；未被软删除：false.</returns>
        [WebMethod]
        public bool ValidEtypeIsDelete(int eid)
        {
            return this.PublicAppService.ValidEtypeIsDelete(eid);
        }

        /// <summary>
        /// 获取明细账户
        /// </summary>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return this.PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// 批量获取存货明细
        /// </summary>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return this.PublicAppService.GetSerialInfos(serialParam);
        }

        /// <summary>
        /// 判断是否保存时，后面还有已审核的单据
        /// </summary>
        [WebMethod]
        public bool IsContainAudit(AllotApplyBillInput saleOrderBill)
        {
            // Only the bill id and type are filled in; unlike RevokeAuditBill, no operator id is
            // set before asking the auditing provider.
            RevokeAuditParams paramAudit = new RevokeAuditParams();
            paramAudit.BillnumberID = saleOrderBill.BillNumberId;
            paramAudit.BillType = saleOrderBill.BillType;
            // The auditing provider is resolved on each call rather than held like the two app
            // services.
            return Resolve<IBillAuditingProvider>().IsContainAudit(paramAudit);
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        [WebMethod, BillOperationLog(BillOperationType.Auditing)]
        public BillResultOutput Auditing(AllotApplyBillInput AllotApplyBill)
        {
            return AllotApplyBillAppService.Auditing(AllotApplyBill);
        }

        /// <summary>
        /// 保存调拨申请单
        /// </summary>
        [WebMethod, MethodAuthority(AllotApplyBillPagePowerItem.SaveDraft), BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(AllotApplyBillInput AllotApplyBill)
        {
            // Validation failures become an ordinary BillResultOutput: the errors of every failing
            // object are flattened into one list, e.g. two objects with one and two errors give
            // three entries. Any other exception is not caught here.
            try
            {
                return AllotApplyBillAppService.Save(AllotApplyBill);
            }
            catch (ValidationException ex)
            {
                return ValidationExtension.AsResult(ex.Objects.SelectMany(i => i.Errors).ToList());
            }
        }

        /// <summary>
        /// 加载单据-源订单
        /// </summary>
        [WebMethod]
        public AllotApplyBillWithOrderBillDto LoadOrderBill(OrderBillInputDto dto)
        {
            return AllotApplyBillAppService.LoadOrderBill(dto);
        }

        /// <summary>
        /// 批量获取商品的唯一可用库位，123批量获取0-并列仓库唯一可用库位，1-分仓库时唯一可用库位，2-多库位时唯一可用库位
        /// </summary>
        [WebMethod]
        public List<OutBatchGetGoodsOnlyCargoDto> BatchGetGoodsOnlyCargo(List<BatchGetGoodsOnlyCargoDto> dtos)
        {
            return this.PublicAppService.BatchGetGoodsOnlyCargo(dtos);
        }


        /// <summary>
        /// 获取单据详情
        /// </summary>
        [WebMethod, MethodAuthority(AllotApplyBillPagePowerItem.SeePage)]
        public AllotApplyBillOutput LoadBill(long billNumberID)
        {
            // Same loader Initialize uses for a positive BillNumberId, exposed to the client
            // behind the SeePage check.
            return AllotApplyBillAppService.LoadBill(billNumberID);
        }

        /// <summary>
        /// 反审核
        /// </summary>
        [WebMethod, BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(AllotApplyBillInput AllotApplyBill)
        {
            // The operator id comes from the session, not from the client input; only the bill id
            // and type are taken from the input.
            RevokeAuditParams revokeParam = new RevokeAuditParams();
            revokeParam.BillnumberID = AllotApplyBill.BillNumberId;
            revokeParam.BillType = AllotApplyBill.BillType;
            revokeParam.EID = SessionManager.EID;

            IBillAuditingProvider provider = Resolve<IBillAuditingProvider>();
            return provider.RevokeAuditBill(revokeParam);
        }

        /// <summary>
        /// 加载单据辅助表信息
        /// </summary>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return this.PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 动态载入参照单据字段
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Each row of the settings table gives a column name in its first field and a code in
            // its second; rows with an empty code add nothing.
            FxGridColumnsConfigCollection columnsConfig = new FxGridColumnsConfigCollection() { };
            DataTable dtConfigData = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Read once and applied to every row: when virtual stock is off, virtualstockqty is
            // hidden whatever its code says.
            bool virtualStockQty = UserConfigSetting.PtypeVirtualStock;
            // Whether the table has any rows decides between the per-row mapping and the fallback
            // below.
            if (dtConfigData.Rows.Count > 0)
            {
                for (int i = 0; i < dtConfigData.Rows.Count; i++)
                {
                    string columnName = dtConfigData.Rows[i][0].ToString();
                    string configCode = dtConfigData.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(configCode))
                    {
                        if (columnName == "virtualstockqty" && !virtualStockQty)
                        {
                            columnsConfig.AddVisible(columnName, false);
                        }
                        else
                        {
                            // Convert.ToInt32 throws on a non-numeric code, which ends the whole
                            // method, and codes other than 0, 1 and 2 add nothing for that column.
                            // Example: row ("qty", "2") adds qty with ReadOnly then Editable,
                            // while ("qty", "0") only hides it.
                            int codeValue = Convert.ToInt32(configCode);
                            if (codeValue == 0) //不可用不可见
                            {
                                columnsConfig.AddVisible(columnName, false);
                            }
                            else if (codeValue == 1)
                            {
                                //字段状态
                                columnsConfig.Add(columnName, DatafieldStatus.ReadOnly, DatafieldStatus.ReadOnly);
                            }
                            else if (codeValue == 2)
                            {
                                //字段状态
                                columnsConfig.Add(columnName, DatafieldStatus.ReadOnly, DatafieldStatus.Editable);
                            }
                        }
                    }

                }
            }
            else
            {
                //如果账套没有IggSelect数据就会是一空表，这时需要手动设 置-只有当启用虚拟库存时则显示虚拟库存，否则隐藏.
                if (!virtualStockQty)
                {
                    // With no configuration rows this is the only entry that can be added, and
                    // only when virtual stock is off; otherwise the collection is returned empty.
                    columnsConfig.AddVisible("virtualstockqty", false);
                }

            }
            return columnsConfig;
        }

        /// <summary>
        /// 新建单据，返回空单据
        /// </summary>
        /// <param name="param">参数：是否为期初，日期，是否为电子账套</param>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // IsIni reaches the service only through its _IsIni field, set here just before
            // NewBill; a missing key gives false.
            PublicAppService._IsIni = param.GetValue("IsIni", false);
            return PublicAppService.NewBill(this.BillTypes);
        }

        /// <summary>
        /// 获取上下张单据的数据
        /// </summary>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false before the shared
            // lookup.
            var billNumberID = param.GetValue("billNumberID", -1L);
            var falg = param.GetValue("falg", 1);
            var isIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, isIni);
        }

        /// <summary>
        /// 报表单据详情加载其他单据明细
        /// </summary>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return PublicAppService.LoadOtherBillDetails(dto);
        }

        /// <summary>
        /// Deletes a bill in three steps: an existence check, a permission check, and a transaction
        /// that records history and runs Gp_DelAllotBill. Each path returns Code SUCCESS or ERROR
        /// with a message; errors inside the transaction are caught and logged.
        /// </summary>
        [WebMethod]
        public ResultInfo DeleteBill(long billnumberid, int billtype, string billcode)
        {
            ResultInfo result = new ResultInfo();
            TelriDor.Web.CommonModules.BillHelper.BillDeleteService service = new Web.CommonModules.BillHelper.BillDeleteService();
            // A bill that is missing or already deleted reports SUCCESS. This check comes before
            // the permission check, so that case returns without LIMIT_ALLOTAPPLY_BILL_DELETE
            // being read.
            if (!service.IfBillExist(billnumberid, billtype))
            {
                result.Msg = "该单据不存在或已被删除，请确认后重试！";
                result.Code = "SUCCESS";
                return result;
            }

            // The delete permission is read directly from LimitSetting here, since DeleteBill
            // carries no MethodAuthority attribute.
            if (!LimitSetting.LIMIT_ALLOTAPPLY_BILL_DELETE)
            {
                result.Code = "ERROR";
                result.Msg = "单据删除失败，没有“调拨申请单删除”的权限！";
                return result;
            }

            // The wrapper comes from the resolved IDbContextFactory and is disposed when the using
            // block ends, on every return path inside it.
            using (var wrapper = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    wrapper.BeginTransaction();
                    // The history insert runs after BeginTransaction and before the delete
                    // procedure, receives the wrapper, and records the session's operator id.
                    service.InsertHistoryBill(billnumberid, billtype, billcode, 0, 0, SessionManager.EID, wrapper);
                    var param = new SqlDbParameters();
                    param.Add("@billnumberid", billnumberid);
                    param.Add("@billtype", billtype);
                    param.Add("@OperatoreId", SessionManager.EID);
                    param.Add("@Ip", TelriDor.Web.Core.BusinessLog.BillOperationLogHandler.GetIP());
                    // The procedure's return value picks the outcome: 0 commits, -1 rolls back
                    // with the message that an allot bill already uses this one, and any other
                    // value rolls back with a general failure. Example: a return of 2 gives ERROR
                    // with 单据删除失败！.
                    var ret = wrapper.ExecuteReturnValueProcedure("Gp_DelAllotBill", param, wrapper.Transaction);
                    if (ret == 0)
                    {
                        result.Msg = "单据删除成功！";
                        result.Code = "SUCCESS";
                        wrapper.Commit();
                    }
                    else if (ret == -1)
                    {
                        wrapper.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "已被调拨单调用，不能删除！！";
                    }
                    else
                    {
                        wrapper.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据删除失败！";
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // Any exception from the history insert, the parameters or the procedure rolls
                    // back, is logged with the exception and returns a general ERROR result.
                    wrapper.Rollback();
                    result.Code = "ERROR";
                    result.Msg = "单据删除失败！";
                    Log.Log(LogLevel.Error, "单据删除失败", ex);
                    return result;
                }
            }
        }
    }

    /// <summary>
    /// Decides each permission check named by AllotApplyBillPagePowerItem for this page, as
    /// referenced by the attributes on the controller and on Save and LoadBill.
    /// </summary>
    public class AllotApplyBillLimitValidator : ValidatorIsVisit, ILimitValidator
    {
        public bool Invoke(ILimitData data)
        {
            // Items not listed below fall through to true, so only the six listed items can ever
            // be refused.
            var limit = (AllotApplyBillPagePowerItem)data.LimitEnum;
            if (limit == AllotApplyBillPagePowerItem.SeePage)
            {
                //页面是否可访问
                var parm = data.PageParams as AllotApplyBillPageParams;
                // Page access is delegated to IsVisit with this bill type, the bill id from the
                // page params, and the LIMIT_ALLOTAPPLY_BILL and LIMIT_ALLOTAPPLY_BILL_VIEW flags.
                return this.IsVisit((int)BillType.ALLOT_APPLY_VCHTYPE, parm.BillNumberId, "Bill_AllotRequestIndex", LimitSetting.LIMIT_ALLOTAPPLY_BILL, false, LimitSetting.LIMIT_ALLOTAPPLY_BILL_VIEW, false);
            }
            else if (limit == AllotApplyBillPagePowerItem.SaveDraft)
            {
                // A positive bill id means an existing bill, so saving needs the modify flag; an
                // id of 0 or less means a new bill and needs LIMIT_ALLOTAPPLY_BILL. Example: id 15
                // checks LIMIT_ALLOTAPPLY_BILL_MODIFY.
                if (base.getBillNumberID(data) > 0)
                    return LimitSetting.LIMIT_ALLOTAPPLY_BILL_MODIFY;
                else
                    return LimitSetting.LIMIT_ALLOTAPPLY_BILL;
            }
            else if (limit == AllotApplyBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_ALLOTAPPLY_BILL_MODIFY;
            }
            else if (limit == AllotApplyBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_ALLOTAPPLY_BILL_DELETE;
            }
            else if (limit == AllotApplyBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_ALLOTAPPLYK_BILL_PRINT;
            }
            else if (limit == AllotApplyBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_ALLOTAPPLY_BILL_EXPORT;
            }
            else
            {
                return true;
            }

        }
        /// <summary>
        /// Publishes five flags under fixed keys for the page; the delete flag is not among them
        /// and is checked in Invoke and DeleteBill instead.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            //权限绑定
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_ALLOTAPPLY_BILL);//管理权限
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_ALLOTAPPLYK_BILL_PRINT);//打印权限
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_ALLOTAPPLY_BILL_EXPORT);//导出权限
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_ALLOTAPPLY_BILL_MODIFY);//修改权限
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_ALLOTAPPLY_BILL_VIEW);//查看权限

            return list;
        }
    }

    /// <summary>
    /// Adds nothing to BillPageBaseParams. It is the type the controller is generic over, and the
    /// type Invoke casts page params to for the SeePage check.
    /// </summary>
    public class AllotApplyBillPageParams : BillPageBaseParams
    {

    }
}
