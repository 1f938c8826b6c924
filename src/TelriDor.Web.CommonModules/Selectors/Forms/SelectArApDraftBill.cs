/*
 * Prepares a selector for receivable and payable draft bills. Initialize sets the start date with
 * GetStartDate and the end date to today on the page params, then builds the data provider. It
 * fills the context with dates, bill type, title, audit status choices and the SID display
 * setting. It then asks ApplicationUtil.CheckBillInfo for this bill type's style string and turns
 * it into a number with getBtypeLx. InitializeContext adds the currency list and the foreign
 * currency setting.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectArApDraftBill : SelectBillBaseController<SelectArApDraftBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            string strBillType = base.pageParams.BillType.ToString();
            string Starttime = GetStartDate();
            // The dates are written onto the params before the provider is created from them.
            base.pageParams.StartDate = Starttime;
            base.pageParams.EndDate = DateTimeExtensions.FormatCN(DateTime.Now);
            Context["FillSelectDraftBillDs"] = new SelectArApDraftBillDataProvider(this.pageParams);
            Context["startDate"] = Starttime;
            Context["endDate"] = DateTimeExtensions.FormatCN(DateTime.Now);
            Context["billtype"] = strBillType;
            Context["title"] = "草稿列表";
            Context["auditlist"] = auditBindList();
            Context["userstype"] = UserConfigSetting.IfSType;  //草稿显示SID的配置
            // The bill type must fit in a short for Convert.ToInt16. The style string returned
            // here is what getBtypeLx searches for "B1" and "B2".
            string strBillStyle = ApplicationUtil.CheckBillInfo((short)Convert.ToInt16(strBillType), (short)2, (short)4);

            Context["btypeLx"] = getBtypeLx(strBillStyle);
            Context["SelectArAPDraftBill"] = "SelectArAPDraftBill" + strBillType;
        }

        private IHashObjectList auditBindList()
        {
            // The flag is true only when IsIni is 1.
            return AuditStatusOfDraftBillHelper.BindAuditStatus(this.pageParams.IsIni == 1);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("Currencies", SetMoneyType(), false);
            item.AddContext("IsForeignCurrency", UserConfigSetting.IsForeignCurrency, false);
        }

        /// <summary>
        /// 获取起始日
        /// </summary>
        /// <returns>起始日期()</returns>
        private string GetStartDate()
        {
            // IsIni equal to 1 gives the initial bill date; every other value gives the month
            // process date.
            if (base.pageParams.IsIni == 1)
            {
                return ApplicationUtil.GetIniBillDate();
            }
            else
            {
                return StypeMonthProcSetting.MonthProcDate;
            }
        }

        /// <summary>
        /// 设置下拉币别
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList currency = new HashObjectList();
            // Reads currencies not marked deleted, in descending cid order.
            string sql = "SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                currency = ctx.Select(sql);
            }
            var temp = new Dictionary<string, object>();
            temp.Add("cid", "");
            temp.Add("usercode", "");
            temp.Add("fullname", "");
            temp.Add("Sysrow", "");
            temp.Add("basistype", "");
            temp.Add("rate", "");
            // The all-empty entry is inserted at the front, so the dropdown opens on a blank
            // choice.
            currency.Insert(0, new HashObject(temp));
            return currency;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        private int getBtypeLx(string strBillStyle)
        {
            // With BtypeAll on, the result is 3 whatever the style string holds.
            if (UserConfigSetting.BtypeAll)
            {
                return 3;
            }
            else
            {
                // "B1B2" has to be tested before "B1", because any string containing "B1B2" also
                // contains "B1" and would otherwise give 1.
                if (strBillStyle.IndexOf("B1B2") >= 0)
                {
                    return 3;
                }
                else
                {
                    // Example: "B2B1" has no "B1B2" but has "B1" at index 2, so it gives 1. "B2"
                    // alone fails both earlier tests and gives 2.
                    if (strBillStyle.IndexOf("B1") >= 0)
                    {
                        return 1;
                    }
                    else if (strBillStyle.IndexOf("B2") >= 0)
                    {
                        return 2;
                    }
                }
            }
            // A style containing neither "B1" nor "B2" also ends here with 1.
            return 1;
        }
    }
}
