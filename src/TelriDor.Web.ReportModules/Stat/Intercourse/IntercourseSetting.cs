/*
 * Controller for the list of per-unit limit-day settings. Initialize puts the add, edit and delete
 * permission flags and the list data provider into the page context. DeleteData removes a single
 * setting row by its ID.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Data;

namespace TelriDor.Web.ReportModules.Stat.Intercourse
{
    [NeedLogin]
    public class IntercourseSetting : ParamsPagerController<IntercourseSettingPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            BindData();
            Context["DataSource"] = new IntercourseSettingDataProvider(pageParams);
        }

        private void BindData()
        {
            Context["add"] = LimitSetting.LIMIT_INTERCOURSE_EARLYWARNING_ADD;
            Context["edit"] = LimitSetting.LIMIT_INTERCOURSE_EARLYWARNING_MODIFY;
            Context["delete"] = LimitSetting.LIMIT_INTERCOURSE_EARLYWARNING_DELETE;
        }

        [WebMethod]
        public void DeleteData(string id)
        {
            string strSql = string.Empty;
            strSql = string.Format(
$@"DELETE FROM Bas_Btype_LimitDay WHERE ID = @ID"
          );
            SqlDbParameters para = new SqlDbParameters();
            para
                .Add("@ID", id);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
                ctx.QueryDataTable(strSql, para, null, null, CommandType.Text);
        }
    }
}
