/*
 * Runs the sales expense distribution bill page. It fills the page Context when the page opens and
 * exposes web methods that the client calls to save, pass and load bills and to look up supporting
 * data. Initialize chooses the bill shown: a new one from PublicAppService, or a loaded one when
 * the page parameters carry a positive BillNumberId. Save and Pass forward to the bill app
 * service. Most other web methods forward to PublicAppService, sending this page's bill type where
 * one is needed. SaleExpenseDistributionBillLimitValidator maps each
 * SaleExpenseDistributionBillPagePowerItem named in the attributes to one of the user's sales
 * share-fee limit settings.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill;
using TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Expense.SaleExpenseDistributionBill
{
    /// <summary>
    /// 销售费用分摊单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SaleExpenseDistributionBillLimitValidator), SaleExpenseDistributionBillPagePowerItem.SeePage)]
    public class SaleExpenseDistributionBill : BillBaseController<SaleExpenseDistributionBillPageParams>, IBillPages
    {
        /// <summary>
        /// The bill type is fixed for this page. NewBill, RefreshUIAfterSave and
        /// GetLastOrNextBillInfo all send this one value, and the validator passes the same enum
        /// value to IsVisit.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.SALESHAREFEEBILL_VCHTYPE;}
        }

        /// <summary>
        /// 服务
        /// </summary>
        public ISaleExpenseDistributionBillAppService SaleExpenseDistributionBillAppService { get; }
        /// <summary>
        /// 单据公共服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 构造
        /// </summary>
        public SaleExpenseDistributionBill()
        {
            // Both services are resolved once in the constructor, so every web method and
            // Initialize on this instance share the same service objects.
            SaleExpenseDistributionBillAppService = Resolve<ISaleExpenseDistributionBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // Base setup runs first; the rest of this method only chooses the bill and adds
            // Context entries.
            base.Initialize();

            bool isloadbill = false;
            // There are three cases. Null params gives a new bill. A BillNumberId above zero loads
            // that bill. Any other id, such as 0 or -1, falls to the final else and also gives a
            // new bill.
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            else if (pageParams.BillNumberId > 0)
            {
                // This calls the same LoadBill that the client can call as a web method. The
                // result is stored whole under Context["Bill"].
                var bill = LoadBill(pageParams.BillNumberId);
                Context["Bill"] = bill;

                // isloadbill becomes true only for a loaded bill that is neither a draft nor
                // red-word. For example, Draft false with RedWord 1 leaves it false, and so does
                // any new bill.
                if (!bill.Draft && bill.RedWord == 0)//读单进来
                {
                    isloadbill = true;
                }
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }

            // These flags get fixed defaults here. Only IsT9Version, IfChangeEmployee and
            // isloadbill depend on the version, the user settings or the bill.
            Context["GridReadOnly"] = false;
            Context["Costing"] = false;
            Context["RedWordColor"] = String.Empty;
            Context["RedWord"] = String.Empty;
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            //检查单据修改单的用户是否具有变更员工的权限
            Context["IfChangeEmployee"] = (Config.UserConfigSetting.BillEditEmployee && !Config.UserInfoSetting.IsAdmin);
            //检查是否读单进来
            Context["isloadbill"] = isloadbill;
            // More fixed UI flags: the close button is hidden and the totals, base, print and
            // account-query parts are shown, whatever bill was chosen.
            Context["CloseVisible"] = false;
            Context["ntotalVisible"] = true;
            Context["totalVisible"] = true;
            Context["baseVisible"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
        }

        #region 数据交互

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="saleExpenseDistributionBill">数据</param>
        /// <returns>结果</returns>
        [WebMethod]
        [MethodAuthority(SaleExpenseDistributionBillPagePowerItem.SaveDraft)]
        public BillResultOutput Save(SaleExpenseDistributionBillInput saleExpenseDistributionBill)
        {
            // Only ValidationException is caught. Any other exception leaves this method
            // unhandled.
            try
            {
                return SaleExpenseDistributionBillAppService.Save(saleExpenseDistributionBill);
            }
            catch (FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // The errors of every failed object are flattened into one list. For example, two
                // objects with 2 and 1 errors give a result with 3 errors, so the client still
                // gets a BillResultOutput rather than an exception.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="saleExpenseDistributionBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(SaleExpenseDistributionBillPagePowerItem.Pass)]
        public BillResultOutput Pass(SaleExpenseDistributionBillInput saleExpenseDistributionBill)
        {
            // Passing uses the same pattern as Save. Validation failures come back as a result,
            // and other exceptions propagate.
            try
            {
                return SaleExpenseDistributionBillAppService.Pass(saleExpenseDistributionBill);
            }
            catch (FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // Errors from all invalid objects are merged into one result list, as in Save.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 读单
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(SaleExpenseDistributionBillPagePowerItem.Load)]
        public SaleExpenseDistributionBillOutput LoadBill(long billnumberId)
        {
            // Returns the app service's output unchanged. Initialize also calls this directly to
            // fill Context["Bill"].
            return SaleExpenseDistributionBillAppService.LoadBill(billnumberId);
        }
        #endregion

        #region 单据公共服务

        /// <summary>
        /// 刷新新单
        /// </summary>
        /// <param name="refreshparams">参数</param>
        /// <returns>新数据</returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // The submitted header goes to the NewBill overload together with this page's bill
            // type. The returned header is what the client shows as the next new bill.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 获取科目信息 如果科目未被启用，则自动换算成已启用的科目
        /// </summary>
        /// <param name="afullnames">科目全称</param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            // Both the ids and the full names go to the public service unchanged. The service
            // builds the returned string.
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 获取结算方式
        /// </summary>
        /// <param name="sid">ID</param>
        /// <returns>结算方式</returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            // The bill type here comes from the caller rather than from BillTypes, so the client
            // chooses which bill type the lookup uses.
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 获取关联供应商/客户的应收应付
        /// </summary>
        /// <param name="bid">ID</param>
        /// <param name="sid">供应商ID</param>
        /// <param name="cid">客户ID</param>
        /// <returns>应收应付</returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // The three ids and the caller's bill type go to the public service as given.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 获取编码
        /// </summary>
        /// <param name="bill">实体</param>
        /// <returns>编码</returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // The client-built BillCodeDto is forwarded as is, and the service returns the code
            // string.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取关联供应商/客户的业务员信息
        /// </summary>
        /// <param name="bid">ID</param>
        /// <param name="eid">业务员ID</param>
        /// <returns>业务员</returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            // Forwards the unit id and the employee id together, and returns the service's
            // EmployeeDto.
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取往来单位信息
        /// </summary>
        /// <param name="bid">ID</param>
        /// <returns>往来单位</returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 获取员工信息
        /// </summary>
        /// <param name="eid">ID</param>
        /// <returns>员工</returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            // Plain lookup by employee id through the public service.
            return PublicAppService.GetEmployeeInfo(eid);
        }

        /// <summary>
        /// 根据单据类型获取自定义字段
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns>自定义字段</returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            // The bill type is the caller's int, not BillTypes.
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取基础资料
        /// </summary>
        /// <param name="typeid">key</param>
        /// <param name="type">类型</param>
        /// <returns>基础资料</returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Returns object because the service's result type depends on the type string passed
            // in.
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 创建新的销售费用分摊单数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // IsIni defaults to false when the key is missing. It is written to a field on the
            // shared service instance before NewBill runs, and it stays set there for any later
            // call on this instance.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 获取上一张、下一张单据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to defaults: billNumberID -1, falg 1 and IsIni false. The key
            // strings, including "falg", must match what the client sends.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            // Unlike GetNewBillData, IsIni is passed as an argument here rather than set on the
            // service field.
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }
        #endregion
    }

    /// <summary>
    /// 界面默认按钮权限处理
    /// 界面解析时会运行此方法检查按钮权限并对未拥有的权限的按钮进行权限控制
    /// </summary>
    public class SaleExpenseDistributionBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        /// <summary>
        /// Builds eight client-side keys, each paired with the matching sales share-fee limit
        /// setting of the current user.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", Config.LimitSetting.LIMIT_SALE_SHAREFEE_BILL);
            list.AddItems("LimitSetting_PASS", Config.LimitSetting.LIMIT_SALE_SHAREFEE_PASS);
            list.AddItems("LimitSetting_LOAD", Config.LimitSetting.LIMIT_SALE_SHAREFEE_LOAD);
            list.AddItems("LimitSetting_PRINT", Config.LimitSetting.LIMIT_SALE_SHAREFEE_PRINT);
            list.AddItems("LimitSetting_EXPORT", Config.LimitSetting.LIMIT_SALE_SHAREFEE_EXPORT);
            list.AddItems("LimitSetting_MODIFY", Config.LimitSetting.LIMIT_SALE_SHAREFEE_MODIFY);
            list.AddItems("LimitSetting_VIEW", Config.LimitSetting.LIMIT_SALE_SHAREFEE_VIEW);
            list.AddItems("LimitSetting_DELETE", Config.LimitSetting.LIMIT_SALE_SHAREFEE_DELETE);
            return list; //直接返回即可,框架会自动处理
        }

        /// <summary>
        /// Returns whether the user holds the permission for the requested power item. SeePage goes
        /// through IsVisit. Each other listed item maps to exactly one limit setting.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            // LimitEnum is cast straight to this page's power-item enum, so the value must come
            // from that enum.
            var s = (SaleExpenseDistributionBillPagePowerItem)data.LimitEnum;
            if (s == SaleExpenseDistributionBillPagePowerItem.SeePage)
            {
                // Because this uses "as", params of any other type, or none, give null, and
                // p?.BillNumberId then passes a null id to IsVisit.
                var p = data.PageParams as SaleExpenseDistributionBillPageParams;
                // The page check uses the bill type, the optional bill id, a page key and three
                // limits: bill, load and view.
                return IsVisit((int)BillType.SALESHAREFEEBILL_VCHTYPE, p?.BillNumberId, "Bill_SharedFeeIndex",
                    Config.LimitSetting.LIMIT_SALE_SHAREFEE_BILL,
                    Config.LimitSetting.LIMIT_SALE_SHAREFEE_LOAD,
                    Config.LimitSetting.LIMIT_SALE_SHAREFEE_VIEW);
            }

            //特殊权限用于判断是否拥有指定某个操作的权限

            if (s == SaleExpenseDistributionBillPagePowerItem.SaveDraft)
                return Config.LimitSetting.LIMIT_SALE_SHAREFEE_BILL;           //保存单据权限 

            // Modify maps to its own modify limit, separate from the save-draft limit above.
            if (s == SaleExpenseDistributionBillPagePowerItem.Modify)
                return Config.LimitSetting.LIMIT_SALE_SHAREFEE_MODIFY;

            if (s == SaleExpenseDistributionBillPagePowerItem.Pass)
                return Config.LimitSetting.LIMIT_SALE_SHAREFEE_PASS;        //复核单据权限     

            if (s == SaleExpenseDistributionBillPagePowerItem.Load)
                return Config.LimitSetting.LIMIT_SALE_SHAREFEE_LOAD;        //读单权限         

            if (s == SaleExpenseDistributionBillPagePowerItem.Delete)
                return Config.LimitSetting.LIMIT_SALE_SHAREFEE_DELETE;      //删单权限

            if (s == SaleExpenseDistributionBillPagePowerItem.Print)
                return Config.LimitSetting.LIMIT_SALE_SHAREFEE_PRINT;       //打印权限 

            if (s == SaleExpenseDistributionBillPagePowerItem.Export)
                return Config.LimitSetting.LIMIT_SALE_SHAREFEE_EXPORT;      //导出权限
            // Any power item not matched above is allowed.
            return true;
        }
    }
}
