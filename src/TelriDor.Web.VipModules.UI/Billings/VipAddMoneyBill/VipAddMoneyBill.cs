/*
 * Serves the member top-up bill page: Initialize chooses which bill to show and fills the page
 * Context, and the web methods let the page load, save, pass, revoke and step through bills. Most
 * of the work goes to the bill app service, which the constructor binds to one fixed bill type,
 * and to the shared public app service. GetCzData supplies the current operator's default employee
 * and department. Those defaults are applied when Initialize builds a new header and again when
 * RefreshUIAfterSave does. Opening the page with a card code instead builds a prefilled row
 * directly in SQL through vipcardname.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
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
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using Galbenia.Web.Utils;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.VipModules.UI.Billings.VipAddMoneyBill
{
    /// <summary>
    /// 会员充值单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(VipAddMoneyBillLimitValidator), VipAddMoneyBillPagePowerItem.SeePage)]
    public class VipAddMoneyBill : BillBaseController<VipAddMoneyBillPageParams>, IBillPages
    {
        public VipAddMoneyBill()
        {
            // Bind is called right after resolving, so the service is tied to BillTypes before any
            // web method on this page reaches it.
            VipAddMoneyBillAppService = Resolve<IVipAddMoneyBillAppService>();
            VipAddMoneyBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Stays 0 except on the card-code branch; it is published to the page as
            // isspecialrecharge at the end.
            int IsSpecialRecharge = 0;
            // The branches are checked in order: no params gives a new bill, a card code comes
            // before a bill id, and a bill id above zero loads a saved bill. Anything else, such
            // as BillNumberId 0 with no card code, also gives a new bill.
            if (pageParams == null)
            {
                var czData = GetCzData();
                // Builds an empty header for this bill type; the operator's defaults, if a row
                // exists for them, then replace the employee and department fields.
                var model = PublicAppService.NewBill(BillTypes);
                if (czData != null)
                {
                    model.EID = czData.GetValue<int>("eid");
                    model.DID = czData.GetValue<int>("did");
                    model.EFullName = czData.GetValue<string>("efullname", "");
                    model.DFullName = czData.GetValue<string>("dfullname", "");
                }
                Context["Bill"] = model;
            } 
            else if (pageParams.BillVipName.IsNotNullOrEmpty())
            {
                // Context["Bill"] holds a DataTable here, unlike the other branches, which store a
                // header object or a loaded output.
                Context["Bill"] = vipcardname(pageParams.BillVipName);
                IsSpecialRecharge = 1;
            }
            else if (pageParams.BillNumberId > 0)
            {
                long refreshBillId = pageParams.BillNumberId;
                Context["Bill"] = LoadBill(refreshBillId);
            }
            else
            {
                var czData = GetCzData();
                var model = PublicAppService.NewBill(BillTypes);
                if (czData != null)
                {
                    model.EID = czData.GetValue<int>("eid");
                    model.DID = czData.GetValue<int>("did");
                    model.EFullName = czData.GetValue<string>("efullname", "");
                    model.DFullName = czData.GetValue<string>("dfullname", "");
                }
                Context["Bill"] = model;
            }
            //是否打开
            if (pageParams != null && pageParams.IsShow == 1)
            {
                Context["isshow"] = false;
            }
            else
            {
                Context["isshow"] = true;
            }


            Context["isspecialrecharge"] = IsSpecialRecharge;


            Context["IsUseCardReaderEquipment"] = UserConfigSetting.UseCardReaderEquipment;
            Context["IfChangeEmployee"] = false;
            Context["IfNeedsDtype"] = true;


            Context["bvisible"] = UserConfigSetting.VipCardBlurSearch;
            // Picks the label for the unit field from the third-party-pay setting.
            Context["bfullname"] = UserConfigSetting.UsedThirdPartyPay ? "结算单位" : "往来单位";

        }

        /// <summary>
        /// Reads the defaults configured for the logged-in operator: EID, SID and DID plus their
        /// full names. The LEFT JOINs keep the row even when a referenced employee, store or
        /// department is missing, in which case the name is null. Returns null when the operator
        /// has no row, and only the first row when there are several.
        /// </summary>
        private IHashObject GetCzData()
        {
            string czSql = @"SELECT   a.EID ,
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

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                p.Add("@userid", SessionManager.EID);
                var czDatas = dbContext.Select(czSql, p);
                if (czDatas.Count == 0)
                {
                    return null;
                }
                return czDatas[0];
            }

        }

        /// <summary>
        /// 充值单
        /// </summary>
        public BillType BillTypes
        {
            // Fixed bill type used for binding, new headers, bill codes and previous/next
            // navigation.
            get { return BillType.QP_VIP_CZMONEY_VCHTYPE; }
        }


        /// <summary>
        /// 会员充值单提供服务
        /// </summary>
        public IVipAddMoneyBillAppService VipAddMoneyBillAppService { get; }

        /// <summary>
        /// 机构和年月日服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Container used only by ReadVipCard; the constructor resolves through Resolve instead.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;

        /// <summary>
        /// Builds a one-row table for a new top-up on the card whose VipCardCode equals vipname. A
        /// fresh bill code is drawn first and returned as billcode, and billnumberid is -1. The
        /// table is empty when no card matches.
        /// </summary>
        public DataTable vipcardname(string vipname)
        {
            // A bill id of -1 and today's date ask for a code for a bill that has not been saved,
            // in the user's store.
            string dannum = GetBillCode(new BillCodeDto() { BillnumberId = -1, BillType = BillTypes, BillDate = DateTime.Now.ToString("yyyy-MM-dd"),SID = UserInfoSetting.SID});

            // The operator's config for this store fills the variables first; because of the INNER
            // JOINs, a config whose employee or department is missing leaves them null. Each CASE
            // then falls back to the card's employee and that employee's department. Example: no
            // config row gives @eid null, ISNULL makes it 0, so eid = e.EID. Currency id, name and
            // rate come from the non-deleted ac_currency row with the highest sysrow.
            string sql = @"DECLARE @eid int , @did INT, @efullname varchar(500),@dfullname varchar(500)

                 SELECT @eid=v.eid,@did=v.did,@efullname=e.FullName,@dfullname=d.FullName FROM Bas_VipConfiscateConfig v INNER JOIN dbo.Bas_Employee e ON e.EID = v.EID INNER JOIN dbo.Bas_Department d ON d.DID = v.DID  WHERE v.sid=@sid AND v.OperatorID=@OperatorID
                select -1 as 'billnumberid',b.ID as 'vipid',b.ID as 'tvipid',b.CreateDate as 'billdate',@dannum as 'billcode',b.VipCardCode,b.VipCardCode as tcardno,b.Name,'开启' as 'state',b.IniChargeMoney as 'vipczmoney', b.BalanceChargeMoney as 'vipczhmoney',t.BID as 'bid',CASE  ISNULL(@eid,0)  WHEN 0 THEN   e.EID ELSE @eid END AS 'eid',t.FullName as 'bfullname',
CASE WHEN  ISNULL(@did,0) = 0 THEN d.DID ELSE @did END AS 'did',
CASE WHEN  ISNULL(@dfullname,'')='' THEN d.fullname ELSE @dfullname END AS 'dfullname',
CASE WHEN  ISNULL(@efullname,'')='' THEN e.FullName ELSE @efullname END AS 'efullname',b.EndDate,b.SID,(select top 1 CID from ac_currency WHERE Deleted = 0 order by sysrow desc) as 'cid',(select top 1 fullname from ac_currency WHERE Deleted = 0 order by sysrow desc) as 'fullname',(select top 1 rate from ac_currency WHERE Deleted = 0 order by sysrow desc) as 'rate',(select top 1 fullname from Bas_Employee where eid=@OperatorID) as makername from Bas_VipCard b left join Bas_BType t on b.BID = t.BID join Bas_Employee e on b.EID = e.EID  LEFT JOIN dbo.Bas_Department d ON d.DID = e.DID  where b.VipCardCode = @vipname";


            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                p.Add("@sid", UserInfoSetting.SID);
                p.Add("@OperatorID", SessionManager.EID);
                p.Add("@vipname", vipname);
                p.Add("@dannum", dannum);
                return dbContext.QueryDataTable(sql, p);
            }

        }

        /// <summary>
        /// 读取单据提供给页面使用
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public VipAddMoneyBillOutput LoadBill(long billNumberID)
        {
            // Returns the saved bill for the given id; Initialize also calls this directly for its
            // bill-id branch.
            return VipAddMoneyBillAppService.LoadBill(billNumberID);
        }

        /// <summary>
        /// 机构对应的年月日
        /// </summary>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }

        /// <summary>
        ///  获取员工信息 
        /// </summary>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(VipAddMoneyBillInput VipAddMoneyBill)
        {
            // Unlike Save and Pass, a ValidationException here is not turned into a result and
            // propagates to the caller.
            return VipAddMoneyBillAppService.Auditing(VipAddMoneyBill);
        }

        /// <summary>
        /// 保存草稿单据
        /// </summary>
        /// <param name="VipAddMoneyBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(VipAddMoneyBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(VipAddMoneyBillInput VipAddMoneyBill)
        {
            try
            {
                return VipAddMoneyBillAppService.Save(VipAddMoneyBill);
            }
            catch (ValidationException ex)
            {
                // Flattens the errors of every failed object into one list, so the page gets a
                // result instead of an exception. Exceptions of any other type still propagate.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }

        }

        /// <summary>
        /// 保存并审核单据
        /// </summary>
        /// <param name="VipAddMoneyBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(VipAddMoneyBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(VipAddMoneyBillInput VipAddMoneyBill)
        {
            try
            {
                return VipAddMoneyBillAppService.Pass(VipAddMoneyBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 反审核作废草稿
        /// </summary>
        /// <param name="VipAddMoneyBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Delete)]
        public ResultOutput RevokeAuditBill(VipAddMoneyBillInput VipAddMoneyBill)
        {
            // The operator is taken from the session, not from the input, so the revoke is always
            // recorded against the logged-in user.
            var saveparams = new RevokeAuditParams();
            saveparams.BillnumberID = VipAddMoneyBill.BillNumberId;
            saveparams.BillType = VipAddMoneyBill.BillType;
            saveparams.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(saveparams);
        }

        /// <summary>
        /// 是否有审核
        /// </summary>
        /// <param name="VipAddMoneyBill"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(VipAddMoneyBillInput VipAddMoneyBill)
        {
            // Same parameters as RevokeAuditBill but without an operator, since this only asks
            // whether an audit exists.
            var saveparams = new RevokeAuditParams();
            saveparams.BillnumberID = VipAddMoneyBill.BillNumberId;
            saveparams.BillType = VipAddMoneyBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(saveparams);
        }

        /// <summary>
        /// 根据卡号取得会员余额
        /// </summary>
        /// <param name="vipcardno"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetVipCardInfo(string vipcardno, string endDate, int sid)
        {
            var dhashData = new SqlDbParameters();
            dhashData.Add("@vipcardcode", vipcardno);
            // @iscz = 1 is passed on every call from this top-up page.
            dhashData.Add("@iscz", 1);
            dhashData.Add("@enddate", endDate);
            dhashData.Add("@sid", sid);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Runs the stored procedure and keeps only its first row.
                var data = dbContext.SelectFirstRow("Web_VipCardQueryOne", dhashData, commandType: System.Data.CommandType.StoredProcedure);
                if (data == null)
                {
                    // An empty HashObject is returned instead of null, so the page always receives
                    // an object even when the card is not found.
                    data = new HashObject();
                }
                return data;
            }
        }

        #region 公共 Ajax方法



        /// <summary>
        /// 保存后刷新UI
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Starts from the header sent by the page, then reapplies the operator defaults, the
            // same way Initialize does for new bills.
            var bill = PublicAppService.NewBill(BillTypes, refreshparams);
            var czData = GetCzData();
            if (czData != null)
            {
                bill.EID = czData.GetValue<int>("eid");
                bill.DID = czData.GetValue<int>("did");
                bill.EFullName = czData.GetValue<string>("efullname", "");
                bill.DFullName = czData.GetValue<string>("dfullname", "");
            }
            return bill;
        }


        /// <summary>
        /// 获取多账户
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <param name="vipid"></param>
        /// <returns></returns>
        [WebMethod]
        public string ReadVipCard(string vipid)
        {
            // Resolves the concrete PublicAppService from the container rather than using the
            // interface property, because ReadVipCard is called on that type.
            PublicAppService pus = Manger.Resolve<PublicAppService>();
            
            //卡余额
            return pus.ReadVipCard(vipid,true);
        }

        /// <summary>
        /// 获得结算账户
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

       

        /// <summary>
        /// 自动拼接账户名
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
        /// Returns a bill number for the given type, date and store; vipcardname uses it with bill
        /// id -1 for an unsaved bill.
        /// </summary>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 提示打印是否必选
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="draft">1草稿0其他</param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Inverts the draft flag before passing it on: draft 1 sends 0, and any other value,
            // such as 0 or 2, sends 1.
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
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The IsIni flag (default false) is assigned on the shared service before NewBill is
            // called, so it is already set when the header is built.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            var billHeaderInfo = PublicAppService.NewBill(BillTypes);
            return billHeaderInfo;
        }

        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to bill id -1, falg 1 and IsIni false; these values go
            // unchanged to the service together with this page's bill type.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            var lstBillNumber = PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
            return lstBillNumber;
        }

        #endregion
    }
}
