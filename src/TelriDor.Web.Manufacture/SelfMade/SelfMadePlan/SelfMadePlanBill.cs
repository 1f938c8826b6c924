/*
 * Serves the web page for a self-made production plan bill: opening, saving, auditing, reversing
 * the audit, stopping and resuming, deleting and browsing these bills. Bill create, load and save
 * go through ISelfMadeBillManager. Lookups, bill codes and grid column rights go through
 * IPublicAppService. Stop, resume, reverse-audit and delete call stored procedures directly and
 * turn their return codes into user messages. SelfMadePlanBillLimitValidator maps each page action
 * to a permission flag and is attached to the page through the AuthorityProvider attribute.
 */
using Galbenia.Web;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePlan;
using TelriDor.Web.Manufacture.Core.Domain.MRP;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.ControlsEx;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Common;
using TelriDor.Web.Core.BusinessLog;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadePlan
{
    #region 页面控制代码

    /// <summary>
    /// Users must be logged in, and SelfMadePlanBillLimitValidator checks the SeePage item before
    /// the page is served.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadePlanBillLimitValidator), SelfMadePlanBillPagePowerItem.SeePage)]
    public class SelfMadePlanBill: BillBaseController<SelfMadePlanBillPageParams>,
        IBillPages,
        IGridConfigColumns
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes {
            // The fixed bill type used by every load, save, navigation and delete call on this
            // page.
            get { return BillType.SELFMADE_PLAYBILL_VCHTYPE; }
        }

        /// <summary>
        /// Resolved in the constructor, so it is already set when Initialize and the web methods
        /// use it.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Builds the server-side page state: the bill itself plus several configuration flags, all
        /// stored in Context for the page.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            ISelfMadeBillManager biill = Resolve<ISelfMadeBillManager>();
            // The same mapper is used whether an existing bill is loaded or a new one is created;
            // only BillNumberID differs.
            var handler = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            // A positive id means an existing bill is opened; zero or a negative id starts a blank
            // bill.
            if (pageParams.BillNumberId > 0)
            {
                try
                {
                    Context["Bill"] = biill.LoadBill<SelfMadePlanOrderIndex_LoadBillDto, LoadBillInputDto>(handler);

                }
                catch
                {
                    // Any load failure is replaced by a generic message saying the bill does not
                    // exist or was deleted, and the original exception is not passed on.
                    throw new Exception("单据不存在或者被删除！");
                }

            }
            else
            {
                Context["Bill"] = biill.NewBill<SelfMadePlanOrderIndex_LoadBillDto, LoadBillInputDto>(handler);
            }

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["isUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // Goods-number tracking is enabled only when the user setting is on and the service
            // allows date or goods-number costing. With &&, the service is not asked at all when
            // the setting is off.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();

        }

        /// <summary>
        /// Resolving the service here makes it available to Initialize, which reads it when filling
        /// Context.
        /// </summary>
        public SelfMadePlanBill()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Turns per-column rights from the database into grid column settings. Column 0 of each
        /// row holds the marker name and column 1 holds a status code. For example, a row ("Qty",
        /// "2") makes Qty visible but read-only.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection FxGriColumnsConfig = new FxGridColumnsConfigCollection();
            System.Data.DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            var ptypeVirtualStock = UserConfigSetting.PtypeVirtualStock;
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string MarkName = dt.Rows[i][0].ToString();
                    string Status = dt.Rows[i][1].ToString();
                    // An empty status leaves the column untouched. Codes other than 0, 1 and 2 are
                    // skipped as well.
                    if (!string.IsNullOrEmpty(Status))
                    {
                        // A status that is not numeric makes Convert.ToInt32 throw, so the whole
                        // grid setup fails.
                        int DataStatus = Convert.ToInt32(Status);
                        if (DataStatus == 0)//不可见
                        {
                            FxGriColumnsConfig.AddVisible(MarkName, false);
                        }
                        else if (DataStatus == 1)//可改
                        {
                            FxGriColumnsConfig.Add(MarkName, DatafieldStatus.Visible, DatafieldStatus.Editable);
                        }
                        else if (DataStatus == 2)//不可改
                        {
                            FxGriColumnsConfig.Add(MarkName, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                        }
                    }
                }
            }

            return FxGriColumnsConfig;
        }

        /// <summary>
        /// 保存单据数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadePlanOrderIndexDto dto)
        {

            // The manager is resolved on each call instead of being kept in a field, and the
            // mapper wraps the posted dto for this bill type.
            ISelfMadeBillManager bill = Resolve<ISelfMadeBillManager>();
            var handler = new DefaultBillObjectMapper<SelfMadePlanOrderIndexDto>(dto, BillTypes);
            return bill.Save<SelfMadePlanOrderIndexDto>(handler);
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="dto"></param>
        [WebMethod]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Audit(SelfMadePlanOrderIndexDto dto)
        {

            // Auditing reuses the normal save path. It only marks the dto as audited, with the
            // current time and the session user as auditor, before saving.
            ISelfMadeBillManager bill = Resolve<ISelfMadeBillManager>();
            var handler = new DefaultBillObjectMapper<SelfMadePlanOrderIndexDto>(dto, BillTypes);
            dto.IfAudit = 1;
            dto.AuditTime = DateTime.Now;
            dto.Auditor = SessionManager.EID;
            return bill.Save<SelfMadePlanOrderIndexDto>(handler);
        }

        /// <summary>
        /// 读取单据数据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadePlanOrderIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Any failure while loading is replaced by the same generic "does not exist or
            // deleted" message that Initialize uses.
            try
            {
                ISelfMadeBillManager bill = Resolve<ISelfMadeBillManager>();
                var handler = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = billnumberID, BillType = BillTypes }, BillTypes);
                var dto = bill.LoadBill<SelfMadePlanOrderIndex_LoadBillDto, LoadBillInputDto>(handler);
                return dto;
            }
            catch
            {
                throw new Exception("单据不存在或者被删除！");
            }
        }


        /// <summary>
        /// 保存后，返回单据号
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // Returns the bill code so the client can show it after a save.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 抓取产品档案明细信息
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }



        /// <summary>
        /// 生产计划单-中止
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="ID"></param>
        /// <param name="Reason"></param>
        [WebMethod]
        public string StopBill(long BillNumberID, long ID, string Reason)
        {
            // Returns an empty string on success and a message otherwise. The caller has to treat
            // any non-empty text as a failure.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int r = 0;
                try
                {
                    SqlDbParameters sp = new SqlDbParameters();
                    sp.Add("@BillNumberID", BillNumberID);
                    sp.Add("@ID", ID);
                    sp.Add("@Reason", Reason);
                    sp.Add("@OperatorID", SessionManager.EID);
                    sp.Add("@ip",BillOperationLogHandler.GetIP());
                    // The procedure's return value decides the message below. It stays 0 if the
                    // call throws, but the catch returns before that check.
                    r = dbContext.ExecuteReturnValueProcedure("Gp_StopSelfMadePlanBill", sp, null);
                }
                catch (Exception e)
                {
                    // Database errors reach the client as raw exception text, not as an exception.
                    return e.Message;
                }
                // Known codes: -4 means the plan has already been issued as production tasks, 1
                // that it is referenced, 2 that it is already stopped, and 3 that it is completed.
                // Any other value, including 0, counts as success.
                if (r == -4)
                {
                    return "系统不允许中止已下达生产任务的生产计划单";
                }
                else if (r == 1)
                {
                    return "计划单已被引用不允许中止！";
                }
                else if (r == 2)
                {
                    return "计划单已是中止订单，不用再中止！";
                }
                else if (r == 3)
                {
                    return "计划单已完成，不用再中止！";
                }
                return "";
            }
        }


        /// <summary>
        /// 生产计划单-解除中止
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="ID"></param>
        [WebMethod]
        public string FreeStopBill(long BillNumberID, long ID)
        {
            // Follows the same convention as StopBill: an empty string means the stop was lifted,
            // and any text is an error for the user.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int r = 0;
                try
                {
                    SqlDbParameters sp = new SqlDbParameters();
                    sp.Add("@BillNumberID", BillNumberID);
                    sp.Add("@ID", ID);
                    sp.Add("@OperatorID", SessionManager.EID);
                    sp.Add("@ip", BillOperationLogHandler.GetIP());
                    r = dbContext.ExecuteReturnValueProcedure("Gp_FreeStopSelfMadePlanBill", sp, null);
                }
                catch (Exception e)
                {
                    return e.Message;
                }
                // Only code 4, meaning the plan is not currently stopped, is reported. Every other
                // return value is treated as success.
                if (r == 4)
                {
                    return "非已中止计划单，无法解除中止！";
                }

                return "";
            }
        }


        /// <summary>
        /// 反审核单据
        /// </summary>
        /// <param name="billnumberID"></param>
        [WebMethod]
        public ResultInfo ReturnAudit(long billnumberID)
        {
            // Reverses the audit through a stored procedure that reports its result in output
            // parameters instead of a return value.
            ResultInfo result = new ResultInfo();
            try
            {
                using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters sp = new SqlDbParameters();
                    sp.Add("@BillNumberID", billnumberID);
                    sp.Add("@billtype", BillType.SELFMADE_PLAYBILL_VCHTYPE);
                    sp.Add("@IfAudit", 0);
                    // @intReturn must come back as 0 for success. @strMsg, up to 500 characters,
                    // carries the procedure's reason when it fails.
                    sp.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
                    sp.AddOutParams("@strMsg", "", System.Data.DbType.String, 500);
                    dbContext.ExecuteNonQueryProcedure("GP_SelfMadePlanBill_ReturnAudit", sp);
                    // On a non-zero code the procedure's own message is returned, and no operation
                    // log is written.
                    if (sp.Get<int>("@intReturn") != 0)
                    {
                        result.Failure(sp.Get<string>("@strMsg"));
                        return result;
                    }
                }

                // The log entry is written only after the procedure has reported success.
                BillOperationLogHandler.RecordBillOperationLog(billnumberID, (int)BillType.SUBCONTRACT_PLAYBILL_VCHTYPE, "dbo.Bill_SubcontractOrderIndex", true, BillOperationType.ReverseAudit);
                result.Success("反审核操作成功!");
                return result;
            }
            catch (Exception e)
            {
                // Unexpected errors are logged and then returned as an Error result with the
                // exception message, not thrown.
                IocInstance.Log.Error(e);
                result.Error(e.Message);
                return result;
            }


        }


        /// <summary>
        ///  单据表头刷新保存刷新
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadePlanOrderIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            ISelfMadeBillManager biill = Resolve<ISelfMadeBillManager>();
            // The refreshparams argument is not read. The mapper is built from the page's
            // BillNumberId, and NewBill is called with it.
            var handler = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);

            var dto = biill.NewBill<SelfMadePlanOrderIndex_LoadBillDto, LoadBillInputDto>(handler);

            return dto;
        }

        /// <summary>
        /// 获取基础资料接口
        /// </summary>
        /// <param name="typeid">获取那个类型基础资料</param>
        /// <param name="type">判断是基础资料还是列表数据</param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Passes straight to the shared service: typeid picks the kind of base data, and type
            // chooses between base data and list data.
            return this.PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 表头自定义项
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }


        /// <summary>
        /// 单据辅助功能
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }



        /// <summary>
        /// 新建单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public SelfMadePlanOrderIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            ISelfMadeBillManager biill = Resolve<ISelfMadeBillManager>();
            // BillNumberID 0 asks the manager for a blank bill of this type. The param argument is
            // not read.
            var handler = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID =0, BillType = BillTypes }, BillTypes);
            var dto = biill.NewBill<SelfMadePlanOrderIndex_LoadBillDto, LoadBillInputDto>(handler);
            return dto;
        }        

        /// <summary>
        /// 获取上、下一张单据编号
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to defaults: billNumberID -1, falg 1 and IsIni false. The key
            // name "falg" has to match what the client sends.
            long billNumberID = param.GetValue("billNumberID", -1L);
            int falg = param.GetValue("falg", 1);
            bool isIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="billcode"></param>
        [WebMethod]
        public ResultInfo DeleteBill(long billnumberid, int billtype, string billcode)
        {
            ResultInfo result = new ResultInfo();
            // Whatever bill type the client sends is replaced by this page's type, so this method
            // only deletes self-made plan bills.
            billtype = (int)BillTypes;
            BillDeleteService service = new BillDeleteService();
            // A bill that is already gone is reported with Code "SUCCESS" and a "not found or
            // already deleted" message, so repeated deletes do not show as errors.
            if (!service.IfBillExist(billnumberid, billtype))
            {
                result.Msg = "该单据不存在或已被删除，请确认后重试！";
                result.Code = "SUCCESS";
                return result;
            }
            // The delete permission is checked here as well, not only by the validator's Delete
            // item.
            if (!LimitSetting.LIMIT_SELFMADEPLAN_BILL_DELETE)
            {
                result.Code = "ERROR";
                result.Msg = "单据删除失败，没有“生产计划删除”的权限！";
                return result;
            }
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The history record and the delete procedure share one transaction, so a
                    // rejected delete also discards the history row.
                    dbContext.BeginTransaction();
                    // The deletion history row is written before the delete, inside the
                    // transaction, using the session user as operator.
                    service.InsertHistoryBill(billnumberid, billtype, billcode, 0, 0, SessionManager.EID, dbContext);//单据删除记录

                    SqlDbParameters sp = new SqlDbParameters();
                    sp.Add("@billnumberid", billnumberid);
                    sp.Add("@billtype", billtype);
                    sp.Add("@OperatoreId", SessionManager.EID);
                    sp.Add("@Ip", BillOperationLogHandler.GetIP());
                    // The procedure takes the open transaction so that its work commits or rolls
                    // back together with the history insert.
                    int flag = dbContext.ExecuteReturnValueProcedure("Gp_DelManufactureOrderBill", sp, dbContext.Transaction);
                    // 0 commits. -1 means a task bill references this plan, -2 means an MRP bill
                    // references it, and any other value is a general failure. Every non-zero code
                    // rolls back.
                    if (flag == 0)
                    {
                        result.Msg = "单据删除成功！";
                        result.Code = "SUCCESS";
                        dbContext.Commit();
                    }
                    else if (flag == -1)
                    {
                        dbContext.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据已被任务单引用，不能删除！";
                    }
                    else if (flag == -2)
                    {
                        dbContext.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据已被MRP单引用，不能删除！";
                    }
                    else
                    {
                        dbContext.Rollback();
                        result.Code = "ERROR";
                         result.Msg = "单据删除失败！";
                    }

                    return result;
                }
                catch (Exception e)
                {
                    // Any exception rolls back the history insert and any partial delete, logs the
                    // error and returns a generic failure message.
                    dbContext.Rollback();
                    result.Code = "ERROR";
                    result.Msg = "单据删除失败！";
                    this.Log.Log(TelriDor.LogLevel.Error, e.Message, e);
                    return result;
                }
            }
        }
    }
    #endregion

    #region 权限设置

    /// <summary>
    /// Decides whether the current user may perform a given page action by mapping each
    /// SelfMadePlanBillPagePowerItem to a LimitSetting flag.
    /// </summary>
    public class SelfMadePlanBillLimitValidator
        : ValidatorIsVisit,
        ILimitValidator, ITransientDependency,IPageContextWithLimitSettings
    {
        public bool Invoke(ILimitData data)
        {
            var pageParams = data.PageParams as SelfMadePlanBillPageParams;

            // For opening-balance mode (Ini == 1), only the opening-bill search permission counts,
            // whatever action is being checked.
            if (pageParams.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            SelfMadePlanBillPagePowerItem pageItem = (SelfMadePlanBillPagePowerItem)data.LimitEnum;

            // Viewing checks access to this specific bill through the base IsVisit, using the bill
            // type, the bill id, the index table name and the create and view permissions.
            if (pageItem == SelfMadePlanBillPagePowerItem.SeePage)
            {
                return base.IsVisit(
                    (int)BillType.SELFMADE_PLAYBILL_VCHTYPE,
                    pageParams.BillNumberId,
                    "Bill_SelfMadeOrderIndex",
                    LimitSetting.LIMIT_SELFMADEPLAN_BILL, false,
                    LimitSetting.LIMIT_SELFMADEPLAN_BILL_VIEW);
            }
            else if (pageItem == SelfMadePlanBillPagePowerItem.SaveDraft)
            {
                // Saving a bill that already exists needs the modify right, while saving a new
                // bill (id 0) needs the create right.
                if (this.getBillNumberID(data) > 0) return LimitSetting.LIMIT_SELFMADEPLAN_BILL_MODIFY;
                return LimitSetting.LIMIT_SELFMADEPLAN_BILL;
            }
            else if (pageItem == SelfMadePlanBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SELFMADEPLAN_BILL_MODIFY;
            }
            else if (pageItem == SelfMadePlanBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_SELFMADEPLAN_BILL_LOAD;
            }
            else if (pageItem == SelfMadePlanBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SELFMADEPLAN_BILL_DELETE;
            }
            else if (pageItem == SelfMadePlanBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SELFMADEPLAN_BILL_PRINT;
            }
            else if (pageItem == SelfMadePlanBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SELFMADEPLAN_BILL_EXPORT;
            }

            // Actions that are not listed here are allowed.
            return true;

        }


        /// <summary>
        /// 设置按钮文本
        /// </summary>
        /// <param name="controller"></param>
        public BinderLimitList DataBind(IPageController controller)
        {
            // Sends each permission flag to the client under a fixed key so the page can show or
            // hide the matching buttons.
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADEPLAN_BILL);//订单开单
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SELFMADEPLAN_BILL_LOAD);//订单单据提取
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADEPLAN_BILL_PRINT);//订单单据打印
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADEPLAN_BILL_EXPORT);//订单单据导出
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADEPLAN_BILL_MODIFY);//单据修改
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADEPLAN_BILL_VIEW);//查看明细权限
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADEPLAN_BILL_DELETE);//删除权限

            return list;
        }
    }
    #endregion

    #region 业务类

    /// <summary>
    /// Adds nothing to BillPageBaseParams. It exists so the controller and validator have their own
    /// parameter type, from which BillNumberId and Ini are read.
    /// </summary>
    public class SelfMadePlanBillPageParams : BillPageBaseParams
    {
        public SelfMadePlanBillPageParams() { }
    }

    #endregion
}
