/*
 * Backs a custom-text picker page. Initialize adds a provider for the custom text entries, the
 * add-permission flag, and whether multi-select checkboxes show. getMaxusercode lets the client
 * fetch the largest code already stored under a parent type.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class TextCustomSelector : ParamsPagerController<TextCustomPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["DiyTextInfo"] = new DiyTextInfoProvider(base.pageParams);
            base.Context["AddCommentVisible"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_ADD;
            base.Context["ShowHeaderCheckBox"] = base.pageParams.IfMult;
        }

        /// <summary>
        /// 获得自定义表最大编码
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string getMaxusercode(string typeid)
        {
            using (IDbContext idx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parmss = new SqlDbParameters();
                parmss.Add("@parid", typeid);
                // MAX compares UserCode values by the column's own ordering and returns NULL when
                // no row has that parid; parid is passed as a parameter, not joined into the text.
                string sql = "select MAX(UserCode) from Bas_OftenTextCustom where parid=@parid";
                string maxusercode = idx.ExecuteScalar<string>(sql, parmss);
                return maxusercode;
            }
        }
    }
}
