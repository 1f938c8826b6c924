/*
 * Stock distribution detail page that passes the parent code and name from the page parameters to
 * the view. It creates the data provider from the same parameters and exposes the export and print
 * permissions.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Models;


namespace TelriDor.Web.ReportModules.Common.StockDistribute
{
    /// <summary>
    /// 商品配货明细表
    /// </summary>
    public class CommonStockDistribute : ParamsPagerController<StockDistributePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["pusercode"] = pageParams.PUserCode;
            Context["pfullname"] = pageParams.PFullName;
            Context["DataSource"] = new StockDistributeDataProvider(pageParams);
            Context["isExport"] = Config.LimitSetting.LIMIT_GOODS_DISTRIBUTING_EXPORT;
            Context["isPrint"] = Config.LimitSetting.LIMIT_GOODS_DISTRIBUTING_PRINT;

            // Each product and warehouse code or name column gets an empty replacement when the
            // user may view it, otherwise four asterisks for masking.
            Context["PtypeCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_PTYPE_CODE_VIEV ? "" : "****";
            Context["PtypeNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_PTYPE_NAME_VIEV ? "" : "****";
            Context["KtypeCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_KTYPE_CODE_VIEV ? "" : "****";
            Context["KtypeNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_KTYPE_NAME_VIEV ? "" : "****";
        }
    }
}
