/*
 * Backs a picker for frequently used explanations, wired the same way as the remark picker.
 * Initialize stores the paged provider, the pager size and an add-permission flag in Context, and
 * GetMaxUsercode reads the highest UserCode from one of two tables.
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
    /// 常用说明选择
    /// </summary>
    public class OftenExplainSelector : ParamsPagerController<OftenExplainSelectorPageParam>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["PagerDataSource"] = new TelriDor.Web.CommonModules.Selectors.DataProviders.OftenExplainSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["IsVisibleAdd"] = Config.LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_ADD;
        }

        //获取table中字符串字段最大值。
        [WebMethodAttribute]
        public string GetMaxUsercode(string NType)
        {
            // The table name comes only from this fixed pair: com picks the comment table and any
            // other non-null value picks the explanation table, so the query never receives the
            // caller's text.
            string s = NType.Equals("com") ? "Bas_OftenComment" : "Bas_OftenExplain";
            string tsql = string.Format(@"select top 1 UserCode from {0} order by UserCode desc", s);
            string maxUsercode =  "";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxUsercode = context.ExecuteScalar<string>(tsql);
            }
            return maxUsercode != null ? maxUsercode : "";
        }
    }
}
