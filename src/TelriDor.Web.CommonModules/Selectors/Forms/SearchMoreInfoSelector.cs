/*
 * Sets up a search selector for a base info type. ApplicationUtil.GetBaseTypeInfo supplies a
 * default parent id plus the report, code and name labels. The data provider is built only after
 * ParId is settled, so an empty incoming ParId is replaced by strBaseId first.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SearchMoreInfoSelector : ParamsPagerController<SearchMoreInfoSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // BTypeLx is used when set; ChrBTypeLx is used only when BTypeLx is null.
            var baseInfo = ApplicationUtil.GetBaseTypeInfo(pageParams.Flag, pageParams.BTypeLx ?? pageParams.ChrBTypeLx);
            pageParams.ParId = string.IsNullOrEmpty(pageParams.ParId) ? baseInfo["strBaseId"].ToString() : pageParams.ParId;
            Context["SearchMoreInfoDataSource"] = new SearchMoreInfoSelectorDataProvider(pageParams);
            Context["strReportName"] = baseInfo["strReportName"].ToString();
            Context["strUserCode"] = baseInfo["strUserCode"].ToString();
            Context["strFullName"] = baseInfo["strFullName"].ToString();
            // Only an IfMultLimit of exactly 1 turns this flag on.
            Context["IfMultLimit"] = pageParams.IfMultLimit == 1;
            Context["baseId"] = pageParams.ParId;
        }
    }
}
