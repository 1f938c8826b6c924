/*
 * Serves the page for the other shared-fee bill, bill type BUYSHAREFEEBILL_VCHTYPE. Initialize
 * fills the page Context with either a new or a stored bill, plus display flags and column
 * captions, and the web methods answer the page's later requests. Most methods just pass their
 * input to one of two services resolved in the constructor: the bill-specific
 * ISharedFeeBillAppService and the common IPublicAppService. Both therefore exist before
 * Initialize or any web method runs. Save and Pass turn validation failures into a result instead
 * of an exception, and audit revocation goes through a separately resolved IBillAuditingProvider.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.GridConfigProvider;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System.ComponentModel.DataAnnotations;

using Galbenia.Web.Script;
using System.Linq;
using TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill;
using TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.SharedFeeBill.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.CommonModules.Selectors;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.CoreModules.UI.Expense.SharedFeeBill
{
    /// <summary>
    /// 其他公摊费单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(InSharedFeeBillLimitValidator), InSharedFeeBillPagePowerItem.SeePage)]
    public class InSharedFeeBill : BillBaseController<SharedFeeBillPageParams>, IBillPages
    {
        /// <summary>
        /// 获取单据类型
        /// </summary>
        public BillType BillTypes
        {
            // Fixed for this page. Initialize and LoadBill use the same enum value directly, so
            // changing the bill type means changing all three places.
            get
            {
                return BillType.BUYSHAREFEEBILL_VCHTYPE;
            }
        }

        /// <summary>
        /// 其他公摊费单应用服务接口
        /// </summary>
        public ISharedFeeBillAppService SharedFeeBillAppService { get; }

        /// <summary>
        /// 公共应用服务接口
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        public InSharedFeeBill()
        {
            SharedFeeBillAppService = Resolve<ISharedFeeBillAppService>();
            // The bill service is bound to this page's bill type, with a null second argument,
            // right after it is resolved and before any web method can call it.
            SharedFeeBillAppService.Bind(BillTypes, null);
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Stays false for new bills. Only a loaded bill that is neither a draft nor red-word
            // sets it, and the page receives it as isloadbill.
            bool isLoadBill = false;
            GridConfigData gridConfig;

            // There are three cases: no page parameters, or a BillNumberId of zero or less, give a
            // new bill, and a positive id loads that bill. For example, id 0 falls to the last
            // branch and also gets a new bill.
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.BUYSHAREFEEBILL_VCHTYPE);
            }
            else if (pageParams.BillNumberId > default(long))//如果是从单据列表传过来的，右边是单据特定背景颜色，表示不是新单
            {
                var bill = LoadBill(this.pageParams.BillNumberId);
                Context["Bill"] = bill;
                isLoadBill = !bill.Draft && bill.RedWord == 0;
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.BUYSHAREFEEBILL_VCHTYPE);
            }

            // Defaults sent to the page for every bill, loaded or new; none of them depend on
            // which branch above ran.
            Context["GridReadOnly"] = false;
            Context["Costing"] = false;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["ShowBillUpFile"] = true;
            Context["ShowBillCustom"] = true;//自定义菜单第一个出现的时候，列表菜单分割线不显示
            Context["isloadbill"] = isLoadBill;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["ntotalVisible"] = true;
            Context["totalVisible"] = true;
            Context["baseVisible"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;

            // Gridtype 4 sets both HasDiscount and HasTax, 2 sets only discount and 1 only tax.
            // Any other value, such as 3, sets neither.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;//是否可以上传单据文件

            IGridConfigStoreProvider gridGonfigstoreprovider = new GridCustomConfigStoreProvider();
            // The stored grid layout is looked up by this fixed key. The result may be null, which
            // the check further down allows for.
            gridConfig = gridGonfigstoreprovider.LoadData("BUYSHAREFEEBILL_VCHTYPE_0_gridptype_229");


            // Placeholder captions for the ten numeric custom columns ud16 to ud25. Each stays
            // hidden by its matching v_ flag below unless a custom column row overrides it.
            Context["billdiy_ud16"] = "数字自定义1";
            Context["billdiy_ud17"] = "数字自定义2";
            Context["billdiy_ud18"] = "数字自定义3";
            Context["billdiy_ud19"] = "数字自定义4";
            Context["billdiy_ud20"] = "数字自定义5";
            Context["billdiy_ud21"] = "数字自定义6";
            Context["billdiy_ud22"] = "数字自定义7";
            Context["billdiy_ud23"] = "数字自定义8";
            Context["billdiy_ud24"] = "数字自定义9";
            Context["billdiy_ud25"] = "数字自定义10";


            Context["v_billdiy_ud16"] = false;
            Context["v_billdiy_ud17"] = false;
            Context["v_billdiy_ud18"] = false;
            Context["v_billdiy_ud19"] = false;
            Context["v_billdiy_ud20"] = false;
            Context["v_billdiy_ud21"] = false;
            Context["v_billdiy_ud22"] = false;
            Context["v_billdiy_ud23"] = false;
            Context["v_billdiy_ud24"] = false;
            Context["v_billdiy_ud25"] = false;

            Context["v_Ptype_pid_Standard"] = false;
            Context["v_Ptype_pid_Type"] = false;

            // Each row with both a column name and a display name overwrites the caption under its
            // column name and sets the v_ key to its isdisplay value. Rows missing either are
            // skipped, so their placeholders and hidden flags stay.
            var diyColumns = PublicAppService.GetBillDiyColumns("229", 3);
            foreach (var item in diyColumns)
            {
                if (!string.IsNullOrEmpty(item.GetValue<string>("columnname")) && !string.IsNullOrEmpty(item.GetValue<string>("displayname")))
                {
                    Context[item.GetValue<string>("columnname")] = item.GetValue<string>("displayname");
                    Context["v_" + item.GetValue<string>("columnname")] = item.GetValue<bool>("isdisplay");
                }
            }

            // The two extra product columns show only when a stored layout has more than one entry
            // and its ColumnsCaption map names them; otherwise both v_ flags stay false.
            if (gridConfig != null && gridConfig.Count > 1 && gridConfig.Keys.Contains("ColumnsCaption"))
            {
                var ColumnsCaption = gridConfig["ColumnsCaption"] as HashObject;
                if (ColumnsCaption.Keys.Contains("Ptype_pid_Standard"))
                {
                    Context["v_Ptype_pid_Standard"] = true;
                }
                if (ColumnsCaption.Keys.Contains("Ptype_pid_Type"))
                {
                    Context["v_Ptype_pid_Type"] = true;
                }
            }
        }

        /// <summary> 刷新UI界面
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds the next new bill from the values of the one just saved by passing them to
            // NewBill together with this page's bill type.
            return PublicAppService.NewBill(this.BillTypes, refreshparams);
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
        /// 获取单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public SharedBill_LoadBillDto LoadBill(long billnumberId)
        {
            // The bill type is cast to int for the service. Initialize also calls this method to
            // show a stored bill.
            return SharedFeeBillAppService.LoadBill(billnumberId, (int)BillType.BUYSHAREFEEBILL_VCHTYPE);
        }

        /// <summary>
        /// 获取自定义表头
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取辅助数据
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public dynamic GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取辅助数据
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 保存单据信息
        /// </summary>
        /// <param name="sharedFeeBillInput"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(InSharedFeeBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(SharedFeeBillInput sharedFeeBillInput)
        {
            // Only validation exceptions are caught: the errors of every invalid object are
            // flattened into one list and returned as the result. Any other exception reaches the
            // caller unchanged.
            try
            {
                return SharedFeeBillAppService.Save(sharedFeeBillInput);
            }
            catch (Web.FrameWorks.Runtime.Validation.ValidationException vex)
            {
                return vex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 保存并生成单据信息
        /// </summary>
        /// <param name="sharedFeeBillInput"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(InSharedFeeBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SharedFeeBillInput sharedFeeBillInput)
        {
            // Same error handling as Save, but it calls Pass and needs the Pass power instead of
            // SaveDraft.
            try
            {
                return SharedFeeBillAppService.Pass(sharedFeeBillInput);
            }
            catch (Web.FrameWorks.Runtime.Validation.ValidationException vex)
            {
                return vex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 获取一个新的單據數據
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The period-start flag is stored on the shared service instance rather than passed,
            // so it stays set for later calls through that instance. A missing IsIni means false.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 获取上一张或者下一张单据信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false before the
            // neighbouring bill is looked up for this page's bill type.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            bool isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, isIni);
        }

        [WebMethod]
        public IList<Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> GetUserDefine(List<Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> Details)
        {
            SharedUserDefineInput sharedUserDefineInput = new SharedUserDefineInput();
            // The as cast keeps the same list object, so whatever the service does to the list or
            // its entries is what the method returns in Details.
            sharedUserDefineInput.Details = Details as IList<Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>;
            this.SharedFeeBillAppService.GetUserDefine(sharedUserDefineInput);
            return Details;
        }

        /// <summary>
        /// 删除审核
        /// </summary>
        /// <param name="saleBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SharedFeeBillInput saleBill)
        {
            // Revoking needs the session's EID in addition to the bill id and type, which come
            // straight from the posted bill.
            RevokeAuditParams param = new RevokeAuditParams();
            param.BillnumberID = saleBill.BillNumberID;
            param.BillType = saleBill.BillType;
            param.EID = SessionManager.EID;

            return Resolve<IBillAuditingProvider>().RevokeAuditBill(param);
        }

        /// <summary>
        /// 删除审核时，检查是否可以被删除
        /// </summary>
        /// <param name="saleBill"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(SharedFeeBillInput saleBill)
        {
            // Uses the same parameters as RevokeAuditBill but without the EID, and returns the
            // provider's answer as is.
            RevokeAuditParams param = new RevokeAuditParams();
            param.BillnumberID = saleBill.BillNumberID;
            param.BillType = saleBill.BillType;

            return Resolve<IBillAuditingProvider>().IsContainAudit(param);
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="saleBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SharedFeeBillInput saleBill)//billnumberID billtype
        {
            // Unlike Save and Pass, this method does not catch validation exceptions.
            return SharedFeeBillAppService.Auditing(saleBill);
        }

        /// <summary>
        /// 获取单据加载按钮url
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to the static SelectorUtilsService with the bill type the page sends, not
            // this page's fixed type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

    }
}
