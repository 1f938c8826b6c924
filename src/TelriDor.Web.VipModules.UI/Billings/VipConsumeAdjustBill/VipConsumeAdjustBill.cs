/*
 * Serves the VIP consumption-adjustment slip page. Initialize turns the page parameters into view
 * and edit flags and loads the slip header through GetVipAdjustData. The web methods let the
 * client read card details, fetch bill codes and save. GetVipAdjustData serves both Initialize and
 * client refreshes, and for a new slip it fills in the date, the employee and a freshly generated
 * bill code. Save hands the input to the application service bound to this bill type in the
 * constructor, and turns validation failures into a result instead of an exception.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Configuration;
using TelriDor.Web.Models;
using TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill;
using TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill.Dtos;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using System.Globalization;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.VipModules.UI.Billings.VipConsumeAdjustBill
{
    /// <summary>
    /// Login is required, and page access is checked by VipConsumeAdjustBillLimitValidator against
    /// the SaveDraft power item.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(VipConsumeAdjustBillLimitValidator), VipConsumeAdjustBillPagePowerItem.SaveDraft)]
    public class VipConsumeAdjustBill : BillBaseController<VipConsumeAdjustBillPageParams>, IBillPages
    {
        public BillType BillTypes { get { return BillType.VIP_XFTZ_VCHTYPE; } }

        /// <summary>
        /// Shared IoC container; ReadVipCardInfo resolves the concrete PublicAppService from it on
        /// each call.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;

        public IVipConsumeAdjustBillAppService VipConsumeAdjustBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        /// <summary>
        /// Resolved from the same interface as PublicAppService; bill-code generation goes through
        /// this one.
        /// </summary>
        public IPublicAppService GoodsPublicAppService { get; }

        public VipConsumeAdjustBill()
        {
            VipConsumeAdjustBillAppService = Resolve<IVipConsumeAdjustBillAppService>();
            // Binds the service to this bill type right after resolving it, so Save works against
            // consumption-adjustment slips.
            VipConsumeAdjustBillAppService.Bind(BillTypes, null);

            PublicAppService = Resolve<IPublicAppService>();
            GoodsPublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // A NId of 0 falls back to BillNumberId; e.g. NId 0 with BillNumberId 42 loads slip
            // 42, while 0 from both makes GetVipAdjustData build a new slip. NType defaults to 1,
            // so Billtype is used only when NType is passed as 0.
            var nid = pageParams.NId == 0 ? this.pageParams.BillNumberId : pageParams.NId;
            var ntype = pageParams.NType == 0 ? (int)this.pageParams.Billtype : pageParams.NType;
            var view = this.pageParams.View ?? "";

            // View mode is "v" in any case because of ToLower, and a null View counts as edit
            // mode.
            Context["view"] = view.ToLower() == "v";
            Context["showprint"] = view.ToLower() == "v";
            Context["showok"] = view.ToLower() != "v";
            // The employee field is read-only in view mode, and also in edit mode unless employee
            // editing is enabled or the user is an admin.
            Context["viewe"] = view.ToLower() == "v" || !(UserConfigSetting.BillEditEmployee || UserInfoSetting.IsAdmin);

            Context["XftzDataSource"] = GetVipAdjustData(nid, ntype.ToString());

            #region 添加3个色块控件是否显示  

            // Defaults are set first and overridden when a card reader is in use: viewing hides
            // the reader and locks the card field, while editing shows the reader and locks the
            // field only when VipCardDoNotInput is set.
            Context["IsUseCardReaderEquipment"] = UserConfigSetting.UseCardReaderEquipment;
            Context["vipcardview"] = Context["view"];
            Context["bvisible"] = UserConfigSetting.VipCardBlurSearch;
            if (UserConfigSetting.UseCardReaderEquipment)
            {
                if (view.ToLower() == "v")
                {
                    Context["IsUseCardReaderEquipment"] = false;
                    Context["vipcardview"] = true;
                }
                else
                {
                    Context["IsUseCardReaderEquipment"] = true;
                    Context["vipcardview"] = UserConfigSetting.VipCardDoNotInput;
                }
            }
            #endregion
        }

        [WebMethod]
        public string ReadVipCardInfo(string vipid)
        {
            IPublicAppService storemanger = Manger.Resolve<PublicAppService>();
            return storemanger.ReadVipCard(vipid, false);
        }

        [WebMethod]
        [MethodAuthority(VipConsumeAdjustBillPagePowerItem.SaveDraft)]
        public BillResultOutput Save(VipConsumeAdjustBillInput VipConsumeAdjustBill)
        {
            try
            {
                return VipConsumeAdjustBillAppService.Save(VipConsumeAdjustBill);
            }
            catch (ValidationException ex)
            {
                // Flattens every error of every failed object into one list and returns it as a
                // result, so the client receives validation failures as data; other exceptions
                // still propagate.
                return (from o in ex.Objects
                        from i in o.Errors
                        select i).ToList().AsResult();
            }
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return GoodsPublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public VipCardInfoDto getvipname(string vipno)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlpar = new SqlDbParameters();
                sqlpar.Add("@vipno", vipno);
                // endCent is the card's BeginCent plus totalCent, e.g. 100 and 50 give 150; the
                // card code goes in as a parameter.
                var arr = db.Query<VipCardInfoDto>("select b.Name as name,(b.BeginCent+b.totalCent) as endCent from Bas_VipCard b where b.VipCardCode=@vipno", sqlpar);
                // Returns the first matching card, or the default when no card has that code.
                return arr.FirstOrDefault();
            }
        }

        [WebMethod]
        public IHashObject GetVipAdjustData(long nid, string ntype, BillHeaderDto refreshparams = null)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                var sqlpar = new SqlDbParameters();
                sqlpar.Add("@cname", UserInfoSetting.UserName);
                sqlpar.Add("@nid", nid);
                sqlpar.Add("@ntype", ntype);

                // Header row for the slip; for a new slip the code below writes into it, starting
                // from an empty row when the procedure returns none.
                var storesole = db.SelectFirstRow("Web_GetVipAdjustData", sqlpar, null, null, CommandType.StoredProcedure);
                if (nid <= 0)
                {

                    storesole = storesole ?? new HashObject();
                    // The code request always uses today's date, whatever billdate is written into
                    // the header below.
                    var bill = new BillCodeDto();
                    /*更换经手人 和经手人 和日期*/
                    bill.BillDate = DateTime.Now.ToString("yyyy-MM-dd");//每一次进来都应该是当前系统日期的值
                    if (refreshparams != null)
                    {
                        if (UserConfigSetting.BillMemoryDate)
                        {
                            // With date memory on, non-admins who may not change the bill date get
                            // today's date; everyone else keeps the remembered date.
                            if (UserConfigSetting.AllowModBillDate != 1 && !UserInfoSetting.IsAdmin)
                            {
                                storesole["billdate"] = DateTime.Now.Date.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
                                //忽略缓存日期修改单据日用系统当前日期
                            }
                            else
                            {
                                storesole["billdate"] = refreshparams.BillDate;
                            }

                        }
                        if (UserConfigSetting.BillMemoryEtype)
                        {
                            // When employee editing is off, non-admins are reset to the session
                            // employee; otherwise the remembered one is kept.
                            if (!UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin)
                            {
                                storesole["eid"] = SessionManager.EID;
                                storesole["efullname"] = UserInfoSetting.UserName;
                            }
                            else
                            {
                                storesole["efullname"] = refreshparams.EFullName;
                                storesole["eid"] = refreshparams.EID;
                            }

                        }
                    }

                    //根据日期来获取单号

                    bill.BillType = BillTypes;
                    bill.SID = UserInfoSetting.SID;
                    // Every new slip gets a fresh code, requested with BillnumberId -1 and stored
                    // under billcode.
                    bill.BillnumberId = -1;
                    storesole["billcode"] = GoodsPublicAppService.GetBillCode(bill);

                }
                return storesole;

            }
        }


    }
}
