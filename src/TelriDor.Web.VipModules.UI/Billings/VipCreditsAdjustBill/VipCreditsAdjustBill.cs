/*
 * Serves the VIP points-adjustment slip page along the same path as the consumption-adjustment
 * page. Initialize derives the view and edit flags, loads the header through GetVipAdjustData, and
 * publishes the card-reader and minimum-usable-amount settings. The web methods read cards, fetch
 * codes and save through the service bound to VIP_JFTZ_BILL. A new slip's code is requested with
 * the header's billdate rather than with today's date. GetOneDayBeginData and GetIniBillDate
 * derive a date from the accounting periods: the day before the configured period begins, or the
 * latest period end when that period has no row.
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
using TelriDor.Web.VipModules.Application.Billings.VipCreditsAdjustBill;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsAdjustBill.Dtos;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using System.Globalization;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.VipModules.UI.Billings.VipCreditsAdjustBill
{      
        /// <summary>
        /// Login is required, and page access is checked by VipCreditsAdjustBillLimitValidator
        /// against the SaveDraft power item.
        /// </summary>
        [NeedLogin]
        [AuthorityProvider(typeof(VipCreditsAdjustBillLimitValidator), VipCreditsAdjustBillPagePowerItem.SaveDraft)]
        public class VipCreditsAdjustBill : BillBaseController<VipCreditsAdjustBillPageParams>, IBillPages
        {
            public BillType BillTypes { get { return BillType.VIP_JFTZ_BILL; } }

            /// <summary>
            /// Shared IoC container that ReadVipCardInfo uses to resolve the concrete
            /// PublicAppService on each call.
            /// </summary>
            protected IIocManager Manger = IocManager.Instance;
            
            public IVipCreditsAdjustBillAppService VipCreditsAdjustBillAppService { get; }
            public IPublicAppService PublicAppService { get; }
            public IPublicAppService GoodsPublicAppService { get; }

            public VipCreditsAdjustBill()
            {
                VipCreditsAdjustBillAppService = Resolve<IVipCreditsAdjustBillAppService>();
                // Bound to the points-adjustment bill type straight after resolution, so Save
                // targets that type.
                VipCreditsAdjustBillAppService.Bind(BillTypes, null);

                PublicAppService = Resolve<IPublicAppService>();
                GoodsPublicAppService = Resolve<IPublicAppService>();
            }

            public override void Initialize()
            {
                base.Initialize();

                // A NId of 0 falls back to BillNumberId and a NType of 0 falls back to Billtype;
                // when both ids are 0, GetVipAdjustData builds a new slip.
                var nid = pageParams.NId == 0 ? this.pageParams.BillNumberId : pageParams.NId;
                var ntype = pageParams.NType == 0 ? (int)this.pageParams.Billtype : pageParams.NType;
                var view = this.pageParams.View ?? "";
                Context["JftzDataSource"] = GetVipAdjustData(nid, ntype.ToString());

                // Employee editing is enabled only outside view mode ("v" in any case), and only
                // when the setting allows it or the user is an admin; e.g. a non-admin with
                // BillEditEmployee off gets false.
                Context["eidEnable"] = !(view.ToLower() == "v") && (UserConfigSetting.BillEditEmployee || UserInfoSetting.IsAdmin);
                Context["view"] = view.ToLower() == "v";
                // viewzp is always false on this page.
                Context["viewzp"] = false;
                Context["showprint"] = view.ToLower() == "v";
                Context["showok"] = view.ToLower() != "v";

                #region 获取当前会员卡余额可用金额值，传统根据卡号查询余额之后再进行余额的比较范围须享有范围（控制单据免单和负数）
                // Passed to the client as it is; nothing here checks amounts against it.
                Context["MinCanUseCent"] = UserConfigSetting.MinCanUseCent;
                #endregion

                #region 添加3个色块控件是否显示  

                // When a card reader is in use, viewing hides the reader and locks the card field,
                // while editing shows the reader and locks the field only when VipCardDoNotInput
                // is set.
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
            [MethodAuthority(VipCreditsAdjustBillPagePowerItem.SaveDraft)]
            public BillResultOutput Save(VipCreditsAdjustBillInput VipCreditsAdjustBill)
            {
                try
                {
                    return VipCreditsAdjustBillAppService.Save(VipCreditsAdjustBill);
                }
                catch (ValidationException ex)
                {
                    // Every error of every failed object is collected into one list and returned
                    // as a result; exceptions other than ValidationException still propagate.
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
                    // endCent is BeginCent plus totalCent, e.g. 100 and 50 give 150; the first
                    // match is returned, or the default when there is none.
                    var arr = db.Query<VipCardInfoDto>("select b.Name as name,(b.BeginCent+b.totalCent) as endCent from Bas_VipCard b where b.VipCardCode=@vipno", sqlpar);
                    return arr.FirstOrDefault();
                }
            }

            [WebMethod]
            public string ReadVipCardInfo(string vipid)
            {
                IPublicAppService storemanger = Manger.Resolve<PublicAppService>();
                return storemanger.ReadVipCard(vipid, false);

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

                    var storesole = db.SelectFirstRow("Web_GetVipAdjustData", sqlpar, null, null, CommandType.StoredProcedure);
                    if (nid <= 0)
                    {

                        storesole = storesole ?? new HashObject();
                        var bill = new BillCodeDto();
                        /*更换经手人 和经手人 和日期*/
                        if (refreshparams != null)
                        {
                            if (UserConfigSetting.BillMemoryDate)
                            {
                                // With date memory on, non-admins who may not change the bill date
                                // get today's date; everyone else keeps the remembered date.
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
                                // When employee editing is off, non-admins are forced back to the
                                // session employee; otherwise the remembered employee is kept.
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
                        // The code is requested for the header's billdate, which is the date set
                        // above or what the procedure returned, or for an empty string when the
                        // row has none.
                        bill.BillDate = storesole == null ? "" : storesole.GetValue<string>("billdate", string.Empty);
                        bill.BillType = BillTypes;
                        bill.SID = UserInfoSetting.SID;
                        bill.BillnumberId = -1;
                        // Each new slip gets a code requested with BillnumberId -1 and stored
                        // under billcode.
                        storesole["billcode"] = GoodsPublicAppService.GetBillCode(bill);

                    }
                    return storesole;

                }
            }

            /// <summary>
            /// Reads the Fyear and Period rows of sys_userconfig into a map keyed by lower-case
            /// name with integer values. It then resolves the date for the configured period, using
            /// period 0 when no Period row is stored.
            /// </summary>
            public string GetOneDayBeginData()
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    IHashObject setting = new HashObject();
                    var sql = "SELECT configname,value FROM sys_userconfig where configName IN('Fyear','Period')";
                    db.Select(sql, null, null, null, CommandType.Text).ToList<IHashObject>().ForEach(item =>
                    {
                        setting[item.GetValue<string>("configname").ToLower()] = item.GetValue<int>("value");
                    });
                    return GetIniBillDate(db, setting.GetValue<int>("period", 0));
                }
            }

            public string GetIniBillDate(IDbContext db, int period)
            {
                var sqlpar = new SqlDbParameters();
                sqlpar.Add("@period", period);
                // A missing period row becomes an empty map, which sends control to the fallback
                // below.
                var periodRow = db.SelectFirstRow(" SELECT FBegin FROM Ac_Period WHERE FPeriod = @period ", sqlpar, null, null, CommandType.Text) ?? new HashObject();
                if (!periodRow.ContainsKey("fbegin"))
                {
                    // Fallback: the latest FEnd across all periods, returned as a string.
                    var endRow = db.SelectFirstRow("SELECT MAX(FEnd) AS fend FROM Ac_Period", null, null, null, CommandType.Text) ?? new HashObject();
                    return endRow.GetValue<string>("fend");
                }
                var beginDate = periodRow.GetValue<DateTime>("fbegin");
                // Returns the day before the period begins; e.g. a period that begins on the 1st
                // of a month yields the last day of the previous month, formatted by the default
                // DateTime.ToString.
                return beginDate.AddDays(-1).ToString();
            }

        }
    }
