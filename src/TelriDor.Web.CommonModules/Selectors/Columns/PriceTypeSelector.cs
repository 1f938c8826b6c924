/*
 * Prepares the unit price selector page: Initialize sets a fixed title and stores a
 * PriceTypeSelectorDataProvider built from the page parameters in Context under PriceTypeList.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    /// <summary>
    /// 单价查询选择器
    /// </summary>
    public class PriceTypeSelector : ParamsPagerController<PriceTypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["title"] = "请选择单价";
            Context["PriceTypeList"] = new PriceTypeSelectorDataProvider(pageParams);
        }
    }
}
