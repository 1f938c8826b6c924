/*
 * Serves a report selector page for product types with barcodes hidden: Initialize fills the page
 * context with the session id and a data provider, and GetPtypeAll answers client calls for the
 * children of one type. Both paths read the same page parameters, so ShowBarCode is cleared before
 * the provider is built from them.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.Common;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportBarCodePtypeSelector
{
    public class ReportBarCodePtypeSelector : ParamsPagerController<ReportBarCodePtypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.pageParams.ShowBarCode = false;
            Context["sid"] = this.pageParams.SID;
            Context["GoodsBigTypeSelectDataSource"] = new ReportBarCodePtypeSelectorDataProvider(pageParams);
        }

        [WebMethod]
        public DataTable GetPtypeAll(string typeparid)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // Name, code and entry-code filters are always sent as empty strings here; only
                // typeparid comes from the caller, and the operator and session id are taken from
                // the current user and page.
                param.Add("@OperatorId", UserInfoSetting.UserTypeID);
                param.Add("@SID", pageParams.SID);
                param.Add("@ParId", string.Empty);
                param.Add("@UserCode", string.Empty);
                param.Add("@FullName", string.Empty);
                param.Add("@EntryCode", string.Empty);
                param.Add("@typeparid", typeparid);
                var dt = db.QueryDataTable("Web_GoodsBigTypeSelect_List", param, null, null);
                // PriceDeal receives the still-open context, so it runs before the using block
                // disposes it.
                return ReportBarCodePtypeSelectorDataProvider.PriceDeal(dt, db);
            }
        }
    }
}
