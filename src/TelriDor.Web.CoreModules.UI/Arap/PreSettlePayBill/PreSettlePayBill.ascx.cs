/*
 * Serves the prepayment bill page. The constructor reads the ini query flag and resolves the two
 * app services. Initialize fills Context with the bill and the display switches, and the
 * WebMethods let page script fetch data and save, pass or audit the bill. The ini flag is kept on
 * PublicAppService._IsIni: the constructor sets it, a loaded bill's IsIni or GetNewBillData
 * replaces it, and Initialize reads it to decide totals and import options. Most WebMethods
 * forward straight to PublicAppService or PreSettlePayBillAppService, while Save and Pass turn
 * validation exceptions into a result object.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Core;
using JalviTec.ORM;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos;
namespace TelriDor.Web.CoreModules.UI.Arap.PreSettlePayBill
{
    /// <inheritdoc />
    /// <summary>
    /// 预付款单界面，绑定后台服务数据
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(PreSettlePayBillLimitValidator), PreSettlePayBillPagePowerItem.SeePage)]
    public class PreSettlePayBill : BillBaseController<PreSettlePayBillPageParams>, IBillPages
    {
        /// <summary>
        /// Fixed bill type for this page; the constructor binds the bill service to it and the
        /// WebMethods pass it on, so every call concerns prepayment bills.
        /// </summary>
        public TelriDor.Web.Models.BillType BillTypes
        {
            get
            {
                return BillType.PREPAY_VCHTYPE;
            }
        }
        public IPreSettlePayBillAppService PreSettlePayBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        /// <summary>
        /// 期初预付款单和预付款单共用同一套程序
        /// IsIni参数用来区分期初单与非期初单
        /// </summary>
        public PreSettlePayBill()
        {
            // Only the exact value "1" marks an ini bill, and a missing or other value leaves the
            // flag false. Initialize may later replace the flag with the loaded bill's own value.
            string isIni = Request.QueryString["ini"];
            bool _IsIni = false;
            if (isIni == "1")
            {
                _IsIni = true;
            }
            this.PreSettlePayBillAppService = this.Resolve<IPreSettlePayBillAppService>();
            // Bind runs before any WebMethod uses the service, so the service works on BillTypes
            // from the start.
            this.PreSettlePayBillAppService.Bind(BillTypes);
            this.PublicAppService = Resolve<IPublicAppService>();
            // The flag is stored on the service rather than the page because the later Context
            // switches and GetNewBillData read and write it there.
            this.PublicAppService._IsIni = _IsIni;
        }
        /// <summary>
        /// 标题:期初预付款单，预付款单
        /// </summary>
        private string getTitle()
        {
            // The title is taken from the query string again, not from _IsIni, so it follows the
            // URL even when a loaded bill carries a different IsIni.
            string isIni = Request.QueryString["ini"];
            if (isIni == null) {
                isIni = "";
            }
            string title = "预付款单";
            if (isIni == "1") {
                title = "期初" + title;
            }
            return title;
        }
        public override void Initialize()
        {
            base.Initialize();
            //初始化界面相关数据
            if (pageParams == null) {//new
                // No page parameters means a fresh bill.
                Context["Bill"] = this.PublicAppService.NewBill(BillType.PREPAY_VCHTYPE);
            } else {
                // A positive BillNumberId loads a saved bill. Zero or a negative id falls to the
                // unsaved branch and gets a new bill, as in the null case.
                if (pageParams.BillNumberId>0) {
                    //load
                    PreSettlePayBillOutput bill = LoadBill(pageParams.BillNumberId);
                    Context["Bill"] = bill;
                    // This must run before the Context switches below, since ShowAPTotal, IsIni
                    // and Import read _IsIni. For example, a saved ini bill opened from a URL
                    // without ini=1 still hides the totals.
                    PublicAppService._IsIni = bill.IsIni;
                } else {
                    //unsave
                    Context["Bill"] = this.PublicAppService.NewBill(BillTypes);
                }
            }     
            // IsShow of 1 selects MyFlexBlock and sets isshow false; null page params or any other
            // value gives MyFlexBlock2 with isshow true.
            if (pageParams != null && pageParams.IsShow== 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
             }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }             
            Context["title"] = getTitle();
            Context["GridReadOnly"] = false;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;           
            // The employee can be changed only when the config allows editing the bill employee
            // and the user is not an admin.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !(UserInfoSetting.IsAdmin);
            Context["Currencies"] = GetAccountCurrency();
            //是否T9版本
            Context["IsT9Version"] = TelriDor.Web.Core.VersionInfo.IsS9Version();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            //期初不显示付款合计
            Context["ShowAPTotal"] = !PublicAppService._IsIni && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL;
            // Sent to the page as 1 or 0 rather than as a bool.
            this.Context["IsIni"] = PublicAppService._IsIni ? 1 : 0;
            //界面设计ID
            Context["configId"] = 175;
            Context["ntotalVisible"] = true;
            //是否显示表体行备注按钮
            Context["ShowGridComment"] = true;
            //是否显示单据审核过程
            Context["ShowAuditBillProcess"] = false;
            //是否显示套打排序按钮
            Context["ShowPrintOrder"] = true;
            //是否显示外部往来单位
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;
            Context["LimitSetting_PASS"] = true;
            Context["LIMIT_BILL_UPLOADFILES"] = TelriDor.Web.Config.LimitSetting.LIMIT_BILL_UPLOADFILES;
            //是否显示引入功能--期初
            Context["Import"] = this.PublicAppService._IsIni && LimitSetting.LIMIT_INI_BILL_IMPORT;
        }
        #region ajax支持
        public IHashObject GetIniSflag(int SID)
        {
            IHashObject result = null;
            // Not a WebMethod. It opens its own context and disposes it through using, and binds
            // SID as a parameter instead of placing it in the SQL text. It returns the Value
            // column of the first row with ConfigNo '1' for that SID.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParam = new SqlDbParameters();
                dbParam.Add("@SID", SID);
                result = dbContext.SelectFirstRow("SELECT Value FROM Sys_SType_UserConfig WHERE  ConfigNo = '1' AND SID = @SID ", dbParam);
            }
            return result;
        }
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Passes the posted header to NewBill together with BillTypes and returns the header
            // NewBill builds.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return this.PublicAppService.GetAccountCurrency();
        }
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return this.PublicAppService.GetAtypeInfo(sid, billType);
        }
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Forwards to GetBtypeNArapInfo; the service method has a different name, but the four
            // ids pass through unchanged.
            return this.PublicAppService.GetBtypeNArapInfo(bid, sid, cid, billType);
        }
        [WebMethod]
        public String GetBillCode(BillCodeDto bill)
        {
            return this.PublicAppService.GetBillCode(bill);
        }
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        /// <summary>
        /// 获取往来单位信息
        /// </summary>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return this.PublicAppService.GetBtypeInfo(bid);
        }
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return this.PublicAppService.GetEmployeeInfo(eid);
        }
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return this.PublicAppService.GetBillHearderDiyData(billtype);
        }
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }
        [WebMethod]
        public MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs)
        {
            return PreSettlePayBillAppService.LoadOrder(orderIDs);
        }
        /// <summary>
        ///是否需要提示
        /// </summary>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // A draft value of 1 maps to flag 0, and every other value, including 0, maps to 1, so
            // the service receives the inverse of a 0/1 draft value.
            int flag = 0;
            if (draft == 1)
            {
                flag = 0;
            }
            else
            {
                flag = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, flag);
        }
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        [WebMethod]
        public PreSettlePayBillOutput LoadBill(long billnumberId)
        {
            // Initialize also calls this to fill Context["Bill"] when a positive BillNumberId is
            // given.
            return this.PreSettlePayBillAppService.LoadBill(billnumberId);
        }
        /// <summary>
        ///审核单据
        /// </summary>
        [WebMethod]
        public TelriDor.Web.Core.Billings.BillResultOutput Auditing(PreSettlePayBillInput PreSettlePayBill)
        {
            return PreSettlePayBillAppService.Auditing(PreSettlePayBill);
        }
        /// <summary>
        ///保存单据
        /// </summary>
        [WebMethod]
        [MethodAuthority(PreSettlePayBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.保存草稿)]
        public TelriDor.Web.Core.Billings.BillResultOutput Save(PreSettlePayBillInput PreSettlePayBill)
        {
            // MethodAuthority ties this method to SaveDraft, which the class's limit validator
            // resolves to the modify or the new-bill limit, depending on whether the bill already
            // has an id.
            try
            {
                return PreSettlePayBillAppService.Save(PreSettlePayBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // Validation failures are not thrown to the caller. The errors of every failed
                // object are flattened into one list and returned as a BillResultOutput.
                return TelriDor.Web.Core.Billings.Validation.ValidationExtension.AsResult(ex.Objects.SelectMany(i => i.Errors).ToList());
            }
        }
        /// <summary>
        ///过账单据
        /// </summary>
        [WebMethod]
        [MethodAuthority(PreSettlePayBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public TelriDor.Web.Core.Billings.BillResultOutput Pass(PreSettlePayBillInput PreSettlePayBill)
        {
            try
            {
                // Handles validation the same way as Save, but under the Pass power item.
                return PreSettlePayBillAppService.Pass(PreSettlePayBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                return TelriDor.Web.Core.Billings.Validation.ValidationExtension.AsResult(ex.Objects.SelectMany(i => i.Errors).ToList());
            }
        }
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(PreSettlePayBillInput PreSettlePayBill)
        {
            RevokeAuditParams _params = new RevokeAuditParams();
            _params.BillnumberID = PreSettlePayBill.BillNumberId;
            _params.BillType = PreSettlePayBill.BillType;
            // The operator id comes from the session, not from the posted bill; only the bill id
            // and type are taken from the client.
            _params.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(_params);
        }
        /// <summary>
        /// 判断是否已经审核
        /// </summary>
        [WebMethod]
        public bool IsContainAudit(PreSettlePayBillInput PreSettlePayBill)
        {
            RevokeAuditParams _params = new RevokeAuditParams();
            _params.BillnumberID = PreSettlePayBill.BillNumberId;
            _params.BillType = PreSettlePayBill.BillType;
            // Only the id and type are set here; unlike RevokeAuditBill, no EID is supplied.
            return Resolve<IBillAuditingProvider>().IsContainAudit(_params);
        }
        /// <summary>
        /// 获取单据默认信息（单据默认仓店部门等信息）
        /// </summary>
        [WebMethod]
        public BillHeaderDto GetNewBillData(Galbenia.Web.Script.HashObject param)
        {
            // The client's IsIni, default false, overwrites the service flag before NewBill, and
            // the flag stays set on PublicAppService after this call.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }
        /// <summary>
        /// 获取当前单据的上一张或者下一张单据标识
        /// flag:1 上一张单据  0 下一张单据
        /// </summary>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            // The key is read as "falg" with a default of 1, so a request without it asks for the
            // previous bill; billNumberID defaults to -1.
            int flag = param.GetValue<int>("falg", 1);
            bool bIsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, flag, bIsIni);
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Calls SelectorUtilsService directly instead of either injected service.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion
    }
}
