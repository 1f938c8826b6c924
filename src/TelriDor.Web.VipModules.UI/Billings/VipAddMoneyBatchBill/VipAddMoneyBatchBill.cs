/*
 * Serves the batch member stored-value top-up bill page. Initialize either loads a saved bill by
 * id or builds a new header, prefilled with the employee and department from the current
 * operator's row in Bas_VipConfiscateConfig, and then fills the view Context with display and
 * permission flags. Most browser-called web methods pass straight through to the bill-specific app
 * service or to the shared public service. GetCzData and GetVipCardInfo query the database
 * themselves. Save and Pass return validation failures as a result object instead of throwing.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using MultipleAccount = TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.VipModules.UI.Billings.VipAddMoneyBatchBill
{
    /// <summary>
    /// NeedLogin plus the AuthorityProvider attribute send page access through
    /// VipAddMoneyBatchBillLimitValidator with the SeePage item, which checks the bill, load and
    /// view limits for this bill type.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(VipAddMoneyBatchBillLimitValidator), VipAddMoneyBatchBillPagePowerItem.SeePage)]
    public class VipAddMoneyBatchBill : BillBaseController<VipAddMoneyBatchBillPageParams>, IBillPages
    {
        /// <summary>
        /// This fixed bill type binds the app service, creates new headers and finds neighbouring
        /// bills, so changing it changes every one of those calls.
        /// </summary>
        public BillType BillTypes => BillType.QP_VIP_PLADDMONEY_VCHTYPE;
        /// <summary>
        /// 批量会员储值充值参数设置管理
        /// </summary>
        public IVipAddMoneyBatchBillAppService VipAddMoneyBatchBillAppService { get; }


        /// <summary>
        /// 调用帐单通用服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        /// <summary>
        /// 调用帐单商品相关服务
        /// </summary>
        public IPublicAppService GoodsPublicAppService { get; }

        public VipAddMoneyBatchBill()
        {
            VipAddMoneyBatchBillAppService = Resolve<IVipAddMoneyBatchBillAppService>();
            // The app service is bound to this page's bill type right after it is resolved, before
            // any web method can reach it.
            VipAddMoneyBatchBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
            // Resolved a second time from the same interface; account info, bill code,
            // multi-account, print-tip and assist calls go through this property.
            GoodsPublicAppService = Resolve<IPublicAppService>();
        }
        
        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize()
        {
            // The check runs before base.Initialize, so with card-reader management enabled the
            // page fails at once unless it was opened for travel cards.
            if (UserConfigSetting.UseCardReaderEquipment && !this.pageParams.IsTravel)
            {
                throw new MessageException("已启用读卡器设备管理，不能使用会员批量储值充值单!");
            }
            base.Initialize();

            // A positive BillNumberId opens a saved bill through LoadBill; zero or less starts a
            // new one.
            if (this.pageParams.BillNumberId > 0)
            {
                long billNumberID = this.pageParams.BillNumberId;
                Context["Bill"] = LoadBill(billNumberID);
            }
            else
            {
                var czdata = GetCzData();

                BillHeaderDto newBill = PublicAppService.NewBill(BillTypes);
                // When the operator has a config row, its employee and department ids and names
                // replace the new header's defaults; with no row the defaults stay.
                if (czdata != null)
                {
                    newBill.EID = czdata.GetValue("eid", 0);
                    newBill.DID = czdata.GetValue("did", 0);
                    newBill.EFullName = czdata.GetValue("efullname", "");
                    newBill.DFullName = czdata.GetValue("dfullname", "");
                }



                // User-defined header fields are filled into newBill after the operator defaults
                // are applied, with null passed as the second argument.
                PublicAppService.NewBillGetHeaderUserDefine(BillTypes, null, newBill);
                Context["Bill"] = newBill;
            }

            // IsShow equal to 1 picks the MyFlexBlock style and sets isshow false; any other value
            // picks MyFlexBlock2 and sets it true.
            if (this.pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }

            Context["CloseVisible"] = false;
            Context["GridReadOnly"] = false;
            Context["IfChangeEmployee"] = false;
            Context["QueryAtypeVisible"] = true;

            Context["RedWord"] = "";
            Context["RedWordColor"] = "";
            Context["ShowAuditBillProcess"] = false;
            Context["ShowBillIsCustom"] = true;
            Context["ShowPrintOrder"] = true;

            // The export and print limits go to the view so those actions follow the operator's
            // rights.
            Context["isExport"] = LimitSetting.LIMIT_VIPCZ_BATCH_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_VIPCZ_BATCH_PRINT;

            // The partner label switches to the settlement-unit wording when third-party pay is
            // enabled.
            Context["bfullname"] = UserConfigSetting.UsedThirdPartyPay ? "结算单位" : "往来单位";
            //是否模糊查询
            Context["bvisible"] = UserConfigSetting.VipCardBlurSearch;


        }
        /// <summary>
        /// 刷新页面
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a fresh header from the one just saved, then reapplies the operator's config
            // defaults exactly as Initialize does, so the next bill keeps the same employee and
            // department.
            var h = PublicAppService.NewBill(BillTypes, refreshparams);

            var czdata = GetCzData();

            if (czdata != null)
            {
                h.EID = czdata.GetValue("eid", 0);
                h.DID = czdata.GetValue("did", 0);
                h.EFullName = czdata.GetValue("efullname", "");
                h.DFullName = czdata.GetValue("dfullname", "");
            }

            return h;
        }

        /// <summary>
        /// 获取账户状态
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 获取帐单账户信息
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return GoodsPublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 获取帐单编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return GoodsPublicAppService.GetBillCode(bill);
        }
        /// <summary>
        /// 获取单据基础数据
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
        /// 获取多账户
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<MultipleAccount.ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return GoodsPublicAppService.GetMultAtype(billNumberID, billtype);
        }
        /// <summary>
        /// 是否需要打印提示
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // A draft value of 1 maps to type 0 and any other value to type 1; for example draft 0
            // sends type 1 to the service.
            int type = 0;
            if (draft == 1)
            {
                type = 0;
            }
            else
            {
                type = 1;
            }
            return GoodsPublicAppService.IsPrintTipRequired(billtype, type);
        }

        /// <summary>
        /// 获取帐单辅助信息
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return GoodsPublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// Reads the current operator's row, matching operatorid against the session EID, with
        /// employee, store and department names left-joined in. It returns the first row or null
        /// when none exists, and the connection is disposed when the using block ends.
        /// </summary>
        private IHashObject GetCzData()
        {
            string sql = @"SELECT   a.EID ,
                                    a.SID ,
                                    a.DID ,
                                    e.fullname AS efullname ,
                                    s.fullname AS sfullname ,
                                    d.fullname AS dfullname
                                    FROM    dbo.Bas_VipConfiscateConfig a
                                    LEFT JOIN dbo.Bas_Employee e ON a.EID = e.EID
                                    LEFT JOIN dbo.Bas_SType s ON a.SID = s.SID
                                    LEFT JOIN dbo.Bas_Department d ON a.DID = d.DID
                                    where operatorid=@userid";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@userid", SessionManager.EID);
                var czdata = dbContext.Select(sql, parameters);
                if (czdata.Count == 0)
                {
                    return null;
                }
                else
                {
                    return czdata[0];
                }
            }
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(VipAddMoneyBatchBillInput dto)
        {
            return VipAddMoneyBatchBillAppService.Auditing(dto);
        }
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="VipAddMoneyBatchBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(VipAddMoneyBatchBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.保存草稿)]
        public BillResultOutput Save(VipAddMoneyBatchBillInput VipAddMoneyBatchBill)
        {

            try
            {
                return VipAddMoneyBatchBillAppService.Save(VipAddMoneyBatchBill);

            }
            catch (ValidationException ex)
            {
                // Flattens the errors of every failed object into one list and returns it as the
                // result, so the client receives messages instead of an exception; other exception
                // types still propagate.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        /// <summary>
        /// 根据用户获取用户绑定部门卡部门员工是否可设置
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        /// <summary>
        ///  获取结算日和付款日期
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }
        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="VipAddMoneyBatchBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(VipAddMoneyBatchBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(VipAddMoneyBatchBillInput VipAddMoneyBatchBill)
        {
            try
            {
                return VipAddMoneyBatchBillAppService.Pass(VipAddMoneyBatchBill);
            }
            catch (ValidationException ex)
            {
                // Same conversion of validation failures as in Save.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        /// <summary>
        /// 退审帐单
        /// </summary>
        /// <param name="VipAddMoneyBatchBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(VipAddMoneyBatchBillInput VipAddMoneyBatchBill)
        {
            // The revoking operator comes from the session, not from the input.
            RevokeAuditParams model = new RevokeAuditParams
            {
                BillnumberID = VipAddMoneyBatchBill.BillNumberId,
                BillType = VipAddMoneyBatchBill.BillType,
                EID = SessionManager.EID,
            };
            return Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>()
                .RevokeAuditBill(model);
        }
        /// <summary>
        /// 是否包含审核
        /// </summary>
        /// <param name="VipAddMoneyBatchBill"></param>
        /// <returns></returns>

        [WebMethod]
        public bool IsContainAudit(VipAddMoneyBatchBillInput VipAddMoneyBatchBill)
        {
            // Unlike RevokeAuditBill, no operator id is set; only the bill id and bill type are
            // passed.
            RevokeAuditParams model = new RevokeAuditParams
            {
                BillnumberID = VipAddMoneyBatchBill.BillNumberId,
                BillType = VipAddMoneyBatchBill.BillType
            };
            return Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>()
                                    .IsContainAudit(model);
        }
        /// <summary>
        /// 获取会员批量储值充值单帐单数据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public VipAddMoneyBatchBillOutput LoadBill(long billnumberId)
        {
            // Initialize also calls this to fill Context["Bill"] when a bill id is given.
            return VipAddMoneyBatchBillAppService.LoadBill(billnumberId);
        }

        [WebMethod]
        public IHashObject GetVipCardInfo(string vipcardno, string endDate, int sid, string iscz)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@vipcardcode", vipcardno);
            parameters.Add("@iscz", 1);
            parameters.Add("@enddate", endDate);
            parameters.Add("@sid", sid);
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var iHash = dbContext.SelectFirstRow("Web_VipCardQueryOne", parameters, null, null, CommandType.StoredProcedure);
                if (iHash == null)
                {
                    iHash = new HashObject();
                }
                return iHash;
            }
        }

        /// <summary>
        /// 创建帐单数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Returns a default header without the operator prefill that Initialize and
            // RefreshUIAfterSave apply.
            return PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 获取上一张单据或下一张单据的billnumberid
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            long billNumberID = param.GetValue<long>("billNumberID", -1); //当前页面单据的id; <=0，则取最新的单据;
            int falg = param.GetValue<int>("falg", 1); //传入标志 1，上一张;传入标志 2 下一张;其它都为上一张;
            bool IsIni = param.GetValue<bool>("IsIni", false); //是否启用单据保存初始化设置(1代表启用,其它不启用)

            // With an empty param the defaults apply: billNumberID -1, falg 1 and IsIni false.
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }
    }

}
