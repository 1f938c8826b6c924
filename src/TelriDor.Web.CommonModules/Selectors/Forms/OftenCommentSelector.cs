/*
 * Backs a picker for frequently used remarks. Initialize puts a paged data provider built from the
 * page parameters and the pager size into Context, and shows the add option only under the
 * matching permission setting. GetMaxUsercode returns the highest UserCode from one of two remark
 * tables.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors.DataProviders;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 常用备注选择
    /// </summary>
    public class OftenCommentSelector : ParamsPagerController<OftenCommentSelectorPageParam>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["PagerDataSource"] = new TelriDor.Web.CommonModules.Selectors.DataProviders.OftenCommentSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["AddCommentVisible"] = Config.LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_ADD;
        }

        //获取table中字符串字段最大值。
        [WebMethodAttribute]
        public string GetMaxUsercode(string NType)
        {
            // Only the exact, case-sensitive value com selects the comment table; any other value,
            // including Com, reads the explanation table, and a null NType throws before any query
            // runs.
            string s = NType.Equals("com") ? "Bas_OftenComment" : "Bas_OftenExplain";
            string tsql = string.Format(@"select top 1 UserCode from {0} order by UserCode desc", s);
            string maxUsercode = "";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxUsercode = context.ExecuteScalar<string>(tsql);
            }
            return maxUsercode != null ? maxUsercode : "";
        }
    }
}
