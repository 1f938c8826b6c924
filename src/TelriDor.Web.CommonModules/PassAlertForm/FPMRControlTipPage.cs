/*
 * Shows the material-to-finished-product relations it receives in its page parameters. It wraps
 * the list in FPMRDataProvider and puts masking text for product code and name into the page
 * context. FPMRData is one row of that list.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using Newtonsoft.Json;
namespace TelriDor.Web.CommonModules.PassAlertForm
{
    /// <summary>
    /// 物料产成品关系控制UI页面
    /// </summary>
    public class FPMRControlTipPage : ParamsPagerController<FPMRControlPageParam>
    {
        /// <summary>
        /// Calls base.Initialize first, so pageParams is available before the provider is built
        /// from it.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            //赋值
            Context["fpmrdatasource"] = new FPMRDataProvider(pageParams);
            // An empty string when the user may view product codes or names, and "****" when that
            // view permission is off.
            Context["PtypeCodeReplaceText"] = TelriDor.Web.Config.LimitSetting.LIMITCOLUMN_PTYPE_CODE_VIEV ? "" : "****";
            Context["PtypeNameReplaceText"] = TelriDor.Web.Config.LimitSetting.LIMITCOLUMN_PTYPE_NAME_VIEV ? "" : "****";
        }
    }

    /// <summary>
    /// 物料产成品控制参数
    /// </summary>
    [Serializable]
    public class FPMRControlPageParam : PageBaseParams
    {
        /// <summary>
        /// 物料产成品控制
        /// </summary>
        public List<FPMRData> FPMRDataSource { get; set; } = null;
    }

    /// <summary>
    /// 物料产成品关系
    /// </summary>
    [Serializable]
    public class FPMRData
    {
        /// <summary>
        /// Numeric fields default to 0, so rows built without them still convert into the table.
        /// </summary>
        public int MaterialPID { get; set; } = 0;
        public string MaterialUsercode { get; set; }
        public string MaterialFullName { get; set; }
        public int ProductPID { get; set; } = 0;
        public string ProductUsercode { get; set; }
        public string ProductFullName { get; set; }
        public decimal ProductQty { get; set; } = 0;
        public int MaterialDetailID { get; set; } = 0;
        /// <summary>
        /// Row position field, defaulting to 0.
        /// </summary>
        public int __rowIndex { get; set; } = 0;
        /// <summary>
        /// 当前产成品对应BOM版本产品需求量
        /// </summary>
        public decimal MaterialQty { get; set; } = 0;
        /// <summary>
        /// 物料BOM用量(物料数量 / BOM产成品数量)
        /// </summary>
        public decimal BomRefQty { get; set; } = 0;
    }
}
