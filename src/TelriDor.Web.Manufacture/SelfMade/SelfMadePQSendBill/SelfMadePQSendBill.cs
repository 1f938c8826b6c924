/*
 * Drives the web page for bills of type SELFMADE_PQSENDBILL_VCHTYPE and answers the page's AJAX
 * calls. The constructor resolves the services and binds the bill app service to this bill type
 * before anything else uses it. Initialize picks one way to fill the "Bill" context entry from the
 * page parameters: load a stored bill, generate one from task or dispatch source bills, or create
 * a blank one. It then writes display flags and permission flags into the same context. Most web
 * methods hand straight off to the bill or public app service, while Save and Audit go through the
 * bill manager, and the limit validator maps each power item to a LimitSetting flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend.Dtos;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadePQSendBill
{
    //界面
    /// <summary>
    /// 完工汇报单界面控制器
    /// </summary> 
    [AuthorityProvider(typeof(SelfMadePQSendBillLimitValidator), SelfMadePQSendBillPagePowerItem.SeePage)]
    public class SelfMadePQSendBill : BillBaseController<SelfMadePQSendPageParams>, IBillPages
    {
        /// <summary>
        /// Bill manager used only by Save and Audit; it persists the mapped input and returns the
        /// result sent back to the page.
        /// </summary>
        protected ISelfMadeBillManager billManager;
        /// <summary>
        /// 页面单据类型
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                // A fixed value that every call on this page passes on as the bill type: Bind,
                // NewBill, the save mapper and bill navigation.
                return BillType.SELFMADE_PQSENDBILL_VCHTYPE;
            }
        }
        /// <summary>
        /// 完工汇报单应用程序服务
        /// </summary>
        public ISelfMadePQSendBillAppService SelfMadePQSendBillAppService { get; }
        /// <summary>
        /// 单据公用的应用程序服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        public SelfMadePQSendBill()
            : base()
        {
            this.billManager = Resolve<ISelfMadeBillManager>();
            this.SelfMadePQSendBillAppService = Resolve<ISelfMadePQSendBillAppService>();
            // Binding has to happen here, before Initialize or any web method calls the app
            // service, so that later calls run against this page's bill type.
            this.SelfMadePQSendBillAppService.Bind(this.BillTypes);
            this.PublicAppService = Resolve<IPublicAppService>();
        }
        
        //完工汇报页面初始化数据的方法
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Defaults to no formula recalculation; only the two generation branches below replace
            // it with the user's FormulaRecalc setting.
            Context["FirstRefreshFormula"] = false;
            // The branch order decides the case. Null parameters give a blank bill. A positive id
            // with ModifyAuditBill equal to 0 loads that bill. After that come task generation,
            // then dispatch generation, then a blank bill. An id above 0 with ModifyAuditBill
            // nonzero falls through to the generation checks. If both generation flags are true,
            // task generation wins.
            if (this.pageParams == null)
            {
                // A blank bill is requested with BillNumberID -1. The final else branch builds the
                // same request.
                Context["Bill"] = SelfMadePQSendBillAppService.NewBill(new LoadBillBaseDto { BillNumberID = -1, BillType = (int)this.BillTypes });
            }
            else if (this.pageParams.BillNumberId > 0 && this.pageParams.ModifyAuditBill == 0)
            {
                long id = this.pageParams.BillNumberId;
                // Goes through the page's own LoadBill, so any load failure is logged there and
                // comes back as a generic "bill missing or deleted" exception, which ends
                // Initialize.
                SelfMadePQSendBillOutput bill = LoadBill(id);
                Context["Bill"] = bill;
            }
            else if (this.pageParams.IsSelfMadeTaskGenBill)
            {
                //完工汇报单生单传输重算公式
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // Task generation uses only FromBillNumberId. The dispatch-related id lists are
                // ignored on this path.
                Context["Bill"] = SelfMadePQSendBillAppService.GenSelfMadePQSendBill(this.pageParams.FromBillNumberId);
            }
            else if (this.pageParams.IsSelfMadeDispatchGenBill)
            {
                //完工汇报单生单传输重算公式
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // Dispatch generation receives the comma-separated parent bill ids and detail ids
                // as raw strings, together with the source bill code.
                Context["Bill"] = SelfMadePQSendBillAppService.GenSelfMadePQSendBillByDispatch(this.pageParams.BillNumberIDs, this.pageParams.DetailIDs, this.pageParams.FromBillCode);
            }
            else
            {
                Context["Bill"] = SelfMadePQSendBillAppService.NewBill(new LoadBillBaseDto { BillNumberID = -1, BillType = (int)this.BillTypes });
            }
            // Only IsShow equal to 1 selects MyFlexBlock with isshow false. Null parameters or any
            // other value select MyFlexBlock2 with isshow true.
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
            Context["GridReadOnly"] = true;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // Start and end dates cover the whole DateTime range, so no date bound is applied by
            // default.
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;
            // True only when the config allows editing the handler and the user is not an
            // administrator.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;//控制单据中的经手人,业务员默认值为当前登录人
            Context["ShowBillIsCustom"] = true;//控制单据上方是否显示单据自制标识
            // Batch number, production date and valid date are each gated on both their user
            // setting and AllowDateGoodsnumberCosting, which is called once per flag.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem; //是否启用自由项
            Context["ShowPrintOrder"] = true;//是否显示单据上方的序时
            Context["SerialPrintVisible"] = true;//单据隐藏
            Context["CloseVisible"] = true;//按钮隐藏
            Context["BasicUnitVisible"] = false;//副单位
            Context["BasicUnitNumVisible"] = false;//副数量
            // Only the exact string "1" selects the 345/245 heights and hides the line. A missing
            // value, an empty value or any other text, such as "01", selects 310/290 and shows it.
            string ini = Request.QueryString["ini"];
            if (!string.IsNullOrEmpty(ini) && ini.Equals("1"))
            {
                //mmin是页面最小高度，m是内容最小高度
                Context["mminPagehight"] = 345;
                Context["mPagehight"] = 245;
                Context["isShowLine"] = false;
            }
            else
            {
                //mmin是页面最小高度，m是内容最小高度
                Context["mminPagehight"] = 310;
                Context["mPagehight"] = 290;
                Context["isShowLine"] = true;
            }
            Context["LIMIT_SELFMADETASK_BILL_VIEW"] = LimitSetting.LIMIT_SELFMADETASK_BILL_VIEW;
            // Viewing dispatch bills needs both the view right and the process-function setting,
            // unlike the task-bill flag above.
            Context["LIMIT_SELFMADEDISPATCH_BILL_VIEW"] = LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_VIEW && UserConfigSetting.allowprocessfunction;
            Context["AllowProcessFunction"] = UserConfigSetting.allowprocessfunction;
            Context["LIMIT_BUY_ORDER_VIEW"] = LimitSetting.LIMIT_BUY_ORDER_VIEW;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            //录单左边收缩栏
            Context["v_loadbar"] = (LimitSetting.LIMIT_BUY_ORDER_VIEW || LimitSetting.LIMIT_SALE_ORDER_VIEW || (!VersionInfo.IsS1Version() && LimitSetting.LIMIT_BUY_REQUEST_VIEW) || (!VersionInfo.IsS1Version() && LimitSetting.LIMIT_ASK_PRICE_VIEW));
        }

        //AJAX方法
        /// <summary>
        /// 保存草稿后刷新単据界面上的固定内容
        /// </summary>
        /// <param name="refreshparams">刷新单据基本信息的参数</param>
        /// <returns>返回刷新参数值</returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds fresh header data for this bill type from the parameters the page sends after
            // a draft save.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 获取当前单据编号
        /// </summary>
        /// <param name="bill">参数对象</param>
        /// <returns>返回单据编号</returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取当前单据表头自定义栏目的值
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns>返回表头自定义栏目的值集合</returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取单据可用的某类基础资料
        /// </summary>
        /// <param name="typeid">基础资料类型</param>
        /// <param name="type">基础资料类型的名称</param>
        /// <returns>返回需要的基础资料的值</returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 提示是否打印
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="draft">是否草稿（数据库类型：0：草稿；1：非草稿）</param>
        /// <returns>返回提示结果</returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Inverts the flag before calling the service: draft 1 is sent as 0, and any other
            // value, for example 0 or 2, is sent as 1.
            int draftValue = 0;
            if (draft == 1)
            { draftValue = 0; }
            else
            { draftValue = 1; }
            return PublicAppService.IsPrintTipRequired(billtype, draftValue);
        }

        /// <summary>
        /// 获取辅助信息
        /// </summary>
        /// <param name="billAssist">辅助信息参数</param>
        /// <returns>返回辅助信息结果</returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }


        /// <summary>
        /// 单据保存草稿
        /// </summary>
        /// <param name="input">输入</param>
        /// <returns>返回单据保存草稿后的信息结果</returns>
        [WebMethod]
        [MethodAuthority(SelfMadePQSendBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadePQSendBill_SaveDto input)
        {
            // Validation failures from the mapper or manager become an error result. Any other
            // exception type propagates to the caller.
            try
            {
                // Reviser is stamped only for an already stored bill (id above 0). New bills keep
                // whatever Reviser the client sent.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                var billmapper = new DefaultBillObjectMapper<SelfMadePQSendBill_SaveDto>(input, this.BillTypes);
                var output = billManager.Save(billmapper);
                return output;
            }
            catch (ValidationException ex)
            {
                // Flattens the errors of every failed object into one list, so the page gets all
                // messages in a single result.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="input">参数对象</param>
        /// <returns>返回单据审核信息结果</returns>
        [WebMethod]
        [MethodAuthority(SelfMadePQSendBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Audit(SelfMadePQSendBill_SaveDto input)
        {
            // Audit follows the same save path as Save but first marks the input audited, with the
            // session user as auditor and server time as check time. It is authorised with
            // SaveDraft, which the validator resolves to the modify right for stored bills and the
            // bill right for new ones.
            try
            {
                input.IfAudit = 1;
                input.Auditor = SessionManager.EID;
                input.CheckTime = DateTime.Now;
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                var billmapper = new DefaultBillObjectMapper<SelfMadePQSendBill_SaveDto>(input, this.BillTypes);
                var output = billManager.Save(billmapper);
                return output;
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 反审核单据
        /// </summary>
        /// <param name="billnumberid">单据ID</param>
        /// <param name="billType">单据类型</param>
        /// <returns>返回单据审核信息结果</returns>
        [WebMethod]
        [MethodAuthority(SelfMadePQSendBillPagePowerItem.Modify)]
        public ResultOutput ReverseAudit(long billnumberid, BillType billType)
        {
            // The bill type comes from the client and is passed through as given, not replaced by
            // this page's BillTypes.
            return SelfMadePQSendBillAppService.ReverseAudit(billnumberid, billType);
        }

        /// <summary>
        /// 刷新界面上的固定内容
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns>返回刷新界面上的固定内容结果</returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets the IsIni flag on the shared public service before NewBill, so the flag has to
            // be assigned first for NewBill to see it. The flag stays on the service afterwards. A
            // missing key gives false.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(this.BillTypes);
        }

        /// <summary>
        /// 根据单据ID加载单据
        /// </summary>
        /// <param name="billnumberId">单据ID</param>
        /// <returns>返回单据Dto</returns>
        [WebMethod]
        public SelfMadePQSendBillOutput LoadBill(long billnumberId)
        {
            // Any exception from loading is logged with its details and replaced by one fixed
            // message, so the caller cannot tell a missing bill from other failures.
            try
            {
                var bill = SelfMadePQSendBillAppService.LoadBill(billnumberId, this.BillTypes);
                return bill;
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, "LoadBill错误", ex);
                throw new Exception("单据不存在或者被删除！");
            }
        }
        /// <summary>
        /// Id lists are passed on as unparsed strings; parsing and validation happen in the app
        /// service.
        /// </summary>
        [WebMethod]
        public SelfMadePQSendBillOutput LoadTaskBill(string billnumberIDs, string ProductDetailID)
        {
            return SelfMadePQSendBillAppService.LoadTaskBill(billnumberIDs, ProductDetailID);
        }
        [WebMethod]
        public SelfMadePQSendBillOutput LoadDispatchBill(string billnumberIDs, string ProductDetailID)
        {
            return SelfMadePQSendBillAppService.LoadDispatchBill(billnumberIDs, ProductDetailID);
        }


        /// <summary>
        /// 前一张单据或者后一张单据
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns>返回</returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to id -1, direction flag 1 and IsIni false. The parameter
            // names, including "falg", must match what the page sends.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool _IsIni = param.GetValue<bool>("IsIni", false);

            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, _IsIni);

        }

        /// <summary>
        /// 查询数据 
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Uses the static selector utility rather than the injected services. The bill type
            // here is the caller's, not BillTypes.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 检查和生成质检单
        /// </summary>
        /// <param name="checkIds">汇报单列表id集合</param>
        /// <returns>返回新的质检单ID</returns>
        [WebMethod]
        public List<long> CheckGenQCBill(string checkIds)
        {
            // The report ids arrive as one string. The returned list holds the ids of the
            // quality-check bills the service generates.
            return SelfMadePQSendBillAppService.CheckGenQCBill(checkIds);
        }

        /// <summary>
        /// 获取产品的有效期天数
        /// </summary>
        /// <param name="pid">产品ID</param>
        /// <returns>产品的有效期天数</returns>
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }
    }

    /// <summary>
    /// 单据限制验证器
    /// </summary>
    public class SelfMadePQSendBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public SelfMadePQSendBillLimitValidator() { }

        /// <summary>
        /// 限制校验
        /// </summary>
        /// <param name="data">限制数据</param>
        /// <returns>返回限制结果</returns>
        public bool Invoke(ILimitData data)
        {
            // The page parameters are cast with as; only the SeePage case reads them.
            var pageParam = data.PageParams as SelfMadePQSendPageParams;
            var limitItem = (SelfMadePQSendBillPagePowerItem)data.LimitEnum;

            switch (limitItem)
            {
                case SelfMadePQSendBillPagePowerItem.SeePage: //进入单据页面
                    // Page entry is decided by the shared IsVisit check, using this bill type, the
                    // requested bill id, the page key and both the bill and view rights.
                    return base.IsVisit((int)BillType.SELFMADE_PQSENDBILL_VCHTYPE,
                        pageParam.BillNumberId,
                        "Bill_SelfMadePQIndex",
                        LimitSetting.LIMIT_SELFMADE_PQSEND_BILL,
                        false,
                        LimitSetting.LIMIT_SELFMADE_PQSEND_VIEW,
                        false);
                case SelfMadePQSendBillPagePowerItem.SaveDraft:
                    {
                        // Chooses the right by whether the bill is stored. An id of 5 needs
                        // LIMIT_SELFMADE_PQSEND_MODIFY, while 0 or -1 needs
                        // LIMIT_SELFMADE_PQSEND_BILL.
                        if (base.getBillNumberID(data) > 0)
                        {
                            return LimitSetting.LIMIT_SELFMADE_PQSEND_MODIFY;
                        }
                        return LimitSetting.LIMIT_SELFMADE_PQSEND_BILL;
                    }
                case SelfMadePQSendBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SELFMADE_PQSEND_MODIFY;
                case SelfMadePQSendBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SELFMADE_PQSEND_DELETE;
                case SelfMadePQSendBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SELFMADE_PQSEND_PRINT;
                case SelfMadePQSendBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SELFMADE_PQSEND_EXPORT;
                // Any power item not listed above is allowed without a check.
                default:
                    return true;
            }
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="controller">参数</param>
        /// <returns>返回限制列表</returns>
        public BinderLimitList DataBind(IPageController controller)
        {
            // Publishes six permission flags under fixed keys for the page to read. Renaming a key
            // breaks the page code that reads it.
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADE_PQSEND_BILL);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADE_PQSEND_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADE_PQSEND_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADE_PQSEND_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADE_PQSEND_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADE_PQSEND_DELETE);
            return result;
        }
    }


    /// <summary>
    /// 完工汇报单页面参数
    /// </summary>
    public class SelfMadePQSendPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否是生产任务单生单
        /// </summary>
        public bool IsSelfMadeTaskGenBill { get; set; }

        /// <summary>
        /// 是否是生产派工单生单
        /// </summary>
        public bool IsSelfMadeDispatchGenBill { get; set; }
        /// <summary>
        /// 生产派工生单对应父单分录ID(多个ID,用逗号分隔)
        /// </summary>
        public string DetailIDs { get; set; }
        /// <summary>
        /// 生产派工生单对应父单ID（多个ID，用逗号分隔）
        /// </summary>
        public string BillNumberIDs { get; set; }
    }
}
