/*
 * Sets up the cash and bank query page. Initialize runs the framework setup first. It then builds
 * a default filter object with the month's first day to today, currency 1 and the user's store,
 * and loads the currency list. It fills pageParams with the same defaults and builds a
 * CashBankBaseDataProvider from them, so the first load queries with these values. The same
 * defaults are written three times: into the filter object, into pageParams and into separate
 * Context keys. A changed default must be updated in all three places. GetPageInfo supplies the
 * page id and title.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using System;
using System.Linq;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using System.Data;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase
{
    public class CashBankBase : ReportBaseController<CashBankBasePageParam>
    {


        public override void Initialize()
        {
            //在页面初始化时运行

            base.Initialize();
            //至此原框架代码全部执行完，其他均是该页面的个人制定代码。
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Client-side filter defaults use lowercase keys (startdate, enddate, cid,
                // stypeid, sfullname). Context["obj"] exposes them, and cid 1 here matches
                // pageParams.Cid and Context["Cid"] below.
                HashObject hashObject = new HashObject();
                hashObject["startdate"] = UserConfigSetting.MothFirstDay;
                hashObject["enddate"] = UserConfigSetting.NowDate;
                hashObject["cid"] = 1;
                hashObject["stypeid"] = UserInfoSetting.StypeID;
                hashObject["sfullname"] = UserInfoSetting.SFullName;
                this.Context["obj"] = hashObject;
                // The currency list is read inside the using block so the query runs before the
                // context is disposed.
                this.Context["cidDataSource"] = dbContext.Select("Web_QueryCidTypeList");
            }
            Context["sfullname"] = UserInfoSetting.SFullName;
            Context["ctype"] = "人民币";
            // These values feed the provider's first query: dates and store match the filter
            // object, OperatorId comes from the session, ParID is an empty string (not null), and
            // Type is 1.
            pageParams.StartDate = UserConfigSetting.MothFirstDay;
            pageParams.EndDate = UserConfigSetting.NowDate;
            pageParams.OperatorId = SessionManager.EID;
            pageParams.Stypeid = UserInfoSetting.StypeID;
            pageParams.Cid = 1;
            pageParams.ParID = "";
            pageParams.Type = 1;
            // The provider constructor changes IsFirstSkipQuery only when Type is 0, so with Type
            // 1 the base constructor's value stays.
            Context["CaseBankDataSource"] = new CashBankBaseDataProvider(pageParams);

            // The three flags move together: with foreign currency on, fvisible and
            // IsForeignCurrency are true and visible is false; otherwise each is reversed.
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["fvisible"] = true;
                Context["visible"] = false;
                Context["IsForeignCurrency"] = true;
            }
            else
            {
                Context["fvisible"] = false;
                Context["visible"] = true;
                Context["IsForeignCurrency"] = false;
            }
            // This third copy of the defaults must stay in step with hashObject and pageParams
            // above.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["Stypeid"] = UserInfoSetting.StypeID;
            Context["Cid"] = 1;
            Context["ParID"] = "";
            Context["Type"] = 1;
            Context["IsT9Version"] = VersionInfo.IsS9Version();

            //权限
            Context["LIMIT_PRINT"] = LimitSetting.LIMIT_CASH_BANK_PRINT;
            Context["LIMIT_EXPORT"] = LimitSetting.LIMIT_CASH_BANK_EXPORT;

        }

        /// <summary>
        /// CashBankBaseLine uses the same page id, so both pages are tied to the same
        /// LIMIT_CASH_BANK_SEARCH entry and differ only by title.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            var info = new ReportPageInfo
            {
                PageID = "LIMIT_CASH_BANK_SEARCH",
                PageTitle = "现金银行查询"
            };
            return info;
        }


       
    }
}
