/*
 * Brand selector page. Initialize gives the view its pager settings and data provider, and two
 * Ajax web methods serve the page: one does nothing, and one returns the highest brand UserCode
 * under a parent.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeBrandSelector
{
    [Serializable]
    public class ReportPtypeBrandSelector : Core.Pages.ParamsPagerController<ReportPtypeBrandPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["PagerDataSource"] = new ReportPtypeBrandSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            // Adding is allowed ("1") only when both the brand-add limit setting and the page's
            // isCanAdd flag are true; otherwise the value is "0".
            Context["CanAddBrand"] = (Config.LimitSetting.LIMIT_PTYPEBRAND_BASE_ADD && pageParams.isCanAdd) ? "1" : "0";
            Context["ispic"] = pageParams.IsPic;
        }
        [Galbenia.Web.Ajax.WebMethod]
        public void EmptyMethod()
        { }
        [Galbenia.Web.Ajax.WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Takes the top UserCode in descending order among brands with the given ParId. No
            // match gives an empty string instead of null.
            string sql = "select top 1 UserCode from Bas_Brand where ParId=@partypeId order by UserCode desc";
            var p = new DbConnection.SqlDbParameters();
            p.Add("@partypeId", partypeId);
            string result = "";
            using (var db = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>().Create())
            {
                result = db.ExecuteScalar<string>(sql, p);
            }
            return result ?? "";
        }
    }
}
