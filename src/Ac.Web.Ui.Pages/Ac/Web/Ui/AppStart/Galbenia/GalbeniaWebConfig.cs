/*
 * Sets the page framework's global settings in the static constructor, which runs once on first
 * use of the class, so calling the empty Init is enough to apply them.
 */
using Galbenia.Web.Script;

namespace Ac.Web.Ui.AppStart.Galbenia
{
    /// <summary>
    /// 页面配置
    /// </summary>
    internal class GalbeniaWebConfig
    {
        static GalbeniaWebConfig()
        {
            Settings.GridDefaultAllowCopy = true;
            // Grid pagers may offer page sizes up to 1000 rows.
            Settings.GridPagerDefaultMaxPageSize = 1000;

            //数据精度调整，以支持更大的金额
            Settings.DecimalPrecision = 17;

            //计算开关是否默认打开
            Settings.NumberEditDefaultCalculate = true;

            //计算器开关是否默认打开
            Settings.NumberEditDefaultShowCalculator = true;

            //设置表格分页的刷新按钮默认必须有显示。开发应用时，可以去掉此行代码。
            Settings.GridPagerDefaultShowRefreshButton = true;

            Settings.GspxResolveCache = false;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init()
        {
        }
    }
}
