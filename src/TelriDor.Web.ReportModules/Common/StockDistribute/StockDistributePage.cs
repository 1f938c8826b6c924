/*
 * Controller for the stock distribution page. Initialize copies the product code and name into
 * Context for display and passes the same pageParams to a StockDistributeDataProvider, which
 * queries by PID.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Common.StockDistribute
{
    /// <summary>
    /// 库存 - 库存分布
    /// </summary>
    public class StockDistribute : ParamsPagerController<StockDistributePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["pusercode"] = pageParams.PUserCode;
            Context["pfullname"] = pageParams.PFullName;
            Context["DataSource"] = new StockDistributeDataProvider(pageParams);
            // The export and print buttons follow the goods-distribution permission settings.
            Context["isExport"] = LimitSetting.LIMIT_GOODS_DISTRIBUTING_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_DISTRIBUTING_PRINT;
        }
    }

    /// <summary>
    /// 查询条件对象
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockDistributePageParams : PageBaseParams
    {
        /// <summary>
        /// Defaults to the session operator when the params object is created.
        /// </summary>
        public int OperatorID { get; set; } = SessionManager.EID;
        public int PID { get; set; }
        public string PUserCode { get; set; }
        public string PFullName { get; set; }
    }
}
