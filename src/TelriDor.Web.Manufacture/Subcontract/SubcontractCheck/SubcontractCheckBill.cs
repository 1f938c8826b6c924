/*
 * Serves the page for the subcontract stock check bill: `Initialize` puts either a loaded bill or
 * a new blank bill into `Context`, along with display flags taken from user configuration and
 * permissions. Save, audit, revoke, load and new-bill requests go to subcontract bill managers or
 * the auditing provider, each wrapped in a mapper tagged with this page's bill type. Most other
 * web methods forward straight to the `PublicAppService` resolved once in the constructor.
 * `GridColumnsConfig` sets the state of quantity columns from stored control rights. `DeleteBill`
 * checks existence and permission first, then writes history and runs a stored procedure inside
 * one transaction.
 */
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck.Dtos.Save;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator.Power;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Manufacture.Subcontract.SubcontractCheck;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.DbConnection;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractCheck
{
    [NeedLogin]
    [AuthorityProvider(typeof(SubcontractCheckBillLimitValidator), SubcontractCheckBillPagePowerItem.SeePage)]
    public class SubcontractCheckBill : BillBaseController<SubcontractCheckBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes
        {
            // Every mapper, load input and type-scoped service call in this controller uses this
            // fixed value, so bills from this page are always handled as subcontract stock check
            // bills.
            get { return BillType.SUBCONTRACT_STOCKCHECKBILL_VCHTYPE; }
        }

        /// <summary>
        /// Resolved once per controller instance in the constructor; the lookup and pass-through
        /// web methods below all share this instance.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        public SubcontractCheckBill() : base()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            //调用基类
            base.Initialize();

            //创建默认的对象 开始
            ISubcontractBillManager manager = Resolve<ISubcontractBillManager>();
            // The mapper carries the page's `BillNumberId`, and both branches below reuse it.
            // `LoadBill` reads that id, and `NewBill` receives it as well.
            DefaultLoadBillObjectMapper<LoadBillInputDto> input = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = this.pageParams.BillNumberId, BillType = this.BillTypes }, this.BillTypes);
            // Three cases. With a positive id and `ModifyAuditBill` 0, the stored bill is loaded.
            // Otherwise, unless `ModifyAuditBill` is 1, a new bill is built. When
            // `ModifyAuditBill` is 1, neither branch runs and `Context["Bill"]` is not set here.
            if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                Context["Bill"] = manager.LoadBill<SubcontractStockCheckBillIndex_LoadBillDto, LoadBillInputDto>(input);
            }
            else if (pageParams.ModifyAuditBill != 1) // 订单变更
            {
                SubcontractStockCheckBillIndex_LoadBillDto dto = manager.NewBill<SubcontractStockCheckBillIndex_LoadBillDto, LoadBillInputDto>(input);
                Context["Bill"] = dto;
            }
            #region 做页面显示处理
            Context["countmqtyVisible"] = true; //一维数量
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;//是否启用多计量
            Context["DoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["countnqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["countqtyVisible"] = UserConfigSetting.DoubleUnit; //二维数量
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;//是否启用关仓位
            // Goods number, production date and valid date are each shown only when the user
            // setting is on and `AllowDateGoodsnumberCosting` also returns true; the service is
            // called once per flag.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting(); //启用库位管理
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting(); //启用生产日期
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;//是否启用自由项
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();//启用有效期
            Context["mqtyVisible"] = true; //一维数量
            Context["nqtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["qtyVisible"] = UserConfigSetting.DoubleUnit; //二维数量
            Context["SerialDropDown"] = "";
            Context["costing"] = UserConfigSetting.Costing;//成本核算体系(0:批次1:移动2:虚拟)
            Context["IsT9Version"] = VersionInfo.IsS9Version(); //是否T9版本
            // Serial numbers count as enabled only when both the serial relation and serial
            // management settings are on.
            Context["IfSerialCheck"] = (UserConfigSetting.serialRelation && UserConfigSetting.mngSerial);//页面是否启用序列号
            Context["IsDone"] = base.pageParams.IsDone;
            Context["type"] = base.pageParams.type;
            Context["ShowBillIsCustom"] = true;
            Context["stockmqtyVisible"] = true; //库存一维数量
            Context["stocknqtyVisible"] = UserConfigSetting.DoubleUnit;       //库存辅计量数量
            Context["stockqtyVisible"] = UserConfigSetting.DoubleUnit;//库存二维数量
            Context["isVisible"] = UserConfigSetting.serialRelation;//是否有启用序列号
            // Print and export flags come from the subcontract stock check permission settings, so
            // the page can hide those actions.
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_PRINT;//是否有打印权限
            Context["isImport"] = LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_EXPORT;//是否有导出权限
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            #endregion
        }



        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractStockCheckBillIndex_SaveDto dto)
        {
            ISubcontractBillManager manager = Resolve<ISubcontractBillManager>();
            // Tenant and operator are always overwritten from the session, so any values the
            // client sent for them are replaced before the manager sees the dto.
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            DefaultBillObjectMapper<SubcontractStockCheckBillIndex_SaveDto> dom = new DefaultBillObjectMapper<SubcontractStockCheckBillIndex_SaveDto>(dto, BillTypes);
            // The mapper tags the dto with `BillTypes`, and the manager persists it and returns
            // the outcome in a `BillResultOutput`.
            return manager.Save(dom);
        }

        /// <summary>
        /// 载入单据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractStockCheckBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            ISubcontractBillManager manager = Resolve<ISubcontractBillManager>();
            DefaultLoadBillObjectMapper<LoadBillInputDto> input = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = billnumberID, BillType = this.BillTypes }, this.BillTypes);
            // Loads whatever id the client passes, unlike `Initialize`, which loads from the page
            // parameters.
            return manager.LoadBill<SubcontractStockCheckBillIndex_LoadBillDto, LoadBillInputDto>(input);
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SubcontractStockCheckBillIndex_SaveDto dto)
        {
            // Auditing uses a separate auditing manager, but stamps tenant and operator from the
            // session in the same way as `Save`.
            ISubcontractBillAuditingManager manager = Resolve<ISubcontractBillAuditingManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            DefaultBillObjectMapper<SubcontractStockCheckBillIndex_SaveDto> dom = new DefaultBillObjectMapper<SubcontractStockCheckBillIndex_SaveDto>(dto, BillTypes);
            return manager.Auditing(dom);
        }

        /// <summary>
        /// 撤销已审单据
        /// </summary>
        /// <param name="enity"></param>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SubcontractStockCheckBillIndex_SaveDto enity)
        {
            RevokeAuditParams pmRevokeAudit = new RevokeAuditParams();
            // Id and bill type are taken from the submitted entity rather than `BillTypes`, while
            // the operator id always comes from the session.
            pmRevokeAudit.BillnumberID = enity.BillNumberID;
            pmRevokeAudit.BillType = enity.BillType;
            pmRevokeAudit.EID = SessionManager.EID;
            IBillAuditingProvider naProvider = Resolve<IBillAuditingProvider>();
            // The generic auditing provider performs the reversal; this controller adds no checks
            // of its own before it.
            return naProvider.RevokeAuditBill(pmRevokeAudit);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 获取保存之后更新界面的数据
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractStockCheckBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            ISubcontractBillManager manager = Resolve<ISubcontractBillManager>();
            DefaultLoadBillObjectMapper<LoadBillInputDto> input = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = this.pageParams.BillNumberId, BillType = this.BillTypes }, this.BillTypes);
            // Builds a bill through `NewBill` from the page's `BillNumberId`, the same way
            // `Initialize` builds a new bill, and returns it so the page can refresh after a save.
            return manager.NewBill<SubcontractStockCheckBillIndex_LoadBillDto, LoadBillInputDto>(input);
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
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        //加条延期委外加工单关联来的商品的反写数量
        [WebMethod]
        public List<PtypeStockDto> MultGoodsSubcontractQty(List<PtypeStockDto> ptypeList)
        {
            // Forwards the list of goods to the public service and returns that service's result
            // list.
            return PublicAppService.MultGoodsSubcontractQty(ptypeList);
        }

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        //绑定T6暂存过来的业务员档案，是否有删除
        [WebMethod]
        public bool ValidEtypeIsDelete(int eid)
        {
            return PublicAppService.ValidEtypeIsDelete(eid);
        }
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }
        [WebMethod]
        public string GetAllSerialInfos(int kid, int pid)
        {
            return PublicAppService.GetAllSerialInfos(kid, pid);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Unit info is requested for this page's bill type, which the sibling
            // `GetPtypeUnitInfoByMUID` does not pass.
            return PublicAppService.GetPtypeUnitInfo(pid, BillTypes);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        #region 统一调用公共方法，不用重复写如下方法

        [WebMethod]
        public string GetStockQtyEndDate()
        {
            // The end date is the current local time, formatted by FormatCN.
            return DateTime.Now.FormatCN();
        }


        /// <summary>
        /// 获取模拟滚动条商品列表
        /// 获取商品列表/编码
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }



        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Starts empty, so any column that gets no entry below is left to the grid's own
            // default state.
            FxGridColumnsConfigCollection collection = new FxGridColumnsConfigCollection();
            // Each row is expected to hold the column name in field 0 and a numeric privilege in
            // field 1, read per operator and per `ConfigID`.
            DataTable dtControlRight = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, TelriDor.Web.SessionManager.EID);
            // Only these nine quantity fields can receive a state from the control rights; rows
            // for any other field are skipped.
            var disableList = "stockmqty,stockqty,stockfloatqty,mqty,qty,floatqty,countmqty,countqty,countnqty".Split(',').ToList();

            // If no table comes back, an empty collection is returned.
            if (dtControlRight != null)
            {
                for (var i = 0; i < dtControlRight.Rows.Count; i++)
                {
                    var datafield = dtControlRight.Rows[i][0].ToString(); //列名
                    var privilege = dtControlRight.Rows[i][1].ToString(); //权限
                    if (!string.IsNullOrEmpty(privilege))
                    {
                        // A privilege that is not numeric makes `Convert.ToInt32` throw, and this
                        // method does not catch it.
                        int gridVisible = Convert.ToInt32(privilege);
                        if (disableList.Contains(datafield))
                        {
                            // Privilege 1 adds the field as ReadOnly plus Visible, and 2 adds it
                            // as Visible plus Visible. Any other value, for example 0, adds
                            // nothing. A stock quantity row with privilege 1 therefore yields
                            // `stockmqty` as read-only.
                            if (gridVisible == 1)
                            {
                                collection.Add(datafield, DatafieldStatus.ReadOnly, DatafieldStatus.Visible);
                            }
                            else if (gridVisible == 2)
                            {
                                collection.Add(datafield, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            }
                        }
                    }
                }
            }

            return collection;
        }

        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the draft flag onto an audit type: draft 1 gives 0, and any other value gives
            // 1. For example, `draft` = 0 sends `audittype` 1.
            int audittype = 0;
            if (draft == 1)
                audittype = 0;
            else
                audittype = 1;

            return PublicAppService.IsPrintTipRequired(billtype, audittype);
        }
        #endregion

        [WebMethod]
        public SubcontractStockCheckBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            ISubcontractBillManager manager = Resolve<ISubcontractBillManager>();
            // Id 0 is passed, so this always asks for a new bill; the `param` argument is not
            // read.
            DefaultLoadBillObjectMapper<LoadBillInputDto> input = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = 0, BillType = this.BillTypes }, this.BillTypes);
            return manager.NewBill<SubcontractStockCheckBillIndex_LoadBillDto, LoadBillInputDto>(input);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // These are the defaults handed to `GetValue`: id -1, flag 1 and not initial, for use
            // when the client leaves a key out. The key "falg" must match the name the client
            // sends.
            long billNumberId = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool ini = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberId, falg, ini);
        }

        [WebMethod]
        public decimal GetSubcontractCostPrice(int PID, int BID, decimal Qty)
        {
            return PublicAppService.GetSubcontractCostPrice(PID, BID, Qty);
        }

        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        [WebMethod]
        public ResultInfo DeleteBill(long billnumberid, int billtype, string billcode)
        {
            ResultInfo rs = new ResultInfo();
            // The order matters. Existence is checked first, then permission, and only after both
            // does any database work start.
            var billDeleteService = new BillDeleteService();
            //检查单据是否存在
            if (!billDeleteService.IfBillExist(billnumberid, billtype))
            {
                // A missing bill returns Code "SUCCESS" with a notice, so deleting an already
                // deleted bill does not report an error.
                rs.Msg = "该单据不存在或已被删除，请确认后重试！";
                rs.Code = "SUCCESS";
                return rs;
            }

            //验证用户是否有删除权限
            if (!LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_DELETE)
            {
                rs.Code = "ERROR";
                rs.Msg = $"单据删除失败，没有“盘点单删除”的权限！";
                return rs;
            }

            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                try
                {
                    // The history record and the stored procedure share this transaction. A
                    // rollback after a failed procedure also removes the history row just written.
                    db.BeginTransaction();
                    //写历史记录
                    billDeleteService.InsertHistoryBill(billnumberid, billtype, billcode, 0, 0, SessionManager.EID, db);

                    string procName = "Gp_DelSubcontractStockCheckDraft";

                    var sp_param = new TelriDor.DbConnection.SqlDbParameters();
                    sp_param.Add("@billNumberid", billnumberid);
                    sp_param.Add("@OperatoreId", SessionManager.EID);
                    sp_param.Add("@Ip", BillOperationLogHandler.GetIP());
                    // The procedure reports its result through this output parameter, which is
                    // read back after execution.
                    sp_param.Add("@returnValue", "", DbType.Int32, ParameterDirection.Output);

                    db.Execute(procName, sp_param, db.Transaction, 3600, CommandType.StoredProcedure);
                    int ret = sp_param.Get<int>("returnValue");

                    // Only a return value of 0 commits. Any other value rolls back both the
                    // history insert and the delete and reports failure with the bill code.
                    if (ret == 0)
                    {
                        rs.Msg = $"单据【{billcode}】删除成功！";
                        rs.Code = "SUCCESS";
                        db.Commit();
                    }
                    else
                    {
                        db.Rollback();
                        rs.Code = "ERROR";
                        rs.Msg = $"单据【{billcode}】删除失败！";
                    }

                    return rs;
                }
                catch (Exception ex)
                {
                    // On any exception the transaction is rolled back, the error is logged, and
                    // the client gets a generic failure message instead of the exception.
                    db.Rollback();
                    rs.Code = "ERROR";
                    rs.Msg = $"单据删除失败！";
                    Log.Log(TelriDor.LogLevel.Error, $"单据删除失败", ex);

                    return rs;
                }
            }
        }
    }
}
