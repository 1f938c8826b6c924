/*
 * Backs the web page for the WLCancelAfterVerification bill. Initialize puts either a saved bill
 * or a new blank one into Context, together with the flags the page template reads. The
 * [WebMethod] members answer the page's script calls, and almost all of them pass straight through
 * to one of two services resolved in the constructor. IChargeOffBillAppService loads, saves,
 * audits and passes this bill, and IPublicAppService serves the lookups shared by bill pages. Save
 * and Pass turn a ValidationException into an error result, while the other methods let exceptions
 * reach the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using Galbenia;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill.Dtos;
using TelriDor.Web.Logger;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;



namespace TelriDor.Web.CoreModules.UI.Arap.ChargeOffBill
{
    /// <summary>
    /// Callers must be logged in, and ChargeOffBillLimitValidator checks page access against the
    /// SeePage power item.
    /// </summary>
    [NeedLogin]
    [AuthorityProviderAttribute(typeof(ChargeOffBillLimitValidator),ChargeOffBillPagePowerItem.SeePage)]
    public class ChargeOffBill : BillBaseController<ChargeOffBillPageParams>, IBillPages
    {
        #region 单据属性
        #region 单据类型 -必须属性
        /// <summary>
        /// 表头单据类型 -必须属性
        /// </summary>
        public BillType BillTypes
        {
            // NewBill, RefreshUIAfterSave and GetLastOrNextBillInfo all take their bill type from
            // this fixed value, whereas IsPrintTipRequired and GetBillHearderDiyData use the bill
            // type the page sends.
            get { return BillType.WLCancelAfterVerification; }
        }
        #endregion 单据类型 -必须属性

        
         #region 注入应用层服务


         /// <summary>
         /// Both services are resolved once in the constructor and cannot be replaced afterwards,
         /// so every web method call on one page instance uses the same service objects.
         /// </summary>
         public IChargeOffBillAppService ChargeOffBillAppService { get; }



 		/// <summary>
		/// 公共应用服务
		/// </summary>
		public IPublicAppService PublicAppService { get; }

        #endregion 注入应用层服务
        #endregion 单据属性
        #region 构造函数
        public ChargeOffBill()
		{

             ChargeOffBillAppService = Resolve<IChargeOffBillAppService>();
             PublicAppService=Resolve<IPublicAppService>();
			 
		}		
        #endregion 构造函数

        #region 初始化功能
        public override void Initialize()
        {
            base.Initialize();
            #region 根据单据编号判断界面加载数据
            // A positive BillNumberId opens that saved bill, and zero or a negative id gives a new
            // blank bill of this page's type instead.
            if (pageParams.BillNumberId > 0)
            {
                long BillNumberId = pageParams.BillNumberId;
                var model = LoadBill(BillNumberId);
                Context["Bill"] = model;
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.WLCancelAfterVerification);
            }
            #endregion
            #region 是否显示从分析或者业务单据跳转 0不显示，1显示
            // The isshow flag is the inverse of IsShow: a value of 1 gives the MyDoubleGrid layout
            // with isshow false, and any other value, including 0, gives MyFlexBlock2 with isshow
            // true.
            if (pageParams.IsShow == 1)
            {
                Context["style"] = "MyDoubleGrid";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            #endregion
            #region 界面是否需要显示的
            Context["GridReadOnly"] = false;                        //明细表是否可编辑，false可以编辑，true不可以编辑
            Context["RedWordColor"] = string.Empty;                //页面上显示的红字颜色
            Context["RedWord"] = string.Empty;                     //页面上显示的红字
            Context["IsPass"] = false;                             //是否显示审核按钮吧
            // The header's handler can be changed only when the user config allows employee
            // editing and the user is not an admin.
            Context["IfChangeEmployee"] = (UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin);    //表头的经手人是否可录
            #endregion
            #region 需要显示的参数
            // The currency list is fetched directly here so it reaches the page with its first
            // load, and the same list can also be fetched later through the GetAccountCurrency web
            // method.
            Context["Currencies"] = GetAccountCurrency();               //币别
            Context["StartDate"] = DateTime.Now;             //开始日期
            Context["EndDate"] = DateTime.Now;               //结束日期
            Context["NoBillCode"] = false;                             //单据编号是否可以自动生成如果可以为true则不可以编辑
            #endregion
            #region 单据类型参数
            
            // The charge-off types reach the page as one comma-separated string of code=label
            // pairs, with codes 0 to 5.
            Context["ChargeOffTypes"]="0=应收冲应付,1=预收冲预付,2=应收转应收,3=应付转应付,4=预收转应付,5=预付转应收";
            
            Context["IfNeedsDtype"] = false;       //单据类型分类是否编辑，需要数据库设置参数：214
            Context["billiscustom"] = false; //是否显示表2备注,需要数据库设置参数：215
            #endregion
            #region 打印参数
            Context["IsT9Version"] = VersionInfo.IsS9Version(); //T9版本下按新单震注
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;        //是否使用外币开启
            #endregion
            #region 上传附件参数 暂不实现附件功能
            Context["ShowBillUpFile"] = false;        //是否显示单据上传附件按钮  需要数据库设置参数：26
            Context["ShowBillCustom"] = false;       //单据上传附件路径  需要数据库设置参数：27
            Context["configId"] = 168;               //从s10表header的Ftableid得到
            #endregion

            #region 表体框合计参数

            Context["ntotalVisible"] = true; //默认true。ntotal框为总台数框，是否显示
            Context["totalVisible"] = true; //默认true。total框为总计框，是否显示
            Context["ShowGridComment"] = false; //表体是否显示批注

            #endregion 表体框合计参数
            Context["BalanceProcess"] = false;    //是否进行余额审核，需要数据库设置参数：512

            Context["ShowAuditBillProcess"] = false;    //是否显示流程审核按钮，需要数据库设置参数：8422

            #region 打印次数显示
            Context["ShowPrintOrder"] = true;//打印次数
            #endregion
            #region 调查表参数            
            Context["QueryAtypeVisible"] = true;//隐藏调查表，需要数据库设置参数：83
            #endregion
            #region 审核反审核验证按钮参数            
            Context["LoadAuditBill"] = true;//默认为单据加载后，验证非余额审核和总账是否审核
            #endregion

            #region 保存前验证参数             
            Context["VaildataSave"] = false;               
            #endregion
            #region 关闭功能按钮是否显示
            Context["CloseVisible"] = false;
            #endregion
            #region 附件是否可以上传
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            #endregion
        }
        #endregion

        #region 调用后台方法
        #region 刷新界面
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a fresh header from refreshparams with this page's fixed bill type and
            // returns it, so the page can start its next bill once a save is done.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }
        #endregion
        /// <summary>
        /// 在保存时需要检查是否打印提示
        /// 如有提示则先提示，点击确定后再进行保存处理
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype,int draft)
        {
            int _printState;
            // A draft value of 1 maps to print state 0, and any other value, including 0, maps to
            // 1. The service then decides from that state and the caller's billtype whether a
            // print prompt is due.
            if (draft == 1)
            {
                _printState = 0;//保存后打印
            }
            else
            {
                _printState = 1;//打印后保存
            }

            return PublicAppService.IsPrintTipRequired(billtype, _printState);
            
        }
        #region 获取账户币别
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
            
        }
        #endregion

        #region 获取账户信息
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);

        }
        #endregion

        #region 根据往来单位id获取往来单位预收、预付、应收、应付数据
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Calls the service's GetBtypeNArapInfo, passing all four arguments through unchanged.
            return PublicAppService.GetBtypeNArapInfo(bid, sid, cid, billType);
        }
        #endregion
        /// <summary>
        /// 获取单据编号
        /// </summary>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            string strName = PublicAppService.GetBillCode(bill);
            return strName;
        }

        #region 根据往来单位ID用户业务员信息
        /// <summary>
        /// 根据往来单位id，业务员id获取业务员信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            EmployeeDto emp = PublicAppService.GetBtypeEmployeeInfo(bid, eid);
            return emp;
        }
        #endregion
        /// <summary>
        /// 获取往来单位的信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        #region 根据用户ID获取经手人信息
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            EmployeeDto emp = PublicAppService.GetEmployeeInfo(eid);
            return emp;
        }
        #endregion

        #region 单据表头自定义字段获取
        /// <summary>
        /// 获取自定义下拉类型
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }
        #endregion
        /// <summary>
        /// 通用获取下拉数据 
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Returns object because the shape of the dropdown data depends on typeid and type,
            // and the service alone decides it.
            return PublicAppService.GetBaseData(typeid, type);
        }

        #region 指定账户
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {

          // Returns the accounts set against the given bill id, using the bill type the caller
          // sends rather than BillTypes.
          return PublicAppService.GetMultAtype(billNumberID, billtype);

        }


        #endregion
         #region 获取单据辅助信息

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
          return  PublicAppService.GetBillAssist(billAssist);
        }
        #endregion
        #region 加载单据

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billnumberId">单据编号Id</param>
        [WebMethod]
        public ChargeOffBillOutput LoadBill(long billnumberId)
        {
            // Initialize also calls this method, so the first page load and later reloads from
            // script get the same ChargeOffBillOutput shape.
            return ChargeOffBillAppService.LoadBill(billnumberId);
        }

        #endregion

        #region 审核

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="chargeOffBill">表头信息输入对象</param>
        [WebMethod]
        public BillResultOutput Auditing(ChargeOffBillInput chargeOffBill)
        {
            // The service is reached through its IBillAuditingAppService interface. Unlike Save
            // and Pass, this method catches no ValidationException, so one raised here goes to the
            // caller.
            return (ChargeOffBillAppService as IBillAuditingAppService<ChargeOffBillInput>).Auditing(chargeOffBill);
        }
        #endregion

        #region 保存草稿

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="ChargeOffBill">表头信息输入对象</param>
        [WebMethod]
        [MethodAuthority(ChargeOffBillPagePowerItem.SaveDraft, null)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(ChargeOffBillInput ChargeOffBill)
        {
            try
            {
                // The SaveDraft power item guards this call, it is logged as a Modify operation,
                // and the work goes through the service's ISaveBillCoreAppProvider interface.
                return (ChargeOffBillAppService as ISaveBillCoreAppProvider<ChargeOffBillInput>).Save(ChargeOffBill);
            }
            catch (ValidationException ex)
            {
                // Collects every error from every object in the exception into one list and
                // returns it as an ordinary result, so the page gets all validation messages
                // together rather than a failure.
                var result = ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
                return result;
            }

        }

        #endregion

        #region 审核
		/// <summary>
		/// 审核
		/// </summary>
		/// <param name="ChargeOffBill"></param>
		/// <returns></returns>
		[WebMethod]
        [MethodAuthority(ChargeOffBillPagePowerItem.Pass, null)]
        [BillOperationLog(BillOperationType.Pass)]
		
		public BillResultOutput Pass(ChargeOffBillInput ChargeOffBill)
		{
            try
            {
                // Works like Save, but it is guarded by the Pass power item, logged as a Pass
                // operation, and handled by the IPassBillCoreAppProvider interface.
                return (ChargeOffBillAppService as IPassBillCoreAppProvider<ChargeOffBillInput>).Pass(ChargeOffBill);
            }
            catch (ValidationException ex)
            {
                var result = ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
                return result;
            }
		}
		#endregion

		#region 反审

		/// <summary>
		/// 反审核
		/// </summary>
		/// <param name="ChargeOffBill"></param>
		[WebMethod]
		[BillOperationLog(BillOperationType.ReverseAudit)]
		public ResultOutput RevokeAuditBill(ChargeOffBillInput ChargeOffBill)
		{
			// Only the bill id, the bill type and the session's current EID go to the auditing
			// provider, which is resolved again on every call.
			RevokeAuditParams entity = new RevokeAuditParams();
			entity.BillnumberID = ChargeOffBill.BillNumberId;
			entity.BillType = ChargeOffBill.BillType;
			entity.EID = SessionManager.EID;
			return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(entity);
		}

		/// <summary>
		/// 验证是否被审核
		/// </summary>
		/// <param name="ChargeOffBill"></param>
		/// <returns></returns>
		[WebMethod]
		public bool IsContainAudit(ChargeOffBillInput ChargeOffBill)
		{
			// Sends the same id and type as a revoke but without the EID, and answers whether the
			// bill already holds an audit.
			RevokeAuditParams entity = new RevokeAuditParams();
			entity.BillnumberID = ChargeOffBill.BillNumberId;
			entity.BillType = ChargeOffBill.BillType;
			return this.Resolve<IBillAuditingProvider>().IsContainAudit(entity);
		}

		#endregion

		#region 导航条调用加载单据
		/// <summary>
		/// 获取新单据
		/// </summary>
		/// <param name="param">HashObject参数：IsIni -是否载入初始单据</param>
		/// <returns></returns>
		[WebMethod]
		public BillHeaderDto GetNewBillData(HashObject param)
		{
			// When the IsIni key is missing it counts as false. The value is written to the
			// service's _IsIni before NewBill runs, not passed as an argument, so the service
			// keeps it after this call.
			var IsIni = param.GetValue("IsIni", false);
			PublicAppService._IsIni = IsIni;
			return PublicAppService.NewBill(BillTypes);


		}

        /// <summary>
        /// 单据获取获取下一张或上一张或最后一张
        /// </summary>
        /// <param name="param">HashObject参数：billNumberID  ，falg -单据查询方向，   IsIni -是否含初始化单 </param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false, and this page's
            // fixed bill type is always used.
            var billNumberID = param.GetValue("billNumberID", -1L);
            var falg = param.GetValue("falg", 1);
            var IsIni = param.GetValue("IsIni", false);

            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);//falg 1是最后一张，2是第一张，3是下一张，4是上一张
        }
       

		#endregion
        #endregion
    }





}
