/*
 * Drives the page that lists subcontract-back bills available for loading. Initialize first runs
 * the base setup, then fills pageParams with a date range from the month-processing date to today
 * and SID 2. It then passes those parameters to a LoadSubcontractBackBillDataProvider, which it
 * stores as the pager data source. InitializeContext sends the same default dates to the client,
 * along with configuration flags and a currency list from SetMoneyType. GetLoadUrl is a web method
 * that the client can call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

using TelriDor.Web.CommonModules.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor;
using Galbenia.Web.Ajax;

using Galbenia.Web.Script;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractBack
{
    public class LoadSubcontractBackBill : SelectBillBaseController<LoadSubcontractBackPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();
            Context["UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            //赋值开始结束时间
            this.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            // SID is fixed to 2 here, and the provider reads it into @SID, so the first query
            // filters on 2 until the client sends another value.
            this.pageParams.SID = 2;
            // The provider is built only after the dates and SID are set, so its first query sees
            // them.
            this.Context["PagerDataSource"] = new LoadSubcontractBackBillDataProvider(this.pageParams);
        }

        protected override void InitializeContext(Web.Core.Pages.InitializeContextList item)
        {

            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);
            item.AddContext("IsForeignCurrency", UserConfigSetting.IsForeignCurrency, false);
            item.AddContext("Currencies", this.SetMoneyType(), false);

        }

        /// <summary>
        /// Reads currencies not marked deleted, highest CID first, then puts a blank row at index
        /// 0. With an empty table, the list holds only that blank row.
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList ls = new HashObjectList();

            string sql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";

            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                ls = ctx.Select(sql);
            }

            //在开头增加一个空的默认选项
            var tat = new Dictionary<string, object> { { "cid", "" }, { "usercode", "" }, { "fullname", "" }, { "Sysrow", "" }, { "basistype", "" }, { "rate", "" } };
            // Every column in the blank row is an empty string, so the client's first option has
            // no currency selected.
            ls.Insert(0, new HashObject(tat));

            return ls;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

    }
}
