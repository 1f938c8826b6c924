/*
 * Shows and replaces the single free-text points explanation kept in Bas_VipPointRule. Initialize
 * loads it into the context together with a permission flag, and DealJfRule overwrites it.
 */
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.VipModules.UI.VipCardPointSetting
{
    public class VipCardRuleExplain : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["value"] = GetJfSetRule();
            Context["showok"] = LimitSetting.LIMIT_VIP_JF_RULE_SET;
        }

        /// <summary>
        /// 计算设置
        /// </summary>
        /// <returns></returns>
        private string GetJfSetRule()
        {
            string rule = "";
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Only the first row's explain column is used; an empty table leaves the rule as
                // the empty string.
                DataTable dt = conn.QueryDataTable("SELECT * FROM Bas_VipPointRule");
                if (dt.Rows.Count != 0)
                {
                    rule = dt.Rows[0]["explain"].ToString();
                }
            }
            return rule;
        }
        /// <summary>
        /// 积分说明处理
        /// </summary>
        /// <param name="explain"></param>
        /// <returns></returns>
        [WebMethod]
        public int DealJfRule(string explain)
        {
            int result = 0;
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameter = new SqlDbParameters();
                // Clearing the table first keeps it to one explanation, which GetJfSetRule's
                // Rows[0] read relies on.
                conn.Execute("DELETE FROM Bas_VipPointRule");
                parameter.Add("@explain", explain);
                // Returns the INSERT's affected-row count, normally 1; the DELETE's count is
                // discarded.
                result = conn.Execute("INSERT INTO Bas_VipPointRule(Explain)VALUES(@explain)", parameter);
            }
            return result;
        }
    }
}
