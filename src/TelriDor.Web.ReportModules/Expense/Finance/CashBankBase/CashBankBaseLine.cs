/*
 * Shows the cash and bank report as a line table for parameters handed in by the calling page.
 * Unlike CashBankBase, Initialize sets no defaults. It echoes pageParams (store name, currency
 * name, dates, ParID) into Context and builds a CashBankBaseDataProvider from them as they arrive.
 * GetAccountCurrency supplies the currency list for pageParams.Cid, adding an all-currencies entry
 * when Cid is 0. The foreign-currency flags and permission keys follow the same pattern as
 * CashBankBase.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Data;
using System.Linq;

namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase
{
    public class CashBankBaseLine : ReportBaseController<CashBankBasePageParam>
    {
        public override void Initialize()
        {
            //在页面初始化时运行

            base.Initialize();
            //至此原框架代码全部执行完，其他均是该页面的个人制定代码。

            Context["sfullname"] = pageParams.sfullname;
            Context["cfullname"] = pageParams.cfullname;
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            // The caller's Type decides, inside the provider constructor, whether IsFirstSkipQuery
            // is set to false.
            Context["DataSource"] = new CashBankBaseDataProvider(pageParams);

            if (UserConfigSetting.IsForeignCurrency)
            {
                this.Context["fvisible"] = true;
                this.Context["visible"] = false;
                this.Context["IsForeignCurrency"] = true;
            }
            else
            {
                this.Context["fvisible"] = false;
                this.Context["visible"] = true;
                this.Context["IsForeignCurrency"] = false;
            }
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            // GetAccountCurrency opens and disposes its own database context.
            Context["Currencies"] = GetAccountCurrency();
            Context["ParID"] = pageParams.ParID;

            //权限
            Context["LIMIT_PRINT"] = LimitSetting.LIMIT_CASH_BANK_PRINT;
            Context["LIMIT_EXPORT"] = LimitSetting.LIMIT_CASH_BANK_EXPORT;

        }

        /// <summary>
        /// 获取账户币种
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAccountCurrency()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@cid", pageParams.Cid);//币种ID
                // The parameterized text query returns cid, fullname renamed to cfullname, and
                // rate, only for rows whose cid equals pageParams.Cid. For example, Cid 3 yields
                // only currency 3's row, or an empty list if none matches.
                var currency = dbContext.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency where cid=@cid", p, null, null, CommandType.Text);
                // With Cid 0, an entry with cid 0 and the name "所有币种" (all currencies), and no
                // rate key, is inserted at index 0 ahead of any rows the query returned.
                if (pageParams.Cid == 0)
                {
                    HashObject obj = new HashObject();
                    obj.Add("cid", 0);
                    obj.Add("cfullname", "所有币种");
                    currency.Insert(0, obj);
                }
                return currency;
            }
        }

        /// <summary>
        /// This page shares LIMIT_CASH_BANK_SEARCH with CashBankBase and only changes the title.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            var info = new ReportPageInfo
            {
                PageID = "LIMIT_CASH_BANK_SEARCH",
                PageTitle = "现金银行查询线性表"
            };
            return info;
        }
    }
}
