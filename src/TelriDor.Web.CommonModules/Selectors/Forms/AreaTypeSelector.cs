/*
 * Backs an area picker page: Initialize puts a paged data provider built from the page parameters
 * and the pager options into Context for the view. The web method GetMaxUsercode reports the
 * highest UserCode stored under a given parent area.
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
    /// 地区选择
    /// </summary>
    public class AreaTypeSelector : ParamsPagerController<AreaTypeSelectorPageParam>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["PagerDataSource"] = new TelriDor.Web.CommonModules.Selectors.DataProviders.AreaTypeSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            // The header select-all checkbox is shown only when the page allows multiple
            // selection.
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
        }

        /// <summary>
        /// 获取当前父类别下最大编码
        /// </summary>
        [WebMethodAttribute]
        public string GetMaxUsercode(string partypeId)
        {
            // Codes are ordered as text, so 0009 and 0010 yield 0010, but 9 and 10 yield 9.
            string tsql = @"select top 1 UserCode from Bas_AreaType where ParId=@partypeId order by UserCode desc";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@partypeId", partypeId);
            string maxUsercode = "";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxUsercode = context.ExecuteScalar<string>(tsql, param);
            }
            // A parent with no children gives a null scalar, which is returned as an empty string.
            return maxUsercode != null ? maxUsercode : "";
        }
    }
}
