/*
 * Controller for the tree-shaped reconciliation report. Initialize runs the base setup and then
 * fills the view context with the currency list from GetAccountCurrency, the export, print and
 * summary-search permission flags, two user configuration flags, a caption chosen by the
 * third-party-pay setting, and an ArApAuditAccountTreeDataProvider built from the current page
 * parameters. GetPageInfo and InitConfigId give the framework the page's permission id, its title
 * and its configuration key.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.Tree
{
    public class ArApAuditAccountTree : ReportBaseController<ArApAuditAccountTreePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["Currencies"] = GetAccountCurrency();
            this.Context["isExport"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_PRINT;
            this.Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // Stores one of two captions under "brains": the first when third-party pay is
            // enabled, the second otherwise.
            if (UserConfigSetting.UsedThirdPartyPay)
            {
                this.Context["brains"] = "结算";
            }
            else
            {
                this.Context["brains"] = "往来";
            }
            this.Context["ArApAuditAccountTreeDataSource"] = new ArApAuditAccountTreeDataProvider(this.pageParams);
            this.Context["isshowsummary"] = LimitSetting.LIMIT_BTYPE_RECONCILIATION_SUMMARY_SEARCH;
        }

        /// <summary>
        /// Builds the currency choices. A synthetic entry with CID 0 comes first, followed by every
        /// ac_currency row not marked deleted, highest sysrow first. The page parameters' CID
        /// defaults to 0, which matches that first entry.
        /// </summary>
        private List<AcCurrencyDto> GetAccountCurrency()
        {
            var factory = IocInstance.Resolve<IDbContextFactory>("");
            using (var db = factory.Create())
            {
                var list = new List<AcCurrencyDto>() { new AcCurrencyDto() { CID = 0, FullName = "综合本位币" } };
                var dtos = db.Query<AcCurrencyDto>("SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by sysrow desc");
                // AddRange runs inside the using block, so the rows are read before the context is
                // disposed.
                list.AddRange(dtos);
                return list;
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_BTYPE_RECONCILIATION_SEARCH",
                PageTitle = "往来对账树形表"
            };
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string s = "LIMIT_GATHERING_SEARCH";
            // Yields "LIMIT_GATHERING_SEARCH_0", the fixed prefix joined to 0 by an underscore.
            return string.Format("{0}_{1}", s, 0);
        }

        [WebMethod]
        public void iniservice()
        {
        }
    }
}
