/*
 * Sets up the bill-type selector page by exposing the requested bill type, a fixed sysCount of 5,
 * and a data provider built from the same page parameters.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 单据类型选择器
    /// </summary>
    public class BillTypeSelector : ParamsPagerController<BillTypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            this.Context["billtype"] = this.pageParams.BillType;
            this.Context["sysCount"] = 5;
            this.Context["billtypeDataSource"] = new BillTypeSelectorDataProvider(this.pageParams);
        }
    }
}
