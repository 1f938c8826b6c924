/*
 * Loads and saves the single SQL text setting named sjbhlsql. Initialize puts its current value
 * into the page context, and Save writes an edited value back to the shared user configuration
 * table.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;


namespace TelriDor.Web.ReportModules.Buy.StockPtypeBuy
{
    /// <summary>
    /// 条码解析设置
    /// </summary>
    public class SjbhlExpressSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["sjbhlsql"] = UserConfigSetting.SjbhlSQL;

        }

        [WebMethod]
        [NeedSyncProxy]
        public int Save(string sjbhlsql)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "UPDATE dbo.Sys_Userconfig SET Value = @sjbhlsql WHERE ConfigName = 'sjbhlsql' ";
                SqlDbParameters plist = new SqlDbParameters();
                plist.Add("@sjbhlsql", sjbhlsql);

                // Any database error becomes return code 1 and leaves the cache untouched. A 0
                // means only that the UPDATE ran, even when no row had that config name.
                try
                {
                    db.Execute(sql, plist);
                }
                catch
                {
                    return 1;
                }
                UserConfigSetting.InvalidateCache();

                return 0;
            }
        }
    }
}
